/*
 * Keeps the program's settings in one shared object. Read builds a fresh FubConfig from config.xml
 * in the configuration folder. The typed properties expose its sections, and Write serializes them
 * back in the same element layout. Setting Parent applies the stored bounds to the main form and
 * hooks Resize and Move, so later user changes update WindowSetting; _selfResize and FullScreen
 * suppress the updates the class causes itself. ConfigFilePath must be set before Read, Write or
 * the script-value methods, and Read must run before Parent or any section property, because
 * _option stays null until then. Script values live apart in scriptenv.xml, which LoadScriptEnv
 * loads once and SaveScriptEnv rewrites or deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Text;
using Microsoft.Win32;

namespace fub
{
    // コンフィギュレーション情報保持用クラス
    internal sealed class Config
    {
        /// <summary>
        /// The constructor is private and this initializer is the only place in the class that
        /// calls it, so every caller shares this one object. That includes the loaded options, the
        /// attached window handlers and the script dictionaries.
        /// </summary>
        public static readonly Config Instance = new Config();

        /// <summary>
        /// Null until the first Read, and replaced by a new FubConfig on every Read, so a second
        /// Read discards any changes made to the previous options object. Every section property
        /// and both window handlers read through this field.
        /// </summary>
        FubConfig _option;
        /// <summary>
        /// Empty and private, so nothing is initialized here; all setup happens through
        /// ConfigFilePath, Read and Parent in that order.
        /// </summary>
        Config()
        {
        }
        /// <summary>
        /// Stays at its default value, Normal, until OnResize accepts a resize; OnResize never
        /// stores Minimized here. So after restoring from the taskbar, the code that reads it gets
        /// Normal or Maximized.
        /// </summary>
        public System.Windows.Forms.FormWindowState BeforeMinimized; // 
        /// <summary>
        /// While true, OnResize and OnMove record nothing, so the bounds of the full-screen window
        /// never replace the stored position, size or Maximized flag.
        /// </summary>
        public bool FullScreen;                                      //戻り（QuitFubScreen()）で使用
        public bool SyncTabPluginExists;
        /// <summary>
        /// Write-only: there is no getter, and the form is kept in _parent for the two event
        /// handlers. Assigning null throws at the first SetBounds below, and the exception reaches
        /// the caller because this setter has no catch.
        /// </summary>
        public System.Windows.Forms.Form Parent
        {
            // Setting the parent window restores the saved bounds from the loaded options, so Read
            // must have run first or _option is still null here.
            set
            {
                // Stored first because OnResize and OnMove read _parent. Nothing is recorded
                // during the SetBounds calls below, since the handlers are attached only at the
                // end of this setter.
                _parent = value;
                // The bounds are applied twice in a row; the existing note says the message button
                // area draws wrongly after only one call, so keep both calls together and in this
                // order.
                _parent.SetBounds(
                    _option.WindowSetting.Left, _option.WindowSetting.Top,
                    _option.WindowSetting.Width, _option.WindowSetting.Height);
                _parent.SetBounds(    //二度やらないとメッセージボタン表示がおかしくなる
                    _option.WindowSetting.Left, _option.WindowSetting.Top,
                    _option.WindowSetting.Width, _option.WindowSetting.Height);
                // Maximized is applied after the bounds, so the saved normal bounds become the
                // size the window returns to when it is restored.
                if (_option.WindowSetting.Maximized)
                    _parent.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                // The handlers are attached only after the saved bounds are applied, so restoring
                // the position does not write back into the options. Each assignment attaches
                // another pair of handlers.
                _parent.Resize += new System.EventHandler(this.OnResize);
                // The work is split between the handlers: OnMove stores Top, Left and the
                // Maximized flag, and OnResize stores Width, Height and BeforeMinimized. A change
                // to how bounds are saved has to keep both in step.
                _parent.Move += new System.EventHandler(this.OnMove);
            }
        }
        /// <summary>
        /// Null until Parent is set. The handlers that use it are attached only by that setter, so
        /// they never run while it is null.
        /// </summary>
        private System.Windows.Forms.Form _parent;

        /// <summary>
        /// Holds a folder, not a file. Read, Write and both script-value methods append a backslash
        /// and a file name, so a value D gives D\config.xml and D\scriptenv.xml, and the folder is
        /// created when missing.
        /// </summary>
        private string _ConfigFilePath;
        /// <summary>
        /// Plain get and set with no validation. With a null path, Directory.Exists returns false
        /// and CreateDirectory throws ArgumentNullException, which Read and Write swallow, so
        /// nothing is loaded or saved.
        /// </summary>
        public string ConfigFilePath
        {
            get { return _ConfigFilePath; }
            set { _ConfigFilePath = value; }
        }

        /// <summary>
        /// True only inside the block of OnResize that reapplies the stored bounds. Both handlers
        /// return without recording while it is set.
        /// </summary>
        private bool _selfResize;
        public int WindowCloseCount;

        //option
        //WindowSetting
        public FubWindowSetting WindowSetting
        {
            // Every section property reads through _option with no null check, so all of them
            // throw NullReferenceException before the first Read. After a Read they return the
            // sections of the newest FubConfig.
            get { return _option.WindowSetting; }
        }
        //ViewSetting
        public FubViewSetting ViewSetting
        {
            // Includes RebarSettings, which Read replaces with a new array only when the file
            // lists at least one RebarSetting. Otherwise the default array from FubConfig stays.
            get { return _option.ViewSetting; }

        }
        //ToolBarSetting
        public FubToolBarSetting ToolBarSetting
        {
            get { return _option.ToolBarSetting; }
        }
        //GeneralOption
        public FubGeneralOption GeneralOption
        {
            get { return _option.GeneralOption; }
        }
        //TabOption
        public FubTabOption TabOption
        {
            get { return _option.TabOption; }
        }
        //GroupTabOption
        public FubGroupTabOption GroupTabOption
        {
            get { return _option.GroupTabOption; }
        }
        //FavoritesOption
        public FubFavoritesOption FavoritesOption
        {
            get { return _option.FavoritesOption; }
        }
        //MouseOption
        public FubMouseOption MouseOption
        {
            get { return _option.MouseOption; }
        }
        //FilterOption
        public FubFilterOption FilterOption
        {
            get { return _option.FilterOption; }
        }
        //SearchOption
        public FubSearchOption SearchOption
        {
            get { return _option.SearchOption; }
        }
        //AddressBarOption
        public FubAddressBarOption AddressBarOption
        {
            get { return _option.AddressBarOption; }
        }
        //StartupOption
        public FubStartupOption StartupOption
        {
            get { return _option.StartupOption; }
        }
        //SidebarOption
        public FubSidebarOption SidebarOption
        {
            get { return _option.SidebarOption; }
        }
        //SaveData
        public FubSaveData SaveData
        {
            // Holds values that belong to no other section. Read takes CopyLinkParameter as raw
            // text and MigemoLineHeadOption as a flag.
            get { return _option.SaveData; }
        }
        //DebugConsoleSetting
        public FubDebugConsoleSetting DebugConsoleSetting
        {
            // Uses the same child names as WindowSetting (Left, Top, Width, Height) plus Splitter.
            // The Parent setter applies only WindowSetting, never these values.
            get { return _option.DebugConsoleSetting; }
        }
        //MigemoDictPath
        public string MigemoDictPath
        {
            // Read-only here. Read takes the InnerText of the first MigemoDictPath element found
            // anywhere in config.xml, and a file without that element leaves the FubConfig
            // default.
            get { return _option.MigemoDictPath; }
        }
        public Migemo migemo;
        public bool groupMode;
        public Boolean overIE7;
        public CWebBrowser wbScript;
        public SQLiteConnection conn;
        public bool startUpNow;

        //matching
        private FilterOption[] _MatchingFilter;
        private List<string[]> _MatchingStyleSheet;
        private ArrayList _MatchingReplaceUrl;
        private ArrayList _MatchingExecApp;
        private string[] _MatchingDisableOperakey;
        private string[] _MatchingExcludeTabSearch;
        /// <summary>
        /// Stays null until LoadScriptEnv runs. ScriptEnv hands it out without a null check, so
        /// callers and SaveScriptEnv need LoadScriptEnv to have run first.
        /// </summary>
        private Dictionary<string, object> _ScriptEnv;
        /// <summary>
        /// Created with the object, unlike _ScriptEnv, and never reassigned in this class, so
        /// ScriptMenu is never null.
        /// </summary>
        private Dictionary<string, object> _ScriptMenu = new Dictionary<string, object>();

        /// <summary>
        /// These matching properties are plain get and set pairs with no copy or validation.
        /// Callers share the arrays and lists they store here, and a later change to such a list is
        /// visible to every reader.
        /// </summary>
        public FilterOption[] MatchingFilter
        {
            get { return _MatchingFilter; }
            set { _MatchingFilter = value; }
        }
        public List<string[]> MatchingStyleSheet
        {
            get { return _MatchingStyleSheet; }
            set { _MatchingStyleSheet = value; }
        }
        public ArrayList MatchingReplaceUrl
        {
            get { return _MatchingReplaceUrl; }
            set { _MatchingReplaceUrl = value; }

        }
        public ArrayList MatchingExecApp
        {
            get { return _MatchingExecApp; }
            set { _MatchingExecApp = value; }
        }
        public string[] MatchingDisableOperakey
        {
            get { return _MatchingDisableOperakey; }
            set { _MatchingDisableOperakey = value; }
        }
        public string[] MatchingExcludeTabSearch
        {
            get { return _MatchingExcludeTabSearch; }
            set { _MatchingExcludeTabSearch = value; }
        }

        // ポップアップ 
        public List<Form> PopupForms = new List<Form>();

        // ユーザスクリプト(UserScriptData)
        public ArrayList UserScripts =
                    new ArrayList();     // オプションで編集するスクリプトリスト

        // ユーザスクリプト環境 
        public Dictionary<string, object> ScriptEnv
        {
            // Returns the same dictionary object each time once it exists, so changes made by
            // callers are what SaveScriptEnv later writes.
            get { return _ScriptEnv; }
        }
        // ユーザスクリプトメニュー名
        public Dictionary<string, object> ScriptMenu
        {
            // Callers add and remove entries directly; this class never saves or loads the menu
            // names.
            get { return _ScriptMenu; }
        }

        // テーマの使用
        public bool UseTheme = true;

        // WindowSetting
        private void OnResize(object sender, System.EventArgs e)
        {
            // Size changes are recorded only while the window is shown, not in full-screen mode
            // and not during this class's own SetBounds calls, so none of those states overwrite
            // the stored normal size.
            if (
                this._parent.Visible
                && !this.FullScreen
                && !this._selfResize
                && (
                     this._parent.WindowState == System.Windows.Forms.FormWindowState.Normal
                     || this._parent.WindowState == System.Windows.Forms.FormWindowState.Maximized
                     || this._parent.WindowState == System.Windows.Forms.FormWindowState.Minimized
                   )
                )
            {
                // Only the Normal state records anything here. A Maximized or Minimized resize
                // skips this block and goes straight to the BeforeMinimized update below.
                if (this._parent.WindowState == System.Windows.Forms.FormWindowState.Normal)
                {
                    //窓復元時に位置が-32000なのは元位置を保存しない
                    if (this._parent.Top == -32000 || this._parent.Left == -32000)
                    {
                        // _selfResize stops the SetBounds calls below from reentering this handler
                        // and OnMove, which would otherwise record the transient bounds.
                        this._selfResize = true;
                        // Example: with stored bounds 100, 100, 800, 600, a restore that reports
                        // Left -32000 puts the form back at 100, 100 with size 800 by 600, and
                        // -32000 is never saved.
                        this._parent.SetBounds(
                            _option.WindowSetting.Left, _option.WindowSetting.Top,
                            _option.WindowSetting.Width, _option.WindowSetting.Height);
                        this._parent.SetBounds(    //二度やらないとメッセージボタン表示がおかしくなる
                            _option.WindowSetting.Left, _option.WindowSetting.Top,
                            _option.WindowSetting.Width, _option.WindowSetting.Height);
                        // Reset only after both SetBounds calls return. If either call throws, the
                        // flag stays true and both handlers keep ignoring events from then on.
                        this._selfResize = false;
                    }
                    else
                    {
                        // Only width and height are stored here; OnMove keeps Top and Left so each
                        // handler owns its part of the bounds.
                        this._option.WindowSetting.Height = this._parent.Height;
                        // Example: dragging the border of a Normal window to 1024 by 768 stores
                        // Width 1024 and Height 768. The same size while maximized is not stored,
                        // so restoring goes back to the last normal size.
                        this._option.WindowSetting.Width = this._parent.Width;
                    }
                }
                // BeforeMinimized keeps the last non-minimized state (Normal or Maximized), so
                // restoring from minimized can return to it.
                if (this._parent.WindowState != System.Windows.Forms.FormWindowState.Minimized)
                    this.BeforeMinimized = this._parent.WindowState;
            }
        }
        /// <summary>
        /// Attached only by the Parent setter, and it reads _parent, so it cannot run before a form
        /// has been assigned.
        /// </summary>
        private void OnMove(object sender, System.EventArgs e)
        {
            // The same guards as OnResize apply, so moves during full screen, while hidden or
            // during self-resizing are ignored.
            if (
                this._parent.Visible
                && !this.FullScreen
                && !this._selfResize
                )
            {
                // The position is stored only in the Normal state and never as the -32000
                // minimized coordinate, so a maximized or minimized window never overwrites the
                // restore position.
                if (this._parent.WindowState == System.Windows.Forms.FormWindowState.Normal
                    && this._parent.Top != -32000
                    && this._parent.Left != -32000)
                {
                    // Example: moving a Normal window to x 200, y 150 stores Left 200 and Top 150.
                    // After Write and a later Read, the Parent setter places the form there again.
                    this._option.WindowSetting.Top = this._parent.Top;
                    this._option.WindowSetting.Left = this._parent.Left;
                }
                // Maximized is updated on every accepted move, including moves while maximized, so
                // the flag follows the last state seen.
                this._option.WindowSetting.Maximized = (this._parent.WindowState == System.Windows.Forms.FormWindowState.Maximized);
            }
        }
        // ViewSetting 
        // RebarSettingパラメータの生成
        public RebarSetting CRebarSetting(string ID, bool Visible, bool Break, int Width)
        {
            // Builds a RebarSetting from the four values with no validation, so a null ID or a
            // negative Width is stored as given. Each call returns a new object.
            RebarSetting rs = new RebarSetting();
            rs.ID = ID;
            rs.Visible = Visible;
            rs.Break = Break;
            rs.Width = Width;
            return rs;
        }

        // コンフィギュレーションファイルの読み込み(XMLファイルから)
        public void Read()
        {
            // Stays null when config.xml does not exist. In that case nothing is parsed and every
            // option keeps the FubConfig default.
            XmlDocument doc = null;
            // A fresh FubConfig is created before anything is read, so every value missing from
            // the file, or not parseable, keeps its default instead of a value from an earlier
            // Read.
            this._option = new FubConfig();

            // The empty catch swallows every failure here: directory creation, file access and
            // malformed XML. Sections parsed before a failure keep their file values and the rest
            // keep defaults, because each value is written straight into _option.
            try
            {
                // The folder is created even on a read, so a later Write can create config.xml
                // there without failing on the missing directory.
                if (!System.IO.Directory.Exists(this._ConfigFilePath))
                    System.IO.Directory.CreateDirectory(this._ConfigFilePath);

                // Without config.xml nothing else in the try runs, including the -32000 correction
                // at the end, and _option keeps all defaults.
                if (System.IO.File.Exists(this._ConfigFilePath + "\\" + "config.xml"))
                {
                    doc = new XmlDocument();
                    // With no resolver, external entities and DTDs referenced by the file are not
                    // fetched while loading.
                    doc.XmlResolver = null;
                    // Load throws on malformed XML before any section is read. The outer catch
                    // absorbs it and leaves the new default FubConfig in place.
                    doc.Load(this._ConfigFilePath + "\\" + "config.xml");

                    //window setting
                    XmlNodeList ns = GetChildNodesByTagName(doc, "WindowSetting");
                    // GetChildNodesByTagName returns null when the section is absent, so a whole
                    // missing section is skipped and keeps its defaults. The same pattern repeats
                    // for every section below.
                    if (ns != null)
                    {
                        // Only direct children of the first WindowSetting element are examined;
                        // unknown child names are skipped by the switch, and a repeated name
                        // overwrites the earlier value.
                        for (int i = 0; i < ns.Count; i++)
                        {
                            // Names are compared case-sensitively, so left or LEFT are ignored.
                            // Comment nodes are named #comment and match no case.
                            switch (ns[i].Name)
                            {
                                case "Left":
                                    // Example: <Left>-8</Left> sets Left to -8, while
                                    // <Left>8px</Left> or an empty Left element leaves the default
                                    // in place.
                                    SetInt(ref _option.WindowSetting.Left, ns[i].InnerText);
                                    break;
                                case "Top":
                                    SetInt(ref _option.WindowSetting.Top, ns[i].InnerText);
                                    break;
                                case "Width":
                                    SetInt(ref _option.WindowSetting.Width, ns[i].InnerText);
                                    break;
                                case "Height":
                                    SetInt(ref _option.WindowSetting.Height, ns[i].InnerText);
                                    break;
                                case "Maximized":
                                    // Example: <Maximized>True</Maximized> sets the flag, while 1
                                    // or yes throw inside SetBool and leave the default.
                                    SetBool(ref _option.WindowSetting.Maximized, ns[i].InnerText);
                                    break;
                                case "PopupLeft":
                                    SetInt(ref _option.WindowSetting.PopupLeft, ns[i].InnerText);
                                    break;
                                case "PopupTop":
                                    SetInt(ref _option.WindowSetting.PopupTop, ns[i].InnerText);
                                    break;
                            }
                        }
                    }

                    //ViewSetting
                    ns = GetChildNodesByTagName(doc, "ViewSetting");
                    // ViewSetting and RebarSettings are looked up separately, even though Write
                    // nests RebarSettings inside ViewSetting. Both lookups search the whole
                    // document, so the nesting does not matter for reading.
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "GoButton":
                                    SetBool(ref _option.ViewSetting.GoButton, ns[i].InnerText);
                                    break;
                                case "StatusBar":
                                    SetBool(ref _option.ViewSetting.StatusBar, ns[i].InnerText);
                                    break;
                                case "ExplorerBar":
                                    SetBool(ref _option.ViewSetting.ExplorerBar, ns[i].InnerText);
                                    break;
                                case "ExplorerBarWidth":
                                    SetInt(ref _option.ViewSetting.ExplorerBarWidth, ns[i].InnerText);
                                    break;
                                case "ActivePanelNo":
                                    // Both indexes are stored as read, with no range check here
                                    // against the panels or filters that exist.
                                    SetInt(ref _option.ViewSetting.ActivePanelNo, ns[i].InnerText);
                                    break;
                                case "ActiveFilterNo":
                                    SetInt(ref _option.ViewSetting.ActiveFilterNo, ns[i].InnerText);
                                    break;
                            }
                        }
                    }
                    //RebarSetting
                    ns = GetChildNodesByTagName(doc, "RebarSettings");
                    // The RebarSetting children are counted first so the array can be sized
                    // exactly before filling it.
                    int ccount = 0;
                    // A missing RebarSettings section leaves ccount at zero, which keeps the
                    // default array below.
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            // Only elements named exactly RebarSetting count. Both passes use the
                            // same test, so the second pass never fills more slots than the first
                            // counted.
                            if ("RebarSetting" == ns[i].Name)
                            {
                                ccount++;
                            }
                        }
                    }
                    // With zero RebarSetting entries the default RebarSettings array from
                    // FubConfig stays in place; a present but empty RebarSettings element does not
                    // clear it.
                    if (0 < ccount)     //XMLファイルにRebarSettingなければデフォルトのまま
                    {
                        // Example: three RebarSetting elements among other children give an array
                        // of length 3, filled at indexes 0, 1 and 2 in document order.
                        _option.ViewSetting.RebarSettings = new RebarSetting[ccount];
                        // ccount is reset and reused as the write index, so the second pass fills
                        // slots 0 to count-1 in document order; ns cannot be null here because
                        // ccount is only positive when it was not.
                        ccount = 0;
                        for (int i = 0; i < ns.Count; i++)
                        {
                            if ("RebarSetting" == ns[i].Name)
                            {
                                // Each entry starts from a new RebarSetting, so a missing ID stays
                                // null and missing numbers or flags keep the type's defaults.
                                _option.ViewSetting.RebarSettings[ccount] = new RebarSetting();
                                // Only direct children of each RebarSetting are read; elements
                                // nested deeper are ignored.
                                XmlNodeList ns2 = ns[i].ChildNodes;
                                for (int j = 0; j < ns2.Count; j++)
                                {
                                    switch (ns2[j].Name)
                                    {
                                        case "ID":
                                            // ID is taken as raw text, so an empty ID element
                                            // gives an empty string, not null.
                                            _option.ViewSetting.RebarSettings[ccount].ID = ns2[j].InnerText;
                                            break;
                                        case "Visible":
                                            SetBool(ref _option.ViewSetting.RebarSettings[ccount].Visible, ns2[j].InnerText);
                                            break;
                                        case "Break":
                                            SetBool(ref _option.ViewSetting.RebarSettings[ccount].Break, ns2[j].InnerText);
                                            break;
                                        case "Width":
                                            SetInt(ref _option.ViewSetting.RebarSettings[ccount].Width, ns2[j].InnerText);
                                            break;
                                    }
                                }
                                // Incremented only for matched RebarSetting elements, so it ends
                                // equal to the array length counted in the first pass.
                                ccount++;
                            }
                        }
                    }

                    //ToolBarSetting
                    ns = GetChildNodesByTagName(doc, "ToolBarSetting");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "NewButtonDefault":
                                    // NewButtonDefault is the only value read from ToolBarSetting;
                                    // any other child of that section is ignored.
                                    SetInt(ref _option.ToolBarSetting.NewButtonDefault, ns[i].InnerText);
                                    break;
                            }
                        }
                    }

                    //GeneralOption
                    ns = GetChildNodesByTagName(doc, "GeneralOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "FlatScrollbar":
                                    SetBool(ref _option.GeneralOption.FlatScrollbar, ns[i].InnerText);
                                    break;
                                case "ShortTitle":
                                    SetBool(ref _option.GeneralOption.ShortTitle, ns[i].InnerText);
                                    break;
                                case "RightSideExplorerBar":
                                    SetBool(ref _option.GeneralOption.RightSideExplorerBar, ns[i].InnerText);
                                    break;
                                case "HideMouseCursor":
                                    SetBool(ref _option.GeneralOption.HideMouseCursor, ns[i].InnerText);
                                    break;
                                case "HideExplorerBar":
                                    SetBool(ref _option.GeneralOption.HideExplorerBar, ns[i].InnerText);
                                    break;
                                case "TaskTray":
                                    // TaskTray is read as an integer, not a flag, so a value such
                                    // as true leaves the default.
                                    SetInt(ref _option.GeneralOption.TaskTray, ns[i].InnerText);
                                    break;
                                case "UsePopupWindow":
                                    SetBool(ref _option.GeneralOption.UsePopupWindow, ns[i].InnerText);
                                    break;
                                case "ActiveAcceptURL":
                                    SetBool(ref _option.GeneralOption.ActiveAcceptURL, ns[i].InnerText);
                                    break;
                                case "Offline":
                                    SetBool(ref _option.GeneralOption.Offline, ns[i].InnerText);
                                    break;
                                case "AddReferrer":
                                    SetBool(ref _option.GeneralOption.AddReferrer, ns[i].InnerText);
                                    break;
                                case "CheckDNS":
                                    SetBool(ref _option.GeneralOption.CheckDNS, ns[i].InnerText);
                                    break;
                                case "UseOperaKey":
                                    SetBool(ref _option.GeneralOption.UseOperaKey, ns[i].InnerText);
                                    break;
                                case "UseCaretMode":
                                    SetBool(ref _option.GeneralOption.UseCaretMode, ns[i].InnerText);
                                    break;
                                case "UseUrlMatching":
                                    SetBool(ref _option.GeneralOption.UseUrlMatching, ns[i].InnerText);
                                    break;
                                case "HotkeyMod":
                                    // HotkeyMod and Hotkey are stored as plain integers, with no
                                    // check here that they form a usable key combination.
                                    SetInt(ref _option.GeneralOption.HotkeyMod, ns[i].InnerText);
                                    break;
                                case "Hotkey":
                                    SetInt(ref _option.GeneralOption.Hotkey, ns[i].InnerText);
                                    break;
                                case "DisableUserScript":
                                    SetBool(ref _option.GeneralOption.DisableUserScript, ns[i].InnerText);
                                    break;
                            }
                        }
                    }

                    //TabOption
                    ns = GetChildNodesByTagName(doc, "TabOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "ShowFavicon": SetBool(ref _option.TabOption.ShowFavicon, ns[i].InnerText); break;
                                case "TabPosition": SetInt(ref _option.TabOption.TabPosition, ns[i].InnerText); break;
                                case "MultiLine": SetBool(ref _option.TabOption.MultiLine, ns[i].InnerText); break;
                                case "ShowAllows": SetBool(ref _option.TabOption.ShowAllows, ns[i].InnerText); break;
                                case "ShowClose": SetBool(ref _option.TabOption.ShowClose, ns[i].InnerText); break;
                                case "ShowPopupStatus": SetBool(ref _option.TabOption.ShowPopupStatus, ns[i].InnerText); break;
                                case "EllipsisCharacter": SetBool(ref _option.TabOption.EllipsisCharacter, ns[i].InnerText); break;
                                case "DisplayTooltip": SetBool(ref _option.TabOption.DisplayTooltip, ns[i].InnerText); break;
                                case "TabWidth": SetInt(ref _option.TabOption.TabWidth, ns[i].InnerText); break;
                                case "MemoryTabDocument": SetBool(ref _option.TabOption.MemoryTabDocument, ns[i].InnerText); break;
                                // This AutoMnemonic belongs to TabOption. The FavoritesOption
                                // section has its own AutoMnemonic in a different field, and each
                                // loop reads only its own section's children, so the two never
                                // mix.
                                case "AutoMnemonic": SetBool(ref _option.TabOption.AutoMnemonic, ns[i].InnerText); break;
                                case "TabListMaxWidth": SetInt(ref _option.TabOption.TabListMaxWidth, ns[i].InnerText); break;
                                case "TabWheel": SetBool(ref _option.TabOption.TabWheel, ns[i].InnerText); break;
                                case "TabLoop": SetBool(ref _option.TabOption.TabLoop, ns[i].InnerText); break;
                                case "ActiveLeftTab": SetBool(ref _option.TabOption.ActiveLeftTab, ns[i].InnerText); break;
                                case "TabLeftDoubleClick": SetInt(ref _option.TabOption.TabLeftDoubleClick, ns[i].InnerText); break;
                                case "TabWheelClick": SetInt(ref _option.TabOption.TabWheelClick, ns[i].InnerText); break;
                                case "TabRightClick": SetInt(ref _option.TabOption.TabRightClick, ns[i].InnerText); break;
                                case "TabX1Click": SetInt(ref _option.TabOption.TabX1Click, ns[i].InnerText); break;
                                case "TabX2Click": SetInt(ref _option.TabOption.TabX2Click, ns[i].InnerText); break;
                                case "TabInsertPosition": SetInt(ref _option.TabOption.TabInsertPosition, ns[i].InnerText); break;
                                case "OpenNewFavorites": SetBool(ref _option.TabOption.OpenNewFavorites, ns[i].InnerText); break;
                                case "OpenNewHome": SetBool(ref _option.TabOption.OpenNewHome, ns[i].InnerText); break;
                                case "OpenNewAddressBar": SetBool(ref _option.TabOption.OpenNewAddressBar, ns[i].InnerText); break;
                                case "ActiveFavorites": SetBool(ref _option.TabOption.ActiveFavorites, ns[i].InnerText); break;
                                case "ActiveNewTab": SetBool(ref _option.TabOption.ActiveNewTab, ns[i].InnerText); break;
                                case "ActiveHome": SetBool(ref _option.TabOption.ActiveHome, ns[i].InnerText); break;
                                case "ActiveAddressBar": SetBool(ref _option.TabOption.ActiveAddressBar, ns[i].InnerText); break;
                                case "ActiveCommandline": SetBool(ref _option.TabOption.ActiveCommandline, ns[i].InnerText); break;
                                case "ActiveSelectedLink": SetBool(ref _option.TabOption.ActiveSelectedLink, ns[i].InnerText); break;
                                case "ActiveSelectedText": SetBool(ref _option.TabOption.ActiveSelectedText, ns[i].InnerText); break;
                                case "ActiveNewWindow": SetBool(ref _option.TabOption.ActiveNewWindow, ns[i].InnerText); break;
                                case "ActiveWheelClick": SetBool(ref _option.TabOption.ActiveWheelClick, ns[i].InnerText); break;
                                case "ActiveTabLock": SetBool(ref _option.TabOption.ActiveTabLock, ns[i].InnerText); break;
                            }
                        }
                    }
                    //GroupTabOption
                    ns = GetChildNodesByTagName(doc, "GroupTabOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "UseGroupTab":
                                    SetBool(ref _option.GroupTabOption.UseGroupTab, ns[i].InnerText);
                                    // groupMode mirrors UseGroupTab only when the element is
                                    // present; with no element it keeps whatever value it already
                                    // had.
                                    groupMode = _option.GroupTabOption.UseGroupTab;
                                    break;
                                case "GroupTabPosition": SetInt(ref _option.GroupTabOption.GroupTabPosition, ns[i].InnerText); break;
                                case "ShowGroupAllows": SetBool(ref _option.GroupTabOption.ShowGroupAllows, ns[i].InnerText); break;
                                case "ShowGroupClose": SetBool(ref _option.GroupTabOption.ShowGroupClose, ns[i].InnerText); break;
                                case "GroupTabWidth": SetInt(ref _option.GroupTabOption.GroupTabWidth, ns[i].InnerText); break;
                                case "GroupTabWheel": SetBool(ref _option.GroupTabOption.GroupTabWheel, ns[i].InnerText); break;
                                case "GroupTabLoop": SetBool(ref _option.GroupTabOption.GroupTabLoop, ns[i].InnerText); break;
                                case "GroupThrough": SetBool(ref _option.GroupTabOption.GroupThrough, ns[i].InnerText); break;
                                case "GroupTabLeftDoubleClick": SetInt(ref _option.GroupTabOption.GroupTabLeftDoubleClick, ns[i].InnerText); break;
                                case "GroupTabWheelClick": SetInt(ref _option.GroupTabOption.GroupTabWheelClick, ns[i].InnerText); break;
                                case "GroupTabRightClick": SetInt(ref _option.GroupTabOption.GroupTabRightClick, ns[i].InnerText); break;
                                case "GroupTabX1Click": SetInt(ref _option.GroupTabOption.GroupTabX1Click, ns[i].InnerText); break;
                                case "GroupTabX2Click": SetInt(ref _option.GroupTabOption.GroupTabX2Click, ns[i].InnerText); break;
                                case "GroupTabInsertPosition": SetInt(ref _option.GroupTabOption.GroupTabInsertPosition, ns[i].InnerText); break;
                                case "NewGroupHome": SetBool(ref _option.GroupTabOption.NewGroupHome, ns[i].InnerText); break;
                                case "NewGroupWebSearch": SetBool(ref _option.GroupTabOption.NewGroupWebSearch, ns[i].InnerText); break;
                                case "NewGroupFolder": SetBool(ref _option.GroupTabOption.NewGroupFolder, ns[i].InnerText); break;
                                case "NewGroupList": SetBool(ref _option.GroupTabOption.NewGroupList, ns[i].InnerText); break;
                                case "NewGroupSelectedLink": SetBool(ref _option.GroupTabOption.NewGroupSelectedLink, ns[i].InnerText); break;
                            }
                        }
                    }

                    //FavoritesOption
                    ns = GetChildNodesByTagName(doc, "FavoritesOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "UseOrder": SetBool(ref _option.FavoritesOption.UseOrder, ns[i].InnerText); break;
                                case "UseFolderOpen": SetBool(ref _option.FavoritesOption.UseFolderOpen, ns[i].InnerText); break;
                                case "UseAddHere": SetBool(ref _option.FavoritesOption.UseAddHere, ns[i].InnerText); break;
                                case "DisplayIcon": SetBool(ref _option.FavoritesOption.DisplayIcon, ns[i].InnerText); break;
                                case "DisplayLinkBarIcon": SetBool(ref _option.FavoritesOption.DisplayLinkBarIcon, ns[i].InnerText); break;
                                case "DisplayLinkBarFavicon": SetBool(ref _option.FavoritesOption.DisplayLinkBarFavicon, ns[i].InnerText); break;
                                case "DisplayFaviconOnly": SetBool(ref _option.FavoritesOption.DisplayFaviconOnly, ns[i].InnerText); break;
                                case "DisplayIconOnly": SetBool(ref _option.FavoritesOption.DisplayIconOnly, ns[i].InnerText); break;
                                case "AutoMnemonic": SetBool(ref _option.FavoritesOption.AutoMnemonic, ns[i].InnerText); break;
                                case "MultipleColumn": SetBool(ref _option.FavoritesOption.MultipleColumn, ns[i].InnerText); break;
                                // Column accepts any Int32, including zero or negative numbers; no
                                // range check is made here.
                                case "Column": SetInt(ref _option.FavoritesOption.Column, ns[i].InnerText); break;
                                case "UseFavoritesWidth": SetBool(ref _option.FavoritesOption.UseFavoritesWidth, ns[i].InnerText); break;
                                case "FavoritesWidth": SetInt(ref _option.FavoritesOption.FavoritesWidth, ns[i].InnerText); break;
                                case "AutoReload": SetBool(ref _option.FavoritesOption.AutoReload, ns[i].InnerText); break;
                                case "CloseOtherFolder": SetBool(ref _option.FavoritesOption.CloseOtherFolder, ns[i].InnerText); break;
                            }
                        }
                    }

                    //MouseOption
                    ns = GetChildNodesByTagName(doc, "MouseOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "UseWheelOpen": SetBool(ref _option.MouseOption.UseWheelOpen, ns[i].InnerText); break;
                                case "UseSelectedWheelOpen": SetBool(ref _option.MouseOption.UseSelectedWheelOpen, ns[i].InnerText); break;
                                case "UseWheelWebSearch": SetBool(ref _option.MouseOption.UseWheelWebSearch, ns[i].InnerText); break;
                                case "UseAnchorDrop": SetBool(ref _option.MouseOption.UseAnchorDrop, ns[i].InnerText); break;
                                case "UseDropTarget": SetBool(ref _option.MouseOption.UseDropTarget, ns[i].InnerText); break;
                            }
                        }
                    }

                    //FilterOption
                    ns = GetChildNodesByTagName(doc, "FilterOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "RestoreActiveFilter": SetBool(ref _option.FilterOption.RestoreActiveFilter, ns[i].InnerText); break;
                                case "SyncFilter": SetBool(ref _option.FilterOption.SyncFilter, ns[i].InnerText); break;
                            }
                        }
                    }

                    //SearchOption
                    ns = GetChildNodesByTagName(doc, "SearchOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "FixTagOnSearch": SetBool(ref _option.SearchOption.FixTagOnSearch, ns[i].InnerText); break;
                                case "CornerInputWindow": SetBool(ref _option.SearchOption.CornerInputWindow, ns[i].InnerText); break;
                                case "SelectedDefault": SetBool(ref _option.SearchOption.SelectedDefault, ns[i].InnerText); break;
                                case "ClipboardDefault": SetBool(ref _option.SearchOption.ClipboardDefault, ns[i].InnerText); break;
                                case "SaveSelectedEngine": SetBool(ref _option.SearchOption.SaveSelectedEngine, ns[i].InnerText); break;
                            }
                        }
                    }

                    //AddressBarOption
                    ns = GetChildNodesByTagName(doc, "AddressBarOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "UseAutoComplete": SetBool(ref _option.AddressBarOption.UseAutoComplete, ns[i].InnerText); break;
                                case "AutoIMEOff": SetBool(ref _option.AddressBarOption.AutoIMEOff, ns[i].InnerText); break;
                                case "SingleSelect": SetBool(ref _option.AddressBarOption.SingleSelect, ns[i].InnerText); break;
                                // CtrlEnter, ShiftEnter and CtrlShiftEnter are integers, each
                                // paired with two free-text values read in the cases that follow
                                // it.
                                case "CtrlEnter": SetInt(ref _option.AddressBarOption.CtrlEnter, ns[i].InnerText); break;
                                // Text values are copied as is, including an empty string; only
                                // the int and bool fields go through the tolerant parsers.
                                case "CtrlEnter1": _option.AddressBarOption.CtrlEnter1 = ns[i].InnerText; break;
                                case "CtrlEnter2": _option.AddressBarOption.CtrlEnter2 = ns[i].InnerText; break;
                                case "ShiftEnter": SetInt(ref _option.AddressBarOption.ShiftEnter, ns[i].InnerText); break;
                                case "ShiftEnter1": _option.AddressBarOption.ShiftEnter1 = ns[i].InnerText; break;
                                case "ShiftEnter2": _option.AddressBarOption.ShiftEnter2 = ns[i].InnerText; break;
                                case "CtrlShiftEnter": SetInt(ref _option.AddressBarOption.CtrlShiftEnter, ns[i].InnerText); break;
                                case "CtrlShiftEnter1": _option.AddressBarOption.CtrlShiftEnter1 = ns[i].InnerText; break;
                                case "CtrlShiftEnter2": _option.AddressBarOption.CtrlShiftEnter2 = ns[i].InnerText; break;
                            }
                        }
                    }

                    //StartupOption
                    ns = GetChildNodesByTagName(doc, "StartupOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "OpenStartup": SetBool(ref _option.StartupOption.OpenStartup, ns[i].InnerText); break;
                                case "StartupType": SetInt(ref _option.StartupOption.StartupType, ns[i].InnerText); break;
                                // FolderPath and FilePath are kept as raw text, with no check that
                                // the path exists.
                                case "FolderPath": _option.StartupOption.FolderPath = ns[i].InnerText; break;
                                case "FilePath": _option.StartupOption.FilePath = ns[i].InnerText; break;
                                case "SaveHTML": SetBool(ref _option.StartupOption.SaveHTML, ns[i].InnerText); break;
                                case "RestoreTempGroup": SetBool(ref _option.StartupOption.RestoreTempGroup, ns[i].InnerText); break;
                                case "ActiveBackup": SetBool(ref _option.StartupOption.ActiveBackup, ns[i].InnerText); break;
                                case "StopStartupNavigate": SetBool(ref _option.StartupOption.StopStartupNavigate, ns[i].InnerText); break;
                            }
                        }
                    }

                    //SidebarOption
                    ns = GetChildNodesByTagName(doc, "SidebarOption");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                case "FloatingMode":
                                    SetBool(ref _option.SidebarOption.FloatingMode, ns[i].InnerText);
                                    break;
                            }
                        }
                    }

                    //SaveData
                    ns = GetChildNodesByTagName(doc, "SaveData");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                // CopyLinkParameter is copied as raw text, like the address bar
                                // strings, with no parsing.
                                case "CopyLinkParameter": _option.SaveData.CopyLinkParameter = ns[i].InnerText; break;
                                case "MigemoLineHeadOption": SetBool(ref _option.SaveData.MigemoLineHeadOption, ns[i].InnerText); break;
                            }
                        }
                    }

                    //DebugConsoleSetting
                    ns = GetChildNodesByTagName(doc, "DebugConsoleSetting");
                    if (ns != null)
                    {
                        for (int i = 0; i < ns.Count; i++)
                        {
                            switch (ns[i].Name)
                            {
                                // These cases use the same names as in WindowSetting. The values
                                // land in DebugConsoleSetting only because this loop runs over
                                // that section's children.
                                case "Left": SetInt(ref _option.DebugConsoleSetting.Left, ns[i].InnerText); break;
                                case "Top": SetInt(ref _option.DebugConsoleSetting.Top, ns[i].InnerText); break;
                                case "Width": SetInt(ref _option.DebugConsoleSetting.Width, ns[i].InnerText); break;
                                case "Height": SetInt(ref _option.DebugConsoleSetting.Height, ns[i].InnerText); break;
                                case "Splitter": SetInt(ref _option.DebugConsoleSetting.Splitter, ns[i].InnerText); break;
                            }
                        }
                    }

                    //MigemoDictPath
                    ns = doc.GetElementsByTagName("MigemoDictPath");
                    // Unlike the sections, this reads the matching element itself rather than its
                    // children, found anywhere in the document. Only the first match counts.
                    if (ns != null && 0 < ns.Count)
                    {
                        // After this, a saved Left or Top of -32000 resets both coordinates to
                        // 100. Example: Left -32000 with Top 40 becomes Left 100 and Top 100, so
                        // the restored window is on screen.
                        _option.MigemoDictPath = ns[0].InnerText;
                    }

                    //復元エラー（ウィンドウが極小化状態で保存されたような状態）時対策
                    if (_option.WindowSetting.Left == -32000 || _option.WindowSetting.Top == -32000)
                        _option.WindowSetting.Left = _option.WindowSetting.Top = 100;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Returns the children of the first element with this name anywhere in the document, or
        /// null when there is none. Example: two WindowSetting elements, only the first is read.
        /// </summary>
        private XmlNodeList GetChildNodesByTagName(XmlDocument doc, string name)
        {
            // GetElementsByTagName returns an empty list rather than null when nothing matches, so
            // the Count test decides whether null is returned.
            XmlNodeList ns = doc.GetElementsByTagName(name);
            if (ns != null && 0 < ns.Count)
            {
                // ChildNodes includes text and comment nodes as well as elements. The callers
                // filter them through the names in their switch statements.
                return ns[0].ChildNodes;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Leaves n unchanged when s is null, empty, not a number or outside the Int32 range, so
        /// the prior default survives. Example: "abc" or "3000000000" both leave n as it was.
        /// </summary>
        private void SetInt(ref int n, string s)
        {
            try
            {
                // Convert.ToInt32 returns 0 for a null string instead of throwing. Read passes
                // InnerText, which is an empty string for an empty element; that throws
                // FormatException and leaves n unchanged.
                n = Convert.ToInt32(s);
            }
            catch
            { }
        }
        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any letter case with surrounding spaces;
        /// anything else leaves b unchanged.
        /// </summary>
        private void SetBool(ref bool b, string s)
        {
            try
            {
                // Convert.ToBoolean returns false for a null string instead of throwing. An empty
                // string throws and leaves b unchanged, which is the case for an empty element in
                // Read.
                b = Convert.ToBoolean(s);
            }
            catch
            { }
        }

        /// <summary>
        /// Writes all options back to config.xml in the same element layout Read expects; section
        /// and element names must match the switch cases in Read or values are silently lost on the
        /// next load.
        /// </summary>
        public void Write()
        {
            // Declared outside the try so the finally block can close it whether writing succeeded
            // or failed.
            XmlTextWriter writer = null;
            // Creating the writer truncates any existing config.xml. An exception partway leaves a
            // shortened file, which the next Read fails to parse, so every option then falls back
            // to its default.
            try
            {
                //ディレクトリ作成
                if (!System.IO.Directory.Exists(this._ConfigFilePath))
                    System.IO.Directory.CreateDirectory(this._ConfigFilePath);

                //XMLファイル名
                writer = new XmlTextWriter(this._ConfigFilePath + "\\" + "config.xml", Encoding.UTF8);
                // Two-space indentation only changes layout; Read ignores the whitespace because
                // no switch case matches it.
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.Indentation = 2;
                // Writes the XML declaration with the encoding passed to the constructor, before
                // the root element.
                writer.WriteStartDocument(); //ヘッダー部作成

                // Read never checks the root name, because it finds every section by a
                // document-wide name lookup.
                writer.WriteStartElement("FubConfig");
                // The xsd and xsi namespace declarations are written on the root element; Read
                // does not use them.
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

                // Sections are written in the order Read processes them. Read's lookups do not
                // depend on that order.
                writer.WriteStartElement("WindowSetting"); //ウィンドウ設定
                // Example: a Left of -8 is written as -8, and SetInt reads it back unchanged.
                writer.WriteElementString("Left", this._option.WindowSetting.Left.ToString());
                writer.WriteElementString("Top", this._option.WindowSetting.Top.ToString());
                writer.WriteElementString("Width", this._option.WindowSetting.Width.ToString());
                writer.WriteElementString("Height", this._option.WindowSetting.Height.ToString());
                // Booleans are lowercased to "true" or "false"; Read accepts either case.
                writer.WriteElementString("Maximized", this._option.WindowSetting.Maximized.ToString().ToLower());
                writer.WriteElementString("PopupLeft", this._option.WindowSetting.PopupLeft.ToString());
                writer.WriteElementString("PopupTop", this._option.WindowSetting.PopupTop.ToString());
                // Each WriteEndElement closes the most recently opened element, so start and end
                // calls must stay paired per section or later sections end up nested in the wrong
                // parent.
                writer.WriteEndElement();

                writer.WriteStartElement("ViewSetting"); //ビュー設定
                writer.WriteElementString("GoButton", this._option.ViewSetting.GoButton.ToString().ToLower());
                writer.WriteElementString("StatusBar", this._option.ViewSetting.StatusBar.ToString().ToLower());
                writer.WriteElementString("ExplorerBar", this._option.ViewSetting.ExplorerBar.ToString().ToLower());
                writer.WriteElementString("ExplorerBarWidth", this._option.ViewSetting.ExplorerBarWidth.ToString());
                writer.WriteElementString("ActivePanelNo", this._option.ViewSetting.ActivePanelNo.ToString());
                writer.WriteElementString("ActiveFilterNo", this._option.ViewSetting.ActiveFilterNo.ToString());

                // RebarSettings is written inside ViewSetting, so the extra WriteEndElement after
                // the loop closes ViewSetting itself.
                writer.WriteStartElement("RebarSettings"); //Rebar設定
                // This assumes RebarSettings is not null; an empty array writes an empty
                // RebarSettings element, which Read treats as keeping the defaults.
                for (int i = 0; i < this._option.ViewSetting.RebarSettings.Length; i++)
                {
                    writer.WriteStartElement("RebarSetting"); //Rebar設定
                    // A null ID writes an empty ID element, which Read turns into an empty string.
                    // So a null ID comes back as an empty string after one save and load.
                    writer.WriteElementString("ID", this._option.ViewSetting.RebarSettings[i].ID);
                    writer.WriteElementString("Visible", this._option.ViewSetting.RebarSettings[i].Visible.ToString().ToLower());
                    writer.WriteElementString("Break", this._option.ViewSetting.RebarSettings[i].Break.ToString().ToLower());
                    writer.WriteElementString("Width", this._option.ViewSetting.RebarSettings[i].Width.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("ToolBarSetting"); //ツールバー設定
                writer.WriteElementString("NewButtonDefault", this._option.ToolBarSetting.NewButtonDefault.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("GeneralOption"); //基本設定
                writer.WriteElementString("FlatScrollbar", this._option.GeneralOption.FlatScrollbar.ToString().ToLower());
                writer.WriteElementString("ShortTitle", this._option.GeneralOption.ShortTitle.ToString().ToLower());
                writer.WriteElementString("RightSideExplorerBar", this._option.GeneralOption.RightSideExplorerBar.ToString().ToLower());
                writer.WriteElementString("HideMouseCursor", this._option.GeneralOption.HideMouseCursor.ToString().ToLower());
                writer.WriteElementString("HideExplorerBar", this._option.GeneralOption.HideExplorerBar.ToString().ToLower());
                // Written as an integer to match the SetInt call in Read.
                writer.WriteElementString("TaskTray", this._option.GeneralOption.TaskTray.ToString());
                writer.WriteElementString("UsePopupWindow", this._option.GeneralOption.UsePopupWindow.ToString().ToLower());
                writer.WriteElementString("ActiveAcceptURL", this._option.GeneralOption.ActiveAcceptURL.ToString().ToLower());
                writer.WriteElementString("Offline", this._option.GeneralOption.Offline.ToString().ToLower());
                writer.WriteElementString("AddReferrer", this._option.GeneralOption.AddReferrer.ToString().ToLower());
                writer.WriteElementString("CheckDNS", this._option.GeneralOption.CheckDNS.ToString().ToLower());
                writer.WriteElementString("UseOperaKey", this._option.GeneralOption.UseOperaKey.ToString().ToLower());
                writer.WriteElementString("UseCaretMode", this._option.GeneralOption.UseCaretMode.ToString().ToLower());
                writer.WriteElementString("UseUrlMatching", this._option.GeneralOption.UseUrlMatching.ToString().ToLower());
                writer.WriteElementString("HotkeyMod", this._option.GeneralOption.HotkeyMod.ToString());
                writer.WriteElementString("Hotkey", this._option.GeneralOption.Hotkey.ToString());
                // Unlike the other flags, this one is not lowercased and is written as True or
                // False. SetBool reads either form back.
                writer.WriteElementString("DisableUserScript", this._option.GeneralOption.DisableUserScript.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("TabOption"); //タブ設定
                writer.WriteElementString("ShowFavicon", this._option.TabOption.ShowFavicon.ToString().ToLower());
                writer.WriteElementString("TabPosition", this._option.TabOption.TabPosition.ToString());
                writer.WriteElementString("MultiLine", this._option.TabOption.MultiLine.ToString().ToLower());
                writer.WriteElementString("ShowAllows", this._option.TabOption.ShowAllows.ToString().ToLower());
                writer.WriteElementString("ShowClose", this._option.TabOption.ShowClose.ToString().ToLower());
                writer.WriteElementString("ShowPopupStatus", this._option.TabOption.ShowPopupStatus.ToString().ToLower());
                writer.WriteElementString("EllipsisCharacter", this._option.TabOption.EllipsisCharacter.ToString().ToLower());
                writer.WriteElementString("DisplayTooltip", this._option.TabOption.DisplayTooltip.ToString().ToLower());
                writer.WriteElementString("TabWidth", this._option.TabOption.TabWidth.ToString());
                writer.WriteElementString("MemoryTabDocument", this._option.TabOption.MemoryTabDocument.ToString().ToLower());
                writer.WriteElementString("AutoMnemonic", this._option.TabOption.AutoMnemonic.ToString().ToLower());
                writer.WriteElementString("TabListMaxWidth", this._option.TabOption.TabListMaxWidth.ToString());
                writer.WriteElementString("TabWheel", this._option.TabOption.TabWheel.ToString().ToLower());
                writer.WriteElementString("TabLoop", this._option.TabOption.TabLoop.ToString().ToLower());
                writer.WriteElementString("ActiveLeftTab", this._option.TabOption.ActiveLeftTab.ToString().ToLower());
                writer.WriteElementString("TabLeftDoubleClick", this._option.TabOption.TabLeftDoubleClick.ToString());
                writer.WriteElementString("TabWheelClick", this._option.TabOption.TabWheelClick.ToString());
                writer.WriteElementString("TabRightClick", this._option.TabOption.TabRightClick.ToString());
                writer.WriteElementString("TabX1Click", this._option.TabOption.TabX1Click.ToString());
                writer.WriteElementString("TabX2Click", this._option.TabOption.TabX2Click.ToString());
                writer.WriteElementString("TabInsertPosition", this._option.TabOption.TabInsertPosition.ToString());
                writer.WriteElementString("OpenNewFavorites", this._option.TabOption.OpenNewFavorites.ToString().ToLower());
                writer.WriteElementString("OpenNewHome", this._option.TabOption.OpenNewHome.ToString().ToLower());
                writer.WriteElementString("OpenNewAddressBar", this._option.TabOption.OpenNewAddressBar.ToString().ToLower());
                writer.WriteElementString("ActiveFavorites", this._option.TabOption.ActiveFavorites.ToString().ToLower());
                writer.WriteElementString("ActiveNewTab", this._option.TabOption.ActiveNewTab.ToString().ToLower());
                writer.WriteElementString("ActiveHome", this._option.TabOption.ActiveHome.ToString().ToLower());
                writer.WriteElementString("ActiveAddressBar", this._option.TabOption.ActiveAddressBar.ToString().ToLower());
                writer.WriteElementString("ActiveCommandline", this._option.TabOption.ActiveCommandline.ToString().ToLower());
                writer.WriteElementString("ActiveSelectedLink", this._option.TabOption.ActiveSelectedLink.ToString().ToLower());
                writer.WriteElementString("ActiveSelectedText", this._option.TabOption.ActiveSelectedText.ToString().ToLower());
                writer.WriteElementString("ActiveNewWindow", this._option.TabOption.ActiveNewWindow.ToString().ToLower());
                writer.WriteElementString("ActiveWheelClick", this._option.TabOption.ActiveWheelClick.ToString().ToLower());
                writer.WriteElementString("ActiveTabLock", this._option.TabOption.ActiveTabLock.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("GroupTabOption"); //グループタブ設定
                // Written from GroupTabOption.UseGroupTab, not from groupMode, so only the option
                // value is persisted.
                writer.WriteElementString("UseGroupTab", this._option.GroupTabOption.UseGroupTab.ToString().ToLower());
                writer.WriteElementString("GroupTabPosition", this._option.GroupTabOption.GroupTabPosition.ToString());
                writer.WriteElementString("ShowGroupAllows", this._option.GroupTabOption.ShowGroupAllows.ToString().ToLower());
                writer.WriteElementString("ShowGroupClose", this._option.GroupTabOption.ShowGroupClose.ToString().ToLower());
                writer.WriteElementString("GroupTabWidth", this._option.GroupTabOption.GroupTabWidth.ToString());
                writer.WriteElementString("GroupTabWheel", this._option.GroupTabOption.GroupTabWheel.ToString().ToLower());
                writer.WriteElementString("GroupTabLoop", this._option.GroupTabOption.GroupTabLoop.ToString().ToLower());
                writer.WriteElementString("GroupThrough", this._option.GroupTabOption.GroupThrough.ToString().ToLower());
                writer.WriteElementString("GroupTabLeftDoubleClick", this._option.GroupTabOption.GroupTabLeftDoubleClick.ToString());
                writer.WriteElementString("GroupTabWheelClick", this._option.GroupTabOption.GroupTabWheelClick.ToString());
                writer.WriteElementString("GroupTabRightClick", this._option.GroupTabOption.GroupTabRightClick.ToString());
                writer.WriteElementString("GroupTabX1Click", this._option.GroupTabOption.GroupTabX1Click.ToString());
                writer.WriteElementString("GroupTabX2Click", this._option.GroupTabOption.GroupTabX2Click.ToString());
                writer.WriteElementString("GroupTabInsertPosition", this._option.GroupTabOption.GroupTabInsertPosition.ToString());
                writer.WriteElementString("NewGroupHome", this._option.GroupTabOption.NewGroupHome.ToString().ToLower());
                writer.WriteElementString("NewGroupWebSearch", this._option.GroupTabOption.NewGroupWebSearch.ToString().ToLower());
                writer.WriteElementString("NewGroupFolder", this._option.GroupTabOption.NewGroupFolder.ToString().ToLower());
                writer.WriteElementString("NewGroupList", this._option.GroupTabOption.NewGroupList.ToString().ToLower());
                writer.WriteElementString("NewGroupSelectedLink", this._option.GroupTabOption.NewGroupSelectedLink.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("FavoritesOption"); //お気に入り設定
                writer.WriteElementString("UseOrder", _option.FavoritesOption.UseOrder.ToString().ToLower());
                writer.WriteElementString("UseFolderOpen", _option.FavoritesOption.UseFolderOpen.ToString().ToLower());
                writer.WriteElementString("UseAddHere", _option.FavoritesOption.UseAddHere.ToString().ToLower());
                writer.WriteElementString("DisplayIcon", _option.FavoritesOption.DisplayIcon.ToString().ToLower());
                writer.WriteElementString("DisplayLinkBarIcon", _option.FavoritesOption.DisplayLinkBarIcon.ToString().ToLower());
                writer.WriteElementString("DisplayLinkBarFavicon", _option.FavoritesOption.DisplayLinkBarFavicon.ToString().ToLower());
                writer.WriteElementString("DisplayFaviconOnly", _option.FavoritesOption.DisplayFaviconOnly.ToString().ToLower());
                writer.WriteElementString("DisplayIconOnly", _option.FavoritesOption.DisplayIconOnly.ToString().ToLower());
                writer.WriteElementString("AutoMnemonic", _option.FavoritesOption.AutoMnemonic.ToString().ToLower());
                writer.WriteElementString("MultipleColumn", _option.FavoritesOption.MultipleColumn.ToString().ToLower());
                writer.WriteElementString("Column", _option.FavoritesOption.Column.ToString());
                writer.WriteElementString("UseFavoritesWidth", _option.FavoritesOption.UseFavoritesWidth.ToString().ToLower());
                writer.WriteElementString("FavoritesWidth", _option.FavoritesOption.FavoritesWidth.ToString());
                writer.WriteElementString("AutoReload", _option.FavoritesOption.AutoReload.ToString().ToLower());
                writer.WriteElementString("CloseOtherFolder", _option.FavoritesOption.CloseOtherFolder.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("MouseOption"); //マウス設定
                writer.WriteElementString("UseWheelOpen", this._option.MouseOption.UseWheelOpen.ToString().ToLower());
                writer.WriteElementString("UseSelectedWheelOpen", this._option.MouseOption.UseSelectedWheelOpen.ToString().ToLower());
                writer.WriteElementString("UseWheelWebSearch", this._option.MouseOption.UseWheelWebSearch.ToString().ToLower());
                writer.WriteElementString("UseAnchorDrop", this._option.MouseOption.UseAnchorDrop.ToString().ToLower());
                writer.WriteElementString("UseDropTarget", this._option.MouseOption.UseDropTarget.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("FilterOption"); //フィルタ設定
                writer.WriteElementString("RestoreActiveFilter", this._option.FilterOption.RestoreActiveFilter.ToString().ToLower());
                writer.WriteElementString("SyncFilter", this._option.FilterOption.SyncFilter.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("SearchOption"); //検索設定
                writer.WriteElementString("FixTagOnSearch", this._option.SearchOption.FixTagOnSearch.ToString().ToLower());
                writer.WriteElementString("CornerInputWindow", this._option.SearchOption.CornerInputWindow.ToString().ToLower());
                writer.WriteElementString("SelectedDefault", this._option.SearchOption.SelectedDefault.ToString().ToLower());
                writer.WriteElementString("ClipboardDefault", this._option.SearchOption.ClipboardDefault.ToString().ToLower());
                writer.WriteElementString("SaveSelectedEngine", this._option.SearchOption.SaveSelectedEngine.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("AddressBarOption");
                writer.WriteElementString("UseAutoComplete", _option.AddressBarOption.UseAutoComplete.ToString().ToLower());
                writer.WriteElementString("AutoIMEOff", _option.AddressBarOption.AutoIMEOff.ToString().ToLower());
                writer.WriteElementString("SingleSelect", _option.AddressBarOption.SingleSelect.ToString().ToLower());
                writer.WriteElementString("CtrlEnter", _option.AddressBarOption.CtrlEnter.ToString());
                // A null string here writes an empty element, and Read then loads it as an empty
                // string. The same applies to the other text values in this and the following
                // sections.
                writer.WriteElementString("CtrlEnter1", _option.AddressBarOption.CtrlEnter1);
                writer.WriteElementString("CtrlEnter2", _option.AddressBarOption.CtrlEnter2);
                writer.WriteElementString("ShiftEnter", _option.AddressBarOption.ShiftEnter.ToString());
                writer.WriteElementString("ShiftEnter1", _option.AddressBarOption.ShiftEnter1);
                writer.WriteElementString("ShiftEnter2", _option.AddressBarOption.ShiftEnter2);
                writer.WriteElementString("CtrlShiftEnter", _option.AddressBarOption.CtrlShiftEnter.ToString());
                writer.WriteElementString("CtrlShiftEnter1", _option.AddressBarOption.CtrlShiftEnter1);
                writer.WriteElementString("CtrlShiftEnter2", _option.AddressBarOption.CtrlShiftEnter2);
                writer.WriteEndElement();

                writer.WriteStartElement("StartupOption"); //起動・終了設定
                writer.WriteElementString("OpenStartup", _option.StartupOption.OpenStartup.ToString().ToLower());
                writer.WriteElementString("StartupType", _option.StartupOption.StartupType.ToString());
                // Paths are written as raw text; the writer escapes characters that are special in
                // XML, and Read gets the original text back through InnerText.
                writer.WriteElementString("FolderPath", _option.StartupOption.FolderPath);
                writer.WriteElementString("FilePath", _option.StartupOption.FilePath);
                writer.WriteElementString("SaveHTML", _option.StartupOption.SaveHTML.ToString().ToLower());
                writer.WriteElementString("RestoreTempGroup", _option.StartupOption.RestoreTempGroup.ToString().ToLower());
                writer.WriteElementString("ActiveBackup", _option.StartupOption.ActiveBackup.ToString().ToLower());
                writer.WriteElementString("StopStartupNavigate", _option.StartupOption.StopStartupNavigate.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("SidebarOption"); //サイドバー設定
                writer.WriteElementString("FloatingMode", _option.SidebarOption.FloatingMode.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("SaveData"); //汎用データ
                writer.WriteElementString("CopyLinkParameter", _option.SaveData.CopyLinkParameter);
                writer.WriteElementString("MigemoLineHeadOption", _option.SaveData.MigemoLineHeadOption.ToString().ToLower());
                writer.WriteEndElement();

                writer.WriteStartElement("DebugConsoleSetting"); //コンソール位置等
                writer.WriteElementString("Left", _option.DebugConsoleSetting.Left.ToString());
                writer.WriteElementString("Top", _option.DebugConsoleSetting.Top.ToString());
                writer.WriteElementString("Width", _option.DebugConsoleSetting.Width.ToString());
                writer.WriteElementString("Height", _option.DebugConsoleSetting.Height.ToString());
                writer.WriteElementString("Splitter", _option.DebugConsoleSetting.Splitter.ToString());
                writer.WriteEndElement();

                // MigemoDictPath is written as a direct child of the root, matching the
                // document-wide lookup in Read.
                writer.WriteElementString("MigemoDictPath", _option.MigemoDictPath);

                // Closes the root FubConfig element and any element still open, then ends the
                // document.
                writer.WriteEndDocument();
                // Flushes and releases the file before leaving the try; the finally block calls
                // Close again on every path.
                writer.Close();
            }
            catch (Exception ex)
            {
                // A failed write is reported on the console only, and the caller is not told.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // The writer is closed on every path so the file handle is released even after an
                // exception.
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Loads user script values only once; after the first call the dictionary exists and later
        /// calls do nothing, even when the file is missing or broken.
        /// </summary>
        public void LoadScriptEnv()
        {
            // The null check, not the presence of the file, records whether loading has already
            // happened.
            if (this._ScriptEnv == null)
            {
                // Created before the file is read, so a missing or unreadable file still leaves an
                // empty dictionary that callers and SaveScriptEnv can use.
                this._ScriptEnv = new Dictionary<string, object>();

                // Same folder as config.xml; the file name is fixed and matches the one
                // SaveScriptEnv writes.
                string path = this._ConfigFilePath + "\\" + "scriptenv.xml";
                // When the file is absent, the dictionary stays empty and later calls skip loading
                // entirely.
                if (System.IO.File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // The try covers loading and every entry, so one bad entry ends the whole load
                    // instead of skipping only that entry.
                    try
                    {
                        // A malformed file throws here; the catch below leaves the dictionary
                        // empty.
                        doc.Load(path);
                        // Each child of the root is one value; only children with exactly one
                        // child node (the text or CDATA written by SaveScriptEnv) and both key and
                        // type attributes are taken.
                        XmlNodeList envs = doc.DocumentElement.ChildNodes;
                        if (0 < envs.Count)
                        {
                            // The foreach casts each child to XmlElement, so a comment or text
                            // node directly under the root throws and the catch below stops
                            // loading the remaining values.
                            foreach (XmlElement env in envs)
                            {
                                // Example: <env key="a" type="int"><![CDATA[5]]></env> has one
                                // child and is read. An empty <env/> has none and is skipped, and
                                // so is an element holding two text parts.
                                if (1 == env.ChildNodes.Count)
                                {
                                    // Attribute names are case-sensitive, so Key or TYPE are not
                                    // found and the entry is skipped.
                                    XmlAttribute key = env.Attributes["key"];
                                    XmlAttribute type = env.Attributes["type"];
                                    // Both attributes are required; an entry missing either is
                                    // skipped entirely, not added with a default value.
                                    if (key != null && type != null)
                                    {
                                        object o = null;
                                        // The type is compared exactly, so String or Int fall to
                                        // the default case and the entry is skipped.
                                        switch (type.Value)
                                        {
                                            case "string":
                                                // The text of the single child is taken as is,
                                                // without trimming, so surrounding spaces in a
                                                // string value are kept.
                                                o = env.ChildNodes[0].InnerText;
                                                break;
                                            case "int":
                                                try
                                                {
                                                    // An int or bool that does not parse is still added,
                                                    // with a null value, so the key exists even when the
                                                    // value was unreadable.
                                                    o = Convert.ToInt32(env.ChildNodes[0].InnerText);
                                                }
                                                catch { }
                                                break;
                                            case "bool":
                                                try
                                                {
                                                    // Example: the text True, as SaveScriptEnv writes
                                                    // it, gives true; any other text gives a null value
                                                    // for that key.
                                                    o = Convert.ToBoolean(env.ChildNodes[0].InnerText);
                                                }
                                                catch { }
                                                break;
                                            default:
                                                // An unknown type skips the entry, so only string,
                                                // int and bool round-trip.
                                                continue;
                                        }
                                        // Add throws on a duplicate key, which ends loading
                                        // through the outer catch; entries before it stay in the
                                        // dictionary.
                                        this._ScriptEnv.Add(key.Value, o);
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Saves the script values next to config.xml; with an empty dictionary the file is deleted
        /// instead, so cleared values do not come back on the next load.
        /// </summary>
        public void SaveScriptEnv()
        {
            // Writes to the same folder and file name that LoadScriptEnv reads from.
            string path = this._ConfigFilePath + "\\" + "scriptenv.xml";
            // This reads the singleton's dictionary, so the instance must have loaded or created
            // it first; before LoadScriptEnv it is null.
            if (0 < Instance.ScriptEnv.Count)
            {
                try
                {
                    // Creating the writer truncates the existing file. No XML declaration is
                    // written, only the scriptenv root, and LoadScriptEnv does not need one.
                    XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;

                    // LoadScriptEnv reads the children of whatever root it finds, so the root name
                    // is not checked on load.
                    writer.WriteStartElement("scriptenv");
                    // Iterates the singleton's dictionary, which is this object's own, since
                    // Instance is the only Config.
                    foreach (KeyValuePair<string, object> pair in Instance.ScriptEnv) // ディクショナリ保存ループ
                    {
                        string type;
                        // Null values are skipped. An int or bool that LoadScriptEnv stored as
                        // null therefore disappears from the file on the next save.
                        if (pair.Value == null) continue;
                        // Only string, int and bool values are written; any other type is skipped
                        // and is gone after the next load.
                        switch (pair.Value.GetType().ToString())
                        {
                            // Types are matched by full name. A long or double value, for example,
                            // falls to the default case and is not written.
                            case "System.String": type = "string"; break;
                            // Example: the value 5 is written with type int and CDATA 5, and
                            // LoadScriptEnv reads it back with Convert.ToInt32.
                            case "System.Int32": type = "int"; break;
                            case "System.Boolean": type = "bool"; break;
                            default: continue;
                        }
                        writer.WriteStartElement("env");

                        // Keys go into an attribute, so the writer escapes characters that are
                        // special in XML, and LoadScriptEnv reads the original key back from
                        // Attributes.
                        writer.WriteAttributeString("key", pair.Key);
                        writer.WriteAttributeString("type", type);

                        // Values are written as CDATA so markup characters in strings need no
                        // escaping. Example: true is written as "True", which Convert.ToBoolean
                        // reads back.
                        writer.WriteCData(pair.Value.ToString());

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    // Close flushes and writes the file. Any exception before this point is
                    // swallowed by the empty catch, and the caller is not told.
                    writer.Close();
                }
                catch { }
            }
            else if (System.IO.File.Exists(path))
            {
                try
                {
                    // A failed delete is ignored, so the old values can be loaded again next time.
                    System.IO.File.Delete(path);
                }
                catch { }
            }
        }
    }
}
