/*
 * A fixed dialog that tells the user one search engine is about to be added: callers put its name
 * in Message and read the two pre-checked boxes, which choose where it is added. OK and Cancel
 * close the dialog with the matching DialogResult.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace fub {
	public class AddSearchProviderForm : Form {
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private IContainer components;
		private Button btnCancel;
		private Button btnOK;
		/// <summary>
		/// Internal, so that the calling code can set the engine name shown in bold under the
		/// heading.
		/// </summary>
		internal Label Message;
		private GroupBox groupBox1;
		internal CheckBox chkDropTarget;
		internal CheckBox chkWebSearch;
		private Label label1;
	
		public AddSearchProviderForm() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}
	
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.Message = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDropTarget = new System.Windows.Forms.CheckBox();
            this.chkWebSearch = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "以下の検索エンジンを追加します。";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(262, 130);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(176, 130);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            // 
            // Message
            // 
            this.Message.AutoSize = true;
            this.Message.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Message.Location = new System.Drawing.Point(27, 33);
            this.Message.Name = "Message";
            this.Message.Size = new System.Drawing.Size(12, 12);
            this.Message.TabIndex = 1;
            this.Message.Text = "-";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkDropTarget);
            this.groupBox1.Controls.Add(this.chkWebSearch);
            this.groupBox1.Location = new System.Drawing.Point(14, 58);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(328, 66);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "追加先を選択してください";
            // 
            // chkDropTarget
            // 
            this.chkDropTarget.AutoSize = true;
            this.chkDropTarget.Checked = true;
            this.chkDropTarget.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDropTarget.Location = new System.Drawing.Point(15, 40);
            this.chkDropTarget.Name = "chkDropTarget";
            this.chkDropTarget.Size = new System.Drawing.Size(101, 16);
            this.chkDropTarget.TabIndex = 1;
            this.chkDropTarget.Text = "ドロップターゲット";
            this.chkDropTarget.UseVisualStyleBackColor = true;
            // 
            // chkWebSearch
            // 
            this.chkWebSearch.AutoSize = true;
            this.chkWebSearch.Checked = true;
            this.chkWebSearch.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWebSearch.Location = new System.Drawing.Point(15, 18);
            this.chkWebSearch.Name = "chkWebSearch";
            this.chkWebSearch.Size = new System.Drawing.Size(166, 16);
            this.chkWebSearch.TabIndex = 0;
            this.chkWebSearch.Text = "Web検索ダイアログ、検索バー";
            this.chkWebSearch.UseVisualStyleBackColor = true;
            // 
            // AddSearchProviderForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(354, 162);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Message);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddSearchProviderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "検索エンジンの追加";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
