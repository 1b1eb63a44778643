using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using fubhtml;
using fub.Controls;

namespace fub
{
	/// <summary>
	/// グループ一つ分のタブ。GroupTabControl.CreateBrowserTabControl だけが作り、タブのブラウザのイベントを
	/// アクティブタブの分だけ自分を sender にして中継する。
	/// </summary>
	public class BrowserTabControl : FTabControl
	{
		private System.ComponentModel.IContainer components = null;

		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;
		public event EventHandler ScriptError;
		public event EventHandler UpdateScripts;
		public event EventHandler UrlChange;
		public event EventHandler SelectedTabChange;
		public event EventHandler AddClosedList;
		public event EventHandler TabClose;
		public event EventHandler TabCountChange;
		public event EventHandler SetActivate;
		public event EventHandler DocumentComplete;
		public event Common.fubRequestDataEventHandler AddSearchProvider;
		public event Common.fubRequestDataEventHandler ElementDrag;
		public event MouseEventHandler TabMenu;

		private GroupOption _groupOption;
		// 閉じたタブ { URL, 戻るタイトル, 戻るURL }（RestoreTab 用）
		private ArrayList _closedTabs = new ArrayList();

		public BrowserTabControl()
		{
			InitializeComponent();

			// The constructor sets the same caption and filter defaults that are used when nothing
			// else is loaded.
			_groupOption.Caption	= "untitled";
			// group.xml の読み込みと同じ既定値
			_groupOption.Filter.MetaRefresh	= true;
			_groupOption.Filter.UseTarget	= true;
			EnableMultiSelect		= true;
			// 0:読み込み中 1:読み込み完了 2:未読 3:タブロック
			ImageList				= new ImageList();
			ImageList.Images.AddRange(new Image[]{
				fub.Properties.Resources.BeforeNavigate, fub.Properties.Resources.NavigateComplete,
				fub.Properties.Resources.unread, fub.Properties.Resources.tablock});

			TabLeftDoubleClick	+= new MouseEventHandler(OnTabLeftDoubleClick);
			TabWheelClick		+= new MouseEventHandler(OnTabWheelClick);
			TabRightClick		+= new MouseEventHandler(OnTabRightClick);
			TabX1Click			+= new MouseEventHandler(OnTabX1Click);
			TabX2Click			+= new MouseEventHandler(OnTabX2Click);
			UpdateSetting();
		}

		//終了処理
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.DoubleBuffered = true;
			// 
			// BrowserTabControl
			// 
			this.Name = "BrowserTabControl";
			this.ResumeLayout(false);
		}
		#endregion

		// タブ設定更新
		public void UpdateSetting()
		{
			TabPosition	= (FTabControl.TabPositions)Config.Instance.TabOption.TabPosition;
			// Vertical tab positions always hide the arrows and the close button, whatever the
			// configuration says.
			if(TabPosition == TabPositions.Left || TabPosition == TabPositions.Right){
				ShowArrows	= false;
				ShowClose	= false;
			}else{
				ShowArrows	= Config.Instance.TabOption.ShowAllows;
				ShowClose	= Config.Instance.TabOption.ShowClose;
			}
			TabWidth	= Config.Instance.TabOption.TabWidth;
			MultiLine	= Config.Instance.TabOption.MultiLine;
			TabLoop		= Config.Instance.TabOption.TabLoop;
			TabWheel	= Config.Instance.TabOption.TabWheel;
		}

		/////////////////////////////////////////////////
		// グループ設定
		/////////////////////////////////////////////////
		public GroupOption GroupOption
		{
			get { return _groupOption; }
			set
			{
				// GroupTabControl.SetGroupOption と同じくキャプションを整え、グループのタブに反映する
				_groupOption	= value;
				_groupOption.Caption	= value.Caption.Trim();
				if(Common.IsNull(_groupOption.Caption)){
					_groupOption.Caption	= "untitled";
				}
				OnTabCountChange();
			}
		}
		public string GroupCaption
		{
			get { return _groupOption.Caption; }
			set { _groupOption.Caption = value; }
		}

		// 固定グループでフィルタバーに従わないときだけグループのフィルタ
		public FilterOption GetFilter()
		{
			// A fixed group that ignores the filter bar keeps its own filter. Every other group
			// follows the current filter bar.
			if(_groupOption.Fixed && !_groupOption.UseFilterBar){
				return _groupOption.Filter;
			}
			return CurrentFilter.Filter;
		}

		/////////////////////////////////////////////////
		// タブクリック等
		/////////////////////////////////////////////////
		private void OnTabLeftDoubleClick(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.TabOption.TabLeftDoubleClick);
		}

		private void OnTabWheelClick(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.TabOption.TabWheelClick);
		}

		private void OnTabRightClick(object sender, MouseEventArgs e)
		{
			int action	= Config.Instance.TabOption.TabRightClick;
			// Ctrl か Shift を押しているか、左ボタンも押されていればメニュー
			if(0 > Win32API.GetKeyState(17) || 0 > Win32API.GetKeyState(16) || (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left){
				action	= 0;
			}
			// Action 0 means show the tab menu. The menu event gets the clicked tab as sender.
			if(action == 0){
				if(this.TabMenu != null){
					TabMenu.Invoke(sender, e);
				}
				return;
			}
			TabAction(sender, e, action);
		}

		private void OnTabX1Click(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.TabOption.TabX1Click);
		}

		private void OnTabX2Click(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.TabOption.TabX2Click);
		}

		// 1:閉じる 2:更新 3:戻る 4:進む 5:停止 6:タブロック
		private void TabAction(object sender, MouseEventArgs e, int action)
		{
			// Only clicks on a browser tab act. Any other sender is ignored.
			BrowserTabPage tp	= sender as BrowserTabPage;
			if(tp == null){
				return;
			}
			switch(action){
				case 1:		RequestClose(tp);		break;
				case 2:		tp.Reload();			break;
				case 3:		tp.GoHistory(-1);		break;
				case 4:		tp.GoHistory(1);		break;
				case 5:		tp.wb.Stop();			break;
				case 6:		LockTab(tp);			break;
			}
		}

		// 閉じるボタン
		protected override void OnClosePressed(EventArgs e)
		{
			RequestClose(this.ActiveTab);
		}

		// グループ側で閉じてもらう（最後のタブならグループを閉じる）
		private void RequestClose(BrowserTabPage tp)
		{
			if(tp == null){
				return;
			}
			if(this.TabClose != null){
				// The handler receives { this control, tab } so the group can close the whole
				// group when this is its last tab. Without a handler the tab closes here.
				this.TabClose.Invoke(new object[]{this, tp}, EventArgs.Empty);
			}else{
				CloseTab(tp);
			}
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			base.OnSelectionChanged(e);
			// While selection events are disabled, the tab is not marked viewed, focus does not
			// move and nobody is notified.
			if(this.DisableSelectionChangeEvent){
				return;
			}
			BrowserTabPage tp	= this.ActiveTab;
			if(tp != null){
				tp.Viewed();
				if(this.IsHandleCreated){
					SetFocusWB();
				}
				// A tab whose load was held back at startup starts loading the first time it is
				// selected.
				if(tp.stopNavigated){
					tp.stopNavigated = false;
					ReloadTab(tp);
				}
			}
			if(this.SelectedTabChange != null){
				this.SelectedTabChange.Invoke(this, e);
			}
		}

		// タブの並べ替えと URL のドロップ（グループ間の移動は GroupTabControl が受ける）
		protected override void OnDragDrop(DragEventArgs e)
		{
			Point pt	= this.PointToClient(new Point(e.X, e.Y));
			int dest	= -1;
			// The last tab rectangle containing the point wins. dest stays -1 when the drop lands
			// outside every tab, and then a dragged tab does not move.
			for(int i=0; i<this.TabPages.Count; i++){
				if(((Rectangle)this._tabRects[i]).Contains(pt)){
					dest	= i;
				}
			}
			if(e.Data.GetDataPresent(typeof(BrowserTabPage))){
				if(0 <= dest){
					MoveTab(GetTabIndex((Tab)e.Data.GetData(typeof(BrowserTabPage))), dest);
				}
			}else if(e.Data.GetDataPresent(DataFormats.FileDrop)){
				string[] strList = (string[])e.Data.GetData(DataFormats.FileDrop);
				for(int i=0; i<strList.Length; i++){
					// An Internet shortcut file is replaced by the URL it contains.
					if(strList[i].EndsWith(".url")){
						strList[i] = Common.GetUrlFromFile(strList[i]);
					}
				}
				InsertTabs(strList, false, Config.Instance.TabOption.ActiveCommandline);
			}else if(e.Data.GetDataPresent(DataFormats.Text)){
				InsertTab(e.Data.GetData(DataFormats.Text).ToString(), false, Config.Instance.TabOption.ActiveCommandline);
			}
		}

		/////////////////////////////////////////////////
		// タブ取得
		/////////////////////////////////////////////////
		public BrowserTabPage ActiveTab
		{
			get { return this.SelectedTab as BrowserTabPage; }
		}

		public BrowserTabPage TabFromIndex(int index)
		{
			return this.TabPages[index] as BrowserTabPage;
		}

		public BrowserTabPage TabFromID(string id)
		{
			for(int i=0; i<TabPages.Count; i++){
				if(TabFromIndex(i).GetHashString() == id){
					return TabFromIndex(i);
				}
			}
			return null;
		}

		public IHTMLDocument2 ActiveFrameDocument
		{
			get
			{
				if(this.ActiveTab == null){
					return null;
				}
				return HtmlFunctions.GetActiveFrameDoc(this.ActiveTab.getDocument());
			}
		}

		public void SetFocusWB()
		{
			BrowserTabPage tp	= this.ActiveTab;
			if(tp != null){
				tp.wb.SetFocus(tp.Handle);
			}
		}

		/////////////////////////////////////////////////
		// タブ作成・挿入
		/////////////////////////////////////////////////
		public BrowserTabPage CreateTab()
		{
			return CreateTab((string)null);
		}
		// tabID : 開いたタブ（挿入位置の判定に使う）
		public BrowserTabPage CreateTab(string tabID)
		{
			BrowserTabPage tp	= new BrowserTabPage(null, tabID);
			tp.FilterUpdate(GetFilter());
			return tp;
		}
		public BrowserTabPage CreateTab(CWebBrowser wb)
		{
			return new BrowserTabPage(wb, null);
		}

		public void InsertTab(BrowserTabPage tp)
		{
			int index	= GetInsertIndex(tp.ParentID);
			AddTabPageEvents(tp);
			this.TabPages.Insert(index, tp);
			OnTabCountChange();
		}

		public BrowserTabPage InsertTab(string url, bool bNext, bool bActive)
		{
			return InsertTab(url, bNext, bActive, null);
		}
		// bNext : アクティブなタブから開いた
		public BrowserTabPage InsertTab(string url, bool bNext, bool bActive, string referrer)
		{
			// The active tab's ID becomes the parent only when the tab is opened from it.
			// GetInsertIndex uses the parent for positions 3 and 4.
			BrowserTabPage tp	= CreateTab((bNext && this.ActiveTab != null) ? this.ActiveTab.GetHashString() : null);
			OpenTab(tp, url, referrer);
			if(bActive){
				tp.Selected	= true;
			}
			return tp;
		}

		// 起動時に読み込みを止める設定なら選択されるまで読み込まない
		private void OpenTab(BrowserTabPage tp, string url, string referrer)
		{
			// Only during startup, and only when the setting is on, is the URL stored without
			// loading.
			if(Config.Instance.startUpNow && Config.Instance.StartupOption.StopStartupNavigate){
				tp.URL			= url;
				tp.stopNavigated	= true;
			}else{
				tp.Navigate(url, referrer);
			}
			InsertTab(tp);
		}

		// 挿入位置 0:左端 1:右端 2:アクティブの右隣 3:アクティブから開いたものだけ右隣 4:そのうち未読の末尾
		private int GetInsertIndex(string parentID)
		{
			// SelectedIndex is -1 when no tab is selected, so "right of active" then inserts at 0.
			int active	= this.SelectedIndex;
			switch(Config.Instance.TabOption.TabInsertPosition){
				case 0:
					return 0;
				case 2:
					return active + 1;
				case 3:
					return (parentID == null) ? this.TabPages.Count : active + 1;
				case 4:
					if(parentID == null){
						return this.TabPages.Count;
					}
					int index	= active + 1;
					// Example: active is 2 and tabs 3 and 4 are unread children of the same
					// parent, so the new tab goes to 5.
					while(index < this.TabPages.Count && TabFromIndex(index).ParentID == parentID && TabFromIndex(index).Unread){
						index++;
					}
					return index;
			}
			// Position 1, and any unknown value, appends at the end.
			return this.TabPages.Count;
		}

		public void InsertTabs(string text, bool bNext, bool bActive)
		{
			InsertTabs(HtmlFunctions.GetUrlsFromText(text), bNext, bActive);
		}
		public void InsertTabs(string[] urls, bool bNext, bool bActive)
		{
			InsertTabs(urls, bNext, bActive, null, true);
		}
		// bCheck : このグループで既に開いている URL は開かない
		public void InsertTabs(string[] urls, bool bNext, bool bActive, string referrer, bool bCheck)
		{
			if(urls == null){
				return;
			}
			BrowserTabPage first	= null;
			for(int i=0; i<urls.Length; i++){
				// Null entries become empty and are skipped. URLs are trimmed before the duplicate
				// check.
				string url	= (urls[i] == null) ? "" : urls[i].Trim();
				// The duplicate check is an exact string match against each tab's URL in this
				// group only.
				if(Common.IsNull(url) || (bCheck && FindTab(url) != null)){
					continue;
				}
				// Each tab is inserted inactive, and only the first inserted tab is selected at
				// the end.
				BrowserTabPage tp	= InsertTab(url, bNext, false, referrer);
				if(first == null){
					first	= tp;
				}
			}
			if(bActive && first != null){
				first.Selected	= true;
			}
		}
		public void InsertTabsWithoutCheck(string[] urls, bool bActive)
		{
			InsertTabs(urls, false, bActive, null, false);
		}

		private BrowserTabPage FindTab(string url)
		{
			for(int i=0; i<TabPages.Count; i++){
				if(TabFromIndex(i).URL == url){
					return TabFromIndex(i);
				}
			}
			return null;
		}

		// アクティブタブの複製（戻る履歴ごと）
		public void CopyTab(bool bActive)
		{
			BrowserTabPage src	= this.ActiveTab;
			if(src == null){
				return;
			}
			string[] titles;
			string[] urls;
			TravelLog.GetBackList(src.wb.GetOcx(), out titles, out urls);
			// The copy goes right after the source (it counts as opened from the active tab) and
			// gets the source's back list.
			BrowserTabPage tp	= InsertTab(src.URL, true, bActive);
			tp.BackTitleList	= titles;
			tp.BackUrlList		= urls;
		}

		public void OpenFavoritesTab()
		{
			BrowserTabPage tp	= new BrowserTabPage(null, null);
			tp.ShowFavorites();
			InsertTab(tp);
			tp.Selected	= true;
		}

		/////////////////////////////////////////////////
		// 選択文字列・リンク
		/////////////////////////////////////////////////
		public void OpenSelectedText()
		{
			OpenSelectedText(HtmlFunctions.GetSelectedText(HtmlFunctions.GetSelectedDocument(this.ActiveTab.getDocument())));
		}
		public void OpenSelectedText(string text)
		{
			InsertTabs(HtmlFunctions.GetUrlsFromText(text), true, Config.Instance.TabOption.ActiveSelectedText);
		}

		public void OpenSelectedLink()
		{
			InsertTabs(GetSelectedLink(null, true), true, Config.Instance.TabOption.ActiveSelectedLink);
		}

		public string[] GetSelectedLink(bool bSelectedOnly)
		{
			return GetSelectedLink(null, bSelectedOnly);
		}
		// 選択範囲のリンク。選択が無く bSelectedOnly でなければページ全体のリンク
		public string[] GetSelectedLink(string query, bool bSelectedOnly)
		{
			IHTMLDocument2 doc	= HtmlFunctions.GetSelectedDocument(this.ActiveTab.getDocument());
			if(doc != null){
				return HtmlFunctions.GetSelectedLink(doc, query);
			}
			if(bSelectedOnly){
				return null;
			}
			return HtmlFunctions.GetLink(this.ActiveFrameDocument, query);
		}

		public string GetSelectedHtml()
		{
			return HtmlFunctions.GetSelectedHtml(HtmlFunctions.GetSelectedDocument(this.ActiveTab.getDocument()));
		}

		/////////////////////////////////////////////////
		// タブを閉じる
		/////////////////////////////////////////////////
		public void CloseTab()
		{
			CloseTab(this.ActiveTab);
		}
		public void CloseTab(int index)
		{
			CloseTab(TabFromIndex(index));
		}
		public void CloseTab(BrowserTabPage tp)
		{
			if(tp == null){
				return;
			}
			RemoveTab(tp, true);
			OnTabsClosed();
		}

		public void CloseOtherTab(int index)
		{
			CloseTabs(TabFromIndex(index), -1);
		}
		public void CloseLeftTab(int index)
		{
			CloseTabs(TabFromIndex(index), 0);
		}
		public void CloseRightTab(int index)
		{
			CloseTabs(TabFromIndex(index), 1);
		}
		// side -1:他すべて 0:左側 1:右側
		private void CloseTabs(BrowserTabPage keep, int side)
		{
			// The kept tab is selected first so that removing the others never moves the
			// selection.
			keep.Selected	= true;
			int index	= GetTabIndex(keep);
			// Removing from the end keeps the indexes of tabs not yet visited valid.
			for(int i=this.TabPages.Count-1; 0<=i; i--){
				// With side -1 both tests can match. With side 0 only the left one can, and with
				// side 1 only the right one.
				if((i < index && side <= 0) || (i > index && side != 0)){
					RemoveTab(TabFromIndex(i), true);
				}
			}
			// The kept tab always remains, so no empty tab is needed here.
			OnTabCountChange();
		}

		public void CloseUnlockTab()
		{
			for(int i=this.TabPages.Count-1; 0<=i; i--){
				if(!TabFromIndex(i).TabLock){
					RemoveTab(TabFromIndex(i), true);
				}
			}
			OnTabsClosed();
		}

		// 全部閉じて空のタブを一つ残す
		public void CloseAllTab()
		{
			for(int i=this.TabPages.Count-1; 0<=i; i--){
				RemoveTab(TabFromIndex(i), true);
			}
			OnTabsClosed();
		}

		// 閉じた後、空になったら空のタブを一つ開く（その挿入でタブ数の変化を知らせる）
		private void OnTabsClosed()
		{
			if(0 == this.TabPages.Count){
				// The blank tab's own insert raises the tab count change, so it is not raised
				// twice.
				InsertTab("about:blank", false, false);
			}else{
				OnTabCountChange();
			}
		}

		// 閉じたリストに加えずに全部取り除く
		public void RemoveAllTab()
		{
			// No tab count change is raised, and the control may be left with no tabs.
			for(int i=this.TabPages.Count-1; 0<=i; i--){
				RemoveTab(TabFromIndex(i), false);
			}
		}

		private void RemoveTab(BrowserTabPage tp, bool bClosed)
		{
			if(bClosed){
				string[] titles;
				string[] urls;
				// The back history must be read before the tab is disposed below.
				TravelLog.GetBackList(tp.wb.GetOcx(), out titles, out urls);
				_closedTabs.Add(new object[]{tp.URL, titles, urls});
				if(this.AddClosedList != null){
					this.AddClosedList.Invoke(tp, EventArgs.Empty);
				}
			}
			// 閉じたタブの次に選択するタブ
			if(tp.Selected && 1 < this.TabPages.Count){
				int index	= GetTabIndex(tp);
				if(Config.Instance.TabOption.ActiveLeftTab){
					this.SelectedIndex	= (index == 0) ? 1 : index - 1;
				}else{
					this.SelectedIndex	= (index < this.TabPages.Count-1) ? index + 1 : index - 1;
				}
			}
			// Handlers are detached before the page is removed and disposed, so a closing browser
			// raises nothing here.
			RemoveTabPageEvents(tp);
			this.TabPages.Remove(tp);
			tp.Dispose();
		}

		// 最後に閉じたタブを戻る履歴ごと開き直す
		public void RestoreTab()
		{
			if(0 == _closedTabs.Count){
				return;
			}
			// Closed tabs reopen last-closed-first. Each entry is removed once it is restored.
			object[] closed	= (object[])_closedTabs[_closedTabs.Count-1];
			_closedTabs.RemoveAt(_closedTabs.Count-1);
			BrowserTabPage tp	= InsertTab((string)closed[0], false, Config.Instance.TabOption.ActiveNewTab);
			tp.BackTitleList	= closed[1] as string[];
			tp.BackUrlList		= closed[2] as string[];
		}

		private void OnTabCountChange()
		{
			if(this.TabCountChange != null){
				this.TabCountChange.Invoke(this, EventArgs.Empty);
			}
		}

		/////////////////////////////////////////////////
		// タブロック
		/////////////////////////////////////////////////
		public void LockTab()
		{
			LockTab(this.ActiveTab);
		}
		public void LockTab(BrowserTabPage tp)
		{
			tp.TabLock	= !tp.TabLock;
		}

		/////////////////////////////////////////////////
		// URLリスト
		/////////////////////////////////////////////////
		public void SaveUrlList(string path)
		{
			AddUrlList(path, false);
		}

		// URL を一行ずつ、最後に "###"（グループの区切り）
		public void AddUrlList(string path, bool bAppend)
		{
			// Lists are written and read as Shift_JIS. ReadUrlList skips the "###" lines, so
			// appended lists read back as one list.
			using(StreamWriter sw = new StreamWriter(path, bAppend, Encoding.GetEncoding("sjis"))){
				for(int i=0; i<TabPages.Count; i++){
					sw.WriteLine(TabFromIndex(i).URL);
				}
				sw.WriteLine("###");
			}
		}

		public void SaveUrlListToHTML(string path)
		{
			using(StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8)){
				sw.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
				// Caption, URL and title are HTML-encoded so that markup in them cannot break the
				// file.
				sw.WriteLine("<title>" + System.Web.HttpUtility.HtmlEncode(GroupCaption) + "</title></head><body>");
				for(int i=0; i<TabPages.Count; i++){
					BrowserTabPage tp	= TabFromIndex(i);
					sw.WriteLine("<a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(tp.URL) + "\">" + System.Web.HttpUtility.HtmlEncode(tp.Title) + "</a><br>");
				}
				sw.WriteLine("</body></html>");
			}
		}

		public void OpenUrlLists(string[] paths)
		{
			for(int i=0; i<paths.Length; i++){
				OpenUrlList(paths[i]);
			}
		}
		public void OpenUrlList(string path)
		{
			InsertTabs(ReadUrlList(path), false, false);
		}
		// bRequest : 外から渡されたリスト（コマンドラインのアクティブ設定に従う）
		public void OpenUrlList(string path, bool bRequest)
		{
			InsertTabs(ReadUrlList(path), false, bRequest && Config.Instance.TabOption.ActiveCommandline);
		}
		public void OpenUrlList(string path, bool bRequest, FilterOption fo)
		{
			string[] urls	= ReadUrlList(path);
			// This path skips the duplicate check and replaces the group filter with fo. Only the
			// first tab may be selected.
			for(int i=0; i<urls.Length; i++){
				BrowserTabPage tp	= CreateTab();
				tp.FilterUpdate(fo);
				OpenTab(tp, urls[i], null);
				if(i == 0 && bRequest && Config.Instance.TabOption.ActiveCommandline){
					tp.Selected	= true;
				}
			}
		}

		private string[] ReadUrlList(string path)
		{
			ArrayList urls	= new ArrayList();
			// 無いリスト（まだ保存していないスナップショットなど）は空
			if(!File.Exists(path)){
				// A missing file gives an empty array, never null.
				return new string[0];
			}
			using(StreamReader sr = new StreamReader(path, Encoding.GetEncoding("sjis"))){
				string line;
				while(null != (line = sr.ReadLine())){
					line	= line.Trim();
					if(!Common.IsNull(line) && "###" != line){
						urls.Add(line);
					}
				}
			}
			return (string[])urls.ToArray(typeof(string));
		}

		/////////////////////////////////////////////////
		// ナビゲーション
		/////////////////////////////////////////////////
		public void GoBack()
		{
			this.ActiveTab.GoHistory(-1);
		}
		public void GoFoward()
		{
			this.ActiveTab.GoHistory(1);
		}
		public void GoHome(string startPage)
		{
			if(Config.Instance.TabOption.OpenNewHome){
				InsertTab(startPage, false, Config.Instance.TabOption.ActiveHome);
			}else{
				this.ActiveTab.Navigate(startPage);
			}
		}
		public void StopTab()
		{
			this.ActiveTab.wb.Stop();
		}
		public void StopAllTab()
		{
			for(int i=0; i<TabPages.Count; i++){
				TabFromIndex(i).wb.Stop();
			}
		}
		public void ReloadTab()
		{
			ReloadTab(this.ActiveTab);
		}
		public void ReloadTab(BrowserTabPage tp)
		{
			tp.Reload();
		}
		public void ReloadAllTab()
		{
			for(int i=0; i<TabPages.Count; i++){
				TabFromIndex(i).Reload();
			}
		}

		/////////////////////////////////////////////////
		// ページ操作（HtmlFunctions へ）
		/////////////////////////////////////////////////
		public void Find()
		{
			ComboboxForm.Instance.StartPosition	= FormStartPosition.CenterParent;
			ComboboxForm.Instance.SetText("検索", "検索する文字列を入力してください。", HtmlFunctions.GetSelectedText(this.ActiveFrameDocument));
			if(DialogResult.OK == ComboboxForm.Instance.ShowDialog(this) && !Common.IsNull(ComboboxForm.Instance.InputText)){
				HtmlFunctions.PageSearch(this.ActiveFrameDocument, ComboboxForm.Instance.InputText, true);
			}
			SetFocusWB();
		}

		public void MovePreviousLink()
		{
			MoveFocus("a[href]", -1);
		}
		public void MoveNextLink()
		{
			MoveFocus("a[href]", 1);
		}
		public void MovePreviousField()
		{
			MoveFocus("input,select,textarea", -1);
		}
		public void MoveNextField()
		{
			MoveFocus("input,select,textarea", 1);
		}
		// フォーカス中の要素から step 個先の要素へ（端で折り返す）
		private void MoveFocus(string selector, int step)
		{
			IHTMLDocument2 doc	= this.ActiveFrameDocument;
			if(doc == null){
				return;
			}
			IHTMLDOMChildrenCollection nodes	= ((IDocumentSelector)doc).querySelectorAll(selector);
			if(nodes == null || 0 == nodes.length){
				return;
			}
			IHTMLElement active	= doc.activeElement;
			// With step > 0 the start is -1, so no focus goes to the first element. With step < 0
			// it goes to the last. Example with 5 elements and step -1: (0 - 1 + 5) % 5 = 4.
			int index	= (step > 0) ? -1 : 0;
			for(int i=0; i<nodes.length; i++){
				if(nodes.item(i).Equals(active)){
					index	= i;
					break;
				}
			}
			// Adding the length keeps the value non-negative when step is -1 on element 0.
			index	= (index + step + nodes.length) % nodes.length;
			((IHTMLElement2)nodes.item(index)).focus();
		}

		// 上下左右のスクロールとページ端
		public void PageScroll(string cmd)
		{
			IHTMLDocument2 doc	= this.ActiveFrameDocument;
			if(doc == null || doc.body == null){
				return;
			}
			IHTMLWindow2 window	= doc.parentWindow;
			IHTMLElement2 body	= (IHTMLElement2)doc.body;
			switch(cmd){
				case "ScrollUp":	window.scrollBy(0, -40);	break;
				case "ScrollDown":	window.scrollBy(0, 40);		break;
				case "ScrollLeft":	window.scrollBy(-40, 0);	break;
				case "ScrollRight":	window.scrollBy(40, 0);		break;
				// Scrolling by the whole scroll height always reaches the top or bottom edge.
				case "PageTop":		window.scrollBy(0, -body.scrollHeight);	break;
				case "PageBottom":	window.scrollBy(0, body.scrollHeight);	break;
				case "PageLeft":	window.scrollBy(-body.clientWidth, 0);	break;
				case "PageRight":	window.scrollBy(body.clientWidth, 0);	break;
			}
		}

		// コメントを表示する
		public void CommentVisualization()
		{
			// A span showing each comment is inserted before that comment, and elements are walked
			// recursively. This runs in every frame.
			HtmlFunctions.ExecFunctionAllFrame(this.ActiveTab.getDocument(), delegate(IHTMLDocument2 doc){
				HtmlFunctions.ExecScript(doc,
					"(function(n){for(var c=n.firstChild;c;c=c.nextSibling){if(c.nodeType==8){var s=document.createElement('span');s.style.cssText='color:#008000;background:#ffffe0;border:1px dotted #008000';s.innerText='<!--'+c.nodeValue+'-->';n.insertBefore(s,c);}else if(c.nodeType==1)arguments.callee(c);}})(document.body);");
			});
		}

		// スタイルシートの有効／無効を切り替える
		public void DisableCSS()
		{
			HtmlFunctions.ExecFunctionAllFrame(this.ActiveTab.getDocument(), delegate(IHTMLDocument2 doc){
				HtmlFunctions.ExecScript(doc,
					"for(var i=0;i<document.styleSheets.length;i++)document.styleSheets[i].disabled=!document.styleSheets[i].disabled;");
			});
		}

		// ソースを一時ファイルに書いてソースエディタで開く
		public void ViewSource()
		{
			IHTMLDocument2 doc	= this.ActiveFrameDocument;
			if(doc != null){
				// innerHTML leaves out the root element's own tag, so the html tags are added
				// back. The doctype is not included.
				OpenSource("<html>" + ((IHTMLDocument3)doc).documentElement.innerHTML + "</html>");
			}
		}
		public void ViewSelectionSource()
		{
			OpenSource(GetSelectedHtml());
		}
		private void OpenSource(string html)
		{
			string path	= Common.CreateTempFile("src");
			if(html == null || path == null){
				return;
			}
			File.WriteAllText(path, html, Encoding.UTF8);
			// The path is quoted so that spaces in the temp folder do not split the argument.
			Common.SafeExecute(Common.GetSourceEditor(), "\"" + path + "\"");
		}

		public void InternetOptions()
		{
			Common.SafeExecute("rundll32.exe", "shell32.dll,Control_RunDLL inetcpl.cpl");
		}

		/////////////////////////////////////////////////
		// タブのイベント
		/////////////////////////////////////////////////
		public void AddTabPageEvents(BrowserTabPage tp)
		{
			// This must stay in step with RemoveTabPageEvents. Removal works with new delegates
			// because they compare equal by target and method.
			tp.wb.TitleChange			+= new DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			tp.wb.StatusTextChange		+= new DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			tp.wb.CommandStateChange	+= new DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			tp.wb.ProgressChange		+= new DWebBrowserEvents2_ProgressChangeEventHandler(OnProgressChange);
			tp.wb.SetSecureLockIcon		+= new DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			tp.wb.AddSearchProvider		+= new Common.fubRequestDataEventHandler(OnAddSearchProvider);
			tp.ScriptError				+= new EventHandler(OnScriptError);
			tp.UrlChange				+= new EventHandler(OnUrlChange);
			tp.DocumentComplete			+= new EventHandler(OnDocumentComplete);
			tp.UpdateScripts			+= new EventHandler(OnUpdateScripts);
			tp.ElementDrag				+= new Common.fubRequestDataEventHandler(OnElementDrag);
		}

		public void RemoveTabPageEvents(BrowserTabPage tp)
		{
			tp.wb.TitleChange			-= new DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			tp.wb.StatusTextChange		-= new DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			tp.wb.CommandStateChange	-= new DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			tp.wb.ProgressChange		-= new DWebBrowserEvents2_ProgressChangeEventHandler(OnProgressChange);
			tp.wb.SetSecureLockIcon		-= new DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			tp.wb.AddSearchProvider		-= new Common.fubRequestDataEventHandler(OnAddSearchProvider);
			tp.ScriptError				-= new EventHandler(OnScriptError);
			tp.UrlChange				-= new EventHandler(OnUrlChange);
			tp.DocumentComplete			-= new EventHandler(OnDocumentComplete);
			tp.UpdateScripts			-= new EventHandler(OnUpdateScripts);
			tp.ElementDrag				-= new Common.fubRequestDataEventHandler(OnElementDrag);
		}

		// アクティブタブのブラウザか
		private bool IsActive(object sender)
		{
			BrowserTabPage tp	= this.ActiveTab;
			// The sender may be the tab itself or its browser.
			return tp != null && (object.ReferenceEquals(tp, sender) || object.ReferenceEquals(tp.wb, sender));
		}

		private void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e)
		{
			if(this.TitleChange != null && IsActive(sender)){
				this.TitleChange.Invoke(this, e);
			}
		}

		private void OnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e)
		{
			if(this.StatusTextChange != null && IsActive(sender)){
				this.StatusTextChange.Invoke(this, e);
			}
		}

		private void OnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent e)
		{
			if(this.CommandStateChange != null && IsActive(sender)){
				this.CommandStateChange.Invoke(this, e);
			}
		}

		private void OnProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e)
		{
			if(this.ProgressChange != null && IsActive(sender)){
				this.ProgressChange.Invoke(this, e);
			}
		}

		private void OnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e)
		{
			if(this.SetSecureLockIcon != null && IsActive(sender)){
				this.SetSecureLockIcon.Invoke(this, e);
			}
		}

		private void OnScriptError(object sender, EventArgs e)
		{
			if(this.ScriptError != null && IsActive(sender)){
				this.ScriptError.Invoke(this, e);
			}
		}

		private void OnElementDrag(object sender, Common.fubRequestDataEvent e)
		{
			if(this.ElementDrag != null && IsActive(sender)){
				this.ElementDrag.Invoke(this, e);
			}
		}

		private void OnUrlChange(object sender, EventArgs e)
		{
			if(this.UrlChange != null && IsActive(sender)){
				this.UrlChange.Invoke(this, e);
			}
		}

		// 読み込み完了でブラウザにフォーカスを戻す
		private void OnDocumentComplete(object sender, EventArgs e)
		{
			if(this.SetActivate != null && IsActive(sender)){
				// SetActivate passes the tab as sender, not this control.
				this.SetActivate.Invoke(sender, e);
			}
			if(this.DocumentComplete != null && IsActive(sender)){
				this.DocumentComplete.Invoke(this, e);
			}
		}

		private void OnUpdateScripts(object sender, EventArgs e)
		{
			// Script updates and search provider requests are relayed from any tab, not only the
			// active one.
			if(this.UpdateScripts != null){
				this.UpdateScripts.Invoke(this, e);
			}
		}

		private void OnAddSearchProvider(object sender, Common.fubRequestDataEvent e)
		{
			if(this.AddSearchProvider != null){
				this.AddSearchProvider.Invoke(this, e);
			}
		}
	}
}
