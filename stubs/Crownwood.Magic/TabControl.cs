// Replacement for Crownwood.Magic's tab control (no registry serves it): the Windows Forms tabs with titles, a close button and a selection event.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Controls
{
	public class TabPage : System.Windows.Forms.TabPage
	{
		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public bool Selected
		{
			get
			{
				System.Windows.Forms.TabControl t = Parent as System.Windows.Forms.TabControl;
				return t != null && t.SelectedTab == this;
			}
			set
			{
				System.Windows.Forms.TabControl t = Parent as System.Windows.Forms.TabControl;
				if (value && t != null)
				{
					t.SelectedTab = this;
				}
			}
		}
	}

	public class TabControl : System.Windows.Forms.TabControl
	{
		public event EventHandler ClosePressed;
		public event EventHandler SelectionChanged;
		// the close button sits over the strip's right end, in the parent (a tab control holds only pages)
		readonly Label close = new Label();
		bool showClose;

		public TabControl()
		{
			// a fixed strip height: Mono sizes it from the first tab's text, a strip of 6 pixels while that is empty
			ItemSize = new Size(0, Font.Height + 7);
			close.Text = "\u00d7";
			close.TextAlign = ContentAlignment.MiddleCenter;
			close.Size = new Size(18, 18);
			close.Visible = false;
			close.Click += delegate
			{
				// Mono fails to remove the selected last page while a control in it has the focus
				Focus();
				if (ClosePressed != null)
				{
					ClosePressed(this, EventArgs.Empty);
				}
			};
		}

		public bool IDEPixelArea { get; set; }

		public bool PositionTop
		{
			get { return Alignment == TabAlignment.Top; }
			set { Alignment = value ? TabAlignment.Top : TabAlignment.Bottom; PlaceClose(); }
		}

		public bool ShowClose
		{
			get { return showClose; }
			set { showClose = value; PlaceClose(); }
		}

		void PlaceClose()
		{
			close.Visible = showClose;
			close.Location = new Point(Right - close.Width - 2, PositionTop ? Top + 2 : Bottom - close.Height - 2);
			close.BringToFront();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent != null)
			{
				Parent.Controls.Add(close);
			}
			PlaceClose();
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			PlaceClose();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			PlaceClose();
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}
	}
}
