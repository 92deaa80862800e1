// Replacement for Crownwood.Magic's wizard (no registry serves it): a dialog holding pages with a header and Back, Next, Finish and Cancel buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Controls;

namespace Crownwood.Magic.Controls
{
	public class WizardPage : Panel
	{
		internal WizardControl Owner;
		string subTitle;
		bool fullPage;

		public string CaptionTitle { get; set; }

		public string SubTitle
		{
			get { return subTitle; }
			set { subTitle = value; if (Owner != null) Owner.UpdateView(); }
		}

		public bool FullPage
		{
			get { return fullPage; }
			set { fullPage = value; if (Owner != null) Owner.UpdateView(); }
		}

		public bool Selected
		{
			get { return Owner != null && Owner.SelectedIndex == Owner.WizardPages.List.IndexOf(this); }
			set
			{
				if (value && Owner != null)
				{
					Owner.SelectedIndex = Owner.WizardPages.List.IndexOf(this);
				}
			}
		}
	}

	public class WizardPageCollection
	{
		readonly WizardControl owner;
		internal readonly List<WizardPage> List = new List<WizardPage>();

		internal WizardPageCollection(WizardControl owner)
		{
			this.owner = owner;
		}

		public void AddRange(WizardPage[] pages)
		{
			foreach (WizardPage p in pages)
			{
				owner.Add(p);
			}
		}
	}

	public class WizardControl : UserControl
	{
		public enum Status
		{
			Default,
			Yes,
			No
		}

		readonly Panel header = new Panel(), body = new Panel();
		readonly Label title = new Label(), subTitle = new Label();
		readonly Button back = new Button(), next = new Button(), finish = new Button();
		internal readonly Button Cancel = new Button();
		Status enableNext, enableFinish;
		int index = -1;
		internal CancelEventHandler NextClick, BackClick;
		internal EventHandler FinishClick, CancelClick;
		internal Action<WizardPage> PageEnter, PageLeave;

		public WizardControl()
		{
			WizardPages = new WizardPageCollection(this);
			body.Dock = DockStyle.Fill;
			header.Dock = DockStyle.Top;
			header.Height = 64;
			header.BackColor = SystemColors.Window;
			title.Font = new Font(Font, FontStyle.Bold);
			title.SetBounds(12, 10, 480, 20);
			subTitle.SetBounds(28, 34, 460, 20);
			header.Controls.Add(title);
			header.Controls.Add(subTitle);
			FlowLayoutPanel bar = new FlowLayoutPanel();
			bar.Dock = DockStyle.Bottom;
			bar.Height = 40;
			bar.Padding = new Padding(6);
			bar.FlowDirection = FlowDirection.RightToLeft;
			AddButton(bar, Cancel, "Cancel", delegate { if (CancelClick != null) CancelClick(this, EventArgs.Empty); });
			AddButton(bar, finish, "Finish", delegate { if (FinishClick != null) FinishClick(this, EventArgs.Empty); });
			AddButton(bar, next, "Next >", delegate { Step(NextClick, 1); });
			AddButton(bar, back, "< Back", delegate { Step(BackClick, -1); });
			Label line = new Label();
			line.BorderStyle = BorderStyle.Fixed3D;
			line.Height = 2;
			line.Dock = DockStyle.Bottom;
			Controls.Add(body);
			Controls.Add(header);
			Controls.Add(line);
			Controls.Add(bar);
			UpdateView();
		}

		static void AddButton(Control bar, Button b, string text, EventHandler click)
		{
			b.Text = text;
			b.Click += click;
			bar.Controls.Add(b);
		}

		void Step(CancelEventHandler handler, int step)
		{
			CancelEventArgs e = new CancelEventArgs();
			if (handler != null)
			{
				handler(this, e);
			}
			if (!e.Cancel)
			{
				SelectedIndex = index + step;
			}
		}

		public WizardPageCollection WizardPages { get; }

		public Button NextButton
		{
			get { return next; }
		}

		public string Title
		{
			get { return title.Text; }
			set { title.Text = value; }
		}

		public Status EnableNextButton
		{
			get { return enableNext; }
			set { enableNext = value; UpdateView(); }
		}

		public Status EnableFinishButton
		{
			get { return enableFinish; }
			set { enableFinish = value; UpdateView(); }
		}

		// an index with no page behind it (e.g. set before the pages are added) changes nothing
		public int SelectedIndex
		{
			get { return index; }
			set
			{
				List<WizardPage> pages = WizardPages.List;
				if (value < 0 || value >= pages.Count || value == index)
				{
					return;
				}
				if (index >= 0)
				{
					if (PageLeave != null)
					{
						PageLeave(pages[index]);
					}
					pages[index].Visible = false;
				}
				index = value;
				pages[index].Visible = true;
				UpdateView();
				if (PageEnter != null)
				{
					PageEnter(pages[index]);
				}
			}
		}

		internal void Add(WizardPage p)
		{
			p.Owner = this;
			p.Visible = false;
			p.Dock = DockStyle.Fill;
			body.Controls.Add(p);
			WizardPages.List.Add(p);
			if (index < 0)
			{
				SelectedIndex = 0;
			}
			UpdateView();
		}

		internal void UpdateView()
		{
			int last = WizardPages.List.Count - 1;
			WizardPage p = index < 0 ? null : WizardPages.List[index];
			header.Visible = p == null || !p.FullPage;
			subTitle.Text = p == null ? "" : p.SubTitle;
			back.Enabled = index > 0;
			next.Enabled = enableNext == Status.Default ? index < last : enableNext == Status.Yes;
			finish.Enabled = enableFinish == Status.Default ? index >= 0 && index == last : enableFinish == Status.Yes;
		}
	}
}

namespace Crownwood.Magic.Forms
{
	public class WizardDialog : Form
	{
		public enum TitleModes
		{
			None,
			WizardPageTitle
		}

		protected WizardControl wizardControl;

		public WizardDialog()
		{
			wizardControl = new WizardControl();
			wizardControl.Dock = DockStyle.Fill;
			wizardControl.NextClick = OnNextClick;
			wizardControl.BackClick = OnBackClick;
			wizardControl.FinishClick = OnFinishClick;
			wizardControl.CancelClick = OnCancelClick;
			wizardControl.PageEnter = p => OnWizardPageEnter(p, wizardControl);
			wizardControl.PageLeave = p => OnWizardPageLeave(p, wizardControl);
			Controls.Add(wizardControl);
			CancelButton = wizardControl.Cancel;
		}

		// WizardPageTitle puts the shown page's CaptionTitle into the window's caption
		public TitleModes TitleMode { get; set; } = TitleModes.WizardPageTitle;

		protected virtual void OnNextClick(object sender, CancelEventArgs e)
		{
		}

		protected virtual void OnBackClick(object sender, CancelEventArgs e)
		{
		}

		protected virtual void OnFinishClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		protected virtual void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		protected virtual void OnWizardPageEnter(WizardPage wp, WizardControl wc)
		{
			if (TitleMode == TitleModes.WizardPageTitle && wp.CaptionTitle != null)
			{
				Text = wp.CaptionTitle;
			}
		}

		protected virtual void OnWizardPageLeave(WizardPage wp, WizardControl wc)
		{
		}
	}
}
