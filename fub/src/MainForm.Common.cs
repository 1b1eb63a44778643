/*
 * Builds and drives the main window's command surfaces. Context-menu handlers act on the tab at
 * m_ContextIndex in the active group. The main toolbar is built from toolbar.xml in the config
 * folder, and the back, forward and new-tab buttons get drop-down menus. Plugin DLLs are loaded
 * and their requests answered, rebar bands are assembled, and favorites are rebuilt into the
 * favorites menu, link bar and tree. LoadToolBarSetting records the button positions that
 * OnToolbarButtonDropDown later uses to place pop-ups, and LoadPlugins fills the plugins array
 * that CreateRebar reads when adding toolbar bands. ReloadFavorites(bool) clears the favorites
 * targets, then LoadFavorites recurses through folders, filling _favoritesList, which is passed to
 * MigemoForm.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Collections;
using SHDocVw;

using Microsoft.Win32;
using callaLio;

namespace fub
{
    partial class MainForm
    {
        #region event

        /// <summary>
        /// Reads groupTab.ActiveTabControl on every click, so it always navigates whichever group
        /// is active at that moment, not the group that was active when the menu was built.
        /// </summary>
        private void mnBack_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.GoBack();
        }

        private void mnForward_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.GoFoward();
        }

        /// <summary>
        /// m_ContextIndex is the index of the tab the context menu was opened on. Every handler
        /// here passes it to the active group's tab control, so it is an index within that group
        /// and can differ from the selected tab.
        /// </summary>
        private void cmnClose_Click(object sender, EventArgs e)
        {
            this.groupTab.CloseTab(m_ContextIndex);
        }

        private void cmnLeftClose_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.CloseLeftTab(m_ContextIndex);
        }

        private void cmnOtherClose_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.CloseOtherTab(m_ContextIndex);
        }

        private void cmnRightClose_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.CloseRightTab(m_ContextIndex);
        }

        private void cmnMoveFirst_Click(object sender, EventArgs e)
        {
            // Index 0 moves the context tab to the front of the active group.
            this.groupTab.ActiveTabControl.MoveTab(m_ContextIndex, 0);
        }

        private void cmnMoveLast_Click(object sender, EventArgs e)
        {
            // Count-1 is the last index of the active group, so with five tabs the context tab is
            // moved to index 4.
            this.groupTab.ActiveTabControl.MoveTab(m_ContextIndex, this.groupTab.ActiveTabControl.TabPages.Count-1 );
        }
        
        private void cmnLock_Click(object sender, EventArgs e)
        {
            // LockTab and ReloadTab take a tab object rather than an index, so the context index
            // is first turned into a BrowserTabPage through TabFromIndex.
            this.groupTab.ActiveTabControl.LockTab(this.groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex));
        }

        private void cmnReload_Click(object sender, EventArgs e)
        {
            this.groupTab.ActiveTabControl.ReloadTab(this.groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex));
        }

        private void cmnTitleCopy_Click(object sender, EventArgs e)
        {
            Common.SafeClipboardCopy(this.groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex).Title);
        }

        private void cmnURLCopy_Click(object sender, EventArgs e)
        {
            BrowserTabPage Tab = this.groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
            // Copies two lines, the title first and the URL second, joined by CR LF, so pasting
            // into a text editor gives the title on one line and the address below it.
            Common.SafeClipboardCopy(Tab.Title + "\r\n" + Tab.URL);
        }
        #endregion

        #region Toolbar

        /// <summary>
        /// Paired with AfterRebarRecreate. The form's layout stays suspended while bars are cleared
        /// and refilled, so it does not relayout after each item is added.
        /// </summary>
        private void BeforeRebarRecreate()
        {
            SuspendLayout();
        }

        private void AfterRebarRecreate()
        {
            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the main toolbar in place, with Updating raised on tbMain around the clear and
        /// refill and inside suspended layout. Existing button objects survive the reload, because
        /// LoadToolBarSetting only creates a button while its field is still null.
        /// </summary>
        private void ReloadToolBarSetting()
        {
            BeforeRebarRecreate();
            
            tbMain.Updating = true;
            tbMain.Items.Clear();
            LoadToolBarSetting();
            tbMain.Updating = false;
            
            AfterRebarRecreate();
        }

        private void LoadToolBarSetting()
        {
            // When the config folder has no toolbar.xml, toolbar.default from the program folder
            // is copied there, and the copy is what gets loaded. File.Copy throws if the default
            // file itself is missing.
            if (!File.Exists(Config.Instance.ConfigFilePath + @"\toolbar.xml"))
                File.Copy(Application.StartupPath + @"\" + "toolbar.default", Config.Instance.ConfigFilePath + @"\toolbar.xml");
            
            XmlDocument doc = new XmlDocument();
            
            try
            {
                doc.Load(Config.Instance.ConfigFilePath + @"\toolbar.xml");
            }
            catch (Exception e)
            {
                // If the XML does not load, no items are read, but the fallback buttons at the
                // end are still created so btnMenu, btnFavorites and btnClosedURL are not null.
                MessageBox.Show(this, "ツールバー定義ファイルの読み込みに失敗しました\r\nXMLが間違っているか、仕様変更なのでご確認ください\r\n\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                doc = null;
            }

            // Each child node of the root element describes one toolbar entry, in display order. A
            // null document leaves nodes null, so the loop below is skipped and only the fallback
            // buttons are created.
            XmlNodeList nodes = (doc != null) ? doc.DocumentElement.ChildNodes : null;
            XmlAttribute attr;

            string tag, text, file;
            bool visible;
            int image;

            if (nodes != null && nodes.Count>0)
            {
                // bindex is incremented at the end of every iteration whose entry has Visible
                // true. Its value is stored as btnBackIndex, btnForwardIndex or btnNewIndex and
                // later passed to ItemRectangle to find where a drop-down should appear.
                int bindex = 0;
                for (int i = 0; i < nodes.Count; i++)
                {
                    // These values are reset for every node, so a node without an attribute does
                    // not inherit the previous node's value. An image of -1 is what ToolbarImage
                    // receives when no Image attribute is present.
                    tag = null;
                    text = null;
                    file = null;
                    image = -1;
                    visible = true;

                    // Non-element nodes such as XML comments have null Attributes. They are
                    // skipped before the end of the loop body, so they do not advance bindex.
                    if (nodes[i].Attributes == null)
                        continue;

                    attr = nodes[i].Attributes["Visible"];
                    if (attr != null)
                        visible = Convert.ToBoolean(attr.InnerText);

                    attr = nodes[i].Attributes["Text"];
                    if (attr != null)
                        text = attr.InnerText;

                    attr = nodes[i].Attributes["Tag"];
                    if (attr != null)
                        tag = attr.InnerText;
                    
                    // The File attribute is read only for ExecScript entries. It is attached to
                    // the generic item's Path in the default branch below.
                    if ("ExecScript" == tag)
                    {
                        attr = nodes[i].Attributes["File"];
                        if (attr != null)
                            file = attr.InnerText;
                    }

                    attr = nodes[i].Attributes["Image"];
                    if (attr != null)
                        image = Convert.ToInt32(attr.InnerText);

                    // Built-in tags map to named button fields, and each field is created only
                    // when null. On a reload the same object is added again, so its event handlers
                    // are not attached a second time. Visible only decides whether the button goes
                    // onto tbMain; the button object exists either way.
                    switch (tag)
                    {
                        case "Back":
                            if (this.btnBack == null) 
                            { 
                                // A plain click sends the command string "GoBack" to
                                // MenuItem_Click. The drop-down arrow and a right click both open
                                // the history menu built in OnToolbarButtonDropDown.
                                this.btnBack = new CommandBarItem(this.icons.ToolbarImage(image), text, "GoBack", new System.EventHandler(this.MenuItem_Click));
                                this.btnBack.Style = CommandBarItemStyle.DropDown;
                                this.btnBack.DropDown += new EventHandler(OnToolbarButtonDropDown);
                                this.btnBack.RightClick += new MouseEventHandler(OnToolbarButtonDropDown);
                            }
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnBack);
                            }
                            // Stored even when the button is hidden. In that case it equals the
                            // number of visible entries before this one.
                            this.btnBackIndex = bindex;
                            break;
                        case "Forward":
                            if (this.btnForward == null) 
                            { 
                                this.btnForward = new CommandBarItem(this.icons.ToolbarImage(image), text, "GoForward", new System.EventHandler(this.MenuItem_Click));
                                this.btnForward.Style = CommandBarItemStyle.DropDown;
                                this.btnForward.DropDown += new EventHandler(OnToolbarButtonDropDown);
                                this.btnForward.RightClick += new MouseEventHandler(OnToolbarButtonDropDown);
                            }
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnForward);
                            }
                            this.btnForwardIndex = bindex;
                            break;
                        case "Menu":
                            if (this.btnMenu==null) 
                            { 
                                // The Menu, Favorites and ClosedURL buttons get no click command,
                                // only a drop-down style. Their Items are filled by other code;
                                // for example, ReloadFavorites fills btnFavorites.
                                this.btnMenu = new CommandBarItem(this.icons.ToolbarImage(image), text, CommandBarItemStyle.DropDown);                            
                            }
                            if(visible) 
                            {
                                this.tbMain.Items.Add(this.btnMenu);
                            }
                            break;
                        case "NewTab":
                            if (this.btnNew == null) 
                            { 
                                this.btnNew = new CommandBarItem(this.icons.ToolbarImage(image), text, "DefaultNewTab", new System.EventHandler(this.MenuItem_Click));
                                this.btnNew.Style = CommandBarItemStyle.DropDown;
                                this.btnNew.DropDown += new System.EventHandler(this.OnToolbarButtonDropDown);
                            }
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnNew);
                            }
                            this.btnNewIndex = bindex;
                            break;
                        case "Favorites":
                            if (this.btnFavorites == null) 
                            { 
                                this.btnFavorites = new CommandBarItem(this.icons.ToolbarImage(image), text, CommandBarItemStyle.DropDown);
                                // Alt+A is set here and again on the fallback button below, so the
                                // favorites shortcut exists however the button is created.
                                this.btnFavorites.Shortcut = Keys.A | Keys.Alt;
                            }
                            if(visible) 
                            {
                                this.tbMain.Items.Add(this.btnFavorites);
                            }
                            break;
                        case "ClosedURL":
                            if (this.btnClosedURL == null) 
                            { 
                                this.btnClosedURL = new CommandBarItem(this.icons.ToolbarImage(image), text, CommandBarItemStyle.DropDown);
                                this.btnClosedURL.Shortcut = Keys.Z | Keys.Alt;
                                // The closed-URL list starts with a single disabled placeholder
                                // item, so the drop-down shows something before any tab has been
                                // closed.
                                CommandBarItem item = new CommandBarItem("（なし）", null);
                                item.Enabled = false;
                                this.btnClosedURL.Items.Add(item);

                            }
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnClosedURL);
                            }
                            break;
                        case "FontSize":
                            if (this.btnFontSize == null) 
                            { 
                                this.btnFontSize = new CommandBarItem(this.icons.ToolbarImage(image), text, CommandBarItemStyle.DropDown);
                                CommandBarItem item = new CommandBarItem("（なし）", null);
                                item.Enabled = false;
                                this.btnFontSize.Items.Add(item);
                            }
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnFontSize);
                            }
                            break;
                        case "ExplorerBar":
                            if (this.btnExplorerBar == null) 
                                this.btnExplorerBar = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                            if(visible) 
                            {
                                this.tbMain.Items.Add(this.btnExplorerBar);
                            }
                            break;
                        case "Offline":
                            if (this.btnOffline == null) 
                                this.btnOffline = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                            if(visible) 
                            {
                                this.tbMain.Items.Add(this.btnOffline);
                            }
                            break;
                        case "UserCSS":
                            if (this.btnUserCSS == null) 
                                this.btnUserCSS = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                            if(visible) 
                            {
                                this.tbMain.Items.Add(this.btnUserCSS);
                            }
                            break;
                        case "OperaKeyMode":
                            if (this.btnOperaKeyMode == null) 
                                this.btnOperaKeyMode = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                            // Checked is refreshed from the general options on every load, even
                            // when the button already existed, so a toolbar reload reflects the
                            // current key-mode setting.
                            this.btnOperaKeyMode.Checked = Config.Instance.GeneralOption.UseOperaKey;
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnOperaKeyMode);
                            }
                            break;
                        case "CaretMode":
                            if (this.btnCaretMode == null) 
                                this.btnCaretMode = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                            this.btnCaretMode.Checked = Config.Instance.GeneralOption.UseCaretMode;
                            if (visible) 
                            {
                                this.tbMain.Items.Add(this.btnCaretMode);
                            }
                            break;
                        default:
                            // Text "-" makes a separator regardless of the tag. Any other entry
                            // for which Common.IsNull(tag) is false becomes a generic button whose
                            // command is its tag. An entry with neither adds nothing to tbMain.
                            if (text == "-")
                            {
                                this.tbMain.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                            }
                            else if(!Common.IsNull(tag))
                            {
                                CommandBarItem item = new CommandBarItem(this.icons.ToolbarImage(image), text, tag,  new System.EventHandler(MenuItem_Click));
                                // For ExecScript entries, the script file named in the XML travels
                                // on the item's Path.
                                if (file != null)
                                    item.Path = file;
                                if (visible)
                                {
                                    this.tbMain.Items.Add(item);
                                }
                            }
                            break;
                    }
                    if (visible)
                        bindex++;
                }
            }
            //ボタンが指定されていなかった場合、デフォルトで描画するボタン
            if (this.btnMenu == null)
            {
                // The fallback buttons have no image and are not added to tbMain. ReloadFavorites
                // still calls btnFavorites.Items.Clear, which needs the field set even when the
                // XML lists no Favorites entry.
                this.btnMenu = new CommandBarItem(null, "メニュー", CommandBarItemStyle.DropDown);
            }
            if (this.btnFavorites == null)
            {
                this.btnFavorites = new CommandBarItem(null, "お気に入り", CommandBarItemStyle.DropDown);
                this.btnFavorites.Shortcut = Keys.A | Keys.Alt;
            }
            if (this.btnClosedURL == null)
            {
                this.btnClosedURL = new CommandBarItem(null, "最近閉じたURL", CommandBarItemStyle.DropDown);
                this.btnClosedURL.Shortcut = Keys.Z | Keys.Alt;
                CommandBarItem item = new CommandBarItem("（なし）", null);
                item.Enabled = false;
                this.btnClosedURL.Items.Add(item);
            }
        }

        /// <summary>
        /// Also bound as a MouseEventHandler for right clicks, which C# allows because
        /// MouseEventArgs derives from EventArgs. The sender is compared by reference to decide
        /// which of the three menus to build.
        /// </summary>
        public void OnToolbarButtonDropDown(object sender, System.EventArgs e)
        {
            if (sender is CommandBarItem)
            {
                CommandBarItem mnu = (CommandBarItem)sender;
                if (object.ReferenceEquals(mnu, this.btnBack))
                {
                    if (this.btnBack.Enabled == false)
                        return;
                    Point point;
                    // The pop-up is anchored at the bottom-left corner of the button. The button
                    // is located through its visible position, btnBackIndex, recorded by
                    // LoadToolBarSetting.
                    Rectangle rc = mnu.ItemRectangle(this.tbMain.Handle, btnBackIndex);
                    point = new Point(rc.Left, rc.Bottom);
                                       
                    // cmdbarMenu is shared by all three drop-downs, so it is cleared before each
                    // build.
                    cmdbarMenu.Items.Clear();

                    string[] Items;
                    string[] uids;

                    // TravelLog reads the back history of the active tab's browser control,
                    // returning captions and matching ids. If it fails, five generic captions are
                    // used instead, and uids = new string[5] holds nulls, so those items get a
                    // null Name.
                    if (!TravelLog.GetBackList(this.groupTab.ActiveTab.wb.GetOcx(), out Items, out uids))
                    {
                        Items = new string[] {"１つ前に", "２つ前に", "３つ前に", "４つ前に", "５つ前に" };
                        uids = new string[5];
                    }
                    for (int i = 0; i < Items.Length ; i++)
                    {
                        string caption;
                        if (Config.Instance.TabOption.AutoMnemonic)
                        {
                            // With AutoMnemonic, items get the access keys 1 to 9, then 0 for the
                            // tenth, then A to Z for the 11th to 36th; later items get none. For
                            // example, i = 0 gives "&1 ", i = 9 gives "&0 ", i = 10 gives "&A "
                            // and i = 35 gives "&Z ".
                            if (i < 9)
                                caption = "&" + System.Convert.ToChar((uint)'1' + i) + " ";
                            else if (i == 9)
                                caption = "&0 ";
                            else if (10 <= i && i < 36)
                                caption = "&" + System.Convert.ToChar((uint)'A' + (i - 10)) + " ";
                            else
                                caption = "";
                        } else 
                            caption = "";

                        caption += Items[i];

                        CommandBarItem item = new CommandBarItem(caption, new System.EventHandler(this.dropBack_Click));
                        item.Select += new System.EventHandler(this.CommandBarItem_Select);
                        // The history id of each entry is stored on the item's Name, paired with
                        // its caption by array position.
                        item.Name = uids[i];
                        cmdbarMenu.Items.Add(item);
                    }
                    
                    // The freshly built items are shown as a pop-up from tbMain at the point
                    // computed above.
                    this.tbMain.TrackDropDownChild(this.tbMain, point, cmdbarMenu.Items);
                    
                }
                else if (object.ReferenceEquals(mnu, this.btnForward))
                {
                    // Mirrors the Back branch, using the forward history, the forward captions and
                    // btnForwardIndex. A disabled button opens no menu.
                    if (this.btnForward.Enabled == false)
                        return;
                    Point point;
                    Rectangle rc = mnu.ItemRectangle(this.tbMain.Handle, btnForwardIndex);
                    point = new Point(rc.Left, rc.Bottom);

                    cmdbarMenu.Items.Clear();

                    string[] Items;
                    string[] uids;

                    if (!TravelLog.GetForwardList(this.groupTab.ActiveTab.wb.GetOcx(), out Items, out uids))
                    {
                        Items = new string[] { "１つ先に", "２つ先に", "３つ先に", "４つ先に", "５つ先に" };
                        uids = new string[5];
                    }
                    for (int i = 0; i < Items.Length ; i++)
                    {
                        string caption;
                        if (Config.Instance.TabOption.AutoMnemonic)
                        {
                            if (i < 9)
                                caption = "&" + System.Convert.ToChar((uint)'1' + i) + " ";
                            else if (i == 9)
                                caption = "&0 ";
                            else if (10 <= i && i < 36)
                                caption = "&" + System.Convert.ToChar((uint)'A' + (i - 10)) + " ";
                            else
                                caption = "";
                        } else 
                            caption = "";

                        caption += Items[i];
                        
                        CommandBarItem item = new CommandBarItem(caption, new System.EventHandler(this.dropForward_Click));
                        item.Select += new System.EventHandler(this.CommandBarItem_Select);
                        item.Name = uids[i];
                        cmdbarMenu.Items.Add(item);
                    }
                    
                    this.tbMain.TrackDropDownChild(this.tbMain, point, cmdbarMenu.Items);
                    
                }

                else if (object.ReferenceEquals(mnu, this.btnNew))
                {
                    Point point;
                    Rectangle rc = mnu.ItemRectangle(this.tbMain.Handle, btnNewIndex);
                    point = new Point(rc.Left, rc.Bottom);

                    cmdbarMenu.Items.Clear();

                    // Five fixed new-tab choices. Their order defines the index space that
                    // ToolBarSetting.NewButtonDefault uses.
                    string[] Items ={
                            "空白タブ(&B)",
                            "表示中のタブをコピー(&C)",
                            "クリップボードの内容で開く(&V)",
                            "選択中の文字列をURLとして開く(&J)",
                            "選択中のリンクを開く(&G)"};
                    for (int i = 0; i < Items.Length ; i++)
                    {
                        CommandBarItem item = new CommandBarItem(Items[i], new System.EventHandler(this.dropNew_Click));
                        cmdbarMenu.Items.Add(item);
                    }
                    // The configured default is shown checked. NewButtonDefault must be in the
                    // range 0 to 4, because it indexes these five items.
                    cmdbarMenu.Items[Config.Instance.ToolBarSetting.NewButtonDefault].Checked = true;
                    this.tbMain.TrackDropDownChild(this.tbMain, point, cmdbarMenu.Items);
                }
            }
        }
        #endregion

        #region Rebar

        /// <summary>
        /// Scans the Plugins folder next to the executable. Each DLL must contain a type named
        /// "callaLio." plus the file name (matched case-insensitively) that derives from
        /// PluginBase; DLLs without one are skipped. A DLL that fails to load throws from LoadFrom
        /// and stops the scan.
        /// </summary>
        private void LoadPlugins()
        {
            // Plugins are gathered in an ArrayList in the order Directory.GetFiles returns the
            // DLLs.
            ArrayList list = new ArrayList();

            if (Directory.Exists(Application.StartupPath + @"\Plugins"))
            {
                string[] dllPath = Directory.GetFiles(Application.StartupPath + @"\Plugins", "*.dll");

                if (dllPath != null)
                {
                    for (int i=0; i< dllPath.Length;i++)
                    {
                        string assemblyName = Path.GetFileNameWithoutExtension(dllPath[i]);
                        Assembly asm = Assembly.LoadFrom(dllPath[i]);
                        callaLio.PluginBase plugin = asm.CreateInstance("callaLio." + assemblyName, true) as callaLio.PluginBase;
                        if (plugin != null)
                        {
                            // Every accepted plugin routes its requests to plugin_PluginHandler.
                            plugin.PluginHandler += new callaLio.PluginBase.PluginEventHandler(plugin_PluginHandler);
                            PluginInfo info = new PluginInfo(assemblyName, plugin.PluginName, plugin);
                            list.Add(info); 
                            if (plugin is callaLio.IMouseHookModule)
                            {
                                // mouseHookPlugin is set only while it is still null, so with
                                // several mouse-hook plugins the first one scanned is used. The
                                // others are still kept in plugins.
                                if (mouseHookPlugin == null)
                                {
                                    mouseHookPlugin = info;
                                }
                            }
                            if (plugin is callaLio.ISyncActiveTab)
                            {
                                // A single plugin implementing ISyncActiveTab is enough to raise
                                // the flag; the flag is never cleared here.
                                Config.Instance.SyncTabPluginExists = true;
                            }
                        }
                    }
                }
            }
            // plugins becomes a typed array. It is empty, not null, when the folder is missing or
            // no DLL qualifies.
            plugins = list.ToArray(typeof(PluginInfo)) as PluginInfo[];
        }

        /// <summary>
        /// Answers the requests that PluginBase sends. A tab is named by nothing (the active tab),
        /// its index in the active group, or its ID (GetHashString) in any group.
        /// </summary>
        private void plugin_PluginHandler(object sender, callaLio.PluginEvent e)
        {
            // arags is the request's argument array. arg0 is null when there are no arguments, and
            // PluginTab reads a null key as the active tab.
            object[] args = e.arags;
            object arg0 = (args != null && 0 < args.Length) ? args[0] : null;
            // btc starts as the active group's tab control. Only OpenTabsForWebSearch may point it
            // at another group.
            BrowserTabControl btc = groupTab.ActiveTabControl;
            // Resolved for every command. For commands whose arg0 is a URL, word or flag, the
            // result is simply not used.
            BrowserTabPage tab = PluginTab(btc, arg0);
            // Commands not listed here fall through without touching e.result.
            switch (e.command)
            {
                case "GetConfigPath":
                    e.result = Config.Instance.ConfigFilePath;
                    break;
                case "GetTabCount":
                    e.result = btc.TabPages.Count;
                    break;
                case "GetActiveTabIndex":
                    e.result = btc.SelectedIndex;
                    break;
                case "GetTabID":
                    // GetHashString is the ID that PluginTab matches through TabFromID. A plugin
                    // can keep it and name the same tab later, even after it has moved out of the
                    // active group.
                    e.result = (tab == null) ? null : tab.GetHashString();
                    break;
                case "GetTabTitle":
                    e.result = (tab == null) ? null : tab.Title;
                    break;
                case "GetTabURL":
                    e.result = (tab == null) ? null : tab.URL;
                    break;
                case "GetTabDocument":
                    e.result = (tab == null) ? null : tab.getDocument();
                    break;
                case "GetWebBrowser":
                    e.result = (tab == null) ? null : tab.wb;
                    break;
                case "SetActiveTab":
                    if (tab != null)
                    {
                        tab.Selected = true;
                    }
                    break;
                case "OpenTab":
                    {
                        // An optional second argument decides whether the new tab is activated;
                        // otherwise the ActiveNewTab option decides. For example, args {url,
                        // false} opens the tab in the background.
                        bool activate = (1 < args.Length) ? (bool)args[1] : Config.Instance.TabOption.ActiveNewTab;
                        BrowserTabPage page = btc.InsertTab((string)arg0, false, activate);
                        // Returns the new tab's ID, or null when InsertTab produced no page.
                        e.result = (page == null) ? null : page.GetHashString();
                    }
                    break;
                case "OpenTabs":
                    // In group mode, a second argument is taken as a group name and the URL array
                    // opens as a group; GroupTabInsertPosition 0 is passed as true. Without a
                    // name, or outside group mode, the URLs are inserted into the active group.
                    if (_groupMode && 1 < args.Length)
                    {
                        groupTab.OpenGroup((string)args[1], (string[])arg0, Config.Instance.TabOption.ActiveFavorites, false, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
                    }
                    else
                    {
                        btc.InsertTabs((string[])arg0, false, Config.Instance.TabOption.ActiveFavorites);
                    }
                    break;
                case "OpenTabsForWebSearch":
                    {
                        // The same targets as a web search dropped on the window: a new group
                        // named after the word, the group flagged WebSearchOpen, or the active one.
                        bool select_active = true;
                        if (_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch)
                        {
                            // When Common.IsNull reports the word empty, the new group is named
                            // "untitled".
                            btc = groupTab.OpenGroup(Common.IsNull((string)args[1]) ? "untitled" : (string)args[1], true, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
                        }
                        else if (_groupMode)
                        {
                            // Only the first group flagged WebSearchOpen is used, and it is then
                            // selected. select_active stays true only if that group was already
                            // selected. With no flagged group, btc stays the active group.
                            for (int i = 0; i < groupTab.TabPages.Count; i++)
                            {
                                if (groupTab.GetGroupOption(i).WebSearchOpen)
                                {
                                    btc = groupTab.GetTabControl(i);
                                    select_active = (groupTab.SelectedIndex == i);
                                    groupTab.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        // select_active is passed as the last argument, so results sent to a group
                        // that was not selected before are inserted with false.
                        btc.InsertTabsWithoutCheck((string[])arg0, select_active);
                    }
                    break;
                case "SetStatusText":
                    SetStatusText((string)arg0);
                    break;
                case "GetFrameDocument":
                    // Arguments are cast directly from the object array. GetFrameDocument expects
                    // a document in arg0 and an int frame index in args[1].
                    e.result = HtmlFunctions.GetFrameDocument((fubhtml.IHTMLDocument2)arg0, (int)args[1]);
                    break;
                case "SelectRange":
                    HtmlFunctions.SelectRange((fubhtml.IHTMLDocument2)arg0, (fubhtml.IHTMLTxtRange)args[1]);
                    break;
                case "GetActiveFrameDocument":
                    e.result = groupTab.ActiveFrameDocument;
                    break;
                case "GetSelectedHTML":
                    e.result = btc.GetSelectedHtml();
                    break;
                case "GetSelectedText":
                    e.result = groupTab.GetSelectedText();
                    break;
                case "MigemoQuery":
                    // Without a migemo engine, the query word is returned unchanged, so the plugin
                    // still gets back a word to search for.
                    e.result = (Config.Instance.migemo == null) ? arg0 : Config.Instance.migemo.Query((string)arg0);
                    break;
                case "PageSearch":
                    // args[1] is passed through to PageSearch as a bool.
                    e.result = groupTab.PageSearch((string)arg0, (bool)args[1]);
                    break;
                case "HighlightKeyword":
                    e.result = groupTab.HighlightKeyword((string)arg0);
                    break;
                case "ClearHighlight":
                    if (tab != null)
                    {
                        HtmlFunctions.ClearHighlight(tab.getDocument());
                    }
                    break;
                case "SetPageSearchKeyword":
                    // Only stores the keyword in m_LastWord for the window's own page search; no
                    // result is set.
                    m_LastWord = (string)arg0;
                    break;
                case "ClearSelection":
                    if (tab != null)
                    {
                        tab.ClearSelection(false);
                    }
                    break;
                case "PageScrollCursorPoint":
                    // Always uses the active tab and ignores tab keys. The cursor's screen
                    // position is converted into the browser control's client coordinates, and
                    // arg0 is passed on as a bool flag.
                    if (btc.ActiveTab != null)
                    {
                        HtmlFunctions.ScrollPage(btc.ActiveTab.getDocument(), btc.ActiveTab.wb.PointToClient(Cursor.Position), (bool)arg0);
                    }
                    break;
                case "ZoomCursorPoint":
                    // true maps to ZoomIn and false to ZoomOut. The command is dispatched through
                    // MenuItem_Click with a command string as sender, the same way toolbar
                    // commands run.
                    MenuItem_Click((bool)arg0 ? "ZoomIn" : "ZoomOut", EventArgs.Empty);
                    break;
                case "ExecCommand":
                    // Lets a plugin run any command string that MenuItem_Click handles.
                    MenuItem_Click(arg0, EventArgs.Empty);
                    break;
                case "IsGroupMode":
                    e.result = _groupMode;
                    break;
            }
        }

        /// <summary>
        /// The tab a plug-in request names: null for the active tab, an index in the active
        /// group, or a tab ID in any group.
        /// </summary>
        private BrowserTabPage PluginTab(BrowserTabControl btc, object key)
        {
            // With no tab control there is nothing to resolve, whatever the key.
            if (btc == null)
            {
                return null;
            }
            if (key == null)
            {
                return btc.ActiveTab;
            }
            if (key is int)
            {
                int index = (int)key;
                // Indexes out of range give null instead of throwing; for example, index 5 with
                // five tabs is rejected.
                return (0 <= index && index < btc.TabPages.Count) ? btc.TabFromIndex(index) : null;
            }
            if (key is string)
            {
                // IDs are searched through every group in tab order, and the first match is
                // returned.
                for (int i = 0; i < groupTab.TabPages.Count; i++)
                {
                    BrowserTabPage tab = groupTab.GetTabControl(i).TabFromID((string)key);
                    if (tab != null)
                    {
                        return tab;
                    }
                }
            }
            // A key of any other type, or an ID that matches no tab, gives null.
            return null;
        }

        private void CreateRebar()
        {
            // Without saved rebar settings, the four built-in bars are used in this order with
            // width -1. The third argument is false only for the Filterbar.
            ArrayList sortedList = new ArrayList();
            if (Config.Instance.ViewSetting.RebarSettings == null)
            {
                sortedList.Add(Config.Instance.CRebarSetting("Toolbar", true, true, -1));
                sortedList.Add(Config.Instance.CRebarSetting("Filterbar", true, false, -1));
                sortedList.Add(Config.Instance.CRebarSetting("Addressbar", true, true, -1));
                sortedList.Add(Config.Instance.CRebarSetting("Linkbar", true, true, -1));
            }
            else
            {
                for (int i = 0; i < Config.Instance.ViewSetting.RebarSettings.Length; i++)
                {
                    sortedList.Add(Config.Instance.ViewSetting.RebarSettings[i]);
                }
            }

            // Toolbar plugins with no saved setting are appended after the saved bands, so a newly
            // installed plugin bar still appears. The ID match here ignores case.
            for (int i = 0; plugins != null && i < plugins.Length; i++)
            {
                if (plugins[i].IsToolbar)
                {
                    bool bCreated = false;
                    for (int j = 0; j < sortedList.Count; j++)
                    {
                        if (String.Compare(plugins[i].ID, ((RebarSetting)sortedList[j]).ID, true) == 0)
                        {
                            bCreated = true;
                            break;
                        }
                    }
                    if (bCreated == false)
                    {
                        sortedList.Add(Config.Instance.CRebarSetting(plugins[i].ID, true, true, -1));
                    }
                }
            }

            for (int i = 0; i < sortedList.Count; i++)
            {
                RebarSetting setting = sortedList[i] as RebarSetting;
                Control c =  null;
                // Built-in IDs map to the form's own bars. Any other ID is matched to a plugin by
                // exact, case-sensitive comparison.
                switch (setting.ID)
                {
                    case "Toolbar": c = this.tbMain; break;
                    case "Filterbar": c = this.tbFilter; break;
                    case "Addressbar": c = this.tbAddress; break;
                    case "Linkbar": c = this.tbLink; break;
                    default:{
                        for (int j = 0; plugins != null && j < plugins.Length; j++)
                        {
                            if (plugins[j].ID == setting.ID)
                            {
                                c = plugins[j].Plugin;
                                break;
                            }
                        }
                    } break;
                }
                // A setting that matches no bar and no plugin adds no band; for example, a saved
                // plugin ID whose DLL is no longer in the Plugins folder.
                if (c != null)
                    reBar.Bands.Add(c, setting.ID, setting.Width, setting.Visible, setting.Break);
            }
        }
        #endregion

        #region Favorites

        /// <summary>
        /// Favoritesをリロードします。
        /// </summary>
        private void ReloadFavorites(bool First)
        {
            // The link bar is rebuilt only on the first load or when it is shown. Otherwise its
            // items are left as they were, and LoadFavorites is told not to touch it.
            if(First || mnLinkBar.Checked )
                this.tbLink.Items.Clear();
            this.btnFavorites.Items.Clear();

            this._FavoritesBar.tvFavorites.BeginUpdate();
            
            this._FavoritesBar.tvFavorites.Nodes.Clear();
            
            // The three base icons are added only once, so their indices stay fixed: 0 folder, 1
            // open folder, 2 URL. LoadFavorites relies on 0 and 2 for tree nodes.
            if (this._FavoritesBar.ilFavorites.Images.Count == 0)
            {
                _FavoritesBar.ilFavorites.Images.Add(this.icons.Folder);
                _FavoritesBar.ilFavorites.Images.Add(this.icons.OpenFolder);
                _FavoritesBar.ilFavorites.Images.Add(this.icons.URL);
            }

            CommandBarItem mnu;
            // With AutoMnemonic, the fixed captions carry no explicit access key; otherwise they
            // include (&A), (&O) and (&R). Ctrl+D is the add-favorite shortcut in both cases.
            if (Config.Instance.FavoritesOption.AutoMnemonic)
                mnu = new CommandBarItem("お気に入りに追加...", "AddFavorites", new System.EventHandler(this.MenuItem_Click), Keys.D | Keys.Control);
            else
                mnu = new CommandBarItem("お気に入りに追加(&A)...", "AddFavorites", new System.EventHandler(this.MenuItem_Click), Keys.D | Keys.Control);
            btnFavorites.Items.Add(mnu);
                                
            if (Config.Instance.FavoritesOption.AutoMnemonic)
                mnu = new CommandBarItem("お気に入りの整理");
            else
                mnu = new CommandBarItem("お気に入りの整理(&O)");
            btnFavorites.Items.Add(mnu);

            CommandBarItem sub;
            // These three entries form the submenu of the organize item created just above. Ctrl+B
            // opens the favorites tab.
            sub = new CommandBarItem("fubで整理(&T)", "OpenFavoritesTab", new System.EventHandler(this.MenuItem_Click), Keys.B | Keys.Control);
            mnu.Items.Add(sub);
            sub = new CommandBarItem("IEで整理(&O)...", "OrganizeFavorites", new System.EventHandler(this.MenuItem_Click));
            mnu.Items.Add(sub);
            sub = new CommandBarItem("お気に入りフォルダを開く(&F)", "OpenFavoritesFolder", new System.EventHandler(this.MenuItem_Click));
            mnu.Items.Add(sub);

            if (Config.Instance.FavoritesOption.AutoMnemonic)
                mnu = new CommandBarItem("お気に入りの再構築", "ReloadFavorites", new System.EventHandler(this.MenuItem_Click));
            else 
                mnu = new CommandBarItem("お気に入りの再構築(&R)", "ReloadFavorites", new System.EventHandler(this.MenuItem_Click));
            btnFavorites.Items.Add(mnu);

            // Cleared before the walk, so each reload hands MigemoForm a fresh list instead of
            // appending duplicates.
            this._favoritesList.Clear();

            this.btnFavorites.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
            // The walk starts at the favorites root with no link-bar parent. LoadFavorites fills
            // the menu, the tree and, when the last argument is true, the link bar.
            LoadFavorites(this.favoritesFolder, this.btnFavorites, null, this._FavoritesBar.tvFavorites.Nodes, First || mnLinkBar.Checked); //リンクバー
            
            // The list gathered during the recursive walk is passed to MigemoForm as a typed
            // array.
            MigemoForm.Instance.SetFavoritesList((FavoritesListItem[])this._favoritesList.ToArray(typeof(FavoritesListItem)));
            
            // Ends the BeginUpdate above, so the tree repaints once after all nodes are added.
            this._FavoritesBar.tvFavorites.EndUpdate();
        }
        
        /// <summary>
        /// Favoritesをリロードします。
        /// </summary>
        private void ReloadFavorites()
        {
            // Uses the same bracketing as ReloadToolBarSetting. tbLink is marked as updating only
            // when the link bar is shown, which is exactly when ReloadFavorites(false) rebuilds
            // it.
            BeforeRebarRecreate();
            tbMain.Updating = true;
            if(mnLinkBar.Checked)  tbLink.Updating = true;
            
            ReloadFavorites(false);
            
            tbMain.Updating = false;
            if(mnLinkBar.Checked)  tbLink.Updating = false;

            AfterRebarRecreate();
        }
        
        //path以下のお気に入りステートを取得して、指定されたメニューアイテムに追加する
        private void LoadFavorites(string targetPath, CommandBarItem cmdParent,  CommandBarItem cmdLinkParent, TreeNodeCollection nodesParent, bool bLink)
        {
            string link;
            TreeNode node;
            CommandBarItem mnu = null;
            CommandBarItem mnuLink = null;
            
            // The part of targetPath after favoritesFolder names the folder for CFavoritesOrder,
            // so targetPath must start with favoritesFolder. For example, a root of X and a target
            // of X\News give \News.
            CFavoritesOrder order = new CFavoritesOrder(targetPath, targetPath.Substring(this.favoritesFolder.Length), Config.Instance.FavoritesOption.UseOrder, Config.Instance.FavoritesOption.AutoMnemonic);

            // c only becomes 1 when ReadFavorites returns an array, even an empty one, so the
            // disabled placeholder below is added only when arr is null.
            int c=0;
            CFavoritesOrder.FavoritesOrder[] arr = order.ReadFavorites(this.linksFolder, this.linksFolderName);
            
            if ( arr != null)
            {
                // count tracks items in the current menu column for MultipleColumn, and the
                // open-all item counts as one.
                int count = 0;
                // フォルダ内のお気に入りをまとめて開く
                if(Config.Instance.FavoritesOption.UseFolderOpen)
                {
                    int count2 = 0;
                    // The scan stops after three .url entries, because only whether there are at
                    // least two matters.
                    for (int i = 0; count2 < 3 && i < arr.Length; i++)
                    {
                        if (arr[i].Path != null)
                        {
                            if (arr[i].Path.ToLower().EndsWith(".url"))
                            {
                                count2 ++;
                            }
                        }
                    }
                    // With two or more shortcuts in the folder, an open-all item pointing at the
                    // folder goes first, followed by a separator. The same item object is also
                    // added to the link-bar parent when there is one.
                    if (1 < count2)
                    {
                        mnu = new CommandBarItem("フォルダ配下を全て開く", new System.EventHandler(this.mnFavoritesFolder_Click));
                        mnu.Select += new System.EventHandler(this.mnFavoritesItem_Select);
                        mnu.Path = targetPath;
                        cmdParent.Items.Add(mnu);
                        cmdParent.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                        if (cmdLinkParent != null)
                        {
                            if (bLink)
                            {
                                cmdLinkParent.Items.Add(mnu);
                                cmdLinkParent.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                            }
                        }
                        count++;
                    }
                }
                // The menu built for the links folder is remembered in mnLinkFolder.
                if (this.linksFolder == targetPath)
                {
                    this.mnLinkFolder = cmdParent;
                }
                string link2;
                for (int i = 0; i < arr.Length; i++)
                {
                    // Entries without a Name are skipped. MenuName, when set, is used as the menu
                    // caption, while tree nodes and link-bar items use Name.
                    if (arr[i].Name == null)
                    {
                        continue;
                    }
                    if (arr[i].MenuName == null)
                    {
                        link2 = arr[i].Name;
                    }
                    else
                    {
                        link2 = arr[i].MenuName;
                    }
                    if (arr[i].isDir)
                    {
                        mnu = new CommandBarItem(link2, null);
                        mnu.Path = arr[i].Path;
                        if (Config.Instance.FavoritesOption.DisplayIcon)
                        {
                            mnu.Image = this.icons.Folder;
                        }
                        mnu.Select += new System.EventHandler(this.mnFavoritesItem_Select);
                        cmdParent.Items.Add(mnu);
                        // Only direct children of the links folder get their own tbLink buttons.
                        // One level down, cmdLinkParent is that button and the same menu item
                        // objects are added to it, so deeper contents reach the link bar through
                        // those shared items.
                        if (cmdLinkParent == null && bLink)
                        {
                            if (this.linksFolder == targetPath)
                            {
                                mnuLink = new CommandBarItem(arr[i].Name);
                                if (Config.Instance.FavoritesOption.DisplayLinkBarIcon)
                                {
                                    mnuLink.Image = this.icons.Folder;
                                }
                                mnuLink.Style = CommandBarItemStyle.DropDown;
                                mnuLink.Path = arr[i].Path;
                                this.tbLink.Items.Add(mnuLink);
                            }
                        }
                        else if (bLink)
                        {
                            cmdLinkParent.Items.Add(mnu);
                        }
                        count++;
                        // With MultipleColumn, the folder item whose increment brings count to
                        // Column starts a new column through BarBreak, and count restarts at 0.
                        // For example, with Column 20 and no open-all item, the 20th entry starts
                        // column two.
                        if (Config.Instance.FavoritesOption.MultipleColumn && Config.Instance.FavoritesOption.Column <= count)
                        {
                            count = 0;
                            mnu.BarBreak = true;
                            if (mnuLink != null)
                            {
                                mnuLink.BarBreak = true;
                            }
                        }
                        // Folder nodes use image 0, and their Tag ends with a backslash, unlike
                        // file nodes, whose Tag is the bare path.
                        node = new TreeNode(arr[i].Name, 0, 0);
                        node.Tag = arr[i].Path + "\\";
                        nodesParent.Add(node);
                        // Recurses with the new item as menu parent, mnuLink as link-bar parent
                        // and the node's child collection as tree parent.
                        this.LoadFavorites(arr[i].Path, mnu, mnuLink, node.Nodes, bLink);
                    }
                    else
                    {
                        // Internet shortcuts go into _favoritesList, the menu, the link bar when
                        // applicable, and the tree with image 2.
                        if (arr[i].Path.EndsWith(".url"))
                        {
                            this._favoritesList.Add(new FavoritesListItem(arr[i].Name, arr[i].Path));
                            mnu = new CommandBarItem(link2, new System.EventHandler(this.mnFavoritesItem_Click));
                            if (Config.Instance.FavoritesOption.DisplayIcon)
                            {
                                mnu.Image = this.icons.URL;
                            }
                            mnu.Select += new System.EventHandler(this.mnFavoritesItem_Select);
                            mnu.Path = arr[i].Path;
                            cmdParent.Items.Add(mnu);
                            if (cmdLinkParent == null && bLink)
                            {
                                if (this.linksFolder == targetPath)
                                {
                                    mnuLink = new CommandBarItem(arr[i].Name, new System.EventHandler(this.mnFavoritesItem_Click));
                                    if (Config.Instance.FavoritesOption.DisplayLinkBarFavicon)
                                    {
                                        // .url files are INI-formatted, so GetPrivateProfileString
                                        // reads IconFile from the [InternetShortcut] section into
                                        // a 2048-character buffer. When it is set, a cached
                                        // favicon is looked up for it.
                                        StringBuilder icon = new StringBuilder(2048);
                                        Win32API.GetPrivateProfileString("InternetShortcut", "IconFile", "", icon, icon.Capacity, arr[i].Path);
                                        if (0 < icon.Length)
                                        {
                                            object favicon = HtmlFunctions.GetFaviconFromCache(icon.ToString());
                                            if (favicon != null)
                                            {
                                                mnuLink.Image = favicon;
                                                // The caption is cleared only when a favicon was
                                                // actually found, so entries without one keep their
                                                // text even with DisplayFaviconOnly.
                                                if (Config.Instance.FavoritesOption.DisplayFaviconOnly)
                                                {
                                                    mnuLink.Text = "";
                                                }
                                            }
                                        }
                                    }

                                    // Falls back to the generic URL icon when no favicon was set
                                    // and link-bar icons are enabled.
                                    if (mnuLink.Image == null && Config.Instance.FavoritesOption.DisplayLinkBarIcon)
                                    {
                                        mnuLink.Image = this.icons.URL;
                                    }
                                    mnuLink.Path = arr[i].Path;
                                    this.tbLink.Items.Add(mnuLink);
                                }
                            }
                            else if (bLink)
                            {
                                cmdLinkParent.Items.Add(mnu);
                            }
                            node = new TreeNode(arr[i].Name, 2, 2);
                            node.Tag = arr[i].Path;
                            link = Common.GetUrlFromFile(arr[i].Path);
                            // URLs over 103 characters are cut to their first 100 plus "...". A
                            // 150-character URL becomes 103 characters, and a 103-character one is
                            // kept whole, so cutting never makes the tip longer.
                            if (link != null && 103 < link.Length)
                            {
                                link = link.Substring(0, 100) + "...";
                            }
                            node.ToolTipText = arr[i].Name + "\r\n" + link;
                            nodesParent.Add(node);
                        }
                        else
                        {
                            // Other files are added to _favoritesList before the icon check. They
                            // are listed for MigemoForm even when GetIconIndex returns a negative
                            // index and no menu item or node is made.
                            this._favoritesList.Add(new FavoritesListItem(arr[i].Name, arr[i].Path));
                            int iconIndex = GetIconIndex(arr[i].Path, false);
                            if (0 <= iconIndex)
                            {
                                mnu = new CommandBarItem(link2, new System.EventHandler(this.mnFavoritesItem_Click));
                                if (Config.Instance.FavoritesOption.DisplayIcon)
                                {
                                    mnu.Image = this._FavoritesBar.ilFavorites.Images[iconIndex];
                                }
                                mnu.Select += new System.EventHandler(this.mnFavoritesItem_Select);
                                mnu.Path = arr[i].Path;
                                cmdParent.Items.Add(mnu);
                                if (cmdLinkParent == null && bLink)
                                {
                                    if (this.linksFolder == targetPath)
                                    {
                                        mnuLink = new CommandBarItem(arr[i].Name, new System.EventHandler(this.mnFavoritesItem_Click));
                                        // With DisplayIconOnly, .lnk items on the link bar show
                                        // only their icon. Other files follow DisplayLinkBarIcon.
                                        if (Config.Instance.FavoritesOption.DisplayIconOnly && arr[i].Path.EndsWith(".lnk"))
                                        {
                                            mnuLink.Text = "";
                                            mnuLink.Image = this._FavoritesBar.ilFavorites.Images[iconIndex];
                                        }
                                        else if (Config.Instance.FavoritesOption.DisplayLinkBarIcon)
                                        {
                                            mnuLink.Image = this._FavoritesBar.ilFavorites.Images[iconIndex];
                                        }
                                        mnuLink.Path = arr[i].Path;
                                        if (mnuLink.Path.ToLower().EndsWith(".lnk"))
                                        {
                                            // For .lnk files, the shortcut's target path from
                                            // ShellLink.GetLinkPath is stored in Name.
                                            mnuLink.Name = ShellLink.GetLinkPath(mnuLink.Path);
                                        }
                                        this.tbLink.Items.Add(mnuLink);
                                    }
                                }
                                else if (bLink)
                                {
                                    cmdLinkParent.Items.Add(mnu);
                                }
                                node = new TreeNode(arr[i].Name, iconIndex, iconIndex);
                                node.Tag = arr[i].Path;
                                nodesParent.Add(node);
                            }
                        }
                        // Unlike the folder branch, the check comes before count++. A break
                        // therefore lands on the item that arrives when earlier items have already
                        // brought count to Column.
                        if (Config.Instance.FavoritesOption.MultipleColumn && Config.Instance.FavoritesOption.Column <= count)
                        {
                            count = 0;
                            mnu.BarBreak = true;
                            if (mnuLink != null)
                            {
                                mnuLink.BarBreak = true;
                            }
                        }
                        count++;
                    }
                }
                c++;
            }
            if (c == 0)
            {
                mnu = new CommandBarItem("（なし）", null);
                mnu.Enabled = false;
                cmdParent.Items.Add(mnu);
            }
            // UseAddHere appends an add-here item to every subfolder menu but not to the root. Its
            // Path is the folder, and, like the open-all item, it is shared with the link-bar
            // parent.
            if (Config.Instance.FavoritesOption.UseAddHere && targetPath != this.favoritesFolder)
            {
                cmdParent.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                mnu = new CommandBarItem("ここに追加...", new System.EventHandler(this.mnAddHere_Click));
                mnu.Path = targetPath;
                cmdParent.Items.Add(mnu);
                if (cmdLinkParent != null)
                {
                    if (bLink)
                    {
                        cmdLinkParent.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                        cmdLinkParent.Items.Add(mnu);
                    }
                }
            }
            return;
        }

        #endregion
  }
}
