// Replacement for Reflector.UserInterface's command bars (no registry serves it): a menu bar, tool bars and context menus over Windows Forms; one item can sit in several of them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Reflector.UserInterface
{
	public enum CommandBarStyle
	{
		Menu,
		ToolBar
	}

	public abstract class CommandBarItem
	{
		string text;
		bool enabled = true;
		Image image;
		internal Keys Shortcut;
		// every place the item is shown listens here
		internal event EventHandler Changed;

		public string Text
		{
			get { return text; }
			set { text = value; OnChanged(); }
		}

		public bool IsEnabled
		{
			get { return enabled; }
			set { enabled = value; OnChanged(); }
		}

		public Image Image
		{
			get { return image; }
			set { image = value; OnChanged(); }
		}

		internal void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}

	public class CommandBarButton : CommandBarItem
	{
		public event EventHandler Click;

		public CommandBarButton(Image image, string text, EventHandler click, Keys keys)
		{
			Image = image;
			Text = text;
			Click += click;
			Shortcut = keys;
		}

		internal virtual void PerformClick()
		{
			if (IsEnabled && Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}
	}

	public class CommandBarCheckBox : CommandBarButton
	{
		bool isChecked;

		internal CommandBarCheckBox(string text, Keys keys) : base(null, text, null, keys)
		{
		}

		public bool IsChecked
		{
			get { return isChecked; }
			set { isChecked = value; OnChanged(); }
		}

		internal override void PerformClick()
		{
			if (IsEnabled)
			{
				IsChecked = !isChecked;
				base.PerformClick();
			}
		}
	}

	public class CommandBarMenu : CommandBarItem
	{
		public CommandBarMenu(string text)
		{
			Text = text;
		}

		public CommandBarItemCollection Items { get; } = new CommandBarItemCollection();
	}

	public class CommandBarComboBox : CommandBarItem
	{
		internal readonly ComboBox ComboBox;

		internal CommandBarComboBox(string text, ComboBox comboBox)
		{
			Text = text;
			ComboBox = comboBox;
		}

		public string Value
		{
			get { return ComboBox.Text; }
			set { ComboBox.Text = value; }
		}
	}

	class CommandBarSeparator : CommandBarItem
	{
	}

	public class CommandBarItemCollection
	{
		internal readonly List<CommandBarItem> List = new List<CommandBarItem>();
		internal event EventHandler Changed;

		public void Add(CommandBarItem item)
		{
			List.Add(item);
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}

		public void AddSeparator()
		{
			Add(new CommandBarSeparator());
		}

		public CommandBarButton AddButton(Image image, string text, EventHandler click, Keys keys)
		{
			CommandBarButton b = new CommandBarButton(image, text, click, keys);
			Add(b);
			return b;
		}

		public CommandBarCheckBox AddCheckBox(string text, Keys keys)
		{
			CommandBarCheckBox b = new CommandBarCheckBox(text, keys);
			Add(b);
			return b;
		}

		public CommandBarComboBox AddComboBox(string text, ComboBox comboBox)
		{
			CommandBarComboBox b = new CommandBarComboBox(text, comboBox);
			Add(b);
			return b;
		}

		public CommandBarMenu AddMenu(string text)
		{
			CommandBarMenu m = new CommandBarMenu(text);
			Add(m);
			return m;
		}
	}

	public class CommandBar
	{
		internal readonly CommandBarStyle Style;

		public CommandBar(CommandBarStyle style)
		{
			Style = style;
		}

		public CommandBarItemCollection Items { get; } = new CommandBarItemCollection();
	}

	public class CommandBarCollection
	{
		readonly CommandBarManager owner;

		internal CommandBarCollection(CommandBarManager owner)
		{
			this.owner = owner;
		}

		public void Add(CommandBar bar)
		{
			owner.Add(bar);
		}
	}

	// The menu bar becomes the form's main menu (its shortcuts work from the window); each tool bar a row of buttons.
	public class CommandBarManager : Panel
	{
		readonly ToolTip tip = new ToolTip();
		MainMenu menu;

		public CommandBarManager()
		{
			CommandBars = new CommandBarCollection(this);
			Height = 0;
		}

		public CommandBarCollection CommandBars { get; }

		internal void Add(CommandBar bar)
		{
			if (bar.Style == CommandBarStyle.Menu)
			{
				menu = new MainMenu();
				ItemMenu.Fill(menu.MenuItems, bar.Items, true);
				bar.Items.Changed += delegate { ItemMenu.Fill(menu.MenuItems, bar.Items, true); };
				OnParentChanged(EventArgs.Empty);
				return;
			}
			FlowLayoutPanel row = new FlowLayoutPanel();
			row.Dock = DockStyle.Top;
			row.Height = 30;
			row.WrapContents = false;
			Fill(row, bar.Items);
			bar.Items.Changed += delegate { Fill(row, bar.Items); };
			Controls.Add(row);
			row.BringToFront();
			Height = Controls.Count * row.Height;
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			Form f = Parent as Form;
			if (f != null && menu != null)
			{
				f.Menu = menu;
			}
		}

		void Fill(Control row, CommandBarItemCollection items)
		{
			Control[] old = new Control[row.Controls.Count];
			row.Controls.CopyTo(old, 0);
			row.Controls.Clear();
			foreach (Control c in old)
			{
				if (!(c is ComboBox))
				{
					c.Dispose();
				}
			}
			foreach (CommandBarItem i in items.List)
			{
				CommandBarComboBox combo = i as CommandBarComboBox;
				if (i is CommandBarSeparator)
				{
					Label line = new Label();
					line.BorderStyle = BorderStyle.Fixed3D;
					line.Size = new Size(2, 22);
					line.Margin = new Padding(4, 4, 4, 0);
					row.Controls.Add(line);
				}
				else if (combo != null)
				{
					Label label = new Label();
					label.Text = combo.Text;
					label.AutoSize = true;
					label.Margin = new Padding(3, 8, 0, 0);
					row.Controls.Add(label);
					row.Controls.Add(combo.ComboBox);
				}
				else
				{
					row.Controls.Add(new ItemButton(i, tip));
				}
			}
		}
	}

	// A menu that shows a collection of items (the tree's, the tray's, and a tool bar menu's drop-down).
	// It leaves the shortcuts to the main menu: a control's context menu would otherwise take them first.
	public class CommandBarContextMenu : ContextMenu
	{
		public CommandBarContextMenu() : this(new CommandBarItemCollection())
		{
		}

		internal CommandBarContextMenu(CommandBarItemCollection items)
		{
			Items = items;
			items.Changed += Rebuild;
			Rebuild(null, null);
		}

		public CommandBarItemCollection Items { get; }

		void Rebuild(object sender, EventArgs e)
		{
			ItemMenu.Fill(MenuItems, Items, false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Items.Changed -= Rebuild;
				ItemMenu.Fill(MenuItems, null, false);
			}
			base.Dispose(disposing);
		}
	}

	// One place an item is shown in a menu.
	class ItemMenu : MenuItem
	{
		readonly CommandBarItem item;
		readonly bool keys;

		internal ItemMenu(CommandBarItem item, bool keys)
		{
			this.item = item;
			this.keys = keys;
			if (keys)
			{
				Shortcut = (Shortcut)item.Shortcut;
			}
			item.Changed += Sync;
			CommandBarMenu m = item as CommandBarMenu;
			if (m != null)
			{
				m.Items.Changed += Rebuild;
				Rebuild(null, null);
			}
			Sync(null, null);
		}

		void Sync(object sender, EventArgs e)
		{
			CommandBarCheckBox c = item as CommandBarCheckBox;
			Text = item.Text;
			Enabled = item.IsEnabled;
			Checked = c != null && c.IsChecked;
		}

		void Rebuild(object sender, EventArgs e)
		{
			Fill(MenuItems, ((CommandBarMenu)item).Items, keys);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			CommandBarButton b = item as CommandBarButton;
			if (b != null)
			{
				b.PerformClick();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				item.Changed -= Sync;
				CommandBarMenu m = item as CommandBarMenu;
				if (m != null)
				{
					m.Items.Changed -= Rebuild;
				}
				Fill(MenuItems, null, keys);
			}
			base.Dispose(disposing);
		}

		internal static void Fill(Menu.MenuItemCollection target, CommandBarItemCollection items, bool keys)
		{
			MenuItem[] old = new MenuItem[target.Count];
			target.CopyTo(old, 0);
			target.Clear();
			foreach (MenuItem m in old)
			{
				m.Dispose();
			}
			if (items == null)
			{
				return;
			}
			foreach (CommandBarItem i in items.List)
			{
				if (i is CommandBarSeparator)
				{
					target.Add("-");
				}
				else if (!(i is CommandBarComboBox))
				{
					target.Add(new ItemMenu(i, keys));
				}
			}
		}
	}

	// One place an item is shown in a tool bar: a flat button, pressed while a check box item is checked.
	class ItemButton : CheckBox
	{
		readonly CommandBarItem item;
		readonly ToolTip tip;
		CommandBarContextMenu dropDown;

		internal ItemButton(CommandBarItem item, ToolTip tip)
		{
			this.item = item;
			this.tip = tip;
			Appearance = Appearance.Button;
			AutoCheck = false;
			FlatStyle = FlatStyle.Flat;
			TextImageRelation = TextImageRelation.ImageBeforeText;
			Margin = new Padding(1, 3, 1, 0);
			item.Changed += Sync;
			Sync(null, null);
		}

		void Sync(object sender, EventArgs e)
		{
			CommandBarCheckBox c = item as CommandBarCheckBox;
			Checked = c != null && c.IsChecked;
			FlatAppearance.BorderSize = Checked ? 1 : 0;
			Enabled = item.IsEnabled;
			Image = item.Image;
			Text = Image == null ? item.Text : item is CommandBarMenu ? "\u25be" : "";
			Size = new Size(TextRenderer.MeasureText(Text, Font).Width + (Image == null ? 8 : 26), 24);
			tip.SetToolTip(this, item.Text.Replace("&", ""));
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			CommandBarMenu m = item as CommandBarMenu;
			if (m == null)
			{
				((CommandBarButton)item).PerformClick();
				return;
			}
			if (dropDown == null)
			{
				dropDown = new CommandBarContextMenu(m.Items);
			}
			dropDown.Show(this, new Point(0, Height));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				item.Changed -= Sync;
				if (dropDown != null)
				{
					dropDown.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
