/*
 * These tests load the services program from its built assembly and start it on the folder this
 * test instance owns. They point the process-wide default web proxy at it, so the app's web
 * requests are answered from that folder. The folder is laid out as host and then path, so a Put
 * before a request decides what the request gets back. Each test drives the app on its UI thread
 * through AppDriver and checks the rendered HTML, message boxes, subscription nodes or downloaded
 * files. The harmonizer tests use an XML-RPC client, and Dispose puts the earlier proxy back.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using CookComputing.XmlRpc;
using workingTitle;
using workingTitle.net.bralavia.www;
using Xunit;

namespace Tests
{
	// The weblog search, the search box, the update check, subscription sync and the SOAP search against the service stand-in (stubs/services), which each test starts on a free port with a
	// folder of its own; the program's requests reach it as their proxy, as the program's proxy setting makes them.
	public class ServicesTests : IDisposable
	{
		/// <summary>
		/// The constructor writes this URL's file as feeds.example/news.xml, which is the folder
		/// layout that makes the URL resolve.
		/// </summary>
		const string Feed = "http://feeds.example/news.xml";
		/// <summary>
		/// Saved before the constructor replaces the process-wide proxy, so Dispose can put it back
		/// once the test ends.
		/// </summary>
		IWebProxy _saved = WebRequest.DefaultWebProxy;
		/// <summary>
		/// Each test instance gets its own folder, so files a test writes with Put do not reach
		/// another test.
		/// </summary>
		string _folder = Helpers.TempDir();

		public ServicesTests()
		{
			Put("feeds.example/news.xml", ProgramTests.Feed("Example News", "Mono news"));
			// Climbs two directories from the test output folder to find the built services
			// executable.
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "stubs", "services", "bin", "Services.exe");
			MethodInfo start = Assembly.LoadFrom(exe).GetType("workingTitle.Services.Program").GetMethod("Start");
			// Start is static, so it is invoked with a null target; the int it returns is the port
			// the proxy below points at.
			int port = (int)start.Invoke(null, new object[] { 0, _folder });
			// The second argument is BypassOnLocal, so local addresses skip the proxy while hosts
			// such as feeds.example go through it.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port, true);
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = _saved;
		}

		/// <summary>
		/// Creates any missing directories under the folder and overwrites an existing file.
		/// </summary>
		void Put(string path, string text)
		{
			string file = Path.Combine(_folder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
		}

		static ISubsHarmonizer Harmonizer()
		{
			return (ISubsHarmonizer)XmlRpcProxyGen.Create(typeof(ISubsHarmonizer));
		}

		/// <summary>
		/// Reads the body after the browser has parsed it, so assertions see the markup as it was
		/// rendered.
		/// </summary>
		static string Html(AxSHDocVw.AxWebBrowser browser)
		{
			return ((mshtml.IHTMLDocument2)browser.Document).body.innerHTML;
		}

		[Fact]
		public void WeblogSearchShowsSamplesAndSubscribesToTheSearchFeed()
		{
			using (AppDriver app = AppDriver.Start())
			{
				app.Menu("File", "New", "New Subscription");
				NewSubscription wizard = AppDriver.Dialog<NewSubscription>();
				// The wizard's browser is in a private field, so reflection reaches it and the
				// test takes the ActiveX control inside.
				AxSHDocVw.AxWebBrowser samples = ((workingTitle.WebBrowser)typeof(NewSubscription).GetField("webBrowser1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard)).axWebBrowser1;
				// Choosing radioSelect3, moving on, typing the term and clicking the search button
				// all run in one UI call, and the HTML is read in that same call.
				string sample = AppDriver.OnUI(() =>
				{
					((RadioButton)wizard.Controls.Find("radioSelect3", true)[0]).Checked = true;
					AppDriver.Button(wizard, "Next >").PerformClick();
					wizard.Controls.Find("txtWeblogSearch", true)[0].Text = "mono";
					((Button)wizard.Controls.Find("btnSearchFeedster", true)[0]).PerformClick();
					return Html(samples);
				});
				Assert.Contains("Mono news", sample);
				// a changed term is searched on Next; the samples keep their markup, but not their script
				Put("feeds.example/birds.xml", ProgramTests.Feed("Birds", "Heron").Replace("Text of Heron", "&lt;b&gt;Heron&lt;/b&gt; seen&lt;script&gt;count()&lt;/script&gt;"));
				sample = AppDriver.OnUI(() =>
				{
					wizard.Controls.Find("txtWeblogSearch", true)[0].Text = "heron";
					AppDriver.Button(wizard, "Next >").PerformClick();
					return Html(samples);
				});
				Assert.Contains("<b>Heron</b> seen", sample);
				Assert.DoesNotContain("count()", sample);
				AppDriver.OnUI(() => AppDriver.Button(wizard, "Finish").PerformClick());
				// The node is added asynchronously, so the test waits for it and lets the app go
				// idle before counting unread items.
				AppDriver.WaitFor(() => app.Node("Feedster search: heron") != null);
				app.Idle();
				Assert.Equal(1, app.Node("Feedster search: heron").totalUnread);
			}
		}

		[Fact]
		public void FeedsterSearchBoxOpensTheResultsInATab()
		{
			using (AppDriver app = AppDriver.Start())
			{
				AppDriver.OnUI(() =>
				{
					// Both members are reached by reflection: the Feedster item is clicked and
					// then Enter goes through the protected OnKeyDown.
					AppDriver.Invoke(app.Field<object>("_searchFeedster"), "PerformClick");
					ComboBox box = app.Field<ComboBox>("_searchComboBox");
					box.Text = "mono";
					AppDriver.Invoke(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
				});
				AppDriver.WaitFor(() => app.TabTitles.Contains("Feedster search: mono"));
				Assert.Contains("Mono news", AppDriver.OnUI(() => Html((AxSHDocVw.AxWebBrowser)app.Tabs.SelectedTab.Controls[0])));
			}
		}

		[Fact]
		public void CheckForUpdatesTellsUpToDateOrDownloadsTheNewerSetup()
		{
			using (AppDriver app = AppDriver.Start())
			{
				app.Menu("Help", "Check for Updates");
				// version.txt does not exist yet at this point, so the first check reports that
				// the app is up to date.
				Assert.Equal("Vox Lite is fully up to date.", AppDriver.MessageBoxText());
				string stamp = Guid.NewGuid().ToString();
				Put("www.feedsearch.example/update/version.txt", "999.0");
				// Each file's content is the unique stamp plus the file's own name, so the copy on
				// disk can be matched to this test's file.
				foreach (string f in new string[] { "setup.exe", "setup1.msi", "setup.ini" })
				{
					Put("www.feedsearch.example/update/" + f, stamp + f);
				}
				app.Menu("Help", "Check for Updates");
				Assert.Contains("new version", AppDriver.MessageBoxText());
				Assert.Equal(stamp + "setup1.msi", File.ReadAllText(Path.Combine(AppDriver.Dir, "setup", "setup1.msi")));
			}
		}

		[Fact]
		public void SynchronizeTakesTheHarmonizersList()
		{
			Put("feeds.example/b.xml", ProgramTests.Feed("Beta", "b1"));
			// The server's list for this user holds only Feed; after Synchronize, Example News
			// appears and the locally added Beta is removed.
			Assert.True(Harmonizer().Setup("YOUR_USERNAME", "YOUR_PASSWORD", new string[] { Feed }));
			using (AppDriver app = AppDriver.Start())
			{
				ProgramTests.Subscribe(app, "http://feeds.example/b.xml", "Beta");
				AppDriver.OnUI(() => app.Form.Synchronize());
				AppDriver.WaitFor(() => app.Node("Example News") != null && app.Node("Beta") == null);
				app.Idle();
			}
		}

		[Fact]
		public void SubscriptionAddsAndDeletesAreReportedToTheHarmonizer()
		{
			Helpers.NewDatabase();
			Assert.True(Harmonizer().Setup("feeduser", "PASSWORD_PLACEHOLDER", new string[0]));
			RSSFile rss = new RSSFile();
			Assert.True(rss.Load(Feed));
			rssSubscriptions subs = new rssSubscriptions();
			// The flag is set directly so that Add and Delete report to the harmonizer.
			subs._bSubHarmonizerOn = true;

			rssSubscription sub = subs.Add(rss, Feed);
			Assert.Equal(new string[] { Feed }, Harmonizer().Startup("feeduser", "PASSWORD_PLACEHOLDER"));
			subs.Delete(sub.m_id);
			Assert.Empty(Harmonizer().Startup("feeduser", "PASSWORD_PLACEHOLDER"));
		}

		[Fact]
		public void HarmonizerAnswersAFaultOnAWrongPassword()
		{
			Assert.True(Harmonizer().Setup("ann", "right", new string[] { Feed }));
			// The wrong password comes back as an exception carrying the fault text, and the
			// stored list stays as it was.
			Exception e = Assert.ThrowsAny<Exception>(() => Harmonizer().Subscribe("ann", "wrong", new string[] { "http://other.example/rss" }));
			Assert.Contains("Wrong password", e.Message);
			Assert.Equal(new string[] { Feed }, Harmonizer().Startup("ann", "right"));
		}

		// by reflection: the tests project has no reference to System.Web.Services, the client's base
		[Fact]
		public void SearchRssFeedsAnswersTheMatchingFeedsBlockingAndBeginEnd()
		{
			object zoop = Activator.CreateInstance(typeof(ZoopServices));
			Func<string, object[], object> call = (m, args) => typeof(ZoopServices).GetMethod(m).Invoke(zoop, args);
			Assert.Equal(Feed, ((DataSet)call("SearchRssFeeds", new object[] { "mono" })).Tables[0].Rows[0]["xmlUrl"]);
			// The asynchronous pair is given null for its callback and state, and a term that
			// matches no feed yields an empty table.
			object begun = call("BeginSearchRssFeeds", new object[] { "nothing like it", null, null });
			Assert.Equal(0, ((DataSet)call("EndSearchRssFeeds", new object[] { begun })).Tables[0].Rows.Count);
		}
	}
}
