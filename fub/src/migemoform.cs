/*
 * A modal search dialog that filters either a favorites list or a tab list as the user types,
 * using Migemo to turn single-byte input into a regular expression. Callers call SetFavoritesList
 * and Reset() for favorites mode, or Reset(list) for tab mode, then show the shared Instance and
 * read GetResult afterwards. Each keystroke runs txtInput_TextChanged, which clears lbResult and
 * calls SetResult or SetResultFromQuerys to fill it. In tab mode with a database connection,
 * matches come from an SQLite query over stored tab documents. Changing the selection updates the
 * status panel and, in tab mode, raises TabChange.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.SQLite;

namespace fub
{
	public class MigemoForm : Form
	{
		/// <summary>
		/// The single shared dialog; its mode and lists stay set between showings until a Reset
		/// overload changes them.
		/// </summary>
		public static readonly MigemoForm Instance = new MigemoForm();
		FavoritesListItem[] _favoritesList = null;
		private List<TabListItem> _tabList;

		/// <summary>
		/// Mode flag: true means favorites are searched, false means the tab list is searched.
		/// </summary>
		bool bFavoritesSearch = true;

        /// <summary>
        /// Raised on each tab-mode selection, with the selected TabID passed as the sender rather
        /// than the form.
        /// </summary>
        public event EventHandler TabChange;
		/// <summary>
		/// Shift_JIS byte count is compared with character count to detect input made only of
		/// single-byte characters, the only input that is turned into a regex.
		/// </summary>
		private Encoding sjisEnc;

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtInput;
		private System.Windows.Forms.ListBox lbResult;
		private System.Windows.Forms.CheckBox chkLineHead;
		private System.Windows.Forms.StatusBarPanel pnlURL;
		private System.Windows.Forms.StatusBar sbURL;
		private System.ComponentModel.Container components = null;

		public MigemoForm()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();
			sjisEnc = Encoding.GetEncoding("Shift_JIS");
		}
		public void SetFavoritesList(FavoritesListItem[] list)
		{
			_favoritesList = list;
		}

        public void Reset()
        {
			bFavoritesSearch = true;
			this.Text = "お気に入りからMigemoで検索して開く";
            txtInput.Text = pnlURL.Text = "";
            chkLineHead.Enabled = true;
            lbResult.Items.Clear();
            // Favorites keep their original order and the list starts empty; tab mode instead
            // pre-fills a sorted list.
            lbResult.Sorted = false;
			ImeOff();
        }
		public void Reset(List<TabListItem> list)
		{
			bFavoritesSearch = false;
			this.Text = "タブリストからMigemoで検索";
			_tabList = list;

			txtInput.Text = pnlURL.Text = "";
			// The head-match checkbox is usable only when no database connection is configured.
			chkLineHead.Enabled = (null == Config.Instance.conn);
			lbResult.BeginUpdate();
			lbResult.Items.Clear();
			lbResult.Sorted = true;
			lbResult.Items.AddRange(_tabList.ToArray());
			lbResult.EndUpdate();
			ImeOff();
		}
        public string GetResult()
        {
			if (bFavoritesSearch)
			{
				FavoritesListItem item = lbResult.SelectedItem as FavoritesListItem;
				if (null == item)
					return null;
				return item.Path;
			}
			else
			{
				// Dropping the list makes later text changes return early until Reset(list)
				// supplies a new one.
				_tabList = null;
				TabListItem item = lbResult.SelectedItem as TabListItem;
				if (null == item)
					return null;
				return item.TabID;
			}
        }
        
		/// <summary>
		/// Appends matches to lbResult without clearing it; the caller clears first. A pattern that
		/// fails to compile, or non-single-byte input, leaves regex null, which yields no caption
		/// matches.
		/// </summary>
		private void SetResult(string query, bool bHead)
		{
			Regex regex = null;
			Match m = null;
			if (sjisEnc.GetByteCount(txtInput.Text) == txtInput.Text.Length)
			{
				try
				{
					if (bHead)
                        regex = new Regex("^" + query, RegexOptions.IgnoreCase | RegexOptions.Compiled);
					else
                        regex = new Regex(query, RegexOptions.IgnoreCase | RegexOptions.Compiled);
				}
				catch
				{
					pnlURL.Text = "";
				}
			}
			if (bFavoritesSearch)
			{
				if (regex != null)
				{
					for (int i = 0; i < _favoritesList.Length; i++)
					{
						m = regex.Match(_favoritesList[i].Caption);
						if (m.Success)
						{
							lbResult.Items.Add(_favoritesList[i]);
						}
					}
				}
			}
			else if (null == Config.Instance.conn)
			{
				if (regex != null)
				{
					for (int i = 0; i < _tabList.Count; i++)
					{
						m = regex.Match(_tabList[i].Caption);
						if (m.Success)
						{
							lbResult.Items.Add(_tabList[i]);
						}
					}
				}
			}
			else
			{
				//ドキュメントが一致するかの検索
				SQLiteCommand cmd = null;
				SQLiteDataReader sdr = null;
				try
				{
					// With a valid regex the documents are matched by REGEXP; without one,
					// including for multi-byte input, a substring LIKE on the trimmed input is
					// used.
					if (regex != null)
					{
						try
						{
                            cmd = new SQLiteCommand("SELECT id FROM TabDocument WHERE document REGEXP @query", Config.Instance.conn);
                            cmd.Parameters.AddWithValue("@query", query);
						}
						catch
						{
                            cmd = new SQLiteCommand("SELECT id FROM TabDocument WHERE document LIKE '%' || @text || '%'", Config.Instance.conn);
                            cmd.Parameters.AddWithValue("@text", txtInput.Text.Trim());
						}
					}
					else
					{
						cmd = new SQLiteCommand("SELECT id FROM TabDocument WHERE document LIKE '%' || @text || '%'", Config.Instance.conn);
						cmd.Parameters.AddWithValue("@text", txtInput.Text.Trim());
					}
					sdr = cmd.ExecuteReader();
					while (sdr.Read())
					{
                        // Each returned id is mapped to the first tab with that TabID; ids with no
                        // matching tab are skipped.
                        string tabID = sdr.GetString(0);
						for (int i = 0; i < _tabList.Count; i++)
						{
							if (_tabList[i].TabID == tabID)
							{
								lbResult.Items.Add(_tabList[i]);
								break;
							}
						}
					}
					sdr.Close();
					sdr.Dispose(); sdr = null;
					cmd.Dispose(); cmd = null;
				}
				catch (Exception ex)
				{
                    Console.WriteLine(ex.Message);
				}
				finally
				{
					if (null != sdr) 
					{
						try
						{
                            sdr.Close();
                            sdr.Dispose(); sdr = null;
						}
						catch { }
					}
					if (null != cmd) 
					{
                        try
                        {
                            cmd.Dispose(); cmd = null;        
                        }
                        catch { }
					}
				}		
			}
			// Preselecting the first hit fills the status panel through SelectedIndexChanged.
			if (0 < lbResult.Items.Count)
			{
				lbResult.SelectedIndex = 0;
			}
			else
			{
				pnlURL.Text = "";
			}
		}
		/// <summary>
		/// Keeps only items whose caption matches every query, so "abc def" lists items matching
		/// both words. A query that fails to compile filters nothing.
		/// </summary>
		private void SetResultFromQuerys(string[] querys)
		{
			Regex regex = null;
			Match m = null;
			if (bFavoritesSearch)
			{
				// Works on a copy, marking rejected entries null, so _favoritesList itself is
				// never changed.
				FavoritesListItem[] favList = new FavoritesListItem[_favoritesList.Length];
				for (int i = 0; i < _favoritesList.Length; i++)
					favList[i] = _favoritesList[i];

				for (int x = 0; x < querys.Length; x++)
				{
					try
					{
						regex = new Regex(querys[x], RegexOptions.IgnoreCase | RegexOptions.Compiled);
						if (regex != null)
						{
							for (int i = 0; i < favList.Length; i++)
							{
								if (favList[i] != null)
								{
									m = regex.Match(favList[i].Caption);
									if (!m.Success)
										favList[i] = null;
								}
							}
						}
					}
					catch{pnlURL.Text = "";}
				}
				for (int i = 0; i < favList.Length; i++)
				{
					if (favList[i] != null)
						lbResult.Items.Add(favList[i]);
				}
			}
			else
			{
				List<TabListItem> tabList = new List<TabListItem>();
				for (int i = 0; i < _tabList.Count; i++)
					tabList.Add(_tabList[i]);

				for (int x = 0; x < querys.Length; x++)
				{
					try
					{
						regex = new Regex(querys[x], RegexOptions.IgnoreCase | RegexOptions.Compiled);
						if (regex != null)
						{
							// Walks backwards so RemoveAt does not shift the entries still to be
							// checked.
							for (int i = tabList.Count - 1; 0 <= i; i--)
							{
								m = regex.Match(tabList[i].Caption);
								if (!m.Success)
									tabList.RemoveAt(i);
							}
						}
					}
					catch	{pnlURL.Text = "";}
				}
				for (int i = 0; i < tabList.Count; i++)
				{
					if (tabList[i] != null)
						lbResult.Items.Add(tabList[i]);
				}
			}
			if (0 < lbResult.Items.Count)
			{
				lbResult.SelectedIndex = 0;
			}
			else
			{
				pnlURL.Text = "";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.lbResult = new System.Windows.Forms.ListBox();
			this.chkLineHead = new System.Windows.Forms.CheckBox();
			this.pnlURL = new System.Windows.Forms.StatusBarPanel();
			this.sbURL = new System.Windows.Forms.StatusBar();
			((System.ComponentModel.ISupportInitialize)(this.pnlURL)).BeginInit();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(8, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(296, 19);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "名前を入力してください (&K)";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "キャンセル";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(320, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// txtInput
			// 
			this.txtInput.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.txtInput.Location = new System.Drawing.Point(8, 32);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(304, 19);
			this.txtInput.TabIndex = 1;
			this.txtInput.TextChanged += new System.EventHandler(this.txtInput_TextChanged);
			this.txtInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInput_KeyDown);
			// 
			// lbResult
			// 
			this.lbResult.ItemHeight = 12;
			this.lbResult.Location = new System.Drawing.Point(8, 60);
			this.lbResult.Name = "lbResult";
			this.lbResult.Size = new System.Drawing.Size(392, 136);
			this.lbResult.TabIndex = 2;
			this.lbResult.SelectedIndexChanged += new System.EventHandler(this.lbResult_SelectedIndexChanged);
			// 
			// chkLineHead
			// 
			this.chkLineHead.AutoSize = true;
			this.chkLineHead.Location = new System.Drawing.Point(288, 202);
			this.chkLineHead.Name = "chkLineHead";
			this.chkLineHead.Size = new System.Drawing.Size(112, 16);
			this.chkLineHead.TabIndex = 6;
			this.chkLineHead.Text = "前方一致検索(&H)";
			this.chkLineHead.UseVisualStyleBackColor = true;
			this.chkLineHead.CheckedChanged += new System.EventHandler(this.chkLineHead_CheckedChanged);
			// 
			// pnlURL
			// 
			this.pnlURL.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.pnlURL.Name = "pnlURL";
			this.pnlURL.Width = 411;
			// 
			// sbURL
			// 
			this.sbURL.Location = new System.Drawing.Point(0, 226);
			this.sbURL.Name = "sbURL";
			this.sbURL.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.pnlURL});
			this.sbURL.ShowPanels = true;
			this.sbURL.Size = new System.Drawing.Size(411, 22);
			this.sbURL.SizingGrip = false;
			this.sbURL.TabIndex = 5;
			// 
			// MigemoForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(411, 248);
			this.Controls.Add(this.chkLineHead);
			this.Controls.Add(this.sbURL);
			this.Controls.Add(this.lbResult);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MigemoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "お気に入りからMigemoで検索して開く";
			this.VisibleChanged += new System.EventHandler(this.MigemoForm_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.pnlURL)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		private void MigemoForm_VisibleChanged(object sender, System.EventArgs e)
		{
			this.txtInput.Focus();
			// If the saved value differs from the current one, CheckedChanged fires and re-runs
			// the filter.
			chkLineHead.Checked = Config.Instance.SaveData.MigemoLineHeadOption;
		}

		private void txtInput_TextChanged(object sender, System.EventArgs e)
		{
			if (bFavoritesSearch)
			{
				if (null == _favoritesList)
					return;
			}
			else
			{
				if (null == _tabList)
					return;
			}

			lbResult.BeginUpdate();
			// Minimum input length before searching. In favorites mode with head matching checked
			// and no '*' or leading space, it is 2. A leading '*' raises it to 4, so "*abc"
			// searches but "*ab" does not.
			int overLen = 3;
			if (bFavoritesSearch && chkLineHead.Checked && !txtInput.Text.StartsWith("*") && !txtInput.Text.StartsWith(" "))
				overLen--;
			else if(txtInput.Text.StartsWith("*"))
				overLen++;
			if (overLen <= txtInput.Text.Length)
			{
				lbResult.Items.Clear();
				if (null == Config.Instance.migemo)
				{
					SetResult(txtInput.Text, false);
				}
				else if (sjisEnc.GetByteCount(txtInput.Text) == txtInput.Text.Length)
				{
					// A '*' prefix forces an unanchored match; the asterisks are trimmed from both
					// ends before the Migemo query.
					if (txtInput.Text.StartsWith("*"))
					{
						SetResult(Config.Instance.migemo.Query(txtInput.Text.Trim(new char[]{'*'})), false);
					}
					else if(((chkLineHead.Checked && 0 > txtInput.Text.Trim().IndexOf(' ')) || txtInput.Text.StartsWith(" ")))
					{
						// Head-anchored when head matching is checked and the trimmed text has no
						// space, or whenever the text begins with a space.
						SetResult(Config.Instance.migemo.Query(txtInput.Text.Trim()), true);
					}
					else
					{
						// Space-separated words become one Migemo query each, combined with AND in
						// SetResultFromQuerys; a single word is queried untrimmed.
						string[] h = txtInput.Text.Trim().Split(' ');
						if (1 == h.Length)
						{
							SetResult(Config.Instance.migemo.Query(txtInput.Text), false);
						}
						else
						{
							string[] querys = new string[h.Length];
							for (int i = 0; i < h.Length; i++)
							{
								//配列サイズ分、検索を行った結果「Migemoでの'&'」にてマッチングした結果が取得できる
								querys[i] = Config.Instance.migemo.Query(h[i]);
							}
							SetResultFromQuerys(querys);
						}
					}
				}
				else
				{
					// Multi-byte text is passed unchanged; SetResult builds no regex for it, so
					// only the database LIKE search can find matches.
					SetResult(txtInput.Text, false);
				}
			}
			else if (bFavoritesSearch)
			{
				lbResult.Items.Clear();
				pnlURL.Text = "";
			}
			else
			{
				// Below the minimum length, tab mode shows the full tab list again, refilling only
				// if the list holds fewer items than the tab list.
				if (_tabList.Count > lbResult.Items.Count)
				{
					lbResult.BeginUpdate();
					lbResult.Items.Clear();
					lbResult.Items.AddRange(_tabList.ToArray());
					lbResult.EndUpdate();
				}
			}
			lbResult.EndUpdate();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = (keyData & Keys.KeyCode);

			// The first Escape in a non-empty input box clears the search; otherwise Escape closes
			// the dialog through Cancel. Returning true stops further processing of the key.
			if (Keys.Escape == key)
			{
				if (txtInput.Focused && "" != txtInput.Text)
				{
					txtInput.Text = pnlURL.Text = "";
					if (bFavoritesSearch)
					{
						lbResult.Items.Clear();
					}
					else
					{
						lbResult.BeginUpdate();
						lbResult.Items.Clear();
						lbResult.Items.AddRange(_tabList.ToArray());
						lbResult.EndUpdate();
					}
					return true;//DoDefaultを呼ばないなら trueでイベントの処理は終了
				}
				else
				{
					btnCancel.PerformClick();
					return true;//DoDefaultを呼ばないなら trueでイベントの処理は終了
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		private void lbResult_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (bFavoritesSearch)
			{
				FavoritesListItem item = lbResult.SelectedItem as FavoritesListItem;
				if (null == item)
				{
					pnlURL.Text = "";
					return;
				}
				// Shortcut files show a fixed label; other favorite files have a URL read from
				// them for display.
				if (item.Path.ToLower().EndsWith(".lnk"))
					pnlURL.Text = "ショートカット";
				else
					pnlURL.Text = Common.GetUrlFromFile(item.Path);
			}
			else
			{
				TabListItem item = lbResult.SelectedItem as TabListItem;
				if (null == item)
				{
					pnlURL.Text = "";
					return;
				}
				pnlURL.Text = item.URL;
				if (null != TabChange)
				{
					TabChange(item.TabID, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Up/Down keys move the list selection while focus stays in the text box, stopping at
		/// either end; they are consumed only when the list has more than one item.
		/// </summary>
		private void txtInput_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (Keys.Up == e.KeyData || Keys.Down == e.KeyData)
			{
				if (1 < lbResult.Items.Count)
				{
					switch(e.KeyData)
					{
					case Keys.Down:
						if (lbResult.SelectedIndex < lbResult.Items.Count - 1)
						{
							lbResult.SelectedIndex++;
						}
						break;
					case Keys.Up:
						if (0 < lbResult.SelectedIndex)
						{
							lbResult.SelectedIndex--;
						}
						break;
					}						
					e.Handled = true;
				}
			}
		}
        private void ImeOff()
        {
			if (!Config.Instance.AddressBarOption.AutoIMEOff)
				return;
            // Favorites mode disables the IME entirely, while tab mode only switches it off so the
            // user can turn it back on.
            if (bFavoritesSearch)//お気に入りのみお気に入り表示の状態で抑止する
                txtInput.ImeMode = ImeMode.Disable;
            else
                txtInput.ImeMode = ImeMode.Off;
            // The input context is released after closing the IME so the handle is not kept.
            IntPtr hImc = Win32API.ImmGetContext(txtInput.Handle);
            Win32API.ImmSetOpenStatus(hImc, false);
            Win32API.ImmReleaseContext(txtInput.Handle, hImc);
        }

        /// <summary>
        /// Saves the option, returns focus to the input and re-runs the filter with the new
        /// setting.
        /// </summary>
        private void chkLineHead_CheckedChanged(object sender, EventArgs e)
        {
            Config.Instance.SaveData.MigemoLineHeadOption = chkLineHead.Checked;
            txtInput.Focus();
            txtInput_TextChanged(null, EventArgs.Empty);
        }

    }
	public class FavoritesListItem
	{
		public string Caption;
		public string Path;
		public FavoritesListItem(string Caption, string Path)
		{
			this.Caption = Caption;
			this.Path = Path;
		}
		/// <summary>
		/// The list box displays and sorts items by this caption.
		/// </summary>
		public override string ToString()
		{
			return this.Caption;
		}
	}
	public class TabListItem
	{
		public string Caption;
		public string URL;
		public string TabID;
		public TabListItem(string Caption, string URL, string TabID)
		{
			this.Caption = Caption;
			this.URL = URL;
			this.TabID = TabID;
		}
		/// <summary>
		/// Sorted tab lists are ordered by this caption.
		/// </summary>
		public override string ToString()
		{
			return this.Caption;
		}
	}
}
