namespace fub
{
	public partial class BrowserTabPage
	{
		// UsePopupWindow ならポップアップを別ウィンドウ（PopupForm）で開く
		partial void OpenPopupWindow(string url, ref bool opened)
		{
			if(!Config.Instance.GeneralOption.UsePopupWindow){
				return;
			}
			PopupForm popup = new PopupForm((MainForm)FindForm(), new CWebBrowser(_wb.DownloadControl));
			popup.Show();
			popup.wb.Navigate(url, null);
			opened = true;
		}
	}
}
