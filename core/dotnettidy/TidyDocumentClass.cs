/*
 * Declares the creatable COM class, identified by its own GUID, that backs the document interface;
 * constructing it has the runtime create the COM object for that GUID. It implements
 * ITidyDocument, TidyDocument and _ITidyDocumentEvents_Event. ComSourceInterfaces names
 * _ITidyDocumentEvents as its outgoing interface, which lets OnMessage subscriptions route through
 * the event provider.
 */
namespace dotnettidy
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FCanCreate allows instantiation with new. ClassInterfaceType.None means no class interface
    /// is generated, so COM clients reach the members only through the interfaces listed.
    /// </summary>
    [ComImportAttribute()]
    [ComSourceInterfacesAttribute(typeof(_ITidyDocumentEvents))]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute((TypeLibTypeFlags.FCanCreate))]
    [GuidAttribute("20A80B2B-6D69-40B7-A66A-D63C60B4878C")]
    public class TidyDocumentClass : ITidyDocument, TidyDocument, _ITidyDocumentEvents_Event
    {
        /// <summary>
        /// Each extern method repeats the DispId and marshaling of its ITidyDocument counterpart. A
        /// mismatch in number or parameter types would make the call reach the wrong member or
        /// marshal the arguments wrongly.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int LoadConfig([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string configFilename);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int ParseFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string contentFilename);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int SaveFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string contentFile);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int CleanAndRepair();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int RunDiagnostics();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int ParseString([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string content);

        /// <summary>
        /// Like the interface method with DispId 7, this returns a BSTR converted to a managed
        /// string rather than an integer code.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string SaveString();

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        public virtual extern int SetErrorFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string errorFilename);
    }
}
