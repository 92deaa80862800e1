using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Web;

namespace workingTitle
{
	/// <summary>
	/// Holds the feed address that SubscribeClicked handlers should subscribe to.
	/// </summary>
	public class SubscribeEventArgs
	{
		public string url;
		public SubscribeEventArgs(string url)
		{
			this.url = url;
		}
	}

	public delegate void SubscribeEventHandler(object sender, SubscribeEventArgs e);

	/// <summary>
	/// Summary description for AddSubscription.
	/// </summary>
	public class AddSubscription : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnOk;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.TabControl Subscribed;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.ColumnHeader title;
		private System.Windows.Forms.ColumnHeader description;
		
		public System.Windows.Forms.ListBox lbSearch;
		public System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Button btnSubscribe;
		private System.Windows.Forms.StatusBar statusBar1;
		
		/// <summary>
		/// Raised synchronously from btnSubscribe_Click, so the "please wait" status stays shown
		/// until every handler returns.
		/// </summary>
		public event SubscribeEventHandler SubscribeClicked;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AddSubscription()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These handlers are attached here, outside the designer region, so the designer does
			// not rewrite them.
			lbSearch.DoubleClick += new EventHandler(lbSearch_DoubleClick);
			this.KeyDown += new KeyEventHandler(AddSubscription_KeyDown);
			txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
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
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSearch = new System.Windows.Forms.Button();
			this.Subscribed = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.lbSearch = new System.Windows.Forms.ListBox();
			this.title = new System.Windows.Forms.ColumnHeader();
			this.description = new System.Windows.Forms.ColumnHeader();
			this.btnSubscribe = new System.Windows.Forms.Button();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.Subscribed.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(8, 40);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(464, 20);
			this.txtSearch.TabIndex = 0;
			this.txtSearch.Text = "";
			// 
			// m_btnOk
			// 
			this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_btnOk.Location = new System.Drawing.Point(400, 304);
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.TabIndex = 1;
			this.m_btnOk.Text = "Finish";
			this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(160, 304);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 2;
			this.m_btnCancel.Text = "Cancel";
			this.m_btnCancel.Visible = false;
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Enter a search string, url or rss url";
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// btnSearch
			// 
			this.btnSearch.Location = new System.Drawing.Point(400, 72);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.TabIndex = 5;
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// Subscribed
			// 
			this.Subscribed.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.tabPage1});
			this.Subscribed.Location = new System.Drawing.Point(8, 96);
			this.Subscribed.Name = "Subscribed";
			this.Subscribed.SelectedIndex = 0;
			this.Subscribed.Size = new System.Drawing.Size(464, 200);
			this.Subscribed.TabIndex = 6;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lbSearch});
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(456, 174);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Search";
			// 
			// lbSearch
			// 
			this.lbSearch.Location = new System.Drawing.Point(0, 0);
			this.lbSearch.Name = "lbSearch";
			this.lbSearch.Size = new System.Drawing.Size(456, 173);
			this.lbSearch.TabIndex = 0;
			// 
			// title
			// 
			this.title.Width = 100;
			// 
			// description
			// 
			this.description.Width = 300;
			// 
			// btnSubscribe
			// 
			this.btnSubscribe.Location = new System.Drawing.Point(320, 304);
			this.btnSubscribe.Name = "btnSubscribe";
			this.btnSubscribe.TabIndex = 7;
			this.btnSubscribe.Text = "Add";
			this.btnSubscribe.Click += new System.EventHandler(this.btnSubscribe_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Dock = System.Windows.Forms.DockStyle.None;
			this.statusBar1.Location = new System.Drawing.Point(16, 72);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(360, 16);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 8;
			// 
			// AddSubscription
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 336);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.statusBar1,
				this.btnSubscribe,
				this.btnSearch,
				this.label1,
				this.m_btnCancel,
				this.m_btnOk,
				this.txtSearch,
				this.Subscribed});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddSubscription";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Subscription";
			this.Load += new System.EventHandler(this.AddSubscription_Load);
			this.Subscribed.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
		
			this.Close();
		}

		private void m_btnOk_Click(object sender, System.EventArgs e)
		{
			
		}

		private void AddSubscription_Load(object sender, System.EventArgs e)
		{

		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			statusBar1.Text = "Searching please wait...";

			if (txtSearch.Text.StartsWith("http://"))
			{
				RSSFile file = new RSSFile();
				try
				{
					file.Load(txtSearch.Text);
					// Items cannot be changed while a DataSource is bound, so any earlier search
					// binding is cleared first.
					lbSearch.DataSource = null;
					lbSearch.Items.Add(file);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Feed error: " + ex.Message);
				}
			}
			else
			{
				DataSet ds = new DataSet();

				try
				{
					// URL-encoding keeps spaces and symbols from breaking the query string; for
					// example "c# news" becomes "c%23+news".
					string url = "http://www.feedster.com/rss.php?q=" + HttpUtility.UrlEncode(txtSearch.Text) + "&sort=date&type=opml&ie=UTF-8";
					// ReadXml downloads the document and builds tables from its element names, so
					// each OPML outline element becomes a row of the "outline" table.
					ds.ReadXml(url);
					lbSearch.DisplayMember = "title";
					// If the reply has no outline elements, the table is null and the list comes
					// up empty; a download or parse error is shown, and the list is left as it
					// was.
					lbSearch.DataSource = ds.Tables["outline"];
				}
				catch (Exception ex)
				{
					MessageBox.Show("Search error: " + ex.Message);
				}

			}
			statusBar1.Text = "";
		}

		private void tabPage2_Click(object sender, System.EventArgs e)
		{
		
		}

		private void btnSubscribe_Click(object sender, System.EventArgs e)
		{
			string newSub = "";
			bool found = false;
			// The tab control has only one page, the search page at index 0.
			if (Subscribed.SelectedIndex == 0)
			{
				TabPage tabPage = Subscribed.TabPages[Subscribed.SelectedIndex];
				// lbSearch is the only control on that page, so it is Controls[0].
				ListBox lb = (ListBox) tabPage.Controls[0];

				if (lb.SelectedIndex > -1)
				{
					object o = lb.Items[lb.SelectedIndex];

					// The item type is matched by its full name: DataRowView entries come from the
					// search binding, an RSSFile from an address loaded directly.
					switch (o.GetType().ToString())
					{
						case "workingTitle.RSSFile":
							newSub = ((RSSFile) o).url;
							found = true;
							break;
						case "System.Data.DataRowView":
							DataRowView row = (DataRowView) o;
							// The column is read by position, so the address depends on the column
							// order that ReadXml inferred from the outline attributes.
							newSub = row.Row.ItemArray[3].ToString();
							found = true;
							break;
					}
				}
			}

			if (found)
			{
				SubscribeEventArgs args = new SubscribeEventArgs(newSub);

				statusBar1.Text = "Subscribing please wait...";
				SubscribeClicked(this,args);
				statusBar1.Text = "";
			}
		}

		private void lbSubscribed_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void lbSearch_DoubleClick(object sender, EventArgs e)
		{
			// btnSubscribe_Click ignores its arguments, so passing null is harmless.
			btnSubscribe_Click(null,null); 
		}

		private void AddSubscription_KeyDown(object sender, KeyEventArgs e)
		{
			
		}

		private void txtSearch_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					// Enter runs the same search as the button; other keys pass through.
					btnSearch_Click(null,null);
					break;

			}
		}

	}
}
