/*
 * Drives the main browser window through its life: startup tab restore, handling of window
 * messages, shutdown saving, and updating of status-bar and toolbar widgets from browser events.
 * MainForm_Load opens groups from resume.dat, restore.dat, saved group options or startup
 * settings, then adds command-line URLs and writes this window's handle into the temp folder.
 * WndProc then takes URL files named by copy-data messages from that same temp folder and opens
 * them in a chosen tab group. MainForm_Closing either cancels the close and minimizes, or saves
 * settings, URL lists and resume data and deletes the temp folder. The _Closing and _Resume flags
 * link the message handler to the closing logic.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using AxSHDocVw;
using fubhtml;
using callaLio;

namespace fub {
    public partial class MainForm : System.Windows.Forms.Form {

        /// <summary>
        /// Handled cases that return here never reach base.WndProc, so their default processing is
        /// suppressed. Cases that break fall through to the base call at the end.
        /// </summary>
        protected override void WndProc(ref Message msg) {

            switch (msg.Msg) {
            // While WindowCloseCount is positive, each arrival of this message is swallowed with a
            // zero result and lowers the count. For example, a count of 2 absorbs the next two
            // such messages, and the third reaches base.WndProc.
            case 0x0010:
                if (0 < Config.Instance.WindowCloseCount) {
                    Config.Instance.WindowCloseCount--;
                    msg.Result = IntPtr.Zero;
                    return;
                }
                break;
            // Setting _Closing makes MainForm_Closing skip its minimize-instead-of-close branch,
            // so a session end really closes the form.
            case WM_QUERYENDSESSION:
                this._Closing = true;
                break;
            case Win32API.WM_COPYDATA:
                Win32API.COPYDATASTRUCT copyData = (Win32API.COPYDATASTRUCT)msg.GetLParam(typeof(Win32API.COPYDATASTRUCT));
                // The literal payload "exit" sets _Resume as well, so MainForm_Closing saves
                // resume data and keeps resume.dat for the next MainForm_Load to reopen without a
                // prompt.
                if ("exit" == copyData.lpData) {
                    _Closing = _Resume = true;
                    this.Close();
                    return;
                }
                // The payload is treated as a file name relative to the temp folder.
                string fullPath = Application.StartupPath + TEMP + copyData.lpData;
                // Only a name that resolves strictly inside the temp folder is used. A payload
                // such as "..\x" resolves outside it, so nothing is opened, and the message is
                // still consumed by the return below.
                if (IsInsideFolder(Application.StartupPath + TEMP, fullPath) && File.Exists(fullPath)) {
                    BrowserTabControl target = null;

                    FileInfo fi = new FileInfo(fullPath);
                    // An empty file only brings the window forward and opens nothing, because both
                    // opening blocks below require a positive length.
                    if (Config.Instance.GeneralOption.ActiveAcceptURL || 0 == fi.Length) {

                        if (FormWindowState.Minimized == this.WindowState) {
                            this.mnRestore.PerformClick();
                        } else if (this.Handle != Win32API.GetForegroundWindow()) {
                            // When another thread owns the foreground window, its input is
                            // attached to this window's thread for the SetForegroundWindow call
                            // and detached right after. Windows can refuse to hand over the
                            // foreground otherwise.
                            IntPtr hThread1 = Win32API.GetWindowThreadProcessId(Win32API.GetForegroundWindow(), IntPtr.Zero);
                            IntPtr hThread2 = Win32API.GetWindowThreadProcessId(this.Handle, IntPtr.Zero);
                            if (hThread1 != hThread2) {
                                Win32API.AttachThreadInput(hThread1, hThread2, 1);
                                Win32API.SetForegroundWindow(this.Handle);
                                Win32API.AttachThreadInput(hThread1, hThread2, 0);
                            } else {
                                Win32API.SetForegroundWindow(this.Handle);
                            }
                        }
                    }

                    if (0 < fi.Length) {
                        // Files whose name begins with "multi" skip the duplicate-tab search.
                        // Their lines go straight to OpenUrlList on the chosen group.
                        if (!copyData.lpData.StartsWith("multi")) {
                            char[] trim = { ' ', '　', '\r', '\n' };
                            string url;
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(fullPath, System.Text.Encoding.GetEncoding("sjis"))) {
                                url = sr.ReadToEnd();
                                sr.Close();
                                url = url.Trim(trim);
                            }
                            // Every tab in every group is scanned. The first tab already showing
                            // the URL is reloaded instead of a new tab being opened.
                            for (int tc = 0; tc < groupTab.TabPages.Count; tc++) {
                                target = groupTab.GetTabControl(tc);
                                for (int ti = 0; ti < target.TabPages.Count; ti++) {
                                    BrowserTabPage dtp = target.TabFromIndex(ti);
                                    if (dtp.URL == url) {
                                        bool active = false;
                                        // A tab whose focused element is content-editable is left
                                        // alone. The user may be typing there, so a reload would
                                        // disturb it.
                                        fubhtml.IHTMLDocument2 doc = dtp.getDocument();
                                        if (doc != null) {
                                            fubhtml.IHTMLElement el = HtmlFunctions.GetActiveElement(doc);
                                            if (el != null) {
                                                fubhtml.IHTMLElement3 first = el as fubhtml.IHTMLElement3;
                                                if (first != null) {
                                                    if (first.isContentEditable) {
                                                        active = true;
                                                    }
                                                }
                                            }
                                            // This break only leaves the inner tab loop, so the
                                            // search goes on with the next group.
                                            if (active) break;
                                            // Selection follows ActiveCommandline. The reload
                                            // happens either way, and the temp file is removed
                                            // before returning.
                                            if (Config.Instance.TabOption.ActiveCommandline) {
                                                target.SelectedIndex = ti;
                                                groupTab.SelectedIndex = tc;
                                            }
                                            target.ReloadTab(dtp);
                                            try {
                                                File.Delete(fullPath);
                                            } catch {
                                            }
                                            return;
                                        }
                                    }
                                }
                                // Resetting target after each group means a finished search with
                                // no match leaves it null, which triggers group selection below.
                                target = null;
                            }
                        }
                        // The first group whose option has RequestOpen gets the URLs, otherwise
                        // the active group does. For example, with three groups where only the
                        // third requests opens, target becomes the third one.
                        if (null == target) {
                            target = groupTab.ActiveTabControl;
                            for (int tc = 0; tc < groupTab.TabPages.Count; tc++) {
                                GroupOption gp = groupTab.GetGroupOption(tc);
                                if (gp.RequestOpen) {
                                    target = groupTab.GetTabControl(tc);
                                    if (Config.Instance.TabOption.ActiveCommandline) {
                                        groupTab.SelectedIndex = tc;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    if (0 < fi.Length) {
                        // The first filter item with RequestOpen is passed to OpenUrlList. If none
                        // has it, fd may still hold the last item, but filtered stays false, so
                        // the overload without a filter is used.
                        FilterOption fd = new FilterOption();
                        bool filtered = false;
                        if (tbFilter!=null) {
                            for (int i = 0; i < tbFilter.Items.Count; i++) {
                                fd = (FilterOption)tbFilter.Items[i].Memo;
                                if (fd.RequestOpen) {
                                    filtered = true;
                                    break;
                                }
                            }
                        }
                        if (filtered) {
                            target.OpenUrlList(fullPath, true, fd);
                        } else {
                            target.OpenUrlList(fullPath, true);
                        }
                    }
                    // Deletion failures are ignored, so a locked file can stay in the temp folder
                    // until MainForm_Closing deletes the whole folder.
                    try {
                        File.Delete(fullPath);
                    } catch {
                    }
                }
                // Copy-data messages always end here, whether or not a file was found.
                return;
            // Acts as a toggle: a minimized window is restored, a foreground window is minimized,
            // and any other window is brought to the front. The message is never passed on.
            case 0x0312:
                if (FormWindowState.Minimized == this.WindowState) {
                    mnRestore.PerformClick();
                    return;
                } else {
                    IntPtr hWnd = Win32API.GetForegroundWindow();
                    if (hWnd == this.Handle) {
                        this.WindowState = FormWindowState.Minimized;
                        return;
                    }
                    Win32API.SetForegroundWindow(this.Handle);
                }
                return;
            case 0x031A:                // 表示色の回復
                // Only the cached theme handle is dropped. The message still goes on to
                // base.WndProc through the break.
                VisualStyleAPI.CloseThemeHandle();
                break;
            }
            base.WndProc(ref msg);
        }

        /// <summary>
        /// The base is normalized and given a trailing separator, so a sibling such as "tempx"
        /// cannot pass the prefix test against "temp\". Any exception from GetFullPath, such as
        /// invalid path characters, yields false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path) {
            try {
                string root = Path.GetFullPath(baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                    root += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                // The length test rejects the folder itself. For example, root "C:\app\temp\" with
                // path "C:\app\temp\" is rejected, while "C:\app\temp\a" is accepted, compared
                // without regard to case.
                return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Order matters here. Menus and bands are synced first, then tabs are restored or opened,
        /// command-line URLs are added, a blank tab is ensured, the handle file is written, and
        /// finally non-toolbar, non-explorer plugins get OnLoad.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e) {
            // オフラインモードの状態を取得
            GetOfflineState();
            if(mnStatusBar!=null) {
                this.mnStatusBar.Checked = sbMain.Visible;
            }
            if (Config.Instance.ViewSetting.RebarSettings != null) {
                // A band that is not visible is hidden first. Its menu check is then synced: the
                // three built-in bars by ID, and any other ID by matching a toolbar plugin.
                for (int i = 0; i < Config.Instance.ViewSetting.RebarSettings.Length; i++) {
                    if (!Config.Instance.ViewSetting.RebarSettings[i].Visible) {
                        this.reBar.HideBand(Config.Instance.ViewSetting.RebarSettings[i].ID);
                    }
                    switch (Config.Instance.ViewSetting.RebarSettings[i].ID) {
                    case "Filterbar":       // フィルターバー
                        if (null == this.mnFilterBar) continue;
                        this.mnFilterBar.Checked = Config.Instance.ViewSetting.RebarSettings[i].Visible;
                        continue;
                    case "Addressbar":      // アドレスバー
                        if (null == this.mnAddressBar) continue;
                        this.mnAddressBar.Checked = Config.Instance.ViewSetting.RebarSettings[i].Visible;
                        continue;
                    case "Linkbar":         // リンクバー
                        if (null == this.mnLinkBar) continue;
                        this.mnLinkBar.Checked = Config.Instance.ViewSetting.RebarSettings[i].Visible;
                        continue;
                    }
                    // Reached only when the ID is none of the three built-in bars, because those
                    // cases continue the outer loop.
                    for (int j = 0; plugins != null && j < plugins.Length; j++) {
                        if (plugins[j].IsToolbar && plugins[j].ID == Config.Instance.ViewSetting.RebarSettings[i].ID) {
                            plugins[j].VisibleMenu.Checked = Config.Instance.ViewSetting.RebarSettings[i].Visible;
                            break;
                        }
                    }
                }
            }
            // Only the first argument is checked for "-min". Any dash argument elsewhere is
            // blanked later in the command-line step.
            string[] args = System.Environment.GetCommandLineArgs();
            if (1 < args.Length
                    && args[1].ToLower() == "-min") {
                this.WindowState = FormWindowState.Minimized;
            }
            if (mnGoButton != null) {
                mnGoButton.Checked = Config.Instance.ViewSetting.GoButton;
            }
            // A hotkey value of 0 means none is registered. MainForm_Closing unregisters HK_ID
            // either way.
            if (Config.Instance.GeneralOption.Hotkey != 0) {
                Win32API.RegisterHotKey(this.Handle, HK_ID, Config.Instance.GeneralOption.HotkeyMod, Config.Instance.GeneralOption.Hotkey);
            }
            if (Config.Instance.ViewSetting.ExplorerBar) {
                explorerBar.SelectedTab.Selected = true;
            }
            BrowserTabControl btc = null;
            bool restored = false;

            // resume.dat is restored without asking and then deleted. It is written only when
            // closing with _Resume set, so it applies to exactly one later start.
            string fileName = Config.Instance.ConfigFilePath + "\\resume.dat";
            if (File.Exists(fileName)) {
                restored = true;

                Config.Instance.startUpNow = true;
                RestoreTabs(fileName);
                Config.Instance.startUpNow = false;

                try {
                    File.Delete(fileName);
                } catch {
                }
            } else {
                // MainForm_Closing deletes restore.dat on every full close, so a leftover file
                // means the previous session never reached that step. The user is asked before its
                // URLs are reopened.
                fileName = Config.Instance.ConfigFilePath + "\\restore.dat";
                if (File.Exists(fileName)) {
                    if (DialogResult.OK == MessageBox.Show("前回、異常終了した際に開いていたURLを開きますか？", "状態の回復", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)) {
                        restored = true;

                        Config.Instance.startUpNow = true;
                        RestoreTabs(fileName);
                        Config.Instance.startUpNow = false;
                    }
                    // With ActiveBackup on, restore.dat is kept even after it is used or declined.
                    if (!Config.Instance.StartupOption.ActiveBackup) {
                        try {
                            File.Delete(fileName);
                        } catch {
                        }
                    }
                }
            }
            if (!restored) {
                // In group mode, each saved group gets random log file names if it has none. Those
                // names are the ones MainForm_Closing later writes the group's tabs to.
                if (_groupMode) {
                    CGroupOption go = new CGroupOption(Config.Instance.ConfigFilePath + "\\group.xml");
                    GroupOption[] gp = go.LoadGroupOption();
                    if (gp != null) {                       // タブグループモード
                        for (int i = 0; i < gp.Length; i++) {
                            if (Common.IsNull(gp[i].AutoDataName)) gp[i].AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
                            if (Common.IsNull(gp[i].AutoHTMLName)) gp[i].AutoHTMLName = Common.CreateRandomFileName(logFolder, "log", ".html");
                            btc = groupTab.OpenGroup(gp[i], true, true);
                            bool opened = false;
                            // A fixed group opens its startup source only if OpenStartup is set.
                            // StartupType 0 is a favorites folder, 1 is a URL list file, and 2 is
                            // the group's own saved log, either HTML or data depending on
                            // SaveHTML.
                            if (gp[i].Fixed) {
                                if (gp[i].OpenStartup) {
                                    switch (gp[i].StartupType) {
                                    case 0:
                                        if (!Common.IsNull(gp[i].FolderPath)) {
                                            string[] hrefs = this.ReadFavoritesFolder(gp[i].FolderPath);
                                            if (hrefs != null) {
                                                Config.Instance.startUpNow = true;
                                                btc.InsertTabs(hrefs, false, false);
                                                Config.Instance.startUpNow = false;
                                                opened = true;
                                            }
                                        }
                                        break;
                                    case 1:
                                        if (!Common.IsNull(gp[i].FilePath)) {
                                            Config.Instance.startUpNow = true;
                                            btc.OpenUrlList(gp[i].FilePath);
                                            Config.Instance.startUpNow = false;
                                            opened = true;
                                        }
                                        break;
                                    case 2:
                                        if (gp[i].SaveHTML) {
                                            if(File.Exists(logFolder + gp[i].AutoHTMLName)) {
                                                btc.InsertTab(logFolder + gp[i].AutoHTMLName, false, false);
                                                opened = true;
                                            }
                                        } else {
                                            if(File.Exists(logFolder + gp[i].AutoDataName)) {
                                                Config.Instance.startUpNow = true;
                                                btc.OpenUrlList(logFolder + gp[i].AutoDataName);
                                                Config.Instance.startUpNow = false;
                                                opened = true;
                                            }
                                        }
                                        break;
                                    }
                                }
                            } else {
                                // A non-fixed group reopens from its data log, which
                                // MainForm_Closing writes when RestoreTempGroup is set.
                                if (File.Exists(logFolder + gp[i].AutoDataName)) {
                                    Config.Instance.startUpNow = true;
                                    btc.OpenUrlList(logFolder + gp[i].AutoDataName);
                                    Config.Instance.startUpNow = false;
                                    opened = true;
                                }
                            }
                            // A group that loaded nothing still gets one blank tab, so no group
                            // opens empty.
                            if (!opened) {
                                btc.InsertTab("about:blank", false, false);
                            }
                        }
                    }
                } else if (Config.Instance.StartupOption.OpenStartup) {           // シングルモード
                    // In single mode the startup group is created only if its source exists. When
                    // it is not, btc stays null and the blank-group fallback further down applies.
                    if (Config.Instance.StartupOption.StartupType == 0 && !Common.IsNull(Config.Instance.StartupOption.FolderPath)) {
                        string[] hrefs = this.ReadFavoritesFolder(Config.Instance.StartupOption.FolderPath);
                        if (hrefs != null) {
                            Config.Instance.startUpNow = true;
                            btc = groupTab.OpenGroup("untitled", hrefs, true, true, true);
                            Config.Instance.startUpNow = false;
                        }
                    } else if (Config.Instance.StartupOption.StartupType == 1 && !Common.IsNull(Config.Instance.StartupOption.FilePath)) {
                        btc = groupTab.OpenGroup("untitled", false, true);
                        Config.Instance.startUpNow = true;
                        btc.OpenUrlList(Config.Instance.StartupOption.FilePath);
                        Config.Instance.startUpNow = false;
                    } else if (Config.Instance.StartupOption.StartupType == 2) {
                        if (Config.Instance.StartupOption.SaveHTML) {
                            if (File.Exists(logFolder + "log.html")) {
                                btc = groupTab.OpenGroup("untitled", false, true);
                                btc.InsertTab(logFolder + "log.html", false, false);
                            }
                        } else {
                            if (File.Exists(logFolder + "log.dat")) {
                                btc = groupTab.OpenGroup("untitled", false, true);
                                Config.Instance.startUpNow = true;
                                btc.OpenUrlList(logFolder + "log.dat");
                                Config.Instance.startUpNow = false;
                            }
                        }
                    }
                } else {
                    // Without a startup option, one untitled group opens on startPage.
                    btc = groupTab.OpenGroup("untitled", false, true);
                    btc.InsertTab(startPage, false, false);
                }
            }
            // Selection is reset to the first group before command-line URLs can change it.
            groupTab.SelectedIndex = 0;
            // コマンドラインの処理
            if (1 < args.Length) {
                // Unused entries are blanked rather than removed, so the array keeps its length.
                // For example, "fub.exe -min a.url" becomes "", "", and the URL taken from a.url.
                args[0] = "";
                for (int i = 1; i < args.Length; i++) {
                    if (args[i].StartsWith("-")) {
                        args[i] = "";
                    } else {
                        args[i] = Common.GetUrlFromArg(args[i]);
                    }
                }
                // Unlike the copy-data handler, this loop has no break, so the last group with
                // RequestOpen wins and is selected.
                if (_groupMode) {
                    BrowserTabControl target = null;
                    for (int tc = 0; tc < groupTab.TabPages.Count; tc++) {
                        GroupOption gp = groupTab.GetGroupOption(tc);
                        if (gp.RequestOpen) {
                            target = groupTab.GetTabControl(tc);
                            groupTab.SelectedIndex = tc;
                        }
                    }
                    if (target == null) {
                        groupTab.OpenGroup("untitled", args, true, true, true);
                    } else {
                        target.InsertTabs(args, false, true);
                    }
                } else {
                    // In single mode the URLs join the startup group if one was opened, otherwise
                    // a new untitled group is created for them.
                    if (btc == null) {
                        btc = groupTab.OpenGroup("untitled", args, false, true, true);
                    } else {
                        btc.InsertTabs(args, false, true);
                    }
                }
            }
            // Guarantees at least one group, and at least one tab in the active group.
            if (0 == groupTab.TabPages.Count) {
                groupTab.OpenBlankGroup("untitled", false, true);
            } else {
                if (0 == groupTab.ActiveTabControl.TabPages.Count) {
                    groupTab.ActiveTabControl.InsertTab("about:blank", false, false);
                }
            }
            // The window handle is written as text to fub.hwnd in the temp folder that WndProc
            // reads copy-data file names from. Write failures are ignored.
            string hwndPath = Application.StartupPath + TEMP;
            try {
                if (!System.IO.Directory.Exists(hwndPath)) {
                    System.IO.Directory.CreateDirectory(hwndPath);
                }
                hwndPath += "fub.hwnd";
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(hwndPath)) {
                    sw.WriteLine(this.Handle);
                    sw.Close();
                }
            } catch {

            }
            for (int i = 0; plugins != null && i < plugins.Length; i++) {
                if (!plugins[i].IsToolbar && !plugins[i].IsExplorer) {
                    plugins[i].Plugin.OnLoad();
                }
            }
        }

        /// <summary>
        /// In group mode, blocks of the file map to the saved groups by position. Otherwise the
        /// whole file is handed to OpenGroupFromList as one untitled group.
        /// </summary>
        private void RestoreTabs(string path) {
            if (_groupMode) {
                CGroupOption go = new CGroupOption(Config.Instance.ConfigFilePath + "\\group.xml");
                GroupOption[] gp = go.LoadGroupOption();
                if (gp != null) {                       // タブグループモード
                    List<string> urlList = new List<string>();
                    // Each line is collected until a "###" line closes the block. Text after the
                    // last "###" is never added, so a file without a closing marker yields no URLs
                    // for that group.
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.GetEncoding("sjis"))) {
                        string retStr1 = "";
                        while (0 <= sr.Peek()) {
                            string line = sr.ReadLine();
                            if (line == "###") {
                                urlList.Add(retStr1);
                                retStr1 = "";
                            } else {
                                retStr1 += line + "\r\n";
                            }
                        }
                        sr.Close();
                    }
                    for (int i = 0; i < gp.Length; i++) {
                        if (Common.IsNull(gp[i].AutoDataName)) gp[i].AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
                        if (Common.IsNull(gp[i].AutoHTMLName)) gp[i].AutoHTMLName = Common.CreateRandomFileName(logFolder, "log", ".html");
                        BrowserTabControl btc = groupTab.OpenGroup(gp[i], true, true);
                        // A group without a matching "###" block gets no URLs and falls back to
                        // about:blank below.
                        if (i < urlList.Count) {
                            // A block's lines were joined with "\r\n", and splitting on '\n' turns
                            // it back into one string per line for InsertTabs.
                            string[] urls = urlList[i].Split('\n');
                            btc.InsertTabs(urls, false, false);
                        }
                        if (btc.TabPages.Count == 0) {
                            btc.InsertTab("about:blank", false, false);
                        }
                    }
                }
            } else {
                groupTab.OpenGroupFromList("untitled", path, false, true);
            }
        }

        /// <summary>
        /// Runs when a favorites shortcut changes. If it points at the active tab's URL and a
        /// favicon URL is found, that URL is written as IconFile in the file's InternetShortcut
        /// section, using INI-style profile writing.
        /// </summary>
        private void favoritesWatcher_Changed(object sender, FileSystemEventArgs e) {
            string url = Common.GetUrlFromFile(e.FullPath);
            if (url == groupTab.ActiveTab.URL) {
                string faviconUrl = HtmlFunctions.GetFaviconUrl(groupTab.ActiveTab.URL, groupTab.ActiveDocument);
                if (!Common.IsNull(faviconUrl)) {
                    Win32API.WritePrivateProfileString("InternetShortcut", "IconFile", faviconUrl, e.FullPath);
                }
            }
        }
        /// <summary>
        /// リバーの状態を保存しておきます
        /// </summary>
        private void SaveRebarSetting() {
            // Entries are stored at each band's real index rather than its display position, so
            // array order follows GetRealIndex. Each entry keeps the ID, visibility, width, and
            // whether the band's X is below 9.
            RebarSetting[] rebarSettings = new RebarSetting[this.reBar.Bands.Count];
            for (int i = 0; i < this.reBar.Bands.Count; i++) {
                int s = reBar.GetRealIndex(reBar.Bands[i]);
                Rectangle rect = this.reBar.GetBandRect(s);
                rebarSettings[s] = Config.Instance.CRebarSetting(this.reBar.Bands.GetID(i), this.reBar.Bands.GetBandVisible(i), (9 > rect.X), rect.Width);
            }
            Config.Instance.ViewSetting.RebarSettings = rebarSettings;
        }
        /// <summary>
        /// Popup and debug forms close first in every case. After that, the close either becomes a
        /// minimize or proceeds to a full save.
        /// </summary>
        private void MainForm_Closing(object sender, CancelEventArgs e) {
            for (int i = 0; i < Config.Instance.PopupForms.Count; i++) {
                Config.Instance.PopupForms[i].Close();
            }
            if (DebugConsoleForm.IsEnable) {
                DebugConsoleForm db = DebugConsoleForm.GetInstance();
                db.Close();
            }
            // When not forced by _Closing and TaskTray is above 1, the close is cancelled and the
            // window minimized, which MainForm_Resize turns into hiding. With TaskTray 2, every
            // group is also closed.
            if (!_Closing && 1 < Config.Instance.GeneralOption.TaskTray) {
                this.SaveRebarSetting();
                this.WindowState = FormWindowState.Minimized;
                if (2 == Config.Instance.GeneralOption.TaskTray) {
                    // Walking from the last index down keeps the indices still to visit valid if
                    // CloseGroup removes pages.
                    for (int i = groupTab.TabPages.Count - 1; 0 <= i; i--) {
                        groupTab.CloseGroup(i);
                    }
                    groupTab.SelectedIndex = 0;
                }
                e.Cancel = true;
                return;
            }
            Config.Instance.ViewSetting.ExplorerBarWidth = this.pnlExplorer.Width;
            Config.Instance.ViewSetting.ActivePanelNo = this.explorerBar.SelectedIndex;
            // Plugins whose control has no handle yet are skipped, so OnClosing goes only to
            // created ones.
            for (int i = 0; plugins != null && i < plugins.Length; i++) {
                if ((plugins[i].Plugin as Control).IsHandleCreated) {
                    plugins[i].Plugin.OnClosing();
                }
            }
            // The first checked filter is saved only when RestoreActiveFilter is on. Otherwise
            // index 0 is saved.
            int filterNo = 0;
            if (Config.Instance.FilterOption.RestoreActiveFilter) {
                for (int i = 0; i < tbFilter.Items.Count; i++) {
                    if (tbFilter.Items[i].Checked == true) {
                        filterNo = i;
                        break;
                    }
                }
            }
            Config.Instance.ViewSetting.ActiveFilterNo = filterNo;
            // Band layout is saved only from a normal, non-fullscreen window whose Top and Left
            // are not -32000.
            if (FormWindowState.Minimized != this.WindowState && -32000 != Top && -32000 != Left && !Config.Instance.FullScreen) {
                SaveRebarSetting();
            }
            // Settings are written before the window hides and the explorer bar state is saved.
            // Offline and ActiveBackup values set after this point are not part of this Write
            // call.
            Config.Instance.Write();
            this.Hide();
            SaveExplorerBar();
            Win32API.UnregisterHotKey(this.Handle, HK_ID);

            Config.Instance.GeneralOption.Offline = GetOfflineState();
            // A resume close saves resume data. Otherwise, group mode saves each group's tabs and
            // options, and single mode saves the active group's tabs when StartupType is 2.
            if (_Resume) {
                Config.Instance.StartupOption.ActiveBackup = true;
                groupTab.SaveResumeData();
            } else if (_groupMode) {
                CGroupOption go = new CGroupOption(Config.Instance.ConfigFilePath + "\\group.xml");
                GroupOption[] gp = new GroupOption[groupTab.TabPages.Count];
                for (int i = 0; i < groupTab.TabPages.Count; i++) {
                    BrowserTabControl btc = groupTab.GetTabControl(i);
                    gp[i] = btc.GroupOption;
                    // Non-fixed groups are saved to their data log when RestoreTempGroup is on,
                    // which MainForm_Load reads back for non-fixed groups. Other groups are saved
                    // only when their StartupType is 2, matching the load side.
                    if (!gp[i].Fixed && Config.Instance.StartupOption.RestoreTempGroup) {
                        if(!Directory.Exists(logFolder)) Directory.CreateDirectory(logFolder);
                        if (Common.IsNull(gp[i].AutoDataName)) gp[i].AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
                        btc.SaveUrlList(logFolder + gp[i].AutoDataName);
                    } else {
                        if (2 == gp[i].StartupType) {
                            if(!Directory.Exists(logFolder)) Directory.CreateDirectory(logFolder);
                            if (Common.IsNull(gp[i].AutoDataName)) gp[i].AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
                            if (Common.IsNull(gp[i].AutoHTMLName)) gp[i].AutoHTMLName = Common.CreateRandomFileName(logFolder, "log", ".html");
                            if (gp[i].SaveHTML) {
                                btc.SaveUrlListToHTML(logFolder + gp[i].AutoHTMLName);
                            } else {
                                btc.SaveUrlList(logFolder + gp[i].AutoDataName);
                            }
                        }
                    }
                }
                // The group option list is saved in tab order, which is the order RestoreTabs and
                // MainForm_Load pair with resume blocks and logs.
                go.SaveGroupOption(gp, !Config.Instance.StartupOption.RestoreTempGroup);
            } else {
                // Single mode uses the fixed names log.html or log.dat, which MainForm_Load looks
                // for under StartupType 2.
                if (2 == Config.Instance.StartupOption.StartupType) {
                    if(!Directory.Exists(logFolder)) Directory.CreateDirectory(logFolder);
                    if (Config.Instance.StartupOption.SaveHTML) {
                        groupTab.ActiveTabControl.SaveUrlListToHTML(logFolder + "log.html");
                    } else {
                        groupTab.ActiveTabControl.SaveUrlList(logFolder + "log.dat");
                    }
                }
            }
            Config.Instance.SaveScriptEnv();
            // The whole temp folder goes, including fub.hwnd and any URL files that were not
            // processed.
            string hwndPath = Application.StartupPath + TEMP;
            if (Directory.Exists(hwndPath)) {
                try {
                    Directory.Delete(hwndPath, true);
                } catch {
                }
            }
            // restore.dat is removed on every full close, so only a session that skipped this step
            // leaves one for the next start.
            hwndPath = Config.Instance.ConfigFilePath + "\\restore.dat";
            if (File.Exists(hwndPath)) {
                try {
                    File.Delete(hwndPath);
                } catch {
                }
            }
            // resume.dat survives only a resume close, because MainForm_Load restores it and then
            // deletes it.
            if (!_Resume) {
                hwndPath = Config.Instance.ConfigFilePath + "\\resume.dat";
                if (File.Exists(hwndPath)) {
                    try {
                        File.Delete(hwndPath);
                    } catch {
                    }
                }
            }
        }

        private void MainForm_Activated(object sender, EventArgs e) {
            if (!this.Visible) {     //ExplorerBar初期化でvisibleがfalseさせられてしまう
                this.Visible = true;
                this.Refresh();
            }
            GetOfflineState();
            // Focus goes to the browser only when not minimized, no child form is shown, and an
            // active group exists.
            if (FormWindowState.Minimized != WindowState && !_DisplayChildForm && null != groupTab.ActiveTabControl) {
                groupTab.ActiveTabControl.SetFocusWB();
            }
        }

        /// <summary>
        /// With any tray setting, minimizing hides the window. This includes the minimize that
        /// MainForm_Closing performs when it cancels a close.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e) {
            if (FormWindowState.Minimized == this.WindowState && 0 != Config.Instance.GeneralOption.TaskTray) {
                this.Visible = false;
            }
        }

        /// <summary>
        /// The rebar's panel is resized to the rebar only while the rebar is visible.
        /// </summary>
        private void OnRebarResize(object sender, EventArgs e) {
            if (this.reBar.Visible) {
                this.pnlRebar.ClientSize = this.reBar.Size;
            }
        }

        /// <summary>
        /// The page title comes first, followed by the fixed Caption suffix.
        /// </summary>
        private void OnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e) {
            this.Text = e.text + Caption;
        }

        /// <summary>
        /// During incremental or link search with the status bar hidden, browser status text is
        /// dropped.
        /// </summary>
        private void OnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e) {
            if (_IsearchMode
                || _LsearchMode) {
                if (!sbMain.Visible) return;
            }
            // A search-result message ("件見つかりました" or "該当無し") is kept when the new text is empty or
            // only the page-loaded notice, so the result stays readable.
            if (pnlStatus.Text != null
                && (pnlStatus.Text.EndsWith(" 件見つかりました")
                || "該当無し" == pnlStatus.Text)
                && (Common.IsNull(e.text)
                || "ページが表示されました" == e.text)) {
                return;
            }
            // Updates are skipped while the right mouse button is held.
            if (MouseButtons.Right == (MouseButtons & MouseButtons.Right)) return;
            this.SetStatusText(e.text);
        }

        /// <summary>
        /// Script status text is written to the panel directly, without going through
        /// SetStatusText. Text beginning with "ページ" is dropped.
        /// </summary>
        private void OnScriptStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e) {
            if (_IsearchMode
                || _LsearchMode) {
                if (!sbMain.Visible) return;
            }
            if (e.text.StartsWith("ページ")) {
                return;
            }
            pnlStatus.Text = e.text;
        }

        /// <summary>
        /// The back and forward buttons follow the browser's command state. Other commands are
        /// ignored.
        /// </summary>
        private void OnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent e) {
            switch (e.command) {
            case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEFORWARD:
                this.btnForward.Enabled = e.enable;
                break;
            case (int)SHDocVw.CommandStateChangeConstants.CSC_NAVIGATEBACK:
                this.btnBack.Enabled = e.enable;
                break;
            }
        }

        /// <summary>
        /// The user-script icon and tooltip are refreshed on every progress event, unless user
        /// scripts are disabled.
        /// </summary>
        private void OnProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e) {
            // A progress value of -1 is ignored entirely, including the script icon update.
            if (-1 == e.progress) {
                return;
            }
            if (!Config.Instance.GeneralOption.DisableUserScript) {
                if (groupTab.ActiveTab.MatchedScript) {
                    this.pnlExecScripts.Image = global::fub.Properties.Resources.US;
                } else {
                    this.pnlExecScripts.Image = global::fub.Properties.Resources.US_NH;
                }
                this.pnlExecScripts.ToolTipText = groupTab.ActiveTab.MatchedScriptNames;
            }
            // Progress 0 of 0 hides both the bar and the percentage.
            if (0 == e.progress && 0 == e.progressMax) {
                this.pnlPercent.Visible = this.pnlProgress.ProgressBar.Visible = false;
                this.pnlPercent.Text = "";
                return;
            }
            // A zero maximum or a progress at or past the maximum is shown as complete. For
            // example, 12000 of 10000 becomes 10000 of 10000, which displays 100%.
            if (0 == e.progressMax || e.progressMax <= e.progress) {
                e.progressMax = e.progress = 10000;
            }
            this.pnlPercent.Visible = this.pnlProgress.ProgressBar.Visible = true;
            this.pnlProgress.ProgressBar.Maximum = e.progressMax;
            this.pnlProgress.ProgressBar.Value = e.progress;
            // Integer math truncates the percentage. For example, 2500 of 9000 shows 27%.
            this.pnlPercent.Text = (e.progress * 100 / e.progressMax).ToString() + "%";
            if (e.progressMax == e.progress) {
                sbMain.Refresh();
            }
        }

        /// <summary>
        /// The security panel is shown for any nonzero lock icon value.
        /// </summary>
        private void OnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e) {
            this.pnlSecurity.Visible = !(0 == e.secureLockIcon);
        }

        /// <summary>
        /// The error panel is visible exactly when the active tab has a script error message, and
        /// that message becomes its tooltip.
        /// </summary>
        private void OnScriptError(object sender, EventArgs e) {
            this.pnlError.ToolTipText = groupTab.ActiveTab.ScriptErrorMessage;
            this.pnlError.Visible = !(null == groupTab.ActiveTab.ScriptErrorMessage);
        }

        /// <summary>
        /// On about:blank the user-script error is cleared first, so the panel hides there.
        /// </summary>
        private void OnUserScriptError(object sender, EventArgs e) {
            if (groupTab.ActiveTab.URL == "about:blank") {
                Config.Instance.wbScript.ScriptErrorMessage = null;
            }
            this.pnlError.ToolTipText = Config.Instance.wbScript.ScriptErrorMessage;
            this.pnlError.Visible = !(null == Config.Instance.wbScript.ScriptErrorMessage);
        }

        /// <summary>
        /// Any update notice reloads all scripts through LoadScripts.
        /// </summary>
        private void OnUpdateScripts(object sender, EventArgs e) {
            LoadScripts();
        }
    }
}
