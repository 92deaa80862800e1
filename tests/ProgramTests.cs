/*
 * Drives the running program through AppDriver: a first run, subscribing to feeds served by
 * FeedServer, refreshing them, and showing a feed's items. Feed builds an RSS 2.0 document from a
 * title and item names, and Subscribe adds it through the main form and waits until the tree node
 * shows unread items. Calls into the form run on the UI thread through AppDriver.OnUI, and waits
 * poll with AppDriver.WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using workingTitle;
using Xunit;

namespace Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// Each name i becomes an item with title, link, description, guid g-i and a comments link,
		/// so Feed("Alpha", "a1") yields one item titled a1; names go in unescaped and must be
		/// valid XML text.
		/// </summary>
		public static string Feed(string title, params string[] items)
		{
			string xml = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>" + title + "</title><link>http://site.example/</link><description>About " + title + "</description>";
			foreach (string i in items)
			{
				xml += "<item><title>" + i + "</title><link>http://site.example/" + i + "</link><description>Text of " + i + "</description><guid>g-" + i + "</guid><comments>http://site.example/" + i + "/comments</comments></item>";
			}
			return xml + "</channel></rss>";
		}

		// Subscribes to a feed the way the launcher and File > New do (AddSubscriptionFromUrl).
		public static ContentTreeNode Subscribe(AppDriver app, string url, string title)
		{
			AppDriver.OnUI(() => app.Form.AddSubscriptionFromUrl(url));
			// Subscribing finishes asynchronously, so this polls for the node and its first unread
			// items; a feed with no items would never satisfy it.
			AppDriver.WaitFor(() => app.Node(title) != null && app.Node(title).totalUnread > 0);
			app.Idle();
			return app.Node(title);
		}

		[Fact]
		public void FirstRunImportsTheDefaultSubscriptionsAndOpensTheWelcomeTab()
		{
			using (AppDriver app = AppDriver.Start(firstRun: true))
			{
				Assert.Equal(new[] { "File", "Edit", "View", "Actions", "Tools", "Help" }, AppDriver.OnUI(() => app.Form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text.Replace("&", "")).ToArray()));
				// The first run is expected to import exactly two top-level folders.
				Assert.Equal(new[] { "News", "Technology" }, AppDriver.OnUI(() => app.Tree.Nodes.Cast<ContentTreeNode>().Select(n => n.title).ToArray()));
				Assert.NotNull(app.Node("Example News"));
				Assert.Equal(2, app.TabTitles.Length);
				Assert.True(app.Field<JCMLib.NotifyIconEx>("notifyIcon1").Visible);
			}
		}

		[Fact]
		public void RefreshStoresNewItemsOnceAndCountsThemUnread()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				server.Pages["/a.xml"] = Feed("Alpha", "a1", "a2");
				ContentTreeNode node = Subscribe(app, server.Root + "a.xml", "Alpha");
				// A node's text shows its unread count in parentheses.
				Assert.Equal(2, node.totalUnread);
				Assert.Equal("Alpha (2)", node.Text);

				// A third item is added; the refresh is expected to store only a3, leaving three
				// rows rather than five.
				server.Pages["/a.xml"] = Feed("Alpha", "a1", "a2", "a3");
				app.Menu("Tools", "Refresh Subscriptions");
				AppDriver.WaitFor(() => node.totalUnread == 3);
				app.Idle();
				Assert.Equal(3, dbUtils.Database.GetTable("Items").GetRecords().Count);
			}
		}

		[Fact]
		public void SelectingAFeedShowsItsItems()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				// a description keeps its markup, but not its script
				server.Pages["/a.xml"] = Feed("Alpha", "a1", "a2").Replace("Text of a2", "&lt;b&gt;Text&lt;/b&gt; of a2&lt;script&gt;count()&lt;/script&gt;");
				ContentTreeNode node = Subscribe(app, server.Root + "a.xml", "Alpha");
				app.Select(node);
				Assert.Contains("a1", app.ContentText);
				Assert.Contains("<b>Text</b> of a2", app.ContentText);
				// The script element is expected to be gone from the shown content.
				Assert.DoesNotContain("count()", app.ContentText);
				Assert.Equal("Alpha", app.TabTitles[0]);
				// The first status bar panel shows the feed title and its unread count.
				Assert.Equal("Alpha | 2 unread items.", AppDriver.OnUI(() => app.Field<StatusBar>("_statusBar").Panels[0].Text));
			}
		}
	}
}
