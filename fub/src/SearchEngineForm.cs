using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// 検索エンジン一つの追加・編集ダイアログ。
	/// 呼び出し側がコントロールを直接読み書きする。
	/// </summary>
	public class SearchEngineForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.Label lblEncode;
		private System.Windows.Forms.Label lblHint;
		/// <summary>
		/// The caller fills and reads the name and URL directly; this form does no checking of its
		/// own.
		/// </summary>
		public System.Windows.Forms.TextBox txtName;
		public System.Windows.Forms.TextBox txtURL;
		// 先頭は「（なし）」、以降は大文字のエンコード名
		public System.Windows.Forms.ComboBox cmbEncode;
		/// <summary>
		/// OK and Cancel close the dialog through DialogResult. Enter and Esc reach them as
		/// AcceptButton and CancelButton.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchEngineForm()
		{
			InitializeComponent();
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
			this.lblName = new System.Windows.Forms.Label();
			this.lblURL = new System.Windows.Forms.Label();
			this.lblEncode = new System.Windows.Forms.Label();
			this.lblHint = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.cmbEncode = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(80, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "名前(&N)";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(96, 8);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(304, 19);
			this.txtName.TabIndex = 1;
			// 
			// lblURL
			// 
			this.lblURL.Location = new System.Drawing.Point(8, 40);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(80, 16);
			this.lblURL.TabIndex = 2;
			this.lblURL.Text = "URL(&U)";
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(96, 36);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(304, 19);
			this.txtURL.TabIndex = 3;
			// 
			// lblHint
			// 
			this.lblHint.Location = new System.Drawing.Point(96, 60);
			this.lblHint.Name = "lblHint";
			this.lblHint.Size = new System.Drawing.Size(304, 28);
			this.lblHint.TabIndex = 4;
			this.lblHint.Text = "{searchTerms} がキーワードに置き換わります（無ければ末尾に付きます）\r\n$URL は表示中のページのURLになります";
			// 
			// lblEncode
			// 
			this.lblEncode.Location = new System.Drawing.Point(8, 96);
			this.lblEncode.Name = "lblEncode";
			this.lblEncode.Size = new System.Drawing.Size(80, 16);
			this.lblEncode.TabIndex = 5;
			this.lblEncode.Text = "エンコード(&E)";
			// 
			// cmbEncode
			// 
			this.cmbEncode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbEncode.Items.AddRange(new object[] {
			"（なし）",
			"UTF-8",
			"SHIFT_JIS",
			"EUC-JP",
			"ISO-2022-JP"});
			this.cmbEncode.Location = new System.Drawing.Point(96, 92);
			this.cmbEncode.Name = "cmbEncode";
			this.cmbEncode.Size = new System.Drawing.Size(136, 20);
			this.cmbEncode.TabIndex = 6;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 124);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 124);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "キャンセル";
			// 
			// SearchEngineForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 153);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cmbEncode);
			this.Controls.Add(this.lblEncode);
			this.Controls.Add(this.lblHint);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.lblURL);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchEngineForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "検索エンジン";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
