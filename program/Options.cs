// The Options dialog: refresh interval, enclosure downloads, proxy and external links; NewsAggregator reads its fields.
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace workingTitle
{
	public class Options : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// With DropDownList the user can only pick an entry, so SelectedIndex carries the value;
		/// it is -1 until the caller selects an item.
		/// </summary>
		public System.Windows.Forms.ComboBox cbContentInterval;
		public System.Windows.Forms.CheckBox checkDownload;
		public System.Windows.Forms.TextBox tbDir;
		private System.Windows.Forms.Button btnBrowse;
		public System.Windows.Forms.CheckBox cbIEProxy;
		public System.Windows.Forms.CheckBox cbProxy;
		public System.Windows.Forms.TextBox tbProxyServer;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.TextBox tbUsername;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// The '*' masks the password on screen only; Text still holds it in plain form.
		/// </summary>
		public System.Windows.Forms.TextBox tbPassword;
		public System.Windows.Forms.CheckBox cbExternalLinks;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		public Options()
		{
			InitializeComponent();
		}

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
		/// btnOK and btnCancel set DialogResult, so ShowDialog returns OK or Cancel and the caller
		/// decides whether to read the fields; AcceptButton and CancelButton map Enter and Esc to
		/// them.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cbContentInterval = new System.Windows.Forms.ComboBox();
			this.checkDownload = new System.Windows.Forms.CheckBox();
			this.tbDir = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.cbIEProxy = new System.Windows.Forms.CheckBox();
			this.cbProxy = new System.Windows.Forms.CheckBox();
			this.tbProxyServer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbUsername = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.cbExternalLinks = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// label1
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.Text = "Refresh subscriptions every";
			// cbContentInterval: index i means (i+1)*15 minutes
			this.cbContentInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbContentInterval.Items.AddRange(new object[] {
				"15 minutes", "30 minutes", "45 minutes", "60 minutes",
				"75 minutes", "90 minutes", "105 minutes", "120 minutes"});
			this.cbContentInterval.Location = new System.Drawing.Point(152, 8);
			this.cbContentInterval.Name = "cbContentInterval";
			this.cbContentInterval.Size = new System.Drawing.Size(120, 21);
			this.cbContentInterval.TabIndex = 0;
			// checkDownload
			this.checkDownload.Location = new System.Drawing.Point(8, 40);
			this.checkDownload.Name = "checkDownload";
			this.checkDownload.Size = new System.Drawing.Size(264, 20);
			this.checkDownload.TabIndex = 1;
			this.checkDownload.Text = "Download enclosures to this folder:";
			// tbDir
			this.tbDir.Location = new System.Drawing.Point(24, 64);
			this.tbDir.Name = "tbDir";
			this.tbDir.Size = new System.Drawing.Size(288, 20);
			this.tbDir.TabIndex = 2;
			// btnBrowse
			this.btnBrowse.Location = new System.Drawing.Point(320, 63);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(64, 22);
			this.btnBrowse.TabIndex = 3;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// cbIEProxy
			this.cbIEProxy.Location = new System.Drawing.Point(8, 96);
			this.cbIEProxy.Name = "cbIEProxy";
			this.cbIEProxy.Size = new System.Drawing.Size(376, 20);
			this.cbIEProxy.TabIndex = 4;
			this.cbIEProxy.Text = "Use the system's proxy settings";
			// cbProxy
			this.cbProxy.Location = new System.Drawing.Point(8, 120);
			this.cbProxy.Name = "cbProxy";
			this.cbProxy.Size = new System.Drawing.Size(136, 20);
			this.cbProxy.TabIndex = 5;
			this.cbProxy.Text = "Use this proxy server:";
			// tbProxyServer
			this.tbProxyServer.Location = new System.Drawing.Point(152, 120);
			this.tbProxyServer.Name = "tbProxyServer";
			this.tbProxyServer.Size = new System.Drawing.Size(232, 20);
			this.tbProxyServer.TabIndex = 6;
			// label2
			this.label2.Location = new System.Drawing.Point(24, 152);
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.Text = "User name:";
			// tbUsername
			this.tbUsername.Location = new System.Drawing.Point(152, 148);
			this.tbUsername.Name = "tbUsername";
			this.tbUsername.Size = new System.Drawing.Size(232, 20);
			this.tbUsername.TabIndex = 7;
			// label3
			this.label3.Location = new System.Drawing.Point(24, 180);
			this.label3.Size = new System.Drawing.Size(120, 16);
			this.label3.Text = "Password:";
			// tbPassword
			this.tbPassword.Location = new System.Drawing.Point(152, 176);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(232, 20);
			this.tbPassword.TabIndex = 8;
			// cbExternalLinks
			this.cbExternalLinks.Location = new System.Drawing.Point(8, 208);
			this.cbExternalLinks.Name = "cbExternalLinks";
			this.cbExternalLinks.Size = new System.Drawing.Size(376, 20);
			this.cbExternalLinks.TabIndex = 9;
			this.cbExternalLinks.Text = "Open links in an external browser";
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(228, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			// btnCancel
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(310, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// Options
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 272);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.cbContentInterval, this.checkDownload, this.tbDir, this.btnBrowse,
				this.cbIEProxy, this.cbProxy, this.tbProxyServer, this.label2, this.tbUsername,
				this.label3, this.tbPassword, this.cbExternalLinks, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Tries OpenDirectoryDialog first; a NotImplementedException switches to
		/// FolderBrowserDialog, which opens at the folder already typed in tbDir.
		/// </summary>
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			string folder;
			try
			{
				folder = new OpenDirectoryDialog().GetFolder();
			}
			catch (NotImplementedException)
			{
				// Mono's FolderNameEditor.FolderBrowser shows no dialog; its FolderBrowserDialog does.
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				dlg.SelectedPath = tbDir.Text;
				// Cancelling the dialog gives null, so the box keeps its text.
				folder = dlg.ShowDialog(this) == DialogResult.OK ? dlg.SelectedPath : null;
			}
			// A null or empty choice leaves tbDir unchanged.
			if (folder != null && folder.Length > 0)
			{
				tbDir.Text = folder;
			}
		}
	}
}
