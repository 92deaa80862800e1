/*
 * Opens a NewsAggregator window when startup reports a new instance, and subscribes it to the
 * first command-line argument with "feed:" removed.
 */
using System;
using System.Windows.Forms;
using Microsoft.Samples.ApplicationFramework;

namespace workingTitle {
	class App : UserApplicationContext {
		NewsAggregator f;

		[STAThread]
		static int Main(string[] args) {

			return Run(args, typeof(App));
		}

		private App(){
			StartupArguments += new StartupArgumentsEventHandler(Args);
		}

		void Args (object sender, StartupArgumentsEventArgs e) {
			if (e.NewInstance) {
				f = new NewsAggregator();
				f.Show();
			}

			if (e.Arguments.Count > 0) {
				f.Activate();
				// Replace strips every "feed:" occurrence anywhere in the argument, not only a
				// leading one.
				string u = e.Arguments[0].Replace("feed:", ""); 
				f.AddSubscriptionFromUrl(u);
			}
		}
	}
}
