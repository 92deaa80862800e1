/*
 * Declares the dispatch-only outgoing interface through which the COM object reports messages,
 * each with a level, line, column and text. Alongside it is the delegate with the same parameters
 * that managed handlers supply.
 */
namespace dotnettidy
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport()]
    [GuidAttribute("D31D31B1-C6CE-4F8A-9043-1A118BB9F232")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute((TypeLibTypeFlags.FDispatchable))]
    public interface _ITidyDocumentEvents
    {
        /// <summary>
        /// DispId 1 identifies the callback on IDispatch, and the text arrives as a BSTR.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [PreserveSig()]
        void OnMessage([InAttribute()] [ComAliasName("dotnettidy.TidyReportLevel")] dotnettidy.TidyReportLevel level, [InAttribute()] int line, [InAttribute()] int col, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string message);
    }

    /// <summary>
    /// Hidden from COM, since only managed code uses this delegate.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _ITidyDocumentEvents_OnMessageEventHandler([InAttribute()] [ComAliasName("dotnettidy.TidyReportLevel")] dotnettidy.TidyReportLevel level, [InAttribute()] int line, [InAttribute()] int col, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string message);
}
