using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// URLとファイル（スタイルシート／実行するアプリケーション）の組を入力するダイアログ。
	/// </summary>
	public class FilePathForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// 何のファイルを指定するか。
		/// </summary>
		public enum DisplayType
		{
			StyleSheet,
			ExecApp,
		}

		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FilePathForm()
		{
			InitializeComponent();
		}

		public DisplayType DisplayMode
		{
			set
			{
				// Any value other than ExecApp gets the style-sheet texts, matching the designer
				// defaults.
				if (DisplayType.ExecApp == value)
				{
					this.Text = "アプリケーションの実行";
					this.lblPath.Text = "コマンドライン(&C)";
					this.dlgOpen.Filter = "アプリケーション (*.exe)|*.exe|すべてのファイル (*.*)|*.*";
				}
				else
				{
					this.Text = "ユーザースタイルシート";
					this.lblPath.Text = "スタイルシート(&S)";
					this.dlgOpen.Filter = "スタイルシート (*.css)|*.css|すべてのファイル (*.*)|*.*";
				}
			}
		}

		/// <summary>
		/// 対象URL。
		/// </summary>
		public string InputText
		{
			// Whitespace is trimmed on read, not on write.
			get { return this.txtURL.Text.Trim(); }
			set { this.txtURL.Text = value; }
		}

		/// <summary>
		/// ファイルのパス（コマンドライン）。
		/// </summary>
		public string InputPath
		{
			get { return this.txtPath.Text.Trim(); }
			set { this.txtPath.Text = value; }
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
			this.lblURL = new System.Windows.Forms.Label();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.lblPath = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// lblURL
			// 
			this.lblURL.Location = new System.Drawing.Point(8, 12);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(88, 16);
			this.lblURL.TabIndex = 0;
			this.lblURL.Text = "URL(&U)";
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(104, 8);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(296, 19);
			this.txtURL.TabIndex = 1;
			// 
			// lblPath
			// 
			this.lblPath.Location = new System.Drawing.Point(8, 40);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(88, 16);
			this.lblPath.TabIndex = 2;
			this.lblPath.Text = "スタイルシート(&S)";
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(104, 36);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(232, 19);
			this.txtPath.TabIndex = 3;
			// 
			// btnBrowse
			// 
			this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowse.Location = new System.Drawing.Point(344, 35);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(56, 22);
			this.btnBrowse.TabIndex = 4;
			this.btnBrowse.Text = "参照";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 68);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 68);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "キャンセル";
			// 
			// FilePathForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 97);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.lblPath);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.lblURL);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilePathForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ユーザースタイルシート";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// The path changes only when a file is chosen with OK.
			if (DialogResult.OK == dlgOpen.ShowDialog(this))
			{
				txtPath.Text = dlgOpen.FileName;
			}
		}
	}
}
