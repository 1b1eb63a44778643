/*
 * Builds and wires the browser's main window. The constructor picks a profile folder, reads Config
 * and a few Internet Explorer registry values, and turns on per-process WebBrowser features. It
 * then creates the toolbars, filter bar, rebar, group tab control, hidden script browser,
 * favorites bar and explorer bar, and subscribes handlers to their events. The order matters:
 * Config must be read before the icons, folders and bars that use its options, and LoadPlugins
 * must run before the mouse-hook check. The status helpers copy text into the window title when
 * the status bar is hidden, and OnGetUnsafeObjects finds a tab's document from a
 * "tabID_windowHash" label.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using callaLio;

namespace fub
{
	/// <summary>
	/// MainForm の概略説明です。
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		private int					HK_ID = 0x006F;

		/// <summary>
		/// These feature and flag values are passed to CoInternetSetFeatureEnabled in the
		/// constructor, and SET_FEATURE_ON_PROCESS limits each change to this process.
		/// </summary>
		private const int			FEATURE_TABBED_BROWSING = 19;

		private const int			FEATURE_MIME_SNIFFING = 3;

		private const int			FEATURE_FEEDS = 26;

		private const int			SET_FEATURE_ON_PROCESS = 2;

		private int					m_ContextIndex = -1;

		private string				m_LastWord = "";

		/// <summary>
		/// Although readonly, this is reassigned in the constructor from the IE "Start Page"
		/// registry value, and it falls back to about:blank when that value is missing or empty.
		/// </summary>
		private readonly string		startPage = "about:blank";

		private bool				_ClosedURLEmpty = true;

		private string				_searchKeyword = "";

		private string				_lastQuery = "";

		private ArrayList			_favoritesList = new ArrayList();

		private string				_hahKey = "";

		private int btnBackIndex = -1;
		private int btnForwardIndex = -1;
		private int btnNewIndex = -1;

		public MainForm()
		{
			// Double-buffered user painting is switched on before InitializeComponent, so every
			// control built after it draws under these styles.
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer,
				true);
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// The DDE listener answers window-list and window-info requests through these two
			// handlers, and Dispose releases it.
			ddeListener					= new DDEListener();
			ddeListener.WWW_ListWindows	+= new WWW_ListWindowsHandler(ddeListener_WWW_ListWindows);
			ddeListener.WWW_GetWindowInfo += new WWW_GetWindowInfoHandler(ddeListener_WWW_GetWindowInfo);

			// ユーザー設定読み込み
			string profile = "";
			// Without a config.xml next to the executable, the profile is the "default" folder if
			// it exists, otherwise the Windows user name, and "default" again if that name is
			// empty. A user name X gives StartupPath\X, while an existing config.xml leaves
			// profile empty, so the startup folder itself is used.
			if (!File.Exists(Application.StartupPath +"\\config.xml"))
			{
				if (System.IO.Directory.Exists(Application.StartupPath +"\\default"))
				{
					profile = "default";
				}
				else
				{
					profile = System.Environment.UserName;
				}
				if (Common.IsNull(profile))
				{
					profile = "default";
				}
				profile = "\\" + profile;
			}
			// ConfigFilePath must be set before Read, because every later path (icons, urllist,
			// log, Scripts, Favorites, filter.xml) is built from it.
			Config.Instance.ConfigFilePath	= Application.StartupPath + profile;
			Config.Instance.Read();
			niTray.Visible = (0!=Config.Instance.GeneralOption.TaskTray);

			_groupMode = Config.Instance.GroupTabOption.UseGroupTab;

			// ツールバー等の画像ファイルを読み込む
			try
			{
				// If the images fail to load, the user sees an error box and a bare Exception is
				// thrown, so the form is never built without its icons.
				icons = new IconImages(Config.Instance.ConfigFilePath);
			}
			catch (Exception ex)
			{
				MessageBox.Show("ツールバー等の画像ファイルの読み込みに失敗しました。\r\n\r\n" + ex.Message,
								"エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new Exception();
			}

			listFolder		= Config.Instance.ConfigFilePath + @"\urllist\";
			logFolder		= Config.Instance.ConfigFilePath + @"\log\";
			scriptFolder	= Config.Instance.ConfigFilePath + @"\Scripts\";
			// A Favorites folder inside the profile takes the place of the user's shell Favorites
			// folder.
			if (System.IO.Directory.Exists(Config.Instance.ConfigFilePath + @"\Favorites"))
			{
				favoritesFolder = Config.Instance.ConfigFilePath + @"\Favorites";
			}
			else
			{
				favoritesFolder = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
			}
			using (Microsoft.Win32.RegistryKey noInt = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Toolbar"))
			{
				if(noInt != null){
					// The links folder name comes from the IE Toolbar key, with "リンク" as the
					// default. linksFolderName keeps the bare name, and linksFolder is then made
					// into a full path under favoritesFolder.
					linksFolder = noInt.GetValue("LinksFolderName", "リンク") as string;
					noInt.Close();
				}
			}
						if (Common.IsNull(linksFolder)) { linksFolder = "リンク"; }
			linksFolderName = linksFolder;
			linksFolder		= favoritesFolder + @"\" + linksFolder;

			using (Microsoft.Win32.RegistryKey noInt = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main"))
			{
				if(noInt != null){
					startPage = noInt.GetValue("Start Page", "about:blank") as string;
					try
					{
						// The cast throws if UseThemes is missing or is not a DWORD, and the empty
						// catch then keeps the UseTheme value read from config. Only a stored 0
						// turns themes off.
						if (0 == (int)noInt.GetValue("UseThemes"))
						{
							Config.Instance.UseTheme = false;
						}
					}
					catch { }
					noInt.Close();
				}
			}
			if (Common.IsNull(startPage)) { startPage = "about:blank"; }

			if (Config.Instance.GeneralOption.ShortTitle)
			{
				// Caption is added after a page title to form the window text, as SetStatusText
				// does with ActiveTab.Title + Caption.
				Caption = " - fub";
			}
			else
			{
				Caption = " - fuckin obmetia browser";
			}

			LoadScripts();

			sbMain.Font		= SystemInformation.MenuFont;
			// Without visual styles, the status bar gets a fixed height of 20.
			if (!callaLio.VisualStyleAPI.EnableTheme) { sbMain.Height = 20; }
			sbMain.Visible	= Config.Instance.ViewSetting.StatusBar;

			reBar = new ReBar();



			//アイコン設定
			if (File.Exists(Application.StartupPath + "\\fub.ico"))
			{
				try { this.Icon = new Icon(Application.StartupPath + "\\fub.ico"); }catch{}
			}
			
			OperatingSystem os = Environment.OSVersion;
			if (os.Platform == PlatformID.Win32NT)
			{
				// This branch runs only on NT newer than 5.0. For example, 5.1 passes (5 == 5 and
				// 1 > 0) and 5.0 does not. On major version 6 or later, the links folder becomes
				// "Links" under favorites, and the display name is fixed.
				if (5 < os.Version.Major || (5 == os.Version.Major && 0 < os.Version.Minor))
				{
					if (6 <= os.Version.Major)
					{
						linksFolder			= "Links";
						linksFolderName		= "リンク";
						linksFolder = favoritesFolder + @"\" + linksFolder;
					}
					niTray.Icon				= new Icon(this.Icon, 16,16);
					try
					{
						// overIE7 becomes true only when the tabbed-browsing call returns 0
						// (S_OK). The catch also swallows failures of the MIME-sniffing and feeds
						// calls, which leaves overIE7 at its earlier value.
						Config.Instance.overIE7	= (0 == Win32API.CoInternetSetFeatureEnabled(FEATURE_TABBED_BROWSING, SET_FEATURE_ON_PROCESS, true));
						Win32API.CoInternetSetFeatureEnabled(FEATURE_MIME_SNIFFING, SET_FEATURE_ON_PROCESS, true);
						Win32API.CoInternetSetFeatureEnabled(FEATURE_FEEDS, SET_FEATURE_ON_PROCESS, true);
					}
					catch{}
				}
			}

			tbMain				= new CommandBar(CommandBarStyle.ToolBar);
			tbLink				= new CommandBar(CommandBarStyle.LinkBar);
			tbLink.FileDrop		+= new DragEventHandler(tbLink_FileDrop);
			cmdbarMenu			= new CommandBar();
			// LoadPlugins runs before mouseHookPlugin is tested, so the MouseHook handler is
			// attached only if plugin loading set that field.
			LoadPlugins();
			tbMain.MenuPopup	+= new EventHandler(OnMenuPopup);
			tbMain.WheelClick	+= new System.ComponentModel.CancelEventHandler(OnWheelClick);
			if (mouseHookPlugin != null)
			{
				tbMain.MouseHook	+= new CommandBar.MouseHookEventHandler(OnMouseHook);
			}
			tbMain.CheckInput	+= new System.Windows.Forms.KeyEventHandler(OnCheckInput);
			tbMain.CheckFocus	+= new System.Windows.Forms.KeyEventHandler(OnCheckFocus);
			// Both bars stay in Updating mode while the toolbar settings, favorites and menu load,
			// and are switched back below.
			tbMain.Updating		= tbLink.Updating = true;
			LoadToolBarSetting();

			tbAddress						= new AddressBar(Config.Instance.AddressBarOption.UseAutoComplete, icons.Go);
			tbAddress.EnterPressed			+= new EventHandler(OnEnterPressed);
			tbAddress.CtrlEnterPressed		+= new EventHandler(OnCtrlEnterPressed);
			tbAddress.ShiftEnterPressed		+= new EventHandler(OnShiftEnterPressed);
			tbAddress.CtrlShiftEnterPressed	+= new EventHandler(OnCtrlShiftEnterPressed);
			tbAddress.URLDragStart			+= new EventHandler(OnURLDragStart);
			tbAddress.GoButtonRightClicked	+= new MouseEventHandler(OnGoButtonRightClicked);
			tbAddress.pnlAddress.BackgroundImage	= icons.URL;
			tbAddress.GoButtonVisible				= Config.Instance.ViewSetting.GoButton;
			tbFilter			= new CommandBar(CommandBarStyle.FilterBar);

			
			// The filter bar gets one checkable item per FilterOption read from filter.xml, and
			// each item's Memo holds its option. If LoadFilterOption returns null, a single
			// default "filter" item is built, so index 0 below still points at an item.
			CFilterOption filterOption = new CFilterOption(Config.Instance.ConfigFilePath + @"\filter.xml");
			FilterOption[] filterOptions = filterOption.LoadFilterOption();
			CommandBarItem filterItem;
			if (filterOptions != null)
			{
				for(int d=0;d<filterOptions.Length;d++)
				{
					filterItem			= new CommandBarItem(filterOptions[d].Caption,
						new EventHandler(Filter_Click),
						new MouseEventHandler(Filter_WheelClick),
						new MouseEventHandler(Filter_RightClick));
					filterItem.Memo		= filterOptions[d];
					tbFilter.Items.Add(filterItem);
				}

			}
			else
			{
				FilterOption dummyFilter				= new FilterOption();
				dummyFilter.Urls						= null;
				dummyFilter.Caption						= "filter";
				dummyFilter.RequestOpen					= false;
				dummyFilter.MetaRefresh					= true;
				dummyFilter.UseTarget					= true;
				dummyFilter.AlwaysLock					= false;
				dummyFilter.DeterPopup					= 0;
				dummyFilter.Download					= (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
				dummyFilter.UserAgent					= "";
				filterItem				= new CommandBarItem(dummyFilter.Caption,
					new EventHandler(Filter_Click),
					new MouseEventHandler(Filter_WheelClick),
					new MouseEventHandler(Filter_RightClick));
				filterItem.Memo			= dummyFilter;
				tbFilter.Items.Add(filterItem);
			}

			int index = 0;
			// The saved filter number is used only when it is below the item count. For example, a
			// saved 3 with only 2 items keeps index 0.
			if (Config.Instance.FilterOption.RestoreActiveFilter)
			{
				if (Config.Instance.ViewSetting.ActiveFilterNo < tbFilter.Items.Count)
				{
					index = Config.Instance.ViewSetting.ActiveFilterNo;
				}
			}
			// The chosen item's Memo becomes the current filter, and that item is shown as
			// checked.
			CurrentFilter.Filter				= (FilterOption)tbFilter.Items[index].Memo;
			tbFilter.Items[index].Checked		= true;

			CreateRebar();
			
			reBar.Resize += new EventHandler(OnRebarResize);
			pnlRebar.Controls.Add(reBar);

			// ブラウザタブコントロール

			groupTab = new GroupTabControl();
			groupTab.Dock						= System.Windows.Forms.DockStyle.Fill;
			groupTab.TitleChange				+= new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			groupTab.StatusTextChange			+= new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			groupTab.CommandStateChange			+= new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			groupTab.ProgressChange				+= new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(OnProgressChange);
			groupTab.SetSecureLockIcon			+= new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			groupTab.SetActivate				+= new System.EventHandler(OnSetActivate);
			// DocumentComplete is handled only when a sync-tab plugin exists.
			if (Config.Instance.SyncTabPluginExists)
			{
				groupTab.DocumentComplete += new System.EventHandler(OnDocumentComplete);
			}
			groupTab.ElementDrag				+= new Common.fubRequestDataEventHandler(OnElementDrag);
			groupTab.ScriptError				+= new EventHandler(OnScriptError);
			groupTab.UpdateScripts				+= new EventHandler(OnUpdateScripts);
			groupTab.AddSearchProvider			+= new Common.fubRequestDataEventHandler(OnAddSearchProvider);
			groupTab.UrlChange					+= new EventHandler(OnUrlChange);
			groupTab.SelectedTabChange			+= new EventHandler(OnSelectedTabChange);
			groupTab.AddClosedList				+= new EventHandler(OnAddClosedList);
			groupTab.TabMenu					+= new MouseEventHandler(OnTabMenu);
			groupTab.TabList					+= new MouseEventHandler(OnTabList);
			groupTab.Customize					+= new EventHandler(OnCustomize);
			this.pnlMain.Controls.Add(groupTab);

			// The script browser is hidden: it has zero size and no tab stop. BeginInit/EndInit
			// bracket its event and property setup while it is added to pnlMain, and the
			// drop-target and browser registration flags are set only after EndInit.
			Config.Instance.wbScript = new CWebBrowser(true);
			((System.ComponentModel.ISupportInitialize)(Config.Instance.wbScript)).BeginInit();
			Config.Instance.wbScript.StatusTextChange	+= new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(OnScriptStatusTextChange);
			Config.Instance.wbScript.ScriptError		+= new EventHandler(OnUserScriptError);
			Config.Instance.wbScript.GetUnsafeObjects	+= new Common.fubRequestDataEventHandler(OnGetUnsafeObjects);
			Config.Instance.wbScript.TabStop			= false;
			Config.Instance.wbScript.Size				= new System.Drawing.Size(0, 0);
			this.pnlMain.Controls.Add(Config.Instance.wbScript);
			((System.ComponentModel.ISupportInitialize)(Config.Instance.wbScript)).EndInit();
			Config.Instance.wbScript.RegisterAsDropTarget	= false;
			Config.Instance.wbScript.RegisterAsBrowser		= false;
			Config.Instance.wbScript.Initialize();

			HtmlFunctions.AllClearSecureScript();

			// The favorites bar's open, add, remove and rename events go to this form, and
			// ReloadFavorites(true) fills it before the menu is built.
			_FavoritesBar = new FavoritesBar(favoritesFolder);
			_FavoritesBar.OpenItem				+= new Common.fubOpenItemEventHandler(OnOpenItem);
			_FavoritesBar.StatusTextChange		+= new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			_FavoritesBar.AddFavoritesItem		+= new Common.fubRequestDataEventHandler(OnAddFavoritesItem);
			_FavoritesBar.RemoveFavoritesItem	+= new Common.fubRequestDataEventHandler(OnRemoveFavoritesItem);
			_FavoritesBar.RenameFavoritesItem	+= new Common.fubRequestDataEventHandler(OnRenameFavoritesItem);
			ReloadFavorites(true);
			LoadMenu(btnMenu);
			tbMain.Updating						= false;
			tbLink.Updating						= false;

			pnlExplorer.Width = Config.Instance.ViewSetting.ExplorerBarWidth;
			// On the right side, both the explorer panel and its splitter dock right so they keep
			// their order.
			if (Config.Instance.GeneralOption.RightSideExplorerBar)
			{
				pnlExplorer.Dock					= System.Windows.Forms.DockStyle.Right;
				spMain.Dock							= System.Windows.Forms.DockStyle.Right;
			}
			explorerBar = new ExplorerBar();
			explorerBar.Dock					= System.Windows.Forms.DockStyle.Fill;
			explorerBar.PanelAdd				+= new System.EventHandler(OnPanelAdd);
			explorerBar.PanelUpdate				+= new System.EventHandler(OnPanelUpdate);
			explorerBar.FloatingModeChanged		+= new System.EventHandler(OnFloatingModeChanged);
			explorerBar.TabLeftDoubleClick		+= new System.Windows.Forms.MouseEventHandler(OnPanelDoubleClick);
			pnlExplorer.Controls.AddRange(new System.Windows.Forms.Control[] {explorerBar});
			InitExplorerBar();

			pnlExplorer.Visible		= spMain.Visible		= Config.Instance.ViewSetting.ExplorerBar;
			if (mnExplorerBar != null)
			{
				mnExplorerBar.Checked	= Config.Instance.ViewSetting.ExplorerBar;
			}
			if (btnExplorerBar != null)
			{
				btnExplorerBar.Checked	= Config.Instance.ViewSetting.ExplorerBar;
			}

			// An out-of-range saved panel number is reset to 0. For example, 5 with 3 buttons
			// becomes 0. The panel is then selected only if that button exists and is not hidden,
			// so with no buttons nothing is selected.
			if (Config.Instance.ViewSetting.ActivePanelNo < 0 || explorerBar.PanelButtons.Count-1 < Config.Instance.ViewSetting.ActivePanelNo)
			{
				Config.Instance.ViewSetting.ActivePanelNo = 0;
			}
			if (explorerBar.PanelButtons.Count > Config.Instance.ViewSetting.ActivePanelNo &&
				!explorerBar.PanelButtons[Config.Instance.ViewSetting.ActivePanelNo].Hidden)
			{
				explorerBar.SelectedIndex = Config.Instance.ViewSetting.ActivePanelNo;
			}

			// In floating sidebar mode, pnlMain is sent to the back of the z-order.
			if (Config.Instance.SidebarOption.FloatingMode)
			{
				pnlMain.SendToBack();
			}
			frmOpen				= new OpenForm(Config.Instance.AddressBarOption.UseAutoComplete);

			LoadOperaKey();
			LoadURLMatchingXML();
			// The form-level handlers are subscribed only after every control they touch has been
			// created.
			Load				+= new EventHandler(MainForm_Load);
			Closing				+= new System.ComponentModel.CancelEventHandler(MainForm_Closing);
			Activated			+= new EventHandler(MainForm_Activated);
			Deactivate			+= new EventHandler(MainForm_Deactivate);
			Resize				+= new EventHandler(MainForm_Resize);
			pnlBody.ResumeLayout(false);
			ResumeLayout(false);

			// Config keeps a reference back to this form, and from here on the Idle handler runs
			// whenever the message loop is idle.
			Config.Instance.Parent	= this;
			Application.Idle		+= new EventHandler(Application_Idle);
			// The shared DropTarget starts hidden inside this form, and element drops on it are
			// handled here.
			DropTarget.Instance.Visible		= false;
			DropTarget.Instance.ElementDrop	+= new DragEventHandler(DropTarget_ElementDrop);
			this.Controls.Add(DropTarget.Instance);
			MigemoForm.Instance.TabChange	+= new EventHandler(MigemoForm_TabChange);

			OpenSQLite(false);
		}

		private void OnGetUnsafeObjects(object sender, fub.Common.fubRequestDataEvent e)
		{
			// e.Data arrives as "tabID_windowHash". For example, "12_3456" means tab ID "12" and a
			// window whose hash string is "3456".
			string[] labels = e.Data.ToString().Split('_');
			// Every tab control is searched, and the loop stops at the first tab with a matching
			// ID. If none matches, e.Data is left unchanged.
			for (int i=0;i<groupTab.TabPages.Count;i++)
			{
				BrowserTabControl tabctrl = groupTab.GetTabControl(i);
				BrowserTabPage tabPage = tabctrl.TabFromID(labels[0]);
				if (null != tabPage)
				{
					fubhtml.IHTMLDocument2 app = tabPage.getDocument();
					// If the hash matches the tab's top window, that window's own document is
					// used. Otherwise DocumentFromWindowHash looks for the document whose window
					// has that hash.
					if (labels[1] == app.parentWindow.GetHashCode().ToString())
					{
						e.Data = new unsafeObjects(app.parentWindow, app, app.location);
					}
					else
					{
						fubhtml.IHTMLDocument2 after = HtmlFunctions.DocumentFromWindowHash(app, labels[1]);
						e.Data = new unsafeObjects(after.parentWindow, after, after.location);
					}
					break;
				}
			}
		}

		private void MainForm_Deactivate(object sender, EventArgs e)
		{
			if (tbMain != null)
			{
				// When the window loses focus, the toolbar shows its cursor.
				tbMain.ShowCursor();
			}
		}
		private void ExitISearch()
		{
			// The start key, the hah key and the tool text are always cleared, but the search
			// keyword is cleared only if incremental or L search mode was active.
			_startKey		= false;
			_hahKey			= "";
			SetToolText("");
			if (_IsearchMode || _LsearchMode)
			{
				_IsearchMode	= _LsearchMode = false;
				_searchKeyword	= "";
			}
		}

		private void SetStatusText(string text)
		{
			if (text == null)
			{
				this.pnlStatus.Text = text;
			}
			else
			{
				// Each & is doubled so it shows literally. For example, "a&b" becomes "a&&b".
				this.pnlStatus.Text = text.Replace("&", "&&");
			}
			// With the status bar hidden, the title shows the status instead. An empty text or the
			// page-shown message restores the tab title plus Caption, while other text appears
			// alone or as "toolText / text".
			if (!sbMain.Visible)
			{
				if (Common.IsNull(text) || "ページが表示されました" == text)
				{
					if (groupTab.ActiveTab != null)
					{
						this.Text = groupTab.ActiveTab.Title + Caption;
					}
				}
				else
				{
					if (Common.IsNull(pnlToolStatus.Text))
					{
						this.Text = text;
					}
					else
					{
						this.Text = pnlToolStatus.Text + " / " + text;
					}
				}
			}
		}

		private void SetToolText(string text)
		{
			// With the status bar hidden, the text goes to SetStatusText (and so to the title),
			// and pnlToolStatus is left as it is.
			if (!sbMain.Visible)
			{
				this.SetStatusText(text);
				return;
			}
			if (text == null)
			{
				this.pnlToolStatus.Text = text;
			}
			else
			{
				this.pnlToolStatus.Text = text.Replace("&", "&&");
			}
			// The tool panel is visible only while it holds non-empty text.
			this.pnlToolStatus.Visible = (pnlToolStatus.Text != null && "" != pnlToolStatus.Text);
		}

		private void OnRequestSelectedHTML(object sender, fub.Common.fubRequestDataEvent e)
		{
			 // A base tag with the active document's URL is put before the selection, so relative
			 // links in the copied HTML still resolve.
			 e.Data = "<base href=\"" + groupTab.ActiveDocument.url + "\">\r\n" + groupTab.ActiveTabControl.GetSelectedHtml();
		}


		private void OnOpenItem(object sender, fub.Common.fubOpenItemEvent e)
		{
			// Several paths open as a new group when group mode and NewGroupFolder are both on,
			// otherwise as tabs in the active tab control. A single path goes to
			// OpenFavoritesItem. A GroupTabInsertPosition of 0 is passed as true.
			if (1 < e.ItemPaths.Length)
			{
				if (_groupMode && Config.Instance.GroupTabOption.NewGroupFolder)
				{
					groupTab.OpenGroup(e.Title, e.ItemPaths, Config.Instance.TabOption.ActiveFavorites, false, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
				}
				else
				{
					groupTab.ActiveTabControl.InsertTabs(e.ItemPaths, false, Config.Instance.TabOption.ActiveFavorites);
				}
			}
			else
			{
				OpenFavoritesItem(e.ItemPaths[0]);
			}
		}

		/// <summary>

		/// 使用されているリソースに後処理を実行します。

		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// migemo lives on the shared Config, so it is set to null after disposal, and
				// later readers then see that it is gone.
				if (Config.Instance.migemo != null)
				{
					Config.Instance.migemo.Dispose();
					Config.Instance.migemo = null;
				}

				ddeListener.Dispose();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
