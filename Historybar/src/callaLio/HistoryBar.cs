/*
 * Shows the shell URL history in an explorer-bar panel. Reload reads the history store through
 * IUrlHistoryStg, keeps top-level entries for the chosen date range and fills lvHistory. Pressing
 * Enter in the search box copies matching items into lvSearch and swaps which list is visible. The
 * listView property returns whichever list is visible, so opening, copying, deleting and status
 * text all act on the shown list. Items carry title, URL and a sortable timestamp string as
 * subitems 0, 1 and 2. The first time the control becomes visible it loads the last 24 hours.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using callaLio;

namespace callaLio
{
	public class HistoryBar : PluginBase, IExplorerbar
	{
		/// <summary>
		/// Set on the first VisibleChanged with Visible true, so the history is read only once when
		/// the bar is first shown, not at construction.
		/// </summary>
		private bool _loaded = false;

		private bool _SearchBoxVisible = true;
		/// <summary>
		/// Item under the pointer at mouse-down; cleared by Reload so an item from an earlier fill
		/// never matches on mouse-up.
		/// </summary>
		private ListViewItem _ClickedItem;
		private System.Windows.Forms.ContextMenu cmnHistory;
		private System.Windows.Forms.MenuItem mnCopyURL;
		private System.Windows.Forms.MenuItem mnTitleCopy;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnRefresh;
		internal System.Windows.Forms.ListView lvHistory;
		private System.Windows.Forms.ColumnHeader colDate;
		private System.Windows.Forms.ColumnHeader col;
		private System.Windows.Forms.MenuItem mnOld;
		private System.Windows.Forms.MenuItem mnLast1;
		private System.Windows.Forms.MenuItem mnLast2;
		private System.Windows.Forms.MenuItem mnLast3;
		private System.Windows.Forms.MenuItem mnAll;
		private System.Windows.Forms.Panel pnlSearch;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem cmnSearchBox;
		internal System.Windows.Forms.ListView lvSearch;
		private System.Windows.Forms.ColumnHeader colDate2;
		private System.Windows.Forms.ColumnHeader col2;
		private System.Windows.Forms.MenuItem cmnDelete;
		private System.Windows.Forms.MenuItem menuItem4;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HistoryBar()
		{
			// この呼び出しはデザイナ用です。
			InitializeComponent();

			// プラグイン名を設定します。
			this.PluginName = "History";

			//イベントハンドラを追加
			this.lvHistory.Resize += new EventHandler(this.lvHistory_Resize);
			this.lvHistory.MouseDown += new MouseEventHandler(this.lvHistory_MouseDown);
			this.lvHistory.KeyPress += new KeyPressEventHandler(this.lvHistory_KeyPress);
			this.lvHistory.MouseUp += new MouseEventHandler(this.lvHistory_MouseUp);
			this.lvHistory.SelectedIndexChanged += new EventHandler(this.lvHistory_SelectedIndexChanged);

			// Both lists share the same handlers; each handler works through listView or sender,
			// so it acts on whichever list raised the event.
			this.lvSearch.Resize += new EventHandler(this.lvHistory_Resize);
			this.lvSearch.MouseDown += new MouseEventHandler(this.lvHistory_MouseDown);
			this.lvSearch.KeyPress += new KeyPressEventHandler(this.lvHistory_KeyPress);
			this.lvSearch.MouseUp += new MouseEventHandler(this.lvHistory_MouseUp);
			this.lvSearch.SelectedIndexChanged += new EventHandler(this.lvHistory_SelectedIndexChanged);
			
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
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

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.cmnHistory = new System.Windows.Forms.ContextMenu();
			this.mnRefresh = new System.Windows.Forms.MenuItem();
			this.mnOld = new System.Windows.Forms.MenuItem();
			this.mnLast1 = new System.Windows.Forms.MenuItem();
			this.mnLast2 = new System.Windows.Forms.MenuItem();
			this.mnLast3 = new System.Windows.Forms.MenuItem();
			this.mnAll = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnCopyURL = new System.Windows.Forms.MenuItem();
			this.mnTitleCopy = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.cmnDelete = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.cmnSearchBox = new System.Windows.Forms.MenuItem();
			this.lvHistory = new System.Windows.Forms.ListView();
			this.colDate = new System.Windows.Forms.ColumnHeader();
			this.col = new System.Windows.Forms.ColumnHeader();
			this.pnlSearch = new System.Windows.Forms.Panel();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.lbl = new System.Windows.Forms.Label();
			this.lvSearch = new System.Windows.Forms.ListView();
			this.colDate2 = new System.Windows.Forms.ColumnHeader();
			this.col2 = new System.Windows.Forms.ColumnHeader();
			this.pnlSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmnHistory
			// 
			this.cmnHistory.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnRefresh,
																					   this.mnOld,
																					   this.menuItem1,
																					   this.mnCopyURL,
																					   this.mnTitleCopy,
																					   this.menuItem2,
																					   this.cmnDelete,
																					   this.menuItem4,
																					   this.cmnSearchBox});
			// 
			// mnRefresh
			// 
			this.mnRefresh.Index = 0;
			this.mnRefresh.Text = "最新の状態に更新(&R)";
			this.mnRefresh.Click += new System.EventHandler(this.mnRefresh_Click);
			// 
			// mnOld
			// 
			this.mnOld.Index = 1;
			this.mnOld.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				  this.mnLast1,
																				  this.mnLast2,
																				  this.mnLast3,
																				  this.mnAll});
			this.mnOld.Text = "以前の履歴";
			// 
			// mnLast1
			// 
			this.mnLast1.Index = 0;
			this.mnLast1.Text = "最後に訪問したのが１日前";
			this.mnLast1.Click += new System.EventHandler(this.mnLast1_Click);
			// 
			// mnLast2
			// 
			this.mnLast2.Index = 1;
			this.mnLast2.Text = "最後に訪問したのが２日前";
			this.mnLast2.Click += new System.EventHandler(this.mnLast2_Click);
			// 
			// mnLast3
			// 
			this.mnLast3.Index = 2;
			this.mnLast3.Text = "最後に訪問したのが３日前";
			this.mnLast3.Click += new System.EventHandler(this.mnLast3_Click);
			// 
			// mnAll
			// 
			this.mnAll.Index = 3;
			this.mnAll.Text = "全て表示";
			this.mnAll.Click += new System.EventHandler(this.mnAll_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// mnCopyURL
			// 
			this.mnCopyURL.Index = 3;
			this.mnCopyURL.Text = "URLをコピー(&U)";
			this.mnCopyURL.Click += new System.EventHandler(this.mnCopyURL_Click);
			// 
			// mnTitleCopy
			// 
			this.mnTitleCopy.Index = 4;
			this.mnTitleCopy.Text = "タイトルとURLをコピー(&T)";
			this.mnTitleCopy.Click += new System.EventHandler(this.mnTitleCopy_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "-";
			// 
			// cmnDelete
			// 
			this.cmnDelete.Index = 6;
			this.cmnDelete.Text = "削除(&D)";
			this.cmnDelete.Click += new System.EventHandler(this.cmnDelete_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 7;
			this.menuItem4.Text = "-";
			// 
			// cmnSearchBox
			// 
			this.cmnSearchBox.Checked = true;
			this.cmnSearchBox.Index = 8;
			this.cmnSearchBox.Text = "検索ボックス(&S)";
			this.cmnSearchBox.Click += new System.EventHandler(this.cmnSearchBox_Click);
			// 
			// lvHistory
			// 
			this.lvHistory.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvHistory.AutoArrange = false;
			this.lvHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.colDate,
																						this.col});
			this.lvHistory.ContextMenu = this.cmnHistory;
			this.lvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvHistory.FullRowSelect = true;
			this.lvHistory.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvHistory.HideSelection = false;
			this.lvHistory.LabelWrap = false;
			this.lvHistory.Location = new System.Drawing.Point(0, 22);
			this.lvHistory.MultiSelect = false;
			this.lvHistory.Name = "lvHistory";
			this.lvHistory.ShowItemToolTips = true;
			this.lvHistory.Size = new System.Drawing.Size(224, 314);
			this.lvHistory.TabIndex = 1;
			this.lvHistory.UseCompatibleStateImageBehavior = false;
			this.lvHistory.View = System.Windows.Forms.View.Details;
			// 
			// colDate
			// 
			this.colDate.Text = "";
			// 
			// col
			// 
			this.col.Text = "";
			// 
			// pnlSearch
			// 
			this.pnlSearch.BackColor = System.Drawing.Color.Transparent;
			this.pnlSearch.Controls.Add(this.txtSearch);
			this.pnlSearch.Controls.Add(this.lbl);
			this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlSearch.Location = new System.Drawing.Point(0, 0);
			this.pnlSearch.Name = "pnlSearch";
			this.pnlSearch.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.pnlSearch.Size = new System.Drawing.Size(224, 22);
			this.pnlSearch.TabIndex = 0;
			this.pnlSearch.Resize += new System.EventHandler(this.pnlSearch_Resize);
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(48, 0);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(176, 19);
			this.txtSearch.TabIndex = 1;
			this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
			this.txtSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSearch_KeyPress);
			// 
			// lbl
			// 
			this.lbl.AutoSize = true;
			this.lbl.Location = new System.Drawing.Point(0, 0);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(44, 12);
			this.lbl.TabIndex = 0;
			this.lbl.Text = "検索(&K)";
			this.lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbl.Resize += new System.EventHandler(this.lbl_Resize);
			// 
			// lvSearch
			// 
			this.lvSearch.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvSearch.AutoArrange = false;
			this.lvSearch.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colDate2,
																					   this.col2});
			this.lvSearch.ContextMenu = this.cmnHistory;
			this.lvSearch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSearch.FullRowSelect = true;
			this.lvSearch.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvSearch.HideSelection = false;
			this.lvSearch.LabelWrap = false;
			this.lvSearch.Location = new System.Drawing.Point(0, 22);
			this.lvSearch.MultiSelect = false;
			this.lvSearch.Name = "lvSearch";
			this.lvSearch.ShowItemToolTips = true;
			this.lvSearch.Size = new System.Drawing.Size(224, 314);
			this.lvSearch.TabIndex = 2;
			this.lvSearch.UseCompatibleStateImageBehavior = false;
			this.lvSearch.View = System.Windows.Forms.View.Details;
			this.lvSearch.Visible = false;
			// 
			// colDate2
			// 
			this.colDate2.Text = "";
			// 
			// HistoryBar
			// 
			this.Controls.Add(this.lvHistory);
			this.Controls.Add(this.lvSearch);
			this.Controls.Add(this.pnlSearch);
			this.DoubleBuffered = true;
			this.Name = "HistoryBar";
			this.Size = new System.Drawing.Size(224, 336);
			this.VisibleChanged += new System.EventHandler(this.HistoryBar_VisibleChanged);
			this.pnlSearch.ResumeLayout(false);
			this.pnlSearch.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);

			// Draws the rebar visual-style background over the base background so the panel
			// matches the surrounding bar.
			VisualStyleAPI.DrawRebarBackground(this.Handle, pevent.Graphics, pevent.ClipRectangle, 0);
		}

		//読み込み
		public override void OnLoad()
		{
			#region INIファイル

			// Any nonzero value shows the search box; a missing key defaults to 1, so the box is
			// visible when the ini has no setting.
			SearchBoxVisible = (0 != GetProfileInt("Setting", "SearchBoxVisible", 1, (GetConfigPath() + "\\" + "Historybar.ini")));

			#endregion
		}
		//終了時
		public override void OnClosing()
		{
			#region INIファイル

			string sSearchBoxVisible = "0";
			if (SearchBoxVisible)
			{
				sSearchBoxVisible = "1";
			}
			WriteProfileString("Setting", "SearchBoxVisible", sSearchBoxVisible, (GetConfigPath() + "\\" + "Historybar.ini"));

			#endregion
		}

		public override bool SetFocus()
		{
			// Returns whether the search box took focus; when it is hidden nothing is focused and
			// false is returned.
			if (this._SearchBoxVisible)
			{
				this.txtSearch.Focus();
				this.txtSearch.SelectAll();
			}
			return this._SearchBoxVisible;
		}

		public override void Reload()
		{
			Reload(TargetDays.Today);
		}

		public bool SearchBoxVisible
		{
			get
			{
				return this._SearchBoxVisible;
			}
			set
			{
				// Same value returns early; otherwise the panel, the menu check mark and the field
				// are set together so they stay in step.
				if (this._SearchBoxVisible == value)
				{
					return;
				}

				this.pnlSearch.Visible = this.cmnSearchBox.Checked = this._SearchBoxVisible = value;
			}
		}

		#region History

		private enum TargetDays
		{
			Today = 1,
			Last1 = 2,
			Last2 = 3,
			Last3 = 4,
			All = 5
		}
		/// <summary>
		/// For Today, dtAct is now minus one day in UTC, compared to the minute against the visit
		/// time. That time is converted from FILETIME without a local-time step, so the list shows
		/// the last 24 hours. For Last1..Last3, dtAct is local midnight minus N days, and only
		/// visits whose local date equals that day are kept. All skips the date test.
		/// </summary>
		private void Reload(TargetDays Target)
		{
			ulong t;
			string sTime;
			uint i = 0;
			DateTime dtAct = DateTime.Today;
			switch (Target)
			{
				case TargetDays.Today:
					dtAct = DateTime.UtcNow.AddDays(-1);
					break;
				case TargetDays.Last1:
					dtAct = dtAct.AddDays(-1);
					break;
				case TargetDays.Last2:
					dtAct = dtAct.AddDays(-2);
					break;
				case TargetDays.Last3:
					dtAct = dtAct.AddDays(-3);
					break;
				default:
					break;
			}

			DateTime dtVisit;
			UrlHistoryClass UrlHistoryManager = new UrlHistoryClass();
			UrlHistory.IUrlHistoryStg mUrlHistoryStg  = (UrlHistory.IUrlHistoryStg)UrlHistoryManager;
			UrlHistory.STATURL pmSTATURL = new UrlHistory.STATURL();
			UrlHistory.IEnumSTATURL enumUrl;
			mUrlHistoryStg.EnumUrls(out enumUrl);
			enumUrl.SetFilter("http", UrlHistory.STATURL_QUERYFLAGS.STATURL_QUERYFLAG_TOPLEVEL);
			UrlHistory.SYSTEMTIME td = new UrlHistory.SYSTEMTIME();
			System.Runtime.InteropServices.ComTypes.FILETIME ft = new System.Runtime.InteropServices.ComTypes.FILETIME();
			
			this._ClickedItem = null;
			this.lvHistory.Visible = true;
			this.lvSearch.Visible = false;
			this.lvHistory.BeginUpdate();
			this.lvHistory.Items.Clear();
			// The sorter is set after Clear and before items are added, and BeginUpdate/EndUpdate
			// hold redraws until the whole list is filled.
			this.lvHistory.ListViewItemSorter = new ListViewItemComparer();
			this.lvHistory.Sorting = SortOrder.Descending;

			// Next returns 0 while it fetched an entry; the same STATURL object is refilled on
			// each pass.
			while (0 == enumUrl.Next(1, pmSTATURL, i))
			{
				if (Target != TargetDays.All)
				{
					if (Target == TargetDays.Today)
					{
						UrlHistory.FileTimeToSystemTime(ref pmSTATURL.ftLastVisited, ref td);
						dtVisit = new DateTime(td.wYear, td.wMonth, td.wDay, td.wHour, td.wMinute, 0);
						if (0 < dtAct.CompareTo(dtVisit))
						{
							continue;
						}
					}
					else
					{
						UrlHistory.FileTimeToLocalFileTime(ref pmSTATURL.ftLastVisited, ref ft);
						UrlHistory.FileTimeToSystemTime(ref ft, ref td);
						dtVisit = new DateTime(td.wYear, td.wMonth, td.wDay);
						if (dtAct.CompareTo(dtVisit) != 0)
						{
							continue;
						}
					}
				}

				if ((pmSTATURL.dwFlags & UrlHistory.STATURLFLAGS.STATURLFLAG_TOPLEVEL) != 0)
				{
					string Title = pmSTATURL.pwcsTitle;
					if (Title == null || "" == Title.Trim())
					{
						Title = pmSTATURL.pwcsUrl;
						int idx = Title.LastIndexOf('/');
						if (8 < idx)
						{
							Title = "..." + Title.Substring(idx);
						}
					}
					// Each half of the FILETIME is cast to uint, so negative ints become large
					// positive numbers, then padded to 10 digits. High 30000000, low 5 gives
					// "0030000000" + "0000000005". Equal-length digit strings compare in time
					// order.
					t = (uint)pmSTATURL.ftLastVisited.dwHighDateTime;
					sTime = t.ToString("0000000000");
					t = (uint)pmSTATURL.ftLastVisited.dwLowDateTime;
					sTime += t.ToString("0000000000");
					ListViewItem li = new ListViewItem(new String[] {Title, pmSTATURL.pwcsUrl, sTime});
					string URL = pmSTATURL.pwcsUrl;
					// URLs longer than 103 characters are cut to 100 plus "...", so the tooltip's
					// URL line is at most 103 characters.
					if (null != URL && 103 < URL.Length)
					{
						URL = URL.Substring(0, 100) + "...";
					}
					li.ToolTipText = Title + "\r\n" + URL;
					this.lvHistory.Items.Add(li);
				}
			}
			this.lvHistory.EndUpdate();
		}

		public ListView listView
		{
			get
			{
				if (this.lvHistory.Visible)
				{
					return this.lvHistory;
				}
				else
				{
					return this.lvSearch;
				}
			}
		}

		private void RaiseOpenURL()
		{
			// Subitem 1 holds the URL; nothing happens without a selection.
			if (this.listView.SelectedItems.Count == 0)
			{
				return;
			}

			OpenTab(this.listView.SelectedItems[0].SubItems[1].Text);
		}

		private void mnRefresh_Click(object sender, System.EventArgs e)
		{
			Reload(TargetDays.Today);
		}

		private void mnCopyURL_Click(object sender, System.EventArgs e)
		{
			if (this.listView.SelectedItems.Count == 0)
			{
				return;
			}

			// Any exception from the clipboard is ignored, so a failed copy does nothing.
			try
			{
				Clipboard.SetDataObject(this.listView.SelectedItems[0].SubItems[1].Text, true);
			}
			catch {}
		}

		private void mnTitleCopy_Click(object sender, System.EventArgs e)
		{
			if (this.listView.SelectedItems.Count == 0)
			{
				return;
			}

			try
			{
				Clipboard.SetDataObject(this.listView.SelectedItems[0].SubItems[0].Text + "\r\n" + this.listView.SelectedItems[0].SubItems[1].Text, true);
			}
			catch {}
		}

		private void HistoryBar_VisibleChanged(object sender, System.EventArgs e)
		{
			// Later visibility changes skip the reload and only move focus to the shown list.
			if (!this._loaded && this.Visible)
			{
				this._loaded = true;
				Reload(TargetDays.Today);
			}

			if (this.Visible)
			{
				this.listView.Focus();
			}
		}

		private void lvHistory_Resize(object sender, System.EventArgs e)
		{
			ListView lv = sender as ListView;
			if (0 < lv.Columns.Count)
			{
				// A zero width is skipped. Otherwise the title column takes the whole width and
				// the URL column is collapsed to 0. Subitem 2 has no column, so it is never shown.
				if (0 < lv.ClientSize.Width) 
				{
					lv.Columns[0].Width = lv.ClientSize.Width;
					lv.Columns[1].Width = 0;
				}
			}
		}

		private void lvHistory_KeyPress(object sender, KeyPressEventArgs e)
		{
			if ('\r' == e.KeyChar)
			{
				RaiseOpenURL();
				e.Handled = true;
			}
		}

		private void lvHistory_MouseDown(object sender, MouseEventArgs e)
		{
			this._ClickedItem = this.listView.GetItemAt(e.X, e.Y);
		}

		private void lvHistory_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ListViewItem li = this.listView.GetItemAt(e.X, e.Y);
				if (null == li)
				{
					return;
				}
				// Opens only when the left button is released over the same item it was pressed
				// on, so a drag from one row to another opens nothing.
				if (!object.ReferenceEquals(li, this._ClickedItem))
				{
					return;
				}
				
				RaiseOpenURL();
			}
		}

		private void mnLast1_Click(object sender, System.EventArgs e)
		{
			Reload(TargetDays.Last1);
		}

		private void mnLast2_Click(object sender, System.EventArgs e)
		{
			Reload(TargetDays.Last2);
		}

		private void mnLast3_Click(object sender, System.EventArgs e)
		{
			Reload(TargetDays.Last3);
		}

		private void mnAll_Click(object sender, System.EventArgs e)
		{
			Reload(TargetDays.All);
		}

		#endregion

		/// <summary>
		/// The status text shows the selected URL, or is cleared when nothing is selected.
		/// </summary>
		private void lvHistory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem li = null;
			if (0 < this.listView.SelectedItems.Count)
			{
				li = this.listView.SelectedItems[0];
			}
			if (null == li)
			{
				this.SetStatusText("");
				return;
			}
			this.SetStatusText(li.SubItems[1].Text);
		}

		private void txtSearch_KeyDown(object sender, KeyEventArgs e)
		{
			if (Keys.Return == e.KeyData)
			{
				e.Handled = true;
				string key = this.txtSearch.Text.Trim();
				// Blank or whitespace-only text returns to the full list without changing
				// lvSearch.
				if (null == key || "" == key)
				{
					this.lvHistory.Visible = true;
					this.lvSearch.Visible = false;
					return;
				}
				key = key.ToLower();

				this.lvSearch.Items.Clear();
				// Matching is a lower-cased substring test on title or URL. It runs only over
				// items already loaded in lvHistory, i.e. the current date range.
				for (int i = 0; i < this.lvHistory.Items.Count; i++)
				{
					if (0 <= this.lvHistory.Items[i].SubItems[0].Text.ToLower().IndexOf(key) || 
						0 <= this.lvHistory.Items[i].SubItems[1].Text.ToLower().IndexOf(key))
					{
						// Items are cloned because a ListViewItem can belong to only one ListView;
						// adding the original would fail.
						this.lvSearch.Items.Add((this.lvHistory.Items[i].Clone() as ListViewItem));
					}
				}
				this.lvSearch.Visible = true;
				this.lvHistory.Visible = false;
				if (0 < this.lvSearch.Items.Count)
				{
					this.lvSearch.Select();
				}
			}
		}

		private void txtSearch_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Swallows the Enter character that follows the KeyDown handled above, so the
			// single-line text box does not act on it.
			if ('\r' == e.KeyChar)
			{
				e.Handled = true;
			}
		}

		private void cmnSearchBox_Click(object sender, System.EventArgs e)
		{
			this.SearchBoxVisible = !this.SearchBoxVisible;
		}

		private void pnlSearch_Resize(object sender, System.EventArgs e)
		{
			// The text box fills the panel width to the right of the label, and both are centred
			// vertically. With client height 22 and a text box height of 19, its top is (22-19)/2
			// = 1.
			this.txtSearch.Left = this.lbl.Width;
			this.txtSearch.Width = this.pnlSearch.ClientSize.Width - this.lbl.Width;

			this.txtSearch.Top = (this.pnlSearch.ClientSize.Height - this.txtSearch.Height) / 2;
			this.lbl.Top = (this.pnlSearch.ClientSize.Height - this.lbl.Height) / 2;
		}

		private void lbl_Resize(object sender, System.EventArgs e)
		{
			// The label is AutoSize, so a change in its width must move and resize the text box
			// too.
			this.pnlSearch_Resize(sender, e);
		}

		private void cmnDelete_Click(object sender, System.EventArgs e)
		{
			UrlHistoryClass UrlHistoryManager = new UrlHistoryClass();
			UrlHistory.IUrlHistoryStg mUrlHistoryStg  = (UrlHistory.IUrlHistoryStg)UrlHistoryManager;

			//削除
			if (this.listView.SelectedItems.Count == 0)
			{
				return;
			}
			// The URL is removed from the history store first, then the item from the shown list.
			// In the search view that item is a clone, so lvHistory keeps its copy until the next
			// Reload.
			mUrlHistoryStg.DeleteUrl(this.listView.SelectedItems[0].SubItems[1].Text, UrlHistory.STATURLFLAGS.STATURLFLAG_ISCACHED );

			this.listView.Items.Remove(this.listView.SelectedItems[0]);
		}
	}
}
