using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// 一行入力ダイアログ。
	/// </summary>
	public class InputForm : System.Windows.Forms.Form
	{
		// 使い回すインスタンス
		public static readonly InputForm Instance = new InputForm();

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtInput;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InputForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// The shared Instance keeps the previous text, so call this before every show. A null
		/// default shows as empty, and the text is selected so that typing replaces it.
		/// </summary>
		public void SetText(string Caption, string Message, string DefaultValue){
			this.Text = Caption;
			this.lblMessage.Text = Message;
			this.txtInput.Text = (DefaultValue == null) ? "" : DefaultValue;
			this.txtInput.SelectAll();
		}

		/// <summary>
		/// 入力された文字列（前後の空白は除く）。
		/// </summary>
		public string InputText{
			get{
				// Only leading and trailing whitespace is removed. All-blank input gives an empty
				// string.
				return this.txtInput.Text.Trim();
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
			this.txtInput = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(296, 68);
			this.lblMessage.TabIndex = 3;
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
			// txtInput
			// 
			this.txtInput.Location = new System.Drawing.Point(8, 84);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(392, 19);
			this.txtInput.TabIndex = 0;
			// 
			// InputForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 111);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "input";
			this.VisibleChanged += new System.EventHandler(this.InputForm_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void InputForm_VisibleChanged(object sender, System.EventArgs e)
		{
			txtInput.Focus();
		}
	}
}
