/*
 * COM interface of the tidy document; its CoClass attribute lets new TidyDocument() create a
 * TidyDocumentClass.
 */
namespace dotnettidy
{
    using System.Runtime.InteropServices;

    [ComImportAttribute()]
    [GuidAttribute("E0BE5E27-6BFC-4ABF-9A68-B77D8562D82F")]
    [CoClassAttribute(typeof(TidyDocumentClass))]
    public interface TidyDocument : ITidyDocument, _ITidyDocumentEvents_Event
    {
    }
}
