/*
 * Same seven names and values, 0 to 6, as TidyReportLevel, under another type name.
 */
namespace dotnettidy
{
    public enum __MIDL_ITidyDocument_0007
    {
        TidyInfo = 0,

        TidyWarning = 1,

        TidyConfig = 2,

        TidyAccess = 3,

        TidyError = 4,

        TidyBadDocument = 5,

        TidyFatal = 6,
    }
}
