/*
 * Keeps feed subscriptions in an in-memory list, mirrors them in a "Subscriptions" table and reads
 * their items from an "Items" table through Query objects that are given a table, an operation
 * type and expressions before Run is called. Load fills the list from the database, while
 * Add(RSSFile, string) inserts a new row first; both then go through the private Add, which also
 * registers the feed URL over XML-RPC when the harmonizer flag is on. GetHtml turns one
 * subscription's items into HTML, and Delete removes items, then the subscription row, then the
 * list entry. Enclosure downloads run on a thread-pool thread.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Web;
using CookComputing.XmlRpc;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Ganss.Xss;


namespace workingTitle
{

	/// <summary>
	/// One feed: its database id, feed URL, channel data and how many items Purge should keep.
	/// </summary>
	public class rssSubscription
	{
		/// <summary>
		/// Matches "id" in the Subscriptions table and "subId" in the Items table.
		/// </summary>
		public int m_id;
		public string m_XmlUrl;
		public Channel m_channel;
		/// <summary>
		/// Reads through m_channel, which the constructor creates so that Name is usable before any
		/// data is loaded.
		/// </summary>
		public string Name
		{
			get
			{
				return m_channel.title;
			}
		}

		/// <summary>
		/// Zero, the default, makes Purge delete nothing.
		/// </summary>
		public int iItemCount = 0;


		public string eTag;
		/// <summary>
		/// inidicates whether a username and password are used to access
		/// the rss feed.
		/// </summary>
		public bool credentials;
		/// <summary>
		/// the username to be used for credentials
		/// </summary>
		public string username;
		/// <summary>
		/// the password to be used for credentials
		/// </summary>
		public string password;

		public rssSubscription()
		{
			m_channel = new Channel();
		}

		/// <summary>
		/// Loads every item row of this subscription and returns how many came back, so the cost
		/// grows with the number of items.
		/// </summary>
		public int GetTotal()
		{
			Table table = dbUtils.Database.GetTable("Items");
			Query q = new Query(table);
			q.OperationType = OpType.Select;
			q.AddExpression("subId",OpCode.Equals, m_id);
			ArrayList list = q.Run();
			
			return list.Count;
		}
		/// <summary>
		/// Same as GetTotal with the extra condition read == false, joined by And.
		/// </summary>
		public int GetTotalUnread()
		{
			Table table = dbUtils.Database.GetTable("Items");
			Query q = new Query(table);
			q.OperationType = OpType.Select;
			q.AddExpression("subId",OpCode.Equals, m_id);
			q.AddLogicOperator(LogicCode.And);
			q.AddExpression("read", OpCode.Equals, false);
			ArrayList list = q.Run();
			
			return list.Count;
		}


		/// <summary>
		/// Items come newest first, the first iItemCount+5 are dropped from the list and the rest
		/// are deleted. With iItemCount 10 and 20 rows, 20-15 = 5 &gt; 0, so the 5 oldest are
		/// deleted; with 15 rows or fewer nothing is. Returns true in every case.
		/// </summary>
		public bool Purge()
		{
			if(iItemCount > 0)
			{
				Table table = dbUtils.Database.GetTable("Items");
				Query q = new Query(table);
				q.OperationType = OpType.Select;
				q.AddExpression("subId",OpCode.Equals, m_id);
				q.sortBy  = "pubDate";
				q.sortOrder = SortOrder.Descending;
				ArrayList list = q.Run();

				foreach(Record rec in list)
				{
				}
				if(list.Count - (iItemCount+5) > 0)
				{
					list.RemoveRange(0,iItemCount+5);
					table.Delete(list);
				}
			}
			return true;
		}
	}


	/// <summary>
	/// summary description for a collection of rssSubscriptions
	/// </summary>
	public class rssSubscriptions
	{
		public ArrayList subscriptions;

		/// <summary>
		/// When true, both Add overloads and Delete also call the remote harmonizer service.
		/// </summary>
		public bool _bSubHarmonizerOn = false;

		// takes script and its kin out of the descriptions that feeds send
		private static readonly HtmlSanitizer sanitizer = new HtmlSanitizer();

		public rssSubscriptions()
		{
			subscriptions = new ArrayList();
		}

		/// <summary>
		/// Applies each subscription's own Purge; the returned flags are ignored.
		/// </summary>
		public void Purge()
		{
			foreach(rssSubscription sub in subscriptions)
			{
				sub.Purge();
			}
		}

		/// <summary>
		/// add subscription from add url or from database
		/// </summary>
		/// <param name="subscription"></param>
		private void Add(rssSubscription subscription)
		{
			// The subscription is listed before the remote call, so an exception from that call
			// still leaves it in the list.
			subscriptions.Add(subscription);
			if(_bSubHarmonizerOn == true)
			{
				// A fresh XML-RPC proxy is created on each call.
				ISubsHarmonizer shproxy = 
					(ISubsHarmonizer)XmlRpcProxyGen.Create(
					typeof(ISubsHarmonizer));
		
				string[] xmlUrls = new string[1];
				xmlUrls[0] = subscription.m_XmlUrl;

				shproxy.Subscribe("feeduser","PASSWORD_PLACEHOLDER",xmlUrls);

			}

		}

		/// <summary>
		/// The ListBox shows each subscription's Name property and binds to this same ArrayList.
		/// </summary>
		public void PopulateWithSubscriptions(ListBox lb)
		{
			lb.DisplayMember = "Name";
			lb.DataSource = subscriptions;
		}

		/// <summary>
		/// With read false only unread items are selected; items come oldest first by pubDate. The
		/// header is written up front when header is true, otherwise only when items exist, so no
		/// items and header false give an empty string.
		/// </summary>
		public string GetHtml(int id, bool header, bool read, bool titles_only)
		{
			Table table = dbUtils.Database.GetTable("Items");
			Query q = new Query(table);
			string title,link,description,strId,source;
			DateTime dt;
			StringBuilder s = new StringBuilder();
			q.OperationType = OpType.Select;
			q.AddExpression("subId",OpCode.Equals, id);
			if(read == false)
			{
				q.AddLogicOperator(LogicCode.And);
				q.AddExpression("read", OpCode.Equals, false);
			}
			q.sortBy  = "pubDate";
			q.sortOrder = SortOrder.Ascending;

			ArrayList list = q.Run();
			// Whenever a header is written, id must belong to a listed subscription, because sub
			// is dereferenced there.
			rssSubscription sub = GetSubscription(id);
			if(header == true)
			{
				s.Append("<div id='Header'><a href='"
					+ HttpUtility.HtmlEncode(sub.m_channel.link)
					+ "'>" 
					+ HttpUtility.HtmlEncode(sub.Name) 
					+ "</a></div>");
			}

			if(list != null && list.Count > 0)
			{
				if(header == false )
				{
					s.Append("<div id='Header'><a href='"
						+ HttpUtility.HtmlEncode(sub.m_channel.link)
						+ "'>" 
						+ HttpUtility.HtmlEncode(sub.Name) 
						+ "</a></div>");		
				}

				s.Append("<div id='Content'>");
				foreach(Record rec in list)
				{
				
					
					strId = rec.Values["id"].ToString();
					title = (string)rec.Values["title"] ;
					dt = (DateTime)rec.Values["pubDate"];

					description = (string)rec.Values["description"];
					link = null;
					source = (string)rec.Values["source"];
					string sourceUrl =(string)rec.Values["sourceUrl"] ;

					if(rec.Values["link"] != null)
						{
						link = rec.Values["link"].ToString();
					}
					if(rec.Values["guid"] != null && rec.Values["guid"].ToString().StartsWith("http://")) 
					{
						link = rec.Values["guid"].ToString();
					}

					// Each item's div carries the record id, which ties the markup back to its
					// row.
					s.Append("<div name='item' id='"+ strId +"' name='" +strId+"'>");


					// The two branches differ only in the span id, titleRead or titleUnRead.
					if((bool)rec.Values["read"] == true)
					{
						s.Append("<div id='itemTitle' name='itemTitle'>" +
							"<table width='100%'><tr>" +
							"<td><img id='expand' align='center' src='expand.gif'>" +
							"<a href='" + HttpUtility.HtmlEncode(link) + "'><span id='titleRead'>" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(title)) );
					}
					else
					{
						s.Append("<div id='itemTitle' name='itemTitle'><table width='100%'><tr><td>" +
							"<img id='expand' align='center' src='expand.gif'>" +
							"<a href='" + HttpUtility.HtmlEncode(link) + "'><span id='titleUnRead'>" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(title)));
					}
					s.Append("</span></a></td>" +
						"<td align='right'><span id='pubDate'>" + dt.ToShortDateString() + "</span>" +
						"</td></tr></table></div>");
					// With titles_only the description is still written, only hidden by
					// display:none.
					if(titles_only == true)
					{
						s.Append("<div id='description' name='description' style='display:none'>");
					}
					else
					{
						s.Append("<div id='description' name='description'>");
					}

					if(source != null)
					{
						s.Append("<p>Source: " + HttpUtility.HtmlEncode(source) + "</p>");
					}

					// Escaped markup in the description is decoded into real HTML and then
					// sanitized; the ?? "" covers a null description.
					s.Append(sanitizer.Sanitize(HttpUtility.HtmlDecode(description) ?? "") + "</div>");

					s.Append("</div>");
				}  
				s.Append("</div>");
			}
			return s.ToString();
		}
		/// <summary>
		/// Reads every subscription row; item_count and credentials may be null and are then left
		/// at their defaults, and username and password are read only when credentials is true.
		/// Each row goes through the private Add, so the harmonizer is called per row when the flag
		/// is on.
		/// </summary>
		public void Load()
		{
			Table table = dbUtils.Database.GetTable("Subscriptions");
			Query q = new Query(table);
			ArrayList resultList;
			rssSubscription sub = null;
			q.OperationType = OpType.Select;
			resultList = q.Run();
			foreach(Record rec  in resultList)
			{
				sub = new rssSubscription();
				Channel channel = sub.m_channel;
				sub.m_id = (int) rec.Values["id"];
				channel.title = (string)rec.Values["title"];
				channel.link = (string)rec.Values["link"];
				channel.description = (string)rec.Values["description"];
				sub.m_XmlUrl = (string)rec.Values["url"];
				channel.image.url = (string)rec.Values["img_url"];
				channel.image.title = (string)rec.Values["img_title"];
				channel.image.link = (string)rec.Values["img_link"];
				if(rec.Values["item_count"] != null)
				{
					sub.iItemCount = (int)rec.Values["item_count"];
				}
				if(rec.Values["credentials"] != null)
				{
					sub.credentials = (bool)rec.Values["credentials"];
					if(sub.credentials == true)
					{
						sub.username = (string)rec.Values["username"];
						sub.password = (string)rec.Values["password"];
						
					}					
				}

				Add(sub);
			} 
		}

		/// <summary>
		/// Serializes this object's public fields to subs.xml in the working directory; the finally
		/// block closes the file even when serialization throws.
		/// </summary>
		public void Save()
		{
			XmlSerializer serializer = new XmlSerializer(typeof (rssSubscriptions));
			System.IO.TextWriter writer = new System.IO.StreamWriter("subs.xml");
			try
			{
				serializer.Serialize(writer, this);
			}
			finally
			{
				writer.Close();
			}
		}
    
		public void Import(string strPath)
		{
			XmlDocument subscriptions = new XmlDocument();
			// With no resolver, external DTDs and entities in the imported file are not fetched.
			subscriptions.XmlResolver = null;
			subscriptions.Load(strPath);
			// Selecting node list.
			foreach (XmlNode subscription in subscriptions.DocumentElement.SelectNodes("//outline"))
			{
              
			}
		}
		/// <summary>
		/// Items are deleted before their subscription row. The list entry is removed last, so
		/// GetSubscription can still supply the URL for the harmonizer; an id not in the list makes
		/// Remove a no-op.
		/// </summary>
		public void Delete(int id)
		{
			Database db = dbUtils.Database;
			Table table= db.GetTable("Items");
			Query q = new Query(table);
			q.AddExpression("subId",OpCode.Equals,id);
			q.OperationType = OpType.Delete;
			q.Run();

			table= db.GetTable("Subscriptions");
			q = new Query(table);
			q.AddExpression("id",OpCode.Equals,id);
			q.OperationType = OpType.Delete;
			q.Run();

			if(_bSubHarmonizerOn == true)
			{
				ISubsHarmonizer shproxy = (ISubsHarmonizer)XmlRpcProxyGen.Create(typeof(ISubsHarmonizer));
				string[] xmlUrls = new string[1];
				xmlUrls[0] = GetSubscription(id).m_XmlUrl;

				shproxy.UnSubscribe("feeduser","PASSWORD_PLACEHOLDER",xmlUrls);
			}
			// remove from the concrete list
			subscriptions.Remove(GetSubscription(id));
		}

		/// <summary>
		/// Returns the existing subscription when one's m_XmlUrl equals rss.url. Otherwise the new
		/// one gets its id from GetIdentity, is inserted with typeId 1, then appended to the list.
		/// </summary>
		public rssSubscription Add(RSSFile rss, string url)
		{
			bool bExists = false;
			rssSubscription sub = null;
			Database db = dbUtils.Database;
			Table subscriptionTable= db.GetTable("Subscriptions");

			// make sure the subscription doesn't already exist
			foreach(rssSubscription subscription in subscriptions)
			{
				if (subscription.m_XmlUrl == rss.url)
				{
					bExists = true;
					return subscription;
				}
			}
			// add new subscription
			if (bExists == false)
			{

				sub = new rssSubscription();
				sub.m_XmlUrl = url;
				// Channel data is copied into the subscription's own Channel, which the insert
				// below reads from.
				rss.channel.CopyTo(sub.m_channel);
				Channel sc = sub.m_channel;
				Image image = sub.m_channel.image;
				sub.m_id = subscriptionTable.GetIdentity();

				//insert into database
				ListDictionary list = new ListDictionary();
				list.Add( "id",sub.m_id);
				list.Add( "typeId", 1);
				list.Add( "url",sub.m_XmlUrl);
				list.Add( "title",sc.title);
				list.Add( "link",sub.m_channel.link);
				list.Add( "description",sc.description);
				list.Add( "img_url",image.url);
				list.Add( "img_title",image.title);
				list.Add( "img_link",image.link);
				// Username and password columns are written only when the feed uses credentials.
				if(rss.Credentials == true)
				{
					list.Add( "credentials",true);
					list.Add( "username",rss.username);
					list.Add( "password",rss.password);
				}
				else
				{
					list.Add( "credentials",false);
				}

				subscriptionTable.InsertRecord(list);
				Add(sub);
				return sub;
			}
			return null;
			
		}

		/// <summary>
		/// Writes the name and text of an XML node the serializer does not recognise to the
		/// console.
		/// </summary>
		protected static void serializer_UnknownNode(object sender, XmlNodeEventArgs e) 
		{
			Console.WriteLine("Unknown Node:" 
				+ e.Name + "\t" + e.Text);
		}
    
		protected static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e) 
		{
			System.Xml.XmlAttribute attr = e.Attr;
			Console.WriteLine("Unknown attribute " 
				+ attr.Name + "='" + attr.Value + "'");
		}
		/// <summary>
		/// Only writes the title of the subscription with a matching id to the console; s is left
		/// as it is.
		/// </summary>
		public void WriteSubscriptionHtml(int id,StringBuilder s)
		{
            
			 foreach(rssSubscription rss in subscriptions)
			 {
				 if(id == rss.m_id)
				 {
					 Console.WriteLine("Subscription Found:" + rss.m_channel.title);
				 }
			 }
		}

		public void MarkRssItemRead(int id)
		{
			SqlParameter[] parms = new SqlParameter[0];
			parms = dbUtils.AddParam( parms,"@id",id, ParameterDirection.Input);
			dbUtils.RunSp("sp_markRssItemRead",parms);
		}

		/// <summary>
		/// WaitCallback takes an object, so this binds to the private overload; the call returns at
		/// once and the download runs on the thread pool.
		/// </summary>
		public void DownloadEnclosures(string path)
		{
			WaitCallback wc = new WaitCallback(DownloadEnclosures);
			ThreadPool.QueueUserWorkItem(wc,path);
		}

		/// <summary>
		/// Linear search; returns the first match or null.
		/// </summary>
		public rssSubscription GetSubscription(int subId)
		{
			foreach(rssSubscription rss in subscriptions)
			{
				if(rss.m_id == subId)
				{
					return rss;
				}
			}
			return null;
		}

		/// <summary>
		/// Each pass takes the first pending record and removes it afterwards, so every record is
		/// tried once; a failed download keeps its flag false and is picked up again on a later
		/// run.
		/// </summary>
		private void DownloadEnclosures(Object p)
		{			
			string strDirectory = (string) p;
			string strUrl;
			string strFileName;
			System.Net.WebClient client= new System.Net.WebClient();
			bool download;

			// carry out any downloads marked to be downloaded 
			Table table = (Table) dbUtils.Database.Tables["Items"];
			Query q = new Query(table);
			q.AddExpression("enclosureDownloaded", OpCode.Equals, false);
			ArrayList downloads  = q.Run();
			while(downloads.Count > 0)
			{
				Record rec = (Record) downloads[0];

				download = true;
				strUrl = (string) rec.Values["enclosureUrl"];
				// extract the filename
				// the name ends at the last separator, so the file stays in the folder
				int startPos = strUrl.LastIndexOfAny(new char[] {'/', '\\'});
				strFileName = strUrl.Substring(startPos + 1,
					strUrl.Length - (startPos + 1));
				try
				{
					client.DownloadFile(strUrl,strDirectory + "\\" + strFileName);
				}
				catch(Exception e)
				{
					Console.WriteLine("Web Client Error:" + e.Message);
					download = false;
				}
				if(download == true)
				{
					// update the database
					ListDictionary list = new ListDictionary();
					list.Add("enclosureDownloaded", true);
					// The flag is set only after DownloadFile returned without throwing.
					table.UpdateRecord(rec,list);
				}
				downloads.Remove(rec);

			}			


		}
	}
}
