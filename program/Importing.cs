// The modeless progress window shown while an OPML file is imported; NewsAggregator steps progressBar1.
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace workingTitle
{
	public class Importing : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Public so the caller can step it; Minimum, Maximum and Step stay at the ProgressBar
		/// defaults unless the caller changes them.
		/// </summary>
		public System.Windows.Forms.ProgressBar progressBar1;
		private System.ComponentModel.Container components = null;

		public Importing()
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
		/// The form has no buttons and no handlers, so all progress and closing are driven by the
		/// code that shows it.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// label1
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.Text = "Importing subscriptions, please wait...";
			// progressBar1
			this.progressBar1.Location = new System.Drawing.Point(8, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(280, 20);
			// Importing
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 64);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.progressBar1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Importing";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Importing";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
