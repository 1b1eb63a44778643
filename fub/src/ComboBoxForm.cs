/*
 * A reusable input dialog with a caption, a message and an editable drop-down list, exposed as one
 * shared Instance. SetText fills the caption, message and starting text. Reading InputText
 * afterwards returns the trimmed entry and moves it to the top of the list, so earlier entries
 * stay available on later uses. OK and Cancel are the form's AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	public class ComboboxForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Created once at type initialization; because the same form is reused, the list history
		/// built by InputText persists between uses.
		/// </summary>
		public static readonly ComboboxForm Instance = new ComboboxForm();

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ComboBox cmbInput;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ComboboxForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		public void SetText(string Caption, string Message, string DefaultValue){
			this.lblMessage.Text = Message;
			this.Text = Caption;
			// Clearing the selection first keeps an earlier selected item from overriding the text
			// assigned next.
			this.cmbInput.SelectedIndex = -1;
			this.cmbInput.Text = DefaultValue;
			if("" != DefaultValue){
				this.cmbInput.SelectAll();
			}
		}

		public string InputText{
			get{
				// Reading has a side effect. When Common.IsNull rejects the trimmed text, any
				// equal item is removed and the text is reinserted at index 0, so the list holds
				// no duplicates. For example, items [a, b] and input " b " give [b, a] and return
				// "b".
				string inputText = this.cmbInput.Text.Trim();
				if(!Common.IsNull(inputText)){
					// 一致する項目は除去
					if(0 <= cmbInput.Items.IndexOf(inputText)){
						cmbInput.Items.Remove(inputText);
					}
					// 入力文字列を項目の先頭に挿入
					cmbInput.Items.Insert(0, inputText);
				}
				return inputText;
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
			this.cmbInput = new System.Windows.Forms.ComboBox();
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
			// cmbInput
			// 
			this.cmbInput.Location = new System.Drawing.Point(8, 84);
			this.cmbInput.Name = "cmbInput";
			this.cmbInput.Size = new System.Drawing.Size(392, 20);
			this.cmbInput.TabIndex = 0;
			this.cmbInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbInput_KeyDown);
			// 
			// ComboboxForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 111);
			this.Controls.Add(this.cmbInput);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComboboxForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "input";
			this.VisibleChanged += new System.EventHandler(this.ComboboxForm_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

		private void ComboboxForm_VisibleChanged(object sender, System.EventArgs e)
		{
			// Runs on both showing and hiding the form.
			cmbInput.Focus();
		}

		private void cmbInput_KeyDown(object sender, KeyEventArgs e)
		{
			// ↓で候補リストを表示
			if(Keys.Up == e.KeyData || Keys.Down == e.KeyData){
				// The key is consumed only when the list is closed; while it is open, Up and Down
				// still move through the items.
				if(!cmbInput.DroppedDown){
					cmbInput.Focus();
					cmbInput.DroppedDown = true;
					e.Handled = true;
				}
			}
		}
	}
}
