/*
 * Wraps the folder browser nested in the designer folder editor. It opens in Favorites, shows a
 * path text box and reports the folder that was picked.
 */
namespace fub {
	public class DirectoryPicker:System.Windows.Forms.Design.FolderNameEditor {
		private System.Windows.Forms.Design.FolderNameEditor.FolderBrowser fBrowser;
		public DirectoryPicker() {
			this.fBrowser = new System.Windows.Forms.Design.FolderNameEditor.FolderBrowser();
			fBrowser.StartLocation=FolderBrowserFolder.Favorites;
			fBrowser.Style=FolderBrowserStyles.ShowTextBox;
		}
		~DirectoryPicker() {
			fBrowser.Dispose();
		}
		/// <summary>
		/// Ignores the dialog's result and returns whatever DirectoryPath holds after the dialog
		/// closes.
		/// </summary>
		public string ShowDialog(){
			fBrowser.ShowDialog();
			return fBrowser.DirectoryPath;
		}
		public string Description{
			get{return fBrowser.Description;}
			set{fBrowser.Description=value;}
		}
	}
}
