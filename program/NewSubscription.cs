/*
 * Runs a wizard that ends with one loaded RSS feed in rssFile, found either from a typed website
 * or feed URL or from a weblog search whose results are previewed in an embedded browser. The
 * pages sit at fixed indexes (0 start, 1 URL, 2 search term, 3 feed list, 4 weblog search, 5
 * finished), and the Next and Back overrides cancel the base navigation and set SelectedIndex
 * themselves. The radio buttons store the chosen branch in iSelection, which both Next and Back
 * read. A caller can check Completed after the dialog closes and then read rssFile.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using System.Xml;
using System.Text;
using System.Web;
using mshtml;
using Ganss.Xss;

namespace workingTitle
{
	/// <summary>
	/// Wizard form whose page flow is driven by hand from OnNextClick and OnBackClick rather than
	/// by the base wizard's page order.
	/// </summary>
	public class NewSubscription : Crownwood.Magic.Forms.WizardDialog
	{
		private System.Windows.Forms.Label lblRss;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Label lblSearch;
		private Crownwood.Magic.Controls.WizardPage pageStart;
		private Crownwood.Magic.Controls.WizardPage pageSearchTerm;
		private Crownwood.Magic.Controls.WizardPage pageRssUrl;
		private Crownwood.Magic.Controls.WizardPage pageWeblogSearch;
		private Crownwood.Magic.Controls.WizardPage pageFinished;
		private Crownwood.Magic.Controls.WizardPage pageFeedList;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Label lblFeeds;
		private System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.Button btnUnselect;
		private System.Windows.Forms.Label lblWeblogSearch;
		private System.Windows.Forms.TextBox txtWeblogSearch;
		private System.Windows.Forms.Label lblResults;
		private System.Windows.Forms.RadioButton radioSelect2;
		private System.Windows.Forms.RadioButton radioSelect1;
		private System.Windows.Forms.RadioButton radioSelect3;
		private System.Windows.Forms.RadioButton radioSelect4;
		/// <summary>
		/// Branch picked on the start page: 1 is the URL page, 2 is search term, 3 is weblog
		/// search. Only the handlers for radioSelect1 to radioSelect3 write it.
		/// </summary>
		public int iSelection;
		private System.Windows.Forms.TextBox txtUrl;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.Button btnSearchFeedster;
		private System.Windows.Forms.Label txtStatus;
		/// <summary>
		/// Feed the wizard will finish with; null means the current weblog search term has not
		/// loaded a feed yet.
		/// </summary>
		public RSSFile rssFile;
		private System.Windows.Forms.CheckedListBox lbBlogs;
		private WebBrowser webBrowser1;
		private System.Windows.Forms.Label lblFeedback;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox cbDetails;
		private System.Windows.Forms.TextBox tbUsername;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;

		/// <summary>
		/// Set only in OnFinishClick, so it stays false when the dialog is cancelled or closed.
		/// </summary>
		public bool Completed=false;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NewSubscription()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The designer places the browser at 0,0 with a 640x404 size and adds it to no page,
			// so it is resized here and hosted on the weblog search page.
			this.webBrowser1.Location = new System.Drawing.Point(41, 100);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(462, 164);
			this.webBrowser1.TabIndex = 7;
			this.webBrowser1.Text = "webBrowser1";
			pageWeblogSearch.Controls.Add(this.webBrowser1);
			// Finish stays disabled until a feed has loaded and the finished page is shown.
			wizardControl.EnableFinishButton = WizardControl.Status.No;

			iSelection = 1;

			//try to paste url if possible
			txtUrl.Paste();
			if(!txtUrl.Text.StartsWith("http://")&&!txtUrl.Text.StartsWith("www"))
				txtUrl.Undo();
				
			lbBlogs.SelectedIndexChanged +=new EventHandler(lbBlogs_SelectedIndexChanged);

			this.TitleMode = Crownwood.Magic.Forms.WizardDialog.TitleModes.None;
			txtUrl.KeyDown +=new KeyEventHandler(txtUrl_KeyDown);
			txtSearch.KeyDown +=new KeyEventHandler(txtSearch_KeyDown);
			txtWeblogSearch.KeyDown +=new KeyEventHandler(txtWeblogSearch_KeyDown);
			
			// Applies the shared DhtmlUtils font size to the preview browser's document.
			DhtmlUtils.setFontSize(DhtmlUtils.font_size, (IHTMLDocument2)(webBrowser1.axWebBrowser1.Document));
		}

		protected override void OnCancelClick(object sender, System.EventArgs e)
		{
			base.OnCancelClick (sender, e);
		}

		protected override void OnWizardPageEnter(WizardPage wp, WizardControl wc)
		{
			base.OnWizardPageEnter (wp, wc);
		}

		protected override void OnWizardPageLeave(WizardPage wp, WizardControl wc)
		{
			base.OnWizardPageLeave (wp, wc);
		}

		protected override void OnNextClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Every branch ends at e.Cancel = true, so the base wizard never advances on its own.
			switch(wizardControl.SelectedIndex)
			{
				case 0:
					switch(iSelection)
				{
					case 1:  //going from start -> url
						wizardControl.SelectedIndex = 1;
						txtUrl.Focus();
						break;
					case 2: //going from start to search term
						wizardControl.SelectedIndex = 2;
						txtSearch.Focus();
						wizardControl.EnableNextButton=WizardControl.Status.Default;
						break;
					case 3: //going from start to weblog search term
						rssFile = null;
						wizardControl.SelectedIndex = 4;
						txtWeblogSearch.Focus();
						break;
				}
					break;
					
				case 1:  //transition from url->
					if(txtUrl.Text=="")
					{
						MessageBox.Show("Please enter a Website or Rss Url");
						break;
					}

					txtStatus.Text = "Searching, please wait...";
					// Repaints now so the status text appears before the blocking Load call.
					Update();
					
					rssFile = new RSSFile();
					rssFile.AutoDiscovery = true;
					// Credentials are passed only while the checkbox is ticked; the text boxes are
					// ignored otherwise.
					if(this.cbDetails.Checked)
					{
						rssFile.Credentials = true;
						rssFile.username = this.tbUsername.Text;
						rssFile.password = this.tbPassword.Text;
					}
					string myUrl = txtUrl.Text;
					
					//stop invalid urls
					if(!myUrl.StartsWith("http://") && !myUrl.StartsWith("https://"))
						myUrl = "http://" + myUrl;

					// On failure the wizard stays on the URL page and rssFile keeps the failed
					// instance.
					if(rssFile.Load(myUrl))
					{
						lblResults.Text = "Success!\n\nYou have subscribed to the following feed... \n\n" + rssFile.channel.title + "\n\n" + rssFile.channel.description;
						wizardControl.SelectedIndex = 5;
						wizardControl.EnableFinishButton = WizardControl.Status.Yes;
					}
					//else, display error
					else
						MessageBox.Show("This does not seem to be a valid RSS resource, please try again.");
					txtStatus.Text = "";
					break;
				case 2: //transition from search term -> feed list
					wizardControl.SelectedIndex = 3;
						
					break;
				case 3: //transition from feed list-> final
					wizardControl.SelectedIndex = 5;
					break;
				case 4: //transition from weblog search -> final
					if(txtWeblogSearch.Text=="")
					{
						MessageBox.Show("Please enter a search term.");
						break;
					}

					//they could have come from the search button
					if(rssFile==null)
						btnSearchFeedster.PerformClick();
			
					//double check it was valid and got something
					if(rssFile!=null)
					{
						lblResults.Text = "Success!\n\nYou have subscribed to the following feed... \n\n" + rssFile.channel.title + "\n\n" + rssFile.channel.description;
						wizardControl.EnableFinishButton = WizardControl.Status.Yes;
						wizardControl.EnableNextButton = WizardControl.Status.Default;
						wizardControl.SelectedIndex = 5;
					}
					break;
				
				case 5: //cant go any further from end
					break;
			}
			e.Cancel = true;
		}

		protected override void OnBackClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			switch(wizardControl.SelectedIndex)
			{
				case 1: //going back from url -> starting page
					wizardControl.SelectedIndex = 0;
					break;
				case 2: //going back from search term -> blank start
					wizardControl.SelectedIndex = 0;
					break;
				case 3: //back from feed list -> url
					// Returns to the weblog search page (index 4), not the URL page.
					wizardControl.SelectedIndex = 4;
					break;
				case 4: //back from weblog search -> back to startpage
					wizardControl.SelectedIndex = 0;
					break;
				case 5: //back from final -> 
					// Goes back to the page that led to the finished page for the chosen branch.
					switch(iSelection)
					{
						case 1:
							wizardControl.SelectedIndex = 1;
							break;
						case 2:
							wizardControl.SelectedIndex = 3;
							break;
						case 3:
							wizardControl.SelectedIndex = 4;
							break;
					}
					// Disables Finish again so it can only be used from the finished page.
					wizardControl.EnableFinishButton = WizardControl.Status.No;
					break;
				case 0: //cant go any further
					break;
			}
			e.Cancel = true;
		}

		protected override void OnFinishClick(object sender, System.EventArgs e)
		{
			// Set before the base call so the flag is already true when the dialog closes.
			Completed = true;
			base.OnFinishClick (sender, e);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewSubscription));
            this.pageStart = new Crownwood.Magic.Controls.WizardPage();
            this.radioSelect2 = new System.Windows.Forms.RadioButton();
            this.radioSelect4 = new System.Windows.Forms.RadioButton();
            this.radioSelect3 = new System.Windows.Forms.RadioButton();
            this.radioSelect1 = new System.Windows.Forms.RadioButton();
            this.pageSearchTerm = new Crownwood.Magic.Controls.WizardPage();
            this.lbBlogs = new System.Windows.Forms.CheckedListBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblSearch = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.pageRssUrl = new Crownwood.Magic.Controls.WizardPage();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.cbDetails = new System.Windows.Forms.CheckBox();
            this.txtStatus = new System.Windows.Forms.Label();
            this.lblRss = new System.Windows.Forms.Label();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.pageWeblogSearch = new Crownwood.Magic.Controls.WizardPage();
            this.lblFeedback = new System.Windows.Forms.Label();
            this.btnSearchFeedster = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtWeblogSearch = new System.Windows.Forms.TextBox();
            this.lblWeblogSearch = new System.Windows.Forms.Label();
            this.pageFinished = new Crownwood.Magic.Controls.WizardPage();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblResults = new System.Windows.Forms.Label();
            this.pageFeedList = new Crownwood.Magic.Controls.WizardPage();
            this.btnUnselect = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.lblFeeds = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.webBrowser1 = new workingTitle.WebBrowser();
            this.pageStart.SuspendLayout();
            this.pageSearchTerm.SuspendLayout();
            this.pageRssUrl.SuspendLayout();
            this.pageWeblogSearch.SuspendLayout();
            this.pageFinished.SuspendLayout();
            this.pageFeedList.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.SelectedIndex = 1;
            this.wizardControl.Size = new System.Drawing.Size(520, 422);
            this.wizardControl.Title = "Add New Subscription";
            this.wizardControl.WizardPages.AddRange(new Crownwood.Magic.Controls.WizardPage[] {
																								   this.pageStart,
																								   this.pageRssUrl,
																								   this.pageSearchTerm,
																								   this.pageFeedList,
																								   this.pageWeblogSearch,
																								   this.pageFinished});
            this.wizardControl.Load += new System.EventHandler(this.wizardControl_Load);
            // 
            // pageStart
            // 
            this.pageStart.CaptionTitle = "(Page Title)";
            this.pageStart.Controls.Add(this.radioSelect2);
            this.pageStart.Controls.Add(this.radioSelect4);
            this.pageStart.Controls.Add(this.radioSelect3);
            this.pageStart.Controls.Add(this.radioSelect1);
            this.pageStart.FullPage = false;
            this.pageStart.Location = new System.Drawing.Point(0, 0);
            this.pageStart.Name = "pageStart";
            this.pageStart.Selected = false;
            this.pageStart.Size = new System.Drawing.Size(520, 293);
            this.pageStart.SubTitle = "Select Subscription Type";
            this.pageStart.TabIndex = 3;
            // 
            // radioSelect2
            // 
            this.radioSelect2.Location = new System.Drawing.Point(64, 168);
            this.radioSelect2.Name = "radioSelect2";
            this.radioSelect2.Size = new System.Drawing.Size(400, 32);
            this.radioSelect2.TabIndex = 3;
            this.radioSelect2.Text = "I want to search for for feeds.";
            this.radioSelect2.Visible = false;
            this.radioSelect2.CheckedChanged += new System.EventHandler(this.radioSelect2_CheckedChanged);
            // 
            // radioSelect4
            // 
            this.radioSelect4.Location = new System.Drawing.Point(64, 224);
            this.radioSelect4.Name = "radioSelect4";
            this.radioSelect4.Size = new System.Drawing.Size(344, 24);
            this.radioSelect4.TabIndex = 2;
            this.radioSelect4.Text = "I want to add a subscription that will search Ebay.";
            this.radioSelect4.Visible = false;
            // 
            // radioSelect3
            // 
            this.radioSelect3.Location = new System.Drawing.Point(64, 96);
            this.radioSelect3.Name = "radioSelect3";
            this.radioSelect3.Size = new System.Drawing.Size(408, 32);
            this.radioSelect3.TabIndex = 0;
            this.radioSelect3.Text = "I want to add a subscription that will search weblogs and news sources.";
            this.radioSelect3.CheckedChanged += new System.EventHandler(this.radioSelect3_CheckedChanged);
            // 
            // radioSelect1
            // 
            this.radioSelect1.Checked = true;
            this.radioSelect1.Location = new System.Drawing.Point(64, 56);
            this.radioSelect1.Name = "radioSelect1";
            this.radioSelect1.Size = new System.Drawing.Size(368, 24);
            this.radioSelect1.TabIndex = 0;
            this.radioSelect1.TabStop = true;
            this.radioSelect1.Text = "I have a RSS URL or Website URL for the subscription.";
            this.radioSelect1.CheckedChanged += new System.EventHandler(this.radioSelect1_CheckedChanged);
            // 
            // pageSearchTerm
            // 
            this.pageSearchTerm.CaptionTitle = "(Page Title)";
            this.pageSearchTerm.Controls.Add(this.lbBlogs);
            this.pageSearchTerm.Controls.Add(this.btnSearch);
            this.pageSearchTerm.Controls.Add(this.button1);
            this.pageSearchTerm.Controls.Add(this.button2);
            this.pageSearchTerm.Controls.Add(this.label1);
            this.pageSearchTerm.Controls.Add(this.lblSearch);
            this.pageSearchTerm.Controls.Add(this.txtSearch);
            this.pageSearchTerm.FullPage = false;
            this.pageSearchTerm.Location = new System.Drawing.Point(0, 0);
            this.pageSearchTerm.Name = "pageSearchTerm";
            this.pageSearchTerm.Selected = false;
            this.pageSearchTerm.Size = new System.Drawing.Size(520, 293);
            this.pageSearchTerm.SubTitle = "Search Term";
            this.pageSearchTerm.TabIndex = 4;
            // 
            // lbBlogs
            // 
            this.lbBlogs.CheckOnClick = true;
            this.lbBlogs.Location = new System.Drawing.Point(48, 104);
            this.lbBlogs.Name = "lbBlogs";
            this.lbBlogs.Size = new System.Drawing.Size(440, 132);
            this.lbBlogs.TabIndex = 9;
            this.lbBlogs.ThreeDCheckBoxes = true;
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(439, 30);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(72, 24);
            this.btnSearch.TabIndex = 8;
            this.btnSearch.Text = "Search";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(399, 255);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 24);
            this.button1.TabIndex = 7;
            this.button1.Text = "&Unselect All";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(312, 256);
            this.button2.Name = "button2";
            this.button2.TabIndex = 6;
            this.button2.Text = "&Select All";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(48, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(432, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select the feeds you wish to subscribe to";
            // 
            // lblSearch
            // 
            this.lblSearch.Location = new System.Drawing.Point(48, 8);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(200, 16);
            this.lblSearch.TabIndex = 1;
            this.lblSearch.Text = "Please enter a search term";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(48, 32);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(376, 21);
            this.txtSearch.TabIndex = 0;
            this.txtSearch.Text = "";
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // pageRssUrl
            // 
            this.pageRssUrl.CaptionTitle = "(Page Title)";
            this.pageRssUrl.Controls.Add(this.label5);
            this.pageRssUrl.Controls.Add(this.label4);
            this.pageRssUrl.Controls.Add(this.tbPassword);
            this.pageRssUrl.Controls.Add(this.tbUsername);
            this.pageRssUrl.Controls.Add(this.cbDetails);
            this.pageRssUrl.Controls.Add(this.txtStatus);
            this.pageRssUrl.Controls.Add(this.lblRss);
            this.pageRssUrl.Controls.Add(this.txtUrl);
            this.pageRssUrl.FullPage = false;
            this.pageRssUrl.Location = new System.Drawing.Point(0, 0);
            this.pageRssUrl.Name = "pageRssUrl";
            this.pageRssUrl.Size = new System.Drawing.Size(520, 293);
            this.pageRssUrl.SubTitle = "Subscription Details";
            this.pageRssUrl.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(66, 168);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 23);
            this.label5.TabIndex = 7;
            this.label5.Text = "Password:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(66, 136);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 23);
            this.label4.TabIndex = 6;
            this.label4.Text = "Username:";
            // 
            // tbPassword
            // 
            this.tbPassword.Enabled = false;
            this.tbPassword.Location = new System.Drawing.Point(136, 168);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(232, 21);
            this.tbPassword.TabIndex = 5;
            this.tbPassword.Text = "";
            this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
            // 
            // tbUsername
            // 
            this.tbUsername.Enabled = false;
            this.tbUsername.Location = new System.Drawing.Point(136, 136);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(232, 21);
            this.tbUsername.TabIndex = 4;
            this.tbUsername.Text = "";
            this.tbUsername.TextChanged += new System.EventHandler(this.tbUsername_TextChanged);
            // 
            // cbDetails
            // 
            this.cbDetails.Location = new System.Drawing.Point(66, 104);
            this.cbDetails.Name = "cbDetails";
            this.cbDetails.Size = new System.Drawing.Size(376, 24);
            this.cbDetails.TabIndex = 3;
            this.cbDetails.Text = "This resource requires a username and password.";
            this.cbDetails.CheckedChanged += new System.EventHandler(this.cbDetails_CheckedChanged);
            // 
            // txtStatus
            // 
            this.txtStatus.Location = new System.Drawing.Point(144, 272);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new System.Drawing.Size(368, 16);
            this.txtStatus.TabIndex = 2;
            this.txtStatus.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblRss
            // 
            this.lblRss.Location = new System.Drawing.Point(64, 40);
            this.lblRss.Name = "lblRss";
            this.lblRss.Size = new System.Drawing.Size(208, 23);
            this.lblRss.TabIndex = 1;
            this.lblRss.Text = "Please enter a Web Url or RSS Url";
            // 
            // txtUrl
            // 
            this.txtUrl.Location = new System.Drawing.Point(66, 64);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(368, 21);
            this.txtUrl.TabIndex = 0;
            this.txtUrl.Text = "";
            // 
            // pageWeblogSearch
            // 
            this.pageWeblogSearch.CaptionTitle = "(Page Title)";
            this.pageWeblogSearch.Controls.Add(this.lblFeedback);
            this.pageWeblogSearch.Controls.Add(this.btnSearchFeedster);
            this.pageWeblogSearch.Controls.Add(this.label2);
            this.pageWeblogSearch.Controls.Add(this.txtWeblogSearch);
            this.pageWeblogSearch.Controls.Add(this.lblWeblogSearch);
            this.pageWeblogSearch.FullPage = false;
            this.pageWeblogSearch.Location = new System.Drawing.Point(0, 0);
            this.pageWeblogSearch.Name = "pageWeblogSearch";
            this.pageWeblogSearch.Selected = false;
            this.pageWeblogSearch.Size = new System.Drawing.Size(520, 293);
            this.pageWeblogSearch.SubTitle = "Weblog Search Term";
            this.pageWeblogSearch.TabIndex = 6;
            // 
            // lblFeedback
            // 
            this.lblFeedback.Location = new System.Drawing.Point(322, 276);
            this.lblFeedback.Name = "lblFeedback";
            this.lblFeedback.Size = new System.Drawing.Size(196, 17);
            this.lblFeedback.TabIndex = 6;
            // 
            // btnSearchFeedster
            // 
            this.btnSearchFeedster.Location = new System.Drawing.Point(429, 31);
            this.btnSearchFeedster.Name = "btnSearchFeedster";
            this.btnSearchFeedster.TabIndex = 4;
            this.btnSearchFeedster.Text = "Search";
            this.btnSearchFeedster.Click += new System.EventHandler(this.btnSearchFeedster_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(39, 70);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Sample Results";
            // 
            // txtWeblogSearch
            // 
            this.txtWeblogSearch.Location = new System.Drawing.Point(41, 33);
            this.txtWeblogSearch.Name = "txtWeblogSearch";
            this.txtWeblogSearch.Size = new System.Drawing.Size(376, 21);
            this.txtWeblogSearch.TabIndex = 1;
            this.txtWeblogSearch.Text = "";
            this.txtWeblogSearch.TextChanged += new System.EventHandler(this.txtWeblogSearch_TextChanged);
            // 
            // lblWeblogSearch
            // 
            this.lblWeblogSearch.Location = new System.Drawing.Point(39, 9);
            this.lblWeblogSearch.Name = "lblWeblogSearch";
            this.lblWeblogSearch.Size = new System.Drawing.Size(392, 16);
            this.lblWeblogSearch.TabIndex = 0;
            this.lblWeblogSearch.Text = "Please enter a search term";
            this.lblWeblogSearch.Click += new System.EventHandler(this.label1_Click);
            // 
            // pageFinished
            // 
            this.pageFinished.CaptionTitle = "(Page Title)";
            this.pageFinished.Controls.Add(this.label3);
            this.pageFinished.Controls.Add(this.pictureBox1);
            this.pageFinished.Controls.Add(this.lblResults);
            this.pageFinished.FullPage = false;
            this.pageFinished.Location = new System.Drawing.Point(0, 0);
            this.pageFinished.Name = "pageFinished";
            this.pageFinished.Selected = false;
            this.pageFinished.Size = new System.Drawing.Size(520, 293);
            this.pageFinished.SubTitle = "Finished";
            this.pageFinished.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(304, 272);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "All searches powered by";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(432, 272);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(80, 16);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // lblResults
            // 
            this.lblResults.Location = new System.Drawing.Point(56, 32);
            this.lblResults.Name = "lblResults";
            this.lblResults.Size = new System.Drawing.Size(376, 224);
            this.lblResults.TabIndex = 0;
            this.lblResults.Text = "Wizard Results";
            // 
            // pageFeedList
            // 
            this.pageFeedList.CaptionTitle = "(Page Title)";
            this.pageFeedList.Controls.Add(this.btnUnselect);
            this.pageFeedList.Controls.Add(this.btnSelect);
            this.pageFeedList.Controls.Add(this.lblFeeds);
            this.pageFeedList.Controls.Add(this.listView1);
            this.pageFeedList.FullPage = false;
            this.pageFeedList.Location = new System.Drawing.Point(0, 0);
            this.pageFeedList.Name = "pageFeedList";
            this.pageFeedList.Selected = false;
            this.pageFeedList.Size = new System.Drawing.Size(520, 293);
            this.pageFeedList.SubTitle = "Feed Selection";
            this.pageFeedList.TabIndex = 8;
            // 
            // btnUnselect
            // 
            this.btnUnselect.Location = new System.Drawing.Point(376, 184);
            this.btnUnselect.Name = "btnUnselect";
            this.btnUnselect.Size = new System.Drawing.Size(72, 24);
            this.btnUnselect.TabIndex = 3;
            this.btnUnselect.Text = "&Unselect All";
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(288, 184);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.TabIndex = 2;
            this.btnSelect.Text = "&Select All";
            // 
            // lblFeeds
            // 
            this.lblFeeds.Location = new System.Drawing.Point(24, 8);
            this.lblFeeds.Name = "lblFeeds";
            this.lblFeeds.Size = new System.Drawing.Size(432, 23);
            this.lblFeeds.TabIndex = 1;
            this.lblFeeds.Text = "Select the feeds you wish to subscribe to";
            this.lblFeeds.Click += new System.EventHandler(this.lblFeeds_Click);
            // 
            // listView1
            // 
            this.listView1.Location = new System.Drawing.Point(24, 40);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(432, 128);
            this.listView1.TabIndex = 0;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(640, 404);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Text = "WebBrowser";
            // 
            // NewSubscription
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(520, 422);
            this.Name = "NewSubscription";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New Subscription";
            this.pageStart.ResumeLayout(false);
            this.pageSearchTerm.ResumeLayout(false);
            this.pageRssUrl.ResumeLayout(false);
            this.pageWeblogSearch.ResumeLayout(false);
            this.pageFinished.ResumeLayout(false);
            this.pageFeedList.ResumeLayout(false);

        }
		#endregion

		private void wizardControl_Load(object sender, System.EventArgs e)
		{
		
		}

		private void txtSearch_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void lblFeeds_Click(object sender, System.EventArgs e)
		{
		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void radioSelect1_CheckedChanged(object sender, System.EventArgs e)
		{
			iSelection=1;
		}

		private void radioSelect2_CheckedChanged(object sender, System.EventArgs e)
		{
			iSelection=2;
		}

		private void radioSelect3_CheckedChanged(object sender, System.EventArgs e)
		{
			iSelection=3;
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			// Each search replaces the previous result list.
			lbBlogs.Items.Clear();

			XmlDocument xml = new XmlDocument();	
			try 
			{
				string url = HttpUtility.UrlEncode(txtSearch.Text);
				// The encoded term is used twice so a weblog matches on either its description or
				// its title, and the result is requested as OPML.
				string searchUrl = "http://www.feedster.com/rss.php?q=weblog_description=" + url + "+or+weblog_title=" + url;
				xml.Load(searchUrl + "&sort=date&type=opml&ie=UTF-8");
			}
			catch (Exception ex)
			{
				// After an error the document is empty, so the loop below adds nothing.
				MessageBox.Show(ex.Message);
			}
			foreach(XmlNode node in(xml.SelectNodes("//outline")))
			{
				// Shows each OPML outline's title attribute; an outline with no title adds an
				// empty string.
				lbBlogs.Items.Add(((XmlElement)node).GetAttribute("title"));
			}
			
		}

		private void lbBlogs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void btnSearchFeedster_Click(object sender, System.EventArgs e)
		{
			// Replaced on every search, so a failed search never leaves an old feed in place.
			rssFile = new RSSFile();
			lblFeedback.Text = "Searching, please wait...";
			Update();
			string url = HttpUtility.UrlEncode(txtWeblogSearch.Text);
			// Unlike btnSearch_Click, this asks for RSS output, so the search result itself
			// becomes the subscribed feed.
			string rssUrl = "http://www.feedster.com/rss.php?q=" + url + "&sort=date&type=rss&ie=UTF-8";

			if(rssFile.Load(rssUrl))
			{
				StringBuilder htmlStr = new StringBuilder();
				// Text put into attributes and element bodies is encoded; only the item
				// descriptions, which are passed through the sanitizer, keep their HTML markup.
				htmlStr.Append("<div id='Header'><a href='" + HttpUtility.HtmlAttributeEncode(rssFile.url) + "'>" + HttpUtility.HtmlEncode(rssFile.channel.title) + "</a></div>");

				htmlStr.Append("<div id='Content'>");
				HtmlSanitizer sanitizer = new HtmlSanitizer();
              
				foreach(Item newItem in rssFile.channel.items)
				{
                  
					// Each item's guid becomes its div id, so items can be found by guid in the
					// rendered page.
					htmlStr.Append("<div name='item' id='" + HttpUtility.HtmlAttributeEncode(newItem.guid)  + "' name='" + HttpUtility.HtmlAttributeEncode(newItem.guid) + "'>");
					// Items without a title get one built from the plain text of their
					// description; that title is stored on the item but no heading is rendered for
					// it.
					if(newItem.title==null)//rss 2.0
						newItem.title = Utils.HTML2Text(HttpUtility.HtmlDecode(newItem.description));
					else//rss 1.0
					{
						htmlStr.Append("<a href='" + HttpUtility.HtmlAttributeEncode(newItem.link) + "'><h3>" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(newItem.title)));
						htmlStr.Append("</h3></a>");
						if(newItem.source!=null)
							htmlStr.Append("<p>Source: <a href='" + HttpUtility.HtmlAttributeEncode(newItem.source.url) + "'>" + HttpUtility.HtmlEncode(newItem.source.source) + "</a></p>");	
					}

					// The description is decoded first so escaped markup becomes real tags before
					// sanitizing, and a null description becomes an empty paragraph.
					htmlStr.Append("<p>" + sanitizer.Sanitize(HttpUtility.HtmlDecode(newItem.description) ?? "") + "</p>");	
					htmlStr.Append("</div>");

				}
				htmlStr.Append("</div>");
                
				webBrowser1.LoadHtml(htmlStr.ToString(), null);
				// Enables Next only after a search has produced a preview.
				wizardControl.EnableNextButton = WizardControl.Status.Yes;
				lblFeedback.Text = "";
			}
			else
			{
				// Clearing the feed makes OnNextClick stay on the weblog search page.
				rssFile = null;
				lblFeedback.Text = "Sorry, and error occured please try again.";
			}


		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Any edit to the term drops the loaded feed, so Next reruns the search for the new text.
		/// </summary>
		private void txtWeblogSearch_TextChanged(object sender, System.EventArgs e)
		{
			// a new term has not been searched yet
			rssFile = null;
		}

		private void txtUrl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter acts like Next, which validates and loads the URL.
			if(e.KeyCode == Keys.Enter)
				wizardControl.NextButton.PerformClick();
		}

		private void txtSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
				wizardControl.NextButton.PerformClick();
		}

		private void txtWeblogSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter runs the search and preview here, while on the other text boxes it triggers
			// Next.
			if(e.KeyCode == Keys.Enter)
				btnSearchFeedster.PerformClick();

		}

		private void cbDetails_CheckedChanged(object sender, System.EventArgs e)
		{
			// The credential boxes are editable only while the checkbox is ticked, matching the
			// check in OnNextClick.
			if(cbDetails.Checked)
			{
				this.tbUsername.Enabled = true;
				tbPassword.Enabled = true;
			}
			else
			{
				this.tbUsername.Enabled = false;
				this.tbPassword.Enabled = false;
			}

		}

		private void tbUsername_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void tbPassword_TextChanged(object sender, System.EventArgs e)
		{
		
		}
		
	
	}
}
