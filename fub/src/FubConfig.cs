/*
 * Holds the application's settings as a tree of plain classes with public fields. FubConfig is the
 * root and owns one instance of each settings group. Fields with initializers carry their
 * defaults, and the rest start at the type default: false, 0 or null. CurrentFilter sits outside
 * this tree as a single static slot.
 */
using System;
using System.IO;

namespace fub
{
	public class FubConfig
	{
		/// <summary>
		/// Every group is created eagerly, so a new FubConfig has no null groups unless a field is
		/// later overwritten.
		/// </summary>
		public FubWindowSetting WindowSetting = new FubWindowSetting();
		public FubViewSetting ViewSetting = new FubViewSetting();
		public FubToolBarSetting ToolBarSetting = new FubToolBarSetting();
		public FubGeneralOption GeneralOption = new FubGeneralOption();
		public FubTabOption TabOption = new FubTabOption();
		public FubGroupTabOption GroupTabOption = new FubGroupTabOption();
		public FubFavoritesOption FavoritesOption = new FubFavoritesOption();
		public FubMouseOption MouseOption = new FubMouseOption();
		public FubFilterOption FilterOption = new FubFilterOption();
		public FubSearchOption SearchOption = new FubSearchOption();
		public FubAddressBarOption AddressBarOption = new FubAddressBarOption();
		public FubStartupOption StartupOption = new FubStartupOption();
		public FubSidebarOption SidebarOption = new FubSidebarOption();
		public FubSaveData SaveData = new FubSaveData();
		public FubDebugConsoleSetting DebugConsoleSetting = new FubDebugConsoleSetting();
		public String MigemoDictPath = "";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FubConfig()
		{
		}
	}

	public class FubWindowSetting{
		public int Left = 100;
		public int Top = 100;
		public int Width = 400;
		public int Height = 300;
		public bool Maximized = false;
		/// <summary>
		/// Only a position is kept for the popup; it reuses the same default coordinates as the
		/// main window.
		/// </summary>
		public int PopupLeft = 100;
		public int PopupTop = 100;
	}

	public class FubViewSetting{
		public bool GoButton = true;
		public bool StatusBar = true;
		public bool ExplorerBar = false;
		public int ExplorerBarWidth = 200;
		/// <summary>
		/// Neither field has an initializer, so both start at 0.
		/// </summary>
		public int ActivePanelNo;
		public int ActiveFilterNo;
		/// <summary>
		/// Has no initializer, so it stays null until assigned; readers must handle null as well as
		/// an empty array.
		/// </summary>
		public RebarSetting[] RebarSettings;
	}

	public class RebarSetting{
		public String ID = "";
		public bool Visible = true;
		public bool Break = false;
		/// <summary>
		/// Starts at -1 rather than 0.
		/// </summary>
		public int Width = -1;
	}

	public class FubToolBarSetting{
		public int NewButtonDefault = 1;
	}

	public class FubGeneralOption
	{
		public bool FlatScrollbar = true;
		public bool ShortTitle = false;
		public bool HideExplorerBar = true;
		public bool RightSideExplorerBar = false;
		public bool HideMouseCursor = false;
		public int TaskTray = 0;
		public bool UsePopupWindow = false;
		public bool AddReferrer = true;
		public bool UseUrlMatching = true;
		public bool ActiveAcceptURL = false;
		public bool Offline = false;
		public bool CheckDNS = false;
		public bool UseOperaKey = false;
		public bool UseCaretMode = false;
		/// <summary>
		/// Both hotkey fields default to 0, and DisableUserScript defaults to false.
		/// </summary>
		public int HotkeyMod;
		public int Hotkey;
		public bool DisableUserScript;
	}

	public class FubTabOption
	{
		public bool ShowFavicon = true;
		public bool ShowAllows = true;
		public bool ShowClose = true;
		public bool DisplayTooltip = true;
		/// <summary>タブ位置(0:上 1:下 2:左)</summary>
		public int TabPosition = 0;
		public int TabWidth = 70;
		public bool MultiLine;
		public int TabListMaxWidth = 800;
		public bool TabWheel = true;
		public bool ShowPopupStatus;
		public bool EllipsisCharacter;
		public bool MemoryTabDocument;
		public bool AutoMnemonic;
		/// <summary>新しいタブの挿入位置</summary>
		public int TabInsertPosition = 3;
		public bool TabLoop;
		public bool ActiveLeftTab;
		// タブでのマウス動作
		public int TabLeftDoubleClick;
		public int TabWheelClick;
		public int TabRightClick;
		public int TabX1Click;
		public int TabX2Click;
		// 新しく開いたタブのアクティブ制御
		public bool OpenNewHome;
		public bool OpenNewFavorites = true;
		public bool OpenNewAddressBar;
		public bool ActiveFavorites = true;
		public bool ActiveSelectedLink;
		public bool ActiveCommandline;
		public bool ActiveSelectedText;
		public bool ActiveNewTab = true;
		public bool ActiveNewWindow;
		public bool ActiveWheelClick;
		public bool ActiveHome = true;
		public bool ActiveTabLock;
		public bool ActiveAddressBar = true;
	}

	public class FubGroupTabOption
	{
		public bool UseGroupTab;
		public int GroupTabPosition;
		/// <summary>
		/// Group tabs are off by default, and their default width of 70 equals the default
		/// TabWidth.
		/// </summary>
		public int GroupTabWidth = 70;
		public bool ShowGroupAllows;
		public bool ShowGroupClose;
		public bool GroupTabWheel = true;
		public bool GroupTabLoop;
		public int GroupTabLeftDoubleClick;
		public int GroupTabWheelClick;
		public int GroupTabRightClick;
		public int GroupTabX1Click;
		public int GroupTabX2Click;
		public bool GroupThrough = true;
		public int GroupTabInsertPosition;
		public bool NewGroupHome;
		public bool NewGroupWebSearch;
		public bool NewGroupFolder;
		public bool NewGroupList;
		public bool NewGroupSelectedLink;
	}

	public class FubFavoritesOption
	{
		public bool UseAddHere;
		public bool UseOrder = true;
		public bool UseFolderOpen = true;
		public bool DisplayFaviconOnly;
		public bool DisplayIcon = true;
		public bool DisplayIconOnly;
		public bool AutoMnemonic;
		public bool MultipleColumn;
		/// <summary>
		/// Column defaults to 40, while FavoritesWidth, at 200, applies only through
		/// UseFavoritesWidth.
		/// </summary>
		public int Column = 40;
		public bool UseFavoritesWidth;
		public int FavoritesWidth = 200;
		public bool DisplayLinkBarIcon = true;
		public bool DisplayLinkBarFavicon = true;
		public bool AutoReload = true;
		public bool CloseOtherFolder = true;
	}

	public class FubMouseOption
	{
		public bool UseWheelWebSearch;
		public bool UseWheelOpen = true;
		public bool UseSelectedWheelOpen = true;
		public bool UseAnchorDrop;
		public bool UseDropTarget = true;
	}

	public class FubFilterOption
	{
		public bool RestoreActiveFilter;
		public bool SyncFilter;
	}

	public class FubSearchOption
	{
		public bool FixTagOnSearch;
		public bool CornerInputWindow;
		public bool SelectedDefault;
		public bool ClipboardDefault = true;
		public bool SaveSelectedEngine;
	}

	public class FubAddressBarOption
	{
		public bool SingleSelect;
		public int ShiftEnter;
		public bool UseAutoComplete = true;
		public bool AutoIMEOff = true;
		/// <summary>
		/// Each key combination pairs a number with two string slots suffixed 1 and 2. CtrlEnter
		/// and CtrlShiftEnter default to 1 with their first slot prefilled. ShiftEnter defaults to
		/// 0 with both slots empty.
		/// </summary>
		public int CtrlEnter = 1;
		public String CtrlEnter1 = "http://www.google.co.jp/search?hl=ja&ie=Shift_JIS&oe=Shift_JIS&lr=&q=";
		public String CtrlEnter2 = "";
		public String ShiftEnter1 = "";
		public String ShiftEnter2 = "";
		public int CtrlShiftEnter = 1;
		public String CtrlShiftEnter1 = "http://www.google.co.jp/search?hl=ja&ie=Shift_JIS&oe=Shift_JIS&lr=lang_ja&q=";
		public String CtrlShiftEnter2 = "";
	}

	public class FubStartupOption{
		public bool OpenStartup = false;
		public int StartupType = 0;
		public String FolderPath = "";
		public String FilePath = "";
		public bool SaveHTML = false;
		public bool RestoreTempGroup = false;
		public bool ActiveBackup = false;
		public bool StopStartupNavigate = false;
	}	
	
	public class FubSidebarOption{
		public bool FloatingMode = false;
	}

	public class FubSaveData{
		public String CopyLinkParameter = "";
        /// <summary>
        /// Uses Boolean, which is the same type as bool, and defaults to true.
        /// </summary>
        public Boolean MigemoLineHeadOption = true;
	}

	public class FubDebugConsoleSetting{
		/// <summary>
		/// Holds bounds for the debug console separate from the main window, plus a Splitter value
		/// defaulting to 200.
		/// </summary>
		public int Left = 50;
		public int Top = 50;
		public int Width = 400;
		public int Height = 400;
		public int Splitter = 200;
	}

    public class CurrentFilter
    {
        /// <summary>
        /// A static field, so one value is shared across the whole process. It is not reachable
        /// from FubConfig and stays null until assigned.
        /// </summary>
        public static FilterOption Filter;

    }
}
