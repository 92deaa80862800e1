/*
 * Holds the seven severity levels, 0 to 6, carried by OnMessage, and the event interface that
 * ComEventInterface ties to its provider.
 */
namespace dotnettidy
{
    using System.Runtime.InteropServices;

    public enum TidyReportLevel
    {

        TidyInfo = 0,

        TidyWarning = 1,

        TidyConfig = 2,

        TidyAccess = 3,

        TidyError = 4,

        TidyBadDocument = 5,

        TidyFatal = 6,
    }

    [ComEventInterface(typeof(_ITidyDocumentEvents), typeof(_ITidyDocumentEvents_EventProvider))]
    public interface _ITidyDocumentEvents_Event
    {
    }
}
