/*
 * A SOAP client for a feed-search web service with two operations, SearchRssFeeds and
 * CheckVersion. Each operation has a blocking call and a Begin/End pair for asynchronous use.
 * Every variant returns a DataSet taken from the first element of the response array.
 */
namespace workingTitle.net.bralavia.www {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Data;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ZoopServicesSoap", Namespace="http://tempuri.org/")]
    public class ZoopServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Sets the default endpoint; callers can assign another Url before any call.
        /// </summary>
        public ZoopServices() {
            this.Url = "http://www.feedsearch.example/test/SearchRssFeeds.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchRssFeeds", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SearchRssFeeds(string SearchText) {
            // The string given to Invoke must match this method's name, because Invoke finds the
            // SOAP attributes above by reflecting on that name; the array holds the arguments in
            // signature order.
            object[] results = this.Invoke("SearchRssFeeds", new object[] {
                        SearchText});
            // The service returns a single value, so element 0 is the whole result, cast to
            // DataSet.
            return ((System.Data.DataSet)(results[0]));
        }
        
        public System.IAsyncResult BeginSearchRssFeeds(string SearchText, System.AsyncCallback callback, object asyncState) {
            // Returns at once; the callback runs when the reply arrives, and the returned
            // IAsyncResult must then go to EndSearchRssFeeds.
            return this.BeginInvoke("SearchRssFeeds", new object[] {
                        SearchText}, callback, asyncState);
        }
        
        public System.Data.DataSet EndSearchRssFeeds(System.IAsyncResult asyncResult) {
            // EndInvoke blocks until the call completes and rethrows any SOAP or transport failure
            // here.
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet CheckVersion(string SearchText) {
            // The single argument is sent under the name SearchText, as in the signature.
            object[] results = this.Invoke("CheckVersion", new object[] {
                        SearchText});
            return ((System.Data.DataSet)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckVersion(string SearchText, System.AsyncCallback callback, object asyncState) {
            // Pair with EndCheckVersion, just as BeginSearchRssFeeds pairs with EndSearchRssFeeds.
            return this.BeginInvoke("CheckVersion", new object[] {
                        SearchText}, callback, asyncState);
        }
        
        public System.Data.DataSet EndCheckVersion(System.IAsyncResult asyncResult) {
            // EndInvoke blocks until the reply arrives and rethrows any failure from the call.
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
    }
}
