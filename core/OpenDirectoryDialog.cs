using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace workingTitle {
	public class OpenDirectoryDialog : FolderNameEditor {
		// This is the guts of it.  
		FolderBrowser folderDialog;
		public OpenDirectoryDialog() {
			folderDialog = new FolderBrowser();

			// Do the basic setup of the various options.
			Initialize();
		}

		public string GetFolder() {
			folderDialog.ShowDialog();
			return folderDialog.DirectoryPath;
		}

		protected void Initialize() {
			// Pass the default values to the dialog that subclasses
			// are using to override behavior.
			this.InitializeDialog(folderDialog);
		}
	}
} // namespace >
