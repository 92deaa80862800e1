/*
 * Serve publishes a feed on FeedServer whose item links, guids and comments point back to pages of
 * the same server, each titled by its path, so clicking, navigating and opening comments all land
 * on pages whose titles the tests can check. Tests subscribe through ProgramTests.Subscribe, then
 * act on the content browser by item id, found in the Items table by title, and read the address
 * box, tab titles and node text. Context menus are opened with AppDriver.Post so the test can pick
 * an entry while the menu's modal loop runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using workingTitle;
using Xunit;
using Record = workingTitle.Record;

namespace Tests
{
	// Reading items, views, font size, item actions, links and tabs, help pages and the tree, then the unread counts they rest on.
	public class ReadingTests
	{
		// Serves a feed whose links, guids and comments are pages of the server, titled by their path.
		static void Serve(FeedServer server, string title, params string[] items)
		{
			// The site address becomes the server root, and a guid g-a1 becomes root + "a1", so
			// every guid is a working address.
			server.Pages["/" + title] = ProgramTests.Feed(title, items).Replace("http://site.example/", server.Root).Replace("<guid>g-", "<guid>" + server.Root);
			foreach (string i in items)
			{
				// Each item gets a page and a comments page, titled "a1" and "a1 comments".
				server.Pages["/" + i] = Page(i);
				server.Pages["/" + i + "/comments"] = Page(i + " comments");
			}
		}

		static string Page(string title)
		{
			// Every page links to a1's comments, so a click near the top left of any page follows
			// that link.
			return "<html><head><title>" + title + "</title></head><body><a href='/a1/comments'>" + title + "</a></body></html>";
		}

		static ContentTreeNode Feed(AppDriver app, FeedServer server, string title, params string[] items)
		{
			Serve(server, title, items);
			return ProgramTests.Subscribe(app, server.Root + title, title);
		}

		static string Id(string title)
		{
			// The record id is also the element id of the item in the content document; First
			// throws if no item has this title.
			return dbUtils.Database.GetTable("Items").GetRecords().Cast<Record>().First(r => (string)r.Values["title"] == title).Values["id"].ToString();
		}

		// Clicks an item beside its title, away from its link and its expand image.
		static void Read(AppDriver app, string title)
		{
			app.Click(Id(title), x: 300);
		}

		// Right-clicks the item a1 on the content tab, picks from the menu the program shows (a modal loop in Mono) and closes it.
		static void ItemMenu(AppDriver app, string action)
		{
			// Tab 0 is the content tab that shows the items.
			AppDriver.OnUI(() => app.Tabs.SelectedIndex = 0);
			// Posted rather than run with OnUI, because the menu blocks until it closes.
			AppDriver.Post(() => app.Click(Id("a1"), MouseButtons.Right));
			app.ContextMenu("_contextMenuItem", action);
			// Hide is called by reflection, since the menu is not closed by the pick alone.
			AppDriver.Post(() => AppDriver.Invoke(app.Field<ContextMenu>("_contextMenuItem"), "Hide"));
		}

		static bool Shown(AppDriver app, string title)
		{
			// An item counts as shown when its id is present in the content document.
			return AppDriver.OnUI(() => ((mshtml.IHTMLDocument3)app.Document).getElementById(Id(title)) != null);
		}

		static string Address(AppDriver app)
		{
			return AppDriver.OnUI(() => app.Field<ComboBox>("_comboBox").Text);
		}

		static void WaitForTab(AppDriver app, string title)
		{
			// Waits until the tab exists and is the selected one.
			AppDriver.WaitFor(() => app.TabTitles.Contains(title) && app.Tabs.SelectedTab.Text == title);
		}

		static void OnClick(Control c)
		{
			// OnClick is protected, so it is invoked by reflection.
			AppDriver.OnUI(() => AppDriver.Invoke(c, "OnClick", EventArgs.Empty));
		}

		[Fact]
		public void ReadingAnItemMarksItReadAndShowsItsLink()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				Serve(server, "Alpha", "a1", "a2", "a3");
				// a guid that is no URL leaves the link in the address box
				server.Pages["/Alpha"] = server.Pages["/Alpha"].Replace("<guid>" + server.Root + "a3", "<guid>g-a3");
				ContentTreeNode node = ProgramTests.Subscribe(app, server.Root + "Alpha", "Alpha");
				app.Select(node);
				// the wheel before any item is selected selects none
				AppDriver.OnUI(() => AppDriver.Invoke(app.Content, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120)));
				Read(app, "a3");
				// Reading a3 lowers the count from 3 to 2.
				Assert.Equal("Alpha (2)", node.Text);
				Assert.Equal(server.Root + "a3", Address(app));
				// undated items are shown newest last: a3, a2, a1
				foreach ((Keys key, string item) in new[] { (Keys.Down, "a2"), (Keys.Space, "a1"), (Keys.W, "a2"), (Keys.Up, "a3"), (Keys.S, "a2") })
				{
					app.Key(key);
					// Down and S move to the next item, W and Up to the previous one, and Space is
					// also expected to reach the next item.
					Assert.Equal(server.Root + item, Address(app));
				}
				// Moving onto a2 and a1 read them, so no unread count is left.
				Assert.Equal("Alpha", node.Text);

				// The first click on expand hides the descriptions and the second shows them
				// again.
				app.Click("expand", x: 10);
				Assert.Contains("display:none", app.ContentText);
				app.Click("expand", x: 10);
				Assert.DoesNotContain("display:none", app.ContentText);
			}
		}

		[Fact]
		public void ViewUnreadItemsAndTitlesOnly()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				app.Select(Feed(app, server, "Alpha", "a1", "a2"));
				Read(app, "a1");
				ComboBox view = app.Field<ComboBox>("_viewComboBox");
				// Index 1 shows unread items only, so a1, already read, drops out.
				AppDriver.OnUI(() => view.SelectedIndex = 1);
				Assert.False(Shown(app, "a1"));
				Assert.True(Shown(app, "a2"));
				AppDriver.OnUI(() => view.SelectedIndex = 0);
				Assert.True(Shown(app, "a1"));

				app.Menu("View", "Titles Only");
				// Splitting on display:none gives one more piece than there are matches, so 3
				// pieces mean 2 hidden descriptions, one per item.
				Assert.Equal(2, app.ContentText.Split(new[] { "display:none" }, 0).Length - 1);
				// F2 toggles Titles Only back off.
				app.Press(Keys.F2);
				Assert.DoesNotContain("display:none", app.ContentText);
			}
		}

		[Fact]
		public void MarkAllAsReadForTheSelectedOrTheClickedNode()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				ContentTreeNode a = Feed(app, server, "Alpha", "a1", "a2");
				ContentTreeNode b = Feed(app, server, "Beta", "b1");
				app.Select(a);
				// the handlers let queued calls run (DoEvents) before they are done: wait for their last step
				app.Menu("Edit", "Mark All as Read");
				AppDriver.WaitFor(() => !app.ContentText.Contains("titleUnRead"));
				// Only the selected node is marked; Beta keeps its one unread item.
				Assert.Equal(new[] { "Alpha", "Beta (1)" }, new[] { a.Text, b.Text });
				// From the tree menu, the clicked node is marked even though Alpha stays selected.
				app.TreeMenu(b, "Mark All as Read");
				AppDriver.WaitFor(() => b.Text == "Beta");
				Assert.True(dbUtils.Database.GetTable("Items").GetRecords().Cast<Record>().All(r => (bool)r.Values["read"]));
			}
		}

		[Fact]
		public void FontSizeFromTheMenuAndTheKeys()
		{
			using (AppDriver app = AppDriver.Start())
			{
				Func<string> size = () => AppDriver.OnUI(() => app.Document.body.style.fontSize);
				app.Menu("View", "Font Size", "Largest");
				Assert.Equal("x-large", size());
				// After Largest, Ctrl with 2, 3, 4 and 5 steps down to x-small and Ctrl+1 returns
				// to x-large.
				foreach ((Keys key, string css) in new[] { (Keys.D2, "large"), (Keys.D3, "medium"), (Keys.D4, "small"), (Keys.D5, "x-small"), (Keys.D1, "x-large") })
				{
					app.Press(Keys.Control | key);
					Assert.Equal(css, size());
				}
			}
		}

		[Fact]
		public void ItemActionsOnARightClickedItem()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				Serve(server, "Beta", "b1");
				Serve(server, "Alpha", "a1");
				// The source element points to the Beta feed, which gives the item menu its
				// Subscribe to Beta entry.
				server.Pages["/Alpha"] = server.Pages["/Alpha"].Replace("</item>", "<source url=\"" + server.Root + "Beta\">Beta</source></item>");
				app.Select(ProgramTests.Subscribe(app, server.Root + "Alpha", "Alpha"));
				ItemMenu(app, "View/Add Comments");
				WaitForTab(app, "a1 comments");

				ItemMenu(app, "Html");
				Editor editor = AppDriver.Dialog<Editor>();
				// The editor holds the item's title link, a br and its description.
				Assert.Equal("<a href='" + server.Root + "a1'>a1</a><br>Text of a1", AppDriver.OnUI(() => editor.richTextBox1.Text));
				AppDriver.OnUI(() => editor.DialogResult = DialogResult.OK);
				AppDriver.WaitFor(() => !editor.Visible);
				Read(app, "a1");
				// F4 on the selected item opens the same editor.
				app.Press(Keys.F4, up: false);
				editor = AppDriver.Dialog<Editor>();
				AppDriver.OnUI(() => editor.DialogResult = DialogResult.OK);

				ItemMenu(app, "Subscribe to Beta");
				// The node may not exist yet, hence the null-conditional.
				AppDriver.WaitFor(() => app.Node("Beta")?.totalUnread == 1);
			}
		}

		[Fact]
		public void LinksOpenTabsThatTheAddressBarWorks()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				ContentTreeNode node = Feed(app, server, "Alpha", "a1");
				app.Select(node);
				// Clicking the unread title opens the item's page in its own tab.
				app.Click("titleUnRead");
				WaitForTab(app, "a1");

				ComboBox box = app.Field<ComboBox>("_comboBox");
				AppDriver.OnUI(() => box.Text = server.Root + "a1/comments");
				AppDriver.OnUI(() => AppDriver.Invoke(box, "OnKeyDown", new KeyEventArgs(Keys.Enter)));
				WaitForTab(app, "a1 comments");
				AppDriver.OnUI(() => box.Text = server.Root + "a1");
				// The last check box beside the address box goes to the typed address.
				OnClick(AppDriver.OnUI(() => box.Parent.Controls.OfType<CheckBox>().Last()));
				WaitForTab(app, "a1");
				// From here the history moves are expected to reuse tabs, so this count is
				// compared below.
				int tabs = app.TabTitles.Length;
				// R typed into the address box is no refresh key
				AppDriver.OnUI(() => app.Form.ActiveControl = box);
				app.Press(Keys.R);
				Assert.Equal("a1", AppDriver.OnUI(() => app.Tabs.SelectedTab.Text));
				// Focus goes back to the tree so later keys act as shortcuts.
				AppDriver.OnUI(() => app.Form.ActiveControl = app.Tree);

				// a link in a page opens in its own tab, which keeps its history
				AppDriver.OnUI(() =>
				{
					MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);
					AppDriver.Invoke(app.Tabs.SelectedTab.Controls[0], "OnMouseDown", e);
					AppDriver.Invoke(app.Tabs.SelectedTab.Controls[0], "OnMouseUp", e);
				});
				WaitForTab(app, "a1 comments");
				app.Menu("View", "Back");
				WaitForTab(app, "a1");
				app.Menu("View", "Forward");
				WaitForTab(app, "a1 comments");
				server.Pages["/a1/comments"] = Page("again");
				app.Menu("View", "Refresh");
				WaitForTab(app, "again");
				// Back and Stop run in one UI call, so Stop cancels the back move and the tab
				// stays on the refreshed page.
				AppDriver.OnUI(() => { app.Menu("View", "Back"); app.Menu("View", "Stop"); });
				Thread.Sleep(500);
				Assert.Equal("again", AppDriver.OnUI(() => app.Tabs.SelectedTab.Text));
				Assert.Equal(tabs, app.TabTitles.Length);

				Label close = AppDriver.OnUI(() => app.Tabs.Parent.Controls.OfType<Label>().First(l => l.Text == "\u00d7"));
				OnClick(close);
				// The × label closes the selected page tab.
				Assert.Equal(tabs - 1, app.TabTitles.Length);
				AppDriver.OnUI(() => app.Tabs.SelectedIndex = 0);
				// With the content tab selected, the × is expected to close nothing.
				OnClick(close);
				Assert.Equal(tabs - 1, app.TabTitles.Length);

				// with external links on, a page that is no web address opens in a tab
				string local = Path.Combine(Helpers.TempDir(), "local.html");
				File.WriteAllText(local, Page("local"));
				Settings settings = app.Field<Settings>("_settings");
				settings.bExternalLinks = true;
				// The changed settings are written back into the form's field so the program reads
				// the new value.
				app.SetField("_settings", settings);
				AppDriver.OnUI(() => box.Text = local);
				AppDriver.OnUI(() => AppDriver.Invoke(box, "OnKeyDown", new KeyEventArgs(Keys.Enter)));
				WaitForTab(app, "local");
				settings.bExternalLinks = false;
				app.SetField("_settings", settings);
				// The content tab is selected again so R and F5 act on it.
				AppDriver.OnUI(() => app.Tabs.SelectedIndex = 0);

				// R and F5 redraw the content tab with the items a refresh stored
				string[] items = { "a1" };
				foreach ((Keys key, string item) in new[] { (Keys.R, "a2"), (Keys.F5, "a3") })
				{
					// items grows to a1,a2 and then a1,a2,a3; a1 was read by clicking its title,
					// so the expected unread counts are 1 and then 2.
					items = items.Concat(new[] { item }).ToArray();
					Serve(server, "Alpha", items);
					app.Menu("Tools", "Refresh Subscriptions");
					AppDriver.WaitFor(() => node.totalUnread == items.Length - 1);
					app.Idle();
					// The refresh stores the new item without redrawing the content tab until the
					// key is pressed.
					Assert.False(Shown(app, item));
					app.Press(key);
					Assert.True(Shown(app, item));
				}
			}
		}

		[Fact]
		public void HelpPagesOpenInTabs()
		{
			using (AppDriver app = AppDriver.Start())
			{
				app.Press(Keys.F1);
				WaitForTab(app, "Help");
				// Help opens beside the content tab, making two tabs.
				Assert.Equal(2, app.TabTitles.Length);
				app.Menu("Help", "About");
				WaitForTab(app, "About");
				app.Menu("Help", "Visit Forums");
				app.Menu("Help", "Report a Bug");
				// Forums and Report a Bug are checked by the addresses they add to the address
				// box's list.
				string[] urls = AppDriver.OnUI(() => app.Field<ComboBox>("_comboBox").Items.Cast<string>().ToArray());
				Assert.Contains("http://newsreader.example/forums/index.php?c=2", urls);
				Assert.Contains("http://newsreader.example/mantis", urls);
			}
		}

		[Fact]
		public void SubscriptionTreeShowsTheHiddenTree()
		{
			using (AppDriver app = AppDriver.Start())
			{
				// The hide control is the first Label inside the first Label of the tree's parent.
				Label hide = AppDriver.OnUI(() => app.Tree.Parent.Controls.OfType<Label>().First().Controls.OfType<Label>().First());
				OnClick(hide);
				Assert.False(AppDriver.OnUI(() => app.Tree.Visible));
				app.Menu("View", "Subscription Tree");
				Assert.True(AppDriver.OnUI(() => app.Tree.Visible));
				OnClick(hide);
				// F10 is expected to bring the hidden tree back.
				app.Press(Keys.F10);
				Assert.True(AppDriver.OnUI(() => app.Tree.Visible));
			}
		}

		[Fact]
		public void TheBrowserZoomsAndBindsItsEventsToAPageItLoads()
		{
			using (FeedServer server = new FeedServer())
			{
				server.Pages["/p"] = "<html><body><div><p id='x'>plain</p></div></body></html>";
				workingTitle.WebBrowser browser = null;
				string events = "";
				object zoom = AppDriver.OnUI(() =>
				{
					// The browser is built alone on the UI thread, which first gets a
					// WindowsFormsSynchronizationContext.
					SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
					browser = new workingTitle.WebBrowser(null, false);
					browser.HtmlEvent += (o, e) => events += e.Event.type + " ";
					browser.ChangeFontSize(4);
					object none = null, level = null;
					// With a null input, ExecWB with OLECMDID_ZOOM returns the current zoom in
					// level, expected to be the 4 set just before.
					browser.axWebBrowser1.ExecWB(SHDocVw.OLECMDID.OLECMDID_ZOOM, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref none, ref level);
					browser.LoadUrl(server.Root + "p");
					return level;
				});
				AppDriver.WaitFor(() => ((mshtml.IHTMLDocument2)browser.axWebBrowser1.Document).body.innerHTML.Contains("plain"));
				// One mouse up is expected to raise exactly one HtmlEvent, of type click.
				AppDriver.OnUI(() => AppDriver.Invoke(browser.axWebBrowser1, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0)));
				Assert.Equal(new[] { "4", "click " }, new[] { zoom.ToString(), events });
				// the DIV that holds an element, which may lie right in the body; the body has none
				mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)browser.axWebBrowser1.Document;
				Assert.Equal("DIV", DhtmlUtils.FindOwner(((mshtml.IHTMLDocument3)doc).getElementById("x")).tagName);
				Assert.Null(DhtmlUtils.FindOwner(doc.body));
			}
		}

		// A folder counts the unread items of every feed below it, nested folders included; reading and
		// marking read update every folder above.
		[Fact]
		public void FolderCountsAreTheTotalOfTheirFeeds()
		{
			using (FeedServer server = new FeedServer())
			using (AppDriver app = AppDriver.Start())
			{
				Serve(server, "Alpha", "a1", "a2");
				Serve(server, "Beta", "b1");
				string opml = Path.GetTempFileName();
				// Alpha sits in Inner inside Top, and Beta directly in Top; the entities in the
				// folder name are expected to decode to "Inner & <Co>".
				File.WriteAllText(opml, "<opml><head><title>T</title></head><body><outline text='Top'><outline text='Inner &amp; &lt;Co&gt;'><outline text='Alpha' xmlUrl='" + server.Root + "Alpha'/></outline><outline text='Beta' xmlUrl='" + server.Root + "Beta'/></outline></body></opml>");
				AppDriver.OnUI(() => AppDriver.Invoke(app.Form, "ImportOpml", opml, false));
				// Top's 3 is Alpha's 2 plus Beta's 1.
				AppDriver.WaitFor(() => app.Node("Top") != null && app.Node("Top").totalUnread == 3);
				app.Idle();
				Assert.Equal("Inner & <Co> (2)", app.Node("Inner & <Co>").Text);
				// a folder's title heads its items as text
				app.Select(app.Node("Inner & <Co>"));
				// The folder title is escaped again when it heads the content.
				Assert.Contains("Inner &amp; &lt;Co&gt; | 2 unread", app.ContentText);

				app.Select(app.Node("Alpha"));
				Read(app, "a1");
				// Reading a1 lowers every node above it by one: Alpha 2 to 1, Inner 2 to 1 and Top
				// 3 to 2.
				Assert.Equal(new[] { "Alpha (1)", "Inner & <Co> (1)", "Top (2)" }, new[] { "Alpha", "Inner & <Co>", "Top" }.Select(t => app.Node(t).Text));
				app.TreeMenu(app.Node("Top"), "Mark All as Read");
				AppDriver.WaitFor(() => app.Node("Top").totalUnread == 0);
				// Marking Top read clears the feeds and folders under it as well.
				Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { "Alpha", "Beta", "Inner & <Co>", "Top" }.Select(t => app.Node(t).totalUnread));
			}
		}
	}
}
