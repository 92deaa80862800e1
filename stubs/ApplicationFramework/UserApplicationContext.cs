// Replacement for Microsoft.Samples.ApplicationFramework (no registry serves it): one instance at a time, a second start hands its arguments to the first over loopback TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Samples.ApplicationFramework
{
	public delegate void StartupArgumentsEventHandler(object sender, StartupArgumentsEventArgs e);

	public class StartupArgumentsEventArgs : EventArgs
	{
		public StartupArgumentsEventArgs(bool newInstance, IList<string> arguments)
		{
			NewInstance = newInstance;
			Arguments = arguments;
		}

		public bool NewInstance { get; }
		public IList<string> Arguments { get; }
	}

	public class UserApplicationContext : ApplicationContext
	{
		public event StartupArgumentsEventHandler StartupArguments;
		readonly Control invoker = new Control();
		string key;

		public static int Run(string[] args, Type appType)
		{
			string key = appType.FullName + "|" + Environment.UserName;
			int hash = 0;
			foreach (char c in key)
			{
				hash = hash * 31 + c;
			}
			int port = 20000 + (int)((uint)hash % 20000);
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				if (HandOver(port, key, args))
				{
					return 0;
				}
				listener = null;
			}
			UserApplicationContext app = (UserApplicationContext)Activator.CreateInstance(appType, true);
			app.key = key;
			IntPtr handle = app.invoker.Handle;
			if (listener != null)
			{
				Thread t = new Thread(app.Listen);
				t.IsBackground = true;
				t.Start(listener);
			}
			app.Raise(true, args);
			Application.Run(app);
			return 0;
		}

		static bool HandOver(int port, string key, string[] args)
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, port);
					NetworkStream s = client.GetStream();
					s.ReadTimeout = 5000;
					if (new BinaryReader(s).ReadString() != key)
					{
						return false;
					}
					BinaryWriter w = new BinaryWriter(s);
					w.Write(args.Length);
					foreach (string a in args)
					{
						w.Write(a);
					}
					w.Flush();
					return true;
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException)
			{
				return false;
			}
		}

		void Listen(object listener)
		{
			while (true)
			{
				try
				{
					using (TcpClient client = ((TcpListener)listener).AcceptTcpClient())
					{
						NetworkStream s = client.GetStream();
						s.ReadTimeout = 5000;
						BinaryWriter w = new BinaryWriter(s);
						w.Write(key);
						w.Flush();
						BinaryReader r = new BinaryReader(s);
						string[] args = new string[r.ReadInt32()];
						for (int i = 0; i < args.Length; i++)
						{
							args[i] = r.ReadString();
						}
						invoker.BeginInvoke((MethodInvoker)delegate { Raise(false, args); });
					}
				}
				catch (Exception)
				{
					// a caller that broke off or spoke another protocol: wait for the next
				}
			}
		}

		void Raise(bool newInstance, string[] args)
		{
			if (StartupArguments != null)
			{
				StartupArguments(this, new StartupArgumentsEventArgs(newInstance, args));
			}
		}
	}
}
