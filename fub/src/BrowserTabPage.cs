using System;
using System.Collections;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using AxSHDocVw;
using fubhtml;
using fub.Controls;

namespace fub
{
	/// <summary>
	/// ブラウザのタブ一つ分。CWebBrowser wb を持ち、タブのフィルタ、ロック、ポップアップ抑止、
	/// URLマッチング、ユーザースクリプト、閉じたタブに残す戻る履歴を扱う。
	/// </summary>
	public class BrowserTabPage : Tab
	{
		public event EventHandler UrlChange;
		public event EventHandler ScriptError;
		public event EventHandler DocumentComplete;
		public event EventHandler UpdateScripts;
		public event Common.fubRequestDataEventHandler ElementDrag;

		private CWebBrowser _wb;
		private string _parentID;			// このタブを開いたタブ
		private string _url = "";
		private string _checkURL = "";		// 読み込もうとしているURL
		private bool _unread = true;
		private bool _loading;
		private bool _tabLock;
		private bool _secure;
		private bool _enabledBack;
		private bool _enabledForward;
		private bool _stopNavigated;
		private bool _favorites;
		private int _deterPopup;
		private ArrayList _popupUrls = new ArrayList();
		private FilterOption _filter;		// URLマッチング前のフィルタ
		private string _matchedFilterURL;
		private string _matchedScriptNames;
		private string _matchedScriptFileNames;
		private string[] _backTitles;
		private string[] _backUrls;

		// wb が null なら新しいブラウザを作る
		internal BrowserTabPage(CWebBrowser wb, string parentID)
		{
			_parentID = parentID;
			_wb = (wb != null) ? wb : new CWebBrowser(false);
			((ISupportInitialize)_wb).BeginInit();
			_wb.Dock = DockStyle.Fill;
			_wb.BeforeNavigate2		+= new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2);
			_wb.NavigateComplete2	+= new DWebBrowserEvents2_NavigateComplete2EventHandler(OnNavigateComplete2);
			_wb.DocumentComplete	+= new DWebBrowserEvents2_DocumentCompleteEventHandler(OnDocumentComplete);
			_wb.TitleChange			+= new DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			_wb.CommandStateChange	+= new DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			_wb.SetSecureLockIcon	+= new DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			_wb.NewWindow3			+= new DWebBrowserEvents2_NewWindow3EventHandler(OnNewWindow3);
			_wb.ScriptError			+= new EventHandler(OnScriptError);
			_wb.ElementDrag			+= new Common.fubRequestDataEventHandler(OnElementDrag);
			Controls.Add(_wb);
			((ISupportInitialize)_wb).EndInit();
			// Initialize runs after EndInit so the control is fully set up. The starting URL is
			// then read from the browser.
			_wb.Initialize();
			_url = _wb.LocationURL;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && Config.Instance.conn != null){
				using(SQLiteCommand cmd = Config.Instance.conn.CreateCommand()){
					cmd.CommandText = "DELETE FROM TabDocument WHERE id = @id";
					// The key must match the one StoreDocument uses, so the tab's row is removed
					// with the tab.
					cmd.Parameters.AddWithValue("@id", GetHashString());
					cmd.ExecuteNonQuery();
				}
			}
			base.Dispose(disposing);
		}

		public CWebBrowser wb
		{
			get { return _wb; }
		}

		internal string ParentID
		{
			get { return _parentID; }
		}

		internal bool Unread
		{
			get { return _unread; }
		}

		// タブが選ばれた
		internal void Viewed()
		{
			_unread = false;
			SetImage();
		}

		public string URL
		{
			get { return _url; }
			set { _url = value; }
		}

		public string CheckURL
		{
			get { return _checkURL; }
		}

		public bool TabLock
		{
			get { return _tabLock; }
			set { _tabLock = value; SetImage(); }
		}

		public bool stopNavigated
		{
			get { return _stopNavigated; }
			set { _stopNavigated = value; }
		}

		public bool isFavoritesTab
		{
			get { return _favorites; }
		}

		public bool Secure
		{
			get { return _secure; }
		}

		public bool EnabledBack
		{
			get { return _enabledBack; }
			set { _enabledBack = value; }
		}

		public bool EnabledForward
		{
			get { return _enabledForward; }
			set { _enabledForward = value; }
		}

		// 閉じたタブの戻る履歴。ページを読み込んだら履歴に戻す
		public string[] BackTitleList
		{
			set { _backTitles = value; }
		}
		public string[] BackUrlList
		{
			set { _backUrls = value; }
		}

		public string ScriptErrorMessage
		{
			get { return _wb.ScriptErrorMessage; }
		}

		public string GetHashString()
		{
			return GetHashCode().ToString();
		}

		public IHTMLDocument2 getDocument()
		{
			return _wb.Document as IHTMLDocument2;
		}

		// 0:読み込み中 1:読み込み完了 2:未読 3:タブロック
		private void SetImage()
		{
			// Lock outranks loading, and loading outranks unread, so a locked tab always shows
			// image 3.
			ImageIndex = _tabLock ? 3 : _loading ? 0 : _unread ? 2 : 1;
		}

		/////////////////////////////////////////////////
		// ナビゲーション
		/////////////////////////////////////////////////
		public void Navigate(string url)
		{
			Navigate(url, null);
		}
		internal void Navigate(string url, string referrer)
		{
			_wb.Navigate(url, referrer);
		}

		// 読み込んでいなければ URL を開く
		internal void Reload()
		{
			if(Common.IsNull(_wb.LocationURL)){
				if(!Common.IsNull(_url)){
					Navigate(_url);
				}
				return;
			}
			object level = 3;
			_wb.Refresh2(ref level);
		}

		// 負なら戻る、正なら進む
		public void GoHistory(int count)
		{
			for(int i=0; i<count; i++){
				_wb.GoForward();
			}
			// With a negative count this loop runs -count times: count = -2 gives i = 0 and -1, so
			// two GoBack calls. With a positive count only the loop above runs, and zero does
			// nothing.
			for(int i=0; count<i; i--){
				_wb.GoBack();
			}
		}

		// 一つ上の階層へ
		public void GoUp()
		{
			Uri uri = new Uri(_url);
			string path = uri.AbsolutePath.TrimEnd('/');
			int slash = path.LastIndexOf('/');
			if(0 <= slash){
				Navigate(uri.GetLeftPart(UriPartial.Authority) + path.Substring(0, slash + 1));
			}
		}

		/////////////////////////////////////////////////
		// フィルタ
		/////////////////////////////////////////////////
		public void FilterUpdate(FilterOption fo)
		{
			_filter = fo;
			// The tab filter is applied directly below, so no URL-matched filter is in effect any
			// more and the next unmatched page needs no reset.
			_matchedFilterURL = null;
			ApplyFilter(fo);
		}

		private void ApplyFilter(FilterOption fo)
		{
			uint download = fo.Download;
			if(!fo.MetaRefresh){
				// With meta refresh turned off, client-pull is blocked in the download flags.
				download |= (uint)tagDOWNLOADF.DLCTL_NO_CLIENTPULL;
			}
			_wb.DownloadControl = download;
			_wb.UserAgent = fo.UserAgent;
			_wb.RegisterAsBrowser = fo.UseTarget;
			_deterPopup = fo.DeterPopup;
			// AlwaysLock can only set the lock. A filter without it never unlocks the tab.
			if(fo.AlwaysLock){
				TabLock = true;
			}
		}

		// URLマッチングのフィルタに当たればそれを、当たらなくなればタブのフィルタを使う
		private void MatchFilter(string url)
		{
			FilterOption fo = _filter;
			string matched = null;
			if(Config.Instance.GeneralOption.UseUrlMatching && Config.Instance.MatchingFilter != null){
				// The loop stops at the first filter whose URLs match, and fo is set in the same
				// pass, so fo is the matched filter. When nothing matches fo ends on the last
				// filter, but it is not used then.
				for(int i=0; matched == null && i<Config.Instance.MatchingFilter.Length; i++){
					matched = MatchUrl(Config.Instance.MatchingFilter[i].Urls, url);
					fo = Config.Instance.MatchingFilter[i];
				}
			}
			// The tab filter is reapplied only when the previous page had a matched filter and
			// this one has none. Pages that never match leave the browser settings alone.
			if(matched != null || _matchedFilterURL != null){
				ApplyFilter((matched != null) ? fo : _filter);
			}
			_matchedFilterURL = matched;
		}

		public string matchedFilterURL
		{
			get { return _matchedFilterURL; }
		}

		// patterns のうち url に当たったもの
		private static string MatchUrl(string[] patterns, string url)
		{
			for(int i=0; patterns != null && i<patterns.Length; i++){
				if(Common.StrMatch(patterns[i], url)){
					return patterns[i];
				}
			}
			return null;
		}

		// { パターン, 値 } の並びのうち url に当たったもの（URLマッチングが無効なら null）
		private static string[] MatchPair(IEnumerable list, string url)
		{
			if(list == null || !Config.Instance.GeneralOption.UseUrlMatching){
				return null;
			}
			// Each item must be a string[] with the pattern at [0] and the value at [1]. The first
			// match wins.
			foreach(string[] pair in list){
				if(Common.StrMatch(pair[0], url)){
					return pair;
				}
			}
			return null;
		}

		// Opera風キーを無効にする URL でなければ true
		public bool enableOperaKey
		{
			get { return !Config.Instance.GeneralOption.UseUrlMatching || null == MatchUrl(Config.Instance.MatchingDisableOperakey, _url); }
		}

		/////////////////////////////////////////////////
		// ポップアップ
		/////////////////////////////////////////////////
		// 0:抑止しない 1:読み込み完了まで抑止 2:抑止する
		public int DeterPopup
		{
			get { return _deterPopup; }
			set { _deterPopup = value; }
		}

		public int PopupUrlCount
		{
			get { return _popupUrls.Count; }
		}

		public string[] GetPopupUrls()
		{
			return (string[])_popupUrls.ToArray(typeof(string));
		}

		public void RestorePopup(int index)
		{
			// An index outside the list throws. The check mark goes off once the list is empty.
			string url = (string)_popupUrls[index];
			_popupUrls.RemoveAt(index);
			CheckMark = (0 < _popupUrls.Count) && Config.Instance.TabOption.ShowPopupStatus;
			OpenPopup(url);
		}

		public void DisposePopup()
		{
			_popupUrls.Clear();
			CheckMark = false;
		}

		// ポップアップは別ウィンドウ（UsePopupWindow なら PopupForm）か新しいタブで開く
		private void OpenPopup(string url)
		{
			if(Config.Instance.GeneralOption.UsePopupWindow){
				// The popup browser gets this tab's download flags.
				PopupForm popup = new PopupForm((MainForm)FindForm(), new CWebBrowser(_wb.DownloadControl));
				popup.Show();
				popup.wb.Navigate(url, null);
			}else{
				Owner.InsertTab(url, true, Config.Instance.TabOption.ActiveNewWindow);
			}
		}

		private BrowserTabControl Owner
		{
			// The page sits inside a control inside BrowserTabControl. Owner is null when the page
			// is not placed, and then InsertTab calls would throw.
			get { return (Parent == null) ? null : Parent.Parent as BrowserTabControl; }
		}

		/////////////////////////////////////////////////
		// ユーザースクリプト
		/////////////////////////////////////////////////
		public bool MatchedScript
		{
			get { return null != _matchedScriptNames; }
		}
		public string MatchedScriptNames
		{
			get { return _matchedScriptNames; }
		}
		public string MatchedScriptFileNames
		{
			get { return _matchedScriptFileNames; }
		}

		// include に当たり exclude に当たらないスクリプトを実行する
		private void ExecUserScripts(IHTMLDocument2 doc)
		{
			// Names are cleared first so a page that matches no script, or has scripts disabled,
			// reports none.
			_matchedScriptNames = _matchedScriptFileNames = null;
			if(Config.Instance.GeneralOption.DisableUserScript || !_wb.EnableScript){
				return;
			}
			foreach(CUserScripts us in Config.Instance.UserScripts){
				// A null Include matches every URL, and a null Exclude excludes none.
				if((us.Include == null || us.Include.IsMatch(_url)) && (us.Exclude == null || !us.Exclude.IsMatch(_url))){
					HtmlFunctions.ExecSecureScript(doc, us.Script, GetHashString());
					_matchedScriptNames = (null == _matchedScriptNames) ? us.Name : _matchedScriptNames + "\r\n" + us.Name;
					_matchedScriptFileNames = (null == _matchedScriptFileNames) ? us.FileName : _matchedScriptFileNames + "\r\n" + us.FileName;
				}
			}
		}

		// .user.js はスクリプトフォルダに保存する
		private void InstallScript(string url)
		{
			if(DialogResult.OK != MessageBox.Show(this, url + "\r\n\r\nこのユーザースクリプトをインストールしますか？", "ユーザースクリプト", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)){
				return;
			}
			string folder = Config.Instance.ConfigFilePath + "\\Scripts\\";
			Directory.CreateDirectory(folder);
			// The file is named after the last segment of the URL path. UpdateScripts is raised
			// only when the download returns 0 (S_OK).
			if(0 == Win32API.URLDownloadToFile(null, url, folder + Path.GetFileName(new Uri(url).LocalPath), 0, IntPtr.Zero) && UpdateScripts != null){
				UpdateScripts(this, EventArgs.Empty);
			}
		}

		/////////////////////////////////////////////////
		// ページ
		/////////////////////////////////////////////////
		// お気に入りの整理：左のお気に入りで選んだページを右に表示する
		// IE のお気に入りコントロールは AxHost（AxShellFavoritesNameSpace）で Mono では表示できないので、
		// その代わり（stubs）に、メインフォームと同じお気に入りフォルダを見せる。
		internal void ShowFavorites()
		{
			string folder = Config.Instance.ConfigFilePath + @"\Favorites";
			// Without a Favorites folder beside the config, the user's system Favorites folder is
			// shown.
			if(!Directory.Exists(folder)){
				folder = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
			}
			SHDocVw.ShellFavoritesNameSpace fav = new SHDocVw.ShellFavoritesNameSpace(folder);
			fav.Dock = DockStyle.Left;
			fav.Width = 250;
			fav.FavoritesSelectionChange += delegate(object sender, EventArgs e){
				if(!Common.IsNull(fav.SelectedUrl)){
					Navigate(fav.SelectedUrl);
				}
			};
			Controls.Add(fav);
			_favorites = true;
			Title = "お気に入り";
		}

		public void ClearSelection(bool bBlur)
		{
			IHTMLDocument2 doc = HtmlFunctions.GetActiveFrameDoc(getDocument());
			if(doc == null){
				return;
			}
			doc.execCommand("Unselect", false, null);
			if(bBlur && doc.body != null){
				((IHTMLElement2)doc.body).focus();
			}
		}

		public string GetActiveTagName()
		{
			IHTMLElement el = HtmlFunctions.GetActiveElement(HtmlFunctions.GetActiveFrameDoc(getDocument()));
			return (el == null) ? null : el.tagName;
		}

		// 文字を入力する要素にフォーカスがあるか
		public bool IsTextEditFocus()
		{
			IHTMLElement el = HtmlFunctions.GetActiveElement(HtmlFunctions.GetActiveFrameDoc(getDocument()));
			if(el == null){
				return false;
			}
			if("INPUT" == el.tagName){
				string type = ((IHTMLInputElement)el).type;
				// Only text and password inputs count. Checkboxes, buttons and other input types
				// do not.
				return "text" == type || "password" == type;
			}
			return "TEXTAREA" == el.tagName || ((el is IHTMLElement3) && ((IHTMLElement3)el).isContentEditable);
		}

		// ホイールクリックした所のリンク、なければ選択文字列の URL を新しいタブで開く
		public bool WheelClick(Point pt)
		{
			IHTMLDocument2 doc = getDocument();
			if(doc == null){
				return false;
			}
			// pt is in screen coordinates, and the document lookup needs browser-client
			// coordinates.
			Point client = _wb.PointToClient(pt);
			string[] urls = null;
			if(Config.Instance.MouseOption.UseWheelOpen){
				string url = HtmlFunctions.GetUrlFromPoint(doc, client.X, client.Y);
				if(!Common.IsNull(url)){
					urls = new string[]{url};
				}
			}
			// Selected text is used only when no link was found under the pointer.
			if(urls == null && Config.Instance.MouseOption.UseSelectedWheelOpen){
				urls = HtmlFunctions.GetUrlsFromText(HtmlFunctions.GetSelectedText(HtmlFunctions.GetSelectedDocument(doc)));
			}
			if(urls == null || 0 == urls.Length){
				return false;
			}
			Owner.InsertTabs(urls, true, Config.Instance.TabOption.ActiveWheelClick, null, false);
			return true;
		}

		// タブのテキストをメモリ上の SQLite に置く（タブ検索用）
		private void StoreDocument(IHTMLDocument2 doc)
		{
			if(Config.Instance.conn == null || doc == null || doc.body == null || doc.body.innerText == null){
				return;
			}
			using(SQLiteCommand cmd = Config.Instance.conn.CreateCommand()){
				// INSERT OR REPLACE keeps at most one row per tab, so each completed page
				// overwrites the last.
				cmd.CommandText = "INSERT OR REPLACE INTO TabDocument VALUES (@id, @document)";
				cmd.Parameters.AddWithValue("@id", GetHashString());
				// Quotes are stripped and the title is joined to the body text with no separator.
				cmd.Parameters.AddWithValue("@document", Title.Replace("'", "") + doc.body.innerText.Replace("'", ""));
				cmd.ExecuteNonQuery();
			}
		}

		/////////////////////////////////////////////////
		// ブラウザのイベント
		/////////////////////////////////////////////////
		// フレームでなくページ自体のイベントか
		private bool IsTop(object pDisp)
		{
			// Frames raise the same events with their own pDisp. Only the page's own browser
			// object equals Application.
			return object.ReferenceEquals(pDisp, _wb.Application);
		}

		private void OnBeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			if(!IsTop(e.pDisp)){
				return;
			}
			string url = e.uRL.ToString();
			string replaced;
			string[] app = MatchPair(Config.Instance.MatchingExecApp, url);
			// A locked tab on about:blank or an empty URL may still load a page, so a new tab can
			// get its first page before the lock applies.
			if(_tabLock && !Common.IsNull(_url) && "about:blank" != _url){
				// ロックしたタブのページは変えず、新しいタブで開く
				e.cancel = true;
				Owner.InsertTab(url, true, Config.Instance.TabOption.ActiveTabLock);
			}else if(HtmlFunctions.ReplaceUrl(url, out replaced) && replaced != url){
				e.cancel = true;
				Navigate(replaced);
			}else if(app != null){
				e.cancel = true;
				Common.SafeExecuteSplit(app[1] + " " + url);
			}else if(url.ToLower().EndsWith(".user.js")){
				e.cancel = true;
				InstallScript(url);
			}
			if(e.cancel){
				return;
			}
			// These steps run only for navigations that go ahead in this tab. Cancelled ones leave
			// the filter, popups and loading state untouched.
			MatchFilter(url);
			HtmlFunctions.ClearSecureScript(getDocument());
			DisposePopup();
			_checkURL = url;
			// _url is filled only when empty, so Reload and the lock check have a URL before
			// NavigateComplete2 sets the real one.
			if(Common.IsNull(_url)){
				_url = url;
			}
			_loading = true;
			SetImage();
		}

		private void OnNavigateComplete2(object sender, DWebBrowserEvents2_NavigateComplete2Event e)
		{
			if(!IsTop(e.pDisp)){
				return;
			}
			_url = e.uRL.ToString();
			if(UrlChange != null){
				UrlChange(this, EventArgs.Empty);
			}
		}

		private void OnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			if(!IsTop(e.pDisp)){
				return;
			}
			_loading = false;
			// The saved history is cloned once, into the first completed page, and then cleared so
			// later loads do not add it again.
			if(_backUrls != null){
				TravelLog.CloneTravelLog(_wb.GetOcx(), _backUrls, _backTitles, null, null);
				_backUrls = _backTitles = null;
			}
			IHTMLDocument2 doc = getDocument();
			string[] css = MatchPair(Config.Instance.MatchingStyleSheet, _url);
			if(css != null){
				HtmlFunctions.UseStyleSheet(doc, css[1]);
			}
			ExecUserScripts(doc);
			if(Config.Instance.TabOption.ShowFavicon){
				Icon = HtmlFunctions.GetFaviconFromCache(HtmlFunctions.GetFaviconUrl(_url, doc));
			}
			StoreDocument(doc);
			SetImage();
			if(DocumentComplete != null){
				DocumentComplete(this, EventArgs.Empty);
			}
		}

		private void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e)
		{
			// A page with an empty title shows its URL instead.
			Title = Common.IsNull(e.text) ? _url : e.text;
		}

		private void OnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent e)
		{
			switch(e.command){
				case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEBACK:
					_enabledBack = e.enable;
					break;
				case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEFORWARD:
					_enabledForward = e.enable;
					break;
			}
		}

		private void OnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e)
		{
			_secure = (0 != e.secureLockIcon);
		}

		// 抑止するポップアップはリストに残し、それ以外は開く
		private void OnNewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
		{
			// The browser never opens its own window. A popup is either queued for RestorePopup or
			// opened through OpenPopup.
			e.cancel = true;
			// In mode 1 popups are held only while the page is loading. In mode 2 they are always
			// held.
			if(2 == _deterPopup || (1 == _deterPopup && _loading)){
				_popupUrls.Add(e.bstrUrl);
				CheckMark = Config.Instance.TabOption.ShowPopupStatus;
				return;
			}
			OpenPopup(e.bstrUrl);
		}

		private void OnScriptError(object sender, EventArgs e)
		{
			if(ScriptError != null){
				ScriptError(this, e);
			}
		}

		// ページからのドラッグの開始
		private void OnElementDrag(object sender, Common.fubRequestDataEvent e)
		{
			if(ElementDrag != null){
				ElementDrag(this, e);
			}
		}
	}
}
