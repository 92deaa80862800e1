// The folder Properties dialog: shows the folder's title in lblTitle.
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace workingTitle
{
	public class PropertiesFolder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Public so the caller sets the folder title; with UseMnemonic false an ampersand in a
		/// title shows as itself and does not become an access key.
		/// </summary>
		public System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.Container components = null;

		public PropertiesFolder()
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
		/// btnOK is both AcceptButton and CancelButton, so Enter and Esc each close the dialog with
		/// OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// label1
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "Folder:";
			// lblTitle
			this.lblTitle.Location = new System.Drawing.Point(80, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.UseMnemonic = false;
			this.lblTitle.Size = new System.Drawing.Size(200, 32);
			// btnOK
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(205, 56);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// PropertiesFolder
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(288, 88);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.lblTitle, this.btnOK});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertiesFolder";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Properties";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
