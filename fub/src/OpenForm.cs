using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// 「開く」ダイアログ。空白で区切って複数のURLを入力できる。
	/// </summary>
	public class OpenForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtURL;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="useAutoComplete">オートコンプリート有効 true=有効 false=無効。</param>
		public OpenForm(bool useAutoComplete)
		{
			InitializeComponent();
			// Autocomplete is fixed when the form is built. A changed setting only applies to a
			// new OpenForm.
			if (useAutoComplete)
			{
				this.txtURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
				this.txtURL.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllUrl;
			}
		}

		/// <summary>
		/// 入力された文字列（前後の空白は除く）。
		/// </summary>
		public string InputText
		{
			get { return this.txtURL.Text.Trim(); }
		}

		/// <summary>
		/// 空白で区切られた複数のURL。URLが一つ以下ならnull（InputTextを使う）。
		/// </summary>
		public string[] urls
		{
			get
			{
				// The separators include the full-width space, and empty entries are dropped, so
				// runs of blanks and line breaks count as one separator.
				string[] list = this.txtURL.Text.Split(new char[]{' ', '\t', '\r', '\n', '　'}, StringSplitOptions.RemoveEmptyEntries);
				// For example, "a  b" gives two URLs. " a " gives only one, so null is returned
				// and the caller uses InputText.
				return (1 < list.Length) ? list : null;
			}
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
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(296, 44);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "開くURLを入力してください。\r\n\r\n複数のURLは空白で区切ってください";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "キャンセル";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(320, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(8, 60);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(392, 19);
			this.txtURL.TabIndex = 0;
			// 
			// OpenForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 87);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "開く";
			this.VisibleChanged += new System.EventHandler(this.OpenForm_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// 前回の入力を全選択して、そのまま上書きできるようにする。
		/// </summary>
		private void OpenForm_VisibleChanged(object sender, System.EventArgs e)
		{
			txtURL.Focus();
			txtURL.SelectAll();
		}
	}
}
