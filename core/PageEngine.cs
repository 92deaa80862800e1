using System.Timers;
using System.Text;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Principal;

namespace workingTitle
{
    /// <summary>
    /// The point of entry for creating a web-page. Create a PageEngine with the rss subscriptions to draw from.
    /// The PageEngine's processPage method is where the actual page is created, passing any SOAP/GET/POST data in a hashtable.
    /// Template logic stems from ScriptEngine, methods from which are called by processPage.
    /// </summary>
    public class PageEngine
    {
        private ScriptEngine _se;
        private rssSubscriptions _subs;
        /// <summary>
        /// Creates the page engine and its script engine.
        /// </summary>
        /// <param name="subs">
        /// The rss subscriptions the page is built from
        /// </param>
        public PageEngine(rssSubscriptions subs)
        {
            
            _subs = subs;
            _se = new ScriptEngine(null,_subs);
        }

        public string processPage(Hashtable data)
        {
            StringBuilder outText = new StringBuilder();
            outText.Append(_se.processCommand("getNewsItems", null, data)); 
            return outText.ToString();           
        }
    }

    enum CommandType
    {
        getNodeHtml,
    }
}
