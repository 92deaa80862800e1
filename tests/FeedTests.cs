/*
 * Checks RSSFile against feeds served over loopback HTTP by FeedServer and against a temp file,
 * and checks rssSubscriptions against a fresh database from Helpers.NewDatabase. Each Load test
 * puts one document under a path, loads the server's address and reads back the parsed channel and
 * items. The subscription test writes item rows straight into the Items table, reloads the
 * subscriptions from the database, renders them directly and through PageEngine, and then deletes
 * the subscription.
 */
using System.Collections;
using System.IO;
using workingTitle;
using Xunit;

namespace Tests
{
	public class FeedTests
	{
		/// <summary>
		/// An RSS 2.0 feed whose first item uses the dc and content modules plus an enclosure,
		/// comments and source, and whose second item has only a plain description and an RFC 822
		/// pubDate, so one load covers both kinds of item.
		/// </summary>
		const string Rss = @"<?xml version=""1.0"" encoding=""utf-8""?>
<rss version=""2.0"" xmlns:dc=""http://purl.org/dc/elements/1.1/"" xmlns:content=""http://purl.org/rss/1.0/modules/content/"">
<channel><title>Local News</title><link>http://news.example/</link><description>All of it</description>
<image><url>http://news.example/logo.png</url><title>News logo</title><link>http://news.example/logo</link></image>
<item><title>First</title><link>http://news.example/1</link><guid>http://news.example/1</guid><dc:date>2024-01-02T10:00:00Z</dc:date>
<content:encoded><![CDATA[<p>Full story</p>]]></content:encoded><enclosure url=""http://news.example/a.mp3"" length=""10"" type=""audio/mpeg""/>
<comments>http://news.example/1#c</comments><source url=""http://other.example/rss"">Other</source></item>
<item><title>Second</title><description>Plain &amp; short</description><pubDate>Tue, 02 Jan 2024 11:00:00 GMT</pubDate></item>
</channel></rss>";

		/// <summary>
		/// An RSS 1.0 (RDF) feed whose items are siblings of the channel rather than its children;
		/// the second item has no link.
		/// </summary>
		const string Rdf = @"<?xml version=""1.0""?>
<rdf:RDF xmlns:rdf=""http://www.w3.org/1999/02/22-rdf-syntax-ns#"" xmlns=""http://purl.org/rss/1.0/"">
<channel><title>Rdf Feed</title><link>http://rdf.example/</link></channel>
<item><title>R1</title><link>http://rdf.example/r1</link></item><item><title>R2</title></item></rdf:RDF>";

		[Fact]
		public void LoadReadsRss2WithItsModules()
		{
			// Disposing the server closes its listener, which ends the serving thread and frees
			// the port for the next test.
			using (FeedServer server = new FeedServer())
			{
				server.Pages["/feed.xml"] = Rss;
				RSSFile rss = new RSSFile();
				Assert.True(rss.Load(server.Root + "feed.xml"));
				Assert.Equal("2.0", rss.version);
				Assert.Equal("Local News http://news.example/", rss.channel.title + " " + rss.channel.link);
				Assert.Equal("News logo http://news.example/logo.png", rss.channel.image.title + " " + rss.channel.image.url);
				Assert.Equal(2, rss.channel.items.Length);
				Item first = rss.channel.items[0];
				// The dc:date value is expected in pubDate exactly as written, not reformatted.
				Assert.Equal("2024-01-02T10:00:00Z", first.pubDate);
				// The CDATA of content:encoded is expected in description, with its markup turned
				// into entities.
				Assert.Equal("&lt;p&gt;Full story&lt;/p&gt;", first.description);
				Assert.Equal("http://news.example/a.mp3", first.enclosure.url);
				Assert.Equal("Other", first.source.source);
				Assert.Equal("http://other.example/rss", first.source.url);
				Assert.Equal("http://news.example/1#c", first.comments);
				// The entity in a plain description is expected to stay escaped as &amp;.
				Assert.Equal("Plain &amp; short", rss.channel.items[1].description);
			}
		}

		[Fact]
		public void LoadReadsRdfItemsOutsideTheChannel()
		{
			using (FeedServer server = new FeedServer())
			{
				server.Pages["/rdf"] = Rdf;
				RSSFile rss = new RSSFile();
				Assert.True(rss.Load(server.Root + "rdf"));
				Assert.Equal("Rdf Feed", rss.channel.title);
				// Both items are expected, the linkless one included, even though neither sits
				// inside the channel element.
				Assert.Equal(new[] { "R1", "R2" }, new[] { rss.channel.items[0].title, rss.channel.items[1].title });
			}
		}

		[Fact]
		public void LoadSendsCredentialsAndFindsTheFeedOfAWebsite()
		{
			using (FeedServer server = new FeedServer())
			{
				server.Pages["/private.xml"] = Rss;
				// The server answers this path with 401 unless the Basic header carries user:pass,
				// so a true Load shows that RSSFile sent these credentials.
				server.Protected = "/private.xml";
				RSSFile rss = new RSSFile();
				rss.Credentials = true;
				rss.username = "user";
				rss.password = "pass";
				Assert.True(rss.Load(server.Root + "private.xml"));

				// A page with no feed of its own, only a link rel=alternate of type
				// application/rss+xml pointing at feed.xml.
				server.Pages["/site"] = "<html><head><link rel=\"alternate\" type=\"application/rss+xml\" href=\"" + server.Root + "feed.xml\"></head><body>Site</body></html>";
				server.Pages["/feed.xml"] = Rss;
				rss = new RSSFile();
				rss.AutoDiscovery = true;
				Assert.True(rss.Load(server.Root + "site"));
				// After discovery, url holds the feed's address rather than the page's.
				Assert.Equal(server.Root + "feed.xml", rss.url);
				Assert.Equal("Local News", rss.channel.title);
			}
		}

		[Fact]
		public void LoadRefusesAPageThatIsNoFeed()
		{
			using (FeedServer server = new FeedServer())
			{
				server.Pages["/page"] = "<html><body>No feed here</body></html>";
				Assert.False(new RSSFile().Load(server.Root + "page"));
				// An unknown path gets a 404 with an empty body, and Load is expected to return
				// false for it as well.
				Assert.False(new RSSFile().Load(server.Root + "missing"));
			}
		}

		[Fact]
		public void SaveAndCreateInstanceRoundTrip()
		{
			RSSFile rss = new RSSFile();
			rss.version = "2.0";
			rss.channel.title = "Saved";
			Item item = new Item();
			item.title = "One";
			rss.channel.AddItem(item);
			// GetTempFileName creates an empty file, which Save then writes over.
			string path = Path.GetTempFileName();
			rss.Save(path);
			RSSFile back = RSSFile.CreateInstance(path);
			Assert.Equal("Saved", back.channel.title);
			Assert.Equal("One", back.channel.items[0].title);
			// CreateInstance is expected to return null for a file that does not exist.
			Assert.Null(RSSFile.CreateInstance(path + ".missing"));
		}

		[Fact]
		public void SubscriptionsAddLoadRenderAndDelete()
		{
			// NewDatabase replaces dbUtils.Database, so the rssSubscriptions below read and write
			// these empty tables.
			Database db = Helpers.NewDatabase();
			RSSFile rss = new RSSFile();
			rss.channel.title = "Local News";
			rss.channel.link = "http://news.example/";
			rss.url = "http://news.example/rss";
			rssSubscriptions subs = new rssSubscriptions();
			rssSubscription sub = subs.Add(rss, "http://news.example/rss");
			// Adding the same url a second time is expected to return the subscription object that
			// already exists.
			Assert.Same(sub, subs.Add(rss, "http://news.example/rss"));
			Table items = db.GetTable("Items");
			// Rows go straight into Items under the subscription's id: one read and one unread, so
			// the unread total below is 1.
			Helpers.Insert(items, "id", 1, "subId", sub.m_id, "title", "Read one", "description", "&lt;b&gt;old&lt;/b&gt;", "pubDate", new System.DateTime(2024, 1, 1), "read", true);
			Helpers.Insert(items, "id", 2, "subId", sub.m_id, "title", "New one", "link", "http://news.example/2", "pubDate", new System.DateTime(2024, 1, 2), "read", false);

			rssSubscriptions loaded = new rssSubscriptions();
			loaded.Load();
			Assert.Equal("Local News", loaded.GetSubscription(sub.m_id).Name);
			Assert.Equal(1, loaded.GetSubscription(sub.m_id).GetTotalUnread());

			// The escaped description is expected back as real markup, and the read and unread
			// titles carry different span ids.
			string all = loaded.GetHtml(sub.m_id, true, true, false);
			Assert.Contains("<b>old</b>", all);
			Assert.Contains("titleRead", all);
			Assert.Contains("<a href='http://news.example/2'><span id='titleUnRead'>New one", all);
			// With the third flag false the read item is left out; with the fourth flag true
			// descriptions are hidden with display:none.
			string unread = loaded.GetHtml(sub.m_id, true, false, true);
			Assert.DoesNotContain("Read one", unread);
			Assert.Contains("style='display:none'", unread);

			Hashtable page = new Hashtable { { "id", sub.m_id.ToString() }, { "header", "true" }, { "read", "true" }, { "titles_only", "False" } };
			// The page keys header, read and titles_only mirror the flags used for all, so
			// PageEngine must produce the same string.
			Assert.Equal(all, new PageEngine(loaded).processPage(page));

			// Delete is expected to remove the item rows and the subscription row, and to drop the
			// subscription from memory.
			loaded.Delete(sub.m_id);
			Assert.Empty(items.GetRecords());
			Assert.Empty(db.GetTable("Subscriptions").GetRecords());
			Assert.Null(loaded.GetSubscription(sub.m_id));
		}
	}
}
