/*
 * Declares the dual COM interface, with the GUID below, through which managed code calls the
 * document object, either through its vtable or through IDispatch. Every string argument crosses
 * as a BSTR. Every method except SaveString returns a 32-bit integer.
 */
namespace dotnettidy
{

    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport and this GUID bind the interface to an existing COM definition, so changing the
    /// GUID breaks the binding. FDual together with FDispatchable marks it as reachable both
    /// early-bound and late-bound.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("E0BE5E27-6BFC-4ABF-9A68-B77D8562D82F")]
    [TypeLibTypeAttribute((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    public interface ITidyDocument
    {
        
        /// <summary>
        /// The DispId numbers are what late-bound callers pass to IDispatch::Invoke, so they must
        /// stay as they are.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int LoadConfig([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string configFilename);

        
        /// <summary>
        /// InternalCall with Runtime code type means the runtime's COM interop supplies each body;
        /// no managed implementation exists.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int ParseFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string contentFilename);

        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int SaveFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string contentFile);

        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int CleanAndRepair();

        
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int RunDiagnostics();

        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int ParseString([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string content);

        
        /// <summary>
        /// SaveString is the one member whose result is a string: the returned BSTR is marshaled
        /// back as a managed string.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.BStr)]
        string SaveString();

        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return:MarshalAsAttribute(UnmanagedType.I4)]
        int SetErrorFile([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string errorFilename);
    }
}
