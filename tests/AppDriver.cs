using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using workingTitle;

namespace Tests
{
	// Runs the program's main window on a UI thread of its own (under Xvfb) and works it as a user does:
	// menus by their text, keys, clicks on the content pane, the dialogs it opens.
	public class AppDriver : IDisposable
	{
		static Control ui;
		public static volatile int Quits;
		public NewsAggregator Form;
		public static string Dir = AppDomain.CurrentDomain.BaseDirectory;

		static void StartUIThread()
		{
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread t = new Thread(() =>
			{
				ui = new Control();
				ui.CreateControl();
				ready.Set();
				// File > Exit ends the loop: count it and run again, for the tests that follow
				for (;; Quits++)
				{
					Application.Run();
				}
			});
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
			ready.WaitOne();
		}

		public static T OnUI<T>(Func<T> f)
		{
			if (ui == null || !ui.IsHandleCreated)
			{
				StartUIThread();
			}
			return (T)ui.Invoke(f);
		}

		public static void OnUI(Action a)
		{
			OnUI<object>(() => { a(); return null; });
		}

		// Begins an action that may open a modal dialog, without waiting for it.
		public static void Post(Action a)
		{
			OnUI(() => { });
			ui.BeginInvoke(a);
		}

		// Starts the program on fresh data; a later run unless firstRun (no saved subscriptions yet).
		public static AppDriver Start(bool firstRun = false)
		{
			string data = Path.Combine(Dir, "data");
			foreach (string f in Directory.GetFiles(data).Where(f => !f.EndsWith("database.bin")))
			{
				File.Delete(f);
			}
			File.Delete(Path.Combine(Dir, "dock_config.xml"));
			if (!firstRun)
			{
				Database.Load(Path.Combine(data, "database.bin")).SaveRecords(data + "/");
			}
			return Restart();
		}

		// Starts the program on the data it saved last.
		public static AppDriver Restart()
		{
			AppDriver app = new AppDriver();
			app.Form = OnUI(() =>
			{
				NewsAggregator form = new NewsAggregator();
				form.Show();
				return form;
			});
			app.Idle();
			return app;
		}

		public T Field<T>(string name)
		{
			return (T)typeof(NewsAggregator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Form);
		}

		public void SetField(string name, object value)
		{
			typeof(NewsAggregator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
		}

		public PersonalTreeView Tree
		{
			get { return Field<PersonalTreeView>("m_treeView"); }
		}

		// Waits until the UI has handled what is queued and the aggregator has finished its run.
		public void Idle()
		{
			object agg = Field<object>("m_agg");
			FieldInfo running = agg.GetType().GetField("_bRunning", BindingFlags.NonPublic | BindingFlags.Instance);
			WaitFor(() => !(bool)running.GetValue(agg));
			OnUI(() => Application.DoEvents());
		}

		public static void WaitFor(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!OnUI(condition))
			{
				if (DateTime.Now > end)
				{
					throw new TimeoutException("the program did not get there in time");
				}
				Thread.Sleep(50);
			}
		}

		static MenuItem Find(Menu.MenuItemCollection items, string[] path)
		{
			MenuItem item = items.Cast<MenuItem>().First(i => i.Text.Replace("&", "").TrimEnd('.') == path[0]);
			if (path.Length == 1)
			{
				return item;
			}
			item.PerformSelect();
			return Find(item.MenuItems, path.Skip(1).ToArray());
		}

		// Clicks a menu item of the main menu, e.g. Menu("Tools", "Options").
		public void Menu(params string[] path)
		{
			Post(() => Find(Form.Menu.MenuItems, path).PerformClick());
		}

		// Clicks an item of a context menu (the tree's, the tray's, the content's).
		public void ContextMenu(string menuField, params string[] path)
		{
			Post(() =>
			{
				ContextMenu menu = Field<ContextMenu>(menuField);
				menu.GetType().GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
				Find(menu.MenuItems, path).PerformClick();
			});
		}

		// Right-clicks a tree node and picks an item of the tree's menu.
		public void TreeMenu(TreeNode node, params string[] path)
		{
			OnUI(() => Cursor.Position = Tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 2, node.Bounds.Y + 2)));
			ContextMenu("_contextMenuTree", path);
		}

		// Waits for a dialog of the given type to be open and gives it back.
		public static T Dialog<T>() where T : Form
		{
			T found = null;
			WaitFor(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
			return found;
		}

		// The button with this text on a dialog.
		public static Button Button(Control root, string text)
		{
			return root.Controls.Cast<Control>().Select(c => c is Button && c.Text == text ? (Button)c : Button(c, text)).FirstOrDefault(b => b != null);
		}

		// Waits for a message box, closes it and gives back its text.
		public static string MessageBoxText()
		{
			Form box = null;
			WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible)) != null);
			string text = OnUI(() =>
			{
				box.Close();
				return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			});
			// a box the aggregator's worker showed closes on that thread
			WaitFor(() => !box.Visible);
			return text;
		}

		public ContentTreeNode Node(string title)
		{
			return OnUI(() => All(Tree.Nodes).FirstOrDefault(n => n.title == title));
		}

		static System.Collections.Generic.IEnumerable<ContentTreeNode> All(TreeNodeCollection nodes)
		{
			foreach (ContentTreeNode n in nodes)
			{
				yield return n;
				foreach (ContentTreeNode c in All(n.Nodes))
				{
					yield return c;
				}
			}
		}

		public void Select(TreeNode node)
		{
			OnUI(() => Tree.SelectedNode = node);
			Idle();
		}

		public workingTitle.WebBrowser Content
		{
			get { return Field<workingTitle.WebBrowser>("webBrowser1"); }
		}

		public mshtml.IHTMLDocument2 Document
		{
			get { return OnUI(() => (mshtml.IHTMLDocument2)Content.axWebBrowser1.Document); }
		}

		public string ContentText
		{
			get { return OnUI(() => Document.body.innerHTML ?? ""); }
		}

		// Clicks the content pane on the first line of an element (left button) or presses a key there.
		public void Click(string elementId, MouseButtons button = MouseButtons.Left, int x = 30)
		{
			OnUI(() =>
			{
				mshtml.IHTMLElement el = ((mshtml.IHTMLDocument3)Document).getElementById(elementId);
				((mshtml.IHTMLWindow2)Document.frames).scrollTo(0, 0);
				MouseEventArgs e = new MouseEventArgs(button, 1, x, el.offsetTop + 4, 0);
				Invoke(Content.axWebBrowser1, "OnMouseDown", e);
				Invoke(Content.axWebBrowser1, "OnMouseUp", e);
			});
		}

		public void Key(Keys key)
		{
			OnUI(() => Invoke(Content.axWebBrowser1, "OnKeyDown", new KeyEventArgs(key)));
		}

		// Presses a key on the window: key down reaches the menu shortcuts, key up the window (KeyPreview) unless a dialog took it.
		public void Press(Keys key, bool up = true)
		{
			Post(() =>
			{
				Message m = Message.Create(Form.Handle, 0x100, (IntPtr)(key & Keys.KeyCode), IntPtr.Zero);
				Invoke(Form, "ProcessCmdKey", m, key);
				if (up)
				{
					Invoke(Form, "OnKeyUp", new KeyEventArgs(key));
				}
			});
		}

		public static void Invoke(object target, string method, params object[] args)
		{
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
		}

		public Crownwood.Magic.Controls.TabControl Tabs
		{
			get { return Field<Crownwood.Magic.Controls.TabControl>("tcHtml"); }
		}

		public string[] TabTitles
		{
			get { return OnUI(() => Tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Select(p => p.Text).ToArray()); }
		}

		public void Dispose()
		{
			OnUI(() =>
			{
				Field<System.Timers.Timer>("m_encTimer").Stop();
				Field<System.Timers.Timer>("m_aggTimer").Stop();
				Field<JCMLib.NotifyIconEx>("notifyIcon1").Dispose();
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				{
					f.Dispose();
				}
			});
		}
	}
}
