/*
 * Runs the main window of a feed reader: it builds the menus, toolbars and context menus, docks a
 * subscription tree beside a tabbed HTML area, and loads the on-disk database, subscriptions and
 * settings. Selecting a tree node renders that feed or folder as HTML in an embedded browser.
 * Keyboard, mouse-wheel and click handlers then move a highlighted item through that page, marking
 * each item read in the "Items" table and updating the tree counts. Links and pages open either in
 * new browser tabs or in the system browser. Timers on the UI thread run feed aggregation and
 * enclosure downloads, and the thread pool adds new feeds and checks for updates. Most handlers
 * share the tree, the subscription list, the database and the three "current" references
 * (m_contextNode, selected, context_div), so they expect the constructor and OnLoad to have set
 * these up first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text;
using mshtml;
using System.Threading;
using System.Runtime.InteropServices;
using Reflector.UserInterface;
using Crownwood.Magic.Common;
using Crownwood.Magic.Docking;
using AxSHDocVw;
using System.Net;
using System.Data;
using System.Net.Sockets;
using workingTitle.net.bralavia.www;
using Crownwood.Magic.Controls;
using Microsoft.Win32;


namespace workingTitle
{
	/// <summary>
	/// Main form. The constructor must build every control before settings are read, because
	/// setFontSize touches the browser's document and the command-bar buttons.
	/// </summary>
	public class NewsAggregator : System.Windows.Forms.Form
	{
		#region Images
		/// <summary>
		/// Slices a single horizontal strip bitmap into square icons and exposes them by fixed
		/// index. The count comes from width divided by height, so a strip 592 pixels wide and 16
		/// high yields 37 images of 16x16. That covers indices 0 to 36 used below.
		/// </summary>
		public class Images
		{
			static System.Drawing.Image[] images = null;
			public Images()
			{
			}
			/// <summary>
			/// Runs on the first access to any Images member. It reads app_path, so nothing may
			/// touch Images before the NewsAggregator constructor sets app_path; SetupCommandBar is
			/// the first user and is called after that assignment.
			/// </summary>
			static Images()
			{
				Bitmap bmp = new System.Drawing.Bitmap(app_path + "/Example16.tif");
				int count = bmp.Width / bmp.Height;
				images = new System.Drawing.Image[count];
				// The square cut-out is the height in both directions, and it moves right by one
				// height per image.
				Rectangle area = new Rectangle(0, 0, bmp.Height, bmp.Height);
				for (int i = 0; i < count; ++i)
				{
					images[i] = bmp.Clone(area, bmp.PixelFormat);
					area.X += bmp.Height;
				}
				// Each slice is a Clone, so the source strip can be disposed once all slices are
				// taken.
				bmp.Dispose();
			}
			public static System.Drawing.Image New
			{
				get { return images[0]; }
			}
			public static System.Drawing.Image Open
			{
				get { return images[1]; }
			}
			public static System.Drawing.Image Save
			{
				get { return images[2]; }
			}
			public static System.Drawing.Image Cut
			{
				get { return images[3]; }
			}
			public static System.Drawing.Image Copy
			{
				get { return images[4]; }
			}
			public static System.Drawing.Image Paste
			{
				get { return images[5]; }
			}
			public static System.Drawing.Image Delete
			{
				get { return images[6]; }
			}
			public static System.Drawing.Image Properties
			{
				get { return images[7]; }
			}
			public static System.Drawing.Image Undo
			{
				get { return images[8]; }
			}
			public static System.Drawing.Image Redo
			{
				get { return images[9]; }
			}
			public static System.Drawing.Image Preview
			{
				get { return images[10]; }
			}
			public static System.Drawing.Image Print
			{
				get { return images[11]; }
			}
			public static System.Drawing.Image Search
			{
				get { return images[12]; }
			}
			public static System.Drawing.Image ReSearch
			{
				get { return images[13]; }
			}
			public static System.Drawing.Image Help
			{
				get { return images[14]; }
			}
			public static System.Drawing.Image ZoomIn
			{
				get { return images[15]; }
			}
			public static System.Drawing.Image ZoomOut
			{
				get { return images[16]; }
			}
			public static System.Drawing.Image Back
			{
				get { return images[17]; }
			}
			public static System.Drawing.Image Forward
			{
				get { return images[18]; }
			}
			public static System.Drawing.Image Favorites
			{
				get { return images[19]; }
			}
			public static System.Drawing.Image AddToFavorites
			{
				get { return images[20]; }
			}
			public static System.Drawing.Image Stop
			{
				get { return images[21]; }
			}
			public static System.Drawing.Image Refresh
			{
				get { return images[22]; }
			}
			public static System.Drawing.Image Home
			{
				get { return images[23]; }
			}
			public static System.Drawing.Image Edit
			{
				get { return images[24]; }
			}
			public static System.Drawing.Image Tools
			{
				get { return images[25]; }
			}
			public static System.Drawing.Image Tiles
			{
				get { return images[26]; }
			}
			public static System.Drawing.Image Icons
			{
				get { return images[27]; }
			}
			public static System.Drawing.Image List
			{
				get { return images[28]; }
			}
			public static System.Drawing.Image Details
			{
				get { return images[29]; }
			}
			public static System.Drawing.Image Pane
			{
				get { return images[30]; }
			}
			public static System.Drawing.Image Culture
			{
				get { return images[31]; }
			}
			public static System.Drawing.Image Languages
			{
				get { return images[32]; }
			}
			public static System.Drawing.Image History
			{
				get { return images[33]; }
			}
			public static System.Drawing.Image Mail
			{
				get { return images[34]; }
			}
			public static System.Drawing.Image Parent
			{
				get { return images[35]; }
			}
			public static System.Drawing.Image FolderProperties
			{
				get { return images[36]; }
			}
		}
		#endregion

		/// <summary>
		/// Passed to GetWindow to step from a window to its first child; SetupIEHook uses it twice
		/// to reach the window that receives the browser's keystrokes.
		/// </summary>
		private const int GW_CHILD = 5;

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
		
		/// <summary>
		/// Runs feed aggregation and raises Processed and FinishedAgg, which this form handles to
		/// update counts and show a tray balloon.
		/// </summary>
		private Aggregator m_agg;
		private Settings _settings;
		private System.Windows.Forms.ContextMenu m_contextMenu;
		private System.Windows.Forms.MenuItem menuItem18;
		private PropertiesFolder frmPropertiesFolder;
		private PropertiesRSS frmPropertiesRSS;
		private NewSubscription frmAddSubWizard;
		
		/// <summary>
		/// In-memory list of subscriptions. The tree nodes refer to its entries by contentId, and
		/// FixSubscription reports any RSS node whose id has no entry here.
		/// </summary>
		private rssSubscriptions m_subs;
		/// <summary>
		/// Share of the client width given to panel1 in OnResize. It starts at three quarters and
		/// is changed by SplitterOnMoving.
		/// </summary>
		private float m_proportion = 0.75f;

		/// <summary>
		/// Tree node under the mouse when the tree's context menu opened. The add, rename, delete,
		/// properties and mark-read handlers act on it rather than on the selected node.
		/// </summary>
		private ContentTreeNode m_contextNode = null;

		private System.Timers.Timer m_encTimer;
		private System.Timers.Timer m_aggTimer;

		private System.Windows.Forms.Panel panel1;

		#region Various

        private Database _database;

		#endregion

		#region Windows Controls

		private System.ComponentModel.IContainer components;

		#endregion
		private ListViewColumnSorter columnSorter;
		
		private System.Windows.Forms.MenuItem menuItem8;
		private rssSubscription currentSub;
		private System.Windows.Forms.MenuItem miAddNew;
		private System.Windows.Forms.MenuItem miFolder;
		private System.Windows.Forms.MenuItem miSubscription;
		private System.Windows.Forms.MenuItem miRename;
		private System.Windows.Forms.MenuItem miRemove;
		private System.Windows.Forms.MenuItem miProperties;
		private Crownwood.Magic.Controls.TabPage tpOutgoing;
		private System.Windows.Forms.MenuItem miAddNewMain;
		private System.Windows.Forms.MenuItem miRemoveMain;
		private System.Windows.Forms.OpenFileDialog openDialog;
		private Crownwood.Magic.Controls.TabControl tcHtml;
		private Crownwood.Magic.Controls.TabPage tpContent;
		public WebBrowser webBrowser1;
		private System.Windows.Forms.MenuItem miSearch;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.MenuItem miRenameMain;
		/// <summary>
		/// Turns a parameter table (id, header, read, titles_only) into HTML for one subscription;
		/// refreshHtml and PopulateListViewFromFolderNode both use it.
		/// </summary>
		private PageEngine _pe;
		/// <summary>
		/// Item element currently highlighted in the content page. GetNextItem and GetPreviousItem
		/// step from it, and SelectElement replaces it.
		/// </summary>
		private mshtml.IHTMLElement selected;
		/// <summary>
		/// Set once in the constructor to the startup folder. Every data, config, setup and wwwRoot
		/// path in this class is built from it.
		/// </summary>
		private static string app_path;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem miImport;
		private System.Windows.Forms.MenuItem miImport_Sub;
		private JCMLib.NotifyIconEx notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem17;
		private Importing frmImporting;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem miAllRead;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem miRefresh;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem miWebPage;
		private System.Windows.Forms.ContextMenu contextItem;
		private System.Windows.Forms.MenuItem miComments;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MenuItem miEnclosure;
		/// <summary>
		/// Item element the item-level actions (comments, HTML view, subscribe, track) work on.
		/// SelectElement and the right-click handler set it before calling ConfigureMenu.
		/// </summary>
		private mshtml.IHTMLElement context_div;
		/// <summary>
		/// While false, OnClosing cancels the close and only hides the window. Exit_Click and the
		/// two session messages in WndProc set it so that the close can really proceed.
		/// </summary>
		private bool bOSShutdown;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem menuItem26;
		private Editor frmEditor;
		/// <summary>
		/// Last size code (1 to 5) passed to setFontSize; WriteSettings stores it.
		/// </summary>
		private int fontSize;
		private Subscription frmSub;
		private Crownwood.Magic.Controls.TabPage tpIncoming;
		private PersonalTreeView m_treeView;
		protected System.Windows.Forms.StatusBar _statusBar;
		protected DockingManager _dockingManager = null;
		private SearchEngine _searchId;
		/// <summary>
		/// The command-bar buttons below are single objects placed in several bars and menus at
		/// once, so enabling or disabling one in ConfigureMenu changes it everywhere it appears.
		/// </summary>
		private CommandBarManager _commandBarManager = new CommandBarManager();
		private CommandBar _menuBar = new CommandBar(CommandBarStyle.Menu);
		private CommandBar _toolBar = new CommandBar(CommandBarStyle.ToolBar);
		private CommandBar _searchBar = new CommandBar(CommandBarStyle.ToolBar);
		private CommandBarCheckBox _fontLargestButton;
		private CommandBarCheckBox _fontLargeButton;
		private CommandBarCheckBox _fontMediumButton;
		private CommandBarCheckBox _fontSmallButton;
		private CommandBarCheckBox _fontSmallestButton;
		private CommandBarButton _importButton;
		private CommandBarButton _exportButton;
		private CommandBarButton _exitButton;
		private CommandBarButton _refreshButton;
		private CommandBarButton _backButton;
		private CommandBarButton _forwardButton;
		private CommandBarButton _stopButton;
		private CommandBarButton _syncButton;
		private CommandBarButton _enclosureButton;
		private CommandBarMenu _fontSizeMenu;
		private CommandBarButton _helpButton;
		private CommandBarButton _aboutButton;
		private CommandBarButton _updateButton;
		private CommandBarButton _newFolderButton;
		private CommandBarButton _newSubscriptionButton;
		private CommandBarButton _contextNewFolderButton;
		private CommandBarButton _contextNewSubscriptionButton;
		private CommandBarButton _contextRenameButton;
		private CommandBarButton _contextDeleteButton;
		private CommandBarButton _contextMarkAllReadButton;
		private CommandBarButton _goButton;
		private CommandBarButton _goSearchButton;
		private CommandBarButton _markReadButton;
		private CommandBarButton _markUnReadButton;
		private CommandBarButton _markAllReadButton;
		private CommandBarButton _renameButton;
		private CommandBarButton _deleteButton;
		private CommandBarButton _viewAllUnreadButton;
		private CommandBarButton _optionsButton;
		private CommandBarButton _viewSubscriptionsButton;
		private CommandBarButton _viewComments;
		private CommandBarButton _viewHtml;
		private CommandBarButton _subscribeFeed;
		private CommandBarButton _keyMappings;
		private CommandBarButton _propertiesButton;
		private CommandBarButton _whosTalking;
		private CommandBarButton _openButton;
		private CommandBarButton _titlesOnly;
		private CommandBarButton _visitForum;
		private CommandBarButton _reportBug;
		private CommandBarButton _markFollowUp;
		private CommandBarCheckBox _searchDayPop;
		private CommandBarCheckBox _searchEbay;
		private CommandBarCheckBox _searchFeedster;
		private CommandBarCheckBox _searchGoogle;
		private CommandBarCheckBox _searchYahoo;
		private CommandBarCheckBox _searchRollingStone;
		private CommandBarMenu _search;
		private CommandBarContextMenu _contextMenuItem;
		private CommandBarContextMenu _contextMenuTree;
		private CommandBarContextMenu _contextMenuNotify;
		private CommandBarComboBox _urlCombo;
		private ComboBox _comboBox;
		private CommandBarComboBox _viewComboBarBox;
		private ComboBox _viewComboBox;
		private CommandBarComboBox _searchComboBarBox;
		private ComboBox _searchComboBox;
		private CommandBarComboBox _searchTypeComboBarBox;
		private ComboBox _searchTypeComboBox;
		private System.Windows.Forms.MenuItem menuItem31;
		private System.Windows.Forms.MenuItem miSubscribe;
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Passed as the "read" parameter to the page engine. The view combo sets it to "true" for
		/// all items and "false" for unread items only.
		/// </summary>
		protected string sViewRead = "true";
		/// <summary>
		/// Together with _stopped, this flag coordinates the accept loop in OnStart with Stop.
		/// _started keeps the loop running, and the loop sets _stopped once it has left.
		/// </summary>
		private bool _started = false;
		private bool _stopped = false;
		Socket _socket;
		private WaitCallback _onStart;
		private WaitCallback _onSocketAccept;
		/// <summary>
		/// Set in the constructor when the database files could not be loaded. CheckFirstTime turns
		/// it into the first-run path in OnLoad.
		/// </summary>
		private bool _bFirstTime = false;
		/// <summary>
		/// Set by SetSettings when the settings record has no key for the running product version.
		/// OnLoad then opens the update page.
		/// </summary>
		private bool _newVersion = false;
		/// <summary>
		/// When true, pages are rendered with item descriptions hidden. It is toggled by
		/// titlesOnly_Click and saved in settings.
		/// </summary>
		private bool _bTitlesOnly = false;


		/// <summary>
		/// The order of these steps matters. The tree is created before InitializeComponent and
		/// SetupCommandBar, which read its ImageList. The status bar must exist before
		/// SetupDockingManager uses it as the outer control. The database and subscriptions are
		/// loaded before the tree is populated. The browser exists before SetSettings applies the
		/// font size.
		/// </summary>
		public NewsAggregator()
		{
			m_treeView = new PersonalTreeView();
			m_treeView.LabelEdit = true;

			// Required for Windows Form Designer support
			InitializeComponent();

			// Registers the "feed" URL protocol on first run so that the system can launch this
			// program for such links.
			CheckFileAssociation();

			_statusBar = new System.Windows.Forms.StatusBar();
			_statusBar.Dock = DockStyle.Bottom;
			_statusBar.ShowPanels = true;
			StatusBarPanel p = new StatusBarPanel();
			p.AutoSize = StatusBarPanelAutoSize.Spring;
			_statusBar.Panels.Add(p);
			this.Controls.Add(_statusBar);

			// Must come before SetupCommandBar, whose first use of Images triggers the static
			// constructor that reads app_path.
			app_path = Application.StartupPath;

			SetupCommandBar();
			SetupDockingManager();

			// Build Database
            dbUtils.Initialize(app_path + "\\data\\database.bin");
            // LoadRecords returns false when the data folder cannot be loaded, which the program
            // treats as a first run.
            _database = dbUtils.Database;
			if (!_database.LoadRecords(app_path + "\\data\\"))
			{
				_bFirstTime = true;
			}

			m_agg = new Aggregator();
			m_subs  = new rssSubscriptions();

			// The page engine keeps the subscription list it is given, so m_subs must be created
			// before it and never replaced afterwards.
			_pe = new PageEngine(m_subs);

			selected = null;
			bOSShutdown = false;

			// Creates webBrowser1, which the event hookups below and the later SetSettings call
			// (through setFontSize) both dereference.
			SetupContentBrowser();

			this.m_treeView.AfterSelect += new TreeViewEventHandler(treeAfterSelect);
			this.m_agg.Processed += new ProcessedEventHandler(agg_Processed);
			tcHtml.ClosePressed += new EventHandler(tcHtml_ClosePressed);

			webBrowser1.MouseWheel += new MouseEventHandler(WebBrowser_MouseWheel);

			m_agg.FinishedAgg += new FinishedAggEventHandler(m_agg_FinishedAgg);
            // Populate is called before m_subs.Load, so the tree is built without the subscription
            // data. Counts are filled in afterwards by UpdateItemCounts.
            m_treeView.Populate(null);
			columnSorter = new ListViewColumnSorter();
			columnSorter.CurrentColumn = 1;
			SetupListView();

			this.Resize += new EventHandler(NewsAggregator_Resize);
			OnResize(EventArgs.Empty);
			m_subs.Load();

			SetupSystemData();

			notifyIcon1.DoubleClick += new EventHandler(notifyIcon1_DoubleClick);

            UpdateItemCounts();
			// SetSettings has to run before WriteSettings. It reads the stored record into
			// _settings and sets _newVersion when the current version key is missing.
			// WriteSettings then writes that key back, so the new-version check fires only once
			// per version.
			SetSettings();
			WriteSettings();

			tcHtml.SelectionChanged += new EventHandler(tcHtml_SelectionChanged);
			System.Web.Mail.SmtpMail.SmtpServer = "mail.example";
			// Starts a silent update check on the thread pool; messages stay off so nothing is
			// shown when the program is already current.
			CheckProductVersion(false);
			// Disables the item actions until an item is selected, and sets the navigation buttons
			// for the content tab.
			ConfigureMenu(null);
		}

		protected override void OnNotifyMessage(System.Windows.Forms.Message m)
		{
			base.OnNotifyMessage (m);
		}

		/// <summary>
		/// The content browser does not navigate on its own. Its BeforeNavigate2 handler sends each
		/// navigation to a new tab, and its HtmlEvent handler drives item selection.
		/// </summary>
		public void SetupContentBrowser()
		{
			webBrowser1 = new WebBrowser(this, false);
			webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tpContent.Controls.Add(this.webBrowser1);
			webBrowser1.HtmlEvent += new WebBrowser.HtmlEventHandler(webBrowser1_HtmlEvent);
			webBrowser1.axWebBrowser1.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser1_BeforeNavigate2);
			webBrowser1.axWebBrowser1.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
		}

		/// <summary>
		/// While true, the content browser's BeforeNavigate2 lets navigation proceed. The next
		/// NavigateComplete2 clears it, reapplies the default font size and re-renders the selected
		/// node.
		/// </summary>
		public bool _stopNavigate = false;

		/// <summary>
		/// Shows or hides every element named "Description" in the current page by setting its CSS
		/// display to empty or to "none". Only the page already loaded changes; later renders pass
		/// titles_only to the page engine instead.
		/// </summary>
		private void DisplayDescription(bool displayDescription)
		{
			IHTMLDocument3 doc = (IHTMLDocument3) webBrowser1.axWebBrowser1.Document;
			string s;
			IHTMLElementCollection nameEls = doc.getElementsByName("Description");
			if (displayDescription)
			{
				s = "";
			}
			else
			{
				s = "none";
			}
			foreach (IHTMLElement e in nameEls)
			{
				e.style.display = s;
			}
		}

		private void OnSocketAccept(object acceptedSocket)
		{
		}

		/// <summary>
		/// Writes the protocol keys only when HKEY_CLASSES_ROOT has no "feed" key yet, so an
		/// existing association is left alone. Registry failures, such as missing write rights, are
		/// swallowed, and startup continues.
		/// </summary>
		private void CheckFileAssociation()
		{
			try
			{
                RegistryKey feed = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("feed");
                if (feed == null)
                {
                    feed = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("feed");
                    feed.SetValue("", "URL:feed Protocol");
                    feed.SetValue("URL Protocol", "");
                    feed.CreateSubKey("DefaultIcon").SetValue("", "Vox Lite.exe");
                    // The open command runs the executable from the startup folder with the
                    // clicked URL as its single quoted argument (%1).
                    feed.CreateSubKey("shell").CreateSubKey("open").CreateSubKey("command").SetValue("", "\"" + Application.StartupPath + "\\Vox Lite.exe\" \"%1\"");
				}
			}
			catch (Exception ex1)
			{     
			}
		}

		#region Setup Command Bar
		/// <summary>
		/// Creates every command-bar button once and then places the same instances in the toolbar,
		/// the address bar, the main menu and the context menus. The tree's context menu is
		/// attached here, and its Popup handler decides which of its entries are enabled.
		/// </summary>
		private void SetupCommandBar()
		{
			CommandBarMenu n = new CommandBarMenu("New");
			n.Image = Images.New;

			// Individual Items..
			_newFolderButton = n.Items.AddButton(m_treeView.ImageList.Images[0], "&New Folder", new EventHandler(treeAddFolder_Click), Keys.None);
			// Ctrl+N starts the new-subscription wizard from the File > New menu.
			_newSubscriptionButton = n.Items.AddButton(Images.New, "&New Subscription", new EventHandler(newSubscriptionButton_Click), Keys.Control|Keys.N);

			_importButton = new CommandBarButton(null, "&Import Subscriptions (opml)", new EventHandler(Importing_Click), Keys.None);
			_exportButton = new CommandBarButton(null, "&Export Subscriptions (opml)", new EventHandler(ExportSubscriptions_Click), Keys.None);
			_exitButton = new CommandBarButton(null, "&Exit", new EventHandler(Exit_Click), Keys.None);
			_renameButton = new CommandBarButton(null, "&Rename", new EventHandler(treeRename_Click), Keys.None);
			_deleteButton = new CommandBarButton(Images.Delete, "&Delete", new EventHandler(treeDelete_Click), Keys.None);
			_markAllReadButton = new CommandBarButton(Images.Mail, "Mark &All as Read", new EventHandler(MarkAllRead_Click), Keys.None);

			_viewSubscriptionsButton = new CommandBarButton(null, "&Subscription Tree", new EventHandler(ViewSubscriptions_Click), Keys.F10);
			_enclosureButton = new CommandBarButton(null, "&Enclosures", new EventHandler(viewEnclosure_Click), Keys.None);
			_viewAllUnreadButton = new CommandBarButton(Images.Mail, "&All Unread", null, Keys.None);
			CommandBarMenu goMenu = new CommandBarMenu("&Go");
			goMenu.Image = null;
			_backButton = goMenu.Items.AddButton(Images.Back, "&Back", new EventHandler(_back_Clicked), Keys.None);
			_forwardButton = goMenu.Items.AddButton(Images.Forward, "&Forward", new EventHandler(_forward_Clicked), Keys.None);
			_stopButton = goMenu.Items.AddButton(Images.Stop, "&Stop", new EventHandler(_stop_Clicked), Keys.None);
			_refreshButton = goMenu.Items.AddButton(Images.Refresh, "&Refresh...", new EventHandler(_refresh_Clicked), Keys.F5);
			_goButton = goMenu.Items.AddButton(Images.Forward, "&Go", new EventHandler(_go_Clicked), Keys.None);
			_goSearchButton = goMenu.Items.AddButton(Images.Forward, "&Go", new EventHandler(_goSearch_Clicked), Keys.None);

			_viewComments = new CommandBarButton(Images.List, "&View/Add Comments", new EventHandler(viewComments_Click), Keys.None);
			_viewHtml = new CommandBarButton(Images.Tiles, "&Html", new EventHandler(viewHtml_Click), Keys.F4);
			_propertiesButton = new CommandBarButton(Images.Properties, "&Properties", new EventHandler(properties_Click), Keys.None);
			_titlesOnly = new CommandBarButton(Images.Pane, "Titles Only", new EventHandler(titlesOnly_Click), Keys.None);

			_fontSizeMenu = new CommandBarMenu("Font Size");

			_subscribeFeed = new CommandBarButton(Images.Languages, "&Subscribe to ...", new EventHandler(Subscribe_Click), Keys.None);
			_whosTalking = new CommandBarButton(Images.Search, "&Track this post", new EventHandler(whosTalking_Click), Keys.None);

			_syncButton = new CommandBarButton(Images.History, "&Refresh Subscriptions...", new EventHandler(AggregateFeeds_Click), Keys.None);

			_optionsButton = new CommandBarButton(Images.Properties, "&Options",  new EventHandler(Settings_Click), Keys.None);
			_helpButton = new CommandBarButton(Images.Help, "&Help", new EventHandler(Help_Click), Keys.F1);
			_aboutButton = new CommandBarButton(null, "&About",  new EventHandler(about_Click), Keys.None);
			_updateButton = new CommandBarButton(null, "&Check for Updates",   new EventHandler(CheckProductVersion_Click), Keys.None);
			_visitForum = new CommandBarButton(null, "&Visit Forums",   new EventHandler(Click_VisitForums), Keys.None);
			_reportBug = new CommandBarButton(null, "&Report a Bug", new EventHandler(Click_ReportBug), Keys.None);

			_openButton = new CommandBarButton(Images.Open, "&Open", new EventHandler(notifyIcon1_DoubleClick), Keys.None);

			// The five font checkboxes map to setFontSize codes 1 (largest) to 5 (smallest), with
			// shortcuts Ctrl+1 to Ctrl+5.
			_fontLargestButton = _fontSizeMenu.Items.AddCheckBox("&Largest", Keys.Control|Keys.D1);
			_fontLargestButton.Click += new EventHandler(fontLargestButton_Click);
			_fontLargeButton = _fontSizeMenu.Items.AddCheckBox("&Large", Keys.Control|Keys.D2);
			_fontLargeButton.Click += new EventHandler(fontLargeButton_Click);
			_fontMediumButton = _fontSizeMenu.Items.AddCheckBox("&Medium", Keys.Control|Keys.D3);
			_fontMediumButton.Click += new EventHandler(fontMediumButton_Click);
			_fontSmallButton = _fontSizeMenu.Items.AddCheckBox("&Small", Keys.Control|Keys.D4);
			_fontSmallButton.Click += new EventHandler(fontSmallButton_Click);
			_fontSmallestButton = _fontSizeMenu.Items.AddCheckBox("&Smallest", Keys.Control|Keys.D5);
			_fontSmallestButton.Click += new EventHandler(fontSmallestButton_Click);

			//ToolBar-------------------------------------------------------------------------
			_toolBar.Items.Add(n);
			_toolBar.Items.AddSeparator();
			_toolBar.Items.Add(_markAllReadButton);
			_toolBar.Items.AddSeparator();

			_toolBar.Items.Add(_titlesOnly);
			
			// A plain ComboBox is hosted in the toolbar. Index 0 shows all items and index 1 shows
			// unread items only; see _viewComboBox_SelectedIndexChanged.
			_viewComboBox = new ComboBox();
			_viewComboBox.Width = 150;
			_viewComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

			_viewComboBarBox = _toolBar.Items.AddComboBox("View", _viewComboBox);
			_viewComboBox.Items.Add("View All Items");
			_viewComboBox.Items.Add("View Unread Items");
			_viewComboBox.SelectedIndexChanged +=new EventHandler(_viewComboBox_SelectedIndexChanged);
			_toolBar.Items.AddSeparator();

			_toolBar.Items.Add(_syncButton);
			_toolBar.Items.AddSeparator();

			_toolBar.Items.Add(_viewComments);
			_toolBar.Items.Add(_viewHtml);

			_toolBar.Items.AddSeparator();
			_search = new CommandBarMenu("Search");
			_search.Image = Images.Search;

			// Each search checkbox records its engine in _searchId and unchecks the others, so
			// they behave as one radio group.
			_searchDayPop = _search.Items.AddCheckBox("&DayPop", Keys.None);
			_searchDayPop.Click += new EventHandler(this._searchDayPop_Click);

			_searchEbay = _search.Items.AddCheckBox("&Ebay", Keys.None);
			_searchEbay.Click += new EventHandler(this._searchEbay_Click);

			_searchFeedster = _search.Items.AddCheckBox("&Feedster", Keys.None);
			_searchFeedster.Click += new EventHandler(this._searchFeedster_Click);

			_searchGoogle = _search.Items.AddCheckBox("&Google", Keys.None);
			_searchGoogle.Click += new EventHandler(this._searchGoogle_Click);

			_searchRollingStone = _search.Items.AddCheckBox("&Rolling Stone", Keys.None);
			_searchRollingStone.Click += new EventHandler(this._searchRollingStone_Click);

			_searchYahoo = _search.Items.AddCheckBox("&Yahoo", Keys.None);
			_searchYahoo.Click += new EventHandler(this._searchYahoo_Click);

			_toolBar.Items.Add(_search);
			_searchComboBox = new ComboBox();
			_searchComboBox.KeyDown += new KeyEventHandler(this._searchComboBox_KeyDown);
			_searchComboBox.Width = 200;
			_searchComboBarBox = _toolBar.Items.AddComboBox("Search", _searchComboBox);
			_toolBar.Items.Add(_goSearchButton);


			// The second bar acts as the address bar: browser navigation buttons, an editable URL
			// box, and Go, which opens the typed URL through createHtmlTab.
			_searchBar.Items.Add(_backButton);
			_searchBar.Items.Add(_forwardButton);
			_searchBar.Items.Add(_stopButton);
			_searchBar.Items.Add(_refreshButton);
			_searchBar.Items.AddSeparator();
			_comboBox = new ComboBox();
			_comboBox.KeyDown += new KeyEventHandler(this._comboBox_KeyDown);
			_comboBox.Width = 400;
			_urlCombo = _searchBar.Items.AddComboBox("Address", _comboBox);
			_searchBar.Items.Add(_goButton);

			//Menu-------------------------------------------------------------------------
			CommandBarMenu fileMenu = _menuBar.Items.AddMenu("&File");
			fileMenu.Items.Add(n);
			fileMenu.Items.AddSeparator();
			fileMenu.Items.Add(_importButton);
			fileMenu.Items.Add(_exportButton);
			fileMenu.Items.AddSeparator();
			fileMenu.Items.Add(_exitButton);

			CommandBarMenu editMenu = _menuBar.Items.AddMenu("&Edit");
			editMenu.Items.Add(_markAllReadButton);

			CommandBarMenu viewMenu = _menuBar.Items.AddMenu("&View");
			viewMenu.Items.Add(_viewSubscriptionsButton);
			viewMenu.Items.AddSeparator();
			viewMenu.Items.Add(_enclosureButton);
			viewMenu.Items.AddSeparator();
			viewMenu.Items.Add(_titlesOnly);
			viewMenu.Items.Add(_viewHtml);
			viewMenu.Items.AddSeparator();
			viewMenu.Items.Add(_backButton);
			viewMenu.Items.Add(_forwardButton);
			viewMenu.Items.Add(_stopButton);
			viewMenu.Items.Add(_refreshButton);
			viewMenu.Items.AddSeparator();
			viewMenu.Items.Add(_fontSizeMenu);

			CommandBarMenu actionsMenu = _menuBar.Items.AddMenu("&Actions");
			actionsMenu.Items.Add(_viewComments);
			actionsMenu.Items.Add(_subscribeFeed);

			CommandBarMenu toolsMenu = _menuBar.Items.AddMenu("&Tools");
			toolsMenu.Items.Add(_syncButton);
			toolsMenu.Items.AddSeparator();
			toolsMenu.Items.Add(_optionsButton);

			CommandBarMenu helpMenu = _menuBar.Items.AddMenu("&Help");
			helpMenu.Items.Add(_helpButton);
			helpMenu.Items.Add(_visitForum);
			helpMenu.Items.Add(_reportBug);
			helpMenu.Items.Add(_aboutButton);
			helpMenu.Items.AddSeparator();
			helpMenu.Items.Add(_updateButton);

			// The bars are stacked top to bottom in the order added: menu, toolbar, address bar.
			_commandBarManager.CommandBars.Add(_menuBar);
			_commandBarManager.CommandBars.Add(_toolBar);
			_commandBarManager.CommandBars.Add(_searchBar);
			_commandBarManager.Dock = DockStyle.Top;
			this.Controls.Add(_commandBarManager);
			// The Popup handler records the node under the mouse in m_contextNode before any entry
			// is clicked.
			_contextMenuTree = new CommandBarContextMenu();
			_contextMenuTree.Popup += new EventHandler(_contextMenuTree_Popup);
			m_treeView.ContextMenu = _contextMenuTree;
			CommandBarMenu contextNewButton = new CommandBarMenu("New");
			contextNewButton.Image = Images.New;

			_contextMarkAllReadButton = new CommandBarButton(Images.Mail, "Mark &All as Read", new EventHandler(contextMarkAllRead_Click), Keys.None);
			_contextNewFolderButton = contextNewButton.Items.AddButton(m_treeView.ImageList.Images[0], "&New Folder", new EventHandler(treeAddFolder_Click), Keys.Control|Keys.N);
			_contextNewSubscriptionButton = contextNewButton.Items.AddButton(Images.New, "&New Subscription", new EventHandler(newSubscriptionButton_Click), Keys.Control|Keys.N);
			_contextMenuTree.Items.Add(contextNewButton);
			_contextMenuTree.Items.AddSeparator();
			_contextMenuTree.Items.Add(_contextMarkAllReadButton);
			_contextMenuTree.Items.AddSeparator();
			_contextMenuTree.Items.Add(_renameButton);
			_contextMenuTree.Items.Add(_deleteButton);
			_contextMenuTree.Items.AddSeparator();
			_contextMenuTree.Items.Add(_propertiesButton);

			// Item context menu, shown by the right-click handler in webBrowser1_HtmlEvent after
			// ConfigureMenu has set each entry's enabled state.
			_contextMenuItem = new CommandBarContextMenu();
			_contextMenuItem.Items.AddSeparator();
			_contextMenuItem.Items.Add(_viewComments);
			_contextMenuItem.Items.Add(_subscribeFeed);
			_contextMenuItem.Items.AddSeparator();
			_contextMenuItem.Items.Add(_viewHtml);

			// The tray icon menu reuses the open, refresh-all and exit buttons.
			_contextMenuNotify = new CommandBarContextMenu();
			_contextMenuNotify.Items.Add(_openButton);
			_contextMenuNotify.Items.Add(_syncButton);
			_contextMenuNotify.Items.Add(_exitButton);
			notifyIcon1.ContextMenu = _contextMenuNotify;
		}
		#endregion

		#region Key Processing

		/// <summary>
		/// Handles keys that reach the form outside text entry: R re-renders the selected node and
		/// F2 toggles titles-only. Other keys are ignored here; arrow keys inside the page are
		/// handled in webBrowser1_HtmlEvent.
		/// </summary>
		public void ProcessKey(Keys key)
		{
			switch (key)
			{
				case Keys.R:
				{
					refreshHtml(null);
					break;
				}

				// F1, F4 and F5 are the menu's shortcuts, which act on the key press already
				case Keys.F2:
					this.titlesOnly_Click(this, null);
					break;
			}
		}

		/// <summary>
		/// KeyPreview is turned on in OnLoad, so this sees key releases before the focused control.
		/// The check keeps letters typed into the address box, the search box or a tree label edit
		/// from triggering R.
		/// </summary>
		protected override void  OnKeyUp(KeyEventArgs e)
		{
			// keys typed into a text box (the address and search boxes, a label edit) stay there
			if (!(ActiveControl is TextBoxBase || ActiveControl is ComboBox))
				ProcessKey(e.KeyCode);
			base.OnKeyUp(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}

		protected override bool ProcessKeyMessage(ref Message m)
		{
			return base.ProcessKeyMessage(ref m);
		}

		public override bool PreProcessMessage(ref Message msg)
		{
			return base.PreProcessMessage(ref msg);
		}

		#endregion
		/// <summary>
		/// Tab 0 is the feed content tab and is refreshed by rendering the node again. Any other
		/// tab holds an AxWebBrowser as its first control and is asked to reload its page; failures
		/// are ignored.
		/// </summary>
		private void _refresh_Clicked(object sender, EventArgs e)
		{
			if (tcHtml.SelectedIndex == 0)
			{
				refreshHtml(m_treeView.SelectedNode);
			}
			else
			{
				AxWebBrowser browser = (AxWebBrowser) tcHtml.SelectedTab.Controls[0];
				try
				{
					((IHTMLDocument2)browser.Document).execCommand("Refresh", false, null);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The back, forward and stop handlers act only on web tabs. On the content tab (index 0)
		/// they do nothing, and ConfigureMenu also disables them there.
		/// </summary>
		private void _back_Clicked(object sender, EventArgs e)
		{
			if (tcHtml.SelectedIndex == 0)
			{
			}
			else
			{
				AxWebBrowser browser = (AxWebBrowser) tcHtml.SelectedTab.Controls[0];
				try
				{
					browser.GoBack();
				}
				catch
				{
				}
			}
		}

		private void _forward_Clicked(object sender, EventArgs e)
		{
			if (tcHtml.SelectedIndex == 0)
			{
			}
			else
			{
				AxWebBrowser browser = (AxWebBrowser) tcHtml.SelectedTab.Controls[0];
				try
				{
					browser.GoForward();
				}
				catch
				{
				}
			}
		}

		private void _stop_Clicked(object sender, EventArgs e)
		{
			if (tcHtml.SelectedIndex == 0)
			{
			}
			else
			{
				AxWebBrowser browser = (AxWebBrowser) tcHtml.SelectedTab.Controls[0];
				try
				{
					browser.Stop();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Opens the address box's value in a new tab, or in the system browser when external links
		/// are on and the value is an http(s) URL.
		/// </summary>
		private void _go_Clicked(object sender, EventArgs e)
		{
			createHtmlTab(_urlCombo.Value);
		}

		/// <summary>
		/// The search text is URL-encoded before being appended to the chosen engine's query URL.
		/// When no engine has been chosen, or the Blah value is set, nothing opens.
		/// </summary>
		private void _goSearch_Clicked(object sender, EventArgs e)
		{
			string search = System.Web.HttpUtility.UrlEncode(_searchComboBox.Text);
			switch (_searchId)
			{
				case SearchEngine.Blah:
					break;
				case SearchEngine.DayPop:
					createHtmlTab("http://www.daypop.com/search?q=" + search + "&t=a");
					break;
				case SearchEngine.Ebay:
					createHtmlTab("http://search.ebay.com/search/search.dll?cgiurl=http%3A%2F%2Fcgi.ebay.com%2Fws%2F&krd=1&from=R8&MfcISAPICommand=GetResult&ht=1&SortProperty=MetaEndSort&query=" + search);
					break;
				case SearchEngine.Feedster:
					createHtmlTab("http://www.feedster.com/search.php?hl=en&ie=UTF-8&q=" + search);
					break;
				case SearchEngine.Google:
					createHtmlTab("http://www.google.co.uk/search?q="+search+"&ie=UTF-8&oe=UTF-8&hl=en&btnG=Google+Search&meta=");
					break;
				case SearchEngine.RollingStone:
					createHtmlTab("http://www.rollingstone.com/rssxml/search.asp?st=music&sf="+search);
					break;
				case SearchEngine.Yahoo:
					createHtmlTab("http://newssearch.example/ynews-search-rss.php?q="+search);
					break;
			}
		}

		private void markFollowUp_Click(object sender, EventArgs e)
		{

		}

		private void whosTalking_Click(object sender, System.EventArgs e)
		{
			if (context_div != null)
			{
				// Item elements carry their database id in the HTML id attribute, so the id is
				// parsed as an integer and used to fetch the record. The first match is taken.
				Query query = new Query((Table) _database.Tables["Items"]);
				query.AddExpression("id", OpCode.Equals, Int32.Parse(context_div.id));
				ArrayList records = query.Run();
				Record r = (Record) records[0];

				string link = null;
                if (r.Values["link"] != null)
                {
                    link = r.Values["link"].ToString();
                }
				if (r.Values["guid"] != null && r.Values["guid"].ToString().StartsWith("http://"))
				{
					link = r.Values["guid"].ToString();
				}
				if (link != null)
				{
					string url = "http://www.feedster.com/rss.php?q="+link+"&sort=date&type=rss&ie=UTF-8";
					// The node is created with a placeholder title. Its Tag holds the URL so that
					// the failure message in AddSubscriptionFromUrl can name it.
					ContentTreeNode newNode = AddSubscription("Adding feed, please wait...", url, null);
					newNode.Tag = url;
					m_treeView.SelectedNode = newNode;
					WaitCallback callback = new WaitCallback(AddSubscriptionFromUrl);
					ThreadPool.QueueUserWorkItem(callback, newNode);
				}
			}
		}

		private void ViewSubscriptions_Click(object sender, System.EventArgs e)
		{
			_dockingManager.ShowAllContents();	
		}

		#region Main
		/// <summary>
		/// Stops the accept loop and then blocks, polling every 100 ms, until OnStart has left its
		/// loop and set _stopped. It may only be called while OnStart is running on another thread,
		/// or the wait never ends.
		/// </summary>
		private void Stop()
		{
			if (!_started)
				return;
			_started = false;
			try
			{
				try
				{
					// Closing the socket makes the blocking Accept in OnStart throw, which lets
					// that loop see _started is false.
					_socket.Close();
				}
				catch
				{
				}
			}
			finally
			{
				_socket = null;
			}

			while (!_stopped)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Accepts connections while _started is true and hands each accepted socket to
		/// _onSocketAccept on the thread pool. An exception, including the one caused by Stop
		/// closing the socket, leads to a 100 ms pause before the flag is checked again.
		/// </summary>
		private void OnStart(object unused)
		{
			while (_started)
			{
				try
				{
					Socket currentSocket = _socket.Accept();
					ThreadPool.QueueUserWorkItem(_onSocketAccept, currentSocket);
				}
				catch 
				{
					Thread.Sleep(100);
				}
			}
			_stopped = true;
		}

		/// <summary>
		/// Puts the subscription tree into a dockable pane with no close button. The status bar is
		/// set as the outer control so docked panes stay above it. The saved layout is then loaded
		/// from dock_config.xml; a missing or unreadable file is ignored and the default layout
		/// stays.
		/// </summary>
		private void SetupDockingManager()
		{
			_dockingManager = new DockingManager(this, VisualStyle.IDE);

			Content content = new Content(_dockingManager);
			content.Title = "Subscriptions";
			content.Control = m_treeView;
			content.CloseButton = false;

			_dockingManager.Contents.Add(content);
			_dockingManager.ShowContent(content);

			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			_dockingManager.OuterControl = _statusBar;
			_dockingManager.SaveCustomConfig += new DockingManager.SaveCustomConfigHandler(this.OnSaveConfig);
			_dockingManager.LoadCustomConfig += new DockingManager.LoadCustomConfigHandler(this.OnLoadConfig);

			try
			{
				_dockingManager.LoadConfigFromFile(app_path + "\\dock_config.xml");
			}
			catch
			{
			}
		}

		/// <summary>
		/// The exception handlers are attached after the form is built, so they cover what happens
		/// inside Application.Run but not the constructor.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			NewsAggregator na = new NewsAggregator();
			CustomExceptionHandler exceptionHandler = new CustomExceptionHandler();
			System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(exceptionHandler.Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(exceptionHandler.CurrentDomain_UnhandledException);
			Application.Run(na);
		}
		#endregion

		/// <summary>
		/// FixSubscription runs first so that any RSS node without a subscription is reported
		/// before rendering. Selecting the first root node raises AfterSelect, which renders it
		/// through refreshHtml.
		/// </summary>
		protected override void OnLoad(EventArgs args)
		{
			FixSubscription(null);

			if (m_treeView.Nodes.Count>0)
			{
				m_treeView.SelectedNode = m_treeView.Nodes[0];
				m_treeView.SelectedNode.Expand();
			}

			// On a normal start all feeds are aggregated at once, and after an upgrade the view
			// switches to unread items and opens the update page. On a first run the default OPML
			// is imported at the root without a progress window, and the welcome page opens.
			if (!CheckFirstTime())
			{
				m_agg.AggregateFeeds(m_subs);
				if (_newVersion)
				{
					_viewComboBox.SelectedIndex = 1;
					createHtmlTab(app_path + "\\wwwRoot\\update.htm");
				}
			}
			else
			{
				_viewComboBox.SelectedIndex = 1;
				ImportOpml(app_path + "\\wwwRoot\\default.opml", false);
				createHtmlTab(app_path + "\\wwwRoot\\first_time.htm");
			}
			tpContent.Select();
			// Lets the form see key events first, which OnKeyUp relies on.
			this.KeyPreview = true;

			// The hook needs the browser's window handles, which exist only once the form has
			// loaded.
			SetupIEHook(webBrowser1.axWebBrowser1);
		}

		#region SetupIEHooks

		private const int WM_KEYUP        = 0x0101;
		private const int    VK_DOWN           = 0x28;

		IEWindowHook fWindowHook = null;

		/// <summary>
		/// Walks two child levels down from the browser control to reach the window that receives
		/// keystrokes, then subclasses it with IEWindowHook. When there is no such window (handle
		/// 0), no hook is installed.
		/// </summary>
		private	void SetupIEHook(AxWebBrowser browser)
		{
			// Get the window handle to which keystrokes are sent.
			IntPtr winInstance = GetWindow(browser.Handle, GW_CHILD);
			winInstance = GetWindow(winInstance, GW_CHILD);
			if (winInstance.ToInt32() != 0)
			{
				// We hook the message loop of IE server so we can intercept
				// messages posted to the WebBrowser window.
				fWindowHook = new IEWindowHook(this);
				fWindowHook.AssignHandle(winInstance);
			}
		}
		#endregion

		protected override void OnActivated(EventArgs args)
		{
		}

		/// <summary>
		/// Unless bOSShutdown is set, closing is cancelled and the window is only hidden, leaving
		/// the tray icon. The database and dock layout are saved on every close attempt, hidden or
		/// real.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Application.DoEvents();
			if (!bOSShutdown)
				e.Cancel = true;
			base.Hide();
			_database.SaveRecords(app_path + "\\data\\");
			_dockingManager.SaveConfigToFile(app_path + "\\dock_config.xml");
			base.OnClosing (e);
		}

		/// <summary>
		/// Designer-generated setup. Both timers are one-shot (AutoReset false) and synchronised
		/// with this form, so their Elapsed handlers run on the UI thread and must restart them.
		/// The enclosure timer fires after 100000 ms (100 s). The aggregation timer's interval set
		/// here is replaced by SetSettings.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewsAggregator));
			this.m_contextMenu = new System.Windows.Forms.ContextMenu();
			this.miAddNew = new System.Windows.Forms.MenuItem();
			this.miFolder = new System.Windows.Forms.MenuItem();
			this.miSearch = new System.Windows.Forms.MenuItem();
			this.miSubscription = new System.Windows.Forms.MenuItem();
			this.miWebPage = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.miImport = new System.Windows.Forms.MenuItem();
			this.miImport_Sub = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.miAllRead = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.miRefresh = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.miRename = new System.Windows.Forms.MenuItem();
			this.miRemove = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miProperties = new System.Windows.Forms.MenuItem();
			this.m_encTimer = new System.Timers.Timer();
			this.m_aggTimer = new System.Timers.Timer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tcHtml = new Crownwood.Magic.Controls.TabControl();
			this.tpContent = new Crownwood.Magic.Controls.TabPage();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.tpOutgoing = new Crownwood.Magic.Controls.TabPage();
			this.openDialog = new System.Windows.Forms.OpenFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.notifyIcon1 = new JCMLib.NotifyIconEx();
			
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.contextItem = new System.Windows.Forms.ContextMenu();
			this.miComments = new System.Windows.Forms.MenuItem();
			this.miEnclosure = new System.Windows.Forms.MenuItem();
			this.menuItem26 = new System.Windows.Forms.MenuItem();
			this.miSubscribe = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tpIncoming = new Crownwood.Magic.Controls.TabPage();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_encTimer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_aggTimer)).BeginInit();
			this.panel1.SuspendLayout();
			this.tcHtml.SuspendLayout();
			this.tpContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_contextMenu
			// 
			this.m_contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.miAddNew,
																						  this.menuItem18,
																						  this.miImport,
																						  this.menuItem13,
																						  this.miAllRead,
																						  this.menuItem21,
																						  this.miRefresh,
																						  this.menuItem20,
																						  this.miRename,
																						  this.miRemove,
																						  this.menuItem8,
																						  this.miProperties});
			// 
			// miAddNew
			// 
			this.miAddNew.Index = 0;
			this.miAddNew.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miFolder,
																					 this.miSearch,
																					 this.miSubscription,
																					 this.miWebPage});
			this.miAddNew.Text = "Add";
			// 
			// miFolder
			// 
			this.miFolder.Index = 0;
			this.miFolder.Text = "Folder";
			this.miFolder.Click += new System.EventHandler(this.treeAddFolder_Click);
			// 
			// miSearch
			// 
			this.miSearch.Index = 1;
			this.miSearch.Text = "";
			// 
			// miSubscription
			// 
			this.miSubscription.Index = 2;
			this.miSubscription.Text = "Subscription (RSS)";
			this.miSubscription.Click += new System.EventHandler(this.treeAddSubscription_Click);
			// 
			// miWebPage
			// 
			this.miWebPage.Index = 3;
			this.miWebPage.Text = "WebPage";
			this.miWebPage.Visible = false;
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 1;
			this.menuItem18.Text = "-";
			// 
			// miImport
			// 
			this.miImport.Index = 2;
			this.miImport.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miImport_Sub});
			this.miImport.Text = "Import";
			// 
			// miImport_Sub
			// 
			this.miImport_Sub.Index = 0;
			this.miImport_Sub.Text = "Subscriptions (opml)";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 3;
			this.menuItem13.Text = "-";
			// 
			// miAllRead
			// 
			this.miAllRead.Index = 4;
			this.miAllRead.Text = "Mark All Read";
			// 
			// menuItem21
			// 
			this.menuItem21.Index = 5;
			this.menuItem21.Text = "-";
			// 
			// miRefresh
			// 
			this.miRefresh.Index = 6;
			this.miRefresh.Text = "Refresh";

			// 
			// menuItem20
			// 
			this.menuItem20.Index = 7;
			this.menuItem20.Text = "-";
			// 
			// miRename
			// 
			this.miRename.Index = 8;
			this.miRename.Text = "Rename";
			this.miRename.Click += new System.EventHandler(this.treeRename_Click);
			// 
			// miRemove
			// 
			this.miRemove.Index = 9;
			this.miRemove.Text = "Delete";
			this.miRemove.Click += new System.EventHandler(this.treeDelete_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 10;
			this.menuItem8.Text = "-";
			// 
			// miProperties
			// 
			this.miProperties.Index = 11;
			this.miProperties.Text = "Properties";
			// 
			// m_encTimer
			// 
			this.m_encTimer.AutoReset = false;
			this.m_encTimer.Enabled = true;
			this.m_encTimer.Interval = 100000;
			this.m_encTimer.SynchronizingObject = this;
			this.m_encTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.m_encTimer_Elapsed);
			// 
			// m_aggTimer
			// 
			this.m_aggTimer.AutoReset = false;
			this.m_aggTimer.Enabled = true;
			this.m_aggTimer.Interval = 6000000;
			this.m_aggTimer.SynchronizingObject = this;
			this.m_aggTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.m_aggTimer_Elapsed);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tcHtml);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(880, 406);
			this.panel1.TabIndex = 3;
			// 
			// tcHtml
			// 
			this.tcHtml.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tcHtml.IDEPixelArea = true;
			this.tcHtml.Location = new System.Drawing.Point(0, 0);
			this.tcHtml.Name = "tcHtml";
			this.tcHtml.PositionTop = true;
			this.tcHtml.SelectedIndex = 0;
			this.tcHtml.SelectedTab = this.tpContent;
			this.tcHtml.ShowClose = true;
			this.tcHtml.Size = new System.Drawing.Size(880, 406);
			this.tcHtml.TabIndex = 2;
			this.tcHtml.TabPages.AddRange(new Crownwood.Magic.Controls.TabPage[] {
																					 this.tpContent});
			// 
			// tpContent
			// 
			this.tpContent.Controls.Add(this.vScrollBar1);
			this.tpContent.Location = new System.Drawing.Point(0, 25);
			this.tpContent.Name = "tpContent";
			this.tpContent.Size = new System.Drawing.Size(880, 381);
			this.tpContent.TabIndex = 3;
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar1.Location = new System.Drawing.Point(863, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(17, 381);
			this.vScrollBar1.TabIndex = 1;
			this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
			// 
			// tpOutgoing
			// 
			this.tpOutgoing.Location = new System.Drawing.Point(0, 0);
			this.tpOutgoing.Name = "tpOutgoing";
			this.tpOutgoing.Selected = false;
			this.tpOutgoing.TabIndex = 0;
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = null;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Vox Lite";
			this.notifyIcon1.Visible = true;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem15,
																						 this.menuItem23,
																						 this.menuItem17});
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 0;
			this.menuItem15.Text = "Open";
			// 
			// menuItem23
			// 
			this.menuItem23.Index = 1;
			this.menuItem23.Text = "Refresh All";
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 2;
			this.menuItem17.Text = "Exit";
			// 
			// contextItem
			// 
			this.contextItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miComments,
																						this.miEnclosure,
																						this.menuItem26,
																						this.miSubscribe,
																						this.menuItem31,
																						this.menuItem25});
			// 
			// miComments
			// 
			this.miComments.Index = 0;
			this.miComments.Text = "Add/View Comments";
			// 
			// miEnclosure
			// 
			this.miEnclosure.Index = 1;
			this.miEnclosure.Text = "View Enclosure";
			// 
			// menuItem26
			// 
			this.menuItem26.Index = 2;
			this.menuItem26.Text = "-";
			// 
			// miSubscribe
			// 
			this.miSubscribe.Index = 3;
			this.miSubscribe.Text = "Subscribe";
			// 
			// menuItem31
			// 
			this.menuItem31.Index = 4;
			this.menuItem31.Text = "-";
			// 
			// menuItem25
			// 
			this.menuItem25.Index = 5;
			this.menuItem25.Text = "View Html";
			// 
			// tpIncoming
			// 
			this.tpIncoming.Location = new System.Drawing.Point(0, 0);
			this.tpIncoming.Name = "tpIncoming";
			this.tpIncoming.Selected = false;
			this.tpIncoming.TabIndex = 0;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 19);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// NewsAggregator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(880, 406);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "NewsAggregator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Vox Lite";
			((System.ComponentModel.ISupportInitialize)(this.m_encTimer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_aggTimer)).EndInit();
			this.panel1.ResumeLayout(false);
			this.tcHtml.ResumeLayout(false);
			this.tpContent.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Keeps panel1 at m_proportion of the client width; at the default 0.75 and a width of 880
		/// the panel is 660 wide.
		/// </summary>
		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);
			this.panel1.Width = (int)(m_proportion*base.ClientSize.Width);
		}

		/// <summary>
		/// Stores the splitter position as a fraction of the client width, for example 440 / 880 =
		/// 0.5, so later resizes keep the same split.
		/// </summary>
		private void SplitterOnMoving(Object obj, SplitterEventArgs sea)
		{
			m_proportion = (float)sea.SplitX/(float)base.ClientSize.Width;
			Console.WriteLine(m_proportion.ToString());
		}

		private void listView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			columnSorter.CurrentColumn = e.Column;
		}

		/// <summary>
		/// Runs as the tree menu opens and records the node under the mouse in m_contextNode. Empty
		/// space allows only new folder or subscription. Folders allow everything, and feeds allow
		/// everything except adding children. Node types other than these two leave the previous
		/// enabled states in place.
		/// </summary>
		private void _contextMenuTree_Popup(object sender, System.EventArgs e)
		{
			m_contextNode = (ContentTreeNode)m_treeView.GetNodeAt(m_treeView.PointToClient(Control.MousePosition));
			if (m_contextNode == null)
			{
				_contextNewFolderButton.IsEnabled = true;
				_contextNewSubscriptionButton.IsEnabled = true;
				_deleteButton.IsEnabled = false;
				_renameButton.IsEnabled = false;
				_propertiesButton.IsEnabled = false;
				_contextMarkAllReadButton.IsEnabled = false;
			}
			else
			{
				switch (m_contextNode.GetType().Name)
				{
					case "FolderTreeNode":
					{
						_contextNewFolderButton.IsEnabled = true;
						_contextNewSubscriptionButton.IsEnabled = true;
						_deleteButton.IsEnabled = true;
						_renameButton.IsEnabled = true;
						_propertiesButton.IsEnabled = true;
						_contextMarkAllReadButton.IsEnabled = true;
						break;
					}
					case "RssTreeNode":
					{
						_contextNewFolderButton.IsEnabled = false;
						_contextNewSubscriptionButton.IsEnabled = false;
						_deleteButton.IsEnabled = true;
						_renameButton.IsEnabled = true;
						_propertiesButton.IsEnabled = true;
						_contextMarkAllReadButton.IsEnabled = true;
						break;
					}
                    default:
                    {
                        break;
                    }
				}
			}
		}

		/// <summary>
		/// Selects the context node first so the new folder goes under it. The "as" cast yields
		/// null for a feed node or empty space, and that null is passed on to createNewFolder. The
		/// new folder then becomes the context node and opens in label-edit mode for naming.
		/// </summary>
		private void treeAddFolder_Click(object sender, System.EventArgs e)
		{
			m_treeView.SelectedNode = m_contextNode;
			m_treeView.BeginUpdate();
			FolderTreeNode node = m_treeView.createNewFolder(m_treeView.SelectedNode as FolderTreeNode);
			m_treeView.EndUpdate();
			if (node != null)
			{
				m_treeView.SelectedNode = node;
				m_treeView.SelectedNode.BeginEdit();
				m_contextNode = node;
			}
		}

		/// <summary>
		/// Deletes the node the context menu was opened on, which the Popup handler only allows
		/// when that node is not null. A folder is first cleared through deleteFolder and then
		/// removed from the tree. A feed node is removed by DeleteRssNode. m_contextNode is cleared
		/// afterwards so it no longer refers to a removed node.
		/// </summary>
		private void treeDelete_Click(object sender, System.EventArgs e)
		{
			Console.WriteLine("Delete Folder Start...");
			m_treeView.SelectedNode = m_contextNode;
			m_treeView.BeginUpdate();
			Console.WriteLine(m_treeView.SelectedNode.GetType().ToString());
			switch (m_treeView.SelectedNode.GetType().Name)
			{
				case "FolderTreeNode":
				{
					m_treeView.deleteFolder((FolderTreeNode) m_treeView.SelectedNode, m_subs);
					m_treeView.SelectedNode.Remove();
					break;
				}
				case "RssTreeNode":
				{
					m_treeView.DeleteRssNode((RssTreeNode)m_treeView.SelectedNode, m_subs, true);
					break;
				}
			}
			m_treeView.EndUpdate();
			m_contextNode = null;
			Console.WriteLine("Delete Folder End...");
		}

		private void treeRename_Click(object sender, System.EventArgs e)
		{
			m_treeView.SelectedNode = m_contextNode;
			
			// Puts the bare title back into the label before editing, so the editor starts from
			// the stored title rather than from whatever else the label shows.
			m_contextNode.Text = m_contextNode.title;
			
			// Start editing the text of the node.
			m_treeView.SelectedNode.BeginEdit();
		}

		/// <summary>
		/// Adds a feed that the wizard has already loaded. m_subs.Add may return null, in which
		/// case nothing is added. Otherwise the node goes under the context node when that is a
		/// folder (which is then expanded), or at the root. The loaded RSSFile is passed on to
		/// ProcessSubscription.
		/// </summary>
		private void AddSubscription(RSSFile rssFile)
		{
			rssSubscription sub = m_subs.Add(rssFile, rssFile.url);
			if (sub != null)
			{
				ContentTreeNode node;
				if (m_contextNode != null && m_contextNode.GetType().Name == "FolderTreeNode" )
				{
					node = m_treeView.addRssSubscription(sub, (FolderTreeNode)m_contextNode);
					m_contextNode.Expand();
				}
				else
				{
					node = m_treeView.addRssSubscription(sub, null);
				}
				m_agg.ProcessSubscription(sub, node, true, rssFile);
			}
		}

		/// <summary>
		/// The wizard reports its result through Completed and iSelection. Selections 1 and 3 both
		/// add the loaded feed; 2 adds nothing.
		/// </summary>
		private void newSubscriptionButton_Click(object sender, EventArgs e)
		{
			frmAddSubWizard = new NewSubscription();
			frmAddSubWizard.ShowDialog();
			if (frmAddSubWizard.Completed)
			{
				switch (frmAddSubWizard.iSelection)
				{
					case 1:
					{
						AddSubscription(frmAddSubWizard.rssFile);
						break;
					}
					case 2:
					{
						break;
					}
					case 3:
					{
						AddSubscription(frmAddSubWizard.rssFile);
						break;
					}
				}
				
			}
			frmAddSubWizard = null;
			return;
		}
		
		/// <summary>
		/// Adds a placeholder node for the URL typed into frmSub under the context node, then
		/// fetches the feed on the thread pool. The Tag keeps the URL for the failure message.
		/// </summary>
		private void treeAddSubscription_Click(object sender, System.EventArgs e)
		{
			if (frmSub.ShowDialog() == DialogResult.OK)
			{
				ContentTreeNode node = AddSubscription("Adding feed, please wait...", frmSub.textBox1.Text, ((FolderTreeNode) m_contextNode));
				node.Tag = frmSub.textBox1.Text;
				m_treeView.SelectedNode = node;
				WaitCallback callback = new WaitCallback(AddSubscriptionFromUrl);
				ThreadPool.QueueUserWorkItem(callback, node);
			}

		}

		/// <summary>
		/// String overload, used by Synchronize. It adds a placeholder under the selected folder,
		/// or at the root when the selection is not a folder, then queues the object overload to
		/// fetch the feed. Failures while adding are shown in a message box.
		/// </summary>
		public void AddSubscriptionFromUrl(string sub)
		{
			try
			{
				ContentTreeNode node;
				if (m_treeView.SelectedNode != null && m_treeView.SelectedNode.GetType().Name == "FolderTreeNode" )
				{
					node = this.AddSubscription("Adding feed, please wait...", sub, (FolderTreeNode) m_treeView.SelectedNode);
				}
				else
				{
					node = this.AddSubscription("Adding feed, please wait...", sub, null);
				}
				node.Tag = sub;
				m_treeView.SelectedNode = node;

				WaitCallback callback = new WaitCallback(AddSubscriptionFromUrl);
				ThreadPool.QueueUserWorkItem(callback, node);

			}
			catch (Exception e1)
			{
				MessageBox.Show("Sorry, the following error occured : " + e1.Message);
			}
		}

		/// <summary>
		/// The timer is one-shot, so it is restarted after each aggregation. The next run is one
		/// full interval after this one finishes.
		/// </summary>
		private void m_aggTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Console.WriteLine("Aggregate Feeds...");
			m_agg.AggregateFeeds(m_subs);
			m_aggTimer.Start();
		}

		/// <summary>
		/// Renders a tree node into the content browser, using the selected node when given null. A
		/// folder renders all its descendant feeds under one header. A feed renders through the
		/// page engine with the current read filter and titles-only flag, and also becomes
		/// currentSub. Both then highlight the first item, scroll to the top and retitle the
		/// content tab.
		/// </summary>
		public void refreshHtml(TreeNode node)
		{
			if (node == null)
			{
				node = m_treeView.SelectedNode;
			}
			if (node != null)
			{
				ContentTreeNode ctNode = (ContentTreeNode) node;

				switch (node.GetType().Name)
				{
					case "FolderTreeNode":
					{
						node.SelectedImageIndex = 0;
						FolderTreeNode f = (FolderTreeNode) node;

						Console.WriteLine("Process Folder Tree Node");

						webBrowser1.LoadHtml(PopulateListViewFromFolderNode(f, true), vScrollBar1);
						SelectFirstItem(true, null);
						MoveToTop();
						tpContent.Title = f.title;
						tpContent.Selected = true;
						break;
					}
					case "RssTreeNode":
					{
						node.SelectedImageIndex = 1;
						RssTreeNode tn = (RssTreeNode) node;

						Console.WriteLine("Process Rss Tree Node");

						Hashtable ht = new Hashtable();
						ht.Add("id", tn.contentId.ToString());
						ht.Add("header", "true");
						ht.Add("read", sViewRead);
						ht.Add("titles_only", _bTitlesOnly.ToString());
						webBrowser1.LoadHtml(_pe.processPage(ht), vScrollBar1);
						SelectFirstItem(true, null);
						MoveToTop();
						// Every subscription is checked, so when ids repeat the last match becomes
						// currentSub.
						foreach (rssSubscription sub in m_subs.subscriptions)
						{
							if (sub.m_id == tn.contentId)
							{
								currentSub = sub;
							}
						}
						tpContent.Title = tn.title;
						tpContent.Selected = true;
						break;
					}
				}
				// The status text takes the form "title | N unread items." for the node just
				// rendered.
				_statusBar.Panels[0].Text = ctNode.title + " | " + ctNode.totalUnread + " unread items.";
			}
		}

		private void treeAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			refreshHtml(e.Node);
		}

		/// <summary>
		/// Climbs from a clicked element to the enclosing tagName element whose parent has id
		/// "Content", which is how item blocks sit in the page. For example, a SPAN inside an item
		/// DIV returns that DIV after one step. If no such ancestor exists the climb reaches the
		/// top and returns null.
		/// </summary>
		private IHTMLElement FindOwner(IHTMLElement el, string tagName)
		{
			if (el.tagName == tagName && el.parentElement.id == "Content")
			{
				return el;
			}
			while (el.parentElement != null && (el.parentElement.tagName != tagName || el.parentElement.parentElement == null || el.parentElement.parentElement.id != "Content"))
			{
				el = el.parentElement;
			}
			return el.parentElement;
		}

		/// <summary>
		/// Walks the tree recursively from the roots when given null. It reports each RSS node
		/// whose contentId has no subscription and changes nothing. Any exception ends the walk
		/// silently.
		/// </summary>
		private void FixSubscription(ContentTreeNode node)
		{
			try
			{
				if (node == null)
				{
					foreach (ContentTreeNode child in m_treeView.Nodes)
					{
						FixSubscription(child);
					}
					return;
				}
				else
				{
					switch (node.GetType().Name)
					{
						case "FolderTreeNode":
						{
							foreach (ContentTreeNode child in node.Nodes)
							{
								FixSubscription(child);
							}
							break;
						}
						case "RssTreeNode":
						{
							if (m_subs.GetSubscription(node.contentId) == null)
							{
								MessageBox.Show("This node has no corresponding subscription: "+node.title+". Please contact support@newsreader.example with this error.");
							}
							break;
						}
					}
				}
			}
			catch(Exception e)
			{

			}
		}

		/// <summary>
		/// Finds the first child of the "Content" element. With highlight set, it gives that child
		/// a silver dotted border and scrolls to the top. Otherwise it resets the border to white
		/// unless div is that same child. Pages with no "Content" element or no children are left
		/// unchanged.
		/// </summary>
		private void SelectFirstItem(bool highlight, IHTMLElement div)
		{
			IHTMLDocument3 doc = (IHTMLDocument3) webBrowser1.axWebBrowser1.Document;
			IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
			IHTMLDOMNode htmElement = (IHTMLDOMNode) doc.getElementById("Content");
			IHTMLElement firstItem;
			if (htmElement != null)
			{
				IHTMLDOMChildrenCollection children = (IHTMLDOMChildrenCollection) htmElement.childNodes;
				if (children.length > 0)
				{
					firstItem = (IHTMLElement) children.item(0);
					if (highlight)
					{
						firstItem.style.border = "0.02cm dotted silver";
						IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;
						w2.scrollTo(0,0);	
					}
					else
					{
						if (div != firstItem)
						{
							firstItem.style.border = "0.02cm dotted white";
						}
					}
				}
			}

			return;
		}

		private void MoveToTop()
		{
			IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
			IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;
			w2.scrollTo(0,0);
		}

		private void MoveTo(int x, int y)
		{
			IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
			IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;
			w2.scrollTo(x, y);
		}

		/// <summary>
		/// Makes div the highlighted item, but only when it differs from the current one and sits
		/// directly under "Content". It then scrolls it into view, marks its record read, refreshes
		/// counts and status, and updates the item menus and the address box.
		/// </summary>
		private void SelectElement(IHTMLElement div)
		{
			if (selected != div)
			{
				if (div.parentElement.id == "Content")
				{	
					SelectFirstItem(false, div);
					if (selected != null)
					{
						selected.style.border = "0.02cm solid white";
					}
					div.style.border = "0.02cm dotted black";

					selected = div;

					IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
					IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;

					// An item taller than the browser is scrolled so its top is 10 pixels below
					// the window top. A shorter one is placed a quarter of the browser height
					// down; for example, offsetTop 800 with a 400-high browser scrolls to 700. The
					// custom scrollbar gets the same value, clamped to its range.
					if (selected.offsetHeight > webBrowser1.axWebBrowser1.Height)
					{
						// scroll to top of div i.e: selected.offsetTop
						w2.scrollTo(0, selected.offsetTop-10);
						int val = selected.offsetTop - 10;
						if (val < vScrollBar1.Minimum)
						{
							val = vScrollBar1.Minimum;
						}
						if (val > vScrollBar1.Maximum)
						{
							val = vScrollBar1.Maximum;
						}
						vScrollBar1.Value = val;
					}
					else
					{
						// scrol to try & center of div i.e: - win.height/2
						w2.scrollTo(0, selected.offsetTop - webBrowser1.axWebBrowser1.Height/4);
						int val = selected.offsetTop - webBrowser1.axWebBrowser1.Height/4;
						if (val < vScrollBar1.Minimum)
						{
							val = vScrollBar1.Minimum;
						}
						if (val > vScrollBar1.Maximum)
						{
							val = vScrollBar1.Maximum;
						}
						vScrollBar1.Value = val;
					}

					// The item's record is looked up by the id in its element. Only an unread item
					// is updated, and then the feed's unread count in the tree is recalculated
					// from its subscription.
					Query query = new Query((Table) _database.Tables["Items"]);
					query.AddExpression("id", OpCode.Equals, Int32.Parse(div.id));
					ArrayList records = query.Run();
					Record r = (Record) records[0];
					if (!(bool) r.Values["read"])
					{
						Console.WriteLine(r.Values["title"]);
						Table table = (Table) _database.Tables["Items"];
						ListDictionary dictAdd = new ListDictionary();

						dictAdd.Add("read", true);
						
						table.UpdateRecord(r, dictAdd);

						int subId = (int) r.Values["subId"];
						m_treeView.UpdateItemCount(subId, m_subs.GetSubscription(subId).GetTotalUnread(), null);
					}
					
					ContentTreeNode node = (ContentTreeNode)m_treeView.SelectedNode;
					_statusBar.Panels[0].Text = node.title + " | " + node.totalUnread + " unread items.";

					Console.WriteLine(webBrowser1.axWebBrowser1.CtlHeight);
					Console.WriteLine(webBrowser1.axWebBrowser1.DisplayRectangle.Height);
					Console.WriteLine(webBrowser1.axWebBrowser1.DisplayRectangle.Bottom);

					// context_div is set before ConfigureMenu because ConfigureMenu reads its
					// record through context_div.
					context_div = selected;
					ConfigureMenu(selected);
					if (r.Values["link"] != null)
					{
						_comboBox.Text = (string) r.Values["link"];
					}
					if (r.Values["guid"] != null && r.Values["guid"].ToString().StartsWith("http://"))
					{
						_comboBox.Text = (string) r.Values["guid"];
					}
				}
			}
		}

		/// <summary>
		/// Used for upward moves. If the selected item's top is above the visible area, this only
		/// scrolls up 100 pixels, clamped at the minimum, and returns null so the selection stays.
		/// For example, scroll 250 with offsetTop 200 scrolls to 150. Otherwise it returns the
		/// previous sibling or, at the start of a block, the last child of the block two siblings
		/// back. Null means there is nothing to move to, including when the DOM walk throws.
		/// </summary>
		private IHTMLElement GetPreviousItem()
		{
			// no item has been selected yet
			if (selected == null)
			{
				return null;
			}
			if (selected.offsetTop < vScrollBar1.Value)
			{
				IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
				IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;
				if ((vScrollBar1.Value - 100) < vScrollBar1.Minimum)
				{
					vScrollBar1.Value = vScrollBar1.Minimum;
				}
				else
				{
					vScrollBar1.Value = vScrollBar1.Value - 100;
				}
				w2.scrollTo(0, vScrollBar1.Value);
			}
			else
			{
				try
				{
					IHTMLDOMNode node = (IHTMLDOMNode) selected;
					IHTMLElement prevNode = (IHTMLElement) node.previousSibling;
					if (prevNode == null)
					{
						if (node.parentNode.previousSibling.previousSibling.hasChildNodes())
						{
							IHTMLDOMChildrenCollection children = (IHTMLDOMChildrenCollection) node.parentNode.previousSibling.previousSibling.childNodes;
							return (IHTMLElement) children.item(children.length-1);
						}
					}
					else
					{
						return prevNode;
					}
				}
				catch
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetPreviousItem for downward moves. It compares the item's bottom (offsetTop +
		/// offsetHeight) with the visible bottom (scroll + browser height). For example, top 400
		/// with height 300 against scroll 0 and height 500 gives 700 &gt; 500, so it scrolls down
		/// 100 and returns null. Otherwise it returns the next sibling or the first child of the
		/// block two siblings ahead.
		/// </summary>
		private IHTMLElement GetNextItem()
		{
			// no item has been selected yet
			if (selected == null)
			{
				return null;
			}
			if ((selected.offsetTop+selected.offsetHeight) > (vScrollBar1.Value + webBrowser1.axWebBrowser1.Height))
			{
				IHTMLDocument2 doc2 = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
				IHTMLWindow2 w2 = (IHTMLWindow2) doc2.frames;
				if ((vScrollBar1.Value + 100) > vScrollBar1.Maximum)
				{
					vScrollBar1.Value = vScrollBar1.Maximum;
				}
				else
				{
					vScrollBar1.Value = vScrollBar1.Value + 100;
				}
				w2.scrollTo(0, vScrollBar1.Value);
			}
			else
			{
				try
				{
					IHTMLDOMNode node = (IHTMLDOMNode) selected;
					IHTMLElement nextNode = (IHTMLElement) node.nextSibling;
					if (nextNode == null)
					{
						if (node.parentNode.nextSibling.nextSibling.hasChildNodes())
						{
							IHTMLDOMChildrenCollection children = (IHTMLDOMChildrenCollection) node.parentNode.nextSibling.nextSibling.childNodes;
							return (IHTMLElement) children.item(0);
						}
					}
					else
					{
						return nextNode;
					}
				}
				catch
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes one OPML outline element for a node and recurses into its children. Folders carry
		/// only text. Feeds also carry type "rss" and the subscription's xmlUrl, looked up by
		/// contentId.
		/// </summary>
		private void WriteOutlineNode(ContentTreeNode node, XmlTextWriter xml)
		{				
			xml.WriteStartElement("outline");

			switch (node.GetType().Name)
			{
				case "FolderTreeNode":
				{
					xml.WriteAttributeString("text", node.title);
					break;
				}
				case "RssTreeNode":
				{
					rssSubscription sub = m_subs.GetSubscription(node.contentId);
					xml.WriteAttributeString("text", node.title);
					xml.WriteAttributeString("type","rss");
					xml.WriteAttributeString("xmlUrl", sub.m_XmlUrl);
					break;
				}
			}
			foreach (ContentTreeNode child in node.Nodes)
			{
				WriteOutlineNode(child, xml);
			}

			xml.WriteEndElement();
		}

		/// <summary>
		/// Writes the whole tree as OPML 1.1, with a title and the local time as dateCreated. On
		/// any error the underlying stream is closed and the message shown, so a half-written file
		/// may remain.
		/// </summary>
		private void Export(string path)
		{
			XmlTextWriter xml = null;
			try
			{
				xml = new XmlTextWriter(path, Encoding.UTF8);
				xml.Formatting = Formatting.Indented;
				
				xml.WriteProcessingInstruction("xml","version='1.0' encoding='UTF-8'");
				
				//<opml version="1.1">
				xml.WriteStartElement("opml");
				xml.WriteAttributeString("version","1.1");
				
				//<head><title></title><datecreated></datecreated></head>
				xml.WriteStartElement("head");
				xml.WriteElementString("title", "Vox Lite - Subscription Directory");
				// dateCreated uses DateTime.ToString, so its format follows the current culture.
				xml.WriteElementString("dateCreated", System.DateTime.Now.ToString());
				xml.WriteEndElement();

				xml.WriteStartElement("body");
				foreach (ContentTreeNode node in this.m_treeView.Nodes)
				{
					WriteOutlineNode(node, xml);
				}
				xml.WriteEndElement();
				
				xml.WriteEndElement();
				xml.Close();
			}
			catch(Exception e)
			{
				if (xml != null)
				{
					xml.BaseStream.Close();
				}
				MessageBox.Show("The following error occured while exporting: " + e.Message);
			}
		}

		/// <summary>
		/// Export is called only when the save dialog returns OK; cancelling writes nothing.
		/// </summary>
		private void Export()
		{
			SaveFileDialog d = new SaveFileDialog();
			if (DialogResult.OK == d.ShowDialog())
			{
				Export(d.FileName);
			}
		}

		/// <summary>
		/// Handles DOM events from the content page. Key downs are kept from bubbling, and Up or W
		/// move to the previous item while Down, Space or S move to the next. A left click selects
		/// the enclosing item and, on an "expand" element, toggles that item's description. A
		/// right-button mousedown shows the item context menu.
		/// </summary>
		private void webBrowser1_HtmlEvent(object o, WebBrowser.HtmlEventArgs e)
		{
			IHTMLEventObj htmle = e.Event;
			Console.WriteLine("Event Info\nType: " + htmle.type + "\nElement: " + htmle.srcElement);
			IHTMLElement element;
			IHTMLElement srcEl = htmle.srcElement;
			switch(htmle.type)
			{
				case "keydown":
				{
					htmle.cancelBubble = true;
					Console.WriteLine(htmle.keyCode);
					switch (htmle.keyCode)
					{
						case (int)Keys.Right:
						{
							break;
						}
						case (int)Keys.Up:
						case (int)Keys.W:
						{
							IHTMLElement prevItem = GetPreviousItem();
							if (prevItem != null)
							{
								SelectElement(prevItem);
								return;
							}
							break;
						}
						case (int)Keys.Space:
						case (int)Keys.Down:
						case (int)Keys.S:
						{
							IHTMLElement nextItem = GetNextItem();
							if (nextItem != null)
							{
								SelectElement(nextItem);
								return;
							}
							break;
						}
					}
					break;
				}
				case "click":
				{
					int button = htmle.button;
					switch(button)
					{
						case 0:
						{
							// Left clicks outside any item block return null here and are ignored.
							element = FindOwner(srcEl, "DIV");
							if (element != null)
							{	
								if (srcEl.id == "expand")
								{
									IHTMLElementCollection collection = (IHTMLElementCollection) element.children;
									IHTMLElement description = (IHTMLElement) collection.item("description", 0);

									// A null display style counts as shown and becomes "none"; any
									// other value is cleared to show it. The scrollbar is then
									// resized because the page height has changed.
									if (description.style.display == null)
									{
										description.style.display = "none";
									}
									else
									{
										description.style.display = "";
									}
									webBrowser1.UpdateScrollBar(vScrollBar1);
								}
							
								SelectElement(element);
							}
							break;
						}
						default:
							break;
					}
					break;
				}
				case "mousedown":
				{
					int button = htmle.button;
					switch(button)
					{
						case 2:
						{
							// The item under the cursor becomes context_div before ConfigureMenu,
							// which looks up its record through context_div.
							context_div = FindOwner(srcEl, "DIV");
							ConfigureMenu(context_div);
							_contextMenuItem.Show(this, PointToClient(Control.MousePosition));
							break;
						}
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// With an item, it enables comments when the record has a comments value and subscribe
		/// when it has a sourceUrl, naming the source feed in the label. HTML view and tracking are
		/// always enabled. Without an item all four are disabled. Navigation buttons depend only on
		/// the tab: the content tab (index 0) allows refresh alone.
		/// </summary>
		private void ConfigureMenu(IHTMLElement div)
		{
			if (div != null)
			{
				// Reads the record through context_div, so callers must set context_div to the
				// same element they pass as div.
				Query query = new Query((Table) _database.Tables["Items"]);
				query.AddExpression("id", OpCode.Equals, Int32.Parse(context_div.id));
				ArrayList records = query.Run();
				Record r = (Record) records[0];
				string hasComments = (string) r.Values["comments"];
				string sourceUrl = (string) r.Values["sourceUrl"];
				string sourceFeedName = (string) r.Values["source"];
				if (hasComments != null)
				{
					_viewComments.IsEnabled = true;
				}
				else
				{
					_viewComments.IsEnabled = false;
				}
				if (sourceUrl != null)
				{
					_subscribeFeed.IsEnabled = true;
					_subscribeFeed.Text = "Subscribe to " + sourceFeedName;
				}
				else
				{
					_subscribeFeed.IsEnabled = false;
					_subscribeFeed.Text = "Subscribe to ...";
				}
				_viewHtml.IsEnabled = true;
				_whosTalking.IsEnabled = true;
			}
			else
			{
				_subscribeFeed.IsEnabled = false;
				_viewComments.IsEnabled = false;
				_viewHtml.IsEnabled = false;
				_whosTalking.IsEnabled = false;

			}
			if (tcHtml.SelectedIndex == 0)
			{
				_refreshButton.IsEnabled = true;
				_stopButton.IsEnabled = false;
				_backButton.IsEnabled = false;
				_forwardButton.IsEnabled = false;
			}
			else
			{
				_refreshButton.IsEnabled = true;
				_stopButton.IsEnabled = true;
				_backButton.IsEnabled = true;
				_forwardButton.IsEnabled = true;
			}
		}

		#region Setup SystemData

		private void SetupSystemData()
		{
		}
		#endregion

		/// <summary>
		/// Downloads enclosures only when enabled in settings. The one-shot timer is restarted
		/// either way.
		/// </summary>
		private void m_encTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Console.WriteLine("Download Enclosures...");
			if (_settings.bEnclosuresEnabled)
			{
				m_subs.DownloadEnclosures(_settings.sEnclosureDownloadFolder);
			}
			m_encTimer.Start();
		}

		private void menuItem23_Click(object sender, System.EventArgs e)
		{
			m_subs.DownloadEnclosures(_settings.sEnclosureDownloadFolder);
		}

		public void SetupListView()
		{
		}

		public void listView_SelectedIndexChanged(object obj, System.EventArgs evt)
		{
			Console.WriteLine("Selected Index Changed");
		}

		public void UpdateHtml()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<br><br>");
			webBrowser1.LoadHtml(builder.ToString(), vScrollBar1);
			tcHtml.SelectedTab = tpContent;
		}

		public void ClearHtml()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<html><head></head><body>");
			builder.Append("<br><br>");
			builder.Append("</body></html>");
		}

		public void ListViewClicked(object obj, System.EventArgs evt)
		{
			Console.WriteLine("List View Clicked");
			UpdateHtml();
		}

		public void lvKeyUp(object obj, System.Windows.Forms.KeyEventArgs evt)
		{
			Console.WriteLine("List View Key Press");
			UpdateHtml();
		}

		private void menuItem24_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Loads the feed from the given URL first and adds nothing when the load fails. A null
		/// from m_subs.Add also adds nothing. Otherwise the node goes under the context node, which
		/// is cast to a folder and expanded.
		/// </summary>
		private void frmAddSubscription_SubscriptionClicked(object sender, SubscribeEventArgs e)
		{
			Console.WriteLine(e.url);
			RSSFile r = new RSSFile();
			if (r.Load(e.url))
			{
				rssSubscription sub = m_subs.Add(r, r.url);
				if (sub != null)
				{
					ContentTreeNode node = m_treeView.addRssSubscription(sub, (FolderTreeNode) m_contextNode);
					m_contextNode.Expand();
					m_agg.ProcessSubscription(sub, node, true, r);
				}
			}

		}

		/// <summary>
		/// Builds the HTML for a folder by joining the page-engine output of every feed below it,
		/// recursing into subfolders. Only the outer call renders the folder header with the
		/// HTML-encoded title and unread count; nested folders and feeds are rendered without
		/// headers.
		/// </summary>
		private string PopulateListViewFromFolderNode(FolderTreeNode node, bool renderHeader)
		{
			StringBuilder builder = new StringBuilder();
			if (renderHeader)
			{
				builder.Append("<div id='FolderHeader'>"+System.Web.HttpUtility.HtmlEncode(node.title)+" | "+node.totalUnread+" unread items </div>");
			}
			foreach (ContentTreeNode tn in node.Nodes)
			{
				switch (tn.GetType().Name)
				{
					case "FolderTreeNode":
					{
						FolderTreeNode treeFNode = (FolderTreeNode) tn;
						builder.Append(PopulateListViewFromFolderNode(treeFNode, false));
						break;
					}
					case "RssTreeNode":
					{
						RssTreeNode treeRSSNode = (RssTreeNode) tn;
						Hashtable ht = new Hashtable();
						ht.Add("id", treeRSSNode.contentId.ToString());
						ht.Add("header", "false");
						ht.Add("read", sViewRead);
						ht.Add("titles_only", _bTitlesOnly.ToString());
						builder.Append(_pe.processPage(ht));                       
						break;
					}
				}
			}
			return builder.ToString();
		}

		private void about_Click(object sender, System.EventArgs e)
		{
			createHtmlTab(app_path + "\\wwwRoot\\about.htm");
		}

		/// <summary>
		/// Runs after the aggregator processes a feed. A zero unread count leaves the tree label as
		/// it is. For a newly added feed the selection is cleared and set again, so AfterSelect
		/// fires and renders it even if the node was already selected.
		/// </summary>
		private void agg_Processed(object sender, ProcessedEventArgs ea)
		{
			rssSubscription sub = (rssSubscription) ea.subscription;
			int count = sub.GetTotalUnread();
			if (count != 0)
			{
				m_treeView.UpdateItemCount(sub.m_id, count, null);
			}

			if (ea.newSub)
			{
				m_treeView.SelectedNode = null;
				m_treeView.SelectedNode = ea.node;
			}
		}

		private void UpdateItemCounts()
		{
			foreach (rssSubscription sub in m_subs.subscriptions)
			{
				m_treeView.UpdateItemCount(sub.m_id, sub.GetTotalUnread(), null);
			}
		}

		private void menuItem3_Click_1(object sender, System.EventArgs e)
		{
			m_agg.AggregateFeeds(m_subs);
		}

		/// <summary>
		/// Disposes the tray icon and asks the form to close. Unless bOSShutdown is set, OnClosing
		/// cancels this and only hides the window.
		/// </summary>
		private void menuItem16_Click(object sender, System.EventArgs e)
		{
			this.notifyIcon1.Dispose();
			this.Close();
		}

		private void Click_VisitForums(object sender, System.EventArgs e)
		{
			createHtmlTab("http://newsreader.example/forums/index.php?c=2");
		}

		private void Click_ReportBug(object sender, System.EventArgs e)
		{
			createHtmlTab("http://newsreader.example/mantis");
		}

		/// <summary>
		/// Flips the flag and shows or hides descriptions in the page already loaded, then resizes
		/// the scrollbar to the new page height. Later renders use the flag through titles_only.
		/// </summary>
		private void titlesOnly_Click(object sender, System.EventArgs e)
		{
			if (_bTitlesOnly)
			{
				_bTitlesOnly = false;
				DisplayDescription(true);
			}
			else
			{
				_bTitlesOnly = true;
				DisplayDescription(false);
			}
			webBrowser1.UpdateScrollBar(this.vScrollBar1);
		}

		/// <summary>
		/// Shows properties for the context node. A folder shows its label text. A feed fills the
		/// dialog from its subscription's channel title, description, homepage link and feed
		/// address, leaving the homepage and address fields empty when those values are null.
		/// </summary>
		private void properties_Click(object sender, System.EventArgs e)
		{
			switch (m_contextNode.GetType().Name)
			{
				case "FolderTreeNode":
					frmPropertiesFolder = new PropertiesFolder();
					frmPropertiesFolder.lblTitle.Text = m_contextNode.Text;
					frmPropertiesFolder.ShowDialog();
					frmPropertiesFolder = null;
					break;

				case "RssTreeNode":
					frmPropertiesRSS = new PropertiesRSS();
					RssTreeNode node = (RssTreeNode)m_contextNode;
					foreach (rssSubscription sub in m_subs.subscriptions)
					{
						if (sub.m_id == node.contentId)
						{
							frmPropertiesRSS.lblTitle.Text = sub.m_channel.title;
							frmPropertiesRSS.lblDescription.Text = sub.m_channel.description;
							if (sub.m_channel.link != null)
							{
								frmPropertiesRSS.lblHomepage.Links.Clear();
								frmPropertiesRSS.lblHomepage.Links.Add(0, sub.m_channel.link.Length, sub.m_channel.link);
								frmPropertiesRSS.lblHomepage.Text = sub.m_channel.link;
							}
							if (sub.m_XmlUrl != null)
							{
								frmPropertiesRSS.lblAddress.Links.Clear();
								frmPropertiesRSS.lblAddress.Links.Add(0, sub.m_XmlUrl.Length, sub.m_XmlUrl);
								frmPropertiesRSS.lblAddress.Text = sub.m_XmlUrl;
							}
						}
					}
					
					frmPropertiesRSS.ShowDialog();
					frmPropertiesRSS = null;
					break;
			}
		}

		/// <summary>
		/// Copies _settings, the font size, the view index and titles-only into the first Settings
		/// record. It writes nothing when no record exists. The running product version is stored
		/// as its own key set to true.
		/// </summary>
		private void WriteSettings()
		{
			Table table = _database.GetTable("Settings");
			Query query = new Query(table);
			query.OperationType = OpType.Select;
			ArrayList records = query.Run();
			if (records.Count > 0)
			{
				ListDictionary dictAdd = new ListDictionary();
				dictAdd.Add("encPath", _settings.sEnclosureDownloadFolder);
				dictAdd.Add("contentInterval", _settings.iContentTimer);
				dictAdd.Add("enclosureDownload", _settings.bEnclosuresEnabled);
				dictAdd.Add("fontSize", fontSize);
				dictAdd.Add("IEproxy", _settings.bProxyUseInternetExplorerSettings);
				dictAdd.Add("manualProxy", _settings.bCustomProxySettings);
				dictAdd.Add("proxy_server", _settings.sProxyAddress);
				dictAdd.Add("proxy_username", _settings.sProxyUsername);
				dictAdd.Add("proxy_password", _settings.sProxyPassword);
				dictAdd.Add("external_links", _settings.bExternalLinks);
				dictAdd.Add(Application.ProductVersion, true);
				dictAdd.Add("view_index", _viewComboBox.SelectedIndex);
				dictAdd.Add("titles_only", _bTitlesOnly);
				Record r = (Record) records[0];
				table.UpdateRecord(r, dictAdd);
			}
		}

		/// <summary>
		/// Loads the current settings into the Options dialog. Only on OK are they copied back,
		/// stored by WriteSettings and applied by SetSettings, so proxy and timer changes take
		/// effect at once.
		/// </summary>
		private void Settings_Click(object sender, System.EventArgs e)
		{
			Options frm = new Options();
			frm.cbContentInterval.SelectedIndex = _settings.iContentTimer;
			frm.cbIEProxy.Checked = _settings.bProxyUseInternetExplorerSettings;
			frm.cbProxy.Checked = _settings.bCustomProxySettings;
			frm.checkDownload.Checked = _settings.bEnclosuresEnabled;
			frm.tbDir.Text = _settings.sEnclosureDownloadFolder;
			frm.tbProxyServer.Text = _settings.sProxyAddress;
			frm.tbPassword.Text = _settings.sProxyPassword;
			frm.tbUsername.Text = _settings.sProxyUsername;
			frm.cbExternalLinks.Checked = _settings.bExternalLinks;

			if (frm.ShowDialog() == DialogResult.OK)
			{
				_settings.iContentTimer = frm.cbContentInterval.SelectedIndex;
				_settings.bProxyUseInternetExplorerSettings = frm.cbIEProxy.Checked;
				_settings.bCustomProxySettings = frm.cbProxy.Checked;
				_settings.bEnclosuresEnabled = frm.checkDownload.Checked;
				_settings.sEnclosureDownloadFolder = frm.tbDir.Text;
				_settings.sProxyAddress = frm.tbProxyServer.Text;
				_settings.sProxyPassword = frm.tbPassword.Text;
				_settings.sProxyUsername = frm.tbUsername.Text;
				_settings.bExternalLinks = frm.cbExternalLinks.Checked;
				WriteSettings();
				SetSettings();
			}
			frm.Close();
			frm = null;
		}

		/// <summary>
		/// Reads the first Settings record into _settings and applies it: font size, view index,
		/// titles-only, proxy and aggregation interval. Missing keys leave the current values,
		/// except the content interval and font size, which fall back to 3 and 4. With no record it
		/// inserts defaults and creates the downloads folder.
		/// </summary>
		private void SetSettings()
		{
			Table table = _database.GetTable("Settings");
			Query query = new Query(table);
			query.OperationType = OpType.Select;
			ArrayList records = query.Run();
			if (records.Count > 0)
			{
				Record r = (Record) records[0];
				if (r.Values["encPath"] != null)
				{
					_settings.sEnclosureDownloadFolder = r.Values["encPath"].ToString();
				}
				if (r.Values["contentInterval"] != null)
				{
					_settings.iContentTimer = (int) r.Values["contentInterval"];
				}
				else
				{
					_settings.iContentTimer = 3;
				}
				if (r.Values["enclosureDownload"] != null)
				{
					_settings.bEnclosuresEnabled = (bool) r.Values["enclosureDownload"];
				}
				if (r.Values["fontSize"] != null)
				{
					setFontSize((int) r.Values["fontSize"]);
				}
				else
				{
					setFontSize(4);
				}
				if (r.Values["IEproxy"] != null)
				{
					_settings.bProxyUseInternetExplorerSettings = (bool) r.Values["IEproxy"];
				}
				if (r.Values["manualProxy"] != null)
				{
					_settings.bCustomProxySettings = (bool) r.Values["manualProxy"];
				}
				if (r.Values["proxy_server"] != null)
				{
					_settings.sProxyAddress = (string) r.Values["proxy_server"];
				}
				if (r.Values["proxy_username"] != null)
				{
					_settings.sProxyUsername = (string) r.Values["proxy_username"];
				}
				if (r.Values["proxy_password"] != null)
				{
					_settings.sProxyPassword = (string) r.Values["proxy_password"];
				}
				if (r.Values["external_links"] != null)
				{
					_settings.bExternalLinks = (bool) r.Values["external_links"];
				}
				if (r.Values["titles_only"] != null)
				{
					_bTitlesOnly = (bool)r.Values["titles_only"];
				}
				if (r.Values["view_index"] != null)
				{
					_viewComboBox.SelectedIndex = (int) r.Values["view_index"];
					tpContent.Select();
				}
				// The version key is written only by WriteSettings and by the default insert, so
				// its absence here means this version has not run before.
				if (r.Values[Application.ProductVersion] == null)
				{
					_newVersion = true;
				}
				if (_settings.bProxyUseInternetExplorerSettings)
				{
					System.Net.GlobalProxySelection.Select = System.Net.WebProxy.GetDefaultProxy();
				}
				// A custom proxy is applied after the system proxy and replaces it when both
				// options are on. An empty or invalid address leaves the proxy without an address,
				// but it is still installed with the credentials.
				if (_settings.bCustomProxySettings)
				{
					System.Net.WebProxy wp = new System.Net.WebProxy();
					wp.Credentials = null;
					NetworkCredential n = new NetworkCredential(_settings.sProxyUsername, _settings.sProxyPassword);
					wp.Credentials = n;
					try
					{
						if (!_settings.sProxyAddress.Equals(""))
						{
							wp.Address = new Uri(_settings.sProxyAddress);
						}
					}
					catch (Exception ex)
					{
					}
					System.Net.GlobalProxySelection.Select = wp;
				}
				// Each step of the interval setting adds 15 minutes (900000 ms) to a 15-minute
				// base; the default 3 gives 3 * 900000 + 900000 = 3600000 ms, one hour.
				m_aggTimer.Interval = _settings.iContentTimer*900000+900000;
			}
			else
			{
				ListDictionary dictAdd = new ListDictionary();
				dictAdd.Add("id", table.GetIdentity());
				dictAdd.Add("encPath", app_path + "\\downloads");
				dictAdd.Add("contentInterval", 3);
				dictAdd.Add("enclosureDownload", false);
				dictAdd.Add("fontSize", 4);
				dictAdd.Add("IEproxy", false);
				dictAdd.Add("manualProxy", false);
				dictAdd.Add(Application.ProductVersion, true);
				dictAdd.Add("external_links", false);
					
				table.InsertRecord(dictAdd);
				
				_settings.sEnclosureDownloadFolder = app_path + "\\downloads";
				Directory.CreateDirectory(_settings.sEnclosureDownloadFolder);
				_settings.iContentTimer = 3;
				_settings.bEnclosuresEnabled = false;
				_settings.bProxyUseInternetExplorerSettings = false;
				_settings.bCustomProxySettings = false;
				_settings.bExternalLinks = false;
				m_aggTimer.Interval = _settings.iContentTimer*900000+900000;
				setFontSize(4);
			}
		}

		/// <summary>
		/// Turns OPML outline elements into tree nodes under folderNode and steps the import
		/// progress bar once per outline. An outline with children becomes a folder named from its
		/// text, or "New Folder", and is processed recursively. A leaf becomes a folder, a feed or
		/// nothing, depending on its attributes.
		/// </summary>
		private void processOutline(XmlNodeList nodes, FolderTreeNode folderNode)
		{
			foreach (XmlNode node in nodes)
			{
				frmImporting.progressBar1.PerformStep();
				if (node.ChildNodes != null)
				{
					if (node.ChildNodes.Count > 0)
					{
						FolderTreeNode f = m_treeView.createNewFolder(folderNode);
						XmlAttribute attText = node.Attributes["text"];
						if (attText == null)
						{
							m_treeView.UpdateTitle("New Folder", f);
						}
						else
						{
							m_treeView.UpdateTitle(attText.Value, f);
						}
						processOutline(node.ChildNodes, f);
					}
					else
					{
						// For a leaf the type defaults to "folder" and text overrides title.
						// Either xmlUrl or xmlurl forces type "rss", and when both are present the
						// lower-case one wins. Leaves of type "link", or of any type not handled,
						// are skipped.
						XmlAttribute type = node.Attributes["type"];
						XmlAttribute text = node.Attributes["text"];
						XmlAttribute xmlUrl = node.Attributes["xmlUrl"];
						XmlAttribute xmlurl = node.Attributes["xmlurl"];
						XmlAttribute title = node.Attributes["title"];

						string outlineType = "";
						string outlineTitle = "";
						string rssUrl = "";

						if (type == null)
						{
							outlineType = "folder";
						}
						else
						{
							outlineType = type.Value;
						}
						if (title != null)
						{
							outlineTitle = title.Value;
						}
						if (text != null)
						{
							outlineTitle = text.Value;
						}
						if (xmlUrl != null)
						{
							outlineType = "rss";
							rssUrl = xmlUrl.Value;
						}
						if (xmlurl != null)
						{
							outlineType = "rss";
							rssUrl = xmlurl.Value;
						}

						switch (outlineType)
						{
							case "folder":
							{
								FolderTreeNode newNode = m_treeView.createNewFolder(folderNode);
								if (outlineTitle == "")
								{
									m_treeView.UpdateTitle("New Folder", newNode);
								}
								else
								{
									m_treeView.UpdateTitle(outlineTitle, newNode);
								}
								break;
							}
							case "link":
							{
								break;
							}
							case "rss":
							{
								// Adds only a placeholder subscription with the outline's title;
								// the feed is fetched by the aggregation run that ImportOpml
								// starts at the end.
								AddSubscription(outlineTitle, rssUrl, folderNode);
								break;
							}
						}
					}
				}
			}
		}

		private void Importing_Click(object sender, System.EventArgs e)
		{
			if (DialogResult.OK == openFileDialog1.ShowDialog())
			{
				ImportOpml(openFileDialog1.FileName, true);
			}
		}

		/// <summary>
		/// Reads the file, tries a tidied copy of the XML first and falls back to the raw text when
		/// tidying returns null. A parse failure shows a message and imports nothing. With
		/// bProgressBar, everything goes into a new top-level folder named from head/title, or
		/// "Imported Subscriptions", and a progress window is shown. Without it the outlines land
		/// at the root.
		/// </summary>
		private void ImportOpml(string path, bool bProgressBar)
		{
			
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			FolderTreeNode folderNode = null;
			try
			{
				StreamReader sr = new StreamReader(path);
				string sSource = sr.ReadToEnd();
				sr.Close();
				string tidiedXML = Utils.TidyXMLString2String(sSource);
				if (tidiedXML != null)
				{
					StringReader strReader = new StringReader(tidiedXML);
					xml.Load(strReader);
				}
				else
				{
					StringReader strReader = new StringReader(sSource);
					xml.Load(strReader);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("Sorry, this is not a valid opml file. The following error occured: " + e.Message);
				xml = null;
			}
					
			if (xml != null)
			{
				XmlNode titleNode = xml.DocumentElement.SelectSingleNode("head/title");
            
				if (bProgressBar)
				{
					folderNode = m_treeView.createNewFolder(null);
					if (titleNode != null)
					{
						m_treeView.UpdateTitle(titleNode.InnerText, folderNode);
					}
					else
					{
						m_treeView.UpdateTitle("Imported Subscriptions", folderNode);
					}
                
					m_treeView.SelectedNode = folderNode;
				}
				// The Importing form is created even when it is not shown, because processOutline
				// steps its progress bar for every outline.
				frmImporting = new Importing();
				if (bProgressBar)
				{
					frmImporting.progressBar1.Minimum = 0;
					// The progress maximum counts every outline in the document at any depth,
					// which matches one step per outline in processOutline.
					frmImporting.progressBar1.Maximum = xml.SelectNodes("//outline").Count;
					frmImporting.progressBar1.Step = 1;
					frmImporting.Show();
				}
				try
				{
					processOutline(xml.DocumentElement.SelectNodes("body/outline"), folderNode);
				}
				catch(Exception e)
				{
					MessageBox.Show("An error occured while importing your subscriptions.");
				}
				frmImporting.Close();
				frmImporting = null;
				// Asks the aggregator to refresh header details, then fetches all feeds so
				// imported placeholders receive their real content.
				m_agg._bRefreshHeaderDetails = true;
				m_agg.AggregateFeeds(m_subs);
			}
		}

		private void createContentTab(string url)
		{
			WebBrowser browser = new WebBrowser(this, false);
			webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_treeView.AfterSelect += new TreeViewEventHandler(treeAfterSelect);
			this.m_agg.Processed += new ProcessedEventHandler(agg_Processed);
			webBrowser1.HtmlEvent += new WebBrowser.HtmlEventHandler(webBrowser1_HtmlEvent);
			webBrowser1.axWebBrowser1.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axWebBrowser1_BeforeNavigate2);
			webBrowser1.axWebBrowser1.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
			Crownwood.Magic.Controls.TabPage tabPage = new Crownwood.Magic.Controls.TabPage();
			tabPage.Title = "Loading...";
			browser.Tag = tabPage;
			tabPage.Controls.AddRange(new System.Windows.Forms.Control[] {browser});
			tabPage.Name = "tpContent";
			tabPage.Size = new System.Drawing.Size(737, 190);
			tabPage.TabIndex = 0;
			tcHtml.TabPages.Add(tabPage);
			tcHtml.SelectedTab = tabPage;
			tcHtml.Invalidate();
		}

		/// <summary>
		/// With the external-links setting on, http and https URLs open in the system browser.
		/// Everything else, including local files and folders, opens in a new tab with its own
		/// browser, whose title is set on NavigateComplete2. Each URL opened in a tab is added to
		/// the address history.
		/// </summary>
		private void createHtmlTab(string url)
		{
			// only web addresses go to the system browser; feeds' other links and local pages open in a tab
			if (_settings.bExternalLinks && (url.StartsWith("http://") || url.StartsWith("https://")))
			{
				Process.Start(url);
			}
			else
			{
				AxWebBrowser browser = new AxWebBrowser();
				browser.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(axWebBrowser1_NavigateComplete2);
				browser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.html_BeforeNavigate2);
				browser.Dock = System.Windows.Forms.DockStyle.Fill;
				Crownwood.Magic.Controls.TabPage tabPage = new Crownwood.Magic.Controls.TabPage();
				tabPage.Title = "Loading...";
				browser.Tag = tabPage;
				tabPage.Controls.AddRange(new System.Windows.Forms.Control[] {browser});
				tabPage.Name = "tpContent";
				tabPage.Size = new System.Drawing.Size(737, 190);
				tabPage.TabIndex = 0;
				tcHtml.TabPages.Add(tabPage);
				tcHtml.SelectedTab = tabPage;
				tcHtml.Invalidate();
				Object o = null;
				browser.Navigate(url, ref o, ref o, ref o, ref o);
				_comboBox.Items.Add (url.TrimStart(null));
			}
		}

		/// <summary>
		/// Navigations started inside the content browser are cancelled and the target opens
		/// through createHtmlTab instead, so the rendered feed page stays in place. While
		/// _stopNavigate is set, navigation is allowed through.
		/// </summary>
		private void axWebBrowser1_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			if (!_stopNavigate)
			{
				string url = e.uRL.ToString();
				createHtmlTab(url);
				e.cancel = true;
			}
		}


		/// <summary>
		/// Wheel down (negative delta) steps to the next item and wheel up to the previous one.
		/// Each notch either scrolls 100 pixels or moves the selection, following GetNextItem and
		/// GetPreviousItem.
		/// </summary>
		private void WebBrowser_MouseWheel(object sender, MouseEventArgs ea)
		{
			if (ea.Delta < 0)
			{
				IHTMLElement nextItem = GetNextItem();
				if (nextItem != null)
				{
					SelectElement(nextItem);
				}
			}
			else
			{
				IHTMLElement prevItem = GetPreviousItem();
				if (prevItem != null)
				{
					SelectElement(prevItem);
				}
			}
		} 

		private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			if (!_stopNavigate)
			{
				string url = e.uRL.ToString();
				if (!url.StartsWith("http://127.0.0.1:8090"))
				{
					AxWebBrowser ax = (AxWebBrowser) sender;
					HTMLDocument doc = (HTMLDocument) ax.Document;
					// Relies on each browser being the direct child of its tab page, as
					// createHtmlTab sets up.
					Crownwood.Magic.Controls.TabPage page = (Crownwood.Magic.Controls.TabPage) ax.Parent;

					if (doc.title == "")
					{
						page.Title = "No Title";
					}
					else
					{
						page.Title = doc.title;
					}
				}
			}
			else
			{
				_stopNavigate = false;
				setFontSize(4);
				refreshHtml(null);
			}
		}

		private void tcHtml_ClosePressed(object sender, EventArgs args)
		{
			Console.WriteLine(tcHtml.SelectedTab.TabIndex);
			// The designer gives the content tab TabIndex 3 and new tabs get 0, so this check
			// keeps the content tab from ever being closed.
			if (tcHtml.SelectedTab.TabIndex != 3)
			{
				tcHtml.TabPages.Remove(tcHtml.SelectedTab);
			}
		}

		private void tcLeft_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Runs on the thread pool for a placeholder node. ProcessSubscription fetches the feed,
		/// and a return of -1 means setup failed. The error box is marshalled to the UI thread with
		/// Invoke, then the node and its subscription are removed. Other exceptions are swallowed.
		/// </summary>
		private void AddSubscriptionFromUrl(object o)
		{
			RssTreeNode node = (RssTreeNode) o;
			try
			{
				int ret = m_agg.ProcessSubscription(m_subs.GetSubscription(node.contentId), node, true, null);
				if (ret == -1)
				{
					Invoke((MethodInvoker)delegate { MessageBox.Show(this, "Error Setting Up Feed: "+node.Tag, "Vox Lite Error"); });
					m_treeView.DeleteRssNode(node, m_subs, true);
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Creates a subscription that holds only a name and URL, with no download. It adds the
		/// node under the given folder or at the root and returns it so the caller can set its Tag
		/// and queue the real fetch.
		/// </summary>
		private ContentTreeNode AddSubscription(string name, string url, FolderTreeNode node)
		{
			RSSFile r = new RSSFile();
			r.channel.title = name;
			r.url = url;
			ContentTreeNode n = null;
			rssSubscription sub = m_subs.Add(r, r.url);
			if (node != null)
			{
				n = m_treeView.addRssSubscription(sub, node);
			}
			else
			{
				n = m_treeView.addRssSubscription(sub, null);
			}
			return n;
		}

		/// <summary>
		/// The page has its own scrollbar control, so dragging it scrolls the document to the same
		/// vertical position.
		/// </summary>
		private void vScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			Console.WriteLine(e.NewValue);
			MoveTo(0, e.NewValue);
		}

		/// <summary>
		/// The real exit path. It purges subscriptions, saves settings, writes an OPML backup, then
		/// saves the database and dock layout. bOSShutdown is set so that OnClosing lets the close
		/// go through.
		/// </summary>
		private void Exit_Click(object sender, System.EventArgs e)
		{
			m_subs.Purge();
			WriteSettings();
			// The relative file name resolves against the current working directory, not app_path.
			Export("mySubs.opml");
			_database.SaveRecords(app_path + "\\data\\");
			_dockingManager.SaveConfigToFile(app_path + "\\dock_config.xml");
			bOSShutdown = true;
			Application.Exit();
		}

		private void Show_Click(object sender, System.EventArgs e)
		{
			Show();
			WindowState = FormWindowState.Normal;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Messages 22 and 17 set bOSShutdown, so that a close arriving with them is not turned
			// into a hide by OnClosing.
			if ((m.Msg == 22) || (m.Msg == 17))
			{
				bOSShutdown = true;
			}
			// Key-up of the down arrow is dropped before default processing; item movement is
			// handled on key down in the page.
			if (m.Msg == WM_KEYUP)
			{
				// Swallow the release of the down arrow key
				if (m.WParam.ToInt32() == VK_DOWN)
				{
					return;
				}
			}
			base.WndProc(ref m);
		}

		private void viewComments_Click(object sender, System.EventArgs e)
		{
			if (context_div != null)
			{
				Query query = new Query((Table) _database.Tables["Items"]);
				query.AddExpression("id", OpCode.Equals, Int32.Parse(context_div.id));
				ArrayList records = query.Run();
				Record r = (Record) records[0];
				// The stored comments address is URL-decoded and then HTML-decoded before it is
				// opened.
				createHtmlTab(System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode( (string) r.Values["comments"])));
			}
		}

		/// <summary>
		/// Marks every item of every feed under node as read, recursing through folders. A null
		/// node does nothing. Tree counts are not touched here, so callers refresh them afterwards
		/// with UpdateItemCounts.
		/// </summary>
		private void MarkAllRead(TreeNode node)
		{
			if (node == null)
			{
				return;
			}
			if (node.GetType().Name == "FolderTreeNode")
			{
				foreach (TreeNode c in node.Nodes)
				{
					MarkAllRead(c);
				}
			}
			else
			{
				Table table = (Table) _database.Tables["Items"];
				Query query = new Query(table);
				query.AddExpression("subId", OpCode.Equals, ((ContentTreeNode)node).contentId);
				ArrayList records = query.Run();
				foreach (Record r in records)
				{
					ListDictionary dictAdd = new ListDictionary();
					dictAdd.Add("read", true);
					table.UpdateRecord(r, dictAdd);
				}
			}
			return;
		}

		/// <summary>
		/// Marks all under the selected node, then recounts every feed and re-renders. The
		/// context-menu variant below uses the node the menu opened on but still re-renders the
		/// selected one.
		/// </summary>
		private void MarkAllRead_Click(object sender, System.EventArgs e)
		{
			Application.DoEvents();
			MarkAllRead(m_treeView.SelectedNode);
			Application.DoEvents();
			UpdateItemCounts();
			refreshHtml(m_treeView.SelectedNode);
		}

		private void contextMarkAllRead_Click(object sender, System.EventArgs e)
		{
			Application.DoEvents();
			MarkAllRead(m_contextNode);
			Application.DoEvents();
			UpdateItemCounts();
			refreshHtml(m_treeView.SelectedNode);
		}

		/// <summary>
		/// Returns true only when the database failed to load at startup and a Settings record
		/// exists. The constructor's SetSettings inserts one if missing, so by OnLoad one exists.
		/// It also records firstTime as false in that record.
		/// </summary>
		private bool CheckFirstTime()
		{
			Table table = (Table) _database.Tables["Settings"];
			Query query = new Query(table);
			query.OperationType = OpType.Select;
			ArrayList records = query.Run();
			bool bFirst = false;
			if (records.Count > 0)
			{
				Record r = (Record) records[0];
				if (_bFirstTime)
				{
					bFirst = true;
				}

				ListDictionary dictAdd = new ListDictionary();

				dictAdd.Add("firstTime", false);
						
				table.UpdateRecord(r, dictAdd);
			}
			return bFirst;
		}

		private void Aggregate(ContentTreeNode node)
		{
			m_agg.AggregateFeeds(m_subs);
		}

		/// <summary>
		/// The node is handed to the thread pool, but Refresh and Aggregate ignore it and aggregate
		/// every subscription.
		/// </summary>
		private void Refresh_Click(object sender, System.EventArgs e)
		{
			WaitCallback callback = new WaitCallback(Refresh);
			ThreadPool.QueueUserWorkItem(callback, m_contextNode);
		}

		private void Refresh(object o, RSSFile rss)
		{
			ContentTreeNode node = (ContentTreeNode) o;
			Aggregate(node);
		}

		private void Refresh(object o)
		{
			ContentTreeNode node = (ContentTreeNode) o;
			Aggregate(node);
		}

		/// <summary>
		/// Shows a tray balloon with the number of new items after an aggregation run; a run with
		/// no new items shows nothing.
		/// </summary>
		private void m_agg_FinishedAgg(object sender, FinishedAggEventArgs args)
		{
			if (args.count > 0)
			{
				notifyIcon1.ShowBalloon("Vox Lite: New Content", args.count.ToString() + " Items", JCMLib.NotifyIconEx.NotifyInfoFlags.Info, 200);
			}
		}

		private void AggregateFeeds_Click(object sender, System.EventArgs e)
		{
			m_agg.AggregateFeeds(m_subs);
		}

		private void menuItem22_Click_1(object sender, System.EventArgs e)
		{
			m_agg.AggregateFeeds(m_subs);
		}

		private void viewEnclosure_Click(object sender, System.EventArgs e)
		{
			createHtmlTab(_settings.sEnclosureDownloadFolder);
		}

		private void Help_Click(object sender, System.EventArgs e)
		{
			createHtmlTab(app_path + "\\wwwRoot\\help.htm");
		}

		/// <summary>
		/// Queues the update check with the flag and the service object packed into an object
		/// array, which DownloadNewVersion unpacks by position.
		/// </summary>
		private void CheckProductVersion(bool messages)
		{
			WaitCallback callback = new WaitCallback(DownloadNewVersion);
			// the service object is made here, so that System.Web is not first loaded by two threads at once
			ThreadPool.QueueUserWorkItem(callback, new object[] { messages, new ZoopServices() });
		}

		/// <summary>
		/// Runs on the thread pool. An empty result means up to date. Otherwise the first column of
		/// the first row is a base URL, and the three installer files are fetched into the setup
		/// folder before the user is asked whether to run the installer. With messages off, both
		/// the up-to-date notice and failures stay silent.
		/// </summary>
		private void DownloadNewVersion(object o)
		{
			bool messages = (bool) ((object[]) o)[0];
			ZoopServices zoop = (ZoopServices) ((object[]) o)[1];
			try
			{
				DataSet data = zoop.CheckVersion(Application.ProductVersion);
				if (data.Tables[0].Rows.Count > 0)
				{
					string url = (string) data.Tables[0].Rows[0].ItemArray[0];
					string localPath = app_path;
					WebClient wc = new WebClient();
					wc.DownloadFile(url + "setup.exe", localPath + "/setup/setup.exe");
					wc.DownloadFile(url + "setup1.msi", localPath + "/setup/setup1.msi");
					wc.DownloadFile(url + "setup.ini", localPath + "/setup/setup.ini");
					if (DialogResult.Yes == MessageBox.Show(this, "A new version of Vox Lite is ready to install, proceed?","Vox Lite Update Manager", MessageBoxButtons.YesNo))
					{
						Process.Start(localPath + "/setup/setup.exe");
					}
				}
				else
				{
					if (messages)
					{
						MessageBox.Show(this, "Vox Lite is fully up to date.");
					}
				}
			}
			catch (Exception e)
			{
				if (messages)
				{
					MessageBox.Show(this, "The update check failed: " + e.Message);
				}
			}
		}	

		private void ExportSubscriptions_Click(object sender, System.EventArgs e)
		{
			Export();
		}

		private void NewsAggregator_Resize(object sender, EventArgs e)
		{
		}

		private void CheckProductVersion_Click(object sender, System.EventArgs e)
		{
			CheckProductVersion(true);
		}

		private void m_treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ConfigureMenu(null);
		}

		/// <summary>
		/// Shows the item's raw HTML in an editor: a link built from title and link when both
		/// exist, then the HTML-decoded description.
		/// </summary>
		private void viewHtml_Click(object sender, System.EventArgs e)
		{
			if (context_div != null)
			{
				Query query = new Query((Table) _database.Tables["Items"]);
				query.AddExpression("id", OpCode.Equals, Int32.Parse(context_div.id));
				ArrayList records = query.Run();
				Record r = (Record) records[0];
				StringBuilder b = new StringBuilder();
				if ((((r.Values["title"])) != null) && (((r.Values["link"]) != null)))
				{
					b.Append ("<a href='"+r.Values["link"].ToString()+"'>"+r.Values["title"].ToString()+"</a><br>");
				}
				b.Append(System.Web.HttpUtility.HtmlDecode(r.Values["description"].ToString()));
				frmEditor = new Editor();
				frmEditor.richTextBox1.Text = b.ToString();

				frmEditor.ShowDialog();
				frmEditor.Close();
				frmEditor = null;
			}
		}

		protected void OnSaveConfig(XmlTextWriter xmlOut)
		{
		}

		protected void OnLoadConfig(XmlTextReader xmlIn)
		{
		}

		/// <summary>
		/// Re-renders the selected node before showing the window, so counts and read states
		/// changed while it was hidden appear.
		/// </summary>
		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			refreshHtml(m_treeView.SelectedNode);
			Show();
		}

		private void fontMediumButton_Click(object sender, EventArgs e)
		{
			setFontSize(3);
		}

		private void _searchDayPop_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.DayPop;
			UnCheckAllSearchEngines(sender);
		}

		private void _searchEbay_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.Ebay;
			UnCheckAllSearchEngines(sender);
		}

		private void _searchFeedster_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.Feedster;
			UnCheckAllSearchEngines(sender);
		}

		private void _searchGoogle_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.Google;
			UnCheckAllSearchEngines(sender);
		}

		private void _searchRollingStone_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.RollingStone;
			UnCheckAllSearchEngines(sender);
		}

		private void _searchYahoo_Click(object sender, EventArgs e)
		{
			_searchId = SearchEngine.Yahoo;
			UnCheckAllSearchEngines(sender);
		}

		/// <summary>
		/// Gives the search checkboxes radio behaviour: all are cleared, then the clicked one,
		/// passed as sender, is checked again.
		/// </summary>
		private void UnCheckAllSearchEngines(object sender)
		{
			CommandBarCheckBox b = (CommandBarCheckBox) sender;
			_searchDayPop.IsChecked = false;
			_searchEbay.IsChecked = false;
			_searchFeedster.IsChecked = false;
			_searchGoogle.IsChecked = false;
			_searchRollingStone.IsChecked = false;
			_searchYahoo.IsChecked = false;
			b.IsChecked = true;
		}

		/// <summary>
		/// Applies a font size code to the current document body and checks the matching menu
		/// entry: 1 x-large, 2 large, 3 medium, 4 small, 5 x-small. A code outside 1 to 5 is still
		/// stored but leaves every entry unchecked and the body unchanged. The value is also copied
		/// to DhtmlUtils.font_size.
		/// </summary>
		public void setFontSize(int size)
		{
			IHTMLDocument2 doc = (IHTMLDocument2) webBrowser1.axWebBrowser1.Document;
			_fontLargestButton.IsChecked = false;
			_fontLargeButton.IsChecked = false;
			_fontMediumButton.IsChecked = false;
			_fontSmallButton.IsChecked = false;
			_fontSmallestButton.IsChecked = false;
			fontSize = size;
			DhtmlUtils.font_size = size;
			switch (size)
			{
				case 1:
					
					doc.body.style.fontSize = "x-large";
					_fontLargestButton.IsChecked = true;
					break;
				case 2:
					
					doc.body.style.fontSize = "large";
					_fontLargeButton.IsChecked = true;
					break;
				case 3:
					doc.body.style.fontSize = "medium";
					_fontMediumButton.IsChecked = true;
					break;
				case 4:
					doc.body.style.fontSize = "small";
					_fontSmallButton.IsChecked = true;
					break;
				case 5:
					doc.body.style.fontSize = "x-small";
					_fontSmallestButton.IsChecked = true;
					break;
			}
		}

		private void fontLargestButton_Click(object sender, EventArgs e)
		{
			setFontSize(1);
		}

		private void fontSmallestButton_Click(object sender, EventArgs e)
		{
			setFontSize(5);
		}

		private void fontLargeButton_Click(object sender, EventArgs e)
		{
			setFontSize(2);
		}

		private void fontSmallButton_Click(object sender, EventArgs e)
		{
			setFontSize(4);
		}

		private void RefreshHtml_Click(object sender, EventArgs e)
		{
			refreshHtml(m_treeView.SelectedNode);
		}

		/// <summary>
		/// Subscribes to the item's source feed, using the item's title as the placeholder name and
		/// fetching the feed on the thread pool. ConfigureMenu enables this only when the item has
		/// a sourceUrl.
		/// </summary>
		private void Subscribe_Click(object sender, EventArgs e)
		{
			if (context_div != null)
			{
				Query query = new Query((Table) _database.Tables["Items"]);
				query.AddExpression("id", OpCode.Equals, Int32.Parse(context_div.id));
				ArrayList records = query.Run();
				Record r = (Record) records[0];
				ContentTreeNode newNode = AddSubscription((string)r.Values["title"], (string)r.Values["sourceUrl"], null);
				newNode.Tag = r.Values["sourceUrl"];
				ThreadPool.QueueUserWorkItem(new WaitCallback(AddSubscriptionFromUrl), newNode);
			}

		}

		/// <summary>
		/// Only top-level navigations in a tab (no target frame) are recorded in the address
		/// history and shown in the address box; frame loads are ignored.
		/// </summary>
		private void html_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			if (e.targetFrameName == null)
			{
				_comboBox.Items.Add(e.uRL.ToString().TrimStart(null));
				_urlCombo.Value = e.uRL.ToString().TrimStart(null);
			}
		}

		private void tcHtml_SelectionChanged(object sender, System.EventArgs e)
		{
			ConfigureMenu(null);
		}

		/// <summary>
		/// Enter in the address box acts as the Go button; the search box handler below does the
		/// same for search.
		/// </summary>
		private void _comboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				_go_Clicked(null, null);
			}
		}

		private void _searchComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				_goSearch_Clicked(null, null);
			}
		}

		/// <summary>
		/// Makes the local subscription list match a list fetched over XML-RPC, comparing by feed
		/// address. For example, server [A, B] against local [A, C] deletes C and adds B. Deletions
		/// are collected first and applied after the loop, so m_subs.subscriptions is not changed
		/// while it is being enumerated.
		/// </summary>
		public void Synchronize()
		{
			ISubsHarmonizer connection = (ISubsHarmonizer) CookComputing.XmlRpc.XmlRpcProxyGen.Create(typeof(ISubsHarmonizer));
			string[] serverSubs = connection.Startup("YOUR_USERNAME","YOUR_PASSWORD");
			
			ArrayList serverSubsArrayList = new ArrayList(serverSubs);
			ArrayList deleteSubs = new ArrayList();

			foreach (rssSubscription sub in m_subs.subscriptions)
			{
				int index = serverSubsArrayList.IndexOf(sub.m_XmlUrl);
				if (index != -1)
				{
					serverSubsArrayList.RemoveAt(index);
				}
				else
				{
					deleteSubs.Add(sub.m_id);
				}
			}

			foreach (int val in deleteSubs)
			{
				ContentTreeNode node = m_treeView.getTreeNode(val, m_treeView.Nodes);
				if (node != null)
				{
					m_treeView.DeleteRssNode((RssTreeNode)node, m_subs, true);
				}
			}

			foreach (string newSub in serverSubsArrayList)
			{
				this.AddSubscriptionFromUrl(newSub);
			}
		}

		/// <summary>
		/// Index 0 renders every item and index 1 only unread ones, by setting sViewRead and
		/// re-rendering the selected node. Setting the index in code, as OnLoad and SetSettings do,
		/// runs this handler too.
		/// </summary>
		private void _viewComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (_viewComboBox.SelectedIndex)
			{
				case 0:
					sViewRead = "true";
					refreshHtml(m_treeView.SelectedNode);
					tpContent.Select();
					break;
				case 1:
					sViewRead = "false";
					refreshHtml(m_treeView.SelectedNode);
					tpContent.Select();
					break;
			}
		}

    }
}
