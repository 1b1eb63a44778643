/*
 * Provides one shared search dialog where the user types a keyword and picks a search engine. The
 * caller sets SearchList and OpenKey, optionally sets Keyword, shows the form, then reads Keyword
 * and SelectedEnginesIndex. Reading Keyword also moves the trimmed keyword to the top of the combo
 * box history, which persists because the single instance is reused. KeyDown handlers deal with
 * the open key and the Up and Down keys, and the keyword box gets focus whenever visibility
 * changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// Web検索ダイアログ。
	/// </summary>
	internal sealed class WebSearchForm : System.Windows.Forms.Form
	{
		// 使用可能状態にあるインスタンス
		public static readonly WebSearchForm Instance = new WebSearchForm();

		private System.Windows.Forms.Button    btnCancel;
		private System.Windows.Forms.Button    btnOK;
		private System.Windows.Forms.Label    lbl;
		private System.Windows.Forms.ComboBox  cmbSearch;
		/// <summary>
		/// The key that confirms the dialog like the OK button; it stays Keys.None until OpenKey is
		/// set.
		/// </summary>
		private System.Windows.Forms.Keys     _openKey;

		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.Label lblEngine;
		private System.Windows.Forms.ComboBox cmbKeyword;
		
		private System.ComponentModel.Container _container = null;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		private WebSearchForm()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// リソースのクリーンアップ
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && this._container != null)
				this._container.Dispose();

			base.Dispose( disposing );
		}
		//-----

		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.lbl = new System.Windows.Forms.Label();
			this.cmbSearch = new System.Windows.Forms.ComboBox();
			this.lblKey = new System.Windows.Forms.Label();
			this.lblEngine = new System.Windows.Forms.Label();
			this.cmbKeyword = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "キャンセル";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(320, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.lbl.Location = new System.Drawing.Point(16, 16);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(240, 16);
			this.lbl.TabIndex = 5;
			this.lbl.Text = "キーワードを入力してください";
			this.cmbSearch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSearch.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.cmbSearch.Location = new System.Drawing.Point(104, 92);
			this.cmbSearch.MaxDropDownItems = 20;
			this.cmbSearch.Name = "cmbSearch";
			this.cmbSearch.Size = new System.Drawing.Size(296, 20);
			this.cmbSearch.TabIndex = 3;
			this.lblKey.Location = new System.Drawing.Point(8, 68);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(72, 16);
			this.lblKey.TabIndex = 0;
			this.lblKey.Text = "キーワード(&W)";
			this.lblEngine.Location = new System.Drawing.Point(8, 96);
			this.lblEngine.Name = "lblEngine";
			this.lblEngine.Size = new System.Drawing.Size(88, 16);
			this.lblEngine.TabIndex = 2;
			this.lblEngine.Text = "検索エンジン(&S)";
			this.cmbKeyword.AllowDrop = true;
			this.cmbKeyword.Location = new System.Drawing.Point(104, 64);
			this.cmbKeyword.MaxDropDownItems = 20;
			this.cmbKeyword.Name = "cmbKeyword";
			this.cmbKeyword.Size = new System.Drawing.Size(296, 20);
			this.cmbKeyword.TabIndex = 1;
			this.cmbKeyword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbKeyword_KeyDown);
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(408, 117);
			this.Controls.Add(this.cmbKeyword);
			this.Controls.Add(this.lblEngine);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.cmbSearch);
			this.Controls.Add(this.lbl);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WebSearchForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Web検索";
			this.VisibleChanged += new System.EventHandler(this.WebSearchForm_VisibleChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WebSearchForm_KeyDown);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// フォーム表示時のフォーカス制御。
		/// コンテナに設定しているUSerControlはFocusを取れず、
		/// 子コントロールに設定
		/// </summary>
		private void WebSearchForm_VisibleChanged(object sender, System.EventArgs e)
		{
			// Runs when the form is shown and also when it is hidden.
			this.cmbKeyword.Focus();
		}

		private void WebSearchForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is on, so the form sees keys before the focused control; pressing the
			// open key acts like clicking OK.
			if(this._openKey == e.KeyData)
			{
				e.Handled = true;
				this.btnOK.PerformClick();
			}
		}

		private void cmbKeyword_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(this._openKey == e.KeyData)
			{
				e.Handled = true;
				this.btnOK.PerformClick();
			}
			else if((Keys.Up == e.KeyData || Keys.Down == e.KeyData) && !this.cmbKeyword.DroppedDown)
			{
				// QuickSearchを押された場合にキーワード入力欄にフォーカス
				// 押されたキーでリストを開く
				this.cmbKeyword.Focus();
				// Plain Up or Down opens the keyword history when it is closed.
				this.cmbKeyword.DroppedDown = true;
				e.Handled = true;
			} else if (1 < this.cmbSearch.Items.Count && 
				(Keys.Up == e.KeyCode || Keys.Down == e.KeyCode))
			{
				// Ctrl+Up and Ctrl+Down reach this branch because the test above compares the
				// whole KeyData; the engine list opens only when it holds more than one entry and
				// is closed.
				if(e.Control && !this.cmbSearch.DroppedDown)
				{
					cmbSearch.Focus();
					cmbSearch.DroppedDown = true;
					e.Handled = true;
				}
			}
		}

		public string[] SearchList 
		{
			set
			{
				this.cmbSearch.Items.Clear();
				// value must hold at least one item because index 0 is selected next; a list with
				// a single engine is disabled.
				this.cmbSearch.Items.AddRange(value);

				// １個目を選択
				this.cmbSearch.SelectedIndex = 0;

				this.cmbSearch.Enabled = 1 < this.cmbSearch.Items.Count;
			}
		}

		public int SelectedEnginesIndex 
		{
			get 
			{
				return this.cmbSearch.SelectedIndex;
			}
			set 
			{
				this.cmbSearch.SelectedIndex = value;
			}
		}

		public Keys OpenKey 
		{
			set { this._openKey = value; }
		}

		public string Keyword 
		{
			get 
			{
				// Example: items [a, b] and text " b " give "b"; the list becomes [b, a] and "b"
				// is returned. Reading it a second time leaves the list the same.
				string strKeyword = this.cmbKeyword.Text.Trim();

				if(!Common.IsNull(strKeyword))
				{
					// 既存の検索キーワードであれば削除して
					if(0 <= this.cmbKeyword.Items.IndexOf(strKeyword))
					{
						this.cmbKeyword.Items.Remove(strKeyword);
					}
					//一番上に指定
					cmbKeyword.Items.Insert(0, strKeyword);
				}

				return strKeyword;
			}
			set 
			{
				// The selection is cleared before the text is set. Null becomes empty text, other
				// values are trimmed, and non-empty text is selected so typing replaces it.
				this.cmbKeyword.SelectedItem = null;

				if(null == value)
				{
					this.cmbKeyword.Text = "";
				}
				else
				{
					this.cmbKeyword.Text = value.Trim();
					if ("" != this.cmbKeyword.Text)
					{
						// 全選択
						this.cmbKeyword.SelectAll();
					}
				}
			}
		}
	}
}
