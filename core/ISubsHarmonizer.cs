/*
 * Declares an XML-RPC client contract for a remote subscription service; each call sends a
 * username and password, and three also send a string array, returning the server's bool or string
 * array.
 */
using CookComputing.XmlRpc;

namespace workingTitle{
	[XmlRpcUrl("http://webservices.example/subsHarmonizer.rem")]
	public interface ISubsHarmonizer{
		//API Description
		[XmlRpcMethod("subsHarmonizer.setup")]
		bool Setup(string username, string password, string[] array);

		[XmlRpcMethod("subsHarmonizer.startup")]
		string[] Startup(string username, string password);

		[XmlRpcMethod("subsHarmonizer.subscribe")]
		 bool Subscribe(string username, string password, string[] array);

		[XmlRpcMethod("subsHarmonizer.unsubscribe")]
		bool UnSubscribe(string username, string password, string[] array);
	}
}
