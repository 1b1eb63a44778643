/*
 * Implements a search toolbar plugin with four parts: a keyword combo box with history, a web
 * search button whose drop-down lists engines read from search.xml, a highlight button and up to
 * five keyword buttons. OnLoad builds the engine menu so that each menu position matches a child
 * index of the XML root, and engineIndex selects into both; OnClosing writes the choices back to
 * Searchbar.ini. Typing, drag and drop and SetKeyword change the combo text, and its TextChanged
 * handler syncs page search and rebuilds the keyword buttons through UpdateButtons. Enter, the
 * button or a menu pick runs WebSearch, which builds one URL per child of the selected engine node
 * and opens them in tabs.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using callaLio;

namespace callaLio {
    /// <summary>
    /// ウェブ検索ツールバー
    /// </summary>
    public class Searchbar : PluginBase, IToolbar, IModule {
        #region 宣言部
        /// <summary>
        /// Caps the keyword buttons shown. UpdateButtons ignores any split keywords past this
        /// count.
        /// </summary>
        private const int MAX_KEYWORD_BUTTONS = 5;

        /// <summary>
        /// Index of the selected engine, used both as a position in cmdbarMenu.Items and as a child
        /// index of searchDoc's root element; OnLoad keeps the two in step.
        /// </summary>
        private int engineIndex;
        /// <summary>
        /// Stays null after a failed load, which makes WebSearch return without doing anything.
        /// </summary>
        private XmlDocument searchDoc;
        private CommandBarItem mnDirectSearch;
        private CommandBarItem mnHighlight;
        private CommandBarItem mnKeyword;
        /// <summary>
        /// Backing field for ButtonsEnable. It starts false, matching the highlight button, which
        /// the constructor disables.
        /// </summary>
        private bool _ButtonsEnable;

        #endregion
        #region コンストラクタ
        public Searchbar() {

            // デザイナ
            InitializeComponent();

            // プラグインタイトル設定
            PluginName = "検索バー";

            // キーワードボタン生成
            tbSearch = new CommandBar();
            // Images are picked by Buttons values, so the enum order must match the image list
            // order.
            btnWebSearch = new CommandBarItem(ilSearch.Images[(int)Buttons.WebSearch],new EventHandler(btnWebSearch_Click));
            btnHighlight = new CommandBarItem(ilSearch.Images[(int)Buttons.Highlight],new EventHandler(btnHighlight_Click));
            btnHighlight.Enabled = false;
            btnKeyword = new CommandBarItem[MAX_KEYWORD_BUTTONS];
            // All keyword buttons share one click handler, which reads the clicked button's own
            // Text, so one instance per slot is enough.
            for (int i = 0; i < MAX_KEYWORD_BUTTONS; i++) btnKeyword[i] = new CommandBarItem(ilSearch.Images[(int)Buttons.Keyword],new EventHandler(btnKeyword_Click));

            // Only the web search button is placed at first; OnLoad adds the highlight button and
            // UpdateButtons adds keyword buttons, so toolbar positions follow that order.
            tbSearch.Items.Add(btnWebSearch);
            tbSearch.Resize += new EventHandler(tbSearch_Resize);
            tbSearch.MouseDown += new MouseEventHandler(tbSearch_MouseDown);
            pnlButtons.Controls.Add(tbSearch);

            // メニュー
            cmdbarMenu = new CommandBar();
        }
        /// <summary>
        /// Releases the designer container, which owns the image list.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the keyword panel docked left at 160 pixels with a splitter beside it, and
        /// fills the rest with the button panel that hosts tbSearch.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Searchbar));
            this.ilSearch = new System.Windows.Forms.ImageList(this.components);
            this.pnlKeyword = new System.Windows.Forms.Panel();
            this.cmbKeyword = new System.Windows.Forms.ComboBox();
            this.spKeyword = new System.Windows.Forms.Splitter();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.pnlKeyword.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilSearch
            // 
            this.ilSearch.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSearch.ImageStream")));
            this.ilSearch.TransparentColor = System.Drawing.Color.Magenta;
            this.ilSearch.Images.SetKeyName(0, "SearchWebHS.png");
            this.ilSearch.Images.SetKeyName(1, "");
            this.ilSearch.Images.SetKeyName(2, "");
            // 
            // pnlKeyword
            // 
            this.pnlKeyword.BackColor = System.Drawing.Color.Transparent;
            this.pnlKeyword.Controls.Add(this.cmbKeyword);
            this.pnlKeyword.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlKeyword.Location = new System.Drawing.Point(0, 0);
            this.pnlKeyword.Name = "pnlKeyword";
            this.pnlKeyword.Size = new System.Drawing.Size(160, 22);
            this.pnlKeyword.TabIndex = 2;
            this.pnlKeyword.Resize += new System.EventHandler(this.pnlKeyword_Resize);
            // 
            // cmbKeyword
            // 
            this.cmbKeyword.AllowDrop = true;
            this.cmbKeyword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmbKeyword.Location = new System.Drawing.Point(0, 1);
            this.cmbKeyword.Name = "cmbKeyword";
            this.cmbKeyword.Size = new System.Drawing.Size(160, 20);
            this.cmbKeyword.TabIndex = 0;
            this.cmbKeyword.TabStop = false;
            this.cmbKeyword.DragDrop += new System.Windows.Forms.DragEventHandler(this.cmbKeyword_DragDrop);
            this.cmbKeyword.DragLeave += new System.EventHandler(this.cmbKeyword_DragLeave);
            this.cmbKeyword.TextChanged += new System.EventHandler(this.cmbKeyword_TextChanged);
            this.cmbKeyword.DragOver += new System.Windows.Forms.DragEventHandler(this.cmbKeyword_DragOver);
            // 
            // spKeyword
            // 
            this.spKeyword.Location = new System.Drawing.Point(160, 0);
            this.spKeyword.Name = "spKeyword";
            this.spKeyword.Size = new System.Drawing.Size(3, 22);
            this.spKeyword.TabIndex = 3;
            this.spKeyword.TabStop = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.Transparent;
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlButtons.Location = new System.Drawing.Point(163, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(165, 22);
            this.pnlButtons.TabIndex = 4;
            // 
            // Searchbar
            // 
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.spKeyword);
            this.Controls.Add(this.pnlKeyword);
            this.Name = "Searchbar";
            this.Size = new System.Drawing.Size(328, 22);
            this.pnlKeyword.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region バックグラウンド描画
        protected override void OnPaintBackground(PaintEventArgs pevent) {
            base.OnPaintBackground(pevent);
            // Paints the themed rebar band background over the clip rectangle after the base
            // background.
            VisualStyleAPI.DrawRebarBackground(base.Handle, pevent.Graphics, pevent.ClipRectangle, VisualStyleAPI.ThemeRebarParts.Band);
        }
        #endregion
        #endregion
        #region プラグイン設定
        #region 初期化処理
        /// <summary>
        /// Reads the engine definitions, builds the engine menu and its options submenu, then
        /// restores the saved settings. A failed XML load returns early, before any menu or setting
        /// is applied.
        /// </summary>
        public override void OnLoad() {
            // 外部情報ファイルチェック
            string searchFile = GetConfigPath() + @"\search.xml";
            if (!System.IO.File.Exists(searchFile)) {
                // On first run, seeds the per-user definition file from search.default beside the
                // executable.
                System.IO.File.Copy(Application.StartupPath + @"\search.default", searchFile);
            }
            searchDoc = new XmlDocument();
            try {
                searchDoc.Load(searchFile);
            }
            catch (Exception e) {
                // Nulling the document turns WebSearch into a no-op for the session.
                searchDoc = null;
                MessageBox.Show(this, "Web検索定義ファイルの読み込みに失敗しました\r\n" + "XMLが間違っているか、仕様変更なのでご確認ください\r\n" + "\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            bool clearButton = false;

            XmlNodeList nodes = searchDoc.DocumentElement.ChildNodes;
            if (nodes.Count > 0) {
                // Walks backwards so that removing a node does not shift the indexes still to be
                // visited.
                for (int i = nodes.Count - 1; 0 <= i; i--) {
                    if (nodes[i].Attributes == null) { // コメントなどのノードは削除
                        // Comment and text nodes carry no attribute collection. Removing them
                        // makes every remaining child an engine, so child indexes line up with
                        // menu positions.
                        searchDoc.DocumentElement.RemoveChild(nodes[i]);
                        continue;
                    }

                    // メニューに追加
                    XmlAttribute nodeAttr = nodes[i].Attributes["Caption"];
                    string caption;
                    if (nodeAttr == null) caption = "不明";
                    else caption = nodeAttr.InnerText;
                    CommandBarItem item = new CommandBarItem(caption,new EventHandler(OnMenuItemClick));
                    // Inserting at position 0 while walking backwards leaves the menu in document
                    // order. For engines A, B, C the menu becomes A, B, C, so menu index i is
                    // child i.
                    cmdbarMenu.Items.Insert(0,item);
                }
                // Count of 0 here means the document had no attribute-bearing children, so no
                // engine item was added. In that case the option items are
                // never created, and the settings code below uses mnDirectSearch, mnHighlight and
                // mnKeyword without a null check.
                if (cmdbarMenu.Items.Count == 0) {
                    clearButton = true;
                    // With no engines, the button gets no drop-down handler and clearButton keeps
                    // any engine from being checked or shown as its caption.
                    btnWebSearch.Style = CommandBarItemStyle.DropDownButton;
                }
                else {
                    btnWebSearch.Style = CommandBarItemStyle.SplitButton;
                    btnWebSearch.DropDown += new EventHandler(btnWebSearch_DropDown);
                    // Separator and options are appended after the engines, so they are always the
                    // last two menu items; mnDirectSearch_Click relies on this.
                    cmdbarMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
                    // オプションメニュー
                    CommandBarItem mn = new CommandBarItem("オプション");
                    cmdbarMenu.Items.Add(mn);
                    mnDirectSearch = new CommandBarItem("メニュー選択時に直接検索する(&D)", new EventHandler(this.mnDirectSearch_Click));
                    mn.Items.Add(mnDirectSearch);
                    mnHighlight = new CommandBarItem("ハイライトボタンを表示(&H)", new EventHandler(this.mnHighlight_Click));
                    mn.Items.Add(mnHighlight);
                    mnKeyword = new CommandBarItem("キーワードボタンを表示(&K)", new EventHandler(this.mnKeyword_Click));
                    mn.Items.Add(mnKeyword);
                }
            }

            // 設定ロード
            int val = GetProfileInt("Setting", "DirectSearch", 0, GetConfigPath() + @"\Searchbar.ini");
            if (0 < val) {
                mnDirectSearch.Checked = true;
                // In direct search mode the button's caption is a single null character rather
                // than an engine name.
                btnWebSearch.Text = "\0";
                engineIndex = 0;
                // Direct search always starts from the first engine.
                cmdbarMenu.Items[engineIndex].Checked = true;
            }
            else {
                engineIndex = GetProfileInt("Setting", "EngineIndex", 0, GetConfigPath() + @"\Searchbar.ini");
                // Guards against an out-of-range index from the INI file, e.g. EngineIndex=7 with
                // four engines falls back to 0. The engine node count excludes the separator and
                // the options entry, so their indexes are rejected too.
                if (engineIndex < 0 || searchDoc.DocumentElement.ChildNodes.Count <= engineIndex) engineIndex = 0; // 指定値が不正だったらデフォルトは1番目
                // Only touches the menu when an engine exists at that position.
                if (engineIndex < cmdbarMenu.Items.Count && !clearButton) {
                    cmdbarMenu.Items[engineIndex].Checked = true;
                    btnWebSearch.Text = cmdbarMenu.Items[engineIndex].Text;
                }
            }
            val = GetProfileInt("Setting", "HighlightVisible", 1, GetConfigPath() + @"\Searchbar.ini");
            mnHighlight.Checked = (0 < val);
            // The highlight button is added here, after the web search button, so it sits at
            // toolbar position 1 when shown.
            if (mnHighlight.Checked) tbSearch.Items.Add(btnHighlight);
            val = GetProfileInt("Setting", "KeywordVisible", 1, GetConfigPath() + @"\Searchbar.ini");
            mnKeyword.Checked = (0 < val);
            val = GetProfileInt("Setting", "KeywordBoxWidth", 0, GetConfigPath() + @"\Searchbar.ini");
            // A stored width of 0 or less keeps the designer width of 160.
            if (0 < val) pnlKeyword.Width = val;
        }
        #endregion
        #region 終了処理
        /// <summary>
        /// Saves the options to Searchbar.ini. EngineIndex is written only in normal mode, because
        /// direct search always resets to engine 0.
        /// </summary>
        public override void OnClosing() {
            if (mnDirectSearch != null && mnDirectSearch.Checked) {
                WriteProfileString("Setting", "DirectSearch", "1", GetConfigPath() + @"\Searchbar.ini");
            }
            else {
                WriteProfileString("Setting", "DirectSearch", "0", GetConfigPath() + @"\Searchbar.ini");
                WriteProfileString("Setting", "EngineIndex", engineIndex.ToString(), GetConfigPath() + @"\Searchbar.ini");
            }
            if (mnHighlight != null) WriteProfileString("Setting", "HighlightVisible", mnHighlight.Checked ? "1" : "0", GetConfigPath() + @"\Searchbar.ini");
            if (mnKeyword != null) WriteProfileString("Setting", "KeywordVisible", mnKeyword.Checked ? "1" : "0", GetConfigPath() + @"\Searchbar.ini");
            // The width is written even when the menu options were never created, so the splitter
            // position always persists.
            WriteProfileString("Setting", "KeywordBoxWidth", pnlKeyword.Width.ToString(), GetConfigPath() + @"\Searchbar.ini");
        }
        #endregion
        #region フォーカスセット
        public override bool SetFocus() {
            cmbKeyword.Focus();
            // Selecting all lets the next typed text replace the current keyword. The true result
            // reports that focus was taken.
            cmbKeyword.SelectAll();
            return true;
        }
        #endregion
        #region キーワードセット
        /// <summary>
        /// Assigning Text raises TextChanged, which updates page search and the keyword buttons
        /// before the history is changed.
        /// </summary>
        public override void SetKeyword(string keyword) {
            // 変更履歴追加
            cmbKeyword.Text = keyword;
            // Removing first and inserting at 0 moves an existing entry to the top instead of
            // duplicating it.
            if (0 <= cmbKeyword.Items.IndexOf(keyword)) cmbKeyword.Items.Remove(keyword);
            cmbKeyword.Items.Insert(0,keyword);
        }
        #endregion
        #endregion
        #region 固有処理
        #region ウェブ検索
        /// <summary>
        /// Builds the URL list for the engine at engineIndex. The trimmed keyword moves to the top
        /// of the history, even when the list ends up empty.
        /// </summary>
        private void WebSearch() {
            if (searchDoc == null) return;
            string keyword = cmbKeyword.Text.Trim();
            if (keyword != "") {
                // 変更履歴追加
                if (0 <= cmbKeyword.Items.IndexOf(keyword)) cmbKeyword.Items.Remove(keyword);
                cmbKeyword.Items.Insert(0,keyword);
                cmbKeyword.SelectedIndex = 0;
            }

            string url = GetTabURL();
            // The current tab's URL is encoded once, with spaces turned into '+', for any template
            // that embeds it.
            string utf = EncodeKeyword(url).Replace(" ", "+");
            string encoding;
            System.Collections.ArrayList urls = new System.Collections.ArrayList();
            XmlNode engine = searchDoc.DocumentElement.ChildNodes[engineIndex];
            if (0 < engine.ChildNodes.Count) {
                for (int i = 0; i < engine.ChildNodes.Count; i++) {
                    // URL置換
                    string s = engine.ChildNodes[i].InnerText;
                    // A child whose text holds $URL after its first character is a template for
                    // the current page's address, and the keyword is not appended to it.
                    if (0 < s.IndexOf("$URL")) {
                        urls.Add(s.Replace("$URL", utf));
                    }
                    else {
                        // 文字コードを上位ノードから検索
                        XmlAttribute attr = null;
                        // The encoding comes from the child when the child is itself an Engine
                        // element; otherwise it comes from the parent when the parent is an
                        // Engine. With neither, the default EncodeKeyword overload is used.
                        if ("Engine" == engine.ChildNodes[i].Name) {
                            attr = engine.ChildNodes[i].Attributes["Encode"];
                        }
                        else if ("Engine" == engine.Name) {
                            attr = engine.Attributes["Encode"];
                        }
                        if (attr == null) encoding = EncodeKeyword(keyword);
                        else encoding = EncodeKeyword(keyword, attr.InnerText);

                        // The encoded keyword is appended to the child's text, so that text must
                        // end where the query value begins.
                        urls.Add(engine.ChildNodes[i].InnerText + encoding);
                    }
                }
            }
            SetPageSearchKeyword(keyword);
            // The keyword goes to page search before the tabs open, and one tab is requested per
            // collected URL.
            OpenTabsForWebSearch((string[])urls.ToArray(typeof(string)),keyword);
        }
        #endregion
        #region ハイライト
        private void Highlight() {
            string keyword = cmbKeyword.Text.Trim();
            if (keyword != "") {
                // Shift held while clicking clears the highlight instead of applying it. An empty
                // keyword does nothing either way.
                if ((ModifierKeys & Keys.Shift) == Keys.Shift) {
                    ClearHighlight();
                }
                else {
                    HighlightKeyword(keyword);
                }
            }
        }
        #endregion
        #region ハンドラ
        private void btnWebSearch_DropDown(object sender, EventArgs e) {
            CommandBarItem item = sender as CommandBarItem;
            // Anchors the engine menu at the bottom left of the web search button.
            Rectangle rect = item.ItemRectangle(tbSearch.Handle,0);
            Point p = new Point(rect.Left,rect.Bottom);
            tbSearch.TrackDropDownChild(tbSearch,p,cmdbarMenu.Items);
        }
        private void btnWebSearch_Click(object sender, EventArgs e) {
            if (mnDirectSearch != null && mnDirectSearch.Checked) {
                // In direct search mode the button always searches with the first engine.
                engineIndex = 0;
            }
            WebSearch();
        }
        private void btnHighlight_Click(object sender, EventArgs e) {
            Highlight();
        }
        private void btnKeyword_Click(object sender, EventArgs e) {
            // The keyword is the clicked button's caption. The second argument is true unless
            // Shift is held.
            PageSearch((sender as CommandBarItem).Text,!((ModifierKeys & Keys.Shift) == Keys.Shift));
        }
        /// <summary>
        /// A right-click on a toolbar item finds it by hit-testing each item rectangle. Positions
        /// are compared with Buttons values: position 1 clears the highlight, position 0 does
        /// nothing, and higher positions run PageSearch with false.
        /// </summary>
        private void tbSearch_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                for (int i = 0; i < tbSearch.Items.Count; i++) {
                    if (tbSearch.Items[i].ItemRectangle(tbSearch.Handle,i).Contains(e.X,e.Y)) {
                        if (i == (int)Buttons.Highlight) {
                            ClearHighlight();
                            break;
                        }
                        if (i <= (int)Buttons.Highlight) break;
                        PageSearch(tbSearch.Items[i].Text,false);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Enables or disables the buttons from the current text, then, if keyword buttons are
        /// shown, fills slots in order. For example, if SplitKeyword returns three words, slots 0
        /// to 2 take them as captions and slots 3 and 4 are removed.
        /// </summary>
        private void UpdateButtons() {
            string keyword = cmbKeyword.Text.Trim();
            if (keyword == "") {
                ButtonsEnable = false;
                return;
            }
            string[] keywords = SplitKeyword(keyword);
            if (keywords == null) {
                ButtonsEnable = false;
                return;
            }
            // This must come before the loop, because a change of ButtonsEnable removes every
            // keyword button and would otherwise discard the ones added below.
            ButtonsEnable = true;
            // Keyword buttons are managed only while the keyword option is checked.
            if (mnKeyword.Checked) {
                for (int i = 0; i < btnKeyword.Length; i++) {
                    if (i < keywords.Length) {
                        btnKeyword[i].Text = keywords[i];
                        if (!tbSearch.Items.Contains(btnKeyword[i])) tbSearch.Items.Add(btnKeyword[i]);
                    }
                    else {
                        if (tbSearch.Items.Contains(btnKeyword[i])) tbSearch.Items.Remove(btnKeyword[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only on an actual change. It sets the highlight button's enabled state and strips
        /// all keyword buttons, leaving UpdateButtons to add them back.
        /// </summary>
        private bool ButtonsEnable {
            set {
                if (_ButtonsEnable != value) {
                    btnHighlight.Enabled = (_ButtonsEnable = value);
                    for (int i = 0; i < btnKeyword.Length; i++) {
                        if (tbSearch.Items.Contains(btnKeyword[i])) tbSearch.Items.Remove(btnKeyword[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Handles Enter in the combo box. Ctrl+Enter runs a page search, with Shift deciding the
        /// second argument, and plain Enter runs a web search. Returning true consumes the key.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            string keyword = cmbKeyword.Text.Trim();
            if (keyword == "") {
                ButtonsEnable = false;
                return base.ProcessDialogKey(keyData);
            }
            ButtonsEnable = true;
            Keys key = keyData & Keys.KeyCode;
            if (Keys.Return == key) {
                // Enterキー押下イベント
                if (((int)keyData & SENDKEYS_CTRL) == SENDKEYS_CTRL) {
                    PageSearch(keyword,!(((int)keyData & SENDKEYS_SHIFT) == SENDKEYS_SHIFT));
                    return true;
                }
                if (mnDirectSearch != null && mnDirectSearch.Checked) {
                    engineIndex = 0;
                }
                WebSearch();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        #region ドラッグ＆ドロップ
        /// <summary>
        /// The selection state set here tells DragDrop what to do: an empty selection with Ctrl
        /// held means append, and select-all means replace.
        /// </summary>
        private void cmbKeyword_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.Text)) {
                // Ctrlキーが押されていたら追記
                e.Effect = DragDropEffects.Copy;
                if ((ModifierKeys & Keys.Control) == Keys.Control) {
                    cmbKeyword.SelectionLength = 0;
                    return;
                }
                cmbKeyword.SelectAll();
            }
        }
        private void cmbKeyword_DragLeave(object sender, EventArgs e) {
            // Clears the selection so a later drop does not see a stale select-all.
            cmbKeyword.SelectionLength = 0;
        }
        private void cmbKeyword_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.Text)) {
                // Dropped text is trimmed. For example, dropping "bar" onto "foo" with Ctrl held
                // gives "foo bar".
                if (cmbKeyword.SelectionLength == 0) {
                    cmbKeyword.Text += " " + (e.Data.GetData(DataFormats.Text) as string).Trim();
                    return;
                }
                cmbKeyword.Text = (e.Data.GetData(DataFormats.Text) as string).Trim();
            }
        }
        #endregion
        #endregion
        #region オプションメニュー
        /// <summary>
        /// Engine menu clicks. In direct search mode, picking an engine searches with it at once
        /// and leaves the check marks alone; otherwise it becomes the checked engine and the button
        /// caption.
        /// </summary>
        private void OnMenuItemClick(object sender, EventArgs e) {
            CommandBarItem menuItem = sender as CommandBarItem;
            if (menuItem == null) return;

            // ポップアップから検索
            if (mnDirectSearch != null && mnDirectSearch.Checked) {
                // The menu position doubles as the XML child index because OnLoad built the menu
                // in document order.
                engineIndex = cmdbarMenu.Items.IndexOf(menuItem);
                WebSearch();
                return;
            }

            for (int i = 0; i < cmdbarMenu.Items.Count; i++) cmdbarMenu.Items[i].Checked = false;
            engineIndex = cmdbarMenu.Items.IndexOf(menuItem);
            cmdbarMenu.Items[engineIndex].Checked = true;
            btnWebSearch.Text = cmdbarMenu.Items[engineIndex].Text;
        }
        private void pnlKeyword_Resize(object sender, EventArgs e) {
            // The height difference is divided as integers before Ceiling, so the top is rounded
            // down. For example, a 22-pixel panel and a 21-pixel combo give a top of 0.
            cmbKeyword.Top = (int)System.Math.Ceiling((decimal)((pnlKeyword.ClientSize.Height - cmbKeyword.Height) / 2));
            cmbKeyword.Width = pnlKeyword.ClientSize.Width;
        }
        /// <summary>
        /// Toggles direct search and resets the selection to the first engine. The button shows a
        /// null character when the mode is on and the first engine's name when it is off.
        /// </summary>
        private void mnDirectSearch_Click(object sender, EventArgs e) {
            mnDirectSearch.Checked = !mnDirectSearch.Checked;
            if (mnDirectSearch.Checked) btnWebSearch.Text = "\0";
            else btnWebSearch.Text = cmdbarMenu.Items[0].Text;

            // Count minus 2 skips the trailing separator and options items.
            for (int i = 0; i < cmdbarMenu.Items.Count - 2; i++) cmdbarMenu.Items[i].Checked = false;
            engineIndex = 0;
            cmdbarMenu.Items[0].Checked = true;
        }
        private void mnHighlight_Click(object sender, EventArgs e) {
            mnHighlight.Checked = !mnHighlight.Checked;
            if (mnHighlight.Checked) {
                // Guarded by Contains so that repeated toggling never adds the button twice.
                if (!tbSearch.Items.Contains(btnHighlight)) tbSearch.Items.Add(btnHighlight);
            }
            else {
                if (tbSearch.Items.Contains(btnHighlight)) tbSearch.Items.Remove(btnHighlight);
            }
        }
        private void mnKeyword_Click(object sender, EventArgs e) {
            mnKeyword.Checked = !mnKeyword.Checked;
            if (mnKeyword.Checked) {
                // Turning the option on rebuilds the buttons from the current text instead of
                // restoring earlier ones.
                UpdateButtons();
            }
            else {
                for (int i = 0; i < btnKeyword.Length; i++) {
                    if (tbSearch.Items.Contains(btnKeyword[i])) tbSearch.Items.Remove(btnKeyword[i]);
                }
            }
        }
        #endregion
        /// <summary>
        /// Runs on every text change, including programmatic ones from SetKeyword and drag and
        /// drop.
        /// </summary>
        private void cmbKeyword_TextChanged(object sender, EventArgs e) {
            string keyword = cmbKeyword.Text.Trim();
            if (keyword != "") {
                // ページ内検索連動
                SetPageSearchKeyword(keyword);
            }
            UpdateButtons();
        }
        private void tbSearch_Resize(object sender, EventArgs e) {
            // Grows the control when the toolbar is taller than the designer height of 22; it
            // never shrinks it.
            if (22 < tbSearch.Height) this.Height = tbSearch.Height;
        }
        #endregion
        #region 外部コマンド
        /// <summary>
        /// Runs a named command, matched without regard to case; unknown commands are ignored.
        /// </summary>
        public void Execute(string command) {
            string keyword = cmbKeyword.Text.Trim();
            switch (command.ToLower()) {
                case "focus":
                    SetFocus();
                    break;
                case "selectengine":
                    // Shows the same engine menu as the drop-down arrow, anchored under the web
                    // search button.
                    Rectangle rect = btnWebSearch.ItemRectangle(tbSearch.Handle, 0);
                    Point p = new Point(rect.Left, rect.Bottom);
                    tbSearch.TrackDropDownChild(tbSearch, p, cmdbarMenu.Items);
                    break;
                case "highlight":
                    // ハイライト
                    HighlightKeyword(keyword);
                    break;
                case "clearhighlight":
                    // ハイライト解除
                    ClearHighlight();
                    break;
            }
        }
        #endregion

        #region メンバ変数
        /// <summary>
        /// These equal the WinForms Keys.Shift and Keys.Control modifier bits found in keyData.
        /// </summary>
        private const int SENDKEYS_SHIFT = 0x00010000;
        private const int SENDKEYS_CTRL  = 0x00020000;
        /// <summary>
        /// Values serve both as image list indexes and as the expected toolbar positions of the
        /// buttons.
        /// </summary>
        private enum Buttons { WebSearch, Highlight, Keyword }

        private CommandBar tbSearch;
        private CommandBarItem btnWebSearch;
        private CommandBarItem btnHighlight;
        private CommandBarItem[] btnKeyword;
        private CommandBar cmdbarMenu;
        private System.Windows.Forms.ImageList ilSearch;
        private System.Windows.Forms.Panel pnlKeyword;
        private System.Windows.Forms.ComboBox cmbKeyword;
        private System.Windows.Forms.Splitter spKeyword;
        private System.Windows.Forms.Panel pnlButtons;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
