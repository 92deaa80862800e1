/*
 * Serves as the sink advised on the connection point. It forwards each OnMessage call to the one
 * managed handler it holds, and its cookie identifies the subscription for Unadvise.
 */
namespace dotnettidy
{
    /// <summary>
    /// COM sees only _ITidyDocumentEvents here.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    internal sealed class _ITidyDocumentEvents_SinkHelper : _ITidyDocumentEvents
    {
        public dotnettidy._ITidyDocumentEvents_OnMessageEventHandler m_OnMessageDelegate;
        public int m_dwCookie;
        #region _ITidyDocumentEvents Members
        public void OnMessage(dotnettidy.TidyReportLevel level, int line, int col, string message)
        {
            // Calls arriving while no handler is set are ignored.
            if ((this.m_OnMessageDelegate != null))
            {
                this.m_OnMessageDelegate(level, line, col, message);
                return;
            }
        }
        #endregion
        internal _ITidyDocumentEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnMessageDelegate = null;
        }
    }
}
