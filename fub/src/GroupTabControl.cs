/*
 * Runs the group level of a two-level browser tab UI: each group tab holds a BrowserTabControl,
 * which holds the browser pages. CreateBrowserTabControl subscribes to every inner control's
 * events. Browser-state events are re-raised only when they come from the selected group, while
 * the rest pass through from any group. Drag and drop moves pages between groups, reorders group
 * tabs, or opens dropped files and text as new pages. Opening and closing groups calls
 * SaveRestoreData to write restore data. When group mode is off, the group tabs are hidden and
 * saving goes through the active inner control alone.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using AxSHDocVw;
using fubhtml;
using fub.Controls;

namespace fub
{
	/// <summary>
	/// Much of the code casts TabPages[i].Control straight to BrowserTabControl, so every group Tab
	/// is expected to host one.
	/// </summary>
	public class GroupTabControl : FTabControl
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// These five browser-state events are re-raised with this control as sender, and only when
		/// IsActive shows the source is the selected group.
		/// </summary>
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;
		/// <summary>
		/// Unlike the events above, ScriptError keeps the inner control as sender.
		/// </summary>
		public event EventHandler ScriptError;
		public event EventHandler UrlChange;
		public event EventHandler SelectedTabChange;
		/// <summary>
		/// AddClosedList and the events after it are forwarded from any group, selected or not,
		/// with the original sender kept.
		/// </summary>
		public event EventHandler AddClosedList;
		public event EventHandler Customize;
		public event EventHandler SetActivate;
		public event EventHandler DocumentComplete;
		public event EventHandler UpdateScripts;
		public event Common.fubRequestDataEventHandler ElementDrag;
		public event Common.fubRequestDataEventHandler AddSearchProvider;
		/// <summary>
		/// TabMenu is raised both by inner controls and by TabAction case 6 for a right-click on a
		/// group tab.
		/// </summary>
		public event MouseEventHandler TabMenu;
		public event MouseEventHandler TabList;

		/// <summary>
		/// Read once in the constructor, so later config changes don't affect it. It decides
		/// whether SaveRestoreData and SaveResumeData store every group or only the active control.
		/// </summary>
		private bool _groupMode;

		public GroupTabControl()
		{
			InitializeComponent();

			_groupMode = Config.Instance.GroupTabOption.UseGroupTab;
			if(_groupMode){
				// Group tab mouse handlers are wired only in group mode. Otherwise the tab strip
				// is hidden and cannot be clicked.
				TabLeftDoubleClick	+= new MouseEventHandler(OnTabLeftDoubleClick);
				TabWheelClick		+= new MouseEventHandler(OnTabWheelClick);
				TabRightClick		+= new MouseEventHandler(OnTabRightClick);
				TabX1Click			+= new MouseEventHandler(OnTabX1Click);
				TabX2Click			+= new MouseEventHandler(OnTabX2Click);
				
				// At construction TabPages is still empty, so UpdateSetting only applies the strip
				// settings here and its sub-group loop does nothing.
				UpdateSetting();
			}else{
				HideTabsAlways = true;
			}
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
			// GroupTabControl
			// 
			this.Name = "GroupTabControl";
			this.ResumeLayout(false);
		}
		#endregion
		
		// グループ設定更新
		public void UpdateSetting()
		{
			// The stored config integer is cast directly onto FTabControl.TabPositions.
			TabPosition	= (FTabControl.TabPositions)Config.Instance.GroupTabOption.GroupTabPosition;
			// For a vertical strip (Left or Right), arrows and the close button are forced off
			// whatever the config says.
			if(TabPosition == TabPositions.Left || TabPosition == TabPositions.Right){
				ShowArrows	= false;
				ShowClose	= false;
			}else{
				ShowArrows	= Config.Instance.GroupTabOption.ShowGroupAllows;
				ShowClose	= Config.Instance.GroupTabOption.ShowGroupClose;
			}
			TabWidth	= Config.Instance.GroupTabOption.GroupTabWidth;

			TabLoop		= Config.Instance.GroupTabOption.GroupTabLoop;
			TabWheel	= Config.Instance.GroupTabOption.GroupTabWheel;

			// サブグループの設定更新
			for(int i=0; i<TabPages.Count; i++){
				// Each group's inner control re-reads its own settings. A page hosting anything
				// other than a BrowserTabControl would make this cast throw.
				BrowserTabControl btc = (BrowserTabControl)TabPages[i].Control;
				btc.UpdateSetting();
			}
		}
		
		/////////////////////////////////////////////////
		// タブクリック等
		/////////////////////////////////////////////////
		private void OnTabLeftDoubleClick(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.GroupTabOption.GroupTabLeftDoubleClick);
		}

		private void OnTabWheelClick(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.GroupTabOption.GroupTabWheelClick);
		}

		private void OnTabRightClick(object sender, MouseEventArgs e)
		{
			int action	= Config.Instance.GroupTabOption.GroupTabRightClick;
			// The configured action becomes 6 (context menu) when the setting is 0, when either
			// key passed to GetKeyState is held (a negative result means the key is down), or when
			// the left button is also pressed. Example: a setting of 1 (close group) with one of
			// those keys held shows the menu instead.
			if(action == 0 || 0 > Win32API.GetKeyState(17) || 0 > Win32API.GetKeyState(16) || (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left){
				action	= 6;
			}
			TabAction(sender, e, action);
		}

		private void OnTabX1Click(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.GroupTabOption.GroupTabX1Click);
		}

		private void OnTabX2Click(object sender, MouseEventArgs e)
		{
			TabAction(sender, e, Config.Instance.GroupTabOption.GroupTabX2Click);
		}

		/// <summary>
		/// Maps an action code to a group operation. The sender must be a group Tab, otherwise
		/// nothing happens. Codes outside 1 to 6, including 0, fall to default and do nothing.
		/// </summary>
		private void TabAction(object sender, MouseEventArgs e, int action)
		{
			Tab tp	= sender as Tab;
			if(tp == null){
				return;
			}
			switch(action){
				case 1:		//グループを閉じる
					this.CloseGroup(tp);
					break;

				case 2:		//グループ全体の再読み込み
					BrowserTabControl btcr = tp.Control as BrowserTabControl;
					btcr.ReloadAllTab();
					break;

				case 3:		//グループ全体の読み込み中止
					BrowserTabControl btcs = tp.Control as BrowserTabControl;
					btcs.StopAllTab();
					break;

				case 4:		//グループのカスタマイズ
					// Customize is raised with the group's inner BrowserTabControl as sender, not
					// the Tab that was clicked.
					if(this.Customize != null){
						BrowserTabControl c = tp.Control as BrowserTabControl;
						Customize.Invoke(c, EventArgs.Empty);
						return;
					}
					break;

				case 5:		//グループタブ一覧
					// TabList gets the clicked Tab and the original mouse arguments, so a handler
					// can place a list at the click point.
					if(this.TabList != null){
						TabList.Invoke(tp, e);
						return;
					}
					break;

				case 6:		//コンテキストメニュー
					if(this.TabMenu != null){
						TabMenu.Invoke(tp, e);
					}
					break;

				default:
					return;
			}
		}

		///////////////////////////////////////////////////////////////
		// Drag & Drop
		///////////////////////////////////////////////////////////////
		protected override void OnDragDrop(DragEventArgs e)
		{
			// Drop coordinates arrive in screen space and are converted to client space before
			// hit-testing. tp is null when the drop lands outside every tab rectangle, and each
			// branch below then creates a new group instead.
			Tab tp	= this.GetTabPageByPoint(this.PointToClient(new Point(e.X, e.Y)));

			//別の FTabPage から、ドラッグされた物が存在しているかをチェック
			if(e.Data.GetDataPresent(typeof(BrowserTabPage))){
				BrowserTabPage btp = (BrowserTabPage)e.Data.GetData(typeof(BrowserTabPage));
				BrowserTabControl newBtc;
				if(tp != null){
					// The source is always taken to be the selected group (oldBtc =
					// ActiveTabControl), so dropping onto the selected group tab would move a page
					// onto itself and is ignored.
					if(object.ReferenceEquals(tp, this.SelectedTab)){
						return;		// 移動先と移動元が一致
					}
					newBtc = tp.Control as BrowserTabControl;
				}else{
					// A new group is titled after the dragged page, appended at the end and not
					// activated. OpenGroup(string, ...) creates it with no pages.
					newBtc = this.OpenGroup(btp.Title, false, true);
				}
				BrowserTabControl oldBtc = this.ActiveTabControl;
				//===========================================================
				// Drag
				//===========================================================
				oldBtc.RemoveTabPageEvents(btp);
				oldBtc.TabPages.Remove(btp);
				// A group is never left empty: if the move removed its last page, a blank page is
				// inserted without activating it.
				if(0 == oldBtc.TabPages.Count){
					oldBtc.InsertTab("about:blank", false, false);
				}
				//===========================================================
				// Drop
				//===========================================================
				// 未読込状態のタブは削除する
				if(1 == newBtc.TabPages.Count){
					BrowserTabPage ntp = newBtc.TabPages[0] as BrowserTabPage;
					if(ntp.wb.LocationURL == "about:blank" || ntp.wb.LocationURL == ""){
						if(!ntp.wb.Busy && !ntp.TabLock && !ntp.isFavoritesTab){
							newBtc.RemoveAllTab();
						}
					}
				}
				// Events are attached before the page is added, so the new group receives events
				// the page raises while being added.
				newBtc.AddTabPageEvents(btp);
				newBtc.TabPages.Add(btp);
				// Both groups refresh their captions with the new page counts through
				// OnTabCountChange.
				OnTabCountChange(oldBtc, EventArgs.Empty);
				OnTabCountChange(newBtc, EventArgs.Empty);

				// 検索結果の場合は再検索しない
				if(btp.matchedFilterURL != null){
					return;
				}
				// フィルタの再検索
				FilterOption fo = newBtc.GetFilter();
				// The download flags come from the target group's filter. One extra bit is OR-ed
				// in when MetaRefresh is off, and the combined value is compared with the page's
				// DownloadControl.
				uint download = (uint)fo.Download;
				if(!(fo.MetaRefresh)){
					download |= 0x20000000u;
				}
				if(
					btp.wb.DownloadControl != download ||
					btp.wb.UserAgent != fo.UserAgent ||
					btp.wb.RegisterAsBrowser != fo.UseTarget ||
					btp.DeterPopup != fo.DeterPopup
				){
					// Only a change in download flags or user agent requires a reload. Differences
					// in UseTarget or DeterPopup are applied by FilterUpdate without reloading.
					if(btp.wb.DownloadControl != download || btp.wb.UserAgent != fo.UserAgent){
						btp.FilterUpdate(fo);
						newBtc.ReloadTab(btp);
					}else{
						btp.FilterUpdate(fo);
					}
				}
			}else if(e.Data.GetDataPresent(typeof(ArrayList))){
				//===========================================================
				// Drag
				//===========================================================
				BrowserTabControl newBtc;
				if(tp != null){
					if(object.ReferenceEquals(tp, this.SelectedTab)){
						return;		// 移動先と移動元が一致
					}
					newBtc = tp.Control as BrowserTabControl;
				}else{
					// A list dropped outside every tab goes into a new appended group titled
					// "untitled".
					newBtc = this.OpenGroup("untitled", false, true);
				}
				//===========================================================
				// Drop
				//===========================================================
				ArrayList btpList = (ArrayList)e.Data.GetData(typeof(ArrayList));

				BrowserTabControl oldBtc = this.ActiveTabControl;
				// Selection-change handling in the source group stays off while pages are removed
				// one by one, and is turned back on after the loop.
				oldBtc.DisableSelectionChangeEvent = true;

				// フィルタの再検索
				FilterOption fo = newBtc.GetFilter();
				uint download = (uint)fo.Download;
				if(!(fo.MetaRefresh)){
					download |= 0x20000000u;
				}

				for(int i=0; i<btpList.Count; i++){
					// Entries that are not BrowserTabPage are skipped.
					BrowserTabPage btp = btpList[i] as BrowserTabPage;
					if(btp != null){
						//===========================================================
						// Drag
						//===========================================================
						oldBtc.RemoveTabPageEvents(btp);
						oldBtc.TabPages.Remove(btp);
						if(0 == oldBtc.TabPages.Count){
							oldBtc.InsertTab("about:blank", false, false);
						}

						//===========================================================
						// Drop
						//===========================================================
						// 未読込状態のタブは削除する
						if(1 == newBtc.TabPages.Count){
							BrowserTabPage ntp = newBtc.TabPages[0] as BrowserTabPage;
							if(ntp.wb.LocationURL == "about:blank" || ntp.wb.LocationURL == ""){
								if(!ntp.wb.Busy && !ntp.TabLock && !ntp.isFavoritesTab){
									newBtc.RemoveAllTab();
								}
							}
						}
						newBtc.AddTabPageEvents(btp);
						newBtc.TabPages.Add(btp);

						// マルチ選択解除
						btp.MultiSelected = false;

						if(
							btp.wb.DownloadControl != download ||
							btp.wb.UserAgent != fo.UserAgent ||
							btp.wb.RegisterAsBrowser != fo.UseTarget ||
							btp.DeterPopup != fo.DeterPopup
						){
							if(btp.wb.DownloadControl != download || btp.wb.UserAgent != fo.UserAgent){
								btp.FilterUpdate(fo);
								newBtc.ReloadTab(btp);
							}else{
								btp.FilterUpdate(fo);
							}
						}
					}
				}
				oldBtc.DisableSelectionChangeEvent = false;

				OnTabCountChange(oldBtc, EventArgs.Empty);
				OnTabCountChange(newBtc, EventArgs.Empty);
			}else if(e.Data.GetDataPresent(typeof(Tab))){
				if(tp != null){
					Tab tpd = (Tab)e.Data.GetData(typeof(Tab));
					// A dropped group tab is moved from its own index to the index of the tab it
					// was dropped on. A drop outside every tab does nothing.
					MoveTab(GetTabIndex(tpd), GetTabIndex(tp));
				}
			}else if(e.Data.GetDataPresent(DataFormats.FileDrop)){
				//エクスプローラから、ドラッグされた物が存在しているかをチェック
				string[] strList = (string[])e.Data.GetData(DataFormats.FileDrop);
				//ショートカットは URL に展開しておく
				for(int i=0; i<strList.Length; i++){
					// Windows Internet Shortcut files are replaced by the URL read from them.
					// Other paths are passed on as file paths.
					if(strList[i].EndsWith(".url")){
						strList[i] = Common.GetUrlFromFile(strList[i]);
					}
				}
				if(tp != null){
					BrowserTabControl newBtc = (BrowserTabControl)tp.Control;
					// Config ActiveCommandline decides whether the inserted pages become active.
					newBtc.InsertTabs(strList, false, Config.Instance.TabOption.ActiveCommandline);
				}else{
					// 新しいグループ
					this.OpenGroup("untitled", strList, Config.Instance.TabOption.ActiveCommandline, true, true);
				}
			}else if(e.Data.GetDataPresent(DataFormats.Text)){	//URLがドロップされた
				// The text is used as a URL as it stands, with no check.
				string url = e.Data.GetData(DataFormats.Text).ToString();
				if(tp != null){
					BrowserTabControl newBtc = (BrowserTabControl)tp.Control;
					newBtc.InsertTab(url, false, Config.Instance.TabOption.ActiveCommandline);
				}else{
					// 新しいグループ
					BrowserTabControl newBtc = this.OpenGroup("untitled", false, true);
					newBtc.InsertTab(url, false, Config.Instance.TabOption.ActiveCommandline);
				}
			}else{
				// Anything not recognized is passed on to FTabControl.
				base.OnDragDrop(e);
			}
		}

		/// <summary>
		/// The effects chosen here must match the branches of OnDragDrop: Move for internal pages,
		/// lists and group tabs, Copy for files, Copy or Link for text, None otherwise.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			//別の FTabPage または Tab から、ドラッグされた物が存在しているかをチェック
			if(
				e.Data.GetDataPresent(typeof(BrowserTabPage)) ||
				e.Data.GetDataPresent(typeof(Tab)) ||
				e.Data.GetDataPresent(typeof(ArrayList))
			){
				e.Effect = DragDropEffects.Move;
			}else if(e.Data.GetDataPresent(DataFormats.FileDrop)){//エクスプローラから、ドラッグされた物が存在しているかをチェック
				e.Effect = DragDropEffects.Copy;
			}else if(e.Data.GetDataPresent(DataFormats.Text)){//URLがドロップされた
				e.Effect = DragDropEffects.Copy|DragDropEffects.Link;
			}else{
				e.Effect = DragDropEffects.None;
			}
		}

		///////////////////////////////////////////////////////////////
		// タブ操作
		///////////////////////////////////////////////////////////////
		protected override void OnClosePressed(EventArgs e)
		{
			// The strip's close button always closes the selected group, whatever tab it sits
			// near.
			this.CloseGroup(this.SelectedIndex);
		}

		/// <summary>
		/// The base handler is not called. This override alone moves focus, resumes stopped
		/// navigation and raises SelectedTabChange.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e)
		{
			//アクティブ変更禁止中か、ウィンドウが生成されていない場合は何もしない
			if(this.DisableSelectionChangeEvent || !this.IsHandleCreated){
				return;
			}

			//アクティブタブにフォーカスを渡す
			BrowserTabControl btc = this.ActiveTabControl;
			btc.SetFocusWB();

			//他のフレームを遷移中に選択したタブが中止されて正常遷移だけされないのを防止
			BrowserTabPage btp	= btc.ActiveTab;
			// A page flagged stopNavigated is reloaded once and the flag cleared, so it doesn't
			// stay on a half-loaded page after being selected.
			if(btp != null && btp.stopNavigated){
				btp.stopNavigated = false;
				btc.ReloadTab(btp);
			}

			//タブ選択変更イベント追加
			if(this.SelectedTabChange != null){
				this.SelectedTabChange.Invoke(this, e);
			}
		}

		/// <summary>
		/// The tooltip follows the hovered tab only while no button is pressed. It is reassigned
		/// only when the title differs, and cleared when the pointer is over no tab.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			if(e.Button == MouseButtons.None){
				Tab tp	= this.GetTabPageByPoint(new Point(e.X, e.Y));
				if(tp != null){
					if(this.ToolTipText != tp.Title){
						this.ToolTipText	= tp.Title;
					}
				}else{
					this.ToolTipText	= "";
				}
			}
		}
		
		#region 変更監視
		// タイトルが変更された場合の処理
		private void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent	e)
		{
			// Events from groups in the background are dropped here, so toolbars track only the
			// visible group.
			if(this.TitleChange != null && IsActive(sender)){
				this.TitleChange.Invoke(this, e);
			}
		}

		// ステータスが変更された場合の処理
		private void OnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent	e)
		{
			if(this.StatusTextChange != null && IsActive(sender)){
				this.StatusTextChange.Invoke(this, e);
			}
		}

		// コマンドが変更された場合の処理
		private void OnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent	e)
		{
			if(this.CommandStateChange != null && IsActive(sender)){
				this.CommandStateChange.Invoke(this, e);
			}
		}

		// 読み込み状態が変更されたら処理
		private void OnProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e)
		{
			if(this.ProgressChange != null && IsActive(sender)){
				this.ProgressChange.Invoke(this, e);
			}
		}

		// ロックアイコンの状態が変更されたら処理
		private void OnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e)
		{
			if(this.SetSecureLockIcon != null && IsActive(sender)){
				this.SetSecureLockIcon.Invoke(this, e);
			}
		}

		// スクリプトエラー解決後の処理
		private void OnScriptError(object sender, EventArgs e)
		{
			if(this.ScriptError != null && IsActive(sender)){
				this.ScriptError.Invoke(sender, e);
			}
		}

		// URLが変更された場合の処理
		private void OnUrlChange(object sender, EventArgs e)
		{
			if(this.UrlChange != null && IsActive(sender)){
				this.UrlChange.Invoke(this, e);
			}
		}

		// タブ選択が変更された場合の処理
		private void OnSelectedTabChange(object sender, EventArgs e)
		{
			if(this.SelectedTabChange != null && IsActive(sender)){
				this.SelectedTabChange.Invoke(this, e);
			}
		}

		// 当該スレッドを撒き戻しリストに加える
		private void OnAddClosedList(object sender, EventArgs e)
		{
			if(this.AddClosedList != null){
				this.AddClosedList.Invoke(sender, e);
			}
		}

		//スクリプトの取得完了
		private void OnUpdateScripts(object sender, EventArgs e)
		{
			if(this.UpdateScripts != null){
				this.UpdateScripts.Invoke(sender, e);
			}
		}

		// タブメニューイベント
		private void OnTabMenu(object sender, MouseEventArgs e)
		{
			if(this.TabMenu != null){
				this.TabMenu.Invoke(sender, e);
			}
		}

		// タブが閉じられた場合の処理
		private void OnTabClose(object sender, EventArgs e)
		{
			// The sender is an object array holding the inner control and then the page to close.
			// Closing a group's last page closes the whole group through CloseGroup.
			object[] objs		= sender as object[];
			BrowserTabControl btc	= objs[0] as BrowserTabControl;
			BrowserTabPage tp		= objs[1] as BrowserTabPage;
			if(1 == btc.TabPages.Count){
				this.CloseGroup(this.GetTabPage(btc));
				return;
			}
			btc.CloseTab(tp);
		}

		// タブの数が変化した場合の処理
		private void OnTabCountChange(object sender, EventArgs e)
		{
			// Rebuilds the group caption from the tab count. Example: caption "News" with 3 pages
			// gives "News [3]". A single page whose URL and CheckURL are both about:blank gives
			// just "News". A count of 0 changes nothing, since the group is being removed.
			BrowserTabControl target	= (BrowserTabControl)sender;
			int tabCount	= target.TabPages.Count;
			if(0 == tabCount){
				// 閉じる過程であり GroupTab を消すので何もしない
				return;
			}

			Tab tp	= GetTabPage(target);
			BrowserTabPage a	= target.ActiveTab;
			if(1 == target.TabPages.Count && "about:blank" == a.URL && "about:blank" == a.CheckURL){
				tp.Title	= target.GroupOption.Caption;
			}else{
				tp.Title	= target.GroupOption.Caption + " [" + tabCount.ToString() + "]";
			}
		}
		/// <summary>
		/// Matches by reference and returns null when the control belongs to no group tab here.
		/// </summary>
		private Tab GetTabPage(BrowserTabControl target)
		{
			for(int i=0; i<this.TabPages.Count; i++){
				if(object.ReferenceEquals(target, this.TabPages[i].Control)){
					return this.TabPages[i];
				}
			}
			return null;
		}

		// TabControl が ClientArea をクリックするとこのイベントは発生しない
		private void OnSetActivate(object sender, EventArgs e)
		{
			if(this.SetActivate != null){
				this.SetActivate.Invoke(sender, e);
			}
		}

		//ドキュメント表示完了（for Sync Tab Plugin）
		private void OnDocumentComplete(object sender, EventArgs e)
		{
			if(this.DocumentComplete != null){
				this.DocumentComplete.Invoke(sender, e);
			}
		}

		//ドラッグ要求のマウス判定
		private void OnElementDrag(object sender, Common.fubRequestDataEvent e)
		{
			if(this.ElementDrag != null){
				this.ElementDrag.Invoke(sender, e);
			}
		}

		//サーチエンジンアドオンの遷移先URL取得
		private void OnAddSearchProvider(object sender, Common.fubRequestDataEvent e)
		{
			if(this.AddSearchProvider != null){
				this.AddSearchProvider.Invoke(sender, e);
			}
		}

		// Throgh Left
		private void OnThroughLeft(object sender, EventArgs e)
		{
			// Raised when the inner control runs past its first page. With GroupThrough on and
			// more than one group, the previous group is preselected on its last page and then
			// made current with LeftTab. Example: three groups with 0 selected and GroupTabLoop on
			// gives target index 2. Without GroupTabLoop the move stops at the first group. When
			// GroupThrough is off, or there is only one group, TabLoop alone wraps inside the
			// group.
			if(Config.Instance.GroupTabOption.GroupThrough && 1 < this.TabPages.Count){
				BrowserTabControl target;
				if(this.SelectedIndex == 0){
					if(Config.Instance.GroupTabOption.GroupTabLoop){
						target	= GetTabControl(this.TabPages.Count-1);
					}else{
						return;
					}
				}else{
					target	= GetTabControl(this.SelectedIndex-1);
				}
				target.SelectedIndex	= target.TabPages.Count-1;
				this.LeftTab();
			}else if(Config.Instance.TabOption.TabLoop){
				this.ActiveTabControl.SelectedIndex	= this.ActiveTabControl.TabPages.Count-1;
			}
		}

		// Throgh Right
		private void OnThroughRight(object sender, EventArgs e)
		{
			// Mirror of OnThroughLeft: past the last page, the next group is entered on its first
			// page, wrapping from the last group to group 0 when GroupTabLoop is on.
			if(Config.Instance.GroupTabOption.GroupThrough && 1 < this.TabPages.Count){
				BrowserTabControl target;
				if(this.TabPages.Count-1 == this.SelectedIndex){
					if(Config.Instance.GroupTabOption.GroupTabLoop){
						target	= GetTabControl(0);
					}else{
						return;
					}
				}else{
					target	= GetTabControl(this.SelectedIndex+1);
				}
				target.SelectedIndex	= 0;
				this.RightTab();
			}else if(Config.Instance.TabOption.TabLoop){
				this.ActiveTabControl.SelectedIndex	= 0;
			}
		}

		// イベントのアクティブチェック
		private bool IsActive(object sender)
		{
			// Compares the sender with the selected group's control by reference, and so assumes a
			// group is selected.
			BrowserTabControl target = (BrowserTabControl)this.SelectedTab.Control;
			if(object.ReferenceEquals(target, sender)){
				return true;
			}
			return false;
		}
		#endregion
		
		/////////////////////////////////////////////////
		// グループ設定
		/////////////////////////////////////////////////
		public GroupOption GetGroupOption(int index)
		{
			// A page without a BrowserTabControl yields a new default GroupOption rather than
			// null.
			BrowserTabControl btc = this.TabPages[index].Control as BrowserTabControl;
			if(btc == null){
				return new GroupOption();
			}
			return btc.GroupOption;
		}

		public void SetGroupOption(int index, GroupOption groupOption)
		{
			// The caller's object is changed in place: the caption is trimmed, and an empty result
			// becomes "untitled" before being stored and shown through OnTabCountChange.
			groupOption.Caption = groupOption.Caption.Trim();
			if(Common.IsNull(groupOption.Caption)){
				groupOption.Caption = "untitled";
			}
			BrowserTabControl btc = this.TabPages[index].Control as BrowserTabControl;
			if(btc != null){
				btc.GroupOption = groupOption;
				OnTabCountChange(btc, EventArgs.Empty);
			}
		}

		/////////////////////////////////////////////////
		// active tab control
		/////////////////////////////////////////////////
		public BrowserTabControl ActiveTabControl
		{
			get
			{
				// Null when no group is selected. ActiveTab and the members built on it depend on
				// this.
				if(this.SelectedTab == null){
					return null;
				}
				return this.SelectedTab.Control as BrowserTabControl;
			}
		}
		public BrowserTabControl GetTabControl(int index)
		{
			return this.TabPages[index].Control as BrowserTabControl;
		}

		/////////////////////////////////////////////////
		// active tab
		/////////////////////////////////////////////////
		public BrowserTabPage ActiveTab
		{
			get
			{
				if(this.ActiveTabControl == null){
					return null;
				}
				return this.ActiveTabControl.ActiveTab;
			}
		}

		/////////////////////////////////////////////////
		// active document body
		/////////////////////////////////////////////////
		public fubhtml.IHTMLDocument2 ActiveDocument
		{
			get
			{
				// Unlike ActiveFrameDocument, this returns the top-level document of the active
				// page, and it assumes a page is active.
				return this.ActiveTab.getDocument();
			}
		}

		/////////////////////////////////////////////////
		// active document
		/////////////////////////////////////////////////
		public fubhtml.IHTMLDocument2 ActiveFrameDocument
		{
			get
			{
				return this.ActiveTabControl.ActiveFrameDocument;
			}
		}

		/////////////////////////////////////////////////
		// TabControl 作成
		/////////////////////////////////////////////////
		public BrowserTabControl CreateBrowserTabControl()
		{
			// Builds an inner control with every event routed to this class's handlers and docked
			// to fill its Tab. Callers must still wrap it in a Tab and add it to TabPages.
			// DocumentComplete is subscribed only when Config reports the Sync Tab plugin.
			BrowserTabControl btc = new BrowserTabControl();
			btc.TitleChange			+= new DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			btc.StatusTextChange	+= new DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			btc.CommandStateChange	+= new DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			btc.ProgressChange		+= new DWebBrowserEvents2_ProgressChangeEventHandler(OnProgressChange);
			btc.SetSecureLockIcon	+= new DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			btc.ScriptError			+= new EventHandler(OnScriptError);
			btc.UpdateScripts		+= new EventHandler(OnUpdateScripts);
			btc.AddSearchProvider	+= new Common.fubRequestDataEventHandler(OnAddSearchProvider);
			btc.UrlChange			+= new EventHandler(OnUrlChange);
			btc.SelectedTabChange	+= new EventHandler(OnSelectedTabChange);
			btc.AddClosedList		+= new EventHandler(OnAddClosedList);
			btc.TabMenu				+= new MouseEventHandler(OnTabMenu);
			btc.TabClose			+= new EventHandler(OnTabClose);
			btc.TabCountChange		+= new EventHandler(OnTabCountChange);
			btc.SetActivate			+= new EventHandler(OnSetActivate);
			if(Config.Instance.SyncTabPluginExists){
				btc.DocumentComplete	+= new EventHandler(OnDocumentComplete);
			}
			btc.ElementDrag			+= new Common.fubRequestDataEventHandler(OnElementDrag);
			btc.ThroughLeft			+= new EventHandler(OnThroughLeft);
			btc.ThroughRight		+= new EventHandler(OnThroughRight);
			btc.Dock				= DockStyle.Fill;
			return btc;
		}

		/////////////////////////////////////////////////
		// グループを閉じる
		/////////////////////////////////////////////////
		public void CloseGroup(int index)
		{
			// Resolves the index to its Tab and defers to CloseGroup(Tab).
			CloseGroup(TabPages[index]);		// Tab でインデックスを指定する
		}

		public void CloseGroup(Tab tp)
		{
			// Three outcomes: a Fixed group only loses its pages and stays open, the sole group is
			// emptied and retitled "untitled", and any other group is removed. Focus then goes to
			// the browser of whichever group is active.
			BrowserTabControl btc = tp.Control as BrowserTabControl;
			if(btc.GroupOption.Fixed){
				btc.CloseAllTab();
			}else if(1 == this.TabPages.Count){
				// 最後の１つは削除せず初期化
				btc.CloseAllTab();
				this.SelectedTab.Title	= "untitled";
			}else{
				//===========================================================
				// 次のグループを選択状態に遷移
				//===========================================================
				if(tp.Selected){
					// 新しいタブを左横にする
					if(Config.Instance.TabOption.ActiveLeftTab){
						if(this.SelectedIndex != 0){
							this.SelectedIndex--;
						}
					}else{
						if(this.SelectedIndex < TabPages.Count-1){
							this.SelectedIndex++;
						}else{
							this.SelectedIndex--;
						}
					}
				}

				//===========================================================
				// グループを削除
				//===========================================================
				btc.CloseAllTab();
				// ファイル削除
				try{
					// The group's auto-saved data and HTML files are named by its GroupOption and
					// kept under the config log folder.
					string fpath = Config.Instance.ConfigFilePath + "\\log\\";		// 除くとアクセス不可能な場合があるので注意
					if(!Common.IsNull(fpath + btc.GroupOption.AutoDataName) && File.Exists(fpath + btc.GroupOption.AutoDataName)){
						File.Delete(fpath + btc.GroupOption.AutoDataName);
					}
					if(!Common.IsNull(fpath + btc.GroupOption.AutoHTMLName) && File.Exists(fpath + btc.GroupOption.AutoHTMLName)){
						File.Delete(fpath + btc.GroupOption.AutoHTMLName);
					}
				}catch{
					// アクセス不可能な場合は無視する
				}
				// The Tab is disposed after removal, and the remaining groups are then saved with
				// both URLs and group options.
				this.TabPages.Remove(tp);
				tp.Dispose();
				// ファイル保存
				this.SaveRestoreData(true, true);
			}
			this.ActiveTabControl.SetFocusWB();
		}

		/////////////////////////////////////////////////
		// タブを閉じる
		/////////////////////////////////////////////////
		// アクティブタブを閉じるショートカット用
		public void CloseTab()
		{
			// Closing the only page of the selected group closes the group instead, matching
			// OnTabClose.
			BrowserTabControl btc = this.SelectedTab.Control as BrowserTabControl;
			if(1 == btc.TabPages.Count){
				CloseGroup(this.SelectedIndex);
			}else{
				btc.CloseTab();
			}
		}
		public void CloseTab(BrowserTabPage tp)
		{
			if(tp == null){
				return;
			}
			BrowserTabControl btc = this.SelectedTab.Control as BrowserTabControl;
			if(1 == btc.TabPages.Count){
				CloseGroup(this.SelectedIndex);
			}else{
				btc.CloseTab(tp);
			}
		}
		public void CloseTab(int index)
		{
			BrowserTabControl btc = this.SelectedTab.Control as BrowserTabControl;
			if(1 == btc.TabPages.Count){
				CloseGroup(this.SelectedIndex);
			}else{
				btc.CloseTab(index);
			}
		}

		/////////////////////////////////////////////////
		// 空のグループを新規に開く
		/////////////////////////////////////////////////
		public BrowserTabControl OpenBlankGroup(string title, bool bActive, bool bAdd)
		{
			// bAdd appends the group. Otherwise it goes right after the selected group. Only group
			// data is saved (bChangeURL false), since the one blank page adds no URL.
			BrowserTabControl btc	= this.CreateBrowserTabControl();
			btc.GroupCaption		= title;

			Tab tp = new Tab(title, btc);
			if(bAdd){
				this.TabPages.Add(tp);
			}else{
				this.TabPages.Insert(this.SelectedIndex+1, tp);
			}
			btc.InsertTab("about:blank", false, false);
			if(bActive){
				tp.Selected = true;
			}
			this.SaveRestoreData(false, true);
			return btc;
		}

		/////////////////////////////////////////////////
		// 空のグループを新規に開く
		/////////////////////////////////////////////////
		public BrowserTabControl OpenGroup(GroupOption go, bool bActive, bool bAdd)
		{
			// The group takes the given options but starts with no pages. Callers add them.
			BrowserTabControl btc	= this.CreateBrowserTabControl();
			btc.GroupOption			= go;
			btc.GroupCaption		= go.Caption;

			Tab tp = new Tab(go.Caption, btc);
			if(bAdd){
				this.TabPages.Add(tp);
			}else{
				this.TabPages.Insert(this.SelectedIndex+1, tp);
			}
			if(bActive){
				tp.Selected = true;
			}
			this.SaveRestoreData(false, true);
			return btc;
		}

		/// <summary>
		/// Like OpenBlankGroup but with no blank page. Drag and drop depends on the empty start to
		/// skip its blank-page removal.
		/// </summary>
		public BrowserTabControl OpenGroup(string title, bool bActive, bool bAdd)
		{
			BrowserTabControl btc	= this.CreateBrowserTabControl();
			btc.GroupCaption		= title;

			Tab tp = new Tab(title, btc);
			if(bAdd){
				this.TabPages.Add(tp);
			}else{
				this.TabPages.Insert(this.SelectedIndex+1, tp);
			}
			if(bActive){
				tp.Selected = true;
			}
			this.SaveRestoreData(false, true);
			return btc;
		}
		public BrowserTabControl OpenGroup(string title, string[] urls, bool bActive, bool bNew, bool bAdd)
		{
			return this.OpenGroup(title, urls, bActive, bNew, bAdd, null);
		}
		public BrowserTabControl OpenGroup(string title, string[] urls, bool bActive, bool bNew, bool bAdd, string referrer)
		{
			// Unless bNew is set, a single group that is not Fixed and holds one idle, unlocked,
			// non-favorites blank page is reused instead of creating a group. It takes the title
			// only while its caption is still "untitled".
			if(this.TabPages.Count == 1 && bNew == false){
				BrowserTabControl btc		= this.ActiveTabControl;
				if(!btc.GroupOption.Fixed && btc.TabPages.Count < 2){		// Gropu OPtion Lock チェック
					BrowserTabPage tp	= this.ActiveTab;
					CWebBrowser wb		= tp.wb;
					if(wb.LocationURL == "about:blank" || wb.LocationURL == ""){
						if(!wb.Busy && !tp.TabLock && !tp.isFavoritesTab){		// TabLock チェック
							if("untitled" == btc.GroupOption.Caption){
								GroupOption go	= GetGroupOption(0);
								go.Caption		= title;
								this.SetGroupOption(0, go);
							}
							btc.InsertTabs(urls, false, false, referrer, false);
							return btc;
						}
					}
				}
			}
			BrowserTabControl btcn	= this.CreateBrowserTabControl();
			btcn.GroupCaption		= title;

			Tab tpn = new Tab(title, btcn);
			if(bAdd){
				this.TabPages.Add(tpn);
			}else{
				this.TabPages.Insert(this.SelectedIndex+1, tpn);
			}
			// さっさと BrowserTabControl にインスタンスを追加しておかないとイベントでの不具合発生
			btcn.InsertTabs(urls, false, false, referrer, false);
			if(bActive){
				tpn.Selected = true;
			}
			this.SaveRestoreData(false, true);
			return btcn;
		}

		public BrowserTabControl OpenGroupFromList(string title, string filePath, bool bActive, bool bAdd)
		{
			// Same reuse rule as OpenGroup, without a bNew override or a favorites check. On reuse
			// it renames the Tab title only, not the GroupOption caption.
			if(this.TabPages.Count == 1){
				BrowserTabControl btc		= this.ActiveTabControl;
				if(!btc.GroupOption.Fixed && btc.TabPages.Count < 2){		// Gropu OPtion Lock チェック
					BrowserTabPage tp	= this.ActiveTab;
					CWebBrowser wb		= tp.wb;
					if(wb.LocationURL == "about:blank" || wb.LocationURL == ""){
						if(!wb.Busy && !tp.TabLock){							// TabLock チェック
							btc.OpenUrlList(filePath);
							if("untitled" == this.SelectedTab.Title){
								this.SelectedTab.Title	= title;
							}
							return btc;
						}
					}
				}
			}
			BrowserTabControl btcn	= this.CreateBrowserTabControl();
			btcn.GroupCaption		= title;

			Tab tpn = new Tab(title, btcn);
			if(bAdd){
				this.TabPages.Add(tpn);
			}else{
				this.TabPages.Insert(this.SelectedIndex+1, tpn);
			}
			// さっさと BrowserTabControl にインスタンスを追加しておかないとイベントでの不具合発生
			btcn.OpenUrlList(filePath);

			if(bActive){
				tpn.Selected = true;
			}
			this.SaveRestoreData(false, true);
			return btcn;
		}

		/////////////////////////////////////////////////
		// 選択文字列取得
		/////////////////////////////////////////////////
		public string GetSelectedText()
		{
			// The selection is read from the active frame's document, not from the top-level page.
			return HtmlFunctions.GetSelectedText(this.ActiveFrameDocument);
		}

		/////////////////////////////////////////////////
		// ページ内検索ハイライト
		/////////////////////////////////////////////////
		public int HighlightKeyword(string key)
		{
			// ハイライト解除
			if(Common.IsNull(key)){
				HtmlFunctions.ClearHighlight(this.ActiveDocument);
				return 0;
			}

			int hit = HtmlFunctions.HighlightKeyword(this.ActiveDocument, key);

			return hit;
		}

		/////////////////////////////////////////////////
		// ページ内ジャンプ検索
		/////////////////////////////////////////////////
		public bool PageSearch(string key, bool next, bool silent)
		{
			// Page searches run on the active frame's document. The silent flag is passed on as
			// given.
			return HtmlFunctions.PageSearch(this.ActiveFrameDocument, key, next, silent);
		}
		public bool PageSearch(string key, bool next)
		{
			return HtmlFunctions.PageSearch(this.ActiveFrameDocument, key, next);
		}

		/////////////////////////////////////////////////
		// インクリメンタル検索
		/////////////////////////////////////////////////
		public bool IncrementalSearch(string query)
		{
			return HtmlFunctions.IncrementalSearch(this.ActiveFrameDocument, query);
		}
		public bool IncrementalSearch(string query, bool next)
		{
			return HtmlFunctions.IncrementalSearch(this.ActiveFrameDocument, query, next);
		}
		public bool IncrementalSearch(string query, bool next, bool silent)
		{
			return HtmlFunctions.IncrementalSearch(this.ActiveFrameDocument, query, next, silent);
		}

		/////////////////////////////////////////////////
		// インクリメンタルリンク検索
		/////////////////////////////////////////////////
		public bool IncrementalLinkSearch(string query)
		{
			return HtmlFunctions.IncrementalLinkSearch(this.ActiveFrameDocument, query);
		}
		public bool IncrementalLinkSearch(string query, bool next)
		{
			return HtmlFunctions.IncrementalLinkSearch(this.ActiveFrameDocument, query, next);
		}
		public bool IncrementalLinkSearch(string query, bool next, bool silent)
		{
			return HtmlFunctions.IncrementalLinkSearch(this.ActiveFrameDocument, query, next, silent);
		}

		/////////////////////////////////////////////////
		// 選択リンクURL or ドキュメント URL 取得
		/////////////////////////////////////////////////
		public string GetActiveURL()
		{
			// Returns null when no frame document exists. Otherwise it returns the focused link's
			// URL or the document URL, as HtmlFunctions decides.
			IHTMLDocument2 doc	= this.ActiveFrameDocument;
			if(doc == null){
				return null;
			}
			return HtmlFunctions.GetUrlFromFocus(doc);
		}

		/////////////////////////////////////////////////
		// Pointからタブを検索
		/////////////////////////////////////////////////
		private Tab GetTabPageByPoint(Point pt)
		{
			// _tabRects is indexed in step with TabPages, and the first rectangle containing the
			// point wins.
			for(int i=0; i<this.TabPages.Count; i++){
				if(((Rectangle)this._tabRects[i]).Contains(pt)){
					return this.TabPages[i];
				}
			}
			return null;
		}

		////////////////////////////////////////////////////////////////
		// グループ自動保存
		//	bChangeURL	: URL が変化しないなら保存しない
		//	bChangeGroup: グループが変化しないなら保存しない
		////////////////////////////////////////////////////////////////
		internal void SaveRestoreData(bool bChangeURL, bool bChangeGroup)
		{
			// Does nothing unless the ActiveBackup option is on. The config folder is created when
			// missing.
			if(!Config.Instance.StartupOption.ActiveBackup){
				return;
			}
			// フォルダチェック
			string fpath	= Config.Instance.ConfigFilePath;
			if(!Directory.Exists(fpath)){
				Directory.CreateDirectory(fpath);
			}
			fpath	+= "\\restore.dat";
			// 保存処理
			if(_groupMode){
				CGroupOption cGroupOption	= null;
				GroupOption[] gos			= null;
				if(bChangeGroup){
					cGroupOption	= new CGroupOption(Config.Instance.ConfigFilePath + "\\group.xml");
					gos				= new GroupOption[this.TabPages.Count];
				}
				// Each group writes its URLs to the same restore.dat. AddUrlList gets false for
				// group 0 and true for every later group. With bChangeGroup set, all GroupOptions
				// are collected in tab order and written to group.xml.
				for(int i=0; i<TabPages.Count; i++){
					BrowserTabControl btc	= this.GetTabControl(i);
					if(bChangeGroup){
						gos[i]	= btc.GroupOption;
					}
					if(bChangeURL){
						btc.AddUrlList(fpath, (0<i));
					}
				}
				if(bChangeGroup){
					cGroupOption.SaveGroupOption(gos, false);
				}
			}else{
				// Outside group mode only the active inner control is saved, and the bChangeURL
				// and bChangeGroup flags are not consulted.
				ActiveTabControl.SaveUrlList(fpath);
			}
		}

		////////////////////////////////////////////////////////////////
		// グループ再開用の保存
		////////////////////////////////////////////////////////////////
		internal void SaveResumeData()
		{
			// フォルダチェック
			string fpath	= Config.Instance.ConfigFilePath;
			if(!Directory.Exists(fpath)){
				Directory.CreateDirectory(fpath);
			}
			fpath	+= "\\resume.dat";
			// 保存処理
			if(_groupMode){
				CGroupOption cGroupOption	= null;
				GroupOption[] gos			= null;
				cGroupOption	= new CGroupOption(Config.Instance.ConfigFilePath + "\\group.xml");
				gos				= new GroupOption[this.TabPages.Count];
				for(int i=0; i<TabPages.Count; i++){
					BrowserTabControl btc	= this.GetTabControl(i);
					gos[i]	= btc.GroupOption;
					btc.AddUrlList(fpath, (0<i));
				}
				cGroupOption.SaveGroupOption(gos, false);
			}else{
				ActiveTabControl.SaveUrlList(fpath);
			}
		}
	}
}
