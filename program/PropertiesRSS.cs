// The feed Properties dialog: the channel's title, description, homepage and feed address.
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace workingTitle
{
	public class PropertiesRSS : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// UseMnemonic is false on all four value labels, so an ampersand in feed text shows
		/// literally.
		/// </summary>
		public System.Windows.Forms.Label lblTitle;
		public System.Windows.Forms.Label lblDescription;
		/// <summary>
		/// No LinkClicked handler is attached in this class, so a click does nothing unless the
		/// caller adds one.
		/// </summary>
		public System.Windows.Forms.LinkLabel lblHomepage;
		public System.Windows.Forms.LinkLabel lblAddress;
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.Container components = null;

		public PropertiesRSS()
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
		/// lblDescription is 64 pixels tall, twice the title's height, so a longer description
		/// wraps over several lines. btnOK serves as both accept and cancel button.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblHomepage = new System.Windows.Forms.LinkLabel();
			this.lblAddress = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// label1
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Title:";
			// lblTitle
			this.lblTitle.Location = new System.Drawing.Point(96, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.UseMnemonic = false;
			this.lblTitle.Size = new System.Drawing.Size(288, 32);
			// label2
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Description:";
			// lblDescription
			this.lblDescription.Location = new System.Drawing.Point(96, 56);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.UseMnemonic = false;
			this.lblDescription.Size = new System.Drawing.Size(288, 64);
			// label3
			this.label3.Location = new System.Drawing.Point(8, 128);
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.Text = "Homepage:";
			// lblHomepage
			this.lblHomepage.Location = new System.Drawing.Point(96, 128);
			this.lblHomepage.Name = "lblHomepage";
			this.lblHomepage.UseMnemonic = false;
			this.lblHomepage.Size = new System.Drawing.Size(288, 16);
			this.lblHomepage.TabIndex = 1;
			// label4
			this.label4.Location = new System.Drawing.Point(8, 152);
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.Text = "Address:";
			// lblAddress
			this.lblAddress.Location = new System.Drawing.Point(96, 152);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.UseMnemonic = false;
			this.lblAddress.Size = new System.Drawing.Size(288, 16);
			this.lblAddress.TabIndex = 2;
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(309, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// PropertiesRSS
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(392, 216);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.lblTitle, this.label2, this.lblDescription,
				this.label3, this.lblHomepage, this.label4, this.lblAddress, this.btnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertiesRSS";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Properties";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
