// Replacement for JCMLib.NotifyIconEx (no registry serves it): the tray icon with its balloon, over the Windows Forms NotifyIcon.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JCMLib
{
	public class NotifyIconEx : IDisposable
	{
		public enum NotifyInfoFlags
		{
			Info = ToolTipIcon.Info
		}

		readonly NotifyIcon icon = new NotifyIcon();

		public ContextMenu ContextMenu
		{
			get { return icon.ContextMenu; }
			set { icon.ContextMenu = value; }
		}

		public Icon Icon
		{
			get { return icon.Icon; }
			set { icon.Icon = value; }
		}

		public string Text
		{
			get { return icon.Text; }
			set { icon.Text = value; }
		}

		public bool Visible
		{
			get { return icon.Visible; }
			set { icon.Visible = value; }
		}

		public event EventHandler DoubleClick
		{
			add { icon.DoubleClick += value; }
			remove { icon.DoubleClick -= value; }
		}

		// the program shows it from the aggregator's worker: the balloon, a window, is made on the thread that made the icon
		readonly SynchronizationContext owner = SynchronizationContext.Current ?? new SynchronizationContext();

		// the program leaves its icon to the finalizer, which cannot take it off the tray: take it away on exit
		public NotifyIconEx()
		{
			Application.ApplicationExit += delegate { icon.Dispose(); };
		}

		public void ShowBalloon(string title, string text, NotifyInfoFlags type, int timeout)
		{
			// the Windows shell keeps a balloon up for at least ten seconds, whatever the timeout asked
			owner.Post(delegate { icon.ShowBalloonTip(Math.Max(timeout, 10000), title, text, (ToolTipIcon)type); }, null);
		}

		public void Dispose()
		{
			icon.Dispose();
		}
	}
}
