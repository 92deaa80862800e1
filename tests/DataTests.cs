/*
 * Every test here except the last rules drives the real main form through AppDriver, with a local
 * FeedServer serving the feeds. Menu and tree-menu clicks are only posted, so the helpers that
 * follow them (Dialog, MessageBoxText, FileDialog, WaitFor) wait on the UI thread until the
 * program gets there. Save writes the records to the data directory, and Restart then starts the
 * program on them. Get reads private fields by reflection, both the program's own and those of the
 * Windows Forms classes the tests reach into. The tree tests build PersonalTreeView directly on a
 * fresh database and rebuild it from the Tree table.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using workingTitle;
using Xunit;
using Record = workingTitle.Record;
using static Tests.AppDriver;
using static Tests.ProgramTests;

namespace Tests
{
	// Later starts, the launcher, the wizard, folders, properties, refresh, import, export, options, enclosures and the tray through the main form, then the rules of the tree, dedupe and OPML.
	public class DataTests
	{
		/// <summary>
		/// Alpha at /a.xml has the items a1 and a2, and Beta at /b.xml has b1; tests add or replace
		/// pages while the server runs.
		/// </summary>
		static FeedServer Server()
		{
			FeedServer s = new FeedServer();
			s.Pages["/a.xml"] = Feed("Alpha", "a1", "a2");
			s.Pages["/b.xml"] = Feed("Beta", "b1");
			return s;
		}

		/// <summary>
		/// Private fields of a base class are not found through a derived type, so callers pass the
		/// type that declares the field, such as TreeView for the tree.
		/// </summary>
		static object Get(object o, Type t, string field)
		{
			return t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// Types into the tree's label box and presses Enter.
		static void Edit(AppDriver app, string text)
		{
			// Runs synchronously on the UI thread, so the label edit is committed before Edit
			// returns and Node can find the new title.
			OnUI(() =>
			{
				TextBox box = (TextBox)Get(app.Tree, typeof(TreeView), "edit_text_box");
				box.Text = text;
				Invoke(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			});
		}

		// A folder from File > New > New Folder, or the tree menu of its parent, named in its label box.
		static ContentTreeNode Folder(AppDriver app, ContentTreeNode parent, string title)
		{
			// The click is only posted, but Edit's call is queued behind it on the same UI thread,
			// so the label box is open when the text goes in.
			if (parent == null)
			{
				app.Menu("File", "New", "New Folder");
			}
			else
			{
				app.TreeMenu(parent, "New", "New Folder");
			}
			Edit(app, title);
			// Node gives the first node with this title, so a folder is found only if no earlier
			// node has the same title.
			return app.Node(title);
		}

		// Types a path into the file name box of Mono's open or save dialog and presses Open or Save.
		static void FileDialog(string path)
		{
			Form form = null;
			// Mono's open and save dialogs show a form of this type, and its owner field holds the
			// FileDialog.
			WaitFor(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null);
			object dialog = Get(form, form.GetType(), "owner");
			// Mono's dialog hangs if closed while it draws a thumbnail: let it draw no more and finish the one it draws
			Thread.Sleep(300);
			// thumbs is null when the view has no thumbnail creator.
			object view = Get(dialog, typeof(FileDialog), "mwfFileView"), thumbs = Get(view, view.GetType(), "thumbCreator");
			if (thumbs != null)
			{
				// With the delegate cleared, no further thumbnails are drawn.
				thumbs.GetType().GetField("thumbnailDelegate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(thumbs, null);
			}
			// Taking and releasing the creator's lock waits for a thumbnail still being drawn; a
			// new object stands in when there is no creator.
			lock (thumbs == null ? new object() : Get(thumbs, thumbs.GetType(), "lockobject"))
			{
			}
			OnUI(() =>
			{
				((ComboBox)Get(dialog, typeof(FileDialog), "fileNameComboBox")).Text = path;
				((Button)Get(dialog, typeof(FileDialog), "openSaveButton")).PerformClick();
			});
		}

		/// <summary>
		/// The text goes into a new temp file whose path is returned, for the imports fed through
		/// FileDialog.
		/// </summary>
		static string Write(string text)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, text);
			return path;
		}

		static XmlElement Outline(string file, string path)
		{
			XmlDocument d = new XmlDocument();
			d.Load(file);
			// "F/Many" becomes /opml/body/outline[@text='F']/outline[@text='Many']; the result is
			// null when no outline matches.
			return (XmlElement)d.SelectSingleNode("/opml/body" + string.Concat(path.Split('/').Select(t => "/outline[@text='" + t + "']")));
		}

		static ArrayList Records(string table)
		{
			// The running program's database, read without waiting for the UI thread.
			return dbUtils.Database.GetTable(table).GetRecords();
		}

		// Saves the data as Exit does, for AppDriver.Restart.
		static void Save()
		{
			// Writes to the same data directory that AppDriver.Start fills.
			OnUI(() => dbUtils.Database.SaveRecords(Path.Combine(Dir, "data") + "/"));
		}

		static void Options(AppDriver app, Action<Options> set)
		{
			app.Menu("Tools", "Options");
			Options o = Dialog<Options>();
			OnUI(() =>
			{
				set(o);
				// The changes and the OK click run in one UI call, so the dialog closes with all
				// of them set.
				Button(o, "OK").PerformClick();
			});
			// the dialog is hidden once its loop has ended, and the settings are stored right after
			WaitFor(() => !o.Visible);
			// Waits until any aggregator run set off by the new settings is over.
			app.Idle();
		}

		static void Next(Form wizard, string url)
		{
			// Posted because Next > may open a message box, and a blocking call would not return
			// until the box closed; MessageBoxText closes it.
			Post(() =>
			{
				wizard.Controls.Find("txtUrl", true)[0].Text = url;
				Button(wizard, "Next >").PerformClick();
			});
		}

		// The New Subscription wizard, just opened, on its URL page.
		static NewSubscription Wizard()
		{
			NewSubscription wizard = Dialog<NewSubscription>();
			// A blocking call here, because the intro page opens no box.
			OnUI(() => Button(wizard, "Next >").PerformClick());
			return wizard;
		}

		[Fact]
		public void NewSubscriptionWizardFindsTheFeedOfAWebsiteAndAddsItIntoTheClickedFolder()
		{
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				// /site is a web page whose alternate link points to b.xml, so the wizard must
				// find the feed through it; /page links no feed.
				server.Pages["/site"] = "<html><link rel=\"alternate\" href=\"" + server.Root + "b.xml\"></html>";
				server.Pages["/page"] = "<html>No feed</html>";
				ContentTreeNode sites = Folder(app, null, "Sites");
				app.TreeMenu(sites, "New", "New Subscription");
				NewSubscription wizard = Wizard();
				Next(wizard, "");
				Assert.Equal("Please enter a Website or Rss Url", MessageBoxText());
				Next(wizard, server.Root + "page");
				Assert.Equal("This does not seem to be a valid RSS resource, please try again.", MessageBoxText());
				Next(wizard, server.Root + "site");
				OnUI(() => Button(wizard, "Finish").PerformClick());
				WaitFor(() => app.Node("Beta") != null);
				app.Idle();
				// The wizard opened from Sites' tree menu puts Beta inside that folder.
				Assert.Same(sites, app.Node("Beta").Parent);
				// Beta's single item b1 is stored and shown.
				Assert.Single(Records("Items"));
				Assert.Contains("Text of b1", app.ContentText);

				// after a feed's menu, File > New > New Folder adds a top folder; after a deleted folder's, the wizard adds at the top
				app.TreeMenu(app.Node("Beta"), "Mark All as Read");
				Assert.Null(Folder(app, null, "Top").Parent);
				// Deleting Sites also removes Beta.
				app.TreeMenu(sites, "Delete");
				app.Menu("File", "New", "New Subscription");
				wizard = Wizard();
				Next(wizard, server.Root + "a.xml");
				OnUI(() => Button(wizard, "Finish").PerformClick());
				WaitFor(() => app.Node("Alpha") != null);
				Assert.Null(app.Node("Alpha").Parent);
			}
		}

		// The older Add Subscription dialog, which no menu opens: a feed loaded by its address is subscribed by Add.
		[Fact]
		public void TheAddDialogSubscribesAFeedLoadedByItsAddress()
		{
			using (FeedServer server = Server())
			{
				string url = OnUI(() =>
				{
					string subscribed = null;
					// The handlers are called directly inside one UI call, so the dialog is never
					// shown.
					using (AddSubscription dialog = new AddSubscription())
					{
						dialog.SubscribeClicked += (o, e) => subscribed = e.url;
						dialog.txtSearch.Text = server.Root + "a.xml";
						// The search loads the address, so lbSearch gets an entry to select.
						Invoke(dialog, "btnSearch_Click", null, EventArgs.Empty);
						dialog.lbSearch.SelectedIndex = 0;
						// Subscribe raises SubscribeClicked with the address of the selected
						// entry.
						Invoke(dialog, "btnSubscribe_Click", null, EventArgs.Empty);
					}
					return subscribed;
				});
				Assert.Equal(server.Root + "a.xml", url);
			}
		}

		[Fact]
		public void FoldersAreMadeRenamedAndDeletedAndTheTreeOutlivesARestart()
		{
			using (FeedServer server = Server())
			{
				using (AppDriver app = AppDriver.Start())
				{
					ContentTreeNode work = Folder(app, null, "Work");
					ContentTreeNode inner = Folder(app, work, "Old");
					app.TreeMenu(inner, "Rename");
					Edit(app, "Inner");
					ContentTreeNode alpha = Subscribe(app, server.Root + "a.xml", "Alpha");
					// an edit started by a click offers the bare title
					OnUI(() => alpha.BeginEdit());
					Assert.Equal("Alpha", OnUI(() => ((TextBox)Get(app.Tree, typeof(TreeView), "edit_text_box")).Text));
					// Enter on the unchanged title keeps the name Alpha.
					Edit(app, "Alpha");
					// Work is selected before Beta is subscribed.
					app.Select(work);
					app.TreeMenu(Subscribe(app, server.Root + "b.xml", "Beta"), "Delete");
					app.Idle();
					Assert.Null(app.Node("Beta"));
					// Dispose saves nothing, so the records are written here for the restart to
					// read.
					Save();
				}
				using (AppDriver app = AppDriver.Restart())
				{
					Assert.Same(app.Node("Work"), app.Node("Inner").Parent);
					Assert.Same(app.Node("Inner"), app.Node("Alpha").Parent);
					// Only Work remains at the top once Beta is gone.
					Assert.Equal(1, app.Tree.Nodes.Count);
					// the feed's own title, stored when it was first read, heads its items
					app.Select(app.Node("Alpha"));
					Assert.Contains(">Alpha</a>", app.ContentText);
					app.TreeMenu(app.Node("Work"), "Delete");
					app.Idle();
					// Deleting the top folder clears the tree and the Tree, Subscriptions and
					// Items tables, so the sum is zero.
					Assert.Equal(0, app.Tree.Nodes.Count + Records("Tree").Count + Records("Subscriptions").Count + Records("Items").Count);
				}
			}
		}

		[Fact]
		public void PropertiesShowAFoldersTitleAndTheDetailsOfAFeedFromTheWizard()
		{
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				app.Menu("File", "New", "New Subscription");
				NewSubscription wizard = Wizard();
				Next(wizard, server.Root + "a.xml");
				OnUI(() => Button(wizard, "Finish").PerformClick());
				WaitFor(() => app.Node("Alpha") != null);
				ContentTreeNode alpha = app.Node("Alpha");
				app.TreeMenu(Folder(app, null, "News"), "Properties");
				PropertiesFolder folder = Dialog<PropertiesFolder>();
				Assert.Equal("News", OnUI(() => folder.lblTitle.Text));
				OnUI(() => Button(folder, "OK").PerformClick());
				app.TreeMenu(alpha, "Properties");
				PropertiesRSS feed = Dialog<PropertiesRSS>();
				// The description and home page come from the channel that Feed writes for Alpha.
				Assert.Equal(new[] { "Alpha", "About Alpha", "http://site.example/", server.Root + "a.xml" }, OnUI(() => new[] { feed.lblTitle.Text, feed.lblDescription.Text, feed.lblHomepage.Text, feed.lblAddress.Text }));
				OnUI(() => Button(feed, "OK").PerformClick());
			}
		}

		[Fact]
		public void ImportAddsTheOpmlUnderAFolderNamedFromItsTitleOrTellsItIsNoOpml()
		{
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				bool progress = false;
				// The handler runs on the UI thread and notes whether the Importing window is
				// visible while the tree repaints, which shows the import reported progress.
				OnUI(() => app.Tree.Invalidated += delegate { progress |= Application.OpenForms.OfType<Importing>().Any(f => f.Visible); });
				app.Menu("File", "Import Subscriptions (opml)");
				FileDialog(Write("<opml><head><title>My Reader</title></head><body><outline text='Blogs'><outline text='Alpha' type='rss' xmlUrl='" + server.Root + "a.xml'/></outline><outline text='Beta' type='rss' xmlUrl='" + server.Root + "b.xml'/></body></opml>"));
				// Alpha has two unread items once its feed has been read.
				WaitFor(() => app.Node("Alpha")?.totalUnread == 2);
				app.Idle();
				// The OPML title names the folder that takes the whole import, and Blogs keeps
				// Alpha nested under it.
				Assert.Same(app.Node("My Reader"), app.Node("Blogs").Parent);
				Assert.Same(app.Node("My Reader"), app.Node("Beta").Parent);
				Assert.True(progress);
				app.Menu("File", "Import Subscriptions (opml)");
				FileDialog(Write("no opml here"));
				Assert.StartsWith("Sorry, this is not a valid opml file.", MessageBoxText());
			}
		}

		[Fact]
		public void OptionsAreStoredInTheSettingsAndAppliedAtTheNextStart()
		{
			// The restart sets the process-wide default proxy, and the finally block puts the old
			// one back for later tests.
			IWebProxy saved = WebRequest.DefaultWebProxy;
			try
			{
				using (AppDriver app = AppDriver.Start())
				{
					Options(app, o =>
					{
						// Index 1 of the content interval becomes the value 1 in the settings and
						// a timer interval of 1800000 ms, which is 30 minutes, after the restart.
						o.cbContentInterval.SelectedIndex = 1;
						o.cbProxy.Checked = o.checkDownload.Checked = o.cbExternalLinks.Checked = true;
						o.tbProxyServer.Text = "http://127.0.0.1:3128";
						o.tbUsername.Text = "user";
						o.tbPassword.Text = "pass";
						o.tbDir.Text = "/tmp/enc";
					});
					var s = ((Record)Records("Settings")[0]).Values;
					// Settings column names, in the same order as the expected values.
					Assert.Equal(new object[] { 1, true, "http://127.0.0.1:3128", "user", "pass", true, "/tmp/enc", true }, new[] { "contentInterval", "manualProxy", "proxy_server", "proxy_username", "proxy_password", "enclosureDownload", "encPath", "external_links" }.Select(k => s[k]));
					Save();
				}
				using (AppDriver app = AppDriver.Restart())
				{
					Assert.Equal(1800000, app.Field<System.Timers.Timer>("m_aggTimer").Interval);
					WebProxy proxy = (WebProxy)WebRequest.DefaultWebProxy;
					NetworkCredential user = (NetworkCredential)proxy.Credentials;
					// The proxy Address is a Uri, and its string form adds the trailing slash.
					Assert.Equal("http://127.0.0.1:3128/ user pass", proxy.Address + " " + user.UserName + " " + user.Password);
					Settings set = app.Field<Settings>("_settings");
					Assert.True(set.bEnclosuresEnabled && set.bExternalLinks && set.sEnclosureDownloadFolder == "/tmp/enc");
				}
			}
			finally
			{
				WebRequest.DefaultWebProxy = saved;
			}
		}

		[Fact]
		public void EnclosuresOfStoredItemsAreDownloadedByTheTimerAndShownInATab()
		{
			// Removed first, so no file from an earlier run can pass the check.
			string dir = Path.Combine(Dir, "downloads");
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				// the file is named from the address's last segment, whichever separator ends the one before
				server.Pages["/e.xml"] = Feed("Casts", "c1").Replace("</item>", "<enclosure url=\"" + server.Root + "casts\\c1.mp3\" length=\"4\" type=\"audio/mpeg\"/></item>");
				server.Pages["/casts/c1.mp3"] = "tune";
				Options(app, o =>
				{
					o.checkDownload.Checked = true;
				});
				Subscribe(app, server.Root + "e.xml", "Casts");
				// Calls the timer's handler directly instead of waiting for m_encTimer to fire.
				OnUI(() => Invoke(app.Form, "m_encTimer_Elapsed", null, null));
				// The single stored item is flagged once its enclosure is saved.
				WaitFor(() => (bool)((Record)Records("Items")[0]).Values["enclosureDownloaded"]);
				Assert.Equal("tune", File.ReadAllText(Path.Combine(dir, "c1.mp3")));
				app.Menu("View", "Enclosures");
				// The tab View > Enclosures opens is titled with the downloads folder.
				WaitFor(() => app.TabTitles.Any(t => t.EndsWith("downloads")));
			}
		}

		[Fact]
		public void TheWindowHidesToTheTrayAndExitPurgesSavesExportsAndQuits()
		{
			// Exit exports to mySubs.opml in the working directory; deleting it first makes the
			// check read this run's export.
			string opml = Path.GetFullPath("mySubs.opml");
			File.Delete(opml);
			using (FeedServer server = Server())
			{
				server.Pages["/m.xml"] = Feed("Many", "m1", "m2", "m3", "m4", "m5", "m6", "m7");
				using (AppDriver app = AppDriver.Start())
				{
					Folder(app, null, "F");
					Subscribe(app, server.Root + "m.xml", "Many");
					// The feed shrinks to one item before the refresh.
					server.Pages["/m.xml"] = Feed("Many", "m1");
					app.Menu("Tools", "Refresh Subscriptions");
					app.Menu("View", "Titles Only");
					app.Idle();
					// Close only hides the form, as the next line checks.
					OnUI(() => app.Form.Close());
					Assert.False(OnUI(() => app.Form.Visible));
					// Double-clicks the tray icon through the private icon field of NotifyIconEx.
					OnUI(() => Invoke(Get(app.Field<JCMLib.NotifyIconEx>("notifyIcon1"), typeof(JCMLib.NotifyIconEx), "icon"), "OnDoubleClick", EventArgs.Empty));
					Assert.True(OnUI(() => app.Form.Visible));
					OnUI(() => app.Form.Close());
					app.ContextMenu("_contextMenuNotify", "Open");
					WaitFor(() => app.Form.Visible);
					// Quits rises when a message loop ends, so a higher count and a disposed form
					// show that Exit finished.
					int quits = Quits;
					app.Menu("File", "Exit");
					WaitFor(() => Quits > quits && app.Form.IsDisposed);
				}
				using (AppDriver app = AppDriver.Restart())
				{
					Assert.True(app.Field<bool>("_bTitlesOnly"));
					Assert.Equal(server.Root + "m.xml", Outline(opml, "F/Many").GetAttribute("xmlUrl"));
					// All seven items are still stored after the first exit.
					Assert.Equal(7, Records("Items").Count);
					int quits = Quits;
					app.ContextMenu("_contextMenuNotify", "Exit");
					WaitFor(() => Quits > quits && app.Form.IsDisposed);
				}
				using (AppDriver app = AppDriver.Restart())
				{
					// After the second exit six items remain.
					Assert.Equal(6, Records("Items").Count);
				}
			}
		}

		[Fact]
		public void ALaterRunRefreshesEveryFeedAndANewVersionOpensTheUpdatePage()
		{
			using (FeedServer server = Server())
			{
				using (AppDriver app = AppDriver.Start())
				{
					Subscribe(app, server.Root + "b.xml", "Beta");
					Assert.Equal(1, app.TabTitles.Length);
					((Record)Records("Settings")[0]).Values.Remove(Application.ProductVersion);
					// Saved without the Settings entry keyed by the running version, so the
					// restart looks like the first start of a new version.
					Save();
				}
				// Beta gains b2 before the restart, so the start-up refresh must raise its unread
				// count to 2.
				server.Pages["/b.xml"] = Feed("Beta", "b1", "b2");
				using (AppDriver app = AppDriver.Restart())
				{
					WaitFor(() => app.Node("Beta").totalUnread == 2);
					WaitFor(() => app.TabTitles.Contains("What's new"));
				}
			}
		}

		/// <summary>
		/// Returns false, so an Assert.True that calls it fails after the stuck process is killed.
		/// </summary>
		static bool Kill(Process p)
		{
			p.Kill();
			return false;
		}

		static Process Launch(string feed)
		{
			// Starts the built program under mono in a process of its own, with a feed: argument,
			// from the test directory.
			return Process.Start(new ProcessStartInfo("mono", "\"Vox Lite.exe\" feed:" + feed) { WorkingDirectory = Dir, UseShellExecute = false });
		}

		[Fact]
		public void TheLauncherSubscribesAFeedAndASecondLaunchHandsItsFeedToTheFirst()
		{
			using (FeedServer server = Server())
			using (Process first = Launch(server.Root + "a.xml"))
			{
				try
				{
					// The first launch has read its feed, so it is up; it may take up to 60
					// seconds to start.
					WaitFor(() => server.Requests.Contains("/a.xml"), 60);
					using (Process second = Launch(server.Root + "b.xml"))
					{
						Assert.True(second.WaitForExit(30000) || Kill(second));
					}
					// The second launch has exited, yet b.xml is requested, by the first process,
					// which is still running.
					WaitFor(() => server.Requests.Contains("/b.xml"));
					Assert.False(first.HasExited);
				}
				finally
				{
					first.Kill();
				}
			}
		}

		// The rules the jobs rest on (the OPML nesting is the export test's).

		[Fact]
		public void TheTreeTableKeepsNestingTitlesAndOrderAndADeletedFolderTakesAllBelowIt()
		{
			// Called for its effect of a fresh database, which the tree and Records work on.
			Helpers.NewDatabase();
			rssSubscriptions subs = new rssSubscriptions();
			PersonalTreeView tree = new PersonalTreeView();
			// Every folder is named "New Folder" until renamed; b sits under a.
			FolderTreeNode a = tree.createNewFolder(null), b = tree.createNewFolder(a);
			tree.createNewFolder(null);
			tree.UpdateTitle("A", a);
			RSSFile rss = new RSSFile();
			rss.channel.title = "Feed";
			tree.addRssSubscription(subs.Add(rss, "http://feed.example/"), tree.createNewFolder(b));
			tree.createNewFolder(a);
			// A second folder under A comes after b, so children keep the order they were made in.
			Assert.Equal("A, A/New Folder, A/New Folder/New Folder, A/New Folder/New Folder/Feed, A/New Folder, New Folder", Shape());
			// Deleting b also removes its folder, the Feed node and the subscription record.
			tree.deleteFolder(b, subs);
			Assert.Equal("A, A/New Folder, New Folder", Shape());
			Assert.Empty(Records("Subscriptions"));
		}

		// The tree as Populate rebuilds it from the Tree table.
		static string Shape()
		{
			// A new tree filled from the Tree table, so the checks see what was stored and not the
			// live tree.
			PersonalTreeView tree = new PersonalTreeView();
			tree.Populate(null);
			return string.Join(", ", Flat(tree.Nodes));
		}

		static System.Collections.Generic.IEnumerable<string> Flat(TreeNodeCollection nodes)
		{
			// Depth first, each title prefixed by its ancestors' titles, e.g. "A/New Folder/Feed".
			return nodes.Cast<ContentTreeNode>().SelectMany(n => new[] { n.title }.Concat(Flat(n.Nodes).Select(t => n.title + "/" + t)));
		}

		static string NoGuid(params string[] items)
		{
			// Each item spec is "title link description", with "-" leaving that element out; "t6 -
			// d6" gives an item with title t6 and description d6 but no link, and none gets a
			// guid.
			return Feed("Plain").Replace("</channel>", string.Concat(items.Select(i => i.Split(' ')).Select(p => "<item><title>" + p[0] + "</title>" + (p[1] == "-" ? "" : "<link>http://site.example/" + p[1] + "</link>") + (p[2] == "-" ? "" : "<description>" + p[2] + "</description>") + "</item>")) + "</channel>");
		}

		[Fact]
		public void ItemsWithoutAGuidAreStoredOnceIfTitleOrLinkOrDescriptionMatches()
		{
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				// The first read stores the item t1 l1 d1.
				server.Pages["/n.xml"] = NoGuid("t1 l1 d1");
				Subscribe(app, server.Root + "n.xml", "Plain");
				// a field the item lacks is not compared
				server.Pages["/n.xml"] = NoGuid("t1 l1 d1", "t1 l2 d2", "t3 l1 d3", "t4 l4 d1", "t5 l5 d5", "t6 - d6", "t7 - -");
				app.Menu("Tools", "Refresh Subscriptions");
				app.Idle();
				// t1, t2, t3 and t4 each repeat the stored item's title, link or description, so
				// they are dropped; t5 is new, and t6 and t7 have no link to compare.
				Assert.Equal(new[] { "t1", "t5", "t6", "t7" }, Records("Items").Cast<Record>().Select(r => (string)r.Values["title"]).OrderBy(t => t));
			}
		}

		[Fact]
		public void ExportWritesTheTreeAsNestedOutlinesAsTheOpmlImportMadeIt()
		{
			using (FeedServer server = Server())
			using (AppDriver app = AppDriver.Start())
			{
				string a = server.Root + "a.xml";
				app.Menu("File", "Import Subscriptions (opml)");
				// No head title here; Alpha has only a title attribute and a lower-case xmlurl,
				// and beside it sit an empty outline and one of type link.
				FileDialog(Write("<opml><body><outline text='L1'><outline text='Küste'><outline title='Alpha' xmlurl='" + a + "'/></outline><outline text='Empty'/><outline text='Link' type='link'/></outline></body></opml>"));
				WaitFor(() => app.Node("Alpha") != null);
				app.Idle();
				string path = Path.Combine(Helpers.TempDir(), "out.opml");
				app.Menu("File", "Export Subscriptions (opml)");
				FileDialog(path);
				WaitFor(() => File.Exists(path));
				app.Idle();
				// Without an OPML title the folder is "Imported Subscriptions", the non-ASCII name
				// survives, and the address comes out as xmlUrl.
				Assert.Equal(a, Outline(path, "Imported Subscriptions/L1/Küste/Alpha").GetAttribute("xmlUrl"));
				// The empty outline is exported without a type, and the link outline is not
				// exported.
				Assert.Equal("", Outline(path, "Imported Subscriptions/L1/Empty").GetAttribute("type"));
				Assert.Null(Outline(path, "Imported Subscriptions/L1/Link"));
			}
		}
	}
}
