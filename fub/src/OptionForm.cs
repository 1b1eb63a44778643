/*
 * Shows a modal settings dialog. When it loads, it copies values from the shared Config.Instance
 * option groups into its controls, and it writes them all back only when OK is clicked, so Cancel
 * leaves the configuration as it was. A tree on the left chooses which one of sixteen equal-sized
 * GroupBox panels is visible; all the panels sit at the same spot, and Ctrl+Tab or Ctrl+Shift+Tab
 * walk that tree. Numeric text boxes are range-checked in Validating handlers, and each combo box
 * choice is stored as its item index. The dialog also reads and writes a per-user registry value
 * for script paste prompting, and it can add or remove shell open verbs under HKEY_CLASSES_ROOT.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security;

namespace fub {
	/// <summary>
	/// 設定フォームです。
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form {
		/// <summary>
		/// Each control is tied to a Config property only by the copy statements in OptionForm_Load
		/// and btnOK_Click, so a new setting control needs a line in both or it will either show a
		/// stale value or never be saved.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// The Tag strings on this tree's nodes are set in OptionForm_Load, and they are the keys
		/// tvOption_AfterSelect switches on to pick the visible panel.
		/// </summary>
		private System.Windows.Forms.TreeView tvOption;
		private System.Windows.Forms.GroupBox gbAppearance;
		private System.Windows.Forms.CheckBox chkFlatScrollbar;
		private System.Windows.Forms.CheckBox chkShortTitle;
		private System.Windows.Forms.GroupBox gbTabNew;
		private System.Windows.Forms.GroupBox gbTabAppearance;
		private System.Windows.Forms.TextBox txtTabWidth;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.CheckBox chkShowAllows;
		private System.Windows.Forms.CheckBox chkShowClose;
		private System.Windows.Forms.GroupBox gbTabAction;
		private System.Windows.Forms.CheckBox chkTabWheel;
		private System.Windows.Forms.CheckBox chkTabLoop;
		private System.Windows.Forms.GroupBox gbTabMouse;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// The five tab mouse combos save their SelectedIndex, so the item order in
		/// InitializeComponent fixes what each saved number means; the right-click list puts the
		/// popup menu at index 0, where the other four put "do nothing".
		/// </summary>
		private System.Windows.Forms.ComboBox cmbTabLeftDoubleClick;
		private System.Windows.Forms.ComboBox cmbTabWheelClick;
		private System.Windows.Forms.ComboBox cmbTabRightClick;
		private System.Windows.Forms.ComboBox cmbTabX1Click;
		private System.Windows.Forms.ComboBox cmbTabX2Click;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 検出ホットキーコード
		/// </summary>
		int[] HotkeyCode;

		/// <summary>
		/// リストfolder
		/// </summary>
		string _listFolder;

		private System.Windows.Forms.GroupBox gbAction;
		private System.Windows.Forms.GroupBox gbFavoritesAction;
		private System.Windows.Forms.GroupBox gbFavoritesAppearance;
		private System.Windows.Forms.CheckBox chkAutoReload;
		private System.Windows.Forms.ComboBox cmbTabInsertPosition;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox gbNew;
		private System.Windows.Forms.CheckBox chkOpenNewFavorites;
		private System.Windows.Forms.CheckBox chkOpenNewHome;
		private System.Windows.Forms.CheckBox chkOpenNewAddressBar;
		private System.Windows.Forms.GroupBox gbActive;
		private System.Windows.Forms.CheckBox chkActiveFavorites;
		private System.Windows.Forms.CheckBox chkActiveHome;
		private System.Windows.Forms.CheckBox chkActiveAddressBar;
		private System.Windows.Forms.CheckBox chkActiveSelectedLink;
		private System.Windows.Forms.CheckBox chkActiveSelectedText;
		private System.Windows.Forms.CheckBox chkActiveNewWindow;
		private System.Windows.Forms.CheckBox chkActiveTabLock;
		private System.Windows.Forms.CheckBox chkActiveCommandLine;
		private System.Windows.Forms.CheckBox chkActiveNewTab;
		private System.Windows.Forms.CheckBox chkAddReferrer;
		private System.Windows.Forms.GroupBox gbHotkey;
		private System.Windows.Forms.CheckBox chkCtrl;
		private System.Windows.Forms.CheckBox chkShift;
		private System.Windows.Forms.CheckBox chkAlt;
		private System.Windows.Forms.CheckBox chkWin;
		/// <summary>
		/// The designer leaves this empty; OptionForm_Load fills it with Keys values, and when
		/// saving, its SelectedIndex is used as an index into HotkeyCode.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbHotkey;
		private System.Windows.Forms.CheckBox chkMultipleColumn;
		private System.Windows.Forms.TextBox txtColumn;
		private System.Windows.Forms.CheckBox chkUseOrder;
		private System.Windows.Forms.CheckBox chkCloseOtherFolder;
		private System.Windows.Forms.CheckBox chkDisplayIcon;
		private System.Windows.Forms.CheckBox chkFavoritesWidth;
		private System.Windows.Forms.TextBox txtFavoritesWidth;
		private System.Windows.Forms.GroupBox gbAddressBar;
		private System.Windows.Forms.CheckBox chkUseAutoComplete;
		private System.Windows.Forms.GroupBox gbCtrlEnter;
		/// <summary>
		/// Each Enter variant is saved as 0 when its first radio is checked and as 1 otherwise, and
		/// both text boxes beside it are saved as typed, placed around the "+ address +" label.
		/// </summary>
		private System.Windows.Forms.RadioButton rdoCtrlEnter1;
		private System.Windows.Forms.TextBox txtCtrlEnter1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtCtrlEnter2;
		private System.Windows.Forms.GroupBox gbShiftEnter;
		private System.Windows.Forms.TextBox txtShiftEnter2;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtShiftEnter1;
		private System.Windows.Forms.RadioButton rdoShiftEnter2;
		private System.Windows.Forms.RadioButton rdoShiftEnter1;
		private System.Windows.Forms.GroupBox gbCtrlShiftEnter;
		private System.Windows.Forms.TextBox txtCtrlShiftEnter2;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtCtrlShiftEnter1;
		private System.Windows.Forms.RadioButton rdoCtrlShiftEnter2;
		private System.Windows.Forms.RadioButton rdoCtrlShiftEnter1;
		private System.Windows.Forms.RadioButton rdoCtrlEnter2;
		private System.Windows.Forms.Label label10;
		/// <summary>
		/// Items are top, bottom, left and right, so a saved TabPosition of 0 is top and 3 is
		/// right.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbTabPosition;
		private System.Windows.Forms.CheckBox chkActiveLeftTab;
		private System.Windows.Forms.GroupBox gbGroupTabAppearance;
		private System.Windows.Forms.GroupBox gbGroupTabAction;
		private System.Windows.Forms.CheckBox chkUseGroupTab;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		/// <summary>
		/// Uses the same top, bottom, left, right order as cmbTabPosition, so the two saved numbers
		/// share one meaning.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbGroupTabPosition;
		private System.Windows.Forms.CheckBox chkShowGroupClose;
		private System.Windows.Forms.CheckBox chkShowGroupAllows;
		private System.Windows.Forms.TextBox txtGroupTabWidth;
		private System.Windows.Forms.ComboBox cmbGroupTabWheelClick;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.ComboBox cmbGroupTabLeftDoubleClick;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.CheckBox chkGroupTabLoop;
		private System.Windows.Forms.CheckBox chkGroupTabWheel;
		private System.Windows.Forms.CheckBox chkGroupThrough;
		private System.Windows.Forms.CheckBox chkAutoMnemonic;
		/// <summary>
		/// This panel's caption points group-tab users elsewhere, but btnOK_Click still saves every
		/// startup control here regardless.
		/// </summary>
		private System.Windows.Forms.GroupBox gbStartup;
		private System.Windows.Forms.Button btnListBrowse;
		private System.Windows.Forms.Button btnFolderBrowse;
		private System.Windows.Forms.TextBox txtListPath;
		/// <summary>
		/// The three startup radios share the CheckedChanged handler rdoChanged, and their choice
		/// is saved as StartupType: 0 folder, 1 list file, 2 auto save.
		/// </summary>
		private System.Windows.Forms.RadioButton rdoList;
		private System.Windows.Forms.TextBox txtFolderPath;
		private System.Windows.Forms.RadioButton rdoFolder;
		private System.Windows.Forms.CheckBox chkOpenStartup;
		/// <summary>
		/// A SaveFileDialog is used to pick the list file so that a name that does not exist yet
		/// can be chosen; InitializeComponent turns off its overwrite prompt and sets the default
		/// extension to dat.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog dlgGroup;
		private System.Windows.Forms.RadioButton rdoAutoSave;
		private System.Windows.Forms.CheckBox chkSaveHTML;
		private System.Windows.Forms.CheckBox chkMultiLine;
		private System.Windows.Forms.GroupBox gbReg;
		private System.Windows.Forms.Button btnReg;
		private System.Windows.Forms.Button btnUnReg;
		private System.Windows.Forms.GroupBox gbGroupTabNew;
		private System.Windows.Forms.GroupBox gbNewGroup;
		private System.Windows.Forms.CheckBox chkNewGroupHome;
		private System.Windows.Forms.CheckBox chkNewGroupFolder;
		private System.Windows.Forms.CheckBox chkNewGroupSearch;
		private System.Windows.Forms.CheckBox chkNewGroupList;
		private System.Windows.Forms.CheckBox chkActiveAcceptURL;
		private System.Windows.Forms.GroupBox gbSearch;
		private System.Windows.Forms.GroupBox gbFilter;
		private System.Windows.Forms.CheckBox chkSyncFilter;
		private System.Windows.Forms.CheckBox chkRestoreActiveFilter;
		private System.Windows.Forms.GroupBox gbWebSearch;
		private System.Windows.Forms.CheckBox chkSaveSelectedEngine;
		private System.Windows.Forms.CheckBox chkClipboardDefault;
		private System.Windows.Forms.GroupBox gbPageSearch;
		private System.Windows.Forms.CheckBox chkSelectedDefault;
		private System.Windows.Forms.CheckBox chkCornerInputWindow;
		private System.Windows.Forms.CheckBox chkShowPopupStatus;
		private System.Windows.Forms.CheckBox chkAutoIMEOff;
		private System.Windows.Forms.CheckBox chkRightSideExplorerBar;
		private System.Windows.Forms.GroupBox gbMouseAction;
		private System.Windows.Forms.CheckBox chkUseDropTarget;
		private System.Windows.Forms.CheckBox chkUseSelectedWheelOpen;
		private System.Windows.Forms.CheckBox chkUseWheelOpen;
		private System.Windows.Forms.CheckBox chkUseAnchorDrop;
		private System.Windows.Forms.Label label13;
		/// <summary>
		/// Only two items: index 0 adds new group tabs at the right end, and index 1 adds them next
		/// to the active tab.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbGroupTabInsertPosition;
		/// <summary>
		/// Index 0 means the tray is not used, 1 stores the window on minimize, and 2 and 3 stay
		/// resident, either closing or keeping the open tabs.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbTaskTray;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.CheckBox chkRestoreTempGroup;
		private System.Windows.Forms.CheckBox chkActiveBackup;
		private System.Windows.Forms.CheckBox chkSingleSelect;
		private System.Windows.Forms.CheckBox chkEllipsisCharacter;
		private System.Windows.Forms.CheckBox chkHideExplorerBar;
		private System.Windows.Forms.GroupBox gbGroupTabMouse;
		private System.Windows.Forms.CheckBox chkActiveWheelClick;
		private System.Windows.Forms.ComboBox cmbGroupTabX2Click;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ComboBox cmbGroupTabX1Click;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.ComboBox cmbGroupTabRightClick;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.GroupBox gbTabList;
		private System.Windows.Forms.TextBox txtTabListMaxWidth;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.CheckBox chkTabListAutoMnemonic;
		private System.Windows.Forms.CheckBox chkDisplayTooltip;
		private System.Windows.Forms.CheckBox chkCheckDNS;
		private System.Windows.Forms.CheckBox chkShowFavicon;
		private System.Windows.Forms.CheckBox chkUsePopupWindow;
		private System.Windows.Forms.GroupBox gbLinkbar;
		private System.Windows.Forms.CheckBox chkDisplayFaviconOnly;
		private System.Windows.Forms.CheckBox chkDisplayLinkbarFavicon;
		private System.Windows.Forms.CheckBox chkDisplayIconOnly;
		private System.Windows.Forms.CheckBox chkDisplayLinkbarIcon;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.CheckBox chkFixTagOnSearch;
		private System.Windows.Forms.CheckBox chkHideMouseCursor;
		private System.Windows.Forms.CheckBox chkMemoryTabDocument;
		private System.Windows.Forms.CheckBox chkNewGroupSelectedLink;
        private System.Windows.Forms.CheckBox chkUseAddHere;
        private System.Windows.Forms.GroupBox gbOther;
        private System.Windows.Forms.CheckBox chkPasteScriptPrompt;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.CheckBox chkUseWheelWebSearch;
        private System.Windows.Forms.CheckBox chkStopStartupNavigate;
        private System.Windows.Forms.CheckBox chkUseFolderOpen;

        /// <summary>
        /// 設定フォームのコンストラクタ
        /// </summary>
        /// <param name="listFolder">リストファイル格納フォルダ</param>
        public OptionForm(string listFolder) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint,true);
			// InitializeComponent must run before anything touches the control fields, which are
			// null until it creates them; listFolder is kept only as the starting folder for
			// btnListBrowse_Click.
			InitializeComponent();

			// リストフォルダ
			_listFolder = listFolder;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// components stays null because InitializeComponent never creates it, so the inner
			// Dispose is skipped and only base.Dispose does real work.
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// Builds every control and nests it in its panel. The form itself holds the tree, OK,
		/// Cancel and sixteen panel GroupBoxes, all at (128, 8) with size 408 by 325, so they
		/// overlap and stay stacked until a tree selection hides all but one. SuspendLayout and
		/// ResumeLayout bracket the setup so layout does not rerun for each property. btnOK and
		/// btnCancel are the Accept and Cancel buttons, so Enter and Esc trigger them, and their
		/// DialogResult values close the form. Every combo item list here defines the meaning of
		/// the index saved to Config.
		/// </summary>
		private void InitializeComponent() {
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tvOption = new System.Windows.Forms.TreeView();
			this.gbTabNew = new System.Windows.Forms.GroupBox();
			this.gbActive = new System.Windows.Forms.GroupBox();
			this.chkActiveWheelClick = new System.Windows.Forms.CheckBox();
			this.chkActiveCommandLine = new System.Windows.Forms.CheckBox();
			this.chkActiveTabLock = new System.Windows.Forms.CheckBox();
			this.chkActiveNewWindow = new System.Windows.Forms.CheckBox();
			this.chkActiveSelectedText = new System.Windows.Forms.CheckBox();
			this.chkActiveSelectedLink = new System.Windows.Forms.CheckBox();
			this.chkActiveAddressBar = new System.Windows.Forms.CheckBox();
			this.chkActiveHome = new System.Windows.Forms.CheckBox();
			this.chkActiveNewTab = new System.Windows.Forms.CheckBox();
			this.chkActiveFavorites = new System.Windows.Forms.CheckBox();
			this.gbNew = new System.Windows.Forms.GroupBox();
			this.chkOpenNewAddressBar = new System.Windows.Forms.CheckBox();
			this.chkOpenNewHome = new System.Windows.Forms.CheckBox();
			this.chkOpenNewFavorites = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.cmbTabInsertPosition = new System.Windows.Forms.ComboBox();
			this.gbTabAppearance = new System.Windows.Forms.GroupBox();
			this.chkShowFavicon = new System.Windows.Forms.CheckBox();
			this.chkDisplayTooltip = new System.Windows.Forms.CheckBox();
			this.gbTabList = new System.Windows.Forms.GroupBox();
			this.chkMemoryTabDocument = new System.Windows.Forms.CheckBox();
			this.txtTabListMaxWidth = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.chkTabListAutoMnemonic = new System.Windows.Forms.CheckBox();
			this.chkEllipsisCharacter = new System.Windows.Forms.CheckBox();
			this.chkShowPopupStatus = new System.Windows.Forms.CheckBox();
			this.chkMultiLine = new System.Windows.Forms.CheckBox();
			this.cmbTabPosition = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.chkShowClose = new System.Windows.Forms.CheckBox();
			this.chkShowAllows = new System.Windows.Forms.CheckBox();
			this.txtTabWidth = new System.Windows.Forms.TextBox();
			this.lbl = new System.Windows.Forms.Label();
			this.gbTabAction = new System.Windows.Forms.GroupBox();
			this.chkActiveLeftTab = new System.Windows.Forms.CheckBox();
			this.gbTabMouse = new System.Windows.Forms.GroupBox();
			this.cmbTabX2Click = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbTabX1Click = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cmbTabRightClick = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cmbTabWheelClick = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbTabLeftDoubleClick = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chkTabLoop = new System.Windows.Forms.CheckBox();
			this.chkTabWheel = new System.Windows.Forms.CheckBox();
			this.gbAppearance = new System.Windows.Forms.GroupBox();
			this.chkHideMouseCursor = new System.Windows.Forms.CheckBox();
			this.chkHideExplorerBar = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.cmbTaskTray = new System.Windows.Forms.ComboBox();
			this.chkRightSideExplorerBar = new System.Windows.Forms.CheckBox();
			this.chkFlatScrollbar = new System.Windows.Forms.CheckBox();
			this.chkShortTitle = new System.Windows.Forms.CheckBox();
			this.gbAction = new System.Windows.Forms.GroupBox();
			this.chkUsePopupWindow = new System.Windows.Forms.CheckBox();
			this.chkCheckDNS = new System.Windows.Forms.CheckBox();
			this.chkActiveAcceptURL = new System.Windows.Forms.CheckBox();
			this.gbReg = new System.Windows.Forms.GroupBox();
			this.btnUnReg = new System.Windows.Forms.Button();
			this.btnReg = new System.Windows.Forms.Button();
			this.gbHotkey = new System.Windows.Forms.GroupBox();
			this.cmbHotkey = new System.Windows.Forms.ComboBox();
			this.chkWin = new System.Windows.Forms.CheckBox();
			this.chkAlt = new System.Windows.Forms.CheckBox();
			this.chkShift = new System.Windows.Forms.CheckBox();
			this.chkCtrl = new System.Windows.Forms.CheckBox();
			this.chkAddReferrer = new System.Windows.Forms.CheckBox();
			this.gbFavoritesAppearance = new System.Windows.Forms.GroupBox();
			this.chkUseAddHere = new System.Windows.Forms.CheckBox();
			this.gbLinkbar = new System.Windows.Forms.GroupBox();
			this.chkDisplayFaviconOnly = new System.Windows.Forms.CheckBox();
			this.chkDisplayLinkbarFavicon = new System.Windows.Forms.CheckBox();
			this.chkDisplayIconOnly = new System.Windows.Forms.CheckBox();
			this.chkDisplayLinkbarIcon = new System.Windows.Forms.CheckBox();
			this.chkAutoMnemonic = new System.Windows.Forms.CheckBox();
			this.txtFavoritesWidth = new System.Windows.Forms.TextBox();
			this.chkFavoritesWidth = new System.Windows.Forms.CheckBox();
			this.chkDisplayIcon = new System.Windows.Forms.CheckBox();
			this.chkUseOrder = new System.Windows.Forms.CheckBox();
			this.txtColumn = new System.Windows.Forms.TextBox();
			this.chkMultipleColumn = new System.Windows.Forms.CheckBox();
			this.chkUseFolderOpen = new System.Windows.Forms.CheckBox();
			this.gbFavoritesAction = new System.Windows.Forms.GroupBox();
			this.chkCloseOtherFolder = new System.Windows.Forms.CheckBox();
			this.chkAutoReload = new System.Windows.Forms.CheckBox();
			this.gbAddressBar = new System.Windows.Forms.GroupBox();
			this.chkSingleSelect = new System.Windows.Forms.CheckBox();
			this.chkAutoIMEOff = new System.Windows.Forms.CheckBox();
			this.gbCtrlShiftEnter = new System.Windows.Forms.GroupBox();
			this.txtCtrlShiftEnter2 = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtCtrlShiftEnter1 = new System.Windows.Forms.TextBox();
			this.rdoCtrlShiftEnter2 = new System.Windows.Forms.RadioButton();
			this.rdoCtrlShiftEnter1 = new System.Windows.Forms.RadioButton();
			this.gbShiftEnter = new System.Windows.Forms.GroupBox();
			this.txtShiftEnter2 = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtShiftEnter1 = new System.Windows.Forms.TextBox();
			this.rdoShiftEnter2 = new System.Windows.Forms.RadioButton();
			this.rdoShiftEnter1 = new System.Windows.Forms.RadioButton();
			this.gbCtrlEnter = new System.Windows.Forms.GroupBox();
			this.txtCtrlEnter2 = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtCtrlEnter1 = new System.Windows.Forms.TextBox();
			this.rdoCtrlEnter2 = new System.Windows.Forms.RadioButton();
			this.rdoCtrlEnter1 = new System.Windows.Forms.RadioButton();
			this.chkUseAutoComplete = new System.Windows.Forms.CheckBox();
			this.gbGroupTabAppearance = new System.Windows.Forms.GroupBox();
			this.cmbGroupTabPosition = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.chkShowGroupClose = new System.Windows.Forms.CheckBox();
			this.chkShowGroupAllows = new System.Windows.Forms.CheckBox();
			this.txtGroupTabWidth = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.chkUseGroupTab = new System.Windows.Forms.CheckBox();
			this.gbGroupTabAction = new System.Windows.Forms.GroupBox();
			this.chkGroupThrough = new System.Windows.Forms.CheckBox();
			this.gbGroupTabMouse = new System.Windows.Forms.GroupBox();
			this.cmbGroupTabX2Click = new System.Windows.Forms.ComboBox();
			this.label15 = new System.Windows.Forms.Label();
			this.cmbGroupTabX1Click = new System.Windows.Forms.ComboBox();
			this.label18 = new System.Windows.Forms.Label();
			this.cmbGroupTabRightClick = new System.Windows.Forms.ComboBox();
			this.label19 = new System.Windows.Forms.Label();
			this.cmbGroupTabWheelClick = new System.Windows.Forms.ComboBox();
			this.label16 = new System.Windows.Forms.Label();
			this.cmbGroupTabLeftDoubleClick = new System.Windows.Forms.ComboBox();
			this.label17 = new System.Windows.Forms.Label();
			this.chkGroupTabLoop = new System.Windows.Forms.CheckBox();
			this.chkGroupTabWheel = new System.Windows.Forms.CheckBox();
			this.gbStartup = new System.Windows.Forms.GroupBox();
			this.chkActiveBackup = new System.Windows.Forms.CheckBox();
			this.chkRestoreTempGroup = new System.Windows.Forms.CheckBox();
			this.chkSaveHTML = new System.Windows.Forms.CheckBox();
			this.rdoAutoSave = new System.Windows.Forms.RadioButton();
			this.btnListBrowse = new System.Windows.Forms.Button();
			this.btnFolderBrowse = new System.Windows.Forms.Button();
			this.txtListPath = new System.Windows.Forms.TextBox();
			this.rdoList = new System.Windows.Forms.RadioButton();
			this.txtFolderPath = new System.Windows.Forms.TextBox();
			this.rdoFolder = new System.Windows.Forms.RadioButton();
			this.chkOpenStartup = new System.Windows.Forms.CheckBox();
			this.dlgGroup = new System.Windows.Forms.SaveFileDialog();
			this.gbGroupTabNew = new System.Windows.Forms.GroupBox();
			this.label13 = new System.Windows.Forms.Label();
			this.cmbGroupTabInsertPosition = new System.Windows.Forms.ComboBox();
			this.gbNewGroup = new System.Windows.Forms.GroupBox();
			this.chkNewGroupSelectedLink = new System.Windows.Forms.CheckBox();
			this.chkNewGroupList = new System.Windows.Forms.CheckBox();
			this.chkNewGroupFolder = new System.Windows.Forms.CheckBox();
			this.chkNewGroupSearch = new System.Windows.Forms.CheckBox();
			this.chkNewGroupHome = new System.Windows.Forms.CheckBox();
			this.gbSearch = new System.Windows.Forms.GroupBox();
			this.label21 = new System.Windows.Forms.Label();
			this.chkFixTagOnSearch = new System.Windows.Forms.CheckBox();
			this.chkCornerInputWindow = new System.Windows.Forms.CheckBox();
			this.gbPageSearch = new System.Windows.Forms.GroupBox();
			this.chkSelectedDefault = new System.Windows.Forms.CheckBox();
			this.gbWebSearch = new System.Windows.Forms.GroupBox();
			this.chkSaveSelectedEngine = new System.Windows.Forms.CheckBox();
			this.chkClipboardDefault = new System.Windows.Forms.CheckBox();
			this.gbFilter = new System.Windows.Forms.GroupBox();
			this.chkRestoreActiveFilter = new System.Windows.Forms.CheckBox();
			this.chkSyncFilter = new System.Windows.Forms.CheckBox();
			this.gbMouseAction = new System.Windows.Forms.GroupBox();
			this.chkUseWheelWebSearch = new System.Windows.Forms.CheckBox();
			this.chkUseAnchorDrop = new System.Windows.Forms.CheckBox();
			this.chkUseDropTarget = new System.Windows.Forms.CheckBox();
			this.chkUseSelectedWheelOpen = new System.Windows.Forms.CheckBox();
			this.chkUseWheelOpen = new System.Windows.Forms.CheckBox();
			this.gbOther = new System.Windows.Forms.GroupBox();
			this.label22 = new System.Windows.Forms.Label();
			this.chkPasteScriptPrompt = new System.Windows.Forms.CheckBox();
			this.chkStopStartupNavigate = new System.Windows.Forms.CheckBox();
			this.gbTabNew.SuspendLayout();
			this.gbActive.SuspendLayout();
			this.gbNew.SuspendLayout();
			this.gbTabAppearance.SuspendLayout();
			this.gbTabList.SuspendLayout();
			this.gbTabAction.SuspendLayout();
			this.gbTabMouse.SuspendLayout();
			this.gbAppearance.SuspendLayout();
			this.gbAction.SuspendLayout();
			this.gbReg.SuspendLayout();
			this.gbHotkey.SuspendLayout();
			this.gbFavoritesAppearance.SuspendLayout();
			this.gbLinkbar.SuspendLayout();
			this.gbFavoritesAction.SuspendLayout();
			this.gbAddressBar.SuspendLayout();
			this.gbCtrlShiftEnter.SuspendLayout();
			this.gbShiftEnter.SuspendLayout();
			this.gbCtrlEnter.SuspendLayout();
			this.gbGroupTabAppearance.SuspendLayout();
			this.gbGroupTabAction.SuspendLayout();
			this.gbGroupTabMouse.SuspendLayout();
			this.gbStartup.SuspendLayout();
			this.gbGroupTabNew.SuspendLayout();
			this.gbNewGroup.SuspendLayout();
			this.gbSearch.SuspendLayout();
			this.gbPageSearch.SuspendLayout();
			this.gbWebSearch.SuspendLayout();
			this.gbFilter.SuspendLayout();
			this.gbMouseAction.SuspendLayout();
			this.gbOther.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(368, 339);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(456, 339);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "キャンセル";
			// 
			// tvOption
			// 
			this.tvOption.HideSelection = false;
			this.tvOption.Location = new System.Drawing.Point(8, 8);
			this.tvOption.Name = "tvOption";
			this.tvOption.Size = new System.Drawing.Size(112, 325);
			this.tvOption.TabIndex = 2;
			this.tvOption.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvOption_AfterSelect);
			// 
			// gbTabNew
			// 
			this.gbTabNew.Controls.Add(this.gbActive);
			this.gbTabNew.Controls.Add(this.gbNew);
			this.gbTabNew.Controls.Add(this.label6);
			this.gbTabNew.Controls.Add(this.cmbTabInsertPosition);
			this.gbTabNew.Location = new System.Drawing.Point(128, 8);
			this.gbTabNew.Name = "gbTabNew";
			this.gbTabNew.Size = new System.Drawing.Size(408, 325);
			this.gbTabNew.TabIndex = 5;
			this.gbTabNew.TabStop = false;
			this.gbTabNew.Text = "新規タブ";
			// 
			// gbActive
			// 
			this.gbActive.Controls.Add(this.chkActiveWheelClick);
			this.gbActive.Controls.Add(this.chkActiveCommandLine);
			this.gbActive.Controls.Add(this.chkActiveTabLock);
			this.gbActive.Controls.Add(this.chkActiveNewWindow);
			this.gbActive.Controls.Add(this.chkActiveSelectedText);
			this.gbActive.Controls.Add(this.chkActiveSelectedLink);
			this.gbActive.Controls.Add(this.chkActiveAddressBar);
			this.gbActive.Controls.Add(this.chkActiveHome);
			this.gbActive.Controls.Add(this.chkActiveNewTab);
			this.gbActive.Controls.Add(this.chkActiveFavorites);
			this.gbActive.Location = new System.Drawing.Point(16, 144);
			this.gbActive.Name = "gbActive";
			this.gbActive.Size = new System.Drawing.Size(376, 152);
			this.gbActive.TabIndex = 3;
			this.gbActive.TabStop = false;
			this.gbActive.Text = "新しく開いた際にアクティブにするもの";
			// 
			// chkActiveWheelClick
			// 
			this.chkActiveWheelClick.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveWheelClick.Location = new System.Drawing.Point(208, 96);
			this.chkActiveWheelClick.Name = "chkActiveWheelClick";
			this.chkActiveWheelClick.Size = new System.Drawing.Size(152, 16);
			this.chkActiveWheelClick.TabIndex = 8;
			this.chkActiveWheelClick.Text = "ホイールクリック";
			// 
			// chkActiveCommandLine
			// 
			this.chkActiveCommandLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveCommandLine.Location = new System.Drawing.Point(16, 120);
			this.chkActiveCommandLine.Name = "chkActiveCommandLine";
			this.chkActiveCommandLine.Size = new System.Drawing.Size(152, 16);
			this.chkActiveCommandLine.TabIndex = 4;
			this.chkActiveCommandLine.Text = "起動中に渡されたURL";
			// 
			// chkActiveTabLock
			// 
			this.chkActiveTabLock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveTabLock.Location = new System.Drawing.Point(208, 120);
			this.chkActiveTabLock.Name = "chkActiveTabLock";
			this.chkActiveTabLock.Size = new System.Drawing.Size(144, 16);
			this.chkActiveTabLock.TabIndex = 9;
			this.chkActiveTabLock.Text = "ロックされたタブのリンク";
			// 
			// chkActiveNewWindow
			// 
			this.chkActiveNewWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveNewWindow.Location = new System.Drawing.Point(208, 72);
			this.chkActiveNewWindow.Name = "chkActiveNewWindow";
			this.chkActiveNewWindow.Size = new System.Drawing.Size(152, 16);
			this.chkActiveNewWindow.TabIndex = 7;
			this.chkActiveNewWindow.Text = "Shift+Click、ポップアップ等";
			// 
			// chkActiveSelectedText
			// 
			this.chkActiveSelectedText.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveSelectedText.Location = new System.Drawing.Point(208, 48);
			this.chkActiveSelectedText.Name = "chkActiveSelectedText";
			this.chkActiveSelectedText.Size = new System.Drawing.Size(128, 16);
			this.chkActiveSelectedText.TabIndex = 6;
			this.chkActiveSelectedText.Text = "選択中の文字列";
			// 
			// chkActiveSelectedLink
			// 
			this.chkActiveSelectedLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveSelectedLink.Location = new System.Drawing.Point(208, 24);
			this.chkActiveSelectedLink.Name = "chkActiveSelectedLink";
			this.chkActiveSelectedLink.Size = new System.Drawing.Size(112, 16);
			this.chkActiveSelectedLink.TabIndex = 5;
			this.chkActiveSelectedLink.Text = "選択中のリンク";
			// 
			// chkActiveAddressBar
			// 
			this.chkActiveAddressBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveAddressBar.Location = new System.Drawing.Point(16, 96);
			this.chkActiveAddressBar.Name = "chkActiveAddressBar";
			this.chkActiveAddressBar.Size = new System.Drawing.Size(80, 16);
			this.chkActiveAddressBar.TabIndex = 3;
			this.chkActiveAddressBar.Text = "アドレスバー";
			// 
			// chkActiveHome
			// 
			this.chkActiveHome.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveHome.Location = new System.Drawing.Point(16, 72);
			this.chkActiveHome.Name = "chkActiveHome";
			this.chkActiveHome.Size = new System.Drawing.Size(72, 16);
			this.chkActiveHome.TabIndex = 2;
			this.chkActiveHome.Text = "ホーム";
			// 
			// chkActiveNewTab
			// 
			this.chkActiveNewTab.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveNewTab.Location = new System.Drawing.Point(16, 48);
			this.chkActiveNewTab.Name = "chkActiveNewTab";
			this.chkActiveNewTab.Size = new System.Drawing.Size(192, 16);
			this.chkActiveNewTab.TabIndex = 1;
			this.chkActiveNewTab.Text = "空白タブ、コピータブ、クリップボード";
			// 
			// chkActiveFavorites
			// 
			this.chkActiveFavorites.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveFavorites.Location = new System.Drawing.Point(16, 24);
			this.chkActiveFavorites.Name = "chkActiveFavorites";
			this.chkActiveFavorites.Size = new System.Drawing.Size(120, 16);
			this.chkActiveFavorites.TabIndex = 0;
			this.chkActiveFavorites.Text = "お気に入り、履歴";
			// 
			// gbNew
			// 
			this.gbNew.Controls.Add(this.chkOpenNewAddressBar);
			this.gbNew.Controls.Add(this.chkOpenNewHome);
			this.gbNew.Controls.Add(this.chkOpenNewFavorites);
			this.gbNew.Location = new System.Drawing.Point(16, 56);
			this.gbNew.Name = "gbNew";
			this.gbNew.Size = new System.Drawing.Size(376, 80);
			this.gbNew.TabIndex = 2;
			this.gbNew.TabStop = false;
			this.gbNew.Text = "タブを新しく開くもの";
			// 
			// chkOpenNewAddressBar
			// 
			this.chkOpenNewAddressBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOpenNewAddressBar.Location = new System.Drawing.Point(208, 24);
			this.chkOpenNewAddressBar.Name = "chkOpenNewAddressBar";
			this.chkOpenNewAddressBar.Size = new System.Drawing.Size(96, 16);
			this.chkOpenNewAddressBar.TabIndex = 1;
			this.chkOpenNewAddressBar.Text = "アドレスバー";
			// 
			// chkOpenNewHome
			// 
			this.chkOpenNewHome.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOpenNewHome.Location = new System.Drawing.Point(16, 48);
			this.chkOpenNewHome.Name = "chkOpenNewHome";
			this.chkOpenNewHome.Size = new System.Drawing.Size(120, 16);
			this.chkOpenNewHome.TabIndex = 2;
			this.chkOpenNewHome.Text = "ホーム";
			// 
			// chkOpenNewFavorites
			// 
			this.chkOpenNewFavorites.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOpenNewFavorites.Location = new System.Drawing.Point(16, 24);
			this.chkOpenNewFavorites.Name = "chkOpenNewFavorites";
			this.chkOpenNewFavorites.Size = new System.Drawing.Size(128, 16);
			this.chkOpenNewFavorites.TabIndex = 0;
			this.chkOpenNewFavorites.Text = "お気に入り、履歴";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(112, 16);
			this.label6.TabIndex = 1;
			this.label6.Text = "新規タブの追加位置";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTabInsertPosition
			// 
			this.cmbTabInsertPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabInsertPosition.Items.AddRange(new object[] {
                                                                      "左端",
                                                                      "右端",
                                                                      "アクティブなタブの右隣",
                                                                      "アクティブなタブから開く機能のみ右隣",
                                                                      "アクティブならタブから開く機能のみ右側の未読末尾"});
			this.cmbTabInsertPosition.Location = new System.Drawing.Point(128, 22);
			this.cmbTabInsertPosition.Name = "cmbTabInsertPosition";
			this.cmbTabInsertPosition.Size = new System.Drawing.Size(264, 20);
			this.cmbTabInsertPosition.TabIndex = 0;
			// 
			// gbTabAppearance
			// 
			this.gbTabAppearance.Controls.Add(this.chkShowFavicon);
			this.gbTabAppearance.Controls.Add(this.chkDisplayTooltip);
			this.gbTabAppearance.Controls.Add(this.gbTabList);
			this.gbTabAppearance.Controls.Add(this.chkEllipsisCharacter);
			this.gbTabAppearance.Controls.Add(this.chkShowPopupStatus);
			this.gbTabAppearance.Controls.Add(this.chkMultiLine);
			this.gbTabAppearance.Controls.Add(this.cmbTabPosition);
			this.gbTabAppearance.Controls.Add(this.label10);
			this.gbTabAppearance.Controls.Add(this.chkShowClose);
			this.gbTabAppearance.Controls.Add(this.chkShowAllows);
			this.gbTabAppearance.Controls.Add(this.txtTabWidth);
			this.gbTabAppearance.Controls.Add(this.lbl);
			this.gbTabAppearance.Location = new System.Drawing.Point(128, 8);
			this.gbTabAppearance.Name = "gbTabAppearance";
			this.gbTabAppearance.Size = new System.Drawing.Size(408, 325);
			this.gbTabAppearance.TabIndex = 6;
			this.gbTabAppearance.TabStop = false;
			this.gbTabAppearance.Text = "タブの表示";
			// 
			// chkShowFavicon
			// 
			this.chkShowFavicon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowFavicon.Location = new System.Drawing.Point(16, 24);
			this.chkShowFavicon.Name = "chkShowFavicon";
			this.chkShowFavicon.Size = new System.Drawing.Size(264, 16);
			this.chkShowFavicon.TabIndex = 0;
			this.chkShowFavicon.Text = "サイトの用意したアイコン（favicon）を表示する";
			// 
			// chkDisplayTooltip
			// 
			this.chkDisplayTooltip.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayTooltip.Location = new System.Drawing.Point(16, 168);
			this.chkDisplayTooltip.Name = "chkDisplayTooltip";
			this.chkDisplayTooltip.Size = new System.Drawing.Size(328, 16);
			this.chkDisplayTooltip.TabIndex = 6;
			this.chkDisplayTooltip.Text = "ツールチップを表示する";
			// 
			// gbTabList
			// 
			this.gbTabList.Controls.Add(this.chkMemoryTabDocument);
			this.gbTabList.Controls.Add(this.txtTabListMaxWidth);
			this.gbTabList.Controls.Add(this.label20);
			this.gbTabList.Controls.Add(this.chkTabListAutoMnemonic);
			this.gbTabList.Location = new System.Drawing.Point(15, 218);
			this.gbTabList.Name = "gbTabList";
			this.gbTabList.Size = new System.Drawing.Size(375, 97);
			this.gbTabList.TabIndex = 11;
			this.gbTabList.TabStop = false;
			this.gbTabList.Text = "タブリスト";
			// 
			// chkMemoryTabDocument
			// 
			this.chkMemoryTabDocument.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMemoryTabDocument.Location = new System.Drawing.Point(16, 24);
			this.chkMemoryTabDocument.Name = "chkMemoryTabDocument";
			this.chkMemoryTabDocument.Size = new System.Drawing.Size(344, 16);
			this.chkMemoryTabDocument.TabIndex = 0;
			this.chkMemoryTabDocument.Text = "メモリ上にドキュメントを保存し、切り替えダイアログで検索対象とする";
			// 
			// txtTabListMaxWidth
			// 
			this.txtTabListMaxWidth.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.txtTabListMaxWidth.Location = new System.Drawing.Point(180, 68);
			this.txtTabListMaxWidth.Name = "txtTabListMaxWidth";
			this.txtTabListMaxWidth.Size = new System.Drawing.Size(88, 19);
			this.txtTabListMaxWidth.TabIndex = 3;
			this.txtTabListMaxWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtTabListMaxWidth.Validating += new System.ComponentModel.CancelEventHandler(this.txtTabListMaxWidth_Validating);
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(16, 72);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(146, 12);
			this.label20.TabIndex = 2;
			this.label20.Text = "メニューの最大幅（100-2000）";
			this.label20.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// chkTabListAutoMnemonic
			// 
			this.chkTabListAutoMnemonic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTabListAutoMnemonic.Location = new System.Drawing.Point(16, 48);
			this.chkTabListAutoMnemonic.Name = "chkTabListAutoMnemonic";
			this.chkTabListAutoMnemonic.Size = new System.Drawing.Size(264, 16);
			this.chkTabListAutoMnemonic.TabIndex = 1;
			this.chkTabListAutoMnemonic.Text = "タブリストにアクセラレーターキーを自動付加する";
			// 
			// chkEllipsisCharacter
			// 
			this.chkEllipsisCharacter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEllipsisCharacter.Location = new System.Drawing.Point(16, 144);
			this.chkEllipsisCharacter.Name = "chkEllipsisCharacter";
			this.chkEllipsisCharacter.Size = new System.Drawing.Size(328, 16);
			this.chkEllipsisCharacter.TabIndex = 5;
			this.chkEllipsisCharacter.Text = "タイトルが切れていることを明示的にする （ ... と末尾に付きます）";
			// 
			// chkShowPopupStatus
			// 
			this.chkShowPopupStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowPopupStatus.Location = new System.Drawing.Point(16, 120);
			this.chkShowPopupStatus.Name = "chkShowPopupStatus";
			this.chkShowPopupStatus.Size = new System.Drawing.Size(328, 16);
			this.chkShowPopupStatus.TabIndex = 4;
			this.chkShowPopupStatus.Text = "ポップアップを抑止した際にキャプションにアンダーラインを付ける";
			// 
			// chkMultiLine
			// 
			this.chkMultiLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMultiLine.Location = new System.Drawing.Point(16, 96);
			this.chkMultiLine.Name = "chkMultiLine";
			this.chkMultiLine.Size = new System.Drawing.Size(328, 16);
			this.chkMultiLine.TabIndex = 3;
			this.chkMultiLine.Text = "多段で表示する";
			// 
			// cmbTabPosition
			// 
			this.cmbTabPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabPosition.Items.AddRange(new object[] {
                                                                "上",
                                                                "下",
                                                                "左",
                                                                "右"});
			this.cmbTabPosition.Location = new System.Drawing.Point(118, 190);
			this.cmbTabPosition.Name = "cmbTabPosition";
			this.cmbTabPosition.Size = new System.Drawing.Size(88, 20);
			this.cmbTabPosition.TabIndex = 8;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(14, 194);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(88, 16);
			this.label10.TabIndex = 7;
			this.label10.Text = "タブの表示位置";
			// 
			// chkShowClose
			// 
			this.chkShowClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowClose.Location = new System.Drawing.Point(16, 72);
			this.chkShowClose.Name = "chkShowClose";
			this.chkShowClose.Size = new System.Drawing.Size(280, 16);
			this.chkShowClose.TabIndex = 2;
			this.chkShowClose.Text = "クローズボタンを表示する";
			// 
			// chkShowAllows
			// 
			this.chkShowAllows.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowAllows.Location = new System.Drawing.Point(16, 48);
			this.chkShowAllows.Name = "chkShowAllows";
			this.chkShowAllows.Size = new System.Drawing.Size(264, 16);
			this.chkShowAllows.TabIndex = 1;
			this.chkShowAllows.Text = "カーソルボタンを表示する";
			// 
			// txtTabWidth
			// 
			this.txtTabWidth.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.txtTabWidth.Location = new System.Drawing.Point(342, 191);
			this.txtTabWidth.Name = "txtTabWidth";
			this.txtTabWidth.Size = new System.Drawing.Size(40, 19);
			this.txtTabWidth.TabIndex = 10;
			this.txtTabWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtTabWidth.Validating += new System.ComponentModel.CancelEventHandler(this.txtTabWidth_Validating);
			// 
			// lbl
			// 
			this.lbl.Location = new System.Drawing.Point(238, 191);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(96, 16);
			this.lbl.TabIndex = 9;
			this.lbl.Text = "タブの幅（10-200）";
			this.lbl.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// gbTabAction
			// 
			this.gbTabAction.Controls.Add(this.chkActiveLeftTab);
			this.gbTabAction.Controls.Add(this.gbTabMouse);
			this.gbTabAction.Controls.Add(this.chkTabLoop);
			this.gbTabAction.Controls.Add(this.chkTabWheel);
			this.gbTabAction.Location = new System.Drawing.Point(128, 8);
			this.gbTabAction.Name = "gbTabAction";
			this.gbTabAction.Size = new System.Drawing.Size(408, 325);
			this.gbTabAction.TabIndex = 7;
			this.gbTabAction.TabStop = false;
			this.gbTabAction.Text = "タブの動作";
			// 
			// chkActiveLeftTab
			// 
			this.chkActiveLeftTab.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveLeftTab.Location = new System.Drawing.Point(16, 72);
			this.chkActiveLeftTab.Name = "chkActiveLeftTab";
			this.chkActiveLeftTab.Size = new System.Drawing.Size(368, 16);
			this.chkActiveLeftTab.TabIndex = 2;
			this.chkActiveLeftTab.Text = "アクティブタブを閉じた時に左側のタブをアクティブにする（デフォルトは右）";
			// 
			// gbTabMouse
			// 
			this.gbTabMouse.Controls.Add(this.cmbTabX2Click);
			this.gbTabMouse.Controls.Add(this.label5);
			this.gbTabMouse.Controls.Add(this.cmbTabX1Click);
			this.gbTabMouse.Controls.Add(this.label4);
			this.gbTabMouse.Controls.Add(this.cmbTabRightClick);
			this.gbTabMouse.Controls.Add(this.label3);
			this.gbTabMouse.Controls.Add(this.cmbTabWheelClick);
			this.gbTabMouse.Controls.Add(this.label2);
			this.gbTabMouse.Controls.Add(this.cmbTabLeftDoubleClick);
			this.gbTabMouse.Controls.Add(this.label1);
			this.gbTabMouse.Location = new System.Drawing.Point(16, 163);
			this.gbTabMouse.Name = "gbTabMouse";
			this.gbTabMouse.Size = new System.Drawing.Size(376, 152);
			this.gbTabMouse.TabIndex = 3;
			this.gbTabMouse.TabStop = false;
			this.gbTabMouse.Text = "タブクリックに機能割り当て";
			// 
			// cmbTabX2Click
			// 
			this.cmbTabX2Click.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabX2Click.Items.AddRange(new object[] {
                                                               "何もしない",
                                                               "閉じる",
                                                               "更新",
                                                               "戻る",
                                                               "進む",
                                                               "停止",
                                                               "タブロック"});
			this.cmbTabX2Click.Location = new System.Drawing.Point(136, 120);
			this.cmbTabX2Click.Name = "cmbTabX2Click";
			this.cmbTabX2Click.Size = new System.Drawing.Size(152, 20);
			this.cmbTabX2Click.TabIndex = 9;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 120);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 24);
			this.label5.TabIndex = 8;
			this.label5.Text = "第５ボタンクリック";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTabX1Click
			// 
			this.cmbTabX1Click.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabX1Click.Items.AddRange(new object[] {
                                                               "何もしない",
                                                               "閉じる",
                                                               "更新",
                                                               "戻る",
                                                               "進む",
                                                               "停止",
                                                               "タブロック"});
			this.cmbTabX1Click.Location = new System.Drawing.Point(136, 96);
			this.cmbTabX1Click.Name = "cmbTabX1Click";
			this.cmbTabX1Click.Size = new System.Drawing.Size(152, 20);
			this.cmbTabX1Click.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 24);
			this.label4.TabIndex = 6;
			this.label4.Text = "第４ボタンクリック";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTabRightClick
			// 
			this.cmbTabRightClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabRightClick.Items.AddRange(new object[] {
                                                                  "ポップアップメニュー",
                                                                  "閉じる",
                                                                  "更新",
                                                                  "戻る",
                                                                  "進む",
                                                                  "停止",
                                                                  "タブロック"});
			this.cmbTabRightClick.Location = new System.Drawing.Point(136, 72);
			this.cmbTabRightClick.Name = "cmbTabRightClick";
			this.cmbTabRightClick.Size = new System.Drawing.Size(152, 20);
			this.cmbTabRightClick.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 24);
			this.label3.TabIndex = 4;
			this.label3.Text = "右クリック";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTabWheelClick
			// 
			this.cmbTabWheelClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabWheelClick.Items.AddRange(new object[] {
                                                                  "何もしない",
                                                                  "閉じる",
                                                                  "更新",
                                                                  "戻る",
                                                                  "進む",
                                                                  "停止",
                                                                  "タブロック"});
			this.cmbTabWheelClick.Location = new System.Drawing.Point(136, 48);
			this.cmbTabWheelClick.Name = "cmbTabWheelClick";
			this.cmbTabWheelClick.Size = new System.Drawing.Size(152, 20);
			this.cmbTabWheelClick.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 24);
			this.label2.TabIndex = 2;
			this.label2.Text = "ホイールクリック";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTabLeftDoubleClick
			// 
			this.cmbTabLeftDoubleClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTabLeftDoubleClick.Items.AddRange(new object[] {
                                                                       "何もしない",
                                                                       "閉じる",
                                                                       "更新",
                                                                       "戻る",
                                                                       "進む",
                                                                       "停止",
                                                                       "タブロック"});
			this.cmbTabLeftDoubleClick.Location = new System.Drawing.Point(136, 24);
			this.cmbTabLeftDoubleClick.Name = "cmbTabLeftDoubleClick";
			this.cmbTabLeftDoubleClick.Size = new System.Drawing.Size(152, 20);
			this.cmbTabLeftDoubleClick.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "ダブルクリック";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkTabLoop
			// 
			this.chkTabLoop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTabLoop.Location = new System.Drawing.Point(16, 48);
			this.chkTabLoop.Name = "chkTabLoop";
			this.chkTabLoop.Size = new System.Drawing.Size(296, 16);
			this.chkTabLoop.TabIndex = 1;
			this.chkTabLoop.Text = "タブの切り替えをループにする";
			// 
			// chkTabWheel
			// 
			this.chkTabWheel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTabWheel.Location = new System.Drawing.Point(16, 24);
			this.chkTabWheel.Name = "chkTabWheel";
			this.chkTabWheel.Size = new System.Drawing.Size(296, 16);
			this.chkTabWheel.TabIndex = 0;
			this.chkTabWheel.Text = "マウスのホイールで切り替える";
			// 
			// gbAppearance
			// 
			this.gbAppearance.Controls.Add(this.chkHideMouseCursor);
			this.gbAppearance.Controls.Add(this.chkHideExplorerBar);
			this.gbAppearance.Controls.Add(this.label14);
			this.gbAppearance.Controls.Add(this.cmbTaskTray);
			this.gbAppearance.Controls.Add(this.chkRightSideExplorerBar);
			this.gbAppearance.Controls.Add(this.chkFlatScrollbar);
			this.gbAppearance.Controls.Add(this.chkShortTitle);
			this.gbAppearance.Location = new System.Drawing.Point(128, 8);
			this.gbAppearance.Name = "gbAppearance";
			this.gbAppearance.Size = new System.Drawing.Size(408, 325);
			this.gbAppearance.TabIndex = 8;
			this.gbAppearance.TabStop = false;
			this.gbAppearance.Text = "表示";
			// 
			// chkHideMouseCursor
			// 
			this.chkHideMouseCursor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkHideMouseCursor.Location = new System.Drawing.Point(16, 96);
			this.chkHideMouseCursor.Name = "chkHideMouseCursor";
			this.chkHideMouseCursor.Size = new System.Drawing.Size(376, 12);
			this.chkHideMouseCursor.TabIndex = 3;
			this.chkHideMouseCursor.Text = "キーボード入力時にマウスの移動があるまでマウスカーソルを非表示にする";
			// 
			// chkHideExplorerBar
			// 
			this.chkHideExplorerBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkHideExplorerBar.Location = new System.Drawing.Point(16, 48);
			this.chkHideExplorerBar.Name = "chkHideExplorerBar";
			this.chkHideExplorerBar.Size = new System.Drawing.Size(344, 16);
			this.chkHideExplorerBar.TabIndex = 1;
			this.chkHideExplorerBar.Text = "全画面表示時にエクスプローラーバーを非表示にする";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(14, 144);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(176, 20);
			this.label14.TabIndex = 5;
			this.label14.Text = "タスクトレイの使用および常駐設定";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbTaskTray
			// 
			this.cmbTaskTray.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTaskTray.Items.AddRange(new object[] {
                                                             "使用しない",
                                                             "最小化時に格納",
                                                             "常駐（開いていたタブを閉じる）",
                                                             "常駐（開いていたタブを閉じない）"});
			this.cmbTaskTray.Location = new System.Drawing.Point(198, 144);
			this.cmbTaskTray.Name = "cmbTaskTray";
			this.cmbTaskTray.Size = new System.Drawing.Size(192, 20);
			this.cmbTaskTray.TabIndex = 5;
			// 
			// chkRightSideExplorerBar
			// 
			this.chkRightSideExplorerBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRightSideExplorerBar.Location = new System.Drawing.Point(16, 24);
			this.chkRightSideExplorerBar.Name = "chkRightSideExplorerBar";
			this.chkRightSideExplorerBar.Size = new System.Drawing.Size(344, 16);
			this.chkRightSideExplorerBar.TabIndex = 0;
			this.chkRightSideExplorerBar.Text = "エクスプローラーバーを右側に表示する";
			// 
			// chkFlatScrollbar
			// 
			this.chkFlatScrollbar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFlatScrollbar.Location = new System.Drawing.Point(16, 72);
			this.chkFlatScrollbar.Name = "chkFlatScrollbar";
			this.chkFlatScrollbar.Size = new System.Drawing.Size(280, 16);
			this.chkFlatScrollbar.TabIndex = 2;
			this.chkFlatScrollbar.Text = "フラットスクロールバーを使用する";
			// 
			// chkShortTitle
			// 
			this.chkShortTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShortTitle.Location = new System.Drawing.Point(16, 120);
			this.chkShortTitle.Name = "chkShortTitle";
			this.chkShortTitle.Size = new System.Drawing.Size(264, 16);
			this.chkShortTitle.TabIndex = 4;
			this.chkShortTitle.Text = "ブラウザのタイトルが子供に悪影響だ";
			// 
			// gbAction
			// 
			this.gbAction.Controls.Add(this.chkUsePopupWindow);
			this.gbAction.Controls.Add(this.chkCheckDNS);
			this.gbAction.Controls.Add(this.chkActiveAcceptURL);
			this.gbAction.Controls.Add(this.gbReg);
			this.gbAction.Controls.Add(this.gbHotkey);
			this.gbAction.Controls.Add(this.chkAddReferrer);
			this.gbAction.Location = new System.Drawing.Point(128, 8);
			this.gbAction.Name = "gbAction";
			this.gbAction.Size = new System.Drawing.Size(408, 325);
			this.gbAction.TabIndex = 9;
			this.gbAction.TabStop = false;
			this.gbAction.Text = "動作";
			// 
			// chkUsePopupWindow
			// 
			this.chkUsePopupWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUsePopupWindow.Location = new System.Drawing.Point(16, 24);
			this.chkUsePopupWindow.Name = "chkUsePopupWindow";
			this.chkUsePopupWindow.Size = new System.Drawing.Size(304, 16);
			this.chkUsePopupWindow.TabIndex = 0;
			this.chkUsePopupWindow.Text = "ポップアップを別ウィンドウで表示する";
			// 
			// chkCheckDNS
			// 
			this.chkCheckDNS.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCheckDNS.Location = new System.Drawing.Point(16, 97);
			this.chkCheckDNS.Name = "chkCheckDNS";
			this.chkCheckDNS.Size = new System.Drawing.Size(360, 16);
			this.chkCheckDNS.TabIndex = 4;
			this.chkCheckDNS.Text = "URLを開く動作をスレッド化し、DNSをチェックしてから開く";
			// 
			// chkActiveAcceptURL
			// 
			this.chkActiveAcceptURL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveAcceptURL.Location = new System.Drawing.Point(16, 48);
			this.chkActiveAcceptURL.Name = "chkActiveAcceptURL";
			this.chkActiveAcceptURL.Size = new System.Drawing.Size(304, 16);
			this.chkActiveAcceptURL.TabIndex = 1;
			this.chkActiveAcceptURL.Text = "外部からURLを渡された際にアクティブにする";
			// 
			// gbReg
			// 
			this.gbReg.Controls.Add(this.btnUnReg);
			this.gbReg.Controls.Add(this.btnReg);
			this.gbReg.Location = new System.Drawing.Point(16, 266);
			this.gbReg.Name = "gbReg";
			this.gbReg.Size = new System.Drawing.Size(376, 48);
			this.gbReg.TabIndex = 6;
			this.gbReg.TabStop = false;
			this.gbReg.Text = "関連付け";
			// 
			// btnUnReg
			// 
			this.btnUnReg.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUnReg.Location = new System.Drawing.Point(104, 16);
			this.btnUnReg.Name = "btnUnReg";
			this.btnUnReg.Size = new System.Drawing.Size(72, 24);
			this.btnUnReg.TabIndex = 1;
			this.btnUnReg.Text = "解除";
			this.btnUnReg.Click += new System.EventHandler(this.btnUnReg_Click);
			// 
			// btnReg
			// 
			this.btnReg.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReg.Location = new System.Drawing.Point(16, 16);
			this.btnReg.Name = "btnReg";
			this.btnReg.Size = new System.Drawing.Size(72, 24);
			this.btnReg.TabIndex = 0;
			this.btnReg.Text = "設定";
			this.btnReg.Click += new System.EventHandler(this.btnReg_Click);
			// 
			// gbHotkey
			// 
			this.gbHotkey.Controls.Add(this.cmbHotkey);
			this.gbHotkey.Controls.Add(this.chkWin);
			this.gbHotkey.Controls.Add(this.chkAlt);
			this.gbHotkey.Controls.Add(this.chkShift);
			this.gbHotkey.Controls.Add(this.chkCtrl);
			this.gbHotkey.Location = new System.Drawing.Point(15, 206);
			this.gbHotkey.Name = "gbHotkey";
			this.gbHotkey.Size = new System.Drawing.Size(376, 48);
			this.gbHotkey.TabIndex = 5;
			this.gbHotkey.TabStop = false;
			this.gbHotkey.Text = "ホットキーの設定（次回起動時に有効）";
			// 
			// cmbHotkey
			// 
			this.cmbHotkey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbHotkey.Location = new System.Drawing.Point(272, 16);
			this.cmbHotkey.Name = "cmbHotkey";
			this.cmbHotkey.Size = new System.Drawing.Size(88, 20);
			this.cmbHotkey.TabIndex = 4;
			// 
			// chkWin
			// 
			this.chkWin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkWin.Location = new System.Drawing.Point(208, 16);
			this.chkWin.Name = "chkWin";
			this.chkWin.Size = new System.Drawing.Size(56, 16);
			this.chkWin.TabIndex = 3;
			this.chkWin.Text = "Win";
			// 
			// chkAlt
			// 
			this.chkAlt.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAlt.Location = new System.Drawing.Point(144, 16);
			this.chkAlt.Name = "chkAlt";
			this.chkAlt.Size = new System.Drawing.Size(56, 16);
			this.chkAlt.TabIndex = 2;
			this.chkAlt.Text = "Alt";
			// 
			// chkShift
			// 
			this.chkShift.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShift.Location = new System.Drawing.Point(80, 16);
			this.chkShift.Name = "chkShift";
			this.chkShift.Size = new System.Drawing.Size(56, 16);
			this.chkShift.TabIndex = 1;
			this.chkShift.Text = "Shift";
			// 
			// chkCtrl
			// 
			this.chkCtrl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCtrl.Location = new System.Drawing.Point(16, 16);
			this.chkCtrl.Name = "chkCtrl";
			this.chkCtrl.Size = new System.Drawing.Size(56, 16);
			this.chkCtrl.TabIndex = 0;
			this.chkCtrl.Text = "Ctrl";
			// 
			// chkAddReferrer
			// 
			this.chkAddReferrer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAddReferrer.Location = new System.Drawing.Point(16, 73);
			this.chkAddReferrer.Name = "chkAddReferrer";
			this.chkAddReferrer.Size = new System.Drawing.Size(360, 16);
			this.chkAddReferrer.TabIndex = 3;
			this.chkAddReferrer.Text = "「タブロック」、「選択中のリンクを開く」で開く際にReferrerを付与する";
			// 
			// gbFavoritesAppearance
			// 
			this.gbFavoritesAppearance.Controls.Add(this.chkUseAddHere);
			this.gbFavoritesAppearance.Controls.Add(this.gbLinkbar);
			this.gbFavoritesAppearance.Controls.Add(this.chkAutoMnemonic);
			this.gbFavoritesAppearance.Controls.Add(this.txtFavoritesWidth);
			this.gbFavoritesAppearance.Controls.Add(this.chkFavoritesWidth);
			this.gbFavoritesAppearance.Controls.Add(this.chkDisplayIcon);
			this.gbFavoritesAppearance.Controls.Add(this.chkUseOrder);
			this.gbFavoritesAppearance.Controls.Add(this.txtColumn);
			this.gbFavoritesAppearance.Controls.Add(this.chkMultipleColumn);
			this.gbFavoritesAppearance.Controls.Add(this.chkUseFolderOpen);
			this.gbFavoritesAppearance.Location = new System.Drawing.Point(128, 8);
			this.gbFavoritesAppearance.Name = "gbFavoritesAppearance";
			this.gbFavoritesAppearance.Size = new System.Drawing.Size(408, 325);
			this.gbFavoritesAppearance.TabIndex = 10;
			this.gbFavoritesAppearance.TabStop = false;
			this.gbFavoritesAppearance.Text = "表示";
			// 
			// chkUseAddHere
			// 
			this.chkUseAddHere.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseAddHere.Location = new System.Drawing.Point(15, 72);
			this.chkUseAddHere.Name = "chkUseAddHere";
			this.chkUseAddHere.Size = new System.Drawing.Size(272, 16);
			this.chkUseAddHere.TabIndex = 2;
			this.chkUseAddHere.Text = "「ここに追加」機能を使用する";
			// 
			// gbLinkbar
			// 
			this.gbLinkbar.Controls.Add(this.chkDisplayFaviconOnly);
			this.gbLinkbar.Controls.Add(this.chkDisplayLinkbarFavicon);
			this.gbLinkbar.Controls.Add(this.chkDisplayIconOnly);
			this.gbLinkbar.Controls.Add(this.chkDisplayLinkbarIcon);
			this.gbLinkbar.Location = new System.Drawing.Point(16, 196);
			this.gbLinkbar.Name = "gbLinkbar";
			this.gbLinkbar.Size = new System.Drawing.Size(370, 119);
			this.gbLinkbar.TabIndex = 9;
			this.gbLinkbar.TabStop = false;
			this.gbLinkbar.Text = "リンクバー";
			// 
			// chkDisplayFaviconOnly
			// 
			this.chkDisplayFaviconOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayFaviconOnly.Location = new System.Drawing.Point(13, 63);
			this.chkDisplayFaviconOnly.Name = "chkDisplayFaviconOnly";
			this.chkDisplayFaviconOnly.Size = new System.Drawing.Size(288, 15);
			this.chkDisplayFaviconOnly.TabIndex = 14;
			this.chkDisplayFaviconOnly.Text = "個別のアイコン表示時はアイコンのみ表示する";
			// 
			// chkDisplayLinkbarFavicon
			// 
			this.chkDisplayLinkbarFavicon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayLinkbarFavicon.Location = new System.Drawing.Point(13, 40);
			this.chkDisplayLinkbarFavicon.Name = "chkDisplayLinkbarFavicon";
			this.chkDisplayLinkbarFavicon.Size = new System.Drawing.Size(288, 15);
			this.chkDisplayLinkbarFavicon.TabIndex = 1;
			this.chkDisplayLinkbarFavicon.Text = "個別のアイコン（favicon）を表示する";
			// 
			// chkDisplayIconOnly
			// 
			this.chkDisplayIconOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayIconOnly.Location = new System.Drawing.Point(13, 86);
			this.chkDisplayIconOnly.Name = "chkDisplayIconOnly";
			this.chkDisplayIconOnly.Size = new System.Drawing.Size(288, 16);
			this.chkDisplayIconOnly.TabIndex = 3;
			this.chkDisplayIconOnly.Text = "ショートカットファイル（.lnk）はアイコンのみ表示する";
			// 
			// chkDisplayLinkbarIcon
			// 
			this.chkDisplayLinkbarIcon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayLinkbarIcon.Location = new System.Drawing.Point(13, 18);
			this.chkDisplayLinkbarIcon.Name = "chkDisplayLinkbarIcon";
			this.chkDisplayLinkbarIcon.Size = new System.Drawing.Size(280, 16);
			this.chkDisplayLinkbarIcon.TabIndex = 0;
			this.chkDisplayLinkbarIcon.Text = "アイコンを表示する";
			// 
			// chkAutoMnemonic
			// 
			this.chkAutoMnemonic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoMnemonic.Location = new System.Drawing.Point(15, 120);
			this.chkAutoMnemonic.Name = "chkAutoMnemonic";
			this.chkAutoMnemonic.Size = new System.Drawing.Size(232, 16);
			this.chkAutoMnemonic.TabIndex = 4;
			this.chkAutoMnemonic.Text = "アクセラレーターキーを自動付加する";
			// 
			// txtFavoritesWidth
			// 
			this.txtFavoritesWidth.Location = new System.Drawing.Point(231, 166);
			this.txtFavoritesWidth.Name = "txtFavoritesWidth";
			this.txtFavoritesWidth.Size = new System.Drawing.Size(64, 19);
			this.txtFavoritesWidth.TabIndex = 8;
			this.txtFavoritesWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtFavoritesWidth.Validating += new System.ComponentModel.CancelEventHandler(this.txtFavoritesWidth_Validating);
			// 
			// chkFavoritesWidth
			// 
			this.chkFavoritesWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFavoritesWidth.Location = new System.Drawing.Point(15, 168);
			this.chkFavoritesWidth.Name = "chkFavoritesWidth";
			this.chkFavoritesWidth.Size = new System.Drawing.Size(208, 16);
			this.chkFavoritesWidth.TabIndex = 7;
			this.chkFavoritesWidth.Text = "メニューの最大幅を指定する(100-300)";
			// 
			// chkDisplayIcon
			// 
			this.chkDisplayIcon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDisplayIcon.Location = new System.Drawing.Point(15, 96);
			this.chkDisplayIcon.Name = "chkDisplayIcon";
			this.chkDisplayIcon.Size = new System.Drawing.Size(288, 16);
			this.chkDisplayIcon.TabIndex = 3;
			this.chkDisplayIcon.Text = "メニューにアイコンを表示する";
			// 
			// chkUseOrder
			// 
			this.chkUseOrder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseOrder.Location = new System.Drawing.Point(16, 24);
			this.chkUseOrder.Name = "chkUseOrder";
			this.chkUseOrder.Size = new System.Drawing.Size(232, 16);
			this.chkUseOrder.TabIndex = 0;
			this.chkUseOrder.Text = "IEの並び順を使用する";
			// 
			// txtColumn
			// 
			this.txtColumn.Location = new System.Drawing.Point(231, 142);
			this.txtColumn.Name = "txtColumn";
			this.txtColumn.Size = new System.Drawing.Size(64, 19);
			this.txtColumn.TabIndex = 6;
			this.txtColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtColumn.Validating += new System.ComponentModel.CancelEventHandler(this.txtColumn_Validating);
			// 
			// chkMultipleColumn
			// 
			this.chkMultipleColumn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMultipleColumn.Location = new System.Drawing.Point(15, 144);
			this.chkMultipleColumn.Name = "chkMultipleColumn";
			this.chkMultipleColumn.Size = new System.Drawing.Size(152, 16);
			this.chkMultipleColumn.TabIndex = 5;
			this.chkMultipleColumn.Text = "段組で表示する（10-100）";
			// 
			// chkUseFolderOpen
			// 
			this.chkUseFolderOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseFolderOpen.Location = new System.Drawing.Point(16, 48);
			this.chkUseFolderOpen.Name = "chkUseFolderOpen";
			this.chkUseFolderOpen.Size = new System.Drawing.Size(272, 16);
			this.chkUseFolderOpen.TabIndex = 1;
			this.chkUseFolderOpen.Text = "「フォルダ配下を全て開く」機能を使用する";
			// 
			// gbFavoritesAction
			// 
			this.gbFavoritesAction.Controls.Add(this.chkCloseOtherFolder);
			this.gbFavoritesAction.Controls.Add(this.chkAutoReload);
			this.gbFavoritesAction.Location = new System.Drawing.Point(128, 8);
			this.gbFavoritesAction.Name = "gbFavoritesAction";
			this.gbFavoritesAction.Size = new System.Drawing.Size(408, 325);
			this.gbFavoritesAction.TabIndex = 11;
			this.gbFavoritesAction.TabStop = false;
			this.gbFavoritesAction.Text = "動作";
			// 
			// chkCloseOtherFolder
			// 
			this.chkCloseOtherFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCloseOtherFolder.Location = new System.Drawing.Point(16, 48);
			this.chkCloseOtherFolder.Name = "chkCloseOtherFolder";
			this.chkCloseOtherFolder.Size = new System.Drawing.Size(344, 16);
			this.chkCloseOtherFolder.TabIndex = 6;
			this.chkCloseOtherFolder.Text = "エクスプローラーバーでアクティブなフォルダ以外は自動で閉じる";
			// 
			// chkAutoReload
			// 
			this.chkAutoReload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoReload.Location = new System.Drawing.Point(16, 24);
			this.chkAutoReload.Name = "chkAutoReload";
			this.chkAutoReload.Size = new System.Drawing.Size(288, 16);
			this.chkAutoReload.TabIndex = 5;
			this.chkAutoReload.Text = "お気に入りの追加／整理時に自動で再構築を行う";
			// 
			// gbAddressBar
			// 
			this.gbAddressBar.Controls.Add(this.chkSingleSelect);
			this.gbAddressBar.Controls.Add(this.chkAutoIMEOff);
			this.gbAddressBar.Controls.Add(this.gbCtrlShiftEnter);
			this.gbAddressBar.Controls.Add(this.gbShiftEnter);
			this.gbAddressBar.Controls.Add(this.gbCtrlEnter);
			this.gbAddressBar.Controls.Add(this.chkUseAutoComplete);
			this.gbAddressBar.Location = new System.Drawing.Point(128, 8);
			this.gbAddressBar.Name = "gbAddressBar";
			this.gbAddressBar.Size = new System.Drawing.Size(408, 325);
			this.gbAddressBar.TabIndex = 12;
			this.gbAddressBar.TabStop = false;
			this.gbAddressBar.Text = "アドレスバー";
			// 
			// chkSingleSelect
			// 
			this.chkSingleSelect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSingleSelect.Location = new System.Drawing.Point(16, 72);
			this.chkSingleSelect.Name = "chkSingleSelect";
			this.chkSingleSelect.Size = new System.Drawing.Size(344, 16);
			this.chkSingleSelect.TabIndex = 2;
			this.chkSingleSelect.Text = "クリック時に全選択状態にする";
			// 
			// chkAutoIMEOff
			// 
			this.chkAutoIMEOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoIMEOff.Location = new System.Drawing.Point(16, 48);
			this.chkAutoIMEOff.Name = "chkAutoIMEOff";
			this.chkAutoIMEOff.Size = new System.Drawing.Size(344, 16);
			this.chkAutoIMEOff.TabIndex = 1;
			this.chkAutoIMEOff.Text = "アドレスバーにフォーカスがある場合は自動でIMEをオフにする";
			// 
			// gbCtrlShiftEnter
			// 
			this.gbCtrlShiftEnter.Controls.Add(this.txtCtrlShiftEnter2);
			this.gbCtrlShiftEnter.Controls.Add(this.label9);
			this.gbCtrlShiftEnter.Controls.Add(this.txtCtrlShiftEnter1);
			this.gbCtrlShiftEnter.Controls.Add(this.rdoCtrlShiftEnter2);
			this.gbCtrlShiftEnter.Controls.Add(this.rdoCtrlShiftEnter1);
			this.gbCtrlShiftEnter.Location = new System.Drawing.Point(16, 250);
			this.gbCtrlShiftEnter.Name = "gbCtrlShiftEnter";
			this.gbCtrlShiftEnter.Size = new System.Drawing.Size(376, 64);
			this.gbCtrlShiftEnter.TabIndex = 5;
			this.gbCtrlShiftEnter.TabStop = false;
			this.gbCtrlShiftEnter.Text = "Ctrl+Shift+Enter";
			// 
			// txtCtrlShiftEnter2
			// 
			this.txtCtrlShiftEnter2.Location = new System.Drawing.Point(264, 36);
			this.txtCtrlShiftEnter2.Name = "txtCtrlShiftEnter2";
			this.txtCtrlShiftEnter2.Size = new System.Drawing.Size(96, 19);
			this.txtCtrlShiftEnter2.TabIndex = 4;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(200, 40);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(72, 16);
			this.label9.TabIndex = 3;
			this.label9.Text = "+ address +";
			// 
			// txtCtrlShiftEnter1
			// 
			this.txtCtrlShiftEnter1.Location = new System.Drawing.Point(104, 36);
			this.txtCtrlShiftEnter1.Name = "txtCtrlShiftEnter1";
			this.txtCtrlShiftEnter1.Size = new System.Drawing.Size(96, 19);
			this.txtCtrlShiftEnter1.TabIndex = 2;
			// 
			// rdoCtrlShiftEnter2
			// 
			this.rdoCtrlShiftEnter2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoCtrlShiftEnter2.Location = new System.Drawing.Point(16, 40);
			this.rdoCtrlShiftEnter2.Name = "rdoCtrlShiftEnter2";
			this.rdoCtrlShiftEnter2.Size = new System.Drawing.Size(80, 16);
			this.rdoCtrlShiftEnter2.TabIndex = 1;
			this.rdoCtrlShiftEnter2.Text = "ドメイン補完";
			// 
			// rdoCtrlShiftEnter1
			// 
			this.rdoCtrlShiftEnter1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoCtrlShiftEnter1.Location = new System.Drawing.Point(16, 16);
			this.rdoCtrlShiftEnter1.Name = "rdoCtrlShiftEnter1";
			this.rdoCtrlShiftEnter1.Size = new System.Drawing.Size(248, 16);
			this.rdoCtrlShiftEnter1.TabIndex = 0;
			this.rdoCtrlShiftEnter1.Text = "新規タブで開く設定の逆の動きで開く";
			// 
			// gbShiftEnter
			// 
			this.gbShiftEnter.Controls.Add(this.txtShiftEnter2);
			this.gbShiftEnter.Controls.Add(this.label8);
			this.gbShiftEnter.Controls.Add(this.txtShiftEnter1);
			this.gbShiftEnter.Controls.Add(this.rdoShiftEnter2);
			this.gbShiftEnter.Controls.Add(this.rdoShiftEnter1);
			this.gbShiftEnter.Location = new System.Drawing.Point(16, 178);
			this.gbShiftEnter.Name = "gbShiftEnter";
			this.gbShiftEnter.Size = new System.Drawing.Size(376, 64);
			this.gbShiftEnter.TabIndex = 4;
			this.gbShiftEnter.TabStop = false;
			this.gbShiftEnter.Text = "Shift+Enter";
			// 
			// txtShiftEnter2
			// 
			this.txtShiftEnter2.Location = new System.Drawing.Point(264, 36);
			this.txtShiftEnter2.Name = "txtShiftEnter2";
			this.txtShiftEnter2.Size = new System.Drawing.Size(96, 19);
			this.txtShiftEnter2.TabIndex = 4;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(200, 40);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 16);
			this.label8.TabIndex = 3;
			this.label8.Text = "+ address +";
			// 
			// txtShiftEnter1
			// 
			this.txtShiftEnter1.Location = new System.Drawing.Point(104, 36);
			this.txtShiftEnter1.Name = "txtShiftEnter1";
			this.txtShiftEnter1.Size = new System.Drawing.Size(96, 19);
			this.txtShiftEnter1.TabIndex = 2;
			// 
			// rdoShiftEnter2
			// 
			this.rdoShiftEnter2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoShiftEnter2.Location = new System.Drawing.Point(16, 40);
			this.rdoShiftEnter2.Name = "rdoShiftEnter2";
			this.rdoShiftEnter2.Size = new System.Drawing.Size(80, 16);
			this.rdoShiftEnter2.TabIndex = 1;
			this.rdoShiftEnter2.Text = "ドメイン補完";
			// 
			// rdoShiftEnter1
			// 
			this.rdoShiftEnter1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoShiftEnter1.Location = new System.Drawing.Point(16, 16);
			this.rdoShiftEnter1.Name = "rdoShiftEnter1";
			this.rdoShiftEnter1.Size = new System.Drawing.Size(248, 16);
			this.rdoShiftEnter1.TabIndex = 0;
			this.rdoShiftEnter1.Text = "新規タブで開く設定の逆の動きで開く";
			// 
			// gbCtrlEnter
			// 
			this.gbCtrlEnter.Controls.Add(this.txtCtrlEnter2);
			this.gbCtrlEnter.Controls.Add(this.label7);
			this.gbCtrlEnter.Controls.Add(this.txtCtrlEnter1);
			this.gbCtrlEnter.Controls.Add(this.rdoCtrlEnter2);
			this.gbCtrlEnter.Controls.Add(this.rdoCtrlEnter1);
			this.gbCtrlEnter.Location = new System.Drawing.Point(16, 106);
			this.gbCtrlEnter.Name = "gbCtrlEnter";
			this.gbCtrlEnter.Size = new System.Drawing.Size(376, 64);
			this.gbCtrlEnter.TabIndex = 3;
			this.gbCtrlEnter.TabStop = false;
			this.gbCtrlEnter.Text = "Ctrl+Enter";
			// 
			// txtCtrlEnter2
			// 
			this.txtCtrlEnter2.Location = new System.Drawing.Point(264, 36);
			this.txtCtrlEnter2.Name = "txtCtrlEnter2";
			this.txtCtrlEnter2.Size = new System.Drawing.Size(96, 19);
			this.txtCtrlEnter2.TabIndex = 4;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(200, 40);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 16);
			this.label7.TabIndex = 3;
			this.label7.Text = "+ address +";
			// 
			// txtCtrlEnter1
			// 
			this.txtCtrlEnter1.Location = new System.Drawing.Point(104, 36);
			this.txtCtrlEnter1.Name = "txtCtrlEnter1";
			this.txtCtrlEnter1.Size = new System.Drawing.Size(96, 19);
			this.txtCtrlEnter1.TabIndex = 2;
			// 
			// rdoCtrlEnter2
			// 
			this.rdoCtrlEnter2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoCtrlEnter2.Location = new System.Drawing.Point(16, 40);
			this.rdoCtrlEnter2.Name = "rdoCtrlEnter2";
			this.rdoCtrlEnter2.Size = new System.Drawing.Size(80, 16);
			this.rdoCtrlEnter2.TabIndex = 1;
			this.rdoCtrlEnter2.Text = "ドメイン補完";
			// 
			// rdoCtrlEnter1
			// 
			this.rdoCtrlEnter1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoCtrlEnter1.Location = new System.Drawing.Point(16, 16);
			this.rdoCtrlEnter1.Name = "rdoCtrlEnter1";
			this.rdoCtrlEnter1.Size = new System.Drawing.Size(248, 16);
			this.rdoCtrlEnter1.TabIndex = 0;
			this.rdoCtrlEnter1.Text = "新規タブで開く設定の逆の動きで開く";
			// 
			// chkUseAutoComplete
			// 
			this.chkUseAutoComplete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseAutoComplete.Location = new System.Drawing.Point(16, 24);
			this.chkUseAutoComplete.Name = "chkUseAutoComplete";
			this.chkUseAutoComplete.Size = new System.Drawing.Size(296, 16);
			this.chkUseAutoComplete.TabIndex = 0;
			this.chkUseAutoComplete.Text = "オートコンプリートを使用する （次回起動時に有効）";
			// 
			// gbGroupTabAppearance
			// 
			this.gbGroupTabAppearance.Controls.Add(this.cmbGroupTabPosition);
			this.gbGroupTabAppearance.Controls.Add(this.label11);
			this.gbGroupTabAppearance.Controls.Add(this.chkShowGroupClose);
			this.gbGroupTabAppearance.Controls.Add(this.chkShowGroupAllows);
			this.gbGroupTabAppearance.Controls.Add(this.txtGroupTabWidth);
			this.gbGroupTabAppearance.Controls.Add(this.label12);
			this.gbGroupTabAppearance.Controls.Add(this.chkUseGroupTab);
			this.gbGroupTabAppearance.Location = new System.Drawing.Point(128, 8);
			this.gbGroupTabAppearance.Name = "gbGroupTabAppearance";
			this.gbGroupTabAppearance.Size = new System.Drawing.Size(408, 325);
			this.gbGroupTabAppearance.TabIndex = 15;
			this.gbGroupTabAppearance.TabStop = false;
			this.gbGroupTabAppearance.Text = "グループタブの表示";
			// 
			// cmbGroupTabPosition
			// 
			this.cmbGroupTabPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabPosition.Items.AddRange(new object[] {
                                                                     "上",
                                                                     "下",
                                                                     "左",
                                                                     "右"});
			this.cmbGroupTabPosition.Location = new System.Drawing.Point(118, 100);
			this.cmbGroupTabPosition.Name = "cmbGroupTabPosition";
			this.cmbGroupTabPosition.Size = new System.Drawing.Size(88, 20);
			this.cmbGroupTabPosition.TabIndex = 4;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(14, 104);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(88, 16);
			this.label11.TabIndex = 3;
			this.label11.Text = "タブの表示位置";
			// 
			// chkShowGroupClose
			// 
			this.chkShowGroupClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowGroupClose.Location = new System.Drawing.Point(16, 72);
			this.chkShowGroupClose.Name = "chkShowGroupClose";
			this.chkShowGroupClose.Size = new System.Drawing.Size(280, 16);
			this.chkShowGroupClose.TabIndex = 2;
			this.chkShowGroupClose.Text = "クローズボタンを表示する";
			// 
			// chkShowGroupAllows
			// 
			this.chkShowGroupAllows.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowGroupAllows.Location = new System.Drawing.Point(16, 48);
			this.chkShowGroupAllows.Name = "chkShowGroupAllows";
			this.chkShowGroupAllows.Size = new System.Drawing.Size(264, 16);
			this.chkShowGroupAllows.TabIndex = 1;
			this.chkShowGroupAllows.Text = "カーソルボタンを表示する";
			// 
			// txtGroupTabWidth
			// 
			this.txtGroupTabWidth.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.txtGroupTabWidth.Location = new System.Drawing.Point(118, 132);
			this.txtGroupTabWidth.Name = "txtGroupTabWidth";
			this.txtGroupTabWidth.Size = new System.Drawing.Size(88, 19);
			this.txtGroupTabWidth.TabIndex = 6;
			this.txtGroupTabWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtGroupTabWidth.Validating += new System.ComponentModel.CancelEventHandler(this.txtTabWidth_Validating);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(14, 132);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(96, 16);
			this.label12.TabIndex = 5;
			this.label12.Text = "タブの幅（10-200）";
			this.label12.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// chkUseGroupTab
			// 
			this.chkUseGroupTab.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseGroupTab.Location = new System.Drawing.Point(16, 24);
			this.chkUseGroupTab.Name = "chkUseGroupTab";
			this.chkUseGroupTab.Size = new System.Drawing.Size(264, 16);
			this.chkUseGroupTab.TabIndex = 0;
			this.chkUseGroupTab.Text = "グループタブを使用する　（次回起動時有効）";
			// 
			// gbGroupTabAction
			// 
			this.gbGroupTabAction.Controls.Add(this.chkGroupThrough);
			this.gbGroupTabAction.Controls.Add(this.gbGroupTabMouse);
			this.gbGroupTabAction.Controls.Add(this.chkGroupTabLoop);
			this.gbGroupTabAction.Controls.Add(this.chkGroupTabWheel);
			this.gbGroupTabAction.Location = new System.Drawing.Point(128, 8);
			this.gbGroupTabAction.Name = "gbGroupTabAction";
			this.gbGroupTabAction.Size = new System.Drawing.Size(408, 325);
			this.gbGroupTabAction.TabIndex = 16;
			this.gbGroupTabAction.TabStop = false;
			this.gbGroupTabAction.Text = "グループタブの動作";
			// 
			// chkGroupThrough
			// 
			this.chkGroupThrough.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkGroupThrough.Location = new System.Drawing.Point(16, 72);
			this.chkGroupThrough.Name = "chkGroupThrough";
			this.chkGroupThrough.Size = new System.Drawing.Size(320, 16);
			this.chkGroupThrough.TabIndex = 6;
			this.chkGroupThrough.Text = "グループ内の端タブでの切り替えで隣のグループに切り替える";
			// 
			// gbGroupTabMouse
			// 
			this.gbGroupTabMouse.Controls.Add(this.cmbGroupTabX2Click);
			this.gbGroupTabMouse.Controls.Add(this.label15);
			this.gbGroupTabMouse.Controls.Add(this.cmbGroupTabX1Click);
			this.gbGroupTabMouse.Controls.Add(this.label18);
			this.gbGroupTabMouse.Controls.Add(this.cmbGroupTabRightClick);
			this.gbGroupTabMouse.Controls.Add(this.label19);
			this.gbGroupTabMouse.Controls.Add(this.cmbGroupTabWheelClick);
			this.gbGroupTabMouse.Controls.Add(this.label16);
			this.gbGroupTabMouse.Controls.Add(this.cmbGroupTabLeftDoubleClick);
			this.gbGroupTabMouse.Controls.Add(this.label17);
			this.gbGroupTabMouse.Location = new System.Drawing.Point(16, 160);
			this.gbGroupTabMouse.Name = "gbGroupTabMouse";
			this.gbGroupTabMouse.Size = new System.Drawing.Size(376, 154);
			this.gbGroupTabMouse.TabIndex = 8;
			this.gbGroupTabMouse.TabStop = false;
			this.gbGroupTabMouse.Text = "タブクリックに機能割り当て";
			// 
			// cmbGroupTabX2Click
			// 
			this.cmbGroupTabX2Click.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabX2Click.Items.AddRange(new object[] {
                                                                    "何もしない",
                                                                    "閉じる / 子タブを全て閉じる",
                                                                    "全て更新",
                                                                    "全て停止",
                                                                    "カスタマイズ",
                                                                    "タブリスト",
                                                                    "ポップアップメニュー"});
			this.cmbGroupTabX2Click.Location = new System.Drawing.Point(136, 120);
			this.cmbGroupTabX2Click.Name = "cmbGroupTabX2Click";
			this.cmbGroupTabX2Click.Size = new System.Drawing.Size(152, 20);
			this.cmbGroupTabX2Click.TabIndex = 9;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(16, 120);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(88, 24);
			this.label15.TabIndex = 8;
			this.label15.Text = "第５ボタンクリック";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbGroupTabX1Click
			// 
			this.cmbGroupTabX1Click.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabX1Click.Items.AddRange(new object[] {
                                                                    "何もしない",
                                                                    "閉じる / 子タブを全て閉じる",
                                                                    "全て更新",
                                                                    "全て停止",
                                                                    "カスタマイズ",
                                                                    "タブリスト",
                                                                    "ポップアップメニュー"});
			this.cmbGroupTabX1Click.Location = new System.Drawing.Point(136, 96);
			this.cmbGroupTabX1Click.Name = "cmbGroupTabX1Click";
			this.cmbGroupTabX1Click.Size = new System.Drawing.Size(152, 20);
			this.cmbGroupTabX1Click.TabIndex = 7;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(16, 96);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(88, 24);
			this.label18.TabIndex = 6;
			this.label18.Text = "第４ボタンクリック";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbGroupTabRightClick
			// 
			this.cmbGroupTabRightClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabRightClick.Items.AddRange(new object[] {
                                                                       "ポップアップメニュー",
                                                                       "閉じる / 子タブを全て閉じる",
                                                                       "全て更新",
                                                                       "全て停止",
                                                                       "カスタマイズ",
                                                                       "タブリスト"});
			this.cmbGroupTabRightClick.Location = new System.Drawing.Point(136, 72);
			this.cmbGroupTabRightClick.Name = "cmbGroupTabRightClick";
			this.cmbGroupTabRightClick.Size = new System.Drawing.Size(152, 20);
			this.cmbGroupTabRightClick.TabIndex = 5;
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(16, 72);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(88, 24);
			this.label19.TabIndex = 4;
			this.label19.Text = "右クリック";
			this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbGroupTabWheelClick
			// 
			this.cmbGroupTabWheelClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabWheelClick.Items.AddRange(new object[] {
                                                                       "何もしない",
                                                                       "閉じる / 子タブを全て閉じる",
                                                                       "全て更新",
                                                                       "全て停止",
                                                                       "カスタマイズ",
                                                                       "タブリスト",
                                                                       "ポップアップメニュー"});
			this.cmbGroupTabWheelClick.Location = new System.Drawing.Point(136, 48);
			this.cmbGroupTabWheelClick.Name = "cmbGroupTabWheelClick";
			this.cmbGroupTabWheelClick.Size = new System.Drawing.Size(152, 20);
			this.cmbGroupTabWheelClick.TabIndex = 3;
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(16, 48);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(88, 24);
			this.label16.TabIndex = 2;
			this.label16.Text = "ホイールクリック";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbGroupTabLeftDoubleClick
			// 
			this.cmbGroupTabLeftDoubleClick.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabLeftDoubleClick.Items.AddRange(new object[] {
                                                                            "何もしない",
                                                                            "閉じる / 子タブを全て閉じる",
                                                                            "全て更新",
                                                                            "全て停止",
                                                                            "カスタマイズ"});
			this.cmbGroupTabLeftDoubleClick.Location = new System.Drawing.Point(136, 24);
			this.cmbGroupTabLeftDoubleClick.Name = "cmbGroupTabLeftDoubleClick";
			this.cmbGroupTabLeftDoubleClick.Size = new System.Drawing.Size(152, 20);
			this.cmbGroupTabLeftDoubleClick.TabIndex = 1;
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(16, 24);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(88, 24);
			this.label17.TabIndex = 0;
			this.label17.Text = "ダブルクリック";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkGroupTabLoop
			// 
			this.chkGroupTabLoop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkGroupTabLoop.Location = new System.Drawing.Point(16, 48);
			this.chkGroupTabLoop.Name = "chkGroupTabLoop";
			this.chkGroupTabLoop.Size = new System.Drawing.Size(296, 16);
			this.chkGroupTabLoop.TabIndex = 5;
			this.chkGroupTabLoop.Text = "タブの切り替えをループにする";
			// 
			// chkGroupTabWheel
			// 
			this.chkGroupTabWheel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkGroupTabWheel.Location = new System.Drawing.Point(16, 24);
			this.chkGroupTabWheel.Name = "chkGroupTabWheel";
			this.chkGroupTabWheel.Size = new System.Drawing.Size(296, 16);
			this.chkGroupTabWheel.TabIndex = 4;
			this.chkGroupTabWheel.Text = "マウスのホイールで切り替える";
			// 
			// gbStartup
			// 
			this.gbStartup.Controls.Add(this.chkStopStartupNavigate);
			this.gbStartup.Controls.Add(this.chkActiveBackup);
			this.gbStartup.Controls.Add(this.chkRestoreTempGroup);
			this.gbStartup.Controls.Add(this.chkSaveHTML);
			this.gbStartup.Controls.Add(this.rdoAutoSave);
			this.gbStartup.Controls.Add(this.btnListBrowse);
			this.gbStartup.Controls.Add(this.btnFolderBrowse);
			this.gbStartup.Controls.Add(this.txtListPath);
			this.gbStartup.Controls.Add(this.rdoList);
			this.gbStartup.Controls.Add(this.txtFolderPath);
			this.gbStartup.Controls.Add(this.rdoFolder);
			this.gbStartup.Controls.Add(this.chkOpenStartup);
			this.gbStartup.Location = new System.Drawing.Point(128, 8);
			this.gbStartup.Name = "gbStartup";
			this.gbStartup.Size = new System.Drawing.Size(408, 325);
			this.gbStartup.TabIndex = 17;
			this.gbStartup.TabStop = false;
			this.gbStartup.Text = "スタートアップ　（グループタブ使用時はグループのカスタマイズから行ってください）";
			// 
			// chkActiveBackup
			// 
			this.chkActiveBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveBackup.Location = new System.Drawing.Point(16, 295);
			this.chkActiveBackup.Name = "chkActiveBackup";
			this.chkActiveBackup.Size = new System.Drawing.Size(376, 16);
			this.chkActiveBackup.TabIndex = 11;
			this.chkActiveBackup.Text = "ページ読み込み開始時にURLリストを保存し、異常終了した際に復元させる";
			// 
			// chkRestoreTempGroup
			// 
			this.chkRestoreTempGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRestoreTempGroup.Location = new System.Drawing.Point(16, 271);
			this.chkRestoreTempGroup.Name = "chkRestoreTempGroup";
			this.chkRestoreTempGroup.Size = new System.Drawing.Size(344, 16);
			this.chkRestoreTempGroup.TabIndex = 10;
			this.chkRestoreTempGroup.Text = "終了時に全ての非固定グループで開いていたタブを保存・復元する";
			// 
			// chkSaveHTML
			// 
			this.chkSaveHTML.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSaveHTML.Location = new System.Drawing.Point(224, 144);
			this.chkSaveHTML.Name = "chkSaveHTML";
			this.chkSaveHTML.Size = new System.Drawing.Size(80, 16);
			this.chkSaveHTML.TabIndex = 8;
			this.chkSaveHTML.Text = "HTML形式";
			// 
			// rdoAutoSave
			// 
			this.rdoAutoSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoAutoSave.Location = new System.Drawing.Point(16, 144);
			this.rdoAutoSave.Name = "rdoAutoSave";
			this.rdoAutoSave.Size = new System.Drawing.Size(200, 16);
			this.rdoAutoSave.TabIndex = 7;
			this.rdoAutoSave.Text = "終了時に開いていたURLを自動保存";
			this.rdoAutoSave.CheckedChanged += new System.EventHandler(this.rdoChanged);
			// 
			// btnListBrowse
			// 
			this.btnListBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnListBrowse.Location = new System.Drawing.Point(272, 112);
			this.btnListBrowse.Name = "btnListBrowse";
			this.btnListBrowse.Size = new System.Drawing.Size(56, 22);
			this.btnListBrowse.TabIndex = 6;
			this.btnListBrowse.Text = "参照";
			this.btnListBrowse.Click += new System.EventHandler(this.btnListBrowse_Click);
			// 
			// btnFolderBrowse
			// 
			this.btnFolderBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFolderBrowse.Location = new System.Drawing.Point(272, 72);
			this.btnFolderBrowse.Name = "btnFolderBrowse";
			this.btnFolderBrowse.Size = new System.Drawing.Size(56, 22);
			this.btnFolderBrowse.TabIndex = 3;
			this.btnFolderBrowse.Text = "参照";
			this.btnFolderBrowse.Click += new System.EventHandler(this.btnFolderBrowse_Click);
			// 
			// txtListPath
			// 
			this.txtListPath.Location = new System.Drawing.Point(32, 112);
			this.txtListPath.Name = "txtListPath";
			this.txtListPath.Size = new System.Drawing.Size(232, 19);
			this.txtListPath.TabIndex = 5;
			// 
			// rdoList
			// 
			this.rdoList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoList.Location = new System.Drawing.Point(16, 96);
			this.rdoList.Name = "rdoList";
			this.rdoList.Size = new System.Drawing.Size(120, 16);
			this.rdoList.TabIndex = 4;
			this.rdoList.Text = "リストファイル指定";
			this.rdoList.CheckedChanged += new System.EventHandler(this.rdoChanged);
			// 
			// txtFolderPath
			// 
			this.txtFolderPath.Location = new System.Drawing.Point(32, 72);
			this.txtFolderPath.Name = "txtFolderPath";
			this.txtFolderPath.Size = new System.Drawing.Size(232, 19);
			this.txtFolderPath.TabIndex = 2;
			// 
			// rdoFolder
			// 
			this.rdoFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdoFolder.Location = new System.Drawing.Point(16, 56);
			this.rdoFolder.Name = "rdoFolder";
			this.rdoFolder.Size = new System.Drawing.Size(144, 16);
			this.rdoFolder.TabIndex = 1;
			this.rdoFolder.Text = "フォルダ指定";
			this.rdoFolder.CheckedChanged += new System.EventHandler(this.rdoChanged);
			// 
			// chkOpenStartup
			// 
			this.chkOpenStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOpenStartup.Location = new System.Drawing.Point(16, 24);
			this.chkOpenStartup.Name = "chkOpenStartup";
			this.chkOpenStartup.Size = new System.Drawing.Size(156, 16);
			this.chkOpenStartup.TabIndex = 0;
			this.chkOpenStartup.Text = "起動時に開く";
			// 
			// dlgGroup
			// 
			this.dlgGroup.DefaultExt = "dat";
			this.dlgGroup.OverwritePrompt = false;
			// 
			// gbGroupTabNew
			// 
			this.gbGroupTabNew.Controls.Add(this.label13);
			this.gbGroupTabNew.Controls.Add(this.cmbGroupTabInsertPosition);
			this.gbGroupTabNew.Controls.Add(this.gbNewGroup);
			this.gbGroupTabNew.Location = new System.Drawing.Point(128, 8);
			this.gbGroupTabNew.Name = "gbGroupTabNew";
			this.gbGroupTabNew.Size = new System.Drawing.Size(408, 325);
			this.gbGroupTabNew.TabIndex = 18;
			this.gbGroupTabNew.TabStop = false;
			this.gbGroupTabNew.Text = "新規グループ";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(16, 24);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(152, 16);
			this.label13.TabIndex = 0;
			this.label13.Text = "新規グループタブの追加位置";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbGroupTabInsertPosition
			// 
			this.cmbGroupTabInsertPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupTabInsertPosition.Items.AddRange(new object[] {
                                                                           "右端",
                                                                           "アクティブなタブの右隣"});
			this.cmbGroupTabInsertPosition.Location = new System.Drawing.Point(176, 21);
			this.cmbGroupTabInsertPosition.Name = "cmbGroupTabInsertPosition";
			this.cmbGroupTabInsertPosition.Size = new System.Drawing.Size(216, 20);
			this.cmbGroupTabInsertPosition.TabIndex = 1;
			// 
			// gbNewGroup
			// 
			this.gbNewGroup.Controls.Add(this.chkNewGroupSelectedLink);
			this.gbNewGroup.Controls.Add(this.chkNewGroupList);
			this.gbNewGroup.Controls.Add(this.chkNewGroupFolder);
			this.gbNewGroup.Controls.Add(this.chkNewGroupSearch);
			this.gbNewGroup.Controls.Add(this.chkNewGroupHome);
			this.gbNewGroup.Location = new System.Drawing.Point(16, 56);
			this.gbNewGroup.Name = "gbNewGroup";
			this.gbNewGroup.Size = new System.Drawing.Size(376, 106);
			this.gbNewGroup.TabIndex = 2;
			this.gbNewGroup.TabStop = false;
			this.gbNewGroup.Text = "グループを新しく開くもの";
			// 
			// chkNewGroupSelectedLink
			// 
			this.chkNewGroupSelectedLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewGroupSelectedLink.Location = new System.Drawing.Point(16, 72);
			this.chkNewGroupSelectedLink.Name = "chkNewGroupSelectedLink";
			this.chkNewGroupSelectedLink.Size = new System.Drawing.Size(304, 16);
			this.chkNewGroupSelectedLink.TabIndex = 4;
			this.chkNewGroupSelectedLink.Text = "選択中のリンクや文字列から開く （複数の場合）";
			// 
			// chkNewGroupList
			// 
			this.chkNewGroupList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewGroupList.Location = new System.Drawing.Point(200, 48);
			this.chkNewGroupList.Name = "chkNewGroupList";
			this.chkNewGroupList.Size = new System.Drawing.Size(120, 16);
			this.chkNewGroupList.TabIndex = 3;
			this.chkNewGroupList.Text = "URLリスト";
			// 
			// chkNewGroupFolder
			// 
			this.chkNewGroupFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewGroupFolder.Location = new System.Drawing.Point(16, 48);
			this.chkNewGroupFolder.Name = "chkNewGroupFolder";
			this.chkNewGroupFolder.Size = new System.Drawing.Size(120, 16);
			this.chkNewGroupFolder.TabIndex = 2;
			this.chkNewGroupFolder.Text = "お気に入りフォルダ";
			// 
			// chkNewGroupSearch
			// 
			this.chkNewGroupSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewGroupSearch.Location = new System.Drawing.Point(200, 24);
			this.chkNewGroupSearch.Name = "chkNewGroupSearch";
			this.chkNewGroupSearch.Size = new System.Drawing.Size(120, 16);
			this.chkNewGroupSearch.TabIndex = 1;
			this.chkNewGroupSearch.Text = "Web検索";
			// 
			// chkNewGroupHome
			// 
			this.chkNewGroupHome.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkNewGroupHome.Location = new System.Drawing.Point(16, 24);
			this.chkNewGroupHome.Name = "chkNewGroupHome";
			this.chkNewGroupHome.Size = new System.Drawing.Size(128, 16);
			this.chkNewGroupHome.TabIndex = 0;
			this.chkNewGroupHome.Text = "ホームボタン";
			// 
			// gbSearch
			// 
			this.gbSearch.Controls.Add(this.label21);
			this.gbSearch.Controls.Add(this.chkFixTagOnSearch);
			this.gbSearch.Controls.Add(this.chkCornerInputWindow);
			this.gbSearch.Controls.Add(this.gbPageSearch);
			this.gbSearch.Controls.Add(this.gbWebSearch);
			this.gbSearch.Location = new System.Drawing.Point(128, 8);
			this.gbSearch.Name = "gbSearch";
			this.gbSearch.Size = new System.Drawing.Size(408, 325);
			this.gbSearch.TabIndex = 19;
			this.gbSearch.TabStop = false;
			this.gbSearch.Text = "検索";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(34, 46);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(278, 24);
			this.label21.TabIndex = 1;
			this.label21.Text = "※サイト側のスクリプトがエラーになる可能性があります。 \r\n　 フリーズに困っている場合以外はチェックしない" +
			    "でください。\r\n";
			// 
			// chkFixTagOnSearch
			// 
			this.chkFixTagOnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkFixTagOnSearch.Location = new System.Drawing.Point(16, 24);
			this.chkFixTagOnSearch.Name = "chkFixTagOnSearch";
			this.chkFixTagOnSearch.Size = new System.Drawing.Size(296, 16);
			this.chkFixTagOnSearch.TabIndex = 0;
			this.chkFixTagOnSearch.Text = "ページ内検索でのフリーズ回避処理を行う";
			// 
			// chkCornerInputWindow
			// 
			this.chkCornerInputWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCornerInputWindow.Location = new System.Drawing.Point(16, 80);
			this.chkCornerInputWindow.Name = "chkCornerInputWindow";
			this.chkCornerInputWindow.Size = new System.Drawing.Size(296, 16);
			this.chkCornerInputWindow.TabIndex = 2;
			this.chkCornerInputWindow.Text = "キーワード入力ウィンドウを右上隅に表示する";
			// 
			// gbPageSearch
			// 
			this.gbPageSearch.Controls.Add(this.chkSelectedDefault);
			this.gbPageSearch.Location = new System.Drawing.Point(16, 114);
			this.gbPageSearch.Name = "gbPageSearch";
			this.gbPageSearch.Size = new System.Drawing.Size(376, 70);
			this.gbPageSearch.TabIndex = 3;
			this.gbPageSearch.TabStop = false;
			this.gbPageSearch.Text = "ページ内検索／ハイライト";
			// 
			// chkSelectedDefault
			// 
			this.chkSelectedDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSelectedDefault.Location = new System.Drawing.Point(16, 24);
			this.chkSelectedDefault.Name = "chkSelectedDefault";
			this.chkSelectedDefault.Size = new System.Drawing.Size(296, 16);
			this.chkSelectedDefault.TabIndex = 0;
			this.chkSelectedDefault.Text = "選択文字列をデフォルトキーワードにする";
			// 
			// gbWebSearch
			// 
			this.gbWebSearch.Controls.Add(this.chkSaveSelectedEngine);
			this.gbWebSearch.Controls.Add(this.chkClipboardDefault);
			this.gbWebSearch.Location = new System.Drawing.Point(16, 195);
			this.gbWebSearch.Name = "gbWebSearch";
			this.gbWebSearch.Size = new System.Drawing.Size(376, 120);
			this.gbWebSearch.TabIndex = 4;
			this.gbWebSearch.TabStop = false;
			this.gbWebSearch.Text = "Web検索";
			// 
			// chkSaveSelectedEngine
			// 
			this.chkSaveSelectedEngine.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSaveSelectedEngine.Location = new System.Drawing.Point(16, 48);
			this.chkSaveSelectedEngine.Name = "chkSaveSelectedEngine";
			this.chkSaveSelectedEngine.Size = new System.Drawing.Size(296, 16);
			this.chkSaveSelectedEngine.TabIndex = 1;
			this.chkSaveSelectedEngine.Text = "前回使用した検索エンジンを次回も使用する";
			// 
			// chkClipboardDefault
			// 
			this.chkClipboardDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkClipboardDefault.Location = new System.Drawing.Point(16, 24);
			this.chkClipboardDefault.Name = "chkClipboardDefault";
			this.chkClipboardDefault.Size = new System.Drawing.Size(296, 16);
			this.chkClipboardDefault.TabIndex = 0;
			this.chkClipboardDefault.Text = "クリップボードの内容をデフォルトキーワードにする";
			// 
			// gbFilter
			// 
			this.gbFilter.Controls.Add(this.chkRestoreActiveFilter);
			this.gbFilter.Controls.Add(this.chkSyncFilter);
			this.gbFilter.Location = new System.Drawing.Point(128, 8);
			this.gbFilter.Name = "gbFilter";
			this.gbFilter.Size = new System.Drawing.Size(408, 325);
			this.gbFilter.TabIndex = 20;
			this.gbFilter.TabStop = false;
			this.gbFilter.Text = "フィルタ";
			// 
			// chkRestoreActiveFilter
			// 
			this.chkRestoreActiveFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRestoreActiveFilter.Location = new System.Drawing.Point(16, 24);
			this.chkRestoreActiveFilter.Name = "chkRestoreActiveFilter";
			this.chkRestoreActiveFilter.Size = new System.Drawing.Size(360, 16);
			this.chkRestoreActiveFilter.TabIndex = 0;
			this.chkRestoreActiveFilter.Text = "起動時に前回終了時にアクティブだったフィルタを復元する";
			// 
			// chkSyncFilter
			// 
			this.chkSyncFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSyncFilter.Location = new System.Drawing.Point(16, 48);
			this.chkSyncFilter.Name = "chkSyncFilter";
			this.chkSyncFilter.Size = new System.Drawing.Size(360, 16);
			this.chkSyncFilter.TabIndex = 1;
			this.chkSyncFilter.Text = "フィルタ切り替え時にアクティブタブにも適用する（再読み込みが必要）";
			// 
			// gbMouseAction
			// 
			this.gbMouseAction.Controls.Add(this.chkUseWheelWebSearch);
			this.gbMouseAction.Controls.Add(this.chkUseAnchorDrop);
			this.gbMouseAction.Controls.Add(this.chkUseDropTarget);
			this.gbMouseAction.Controls.Add(this.chkUseSelectedWheelOpen);
			this.gbMouseAction.Controls.Add(this.chkUseWheelOpen);
			this.gbMouseAction.Location = new System.Drawing.Point(128, 8);
			this.gbMouseAction.Name = "gbMouseAction";
			this.gbMouseAction.Size = new System.Drawing.Size(408, 325);
			this.gbMouseAction.TabIndex = 21;
			this.gbMouseAction.TabStop = false;
			this.gbMouseAction.Text = "マウス操作";
			// 
			// chkUseWheelWebSearch
			// 
			this.chkUseWheelWebSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseWheelWebSearch.Location = new System.Drawing.Point(33, 71);
			this.chkUseWheelWebSearch.Name = "chkUseWheelWebSearch";
			this.chkUseWheelWebSearch.Size = new System.Drawing.Size(304, 16);
			this.chkUseWheelWebSearch.TabIndex = 2;
			this.chkUseWheelWebSearch.Text = "範囲選択内にリンクもURLも無い場合はWeb検索を行う";
			// 
			// chkUseAnchorDrop
			// 
			this.chkUseAnchorDrop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseAnchorDrop.Location = new System.Drawing.Point(16, 95);
			this.chkUseAnchorDrop.Name = "chkUseAnchorDrop";
			this.chkUseAnchorDrop.Size = new System.Drawing.Size(304, 16);
			this.chkUseAnchorDrop.TabIndex = 3;
			this.chkUseAnchorDrop.Text = "リンクのドラッグ＆ドロップで新規タブで開く";
			// 
			// chkUseDropTarget
			// 
			this.chkUseDropTarget.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseDropTarget.Location = new System.Drawing.Point(16, 119);
			this.chkUseDropTarget.Name = "chkUseDropTarget";
			this.chkUseDropTarget.Size = new System.Drawing.Size(304, 16);
			this.chkUseDropTarget.TabIndex = 4;
			this.chkUseDropTarget.Text = "ブラウザ部でのドラッグ時にドロップターゲットを表示する";
			// 
			// chkUseSelectedWheelOpen
			// 
			this.chkUseSelectedWheelOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseSelectedWheelOpen.Location = new System.Drawing.Point(16, 48);
			this.chkUseSelectedWheelOpen.Name = "chkUseSelectedWheelOpen";
			this.chkUseSelectedWheelOpen.Size = new System.Drawing.Size(304, 16);
			this.chkUseSelectedWheelOpen.TabIndex = 1;
			this.chkUseSelectedWheelOpen.Text = "範囲選択中にホイールクリックしたら新規タブで開く";
			// 
			// chkUseWheelOpen
			// 
			this.chkUseWheelOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseWheelOpen.Location = new System.Drawing.Point(16, 24);
			this.chkUseWheelOpen.Name = "chkUseWheelOpen";
			this.chkUseWheelOpen.Size = new System.Drawing.Size(304, 16);
			this.chkUseWheelOpen.TabIndex = 0;
			this.chkUseWheelOpen.Text = "リンクをホイールクリックしたら新規タブで開く";
			// 
			// gbOther
			// 
			this.gbOther.Controls.Add(this.label22);
			this.gbOther.Controls.Add(this.chkPasteScriptPrompt);
			this.gbOther.Location = new System.Drawing.Point(128, 8);
			this.gbOther.Name = "gbOther";
			this.gbOther.Size = new System.Drawing.Size(408, 325);
			this.gbOther.TabIndex = 22;
			this.gbOther.TabStop = false;
			this.gbOther.Text = "その他";
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(34, 46);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(344, 26);
			this.label22.TabIndex = 1;
			this.label22.Text = "※IE7環境でのインターネットオプションの設定が正常に反映されないためレジストリに設定し" +
			"ます。";
			// 
			// chkPasteScriptPrompt
			// 
			this.chkPasteScriptPrompt.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkPasteScriptPrompt.Location = new System.Drawing.Point(16, 24);
			this.chkPasteScriptPrompt.Name = "chkPasteScriptPrompt";
			this.chkPasteScriptPrompt.Size = new System.Drawing.Size(288, 16);
			this.chkPasteScriptPrompt.TabIndex = 0;
			this.chkPasteScriptPrompt.Text = "スクリプトによる貼り付け処理時にダイアログを表示する";
			// 
			// chkStopStartupNavigate
			// 
			this.chkStopStartupNavigate.AutoSize = true;
			this.chkStopStartupNavigate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkStopStartupNavigate.Location = new System.Drawing.Point(15, 244);
			this.chkStopStartupNavigate.Name = "chkStopStartupNavigate";
			this.chkStopStartupNavigate.Size = new System.Drawing.Size(367, 17);
			this.chkStopStartupNavigate.TabIndex = 9;
			this.chkStopStartupNavigate.Text = "起動時に開いたスタートアップはタイトル取得時点で読み込みを中止する";
			// 
			// OptionForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(546, 370);
			this.Controls.Add(this.gbStartup);
			this.Controls.Add(this.gbMouseAction);
			this.Controls.Add(this.gbFavoritesAction);
			this.Controls.Add(this.gbAction);
			this.Controls.Add(this.gbOther);
			this.Controls.Add(this.gbTabNew);
			this.Controls.Add(this.gbFavoritesAppearance);
			this.Controls.Add(this.gbGroupTabNew);
			this.Controls.Add(this.gbTabAppearance);
			this.Controls.Add(this.gbTabAction);
			this.Controls.Add(this.gbAppearance);
			this.Controls.Add(this.gbGroupTabAction);
			this.Controls.Add(this.gbSearch);
			this.Controls.Add(this.gbFilter);
			this.Controls.Add(this.gbAddressBar);
			this.Controls.Add(this.gbGroupTabAppearance);
			this.Controls.Add(this.tvOption);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "設定";
			this.Load += new System.EventHandler(this.OptionForm_Load);
			this.gbTabNew.ResumeLayout(false);
			this.gbActive.ResumeLayout(false);
			this.gbNew.ResumeLayout(false);
			this.gbTabAppearance.ResumeLayout(false);
			this.gbTabAppearance.PerformLayout();
			this.gbTabList.ResumeLayout(false);
			this.gbTabList.PerformLayout();
			this.gbTabAction.ResumeLayout(false);
			this.gbTabMouse.ResumeLayout(false);
			this.gbAppearance.ResumeLayout(false);
			this.gbAction.ResumeLayout(false);
			this.gbReg.ResumeLayout(false);
			this.gbHotkey.ResumeLayout(false);
			this.gbFavoritesAppearance.ResumeLayout(false);
			this.gbFavoritesAppearance.PerformLayout();
			this.gbLinkbar.ResumeLayout(false);
			this.gbFavoritesAction.ResumeLayout(false);
			this.gbAddressBar.ResumeLayout(false);
			this.gbCtrlShiftEnter.ResumeLayout(false);
			this.gbCtrlShiftEnter.PerformLayout();
			this.gbShiftEnter.ResumeLayout(false);
			this.gbShiftEnter.PerformLayout();
			this.gbCtrlEnter.ResumeLayout(false);
			this.gbCtrlEnter.PerformLayout();
			this.gbGroupTabAppearance.ResumeLayout(false);
			this.gbGroupTabAppearance.PerformLayout();
			this.gbGroupTabAction.ResumeLayout(false);
			this.gbGroupTabMouse.ResumeLayout(false);
			this.gbStartup.ResumeLayout(false);
			this.gbStartup.PerformLayout();
			this.gbGroupTabNew.ResumeLayout(false);
			this.gbNewGroup.ResumeLayout(false);
			this.gbSearch.ResumeLayout(false);
			this.gbSearch.PerformLayout();
			this.gbPageSearch.ResumeLayout(false);
			this.gbWebSearch.ResumeLayout(false);
			this.gbFilter.ResumeLayout(false);
			this.gbMouseAction.ResumeLayout(false);
			this.gbOther.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 設定フォーム読込時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OptionForm_Load(object sender, System.EventArgs e) {
			// BeginUpdate and EndUpdate hold back tree repainting while the nodes are added.
			tvOption.BeginUpdate();
			// Nodes appear in the order they are added here, and that order is what the Ctrl+Tab
			// and Ctrl+Shift+Tab handling in ProcessDialogKey walks.
			TreeNode node = tvOption.Nodes.Add("全般");
			// A parent node carries the same Tag as its first child, so selecting either one shows
			// the same panel.
			node.Tag = "Appearance";
			TreeNode child = node.Nodes.Add("表示");
			child.Tag = "Appearance";
			// Makes the general "display" page the starting selection; tvOption_AfterSelect
			// handles the selection, and it is the place that hides the other panels.
			tvOption.SelectedNode = child;
			child = node.Nodes.Add("動作");
			child.Tag = "Action";

			node = tvOption.Nodes.Add("タブ");
			node.Tag = "TabAppearance";
			child = node.Nodes.Add("表示");
			child.Tag = "TabAppearance";
			child = node.Nodes.Add("動作");
			child.Tag = "TabAction";
			child = node.Nodes.Add("新規タブ");
			child.Tag = "TabNew";

			node = tvOption.Nodes.Add("グループタブ");
			node.Tag = "GroupTabAppearance";
			child = node.Nodes.Add("表示");
			child.Tag = "GroupTabAppearance";
			child = node.Nodes.Add("動作");
			child.Tag = "GroupTabAction";
			child = node.Nodes.Add("新規タブ");
			child.Tag = "GroupTabNew";

			node = tvOption.Nodes.Add("お気に入り");
			node.Tag = "FavoritesAppearance";
			child = node.Nodes.Add("表示");
			child.Tag = "FavoritesAppearance";
			child = node.Nodes.Add("動作");
			child.Tag = "FavoritesAction";

			// These roots have no children, so keyboard stepping moves straight from one root to
			// the next.
			node = tvOption.Nodes.Add("マウス操作");
			node.Tag = "Mouse";
			node = tvOption.Nodes.Add("フィルタ");
			node.Tag = "Filter";
			node = tvOption.Nodes.Add("検索");
			node.Tag = "Search";
			node = tvOption.Nodes.Add("アドレスバー");
			node.Tag = "AddressBar";
			node = tvOption.Nodes.Add("スタートアップ");
			node.Tag = "Startup";
			node = tvOption.Nodes.Add("その他");
			node.Tag = "Other";
			// Expanding every branch shows all child nodes from the start.
			tvOption.ExpandAll();
			tvOption.EndUpdate();

			// ホットキー用のコンボボックスに参照できる全てのキーコードを格納
			cmbHotkey.Items.Clear();
			// Index 0 holds Keys.None, whose int value is 0, so choosing it saves a hotkey of 0.
			cmbHotkey.Items.Add(Keys.None);
			// These loops rely on F1 to F12, A to Z and D0 to D9 being consecutive Keys values.
			// The finished list has 51 entries: None, 12 function keys, Space, Escape, 26 letters
			// and 10 digits.
			for(Keys i=Keys.F1; i <= Keys.F12; i++)
				cmbHotkey.Items.Add(i);
			cmbHotkey.Items.Add(Keys.Space);
			cmbHotkey.Items.Add(Keys.Escape);
			for(Keys i=Keys.A; i <= Keys.Z; i++)
				cmbHotkey.Items.Add(i);
			for(Keys i=Keys.D0; i <= Keys.D9; i++)
				cmbHotkey.Items.Add(i);
			// HotkeyCode mirrors the combo item for item as ints, so btnOK_Click can turn
			// SelectedIndex straight into a key code; for example, index 1 holds (int)Keys.F1,
			// which is 112.
			HotkeyCode = new int[cmbHotkey.Items.Count];
			for(int i=0; i < cmbHotkey.Items.Count; i++) {
				HotkeyCode[i] = (int)cmbHotkey.Items[i];
			}

			// 設定の反映
			chkRightSideExplorerBar.Checked = Config.Instance.GeneralOption.RightSideExplorerBar;
			chkHideExplorerBar.Checked = Config.Instance.GeneralOption.HideExplorerBar;
			chkFlatScrollbar.Checked = Config.Instance.GeneralOption.FlatScrollbar;
			chkHideMouseCursor.Checked = Config.Instance.GeneralOption.HideMouseCursor;
			chkShortTitle.Checked = Config.Instance.GeneralOption.ShortTitle;
			// Stored ints are used directly as combo indexes, so each must be between -1 and the
			// item count minus one, or setting SelectedIndex throws.
			cmbTaskTray.SelectedIndex = Config.Instance.GeneralOption.TaskTray;
			chkUsePopupWindow.Checked = Config.Instance.GeneralOption.UsePopupWindow;
			chkActiveAcceptURL.Checked = Config.Instance.GeneralOption.ActiveAcceptURL;
			chkAddReferrer.Checked = Config.Instance.GeneralOption.AddReferrer;
			chkCheckDNS.Checked = Config.Instance.GeneralOption.CheckDNS;
			// HotkeyMod is a bit set with Alt 1, Ctrl 2, Shift 4 and Win 8; a stored 6 checks only
			// Ctrl and Shift.
			chkCtrl.Checked = 2 == (2 & Config.Instance.GeneralOption.HotkeyMod);
			chkShift.Checked = 4 == (4 & Config.Instance.GeneralOption.HotkeyMod);
			chkAlt.Checked = 1 == (1 & Config.Instance.GeneralOption.HotkeyMod);
			chkWin.Checked = 8 == (8 & Config.Instance.GeneralOption.HotkeyMod);
			// IndexOf compares boxed Keys values; a stored code that is not in the list gives -1,
			// which leaves no item selected.
			cmbHotkey.SelectedIndex = cmbHotkey.Items.IndexOf((Keys)Config.Instance.GeneralOption.Hotkey);

			chkShowFavicon.Checked = Config.Instance.TabOption.ShowFavicon;
			chkShowAllows.Checked = Config.Instance.TabOption.ShowAllows;
			chkShowClose.Checked = Config.Instance.TabOption.ShowClose;
			chkMultiLine.Checked = Config.Instance.TabOption.MultiLine;
			chkShowPopupStatus.Checked = Config.Instance.TabOption.ShowPopupStatus;
			chkEllipsisCharacter.Checked = Config.Instance.TabOption.EllipsisCharacter;
			chkDisplayTooltip.Checked = Config.Instance.TabOption.DisplayTooltip;
			cmbTabPosition.SelectedIndex = Config.Instance.TabOption.TabPosition;
			// Width numbers become plain text here and are parsed back with Convert.ToInt32 in
			// btnOK_Click.
			txtTabWidth.Text = Config.Instance.TabOption.TabWidth.ToString();
			chkMemoryTabDocument.Checked = Config.Instance.TabOption.MemoryTabDocument;
			chkTabListAutoMnemonic.Checked = Config.Instance.TabOption.AutoMnemonic;
			txtTabListMaxWidth.Text = Config.Instance.TabOption.TabListMaxWidth.ToString();
			chkTabWheel.Checked = Config.Instance.TabOption.TabWheel;
			chkTabLoop.Checked = Config.Instance.TabOption.TabLoop;
			chkActiveLeftTab.Checked = Config.Instance.TabOption.ActiveLeftTab;
			cmbTabLeftDoubleClick.SelectedIndex = Config.Instance.TabOption.TabLeftDoubleClick;
			cmbTabWheelClick.SelectedIndex = Config.Instance.TabOption.TabWheelClick;
			cmbTabRightClick.SelectedIndex = Config.Instance.TabOption.TabRightClick;
			cmbTabX1Click.SelectedIndex = Config.Instance.TabOption.TabX1Click;
			cmbTabX2Click.SelectedIndex = Config.Instance.TabOption.TabX2Click;
			cmbTabInsertPosition.SelectedIndex = Config.Instance.TabOption.TabInsertPosition;
			chkOpenNewFavorites.Checked = Config.Instance.TabOption.OpenNewFavorites;
			chkOpenNewHome.Checked = Config.Instance.TabOption.OpenNewHome;
			chkOpenNewAddressBar.Checked = Config.Instance.TabOption.OpenNewAddressBar;
			chkActiveFavorites.Checked = Config.Instance.TabOption.ActiveFavorites;
			chkActiveNewTab.Checked = Config.Instance.TabOption.ActiveNewTab;
			chkActiveHome.Checked = Config.Instance.TabOption.ActiveHome;
			chkActiveAddressBar.Checked = Config.Instance.TabOption.ActiveAddressBar;
			chkActiveCommandLine.Checked = Config.Instance.TabOption.ActiveCommandline;
			chkActiveSelectedLink.Checked = Config.Instance.TabOption.ActiveSelectedLink;
			chkActiveSelectedText.Checked = Config.Instance.TabOption.ActiveSelectedText;
			chkActiveNewWindow.Checked = Config.Instance.TabOption.ActiveNewWindow;
			chkActiveWheelClick.Checked = Config.Instance.TabOption.ActiveWheelClick;
			chkActiveTabLock.Checked = Config.Instance.TabOption.ActiveTabLock;

			chkUseGroupTab.Checked = Config.Instance.GroupTabOption.UseGroupTab;
			chkShowGroupAllows.Checked = Config.Instance.GroupTabOption.ShowGroupAllows;
			chkShowGroupClose.Checked = Config.Instance.GroupTabOption.ShowGroupClose;
			cmbGroupTabPosition.SelectedIndex = Config.Instance.GroupTabOption.GroupTabPosition;
			txtGroupTabWidth.Text = Config.Instance.GroupTabOption.GroupTabWidth.ToString();
			chkGroupTabWheel.Checked = Config.Instance.GroupTabOption.GroupTabWheel;
			chkGroupTabLoop.Checked = Config.Instance.GroupTabOption.GroupTabLoop;
			chkGroupThrough.Checked = Config.Instance.GroupTabOption.GroupThrough;
			cmbGroupTabLeftDoubleClick.SelectedIndex = Config.Instance.GroupTabOption.GroupTabLeftDoubleClick;
			cmbGroupTabWheelClick.SelectedIndex = Config.Instance.GroupTabOption.GroupTabWheelClick;
			cmbGroupTabRightClick.SelectedIndex = Config.Instance.GroupTabOption.GroupTabRightClick;
			cmbGroupTabX1Click.SelectedIndex = Config.Instance.GroupTabOption.GroupTabX1Click;
			cmbGroupTabX2Click.SelectedIndex = Config.Instance.GroupTabOption.GroupTabX2Click;
			cmbGroupTabInsertPosition.SelectedIndex = Config.Instance.GroupTabOption.GroupTabInsertPosition;
			chkNewGroupHome.Checked = Config.Instance.GroupTabOption.NewGroupHome;
			// The names differ here: chkNewGroupSearch holds the NewGroupWebSearch property.
			chkNewGroupSearch.Checked = Config.Instance.GroupTabOption.NewGroupWebSearch;
			chkNewGroupFolder.Checked = Config.Instance.GroupTabOption.NewGroupFolder;
			chkNewGroupList.Checked = Config.Instance.GroupTabOption.NewGroupList;
			chkNewGroupSelectedLink.Checked = Config.Instance.GroupTabOption.NewGroupSelectedLink;

			chkUseOrder.Checked = Config.Instance.FavoritesOption.UseOrder;
            chkUseFolderOpen.Checked = Config.Instance.FavoritesOption.UseFolderOpen;
            chkUseAddHere.Checked = Config.Instance.FavoritesOption.UseAddHere;
			chkDisplayIcon.Checked = Config.Instance.FavoritesOption.DisplayIcon;
			chkDisplayLinkbarIcon.Checked = Config.Instance.FavoritesOption.DisplayLinkBarIcon;
			chkDisplayLinkbarFavicon.Checked = Config.Instance.FavoritesOption.DisplayLinkBarFavicon;
			chkDisplayFaviconOnly.Checked = Config.Instance.FavoritesOption.DisplayFaviconOnly;
			chkDisplayIconOnly.Checked = Config.Instance.FavoritesOption.DisplayIconOnly;
			chkAutoMnemonic.Checked = Config.Instance.FavoritesOption.AutoMnemonic;
			chkMultipleColumn.Checked = Config.Instance.FavoritesOption.MultipleColumn;
			txtColumn.Text = Config.Instance.FavoritesOption.Column.ToString();
			chkFavoritesWidth.Checked = Config.Instance.FavoritesOption.UseFavoritesWidth;
			txtFavoritesWidth.Text = Config.Instance.FavoritesOption.FavoritesWidth.ToString();
			chkAutoReload.Checked = Config.Instance.FavoritesOption.AutoReload;
			chkCloseOtherFolder.Checked = Config.Instance.FavoritesOption.CloseOtherFolder;

			chkUseWheelOpen.Checked = Config.Instance.MouseOption.UseWheelOpen;
			chkUseSelectedWheelOpen.Checked = Config.Instance.MouseOption.UseSelectedWheelOpen;
			chkUseWheelWebSearch.Checked = Config.Instance.MouseOption.UseWheelWebSearch;
			chkUseAnchorDrop.Checked = Config.Instance.MouseOption.UseAnchorDrop;
			chkUseDropTarget.Checked = Config.Instance.MouseOption.UseDropTarget;

			chkRestoreActiveFilter.Checked = Config.Instance.FilterOption.RestoreActiveFilter;
			chkSyncFilter.Checked = Config.Instance.FilterOption.SyncFilter;
			chkFixTagOnSearch.Checked = Config.Instance.SearchOption.FixTagOnSearch;
			chkCornerInputWindow.Checked = Config.Instance.SearchOption.CornerInputWindow;
			chkSelectedDefault.Checked = Config.Instance.SearchOption.SelectedDefault;
			chkClipboardDefault.Checked = Config.Instance.SearchOption.ClipboardDefault;
			chkSaveSelectedEngine.Checked = Config.Instance.SearchOption.SaveSelectedEngine;

			chkUseAutoComplete.Checked = Config.Instance.AddressBarOption.UseAutoComplete;
			chkAutoIMEOff.Checked = Config.Instance.AddressBarOption.AutoIMEOff;
			chkSingleSelect.Checked = Config.Instance.AddressBarOption.SingleSelect;
			// Any CtrlEnter value other than 0 selects the second radio, and btnOK_Click writes
			// that back as 1, so a stored 2 becomes 1 after OK.
			if(Config.Instance.AddressBarOption.CtrlEnter == 0) {
				rdoCtrlEnter1.Checked = true;
			}
			else {
				rdoCtrlEnter2.Checked = true;
			}
			txtCtrlEnter1.Text = Config.Instance.AddressBarOption.CtrlEnter1;
			txtCtrlEnter2.Text = Config.Instance.AddressBarOption.CtrlEnter2;
			// Same rule as Ctrl+Enter: 0 picks the first radio, and any other value picks the
			// second.
			if(Config.Instance.AddressBarOption.ShiftEnter == 0) {
				rdoShiftEnter1.Checked = true;
			}
			else {
				rdoShiftEnter2.Checked = true;
			}
			txtShiftEnter1.Text = Config.Instance.AddressBarOption.ShiftEnter1;
			txtShiftEnter2.Text = Config.Instance.AddressBarOption.ShiftEnter2;
			// Same rule as Ctrl+Enter: 0 picks the first radio, and any other value picks the
			// second.
			if(Config.Instance.AddressBarOption.CtrlShiftEnter == 0) {
				rdoCtrlShiftEnter1.Checked = true;
			}
			else {
				rdoCtrlShiftEnter2.Checked = true;
			}
			txtCtrlShiftEnter1.Text = Config.Instance.AddressBarOption.CtrlShiftEnter1;
			txtCtrlShiftEnter2.Text = Config.Instance.AddressBarOption.CtrlShiftEnter2;

			chkOpenStartup.Checked = Config.Instance.StartupOption.OpenStartup;
			// A StartupType outside 0 to 2 checks no radio, so rdoChanged never runs and all path
			// controls stay enabled; btnOK_Click then saves 2, because neither of the first two
			// radios is checked.
			switch(Config.Instance.StartupOption.StartupType) {
				case 0:	//フォルダ指定
					// Setting Checked raises CheckedChanged, so rdoChanged runs now and enables
					// only the matching path controls.
					rdoFolder.Checked = true;
					break;
				case 1:	//ファイル指定
					rdoList.Checked = true;
					break;
				case 2:	//自動
					rdoAutoSave.Checked = true;
					break;
			}
			txtFolderPath.Text = Config.Instance.StartupOption.FolderPath;
			txtListPath.Text = Config.Instance.StartupOption.FilePath;
			// SaveHTML is loaded and saved whatever the startup mode, even though rdoChanged
			// enables its box only for auto save.
			chkSaveHTML.Checked = Config.Instance.StartupOption.SaveHTML;
			chkStopStartupNavigate.Checked = Config.Instance.StartupOption.StopStartupNavigate;
			chkRestoreTempGroup.Checked = Config.Instance.StartupOption.RestoreTempGroup;
			chkActiveBackup.Checked = Config.Instance.StartupOption.ActiveBackup;

			//PasteScriptPrompt
			chkPasteScriptPrompt.Checked = false;	//デフォルト
			// OpenSubKey opens the key read-only and returns null when the key is absent, in which
			// case the box keeps the false default set just above.
			using(Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_ENABLE_SCRIPT_PASTE_URLACTION_IF_PROMPT")) {
				if (regKey != null) {
					// GetValue falls back to 1 when the value is missing, and Equals(0, ...)
					// matches only an int 0, which is how a DWORD value reads back; a string "0"
					// would not match.
					if (Equals(0, regKey.GetValue("fub.exe", 1))) {
						//0：確認を抑止する
						chkPasteScriptPrompt.Checked = true;
					}
					regKey.Close();
				}
			}
		}

		/// <summary>
		/// ダイアログボックスのキー入力処理(Tab)
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey(Keys keyData) {
			// ProcessDialogKey sees navigation keys before the focused control does. Each modifier
			// is tested as a bit of keyData, and Keys.KeyCode masks the modifiers off, so
			// Ctrl+Shift+Tab gives Ctrl and Shift true, Alt false and key Tab.
			bool CtrlKey = ((int)Keys.Control == (((int)keyData) & (int)Keys.Control));
			bool ShiftKey = ((int)Keys.Shift == (((int)keyData) & (int)Keys.Shift));
			bool AltKey = ((int)Keys.Alt == (((int)keyData) & (int)Keys.Alt));
			Keys key = (keyData & Keys.KeyCode);
			// Ctrl+Shift+Tab steps backward through the tree in display order.
			if(CtrlKey) {
				if(ShiftKey && !AltKey && (Keys.Tab == key)) {
					// Ctrl + Shift + Tabキー
					TreeNode node = tvOption.SelectedNode;
					TreeNode NewNode = null;
					// From a root, it moves to the previous root, going into that root's last
					// child if it has any; on the first root nothing moves.
					if(node.Parent == null) {
						// ルートノードの場合
						if(node.PrevNode != null) {
							// 前へのノードあり
							NewNode = node.PrevNode;
							if(NewNode.GetNodeCount(false) != 0) {
								// 子供を持つ
								NewNode = NewNode.LastNode;
							}
						}
					}
					else {
						// From a child, it moves to the previous sibling, or else to the last
						// child of the parent's previous root; from "display" under the tab root
						// it lands on "action" under the general root.
						if(node.PrevNode != null) {
							// 前へのノードあり
							NewNode = node.PrevNode;
						}
						else {
							// この階層に前へのノードがない
							if(node.Parent.PrevNode != null) {
								// 親から見て前にノードあり
								NewNode = node.Parent.PrevNode;
								// A previous root with no children becomes the target itself.
								if(NewNode.LastNode != null) {
									NewNode = NewNode.LastNode;
								}
							}
						}
					}
					// Expanding the parent keeps the newly selected child in view even if the user
					// had collapsed that branch.
					if(NewNode != null) {
						tvOption.SelectedNode = NewNode;
						if(NewNode.Parent != null) {
							NewNode.Parent.Expand();
						}
					}
					// Returning true consumes the key even when no move was possible, so the
					// dialog never treats Ctrl+Shift+Tab as focus navigation.
					return true;
				}
			}
			// Ctrl+Tab steps forward; Shift and Alt must be up, so this branch never takes the
			// combinations handled above.
			if(CtrlKey && !ShiftKey && !AltKey && (Keys.Tab == key)) {
				// Ctrl + Tabキー
				TreeNode node = tvOption.SelectedNode;
				TreeNode NewNode = null;
				// A root with children moves to its first child, which shows the same panel as the
				// root; a root without children moves to the next root, and the last root stays
				// where it is.
				if(node.Parent == null) {
					// ルートノードの場合
					if(node.GetNodeCount(false) != 0) {
						// 子供を持つ
						NewNode = node.FirstNode;
					}
					else if(node.NextNode != null) {
						// 次へのノードあり
						NewNode = node.NextNode;
					}
				}
				else {
					// A child moves to its next sibling, or after the last sibling into the next
					// root's first child, skipping that root; from "action" under the general root
					// it goes to "display" under the tab root.
					if(node.NextNode != null) {
						// 次へのノードあり
						NewNode = node.NextNode;
					}
					else {
						// 親の次へのノードあり
						if(node.Parent.NextNode != null) {
							NewNode = node.Parent.NextNode;
							if(NewNode.FirstNode != null) {
								NewNode = NewNode.FirstNode;
							}
						}
					}
				}
				if(NewNode != null) {
					tvOption.SelectedNode = NewNode;
					if(NewNode.Parent != null) {
						NewNode.Parent.Expand();
					}
				}
				return true;
			}
			// All other keys, plain Tab included, keep the normal dialog handling.
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// 設定ボタン押下時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOK_Click(object sender, System.EventArgs e) {
			// The dialog closes with DialogResult.OK after this returns. This copies every control
			// back into Config.Instance in the same groups OptionForm_Load read them from; Cancel
			// skips this entirely.
			Config.Instance.GeneralOption.RightSideExplorerBar = chkRightSideExplorerBar.Checked;
			Config.Instance.GeneralOption.HideExplorerBar = chkHideExplorerBar.Checked;
			Config.Instance.GeneralOption.FlatScrollbar = chkFlatScrollbar.Checked;
			Config.Instance.GeneralOption.HideMouseCursor = chkHideMouseCursor.Checked;
			Config.Instance.GeneralOption.ShortTitle = chkShortTitle.Checked;
			Config.Instance.GeneralOption.TaskTray = cmbTaskTray.SelectedIndex;
			Config.Instance.GeneralOption.UsePopupWindow = chkUsePopupWindow.Checked;
			Config.Instance.GeneralOption.ActiveAcceptURL = chkActiveAcceptURL.Checked;
			Config.Instance.GeneralOption.AddReferrer = chkAddReferrer.Checked;
			Config.Instance.GeneralOption.CheckDNS = chkCheckDNS.Checked;
			// HotkeyMod is rebuilt from zero, adding one bit for each checked box; Ctrl plus Alt
			// gives 2 + 1 = 3.
			Config.Instance.GeneralOption.HotkeyMod = 0;
			if(chkCtrl.Checked) {
				Config.Instance.GeneralOption.HotkeyMod += 2;
			}
			if(chkShift.Checked) {
				Config.Instance.GeneralOption.HotkeyMod += 4;
			}
			if(chkAlt.Checked) {
				Config.Instance.GeneralOption.HotkeyMod += 1;
			}
			if(chkWin.Checked) {
				Config.Instance.GeneralOption.HotkeyMod += 8;
			}
			// The saved value is the Keys code itself, taken from HotkeyCode by index, such as 65
			// for A.
			Config.Instance.GeneralOption.Hotkey = HotkeyCode[cmbHotkey.SelectedIndex];

			Config.Instance.TabOption.ShowFavicon = chkShowFavicon.Checked;
			Config.Instance.TabOption.ShowAllows = chkShowAllows.Checked;
			Config.Instance.TabOption.ShowClose = chkShowClose.Checked;
			Config.Instance.TabOption.MultiLine = chkMultiLine.Checked;
			Config.Instance.TabOption.ShowPopupStatus = chkShowPopupStatus.Checked;
			Config.Instance.TabOption.EllipsisCharacter = chkEllipsisCharacter.Checked;
			Config.Instance.TabOption.DisplayTooltip = chkDisplayTooltip.Checked;
			Config.Instance.TabOption.TabPosition = cmbTabPosition.SelectedIndex;
			Config.Instance.TabOption.TabWidth = Convert.ToInt32(txtTabWidth.Text);
			Config.Instance.TabOption.MemoryTabDocument = chkMemoryTabDocument.Checked;
			Config.Instance.TabOption.AutoMnemonic = chkTabListAutoMnemonic.Checked;
			// txtTabListMaxWidth_Validating limits this box to 100 through 2000.
			Config.Instance.TabOption.TabListMaxWidth = Convert.ToInt32(txtTabListMaxWidth.Text);
			Config.Instance.TabOption.TabWheel = chkTabWheel.Checked;
			Config.Instance.TabOption.TabLoop = chkTabLoop.Checked;
			Config.Instance.TabOption.ActiveLeftTab = chkActiveLeftTab.Checked;
			Config.Instance.TabOption.TabLeftDoubleClick = cmbTabLeftDoubleClick.SelectedIndex;
			Config.Instance.TabOption.TabWheelClick = cmbTabWheelClick.SelectedIndex;
			Config.Instance.TabOption.TabRightClick = cmbTabRightClick.SelectedIndex;
			Config.Instance.TabOption.TabX1Click = cmbTabX1Click.SelectedIndex;
			Config.Instance.TabOption.TabX2Click = cmbTabX2Click.SelectedIndex;
			Config.Instance.TabOption.TabInsertPosition  = cmbTabInsertPosition.SelectedIndex;
			Config.Instance.TabOption.OpenNewFavorites = chkOpenNewFavorites.Checked;
			Config.Instance.TabOption.OpenNewHome = chkOpenNewHome.Checked;
			Config.Instance.TabOption.OpenNewAddressBar = chkOpenNewAddressBar.Checked;
			Config.Instance.TabOption.ActiveFavorites = chkActiveFavorites.Checked;
			Config.Instance.TabOption.ActiveNewTab = chkActiveNewTab.Checked;
			Config.Instance.TabOption.ActiveHome = chkActiveHome.Checked;
			Config.Instance.TabOption.ActiveAddressBar = chkActiveAddressBar.Checked;
			Config.Instance.TabOption.ActiveCommandline = chkActiveCommandLine.Checked;
			Config.Instance.TabOption.ActiveSelectedLink = chkActiveSelectedLink.Checked;
			Config.Instance.TabOption.ActiveSelectedText = chkActiveSelectedText.Checked;
			Config.Instance.TabOption.ActiveNewWindow = chkActiveNewWindow.Checked;
			Config.Instance.TabOption.ActiveWheelClick = chkActiveWheelClick.Checked;
			Config.Instance.TabOption.ActiveTabLock = chkActiveTabLock.Checked;

			// UseGroupTab is written now, though its caption says the change applies from the next
			// start.
			Config.Instance.GroupTabOption.UseGroupTab = chkUseGroupTab.Checked;
			Config.Instance.GroupTabOption.ShowGroupAllows = chkShowGroupAllows.Checked;
			Config.Instance.GroupTabOption.ShowGroupClose = chkShowGroupClose.Checked;
			Config.Instance.GroupTabOption.GroupTabPosition = cmbGroupTabPosition.SelectedIndex;
			// txtGroupTabWidth is checked by txtTabWidth's Validating handler, like the tab width box.
			Config.Instance.GroupTabOption.GroupTabWidth = Convert.ToInt32(txtGroupTabWidth.Text);
			Config.Instance.GroupTabOption.GroupTabWheel = chkGroupTabWheel.Checked;
			Config.Instance.GroupTabOption.GroupTabLoop = chkGroupTabLoop.Checked;
			Config.Instance.GroupTabOption.GroupThrough = chkGroupThrough.Checked;
			Config.Instance.GroupTabOption.GroupTabLeftDoubleClick = cmbGroupTabLeftDoubleClick.SelectedIndex;
			Config.Instance.GroupTabOption.GroupTabWheelClick = cmbGroupTabWheelClick.SelectedIndex;
			Config.Instance.GroupTabOption.GroupTabRightClick = cmbGroupTabRightClick.SelectedIndex;
			Config.Instance.GroupTabOption.GroupTabX1Click = cmbGroupTabX1Click.SelectedIndex;
			Config.Instance.GroupTabOption.GroupTabX2Click = cmbGroupTabX2Click.SelectedIndex;
			Config.Instance.GroupTabOption.GroupTabInsertPosition  = cmbGroupTabInsertPosition.SelectedIndex;
			Config.Instance.GroupTabOption.NewGroupHome = chkNewGroupHome.Checked;
			Config.Instance.GroupTabOption.NewGroupWebSearch = chkNewGroupSearch.Checked;
			Config.Instance.GroupTabOption.NewGroupFolder = chkNewGroupFolder.Checked;
			Config.Instance.GroupTabOption.NewGroupList = chkNewGroupList.Checked;
			Config.Instance.GroupTabOption.NewGroupSelectedLink = chkNewGroupSelectedLink.Checked;

			Config.Instance.FavoritesOption.UseOrder = chkUseOrder.Checked;
            Config.Instance.FavoritesOption.UseFolderOpen = chkUseFolderOpen.Checked;
            Config.Instance.FavoritesOption.UseAddHere = chkUseAddHere.Checked;
            Config.Instance.FavoritesOption.DisplayIcon = chkDisplayIcon.Checked;
			Config.Instance.FavoritesOption.DisplayLinkBarIcon = chkDisplayLinkbarIcon.Checked;
			Config.Instance.FavoritesOption.DisplayLinkBarFavicon = chkDisplayLinkbarFavicon.Checked;
			Config.Instance.FavoritesOption.DisplayFaviconOnly = chkDisplayFaviconOnly.Checked;
			Config.Instance.FavoritesOption.DisplayIconOnly = chkDisplayIconOnly.Checked;
			Config.Instance.FavoritesOption.AutoMnemonic = chkAutoMnemonic.Checked;
			Config.Instance.FavoritesOption.MultipleColumn = chkMultipleColumn.Checked;
			// Column and FavoritesWidth are parsed even when their check boxes are off, so their
			// text must still be a whole number for Convert.ToInt32.
			Config.Instance.FavoritesOption.Column = Convert.ToInt32(txtColumn.Text);
			Config.Instance.FavoritesOption.UseFavoritesWidth = chkFavoritesWidth.Checked;
			Config.Instance.FavoritesOption.FavoritesWidth = Convert.ToInt32(txtFavoritesWidth.Text);
			Config.Instance.FavoritesOption.AutoReload = chkAutoReload.Checked;
			Config.Instance.FavoritesOption.CloseOtherFolder = chkCloseOtherFolder.Checked;
			
			Config.Instance.MouseOption.UseWheelOpen = chkUseWheelOpen.Checked;
			Config.Instance.MouseOption.UseSelectedWheelOpen = chkUseSelectedWheelOpen.Checked;
			Config.Instance.MouseOption.UseWheelWebSearch = chkUseWheelWebSearch.Checked;
			Config.Instance.MouseOption.UseAnchorDrop = chkUseAnchorDrop.Checked;
			Config.Instance.MouseOption.UseDropTarget = chkUseDropTarget.Checked;
			
			Config.Instance.FilterOption.RestoreActiveFilter = chkRestoreActiveFilter.Checked;
			Config.Instance.FilterOption.SyncFilter = chkSyncFilter.Checked;
			Config.Instance.SearchOption.FixTagOnSearch = chkFixTagOnSearch.Checked;
			Config.Instance.SearchOption.CornerInputWindow = chkCornerInputWindow.Checked;
			Config.Instance.SearchOption.SelectedDefault = chkSelectedDefault.Checked;
			Config.Instance.SearchOption.ClipboardDefault = chkClipboardDefault.Checked;
			Config.Instance.SearchOption.SaveSelectedEngine = chkSaveSelectedEngine.Checked;

			Config.Instance.AddressBarOption.UseAutoComplete = chkUseAutoComplete.Checked;
			Config.Instance.AddressBarOption.AutoIMEOff = chkAutoIMEOff.Checked;
			Config.Instance.AddressBarOption.SingleSelect = chkSingleSelect.Checked;
			// Each Enter mode saves 0 for the first radio and 1 otherwise, which matches how
			// OptionForm_Load reads it back.
			if(rdoCtrlEnter1.Checked) {
				Config.Instance.AddressBarOption.CtrlEnter = 0;
			}
			else {
				Config.Instance.AddressBarOption.CtrlEnter = 1;
			}
			Config.Instance.AddressBarOption.CtrlEnter1 = txtCtrlEnter1.Text;
			Config.Instance.AddressBarOption.CtrlEnter2 = txtCtrlEnter2.Text;
			if(rdoShiftEnter1.Checked) {
				Config.Instance.AddressBarOption.ShiftEnter = 0;
			}
			else {
				Config.Instance.AddressBarOption.ShiftEnter = 1;
			}
			Config.Instance.AddressBarOption.ShiftEnter1 = txtShiftEnter1.Text;
			Config.Instance.AddressBarOption.ShiftEnter2 = txtShiftEnter2.Text;
			if(rdoCtrlShiftEnter1.Checked) {
				Config.Instance.AddressBarOption.CtrlShiftEnter = 0;
			}
			else {
				Config.Instance.AddressBarOption.CtrlShiftEnter = 1;
			}
			Config.Instance.AddressBarOption.CtrlShiftEnter1 = txtCtrlShiftEnter1.Text;
			Config.Instance.AddressBarOption.CtrlShiftEnter2 = txtCtrlShiftEnter2.Text;

			Config.Instance.StartupOption.OpenStartup = chkOpenStartup.Checked;
			// When no radio is checked, the final else saves 2, the auto save mode.
			if(rdoFolder.Checked) {
				Config.Instance.StartupOption.StartupType = 0;
			}
			else if(rdoList.Checked) {
				Config.Instance.StartupOption.StartupType = 1;
			}
			else {
				Config.Instance.StartupOption.StartupType = 2;
			}
			// Both paths are saved whatever the mode, so switching modes later keeps the other
			// path.
			Config.Instance.StartupOption.FolderPath = txtFolderPath.Text;
			Config.Instance.StartupOption.FilePath = txtListPath.Text;
			Config.Instance.StartupOption.SaveHTML = chkSaveHTML.Checked;
			Config.Instance.StartupOption.StopStartupNavigate = chkStopStartupNavigate.Checked;
			Config.Instance.StartupOption.RestoreTempGroup = chkRestoreTempGroup.Checked;
			Config.Instance.StartupOption.ActiveBackup = chkActiveBackup.Checked;

			//PasteScriptPrompt
			bool currentPasteScriptPrompt = false;
			// Reads the registry state now, using the same test as OptionForm_Load, so the write
			// below happens only when the check box disagrees with it.
			using(Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_ENABLE_SCRIPT_PASTE_URLACTION_IF_PROMPT")) {
				if (regKey != null) {
					if (Equals(0, regKey.GetValue("fub.exe", 1))) {
						//0：確認を抑止する
						currentPasteScriptPrompt = true;
					}
					regKey.Close();
				}
			}
			if (currentPasteScriptPrompt != chkPasteScriptPrompt.Checked) {
				//値が異なっているならレジストリを操作
				if (chkPasteScriptPrompt.Checked) {
					//「スクリプトによる貼り付け処理時の確認の抑止」になるキーを追加
					using(Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_ENABLE_SCRIPT_PASTE_URLACTION_IF_PROMPT")) {
						// CreateSubKey opens the key writable, creating it and any missing parents
						// under HKEY_CURRENT_USER.
						if (regKey != null) {
							// An int argument is stored as a DWORD, so the next load reads it back
							// as int 0 and checks the box.
							regKey.SetValue("fub.exe", 0);	//0：確認を抑止する
							regKey.Close();
						}
					}
				}
				else {
					//「スクリプトによる貼り付け処理時の確認の抑止」になるキーを削除
					using(Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_ENABLE_SCRIPT_PASTE_URLACTION_IF_PROMPT", true)) {
						// This branch runs only when the value was just read as 0, so the key and
						// its value exist for DeleteValue; a non-zero value with the box cleared
						// counts as no difference and is left alone.
						if (regKey != null) {
							regKey.DeleteValue("fub.exe");
							regKey.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// 設定ノード選択時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tvOption_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			// Each case shows one panel and hides the other fifteen, because all sixteen overlap
			// at one spot; a new panel must be hidden in every case and given its own case and
			// node Tag. A Tag matching no case leaves the panels as they were.
			switch( (string)e.Node.Tag ) {
				case "Appearance":	//表示
					gbAppearance.Show();
					gbAction.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "Action":	//動作
					gbAction.Show();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "TabAppearance":	//表示
					gbTabAppearance.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "TabAction":	//動作
					gbTabAction.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "TabNew":	//新規タブ
					gbTabNew.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "GroupTabAppearance":	//表示
					gbGroupTabAppearance.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "GroupTabAction":	//動作
					gbGroupTabAction.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "GroupTabNew":	//新規グループ
					gbGroupTabNew.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "FavoritesAppearance":	//表示
					gbFavoritesAppearance.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "FavoritesAction":	//動作
					gbFavoritesAction.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "Mouse":	//マウス操作
					gbMouseAction.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "Filter":	//フィルタ
					gbFilter.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbSearch.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "Search":	//検索
					gbSearch.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbFavoritesAction.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "AddressBar":	//アドレスバー
					gbAddressBar.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbFavoritesAction.Hide();
					gbStartup.Hide();
					gbOther.Hide();
					break;
				case "Startup":	//スタートアップ
					gbStartup.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbFavoritesAction.Hide();
					gbAddressBar.Hide();
					gbOther.Hide();
					break;
				case "Other":	//その他
					gbOther.Show();
					gbAction.Hide();
					gbAppearance.Hide();
					gbTabAppearance.Hide();
					gbTabAction.Hide();
					gbTabNew.Hide();
					gbGroupTabAppearance.Hide();
					gbGroupTabAction.Hide();
					gbGroupTabNew.Hide();
					gbFavoritesAppearance.Hide();
					gbMouseAction.Hide();
					gbFilter.Hide();
					gbSearch.Hide();
					gbFavoritesAction.Hide();
					gbAddressBar.Hide();
					gbStartup.Hide();
					break;
			}
		}

		/// <summary>
		/// タブの幅・グループタブの幅 Validatingイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtTabWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// n starts at 0, so text Convert.ToInt32 rejects (empty, non-numeric or beyond int
			// range) stays 0 and fails the range test. The box is read through sender, which is
			// how one handler serves both width boxes.
			int n = 0;
			try {
				n = Convert.ToInt32(((TextBox)sender).Text);
			} catch {
			};
			// The allowed range is 10 to 200, matching the labels. Cancelling keeps focus in the
			// box until a valid value is entered. This is also what stops btnOK_Click's
			// Convert.ToInt32 from seeing bad text.
			if(n < 10 || 200 < n) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// タブリスト・メニューの最大幅 Validating
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtTabListMaxWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// Unlike the tab width handler, this reads txtTabListMaxWidth directly rather than
			// sender; a failed parse leaves n at 0, below the lower bound.
			int n = 0;
			try {
				n = Convert.ToInt32(txtTabListMaxWidth.Text);
			} catch {
			};
			// Accepts 100 to 2000, the range shown in label20; for example, 2500 sets Cancel and
			// focus stays in the box.
			if(n < 100 || 2000 < n) {
				e.Cancel = true;
			}
		}
	
		/// <summary>
		/// お気に入り段組 Validatingイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtColumn_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// A failed parse leaves n at 0, which is below the lower bound of 10.
			int n = 0;
			try {
				n = Convert.ToInt32(txtColumn.Text);
			} catch {
			};
			// Accepts 10 to 100, as shown in chkMultipleColumn's text; the check runs whether or
			// not that box is checked.
			if(n < 10 || 100 < n) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// お気に入り横幅 Validatingイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtFavoritesWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			int n = 0;
			try {
				n = Convert.ToInt32(txtFavoritesWidth.Text);
			} catch {
			};
			// Accepts 100 to 300, the range shown on chkFavoritesWidth; 99 cancels and 300 passes.
			if(n < 100 || 300 < n) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// フォルダ参照ボタン押下時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnFolderBrowse_Click(object sender, System.EventArgs e) {
			DirectoryPicker dp = new DirectoryPicker();
			dp.Description = "スタートアップで開くフォルダを選択";
			string folder = dp.ShowDialog();
			// The text box changes only when Common.IsNull does not reject the returned folder
			// string; otherwise the previous path stays.
			if(!Common.IsNull(folder)) {
				txtFolderPath.Text = folder;
			}
		}

		/// <summary>
		/// リスト参照ボタン押下時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnListBrowse_Click(object sender, System.EventArgs e) {
			// Opens in the list folder passed to the constructor and shows only .dat files; only
			// an OK result copies the full chosen path into txtListPath.
			dlgGroup.InitialDirectory = _listFolder;
			dlgGroup.Filter = "URLリストファイル (*.dat)|*.dat";
			dlgGroup.Title = "URLリストを指定する";
			if(DialogResult.OK == dlgGroup.ShowDialog(this)) {
				txtListPath.Text = dlgGroup.FileName;
			}
		}

		/// <summary>
		/// スタートアップ指定ラジオ切替時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rdoChanged(object sender, System.EventArgs e) {
			// The chained assignment gives each path box and its browse button the same state;
			// choosing the list radio enables the list pair and disables the folder pair and the
			// HTML box.
			this.txtFolderPath.Enabled = this.btnFolderBrowse.Enabled = rdoFolder.Checked;
			this.txtListPath.Enabled = this.btnListBrowse.Enabled = rdoList.Checked;
			this.chkSaveHTML.Enabled = rdoAutoSave.Checked;
		}

		/// <summary>
		/// 関連付けボタン押下イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnReg_Click(object sender, System.EventArgs e) {
			OperatingSystem os = Environment.OSVersion;
			// Major version 6 or higher on the NT platform means Windows Vista or later, where
			// only a notice is shown and nothing is written.
			if(System.PlatformID.Win32NT == os.Platform && 6 <= os.Version.Major) {
				//Windows Vista 以降
				MessageBox.Show("Windows Vista以降の環境では up2date.exe を使って規定のプログラムへの登録を行い、規定のプログラムで関連付けを行ってください。", "お知らせ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				return;
			}
			if(DialogResult.Yes == MessageBox.Show("デフォルトブラウザとして関連付けを行います。", "確認", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)) {
				// 関連付けの設定
				try {
					// The executable path and %1 are each wrapped in double quotes, so a path with
					// spaces reaches the program as one argument; the verbatim literal doubles
					// each quote.
					string command = @"""" + Application.ExecutablePath + @""" ""%1""";
					// For each of http, https, htmlfile and file, the command is written under a
					// shell verb named fub.net, and that verb is then made the default by setting
					// the shell key's default value.
					Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"http\shell\fub.net\command");
					key.SetValue("", command);
					key.Close();
					// OpenSubKey returns null when a shell key is missing, and the SetValue call
					// then throws; the catch reports the error, while keys written before the
					// failure stay in place.
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell", true);
					key.SetValue("", "fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"https\shell\fub.net\command");
					key.SetValue("", command);
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"https\shell", true);
					key.SetValue("", "fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"htmlfile\shell\fub.net\command");
					key.SetValue("", command);
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"htmlfile\shell", true);
					key.SetValue("", "fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"file\shell\fub.net\command");
					key.SetValue("", command);
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"file\shell", true);
					key.SetValue("", "fub.net");
					key.Close();
					MessageBox.Show(this, "処理が完了しました。", "完了", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				} catch(System.Exception ex) {
					MessageBox.Show(this, "レジストリの書き込みに失敗しました。\r\n" + ex.Message, "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// 関連付け解除ボタン押下イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnUnReg_Click(object sender, System.EventArgs e) {
			// Undoes btnReg_Click for the same four classes: each default verb goes back to open
			// and the fub.net verb tree is deleted.
			if(DialogResult.Yes == MessageBox.Show("関連付けレジストリの削除を行います。", "確認", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)) {
				// 関連付けの解除
				try {
					Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell", true);
					key.SetValue("", "open");
					// DeleteSubKeyTree throws if fub.net is absent, as on a second run; that
					// class's default verb has already been reset to open by then, and the
					// remaining classes are skipped.
					key.DeleteSubKeyTree("fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"https\shell", true);
					key.SetValue("", "open");
					key.DeleteSubKeyTree("fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"htmlfile\shell", true);
					key.SetValue("", "open");
					key.DeleteSubKeyTree("fub.net");
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"file\shell", true);
					key.SetValue("", "open");
					key.DeleteSubKeyTree("fub.net");
					key.Close();
					MessageBox.Show(this, "処理が完了しました。", "完了", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				} catch(System.Exception ex) {
					MessageBox.Show(this, "レジストリの書き込みに失敗しました。\r\n" + ex.Message, "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}
	}
}
