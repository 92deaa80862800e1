// Replacement for Crownwood.Magic's docking (no registry serves it): contents docked at the window's left edge with a splitter, their size and visibility kept in an XML file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Common;

namespace Crownwood.Magic.Common
{
	public enum VisualStyle
	{
		IDE
	}
}

namespace Crownwood.Magic.Docking
{
	public class Content
	{
		internal Panel Host;
		internal Splitter Splitter;
		internal bool Shown;
		internal int Width = 200;

		public Content(DockingManager manager)
		{
		}

		public string Title { get; set; }
		public Control Control { get; set; }
		public bool CloseButton { get; set; } = true;
	}

	public class DockingManager
	{
		public delegate void SaveCustomConfigHandler(XmlTextWriter xmlOut);
		public delegate void LoadCustomConfigHandler(XmlTextReader xmlIn);
		public event SaveCustomConfigHandler SaveCustomConfig;
		public event LoadCustomConfigHandler LoadCustomConfig;

		readonly ContainerControl container;
		Control outer;

		public DockingManager(ContainerControl container, VisualStyle style)
		{
			this.container = container;
		}

		public List<Content> Contents { get; } = new List<Content>();

		// the docked contents sit inside this control (and everything docked outside it)
		public Control OuterControl
		{
			get { return outer; }
			set
			{
				outer = value;
				foreach (Content c in Contents)
				{
					Place(c);
				}
			}
		}

		public void ShowContent(Content c)
		{
			SetShown(c, true);
		}

		public void ShowAllContents()
		{
			foreach (Content c in Contents)
			{
				SetShown(c, true);
			}
		}

		void SetShown(Content c, bool shown)
		{
			c.Shown = shown;
			if (shown && c.Host == null)
			{
				Build(c);
			}
			if (c.Host != null)
			{
				c.Host.Visible = c.Splitter.Visible = shown;
			}
		}

		void Build(Content c)
		{
			c.Host = new Panel();
			c.Host.Dock = DockStyle.Left;
			c.Host.Width = c.Width;
			Label caption = new Label();
			caption.Text = c.Title;
			caption.Dock = DockStyle.Top;
			caption.Height = 20;
			caption.TextAlign = ContentAlignment.MiddleLeft;
			caption.BackColor = SystemColors.ActiveCaption;
			caption.ForeColor = SystemColors.ActiveCaptionText;
			Label hide = new Label();
			hide.Text = c.CloseButton ? "\u00d7" : "\u2013";
			hide.TextAlign = ContentAlignment.MiddleCenter;
			hide.Dock = DockStyle.Right;
			hide.Width = 20;
			hide.Click += delegate { SetShown(c, false); };
			caption.Controls.Add(hide);
			c.Control.Dock = DockStyle.Fill;
			c.Host.Controls.Add(c.Control);
			c.Host.Controls.Add(caption);
			c.Splitter = new Splitter();
			c.Splitter.Dock = DockStyle.Left;
			container.Controls.Add(c.Splitter);
			container.Controls.Add(c.Host);
			Place(c);
		}

		// Windows Forms docks the controls of higher index first: splitter, content, then the outer control
		void Place(Content c)
		{
			if (c.Host == null)
			{
				return;
			}
			Control.ControlCollection cs = container.Controls;
			cs.SetChildIndex(c.Splitter, cs.Count - 1);
			cs.SetChildIndex(c.Host, cs.Count - 1);
			if (outer != null)
			{
				cs.SetChildIndex(c.Host, cs.GetChildIndex(outer));
				cs.SetChildIndex(c.Splitter, cs.GetChildIndex(c.Host));
			}
		}

		public void SaveConfigToFile(string filename)
		{
			XmlTextWriter w = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
			w.Formatting = Formatting.Indented;
			w.WriteStartDocument();
			w.WriteStartElement("DockingConfig");
			foreach (Content c in Contents)
			{
				w.WriteStartElement("Content");
				w.WriteAttributeString("Title", c.Title);
				w.WriteAttributeString("Visible", XmlConvert.ToString(c.Shown));
				w.WriteAttributeString("Width", XmlConvert.ToString(c.Host == null ? c.Width : c.Host.Width));
				w.WriteEndElement();
			}
			w.WriteStartElement("CustomConfig");
			if (SaveCustomConfig != null)
			{
				SaveCustomConfig(w);
			}
			w.WriteEndElement();
			w.WriteEndElement();
			w.Close();
		}

		public void LoadConfigFromFile(string filename)
		{
			XmlTextReader r = new XmlTextReader(filename);
			try
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.Element && r.Name == "Content")
					{
						Content c = Contents.Find(x => x.Title == r.GetAttribute("Title"));
						if (c != null)
						{
							c.Width = XmlConvert.ToInt32(r.GetAttribute("Width"));
							if (c.Host != null)
							{
								c.Host.Width = c.Width;
							}
							SetShown(c, XmlConvert.ToBoolean(r.GetAttribute("Visible")));
							// a form scales its controls as it loads (AutoScale): the saved width is put back once it is shown
							if (container is Form)
							{
								((Form)container).Shown += delegate { if (c.Host != null) c.Host.Width = c.Width; };
							}
						}
					}
					else if (r.NodeType == XmlNodeType.Element && r.Name == "CustomConfig" && !r.IsEmptyElement && LoadCustomConfig != null)
					{
						LoadCustomConfig(r);
					}
				}
			}
			finally
			{
				r.Close();
			}
		}
	}
}
