// Stands in for the web services the program calls by fixed host names (the weblog search of www.feedster.com, the SOAP service ZoopServices, the XML-RPC subscription harmonizer) and serves any other URL from a folder: an HTTP proxy on 127.0.0.1
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace workingTitle.Services
{
	// Services.exe PORT FOLDER (PORT 0 picks a free one) prints the proxy address to give the program.
	// FOLDER/HOST/PATH is served as http://HOST/PATH; the feed files among them are what the searches search.
	// FOLDER/www.feedsearch.example/update/version.txt holds the newest version; when it is newer than the one asked about,
	// CheckVersion answers http://www.feedsearch.example/update/, where setup.exe, setup1.msi and setup.ini lie beside it.
	// FOLDER/harmonizer.txt keeps the harmonizer's users, a line each: user, password, feed URLs, separated by tabs.
	public class Program
	{
		const string UpdatePath = "www.feedsearch.example/update/";
		const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		string _folder;
		Dictionary<string, string> _passwords = new Dictionary<string, string>();
		Dictionary<string, List<string>> _lists = new Dictionary<string, List<string>>();

		class Feed
		{
			public string Url, Title, Link, Description;
			public List<XmlNode> Items = new List<XmlNode>();
		}

		public static void Main(string[] args)
		{
			Console.WriteLine("http://127.0.0.1:" + Start(int.Parse(args[0]), args[1]));
			Thread.Sleep(Timeout.Infinite);
		}

		// starts a stand-in on a background thread and gives its port
		public static int Start(int port, string folder)
		{
			Program p = new Program();
			p._folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
			string users = Path.Combine(p._folder, "harmonizer.txt");
			if (File.Exists(users))
			{
				foreach (string line in File.ReadAllLines(users))
				{
					string[] f = line.Split('\t');
					p._passwords[f[0]] = f[1];
					p._lists[f[0]] = f.Skip(2).ToList();
				}
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread accept = new Thread(() =>
			{
				while (true)
				{
					ThreadPool.QueueUserWorkItem(p.Serve, listener.AcceptTcpClient());
				}
			});
			accept.IsBackground = true;
			accept.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		void Serve(object o)
		{
			using (TcpClient client = (TcpClient)o)
			{
				NetworkStream stream = client.GetStream();
				int code = 200;
				string type = "text/xml; charset=utf-8";
				byte[] answer;
				try
				{
					string[] lines = ReadLine(stream, "\r\n\r\n").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					string[] request = lines[0].Split(' ');
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (string line in lines.Skip(1))
					{
						headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
					}
					if (headers.ContainsKey("Expect"))
					{
						Send(stream, "HTTP/1.1 100 Continue\r\n\r\n");
					}
					byte[] body = new byte[0];
					if (headers.ContainsKey("Content-Length"))
					{
						body = new BinaryReader(stream).ReadBytes(int.Parse(headers["Content-Length"]));
					}
					else if (headers.ContainsKey("Transfer-Encoding"))
					{
						MemoryStream m = new MemoryStream();
						for (int n; (n = Convert.ToInt32(ReadLine(stream, "\r\n").Trim(), 16)) > 0; ReadLine(stream, "\r\n"))
						{
							m.Write(new BinaryReader(stream).ReadBytes(n), 0, n);
						}
						ReadLine(stream, "\r\n");
						body = m.ToArray();
					}
					// proxy form carries the absolute URL; origin form the path and a Host header
					Uri uri = new Uri(request[1].StartsWith("/") ? "http://" + headers["Host"] + request[1] : request[1]);
					answer = Answer(uri, body, ref type);
					if (answer == null)
					{
						code = 404;
						type = "text/plain";
						answer = Encoding.UTF8.GetBytes("Not found: " + uri);
					}
				}
				catch (Exception e)
				{
					code = 500;
					type = "text/plain";
					answer = Encoding.UTF8.GetBytes(e.ToString());
				}
				Send(stream, "HTTP/1.1 " + code + (code == 200 ? " OK" : code == 404 ? " Not Found" : " Server Error")
					+ "\r\nContent-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(answer, 0, answer.Length);
			}
		}

		static string ReadLine(Stream stream, string end)
		{
			StringBuilder s = new StringBuilder();
			while (s.Length < end.Length || s.ToString(s.Length - end.Length, end.Length) != end)
			{
				int b = stream.ReadByte();
				if (b < 0)
				{
					throw new IOException("connection closed");
				}
				s.Append((char)b);
			}
			return s.ToString();
		}

		static void Send(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		byte[] Answer(Uri uri, byte[] body, ref string type)
		{
			switch ((uri.Host + uri.AbsolutePath).ToLowerInvariant())
			{
				case "www.feedster.com/rss.php":
					return Param(uri, "type") == "opml" ? Opml(Param(uri, "q")) : Rss(Param(uri, "q"));
				case "www.feedster.com/search.php":
					type = "text/html; charset=utf-8";
					return Html(Param(uri, "q"));
				case "www.feedsearch.example/test/searchrssfeeds.asmx":
					return Zoop(body);
				case "webservices.example/subsharmonizer.rem":
					return Harmonize(body);
			}
			string file = Path.GetFullPath(Path.Combine(_folder, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'))));
			if (!file.StartsWith(_folder + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				return null;
			}
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".htm":
				case ".html":
					type = "text/html";
					break;
				case ".txt":
					type = "text/plain";
					break;
				case ".xml":
				case ".rss":
				case ".rdf":
				case ".opml":
					type = "text/xml";
					break;
				default:
					type = "application/octet-stream";
					break;
			}
			return File.ReadAllBytes(file);
		}

		static string Param(Uri uri, string name)
		{
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
			{
				if (pair.StartsWith(name + "="))
				{
					return Uri.UnescapeDataString(pair.Substring(name.Length + 1).Replace('+', ' '));
				}
			}
			return "";
		}

		static string Child(XmlNode node, string name)
		{
			XmlNode child = node.SelectSingleNode("*[local-name()='" + name + "']");
			return child == null ? null : child.InnerText;
		}

		static bool Holds(string text, string[] words)
		{
			return words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		// the feed files under the folder that hold every word of q, each with its matching items
		List<Feed> Search(string q)
		{
			string[] words = q.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			List<Feed> found = new List<Feed>();
			foreach (string file in Directory.GetFiles(_folder, "*", SearchOption.AllDirectories))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				try
				{
					doc.Load(file);
				}
				catch (Exception)
				{
					continue;
				}
				XmlNode channel = doc.SelectSingleNode("//*[local-name()='channel']");
				if (channel == null)
				{
					continue;
				}
				Feed feed = new Feed();
				feed.Url = "http://" + file.Substring(_folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
				feed.Title = Child(channel, "title");
				feed.Link = Child(channel, "link");
				feed.Description = Child(channel, "description");
				foreach (XmlNode item in doc.SelectNodes("//*[local-name()='item']"))
				{
					if (Holds(item.InnerText, words))
					{
						feed.Items.Add(item);
					}
				}
				if (feed.Items.Count > 0 || Holds(feed.Title + " " + feed.Description, words))
				{
					found.Add(feed);
				}
			}
			return found;
		}

		static byte[] Xml(Action<XmlWriter> write)
		{
			MemoryStream m = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(m, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				write(w);
			}
			return m.ToArray();
		}

		byte[] Rss(string q)
		{
			return Xml(w =>
			{
				w.WriteStartElement("rss");
				w.WriteAttributeString("version", "2.0");
				w.WriteStartElement("channel");
				w.WriteElementString("title", "Feedster search: " + q);
				w.WriteElementString("link", "http://www.feedster.com/search.php?q=" + Uri.EscapeDataString(q));
				w.WriteElementString("description", "Weblog items about " + q);
				foreach (Feed feed in Search(q))
				{
					foreach (XmlNode item in feed.Items)
					{
						w.WriteStartElement("item");
						foreach (string name in new string[] { "title", "link", "description", "guid" })
						{
							if (Child(item, name) != null)
							{
								w.WriteElementString(name, Child(item, name));
							}
						}
						DateTime date;
						if (DateTime.TryParse(Child(item, "pubDate") ?? Child(item, "date"), out date))
						{
							w.WriteElementString("pubDate", date.ToUniversalTime().ToString("R"));
						}
						w.WriteStartElement("source");
						w.WriteAttributeString("url", feed.Url);
						w.WriteString(feed.Title);
						w.WriteEndElement();
						w.WriteEndElement();
					}
				}
				w.WriteEndDocument();
			});
		}

		byte[] Opml(string q)
		{
			return Xml(w =>
			{
				w.WriteStartElement("opml");
				w.WriteAttributeString("version", "1.1");
				w.WriteStartElement("head");
				w.WriteElementString("title", "Feedster search: " + q);
				w.WriteEndElement();
				w.WriteStartElement("body");
				foreach (Feed feed in Search(q))
				{
					w.WriteStartElement("outline");
					w.WriteAttributeString("type", "rss");
					w.WriteAttributeString("text", feed.Title);
					w.WriteAttributeString("title", feed.Title);
					w.WriteAttributeString("description", feed.Description);
					w.WriteAttributeString("xmlUrl", feed.Url);
					w.WriteAttributeString("htmlUrl", feed.Link);
					w.WriteEndElement();
				}
				w.WriteEndDocument();
			});
		}

		byte[] Html(string q)
		{
			string title = WebUtility.HtmlEncode("Feedster search: " + q);
			StringBuilder s = new StringBuilder("<html><head><title>" + title + "</title></head><body><h2>" + title + "</h2>");
			foreach (Feed feed in Search(q))
			{
				foreach (XmlNode item in feed.Items)
				{
					s.Append("<p><a href=\"" + WebUtility.HtmlEncode(Child(item, "link")) + "\">" + WebUtility.HtmlEncode(Child(item, "title"))
						+ "</a><br>" + Child(item, "description") + "<br><i>" + WebUtility.HtmlEncode(feed.Title) + "</i></p>");
				}
			}
			return Encoding.UTF8.GetBytes(s.Append("</body></html>").ToString());
		}

		static Version ParseVersion(string s)
		{
			Version v;
			return Version.TryParse(Regex.Match(s, @"\d+(\.\d+)+").Value, out v) ? v : new Version(0, 0);
		}

		// a SOAP call answered with a DataSet, written as the generated client reads it (schema and diffgram)
		byte[] Zoop(byte[] body)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(body));
			XmlNode call = doc.SelectSingleNode("//*[local-name()='Body']/*");
			DataSet data = new DataSet();
			if (call.LocalName == "CheckVersion")
			{
				DataTable table = data.Tables.Add("Version");
				table.Columns.Add("url");
				string file = Path.Combine(_folder, UpdatePath, "version.txt");
				if (File.Exists(file) && ParseVersion(File.ReadAllText(file)) > ParseVersion(call.InnerText))
				{
					table.Rows.Add("http://" + UpdatePath);
				}
			}
			else if (call.LocalName == "SearchRssFeeds")
			{
				DataTable table = data.Tables.Add("Feeds");
				foreach (string column in new string[] { "title", "xmlUrl", "htmlUrl", "description" })
				{
					table.Columns.Add(column);
				}
				foreach (Feed feed in Search(call.InnerText))
				{
					table.Rows.Add(feed.Title, feed.Url, feed.Link, feed.Description);
				}
			}
			else
			{
				return null;
			}
			return Xml(w =>
			{
				w.WriteStartElement("soap", "Envelope", Soap);
				w.WriteStartElement("soap", "Body", Soap);
				w.WriteStartElement(call.LocalName + "Response", "http://tempuri.org/");
				w.WriteStartElement(call.LocalName + "Result");
				((IXmlSerializable)data).WriteXml(w);
				w.WriteEndDocument();
			});
		}

		static byte[] XmlRpc(string inner)
		{
			return Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><methodResponse>" + inner + "</methodResponse>");
		}

		static byte[] Fault(int code, string text)
		{
			return XmlRpc("<fault><value><struct><member><name>faultCode</name><value><int>" + code
				+ "</int></value></member><member><name>faultString</name><value><string>" + SecurityElement.Escape(text)
				+ "</string></value></member></struct></value></fault>");
		}

		// harmonizer calls: (user, password[, feed URLs]); setup makes the user, the others need the user's password
		byte[] Harmonize(byte[] body)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(body));
			string method = doc.SelectSingleNode("/methodCall/methodName").InnerText.Trim();
			XmlNodeList values = doc.SelectNodes("/methodCall/params/param/value");
			string user = values[0].InnerText, password = values[1].InnerText, known;
			List<string> urls = new List<string>();
			if (values.Count > 2)
			{
				foreach (XmlNode v in values[2].SelectNodes("array/data/value"))
				{
					urls.Add(v.InnerText);
				}
			}
			lock (_passwords)
			{
				bool setup = method == "subsHarmonizer.setup";
				if (_passwords.TryGetValue(user, out known) ? known != password : !setup)
				{
					return Fault(1, known != null ? "Wrong password for " + user : "No such user: " + user);
				}
				if (setup)
				{
					_passwords[user] = password;
					_lists[user] = new List<string>();
				}
				List<string> list = _lists[user];
				switch (method)
				{
					case "subsHarmonizer.startup":
						return XmlRpc("<params><param><value><array><data>"
							+ string.Concat(list.Select(u => "<value><string>" + SecurityElement.Escape(u) + "</string></value>"))
							+ "</data></array></value></param></params>");
					case "subsHarmonizer.setup":
					case "subsHarmonizer.subscribe":
						list.AddRange(urls.Where(u => !list.Contains(u)).Distinct().ToList());
						break;
					case "subsHarmonizer.unsubscribe":
						list.RemoveAll(urls.Contains);
						break;
					default:
						return Fault(2, "No such method: " + method);
				}
				File.WriteAllLines(Path.Combine(_folder, "harmonizer.txt"),
					_passwords.Keys.Select(u => u + "\t" + _passwords[u] + string.Concat(_lists[u].Select(x => "\t" + x))));
			}
			return XmlRpc("<params><param><value><boolean>1</boolean></value></param></params>");
		}
	}
}
