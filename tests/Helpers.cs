/*
 * Holds the support code the test classes share: a fresh program database installed through
 * dbUtils, builders for tables and rows, temp folders, free ports, and FeedServer, a small
 * HttpListener site. Because dbUtils.Database is a single static instance that each test replaces,
 * the assembly attribute runs the tests one at a time. FeedServer takes a free loopback port,
 * serves Pages on a background thread and records every request path.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using workingTitle;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class Helpers
	{
		// A database shaped like the program's data/database.bin, made current through dbUtils as the program does.
		public static Database NewDatabase()
		{
			Database db = new Database();
			// Columns with no type suffix are strings; id, subId and the flags carry the types the
			// program reads them as.
			db.AddTable("Items", Columns("id:Int32 subId:Int32 title link description comments guid source sourceUrl enclosureUrl pubDate:DateTime read:Boolean enclosureDownloaded:Boolean inclusionDate:Int64"));
			db.AddTable("Subscriptions", Columns("id:Int32 typeId:Int32 url title link description img_url img_title img_link credentials:Boolean username password item_count:Int32"));
			db.AddTable("Settings", Columns("id:Int32"));
			db.AddTable("Tree", Columns("id:Int32 parentId:Int32 subId:Int32 title"));
			string path = Path.GetTempFileName();
			db.Save(path);
			// The tables are saved to disk and read back by dbUtils.Initialize, so
			// dbUtils.Database, not db, is the instance returned and used by program code.
			dbUtils.Initialize(path);
			File.Delete(path);
			return dbUtils.Database;
		}

		/// <summary>
		/// Each space-separated token is name or name:TypeCode; "read:Boolean" gives a Boolean
		/// column named read and "title" a String column, while an unknown type name makes
		/// Enum.Parse throw.
		/// </summary>
		static Table Columns(string spec)
		{
			Table t = new Table();
			foreach (string c in spec.Split(' '))
			{
				string[] p = c.Split(':');
				t.AddAttribute(new workingTitle.Attribute(p[0], p.Length > 1 ? (TypeCode)Enum.Parse(typeof(TypeCode), p[1]) : TypeCode.String));
			}
			return t;
		}

		/// <summary>
		/// Arguments alternate column name and value, so ("id", 1, "title", "x") becomes {id: 1,
		/// title: x}; an odd count throws at pairs[i + 1].
		/// </summary>
		public static void Insert(Table t, params object[] pairs)
		{
			ListDictionary values = new ListDictionary();
			for (int i = 0; i < pairs.Length; i += 2)
				values.Add(pairs[i], pairs[i + 1]);
			t.InsertRecord(values);
		}

		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static int FreePort()
		{
			// Port 0 makes the system choose a free port; the listener is stopped at once so
			// HttpListener can bind that port.
			var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}
	}

	// Serves fixed documents by path on 127.0.0.1; a path in Protected asks for basic auth user:pass.
	class FeedServer : IDisposable
	{
		HttpListener listener = new HttpListener();
		/// <summary>
		/// Ends in a slash, so tests append a path without a leading one.
		/// </summary>
		public string Root;
		public System.Collections.Generic.Dictionary<string, string> Pages = new System.Collections.Generic.Dictionary<string, string>();
		public string Protected;
		/// <summary>
		/// Written on the serving thread under a lock on the list itself.
		/// </summary>
		public System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();

		public FeedServer()
		{
			Root = "http://127.0.0.1:" + Helpers.FreePort() + "/";
			listener.Prefixes.Add(Root);
			listener.Start();
			// A background thread does not keep the test process alive.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				// GetContext throws once Dispose closes the listener, and that ends the loop.
				try { c = listener.GetContext(); } catch { return; }
				string path = c.Request.Url.AbsolutePath;
				lock (Requests) Requests.Add(path);
				string body;
				// The protected check comes before the page lookup, so a protected page is served
				// only with this exact header; found pages keep the default status 200.
				if (path == Protected && c.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:pass")))
				{
					c.Response.StatusCode = 401;
					c.Response.AddHeader("WWW-Authenticate", "Basic realm=\"feeds\"");
					body = "";
				}
				else if (!Pages.TryGetValue(path, out body))
				{
					c.Response.StatusCode = 404;
					body = "";
				}
				byte[] data = Encoding.UTF8.GetBytes(body);
				c.Response.OutputStream.Write(data, 0, data.Length);
				// Close sends the response and ends the exchange.
				c.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
