/*
 * Maps a command name to a handler that returns news-item HTML from the subscriptions object, with
 * options read as strings from a hashtable.
 */
using System.Collections;
using System.Xml;

namespace workingTitle
{
	public class ScriptEngine
	{
		private Hashtable m_dataRoot = null;
		private rssSubscriptions _subs = null;

		public ScriptEngine(Hashtable data, rssSubscriptions subs)
		{
			m_dataRoot = data;
			_subs = subs;
		}
		public string processCommand(string command, XmlAttributeCollection attr, Hashtable data)
		{

			switch (command)
			{
				case "getNewsItems":
					return getNewsItems(attr, data);
			}

			// Unknown commands get this fixed text, not an exception.
			return "No html code";
		}
		
		private string getNewsItems(XmlAttributeCollection attr, Hashtable data)
		{
			// The id entry must be integer text and the other three "true" or "false"; a missing
			// or malformed entry makes Parse throw.
			return _subs.GetHtml(int.Parse((string)data["id"]), bool.Parse((string)data["header"]), bool.Parse((string)data["read"]), bool.Parse((string)data["titles_only"]));
		}
	}
}
