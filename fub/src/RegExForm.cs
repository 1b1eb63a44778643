using System;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// URL置換の正規表現と置換後の文字列を入力するダイアログ。
	/// 置換後の &lt;n&gt; は n 番目のグループに置き換わる。
	/// </summary>
	public class RegExForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMatch;
		private System.Windows.Forms.TextBox txtMatch;
		private System.Windows.Forms.Label lblReplace;
		private System.Windows.Forms.TextBox txtReplace;
		private System.Windows.Forms.Label lblTargetURL;
		public System.Windows.Forms.TextBox txtTargetURL;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.TextBox txtResult;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RegExForm()
		{
			InitializeComponent();
		}

		public string MatchText
		{
			get { return this.txtMatch.Text; }
			set { this.txtMatch.Text = value; }
		}

		public string ReplaceText
		{
			get { return this.txtReplace.Text; }
			set { this.txtReplace.Text = value; }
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
			this.lblMatch = new System.Windows.Forms.Label();
			this.txtMatch = new System.Windows.Forms.TextBox();
			this.lblReplace = new System.Windows.Forms.Label();
			this.txtReplace = new System.Windows.Forms.TextBox();
			this.lblTargetURL = new System.Windows.Forms.Label();
			this.txtTargetURL = new System.Windows.Forms.TextBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.txtResult = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMatch
			// 
			this.lblMatch.Location = new System.Drawing.Point(8, 12);
			this.lblMatch.Name = "lblMatch";
			this.lblMatch.Size = new System.Drawing.Size(88, 16);
			this.lblMatch.TabIndex = 0;
			this.lblMatch.Text = "正規表現(&R)";
			// 
			// txtMatch
			// 
			this.txtMatch.Location = new System.Drawing.Point(104, 8);
			this.txtMatch.Name = "txtMatch";
			this.txtMatch.Size = new System.Drawing.Size(296, 19);
			this.txtMatch.TabIndex = 1;
			// 
			// lblReplace
			// 
			this.lblReplace.Location = new System.Drawing.Point(8, 40);
			this.lblReplace.Name = "lblReplace";
			this.lblReplace.Size = new System.Drawing.Size(88, 16);
			this.lblReplace.TabIndex = 2;
			this.lblReplace.Text = "置換後(&P)";
			// 
			// txtReplace
			// 
			this.txtReplace.Location = new System.Drawing.Point(104, 36);
			this.txtReplace.Name = "txtReplace";
			this.txtReplace.Size = new System.Drawing.Size(296, 19);
			this.txtReplace.TabIndex = 3;
			// 
			// lblTargetURL
			// 
			this.lblTargetURL.Location = new System.Drawing.Point(8, 76);
			this.lblTargetURL.Name = "lblTargetURL";
			this.lblTargetURL.Size = new System.Drawing.Size(88, 16);
			this.lblTargetURL.TabIndex = 4;
			this.lblTargetURL.Text = "テストURL(&U)";
			// 
			// txtTargetURL
			// 
			this.txtTargetURL.Location = new System.Drawing.Point(104, 72);
			this.txtTargetURL.Name = "txtTargetURL";
			this.txtTargetURL.Size = new System.Drawing.Size(232, 19);
			this.txtTargetURL.TabIndex = 5;
			// 
			// btnTest
			// 
			this.btnTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnTest.Location = new System.Drawing.Point(344, 71);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(56, 22);
			this.btnTest.TabIndex = 6;
			this.btnTest.Text = "テスト(&T)";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// txtResult
			// 
			this.txtResult.Location = new System.Drawing.Point(104, 100);
			this.txtResult.Name = "txtResult";
			this.txtResult.ReadOnly = true;
			this.txtResult.Size = new System.Drawing.Size(296, 19);
			this.txtResult.TabIndex = 7;
			this.txtResult.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 132);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(320, 132);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "キャンセル";
			// 
			// RegExForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 161);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtResult);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.txtTargetURL);
			this.Controls.Add(this.lblTargetURL);
			this.Controls.Add(this.txtReplace);
			this.Controls.Add(this.lblReplace);
			this.Controls.Add(this.txtMatch);
			this.Controls.Add(this.lblMatch);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegExForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "URLの置換";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// テストURLに置換を試し、結果（一致しなければその旨）を表示する。
		/// </summary>
		private void btnTest_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Only the first match is used. An invalid pattern throws ArgumentException, which
				// is caught below and shown in the result box.
				Match m = new Regex(txtMatch.Text).Match(txtTargetURL.Text);
				if (!m.Success)
				{
					txtResult.Text = "（一致しません）";
					return;
				}
				string dest = txtReplace.Text;
				// Starting at 1 leaves <0> as literal text. A group that took no part yields an
				// empty string.
				for (int count = 1; count < m.Groups.Count; count++)
				{
					// For example, pattern (a)(b), URL "ab" and replacement "x<2><1>" give "xba".
					// The brackets keep <1> from touching <10>.
					dest = dest.Replace("<" + count.ToString() + ">", m.Groups[count].ToString());
				}
				txtResult.Text = dest;
			}
			catch (ArgumentException ex)
			{
				txtResult.Text = ex.Message;
			}
		}
	}
}
