/*
 * Lays out a fixed-border settings dialog whose controls hold no logic of their own. When it is
 * shown with ShowDialog, OK and Cancel close it with the matching DialogResult, and the caller
 * reads or fills the internal controls directly.
 */
namespace callaLio
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class CSettingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox gbCheck;
		private System.Windows.Forms.Label lbl;
		internal System.Windows.Forms.TextBox txtInterval;
		internal System.Windows.Forms.CheckBox chkAutoCheck;
		internal System.Windows.Forms.CheckBox chkCheckStartup;
		private System.Windows.Forms.GroupBox gbAppearance;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox txtMaxLines;
		internal System.Windows.Forms.CheckBox chkUseUnreadOpen;
		private System.Windows.Forms.GroupBox gbUnread;
		/// <summary>
		/// The three radio buttons share gbUnread as their parent, which makes them mutually
		/// exclusive.
		/// </summary>
		internal System.Windows.Forms.RadioButton rbUnread1;
		internal System.Windows.Forms.RadioButton rbUnread2;
		internal System.Windows.Forms.RadioButton rbUnread3;
		internal System.Windows.Forms.TextBox txtMaxWidth;
		private System.Windows.Forms.Label label2;
		internal System.Windows.Forms.CheckBox chkOpenGroup;

		private System.ComponentModel.Container components = null;

		public CSettingForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// MaxLength only caps the typed length, at four characters for interval and width and two
		/// for line count; the text itself is not checked here.
		/// </summary>
		private void InitializeComponent() {
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbCheck = new System.Windows.Forms.GroupBox();
			this.lbl = new System.Windows.Forms.Label();
			this.txtInterval = new System.Windows.Forms.TextBox();
			this.chkAutoCheck = new System.Windows.Forms.CheckBox();
			this.chkCheckStartup = new System.Windows.Forms.CheckBox();
			this.gbAppearance = new System.Windows.Forms.GroupBox();
			this.txtMaxWidth = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtMaxLines = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chkUseUnreadOpen = new System.Windows.Forms.CheckBox();
			this.gbUnread = new System.Windows.Forms.GroupBox();
			this.rbUnread3 = new System.Windows.Forms.RadioButton();
			this.rbUnread2 = new System.Windows.Forms.RadioButton();
			this.rbUnread1 = new System.Windows.Forms.RadioButton();
			this.chkOpenGroup = new System.Windows.Forms.CheckBox();
			this.gbCheck.SuspendLayout();
			this.gbAppearance.SuspendLayout();
			this.gbUnread.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(193, 324);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "キャンセル";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(104, 324);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// gbCheck
			// 
			this.gbCheck.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.lbl,
																					  this.txtInterval,
																					  this.chkAutoCheck,
																					  this.chkCheckStartup});
			this.gbCheck.Location = new System.Drawing.Point(8, 8);
			this.gbCheck.Name = "gbCheck";
			this.gbCheck.Size = new System.Drawing.Size(264, 96);
			this.gbCheck.TabIndex = 0;
			this.gbCheck.TabStop = false;
			this.gbCheck.Text = "自動更新";
			// 
			// lbl
			// 
			this.lbl.Location = new System.Drawing.Point(88, 68);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(128, 16);
			this.lbl.TabIndex = 3;
			this.lbl.Text = "分  （30未満は無効）";
			// 
			// txtInterval
			// 
			this.txtInterval.Location = new System.Drawing.Point(40, 64);
			this.txtInterval.MaxLength = 4;
			this.txtInterval.Name = "txtInterval";
			this.txtInterval.Size = new System.Drawing.Size(40, 19);
			this.txtInterval.TabIndex = 2;
			this.txtInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// chkAutoCheck
			// 
			this.chkAutoCheck.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAutoCheck.Location = new System.Drawing.Point(16, 40);
			this.chkAutoCheck.Name = "chkAutoCheck";
			this.chkAutoCheck.Size = new System.Drawing.Size(160, 16);
			this.chkAutoCheck.TabIndex = 1;
			this.chkAutoCheck.Text = "一定時間おきにチェックする";
			// 
			// chkCheckStartup
			// 
			this.chkCheckStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCheckStartup.Location = new System.Drawing.Point(16, 16);
			this.chkCheckStartup.Name = "chkCheckStartup";
			this.chkCheckStartup.Size = new System.Drawing.Size(136, 16);
			this.chkCheckStartup.TabIndex = 0;
			this.chkCheckStartup.Text = "起動時にチェックする";
			// 
			// gbAppearance
			// 
			this.gbAppearance.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.chkOpenGroup,
																					  this.txtMaxWidth,
																					  this.label2,
																					  this.txtMaxLines,
																					  this.label1,
																					  this.chkUseUnreadOpen});
			this.gbAppearance.Location = new System.Drawing.Point(8, 208);
			this.gbAppearance.Name = "gbAppearance";
			this.gbAppearance.Size = new System.Drawing.Size(264, 110);
			this.gbAppearance.TabIndex = 2;
			this.gbAppearance.TabStop = false;
			this.gbAppearance.Text = "表示";
			// 
			// txtMaxWidth
			// 
			this.txtMaxWidth.Location = new System.Drawing.Point(119, 58);
			this.txtMaxWidth.MaxLength = 4;
			this.txtMaxWidth.Name = "txtMaxWidth";
			this.txtMaxWidth.Size = new System.Drawing.Size(40, 19);
			this.txtMaxWidth.TabIndex = 2;
			this.txtMaxWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(15, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "メニューの最大幅";
			// 
			// txtMaxLines
			// 
			this.txtMaxLines.Location = new System.Drawing.Point(119, 80);
			this.txtMaxLines.MaxLength = 2;
			this.txtMaxLines.Name = "txtMaxLines";
			this.txtMaxLines.Size = new System.Drawing.Size(40, 19);
			this.txtMaxLines.TabIndex = 4;
			this.txtMaxLines.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 84);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "最大表示記事数";
			// 
			// chkUseUnreadOpen
			// 
			this.chkUseUnreadOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseUnreadOpen.Location = new System.Drawing.Point(17, 16);
			this.chkUseUnreadOpen.Name = "chkUseUnreadOpen";
			this.chkUseUnreadOpen.Size = new System.Drawing.Size(160, 16);
			this.chkUseUnreadOpen.TabIndex = 0;
			this.chkUseUnreadOpen.Text = "「未読を全て開く」を使用する";
			// 
			// gbUnread
			// 
			this.gbUnread.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.rbUnread3,
																				   this.rbUnread2,
																				   this.rbUnread1});
			this.gbUnread.Location = new System.Drawing.Point(9, 111);
			this.gbUnread.Name = "gbUnread";
			this.gbUnread.Size = new System.Drawing.Size(264, 89);
			this.gbUnread.TabIndex = 1;
			this.gbUnread.TabStop = false;
			this.gbUnread.Text = "未読管理";
			// 
			// rbUnread3
			// 
			this.rbUnread3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbUnread3.Location = new System.Drawing.Point(16, 64);
			this.rbUnread3.Name = "rbUnread3";
			this.rbUnread3.Size = new System.Drawing.Size(232, 16);
			this.rbUnread3.TabIndex = 2;
			this.rbUnread3.Text = "RSS更新時に以前の未読情報を破棄する";
			// 
			// rbUnread2
			// 
			this.rbUnread2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbUnread2.Location = new System.Drawing.Point(16, 40);
			this.rbUnread2.Name = "rbUnread2";
			this.rbUnread2.Size = new System.Drawing.Size(152, 16);
			this.rbUnread2.TabIndex = 1;
			this.rbUnread2.Text = "未読管理を行う";
			// 
			// rbUnread1
			// 
			this.rbUnread1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbUnread1.Location = new System.Drawing.Point(16, 16);
			this.rbUnread1.Name = "rbUnread1";
			this.rbUnread1.Size = new System.Drawing.Size(152, 16);
			this.rbUnread1.TabIndex = 0;
			this.rbUnread1.Text = "未読管理を行わない";
			// 
			// chkOpenGroup
			// 
			this.chkOpenGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOpenGroup.Location = new System.Drawing.Point(17, 38);
			this.chkOpenGroup.Name = "chkOpenGroup";
			this.chkOpenGroup.Size = new System.Drawing.Size(219, 16);
			this.chkOpenGroup.TabIndex = 5;
			this.chkOpenGroup.Text = "「未読を全て開く」を新しいグループで開く";
			// 
			// CSettingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(282, 353);
			this.Controls.Add(this.gbUnread);
			this.Controls.Add(this.gbAppearance);
			this.Controls.Add(this.gbCheck);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CSettingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RSSバーの設定";
			this.gbCheck.ResumeLayout(false);
			this.gbCheck.PerformLayout();
			this.gbAppearance.ResumeLayout(false);
			this.gbAppearance.PerformLayout();
			this.gbUnread.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
