/*
 * Searches the text of links in the browser's open tabs for keywords, highlights each matching
 * anchor in its page, and lists the hits in a side bar. A search takes a tab range from the combo
 * box and walks each tab's document and its nested frames. Each hit gets a span with a running id
 * number, plus a list row that stores its tab ID, frame path and that number. Picking a row
 * activates the tab and selects the span. The combo choice, last keyword and AND flag are read
 * from an ini file on load and written back on closing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using mshtml;

namespace callaLio
{
	/// <summary>
	/// Explorer bar panel. Hits go into lvGrep, and _grepedList records one tab ID per hit, so a
	/// tab with several hits appears several times.
	/// </summary>
	public class LinkGrepbar : PluginBase,IExplorerbar
	{
		private System.Windows.Forms.ImageList ilGrep;
		private System.Windows.Forms.ComboBox cmbGrepType;
		private System.Windows.Forms.TextBox txtGrep;
		private System.Windows.Forms.Panel pnlInput;
		private System.Windows.Forms.Panel pnlOutput;
		private System.Windows.Forms.Label lblGrep;
		private System.Windows.Forms.Panel pnlBtn;
		private System.Windows.Forms.ToolBar tbGrep;
		private System.Windows.Forms.ToolBarButton btnUp;
		private System.Windows.Forms.ToolBarButton btnDown;
		private System.Windows.Forms.Panel pnlList;
		private System.Windows.Forms.ListView lvGrep;
		private System.Windows.Forms.ToolBarButton btnSearch;
		private System.Windows.Forms.ToolBarButton btnClear;
		private System.Windows.Forms.ColumnHeader colSort;
		private System.Windows.Forms.ColumnHeader col;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.CheckBox chkAnd;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// GREPして表示したリストのタブIDを保持します。
		/// </summary>
		ArrayList _grepedList = new ArrayList();

		/// <summary>
		/// The GotFocus and DoubleClick handlers are attached here rather than in
		/// InitializeComponent, so both select the whole keyword.
		/// </summary>
		public LinkGrepbar()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			//
			// プラグイン名の設定
			//
			base.PluginName = "LinkGrep";

			//
			// テキストボックスの初期化イベントを登録
			//
			this.txtGrep.GotFocus +=new EventHandler(txtGrep_GotFocus);
			this.txtGrep.DoubleClick +=new EventHandler(txtGrep_DoubleClick);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkGrepbar));
			this.ilGrep = new System.Windows.Forms.ImageList(this.components);
			this.pnlInput = new System.Windows.Forms.Panel();
			this.txtGrep = new System.Windows.Forms.TextBox();
			this.lbl = new System.Windows.Forms.Label();
			this.cmbGrepType = new System.Windows.Forms.ComboBox();
			this.pnlOutput = new System.Windows.Forms.Panel();
			this.chkAnd = new System.Windows.Forms.CheckBox();
			this.lblGrep = new System.Windows.Forms.Label();
			this.pnlBtn = new System.Windows.Forms.Panel();
			this.tbGrep = new System.Windows.Forms.ToolBar();
			this.btnUp = new System.Windows.Forms.ToolBarButton();
			this.btnDown = new System.Windows.Forms.ToolBarButton();
			this.btnSearch = new System.Windows.Forms.ToolBarButton();
			this.btnClear = new System.Windows.Forms.ToolBarButton();
			this.pnlList = new System.Windows.Forms.Panel();
			this.lvGrep = new System.Windows.Forms.ListView();
			this.colSort = new System.Windows.Forms.ColumnHeader();
			this.col = new System.Windows.Forms.ColumnHeader();
			this.pnlInput.SuspendLayout();
			this.pnlOutput.SuspendLayout();
			this.pnlBtn.SuspendLayout();
			this.pnlList.SuspendLayout();
			this.SuspendLayout();
			// 
			// ilGrep
			// 
			this.ilGrep.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilGrep.ImageStream")));
			this.ilGrep.TransparentColor = System.Drawing.Color.Magenta;
			this.ilGrep.Images.SetKeyName(0, "");
			this.ilGrep.Images.SetKeyName(1, "");
			this.ilGrep.Images.SetKeyName(2, "");
			this.ilGrep.Images.SetKeyName(3, "");
			// 
			// pnlInput
			// 
			this.pnlInput.BackColor = System.Drawing.Color.Transparent;
			this.pnlInput.Controls.Add(this.txtGrep);
			this.pnlInput.Controls.Add(this.lbl);
			this.pnlInput.Controls.Add(this.cmbGrepType);
			this.pnlInput.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlInput.Location = new System.Drawing.Point(0, 0);
			this.pnlInput.Name = "pnlInput";
			this.pnlInput.Size = new System.Drawing.Size(184, 43);
			this.pnlInput.TabIndex = 0;
			// 
			// txtGrep
			// 
			this.txtGrep.Location = new System.Drawing.Point(48, 20);
			this.txtGrep.Name = "txtGrep";
			this.txtGrep.Size = new System.Drawing.Size(136, 19);
			this.txtGrep.TabIndex = 2;
			this.txtGrep.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtGrep_KeyPress);
			// 
			// lbl
			// 
			this.lbl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lbl.Location = new System.Drawing.Point(0, 20);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(48, 23);
			this.lbl.TabIndex = 1;
			this.lbl.Text = "検索(&K)";
			this.lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmbGrepType
			// 
			this.cmbGrepType.Dock = System.Windows.Forms.DockStyle.Top;
			this.cmbGrepType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGrepType.Items.AddRange(new object[] {
															 "|←■→|　（全タブ）",
															 "←|■→|　（このタブから右）",
															 "←■|→|　（このタブより右）",
															 "←|■|→　（このタブのみ）"});
			this.cmbGrepType.Location = new System.Drawing.Point(0, 0);
			this.cmbGrepType.Name = "cmbGrepType";
			this.cmbGrepType.Size = new System.Drawing.Size(184, 20);
			this.cmbGrepType.TabIndex = 0;
			// 
			// pnlOutput
			// 
			this.pnlOutput.BackColor = System.Drawing.Color.Transparent;
			this.pnlOutput.Controls.Add(this.chkAnd);
			this.pnlOutput.Controls.Add(this.lblGrep);
			this.pnlOutput.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlOutput.Location = new System.Drawing.Point(0, 43);
			this.pnlOutput.Name = "pnlOutput";
			this.pnlOutput.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
			this.pnlOutput.Size = new System.Drawing.Size(184, 45);
			this.pnlOutput.TabIndex = 99;
			// 
			// chkAnd
			// 
			this.chkAnd.AutoSize = true;
			this.chkAnd.Dock = System.Windows.Forms.DockStyle.Top;
			this.chkAnd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkAnd.Location = new System.Drawing.Point(10, 5);
			this.chkAnd.Name = "chkAnd";
			this.chkAnd.Size = new System.Drawing.Size(169, 16);
			this.chkAnd.TabIndex = 100;
			this.chkAnd.Text = "全てのキーワードを含む";
			// 
			// lblGrep
			// 
			this.lblGrep.AutoSize = true;
			this.lblGrep.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblGrep.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblGrep.Location = new System.Drawing.Point(10, 28);
			this.lblGrep.Name = "lblGrep";
			this.lblGrep.Size = new System.Drawing.Size(0, 12);
			this.lblGrep.TabIndex = 99;
			this.lblGrep.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlBtn
			// 
			this.pnlBtn.BackColor = System.Drawing.Color.Transparent;
			this.pnlBtn.Controls.Add(this.tbGrep);
			this.pnlBtn.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlBtn.Location = new System.Drawing.Point(0, 88);
			this.pnlBtn.Name = "pnlBtn";
			this.pnlBtn.Size = new System.Drawing.Size(184, 26);
			this.pnlBtn.TabIndex = 99;
			// 
			// tbGrep
			// 
			this.tbGrep.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbGrep.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					  this.btnUp,
																					  this.btnDown,
																					  this.btnSearch,
																					  this.btnClear});
			this.tbGrep.ButtonSize = new System.Drawing.Size(18, 18);
			this.tbGrep.Divider = false;
			this.tbGrep.DropDownArrows = true;
			this.tbGrep.ImageList = this.ilGrep;
			this.tbGrep.Location = new System.Drawing.Point(0, 0);
			this.tbGrep.Name = "tbGrep";
			this.tbGrep.ShowToolTips = true;
			this.tbGrep.Size = new System.Drawing.Size(184, 28);
			this.tbGrep.TabIndex = 99;
			this.tbGrep.Wrappable = false;
			this.tbGrep.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbGrep_ButtonClick);
			// 
			// btnUp
			// 
			this.btnUp.ImageIndex = 0;
			this.btnUp.Name = "btnUp";
			this.btnUp.Tag = "up";
			this.btnUp.ToolTipText = "上の結果に移動";
			// 
			// btnDown
			// 
			this.btnDown.ImageIndex = 1;
			this.btnDown.Name = "btnDown";
			this.btnDown.Tag = "down";
			this.btnDown.ToolTipText = "下の結果に移動";
			// 
			// btnSearch
			// 
			this.btnSearch.ImageIndex = 2;
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Tag = "start";
			this.btnSearch.ToolTipText = "検索開始";
			// 
			// btnClear
			// 
			this.btnClear.ImageIndex = 3;
			this.btnClear.Name = "btnClear";
			this.btnClear.Tag = "clear";
			this.btnClear.ToolTipText = "結果をクリア";
			// 
			// pnlList
			// 
			this.pnlList.BackColor = System.Drawing.Color.Transparent;
			this.pnlList.Controls.Add(this.lvGrep);
			this.pnlList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlList.Location = new System.Drawing.Point(0, 114);
			this.pnlList.Name = "pnlList";
			this.pnlList.Size = new System.Drawing.Size(184, 142);
			this.pnlList.TabIndex = 1;
			// 
			// lvGrep
			// 
			this.lvGrep.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvGrep.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.colSort,
																					 this.col});
			this.lvGrep.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvGrep.FullRowSelect = true;
			this.lvGrep.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvGrep.HideSelection = false;
			this.lvGrep.Location = new System.Drawing.Point(0, 0);
			this.lvGrep.MultiSelect = false;
			this.lvGrep.Name = "lvGrep";
			this.lvGrep.Size = new System.Drawing.Size(184, 142);
			this.lvGrep.TabIndex = 0;
			this.lvGrep.UseCompatibleStateImageBehavior = false;
			this.lvGrep.View = System.Windows.Forms.View.Details;
			this.lvGrep.Resize += new System.EventHandler(this.lvGrep_Resize);
			this.lvGrep.SelectedIndexChanged += new System.EventHandler(this.lvGrep_SelectedIndexChanged);
			this.lvGrep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvGrep_MouseMove);
			this.lvGrep.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lvGrep_KeyPress);
			// 
			// colSort
			// 
			this.colSort.Text = "";
			// 
			// LinkGrepbar
			// 
			this.Controls.Add(this.pnlList);
			this.Controls.Add(this.pnlBtn);
			this.Controls.Add(this.pnlOutput);
			this.Controls.Add(this.pnlInput);
			this.Name = "LinkGrepbar";
			this.Size = new System.Drawing.Size(184, 256);
			this.VisibleChanged += new System.EventHandler(this.LinkGrepbar_VisibleChanged);
			this.Resize += new System.EventHandler(this.LinkGrepbar_Resize);
			this.pnlInput.ResumeLayout(false);
			this.pnlInput.PerformLayout();
			this.pnlOutput.ResumeLayout(false);
			this.pnlOutput.PerformLayout();
			this.pnlBtn.ResumeLayout(false);
			this.pnlBtn.PerformLayout();
			this.pnlList.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);
			// Paints the themed rebar background over the default one so the transparent panels
			// blend with it.
			VisualStyleAPI.DrawRebarBackground(this.Handle,pevent.Graphics,this.ClientRectangle,VisualStyleAPI.ThemeRebarParts.RP_BACKGROUND);
		}

		public override void OnLoad()
		{
			//
			// 保存された情報を取得
			//
			string folder = GetConfigPath() + @"\" + "LinkGrepbar.ini";

			int select = GetProfileInt("Setting", "GrepType", 0, folder);
			// A stored index outside the combo's item range would make the SelectedIndex
			// assignment throw, so it falls back to 0; for example, a stored 7 against 4 items
			// becomes 0.
			if (select < 0 || cmbGrepType.Items.Count <= select)
			{
				select = 0;
			}
			cmbGrepType.SelectedIndex = select;
			txtGrep.Text = GetProfileString("Setting", "LastKeyword",folder);

			int andsearch = GetProfileInt("Setting", "AndSearch", 0, folder);
			// Any nonzero stored value turns AND mode on, matching the "1"/"0" written by
			// OnClosing.
			this.chkAnd.Checked = (0 != andsearch) ? true : false;
		}

		public override void OnClosing()
		{
			//
			// 情報を保存
			//
			string folder = GetConfigPath() + @"\" + "LinkGrepbar.ini";

			// These keys match the ones OnLoad reads back.
			WriteProfileString("Setting", "GrepType", cmbGrepType.SelectedIndex.ToString(), folder);
			WriteProfileString("Setting", "LastKeyword", txtGrep.Text, folder);
			if (chkAnd.Checked)
			{
				WriteProfileString("Setting", "AndSearch", "1", folder);
			}
			else
			{
				WriteProfileString("Setting", "AndSearch", "0", folder);
			}
		}

		public override bool SetFocus()
		{
			txtGrep.Focus();
			txtGrep.SelectAll();
			return true;
		}

		public override void Clear()
		{
			lblGrep.Text = "";
			lvGrep.Items.Clear();
		}

		/// <summary>
		/// Clear only empties the list and label; this also removes the page highlights in every
		/// tab that had a hit.
		/// </summary>
		private void ClearGrep()
		{
			Clear();

			for(int ii=0;ii<_grepedList.Count;ii++)
			{
				string tabID = _grepedList[ii] as string;
				ClearHighlight(tabID);
			}
		}

		private void tbGrep_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches on the Tag strings set in InitializeComponent.
			switch(e.Button.Tag.ToString())
			{
				case "up":
					// With MultiSelect off, selecting an item deselects the previous one, and the
					// selection change fires lvGrep_SelectedIndexChanged, which jumps to that hit.
					// With nothing selected, the first item is chosen; at the top, nothing
					// happens.
					if (0 == lvGrep.Items.Count)
					{
						return;
					}
					else if (0 == lvGrep.SelectedIndices.Count)
					{
						lvGrep.Items[0].Selected = true;
						return;
					}
					else if(0 == lvGrep.SelectedIndices[0])
					{
						return;
					}
					else
					{
						ListViewItem item = lvGrep.Items[lvGrep.SelectedIndices[0]-1];
						item.Selected = true;
						item.EnsureVisible();
					}
					break;
				case "down":
					if (0 == lvGrep.Items.Count)
					{
						return;
					}
					else if (0 == lvGrep.SelectedIndices.Count)
					{
						lvGrep.Items[0].Selected = true;
						return;
					}
					else if((lvGrep.Items.Count-1) == lvGrep.SelectedIndices[0])
					{
						return;
					}
					else
					{
						ListViewItem item = lvGrep.Items[lvGrep.SelectedIndices[0]+1];
						item.Selected = true;
						item.EnsureVisible();
					}
					break;
				case "start":
					GrepStart();
					break;
				case "clear":
					ClearGrep();
					break;
			}
		}

		private void txtGrep_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ('\r' == e.KeyChar)
			{
				// GrepStart returns false only for an empty keyword, so Enter stays unhandled in
				// that case.
				e.Handled = GrepStart();
			}
		}

		private bool GrepStart()
		{
			int tabCnt = GetTabCount();
			int activeIndex = GetActiveTabIndex();
			int startIndex = 0;
			int endIndex = 0;
			// With 5 tabs and the active tab at 2, the ranges are: case 0 → 0..4, case 1 → 2..4,
			// case 2 → 3..4, case 3 → 2..2. Any other index leaves both ends at 0, so only the
			// first tab is searched.
			switch (cmbGrepType.SelectedIndex)
			{
				case 0:
					startIndex = 0;
					endIndex = tabCnt-1;
					break;
				case 1:
					startIndex = activeIndex;
					endIndex = tabCnt-1;
					break;
				case 2:
					startIndex = activeIndex+1;
					endIndex = tabCnt-1;
					// The active tab is the last one, so the range is empty. The label says so and
					// the earlier results stay listed.
					if (startIndex > endIndex)
					{
						lblGrep.Text = "該当無し";
						return true;
					}
					break;
				case 3:
					startIndex = endIndex = activeIndex;
					break;
			}

			string keyword = txtGrep.Text.Trim();
			if (keyword.Length == 0)
			{
				return false;
			}

			// Old hits and their highlights are removed before a new search adds its own.
			if (0 < lvGrep.Items.Count)
			{
				ClearGrep();
			}

			int cnt = 0;
			lvGrep.BeginUpdate();
			// Ascending sort runs on the first-column key, which orders rows by tab, then frame
			// path, then link position.
			lvGrep.Sorting = SortOrder.Ascending;
			for(int ii=startIndex;ii<=endIndex;ii++)
			{
				// The running count is passed through each call so the span ids stay unique across
				// tabs.
				cnt = Grep(keyword, ii, cnt);
			}
			lvGrep.EndUpdate();
			if (0 < cnt)
			{
				this.lblGrep.Text = cnt.ToString() + " 件見つかりました";
				// Selecting the first row also jumps to it through SelectedIndexChanged.
				lvGrep.Items[0].Selected = true;
				lvGrep.Focus();
			}
			else
			{
				this.lblGrep.Text = "該当無し";
			}
			return true;
		}

		private int Grep(string keyword, int tabIndex, int cnt)
		{
			IHTMLDocument2 doc = GetTabDocument(tabIndex) as IHTMLDocument2;
			if (null == doc)
			{
				return cnt;
			}
			string tabID = GetTabID(tabIndex);

			//
			// 選択状態クリア
			//
			ClearSelection(tabIndex);

			// Both keywords and link text are lowercased, so matching ignores case.
			string[] list = SplitKeyword(keyword.ToLower());
			if (null == list)
			{
				return 0;
			}

			GrepFrame(doc, ref cnt, list, "", tabIndex, tabID);

			return cnt;
		}

		/// <summary>
		/// Recursive: checks one document's anchors, then each of its frames, appending the frame's
		/// index to frameInfo.
		/// </summary>
		private void GrepFrame(IHTMLDocument2 doc, ref int cnt, string[] keyList, string frameInfo, int tabIndex, string tabID)
		{
			if (null == doc)
			{
				return;
			}

			int ii = 0;
			foreach (IHTMLElement element in doc.links)
			{
				// The link index counts every entry in doc.links, including skipped ones, so it
				// reflects position in the document.
				int linkIndex = ii++;
				if (element.tagName == "A")
				{
					HTMLAnchorElement anchor = element as HTMLAnchorElement;
					if (null != anchor)
					{
						string title = anchor.innerText;
						string view = anchor.href;
						if (null == title)
						{
							continue;
						}
						if ("" == title)
						{
							continue;
						}
						title = title.ToLower();

						bool grepHit = false;
						if(chkAnd.Checked)
						{
							// Every plain keyword must occur and every "-" keyword must be absent.
							// With {"news","-sports"}, "news today" is a hit and "sports news" is
							// not. With an empty list, andHit stays false, so nothing is a hit.
							bool andHit = false;
							for(int jj=0;jj<keyList.Length;jj++)
							{
								if (keyList[jj].StartsWith("-"))
								{
									andHit = (0 <= title.IndexOf(keyList[jj].Substring(1)))?false:true;
									if (!andHit)
									{
										break;
									}
								}
								else
								{
									andHit = (0 > title.IndexOf(keyList[jj]))?false:true;
									if (!andHit)
									{
										break;
									}
								}

							}
							grepHit = (!andHit)?false:true;
						}
						else
						{
							// OR mode: any keyword occurring is a hit. A leading "-" gets no
							// special meaning here and is searched literally.
							for(int jj=0;jj<keyList.Length;jj++)
							{
								if (0 <= title.IndexOf(keyList[jj]))
								{
									grepHit = true;
									break;
								}
							}
						}

						if (grepHit)
						{
							try
							{
								// Wraps the anchor's content in a span whose id ends in the hit
								// number, which is how FrameSearch finds it later. If the wrap
								// fails, the hit is still listed.
								anchor.innerHTML = "<span name='fubHighlight' id='fubGrep" + cnt.ToString() + "' style='background-color:#ffff66; color:black;'>" + anchor.innerHTML + "</span>";
							}
							catch
							{}
							if (null != view)
							{
								if (!view.StartsWith("file://"))
								{
									view = null;
								}
							}
							// Only the first two columns are shown; the rest hold data. For
							// example, tab 1, frame path "0 2 ", link 15 gives the key "0001:" +
							// "0 2 " padded to 30 + ":000015".
							this.lvGrep.Items.Add(new ListViewItem(new string[]{tabIndex.ToString("0000")+":"+frameInfo.PadRight(30,' ')+":"+linkIndex.ToString("000000"),anchor.innerText, tabID, frameInfo, cnt.ToString(),view }));
							_grepedList.Add(tabID);
							cnt++;
						}
					}
				}
			}

			int framecnt = 0;
			// Frames are fetched by index until none is returned, so a third frame inside the
			// first frame gets the path "0 2 ".
			while(true)
			{
				// フレーム情報
				IHTMLDocument2 frameDoc = GetFrameDocument(doc,framecnt) as IHTMLDocument2;
				if (null == frameDoc)
				{
					break;
				}

				GrepFrame(frameDoc, ref cnt, keyList, frameInfo + framecnt.ToString() + " ", tabIndex, tabID);
				framecnt++;
			}
		}

		private void FrameSearch(string frameInfo, string no)
		{
			try
			{
				// Reads the current tab's document, so the caller has to activate the hit's tab
				// first.
				IHTMLDocument2 doc = GetTabDocument() as IHTMLDocument2;
				if (null != frameInfo &&
					"" != frameInfo)
				{
					// Walks the stored frame path one index at a time down to the frame that holds
					// the span.
					string[] frameIndex = frameInfo.Trim().Split(' ');
					foreach(string index in frameIndex)
					{
						int framecnt = System.Convert.ToInt32(index);
						doc = GetFrameDocument(doc,framecnt) as IHTMLDocument2;
					}
				}
				if (null == doc)
				{
					return;
				}

				// Finds the highlight span by id and selects the text range covering it. Any
				// failure, for example when the page has changed since the search, is ignored.
				IHTMLElement element = (IHTMLElement)doc.all.item("fubGrep" + no,0);
				IHTMLBodyElement bodyElm = (IHTMLBodyElement)doc.body;
				IHTMLTxtRange range = bodyElm.createTextRange();
				range.moveToElementText(element);
				this.SelectRange(doc,range);
			}
			catch
			{}
		}

		private void lvGrep_Resize(object sender, System.EventArgs e)
		{
			if (1 < lvGrep.Columns.Count)
			{
				if (0 < lvGrep.ClientSize.Width)
				{
					// Column 0 holds only the sort key, so it is hidden and column 1 fills the
					// width.
					lvGrep.Columns[0].Width = 0;
					lvGrep.Columns[1].Width = lvGrep.ClientSize.Width;
				}
			}
		}

		private void lvGrep_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(0 == lvGrep.SelectedItems.Count)
			{
				return;
			}

			//
			// タブの表示位置を変更
			//
			string id = lvGrep.SelectedItems[0].SubItems[2].Text;
			// The tab is activated before FrameSearch because FrameSearch reads the active tab's
			// document.
			SetActiveTab(id);
			FrameSearch(lvGrep.SelectedItems[0].SubItems[3].Text,lvGrep.SelectedItems[0].SubItems[4].Text);
		}

		private void LinkGrepbar_VisibleChanged(object sender, System.EventArgs e)
		{
			if (base.Visible)
			{
				//
				// アクティブにフォーカスを
				//
				txtGrep.Focus();
			}
		}

		private void txtGrep_GotFocus(object sender, System.EventArgs e)
		{
			txtGrep.SelectAll();
		}

		private void txtGrep_DoubleClick(object sender, System.EventArgs e)
		{
			txtGrep.SelectAll();
		}

		private void lvGrep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (MouseButtons.Left == e.Button)
			{
				if (1 != lvGrep.SelectedItems.Count)
				{
					return;
				}

				string url = lvGrep.SelectedItems[0].SubItems[lvGrep.SelectedItems[0].SubItems.Count-1].Text;

				if (null == url)
				{
					return;
				}
				if (url.StartsWith("file:///"))
				{
					url = url.Substring(8);
				}
				if (url.StartsWith("file://"))
				{
					url = url.Substring(7);
				}
				url = url.Replace('/','\\');
				if (!File.Exists(url))
				{
					return;
				}
				DataObject data = new DataObject();
				data.SetData(DataFormats.FileDrop,new string[]{url});
				DoDragDrop(data,DragDropEffects.Copy);
			}
		}

		private void lvGrep_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ('\r' == e.KeyChar)
			{
				if (1 != lvGrep.SelectedItems.Count)
				{
					return;
				}

				string url = lvGrep.SelectedItems[0].SubItems[lvGrep.SelectedItems[0].SubItems.Count-1].Text;

				if (null == url)
				{
					return;
				}
				if (url.StartsWith("file:///"))
				{
					url = url.Substring(8);
				}
				if (url.StartsWith("file://"))
				{
					url = url.Substring(7);
				}
				url = url.Replace('/','\\');
				if (!File.Exists(url))
				{
					return;
				}
				try
				{
					// Opens the file with its associated program; Handled is set only when this
					// succeeds.
					Process.Start(url);
					e.Handled = true;
				}
				catch
				{}
			}
		}

		private void LinkGrepbar_Resize(object sender, System.EventArgs e)
		{
			// Lays out the input panel by hand. With a combo height of 20, textbox 19 and label
			// 23, the panel is 39 high and the label top is 20 + (39-20-23)/2 = 18.
			pnlInput.Height = cmbGrepType.Height + txtGrep.Height;
			txtGrep.Left = lbl.Width;
			txtGrep.Width = pnlInput.ClientSize.Width - lbl.Width;
			txtGrep.Top = cmbGrepType.Height;
			lbl.Top = cmbGrepType.Height + (pnlInput.Height - cmbGrepType.Height-lbl.Height)/2;
		}
	}
}
