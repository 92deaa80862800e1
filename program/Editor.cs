// Shows an item's HTML source in richTextBox1 (View > Html).
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace workingTitle
{
	public class Editor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so the caller fills it with the HTML text directly.
		/// </summary>
		public System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Button btnClose;
		private System.ComponentModel.Container components = null;

		public Editor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The designer container is disposed only on an explicit Dispose and not from the
		/// finalizer; the base Form disposes the child controls.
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
		/// The Close button's DialogResult ends a modal ShowDialog with OK, and as CancelButton it
		/// also answers Esc.
		/// </summary>
		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// richTextBox1
			this.richTextBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.richTextBox1.Location = new System.Drawing.Point(8, 8);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(480, 288);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			// btnClose
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(413, 304);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// Editor
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(496, 336);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.richTextBox1, this.btnClose});
			this.Name = "Editor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Html";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
