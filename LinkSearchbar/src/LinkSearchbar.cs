/*
 * Implements a side panel that lists the links on the current tab's page whose URL matches a
 * filter, then lets the user open or copy them. OnLoad fills the filter combo box from
 * LinkSearchbar.xml and restores the chosen filter and sort mode from LinkSearchbar.ini, and
 * OnClosing writes those two settings back. btnSearch_Click works out a pattern list, and
 * SearchLink walks the page's anchors and each frame's document recursively, adding one row per
 * matching anchor. Each row holds four subitems (sort key, display name, href, extension). The
 * ListView sorts on the first subitem, which sits in a zero-width column, so rewriting that key
 * switches between URL and extension order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using mshtml;

namespace callaLio
{
    /// <summary>
    /// GetConfigPath, the profile readers and writers, SetStatusText, OpenTabs, GetTabDocument,
    /// GetFrameDocument and SplitKeyword are called unqualified here and so come from the base
    /// class.
    /// </summary>
    public class LinkSearchbar : PluginBase, IExplorerbar
    {
        private System.Windows.Forms.ToolTip _ToolTip;
        /// <summary>
        /// Caches the text last given to the tooltip, so that mouse moves over the same row don't
        /// call SetToolTip again.
        /// </summary>
        private string _ToolTipText;

        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.ComboBox cmbFilter;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.ListView lvResult;
        /// <summary>
        /// Holds each row's sort key. lvResult_Resize keeps this column at zero width so the key is
        /// never seen.
        /// </summary>
        private System.Windows.Forms.ColumnHeader colSort;
        private System.Windows.Forms.ColumnHeader col;
        private System.Windows.Forms.ContextMenu cmnList;
        private System.Windows.Forms.MenuItem cmnUrlSort;
        private System.Windows.Forms.MenuItem cmnTypeSort;
        private System.Windows.Forms.MenuItem cmnCopy;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem cmnAllCopy;
        private System.Windows.Forms.MenuItem cmnOpen;
        private System.Windows.Forms.MenuItem menuItem3;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        public LinkSearchbar()
        {
            InitializeComponent();

            PluginName = "リンク抽出";
            // The tooltip is created here rather than in InitializeComponent and is not added to
            // components.
            _ToolTip = new System.Windows.Forms.ToolTip();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTop = new System.Windows.Forms.Panel();
            this.cmbFilter = new System.Windows.Forms.ComboBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.lvResult = new System.Windows.Forms.ListView();
            this.colSort = new System.Windows.Forms.ColumnHeader();
            this.col = new System.Windows.Forms.ColumnHeader();
            this.cmnList = new System.Windows.Forms.ContextMenu();
            this.cmnOpen = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.cmnCopy = new System.Windows.Forms.MenuItem();
            this.cmnAllCopy = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.cmnUrlSort = new System.Windows.Forms.MenuItem();
            this.cmnTypeSort = new System.Windows.Forms.MenuItem();
            this.pnlTop.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.cmbFilter);
            this.pnlTop.Controls.Add(this.btnSearch);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(184, 20);
            this.pnlTop.TabIndex = 0;
            // 
            // cmbFilter
            // 
            this.cmbFilter.Location = new System.Drawing.Point(0, 0);
            this.cmbFilter.Name = "cmbFilter";
            this.cmbFilter.Size = new System.Drawing.Size(120, 20);
            this.cmbFilter.TabIndex = 0;
            this.cmbFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbFilter_KeyPress);
            this.cmbFilter.Enter += new System.EventHandler(this.cmbFilter_Enter);
            // 
            // btnSearch
            // 
            this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnSearch.Location = new System.Drawing.Point(128, 0);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(56, 20);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "検索";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.lvResult);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 20);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(184, 228);
            this.pnlMain.TabIndex = 1;
            // 
            // lvResult
            // 
            this.lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                        this.colSort,
                                                                                        this.col});
            this.lvResult.ContextMenu = this.cmnList;
            this.lvResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvResult.FullRowSelect = true;
            this.lvResult.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvResult.HideSelection = false;
            this.lvResult.Location = new System.Drawing.Point(0, 0);
            this.lvResult.Name = "lvResult";
            this.lvResult.Size = new System.Drawing.Size(184, 228);
            this.lvResult.TabIndex = 0;
            this.lvResult.View = System.Windows.Forms.View.Details;
            this.lvResult.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvResult_KeyDown);
            this.lvResult.Resize += new System.EventHandler(this.lvResult_Resize);
            this.lvResult.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lvResult_KeyPress);
            this.lvResult.DoubleClick += new System.EventHandler(this.lvResult_DoubleClick);
            this.lvResult.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvResult_MouseMove);
            this.lvResult.SelectedIndexChanged += new System.EventHandler(this.lvResult_SelectedIndexChanged);
            // 
            // colSort
            // 
            this.colSort.Text = "";
            // 
            // col
            // 
            this.col.Text = "";
            // 
            // cmnList
            // 
            this.cmnList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.cmnOpen,
                                                                                    this.menuItem3,
                                                                                    this.cmnCopy,
                                                                                    this.cmnAllCopy,
                                                                                    this.menuItem2,
                                                                                    this.cmnUrlSort,
                                                                                    this.cmnTypeSort});
            this.cmnList.Popup += new System.EventHandler(this.cmnList_Popup);
            // 
            // cmnOpen
            // 
            this.cmnOpen.DefaultItem = true;
            this.cmnOpen.Index = 0;
            this.cmnOpen.Text = "fubで開く(&O)";
            this.cmnOpen.Click += new System.EventHandler(this.cmnOpen_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // cmnCopy
            // 
            this.cmnCopy.Index = 2;
            this.cmnCopy.Text = "選択中のURLをコピー(&C)";
            this.cmnCopy.Click += new System.EventHandler(this.cmnCopy_Click);
            // 
            // cmnAllCopy
            // 
            this.cmnAllCopy.Index = 3;
            this.cmnAllCopy.Text = "全てのURLをコピー(&A)";
            this.cmnAllCopy.Click += new System.EventHandler(this.cmnAllCopy_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // cmnUrlSort
            // 
            this.cmnUrlSort.Index = 5;
            this.cmnUrlSort.RadioCheck = true;
            this.cmnUrlSort.Text = "URLでソート(&U)";
            this.cmnUrlSort.Click += new System.EventHandler(this.cmnUrlSort_Click);
            // 
            // cmnTypeSort
            // 
            this.cmnTypeSort.Index = 6;
            this.cmnTypeSort.RadioCheck = true;
            this.cmnTypeSort.Text = "拡張子でソート(&E)";
            this.cmnTypeSort.Click += new System.EventHandler(this.cmnTypeSort_Click);
            // 
            // LinkSearchbar
            // 
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlTop);
            this.Name = "LinkSearchbar";
            this.Size = new System.Drawing.Size(184, 248);
            this.Resize += new System.EventHandler(this.LinkSearchbar_Resize);
            this.VisibleChanged += new System.EventHandler(this.LinkSearchbar_VisibleChanged);
            this.pnlTop.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// A failed XML load shows a warning and returns before the ini is read, so neither sort
        /// menu item is checked after that.
        /// </summary>
        public override void OnLoad()
        {
            string filename = GetConfigPath() + @"\LinkSearchbar.xml";
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.Load(filename);
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, "定義ファイルが壊れてます\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Each child element of the root becomes one filter entry, kept in file order.
                XmlNodeList nodes = doc.DocumentElement.ChildNodes;
                if (0 < nodes.Count)
                {
                    for (int i = 0 ; i < nodes.Count ; i++)
                    {
                        // Non-element nodes such as text or comments have null Attributes and are
                        // skipped.
                        if (null == nodes[i].Attributes) { continue; }

                        FilterItem item = new FilterItem();

                        XmlAttribute attr = nodes[i].Attributes["Text"];
                        if (null != attr)
                        {
                            item.Text = attr.InnerText;
                        }

                        // Only nodes with a Pattern attribute are added. A missing or empty Text
                        // falls back to the pattern, so an entry with Pattern ".zip" and no Text
                        // is shown as ".zip (.zip)".
                        attr = nodes[i].Attributes["Pattern"];
                        if (null != attr)
                        {
                            item.Pattern = attr.InnerText;

                            if ((null == item.Text) || ("" == item.Text))
                            {
                                item.Text = item.Pattern;
                            }

                            cmbFilter.Items.Add(item);
                        }
                    }
                }
            }

            string ini = GetConfigPath() + @"\LinkSearchbar.ini";
            int index = GetProfileInt("Setting", "ComboBoxIndex", 0, ini);
            // A stored index outside the loaded list falls back to 0, for example after entries
            // were removed from the XML. Nothing is selected when the list is empty.
            if ((index < 0) || (cmbFilter.Items.Count <= index)) { index = 0; }
            if (0 < cmbFilter.Items.Count)
            {
                cmbFilter.SelectedIndex = index;
            }

            int nSort = GetProfileInt("Setting", "SortType", 0, ini);
            // Only a stored 0 selects URL order; any other value selects extension order.
            cmnUrlSort.Checked = (0 == nSort) ? true : false;
            cmnTypeSort.Checked = (0 == nSort) ? false : true;
        }

        public override void OnClosing()
        {
            string ini = GetConfigPath() + @"\LinkSearchbar.ini";
            // SelectedIndex is -1 when the user typed a pattern instead of picking one. OnLoad
            // then resets it to 0 on the next start.
            WriteProfileString("Setting", "ComboBoxIndex", cmbFilter.SelectedIndex.ToString(), ini);

            if (cmnUrlSort.Checked)
            {
                WriteProfileString("Setting", "SortType", "0", ini);
            }
            else
            {
                WriteProfileString("Setting", "SortType", "1", ini);
            }
        }

        /// <summary>
        /// Focuses the filter box with its text selected so a new pattern can be typed over it;
        /// always reports success.
        /// </summary>
        public override bool SetFocus()
        {
            cmbFilter.Focus();
            cmbFilter.SelectAll();

            return true;
        }

        public Image GetPanelIcon()
        {
            return null;
        }

        /// <summary>
        /// Column 0 (the sort key) is kept at zero width and column 1 (the display name) fills the
        /// client width. The step is skipped while the width is 0.
        /// </summary>
        private void lvResult_Resize(object sender, System.EventArgs e)
        {
            if (1 < lvResult.Columns.Count)
            {
                if (0 < lvResult.ClientSize.Width)
                {
                    lvResult.Columns[0].Width = 0;
                    lvResult.Columns[1].Width = lvResult.ClientSize.Width;
                }
            }
        }

        private void cmbFilter_Enter(object sender, System.EventArgs e)
        {
            cmbFilter.SelectAll();
        }

        private void LinkSearchbar_VisibleChanged(object sender, System.EventArgs e)
        {
            if (Visible)
            {
                cmbFilter.Focus();
            }
        }

        /// <summary>
        /// The tooltip is cleared on any selection change. The status bar shows the full href only
        /// when exactly one row is selected, otherwise it is blanked.
        /// </summary>
        private void lvResult_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ListViewItem item = null;
            if (1 == lvResult.SelectedItems.Count)
            {
                item = lvResult.SelectedItems[0];
            }

            if (null == item)
            {
                _ToolTipText = "";
                _ToolTip.SetToolTip(lvResult, _ToolTipText);

                SetStatusText("");
            }
            else
            {
                _ToolTipText = "";
                _ToolTip.SetToolTip(lvResult, _ToolTipText);

                SetStatusText(item.SubItems[2].Text);
            }
        }

        /// <summary>
        /// The tooltip shows the href of the row under the pointer and is cleared over empty space.
        /// </summary>
        private void lvResult_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ListViewItem item = lvResult.GetItemAt(e.X, e.Y);

            if (null == item)
            {
                _ToolTipText = "";
                _ToolTip.SetToolTip(lvResult, _ToolTipText);
            }
            else
            {
                if (_ToolTipText != item.SubItems[2].Text)
                {
                    _ToolTipText = item.SubItems[2].Text;
                    _ToolTip.SetToolTip(lvResult, _ToolTipText);
                }
            }
        }

        private void lvResult_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only plain Ctrl+C copies; Shift or Alt with it passes through.
            if ((e.Control) && (false == e.Shift) && (false == e.Alt) && (Keys.C == e.KeyCode))
            {
                e.Handled = true;
                cmnCopy.PerformClick();
            }
        }

        /// <summary>
        /// Open and Copy need a selection; Copy All needs at least one row.
        /// </summary>
        private void cmnList_Popup(object sender, System.EventArgs e)
        {
            cmnOpen.Enabled = cmnCopy.Enabled = (0 < lvResult.SelectedItems.Count);
            cmnAllCopy.Enabled = (0 < lvResult.Items.Count);
        }

        /// <summary>
        /// Joins the hrefs of the selected rows, each followed by CRLF including the last.
        /// Clipboard failures are swallowed, so a busy clipboard just leaves it unchanged.
        /// </summary>
        private void cmnCopy_Click(object sender, System.EventArgs e)
        {
            if (0 == lvResult.SelectedItems.Count)
            {
                return;
            }

            string text = "";
            for (int i = 0 ; i < lvResult.SelectedItems.Count ; i++)
            {
                text += lvResult.SelectedItems[i].SubItems[2].Text + "\r\n";
            }

            try
            {
                Clipboard.SetDataObject(text, true);
            }
            catch
            {
            }
        }

        private void cmnAllCopy_Click(object sender, System.EventArgs e)
        {
            if (0 == lvResult.Items.Count)
            {
                return;
            }

            string text = "";
            for (int i = 0 ; i < lvResult.Items.Count ; i++)
            {
                text += lvResult.Items[i].SubItems[2].Text + "\r\n";
            }

            try
            {
                Clipboard.SetDataObject(text, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting Sorting to None first makes the later Ascending a real change, so the list
        /// re-sorts on the rewritten keys. The new key is the href as written, not the lowercased
        /// URL that SearchLink uses.
        /// </summary>
        private void cmnUrlSort_Click(object sender, System.EventArgs e)
        {
            cmnUrlSort.Checked = true;
            cmnTypeSort.Checked = false;

            lvResult.BeginUpdate();
            lvResult.Sorting = SortOrder.None;
            for (int i = 0 ; i < lvResult.Items.Count ; i++)
            {
                lvResult.Items[i].SubItems[0].Text = lvResult.Items[i].SubItems[2].Text;
            }
            lvResult.Sorting = SortOrder.Ascending;
            lvResult.EndUpdate();
        }

        /// <summary>
        /// Re-keys each row by its extension. Directory-like links have an empty extension and so
        /// sort before all others.
        /// </summary>
        private void cmnTypeSort_Click(object sender, System.EventArgs e)
        {
            cmnTypeSort.Checked = true;
            cmnUrlSort.Checked = false;

            lvResult.BeginUpdate();
            lvResult.Sorting = SortOrder.None;
            for (int i = 0 ; i < lvResult.Items.Count ; i++)
            {
                lvResult.Items[i].SubItems[0].Text = lvResult.Items[i].SubItems[3].Text;
            }
            lvResult.Sorting = SortOrder.Ascending;
            lvResult.EndUpdate();
        }

        /// <summary>
        /// Passes every selected href to OpenTabs in list order. With no selection this is an empty
        /// array.
        /// </summary>
        private void cmnOpen_Click(object sender, System.EventArgs e)
        {
            string[] items = new string[lvResult.SelectedItems.Count];
            for (int i = 0 ; i < lvResult.SelectedItems.Count ; i++)
            {
                items[i] = lvResult.SelectedItems[i].SubItems[2].Text;
            }
            OpenTabs(items);
        }

        private void cmbFilter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter in the filter box runs the search, and the key is marked handled.
            if ('\r' == e.KeyChar)
            {
                e.Handled = true;
                btnSearch.PerformClick();
            }
        }

        private void lvResult_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-click opens only when a single row is selected, unlike the menu and Enter,
            // which open every selected row.
            if (1 == lvResult.SelectedItems.Count)
            {
                cmnOpen.PerformClick();
            }
        }

        private void lvResult_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (0 == lvResult.SelectedItems.Count)
            {
                return;
            }

            if ('\r' == e.KeyChar)
            {
                e.Handled = true;
                cmnOpen.PerformClick();
            }
        }

        /// <summary>
        /// A picked filter entry wins over typed text, and typed text is trimmed. An empty result
        /// stops the search before the old results are cleared.
        /// </summary>
        private void btnSearch_Click(object sender, System.EventArgs e)
        {
            string pattern;
            if (0 <= cmbFilter.SelectedIndex)
            {
                FilterItem item = cmbFilter.SelectedItem as FilterItem;
                pattern = item.Pattern;
            }
            else
            {
                pattern = cmbFilter.Text.Trim();
            }

            if ((null == pattern) || ("" == pattern)) { return; }

            // The pattern is lowercased to match the lowercased URLs in SearchLink. A null split
            // result aborts the search.
            string[] patternList = SplitKeyword(pattern.ToLower());
            if (null == patternList) { return; }

            if (0 < lvResult.Items.Count)
            {
                // Old results are cleared before the document is fetched, so a tab with no HTML
                // document leaves the list empty.
                lvResult.Items.Clear();
            }

            IHTMLDocument2 document = GetTabDocument() as IHTMLDocument2;
            if (null == document) { return; }

            // Rows added during the recursive search are drawn once at the end and kept in
            // ascending key order as they are inserted.
            lvResult.BeginUpdate();
            lvResult.Sorting = SortOrder.Ascending;

            SearchLink(document, patternList);

            lvResult.EndUpdate();

            if (0 < lvResult.Items.Count)
            {
                lvResult.Focus();
            }
        }

        /// <summary>
        /// doc.links can include AREA elements, so only A tags are kept. Mail links are dropped.
        /// </summary>
        private void SearchLink(IHTMLDocument2 doc, string[] patternList)
        {
            if (null == doc) { return; }

            IHTMLElementCollection linkCol = doc.links as IHTMLElementCollection;
            foreach (IHTMLElement element in linkCol)
            {
                if ("A" != element.tagName) { continue; }

                HTMLAnchorElement anchor = element as HTMLAnchorElement;
                if (null == anchor) { continue; }
                
                string url = anchor.href;
                if ((null == url) || ("" == url)) { continue; }

                url = url.ToLower();
                if (url.StartsWith("mailto:")) { continue; }

                // A pattern containing '*' must match the whole URL through StrMatch. Any other
                // pattern is a suffix test, so ".jpg" matches ".../photo.jpg" and a '?' in it is
                // taken literally. The first matching pattern adds the row and the break stops
                // further checks, so each anchor gives at most one row. The same href under
                // several anchors gives several rows.
                for (int i = 0 ; i < patternList.Length ; i++)
                {
                    bool matched = false;
                    if (0 <= patternList[i].IndexOf('*'))
                    {
                        matched = StrMatch(patternList[i], url);
                    }
                    else
                    {
                        matched = url.EndsWith(patternList[i]);
                    }

                    if (matched)
                    {
                        // The extension comes from the lowercased URL and the file name from the
                        // original href.
                        string ext = Path.GetExtension(url);

                        string filename = Path.GetFileName(anchor.href);
                        if ("" == filename)
                        {
                            string[] path = anchor.href.Split(new char[] {'/'} );
                            if (4 < path.Length)
                            {
                                filename = ".../" + path[path.Length - 2] + "/";
                            }
                            else
                            {
                                filename = anchor.href;
                            }
                            ext = "";
                        }

                        string sortKey;
                        // New rows follow the current sort mode from the menu check marks, so no
                        // re-keying is needed after a search.
                        if (cmnTypeSort.Checked)
                        {
                            sortKey = ext;
                        }
                        else
                        {
                            sortKey = url;
                        }

                        lvResult.Items.Add(new ListViewItem(new string[] { sortKey,  /* ここで指定したテキストでソート */
                                                                           filename,
                                                                           anchor.href,
                                                                           ext
                                                                         }));
                        break;
                    }
                }
            }

            // Frames are fetched by index until GetFrameDocument gives no document, and each frame
            // is searched recursively, so nested frames are covered as well.
            for (int i = 0 ; ; i++)
            {
                IHTMLDocument2 doc2 = GetFrameDocument(doc, i) as IHTMLDocument2;
                if (null == doc2) { return; }

                SearchLink(doc2, patternList);
            }
        }

        /// <summary>
        /// Appends a '\0' to both strings so the recursive matcher can detect the end of either one
        /// by reading a zero character instead of checking lengths.
        /// </summary>
        private bool StrMatch(string pattern, string target)
        {
            return StrMatch(new StringBuilder(pattern + '\0'), new StringBuilder(target + '\0'), 0, 0);
        }

        private void LinkSearchbar_Resize(object sender, System.EventArgs e)
        {
            // The panel and button take the combo box's height, the button sits at the right edge
            // and the combo box fills the rest of the width.
            pnlTop.Height = btnSearch.Height = cmbFilter.Height;
            btnSearch.Left = pnlTop.Width - btnSearch.Width;
            cmbFilter.Width = pnlTop.Width - btnSearch.Width;
        }

        /// <summary>
        /// '*' matches zero or more characters: it first tries matching nothing, then consumes one
        /// target character and retries. '?' needs exactly one character, and any other character
        /// must match exactly. For "*.zip" against "a.zip", matching nothing fails at '.' versus
        /// 'a'. Consuming 'a' then lets ".zip" match to both ends. The match covers the whole
        /// string, so "a.zip?x" fails.
        /// </summary>
        private bool StrMatch(StringBuilder pattern, StringBuilder target, int nP, int nT)
        {
            if (0 == pattern[nP])  // パターンの終わりに到達
            {
                return (0 == target[nT]);
            }

            if ('*' == pattern[nP])
            {
                if (0 == pattern[nP + 1])  // 「*」がパターンの最後
                {
                    return true;
                }

                return ((StrMatch(pattern, target, nP + 1, nT)) || ((0 != target[nT]) && (StrMatch(pattern, target, nP, nT + 1))));
            }

            if ('?' == pattern[nP])
            {
                return ((0 != target[nT]) && (StrMatch(pattern, target, nP + 1, nT + 1)));          
            } 

            return ((pattern[nP] == target[nT]) && (StrMatch(pattern, target, nP + 1, nT + 1)));
        }

    }

    /// <summary>
    /// One filter read from the XML file. Pattern is what the search uses, and Text is its label.
    /// </summary>
    public class FilterItem
    {
        public string Text;
        public string Pattern;

        /// <summary>
        /// This string is what the combo box shows for the entry, for example "Images (.jpg)".
        /// </summary>
        public override string ToString()
        {
            return Text + " (" + Pattern + ")";
        }
    }

}
