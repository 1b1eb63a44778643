using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// フィルタ一つの作成・カスタマイズダイアログ。
	/// FilterOptionに渡した値を表示し、読み出すとコントロールの値で組み立て直す（Urlsはそのまま）。
	/// </summary>
	public class FilterOptionForm : System.Windows.Forms.Form
	{
		// 使い回すインスタンス
		public static readonly FilterOptionForm Instance = new FilterOptionForm();

		private Label lblCaption;
		private TextBox txtCaption;
		public CheckBox chkRequestOpen;
		private CheckBox chkMetaRefresh;
		private CheckBox chkUseTarget;
		private CheckBox chkTabLock;
		private Label lblPopup;
		private ComboBox cmbPopup;
		private GroupBox gbDownload;
		private CheckBox chkImage;
		private CheckBox chkVideo;
		private CheckBox chkSound;
		private CheckBox chkScript;
		private CheckBox chkActiveX;
		private CheckBox chkJava;
		private Label lblUserAgent;
		private TextBox txtUserAgent;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		// 編集中のフィルタのURL（このダイアログでは変えない）
		private string[] _urls;

		/// <summary>
		/// Only Instance is ever created, so the controls keep their values between uses. Assign
		/// FilterOption before each show, or the last filter's values remain.
		/// </summary>
		private FilterOptionForm()
		{
			InitializeComponent();
		}

		public FilterOption FilterOption
		{
			get
			{
				FilterOption filter = new FilterOption();
				// Urls goes back as the same array reference the setter stored. This dialog never
				// edits or copies it.
				filter.Urls = _urls;
				// A caption that Common.IsNull rejects is saved as "untitled", so the result
				// always has a caption.
				filter.Caption = Common.IsNull(txtCaption.Text) ? "untitled" : txtCaption.Text;
				filter.RequestOpen = chkRequestOpen.Checked;
				filter.MetaRefresh = chkMetaRefresh.Checked;
				filter.UseTarget = chkUseTarget.Checked;
				filter.AlwaysLock = chkTabLock.Checked;
				filter.DeterPopup = cmbPopup.SelectedIndex;
				// 画像・動画・サウンドはビットが立つと読み込む、それ以外はビットが立つと止める
				filter.Download = 0;
				if (chkImage.Checked)
					filter.Download |= (uint)DownloadFilter.Image;
				if (chkVideo.Checked)
					filter.Download |= (uint)DownloadFilter.Video;
				if (chkSound.Checked)
					filter.Download |= (uint)DownloadFilter.BGSound;
				if (!chkScript.Checked)
					filter.Download |= (uint)DownloadFilter.Script;
				// One check box drives both the ActiveX and BHO bits. The setter treats either bit
				// as blocked, so a filter with only one of the two set comes back with both set.
				if (!chkActiveX.Checked)
					filter.Download |= (uint)(DownloadFilter.ActiveX | DownloadFilter.BHO);
				if (!chkJava.Checked)
					filter.Download |= (uint)DownloadFilter.Java;
				filter.UserAgent = txtUserAgent.Text;
				return filter;
			}
			set
			{
				_urls = value.Urls;
				txtCaption.Text = value.Caption;
				chkRequestOpen.Checked = value.RequestOpen;
				chkMetaRefresh.Checked = value.MetaRefresh;
				chkUseTarget.Checked = value.UseTarget;
				chkTabLock.Checked = value.AlwaysLock;
				// cmbPopup has three items. A DeterPopup outside -1 to 2 makes this setter throw,
				// and the fields after it keep the previous filter's values.
				cmbPopup.SelectedIndex = value.DeterPopup;
				chkImage.Checked = Convert.ToBoolean(value.Download & (uint)DownloadFilter.Image);
				chkVideo.Checked = Convert.ToBoolean(value.Download & (uint)DownloadFilter.Video);
				chkSound.Checked = Convert.ToBoolean(value.Download & (uint)DownloadFilter.BGSound);
				chkScript.Checked = !Convert.ToBoolean(value.Download & (uint)DownloadFilter.Script);
				chkActiveX.Checked = !Convert.ToBoolean(value.Download & ((uint)DownloadFilter.ActiveX | (uint)DownloadFilter.BHO));
				chkJava.Checked = !Convert.ToBoolean(value.Download & (uint)DownloadFilter.Java);
				// A null UserAgent is shown as empty, so the getter then returns "" rather than
				// null.
				txtUserAgent.Text = (value.UserAgent == null) ? "" : value.UserAgent;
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
			this.lblCaption = new System.Windows.Forms.Label();
			this.txtCaption = new System.Windows.Forms.TextBox();
			this.chkRequestOpen = new System.Windows.Forms.CheckBox();
			this.chkMetaRefresh = new System.Windows.Forms.CheckBox();
			this.chkUseTarget = new System.Windows.Forms.CheckBox();
			this.chkTabLock = new System.Windows.Forms.CheckBox();
			this.lblPopup = new System.Windows.Forms.Label();
			this.cmbPopup = new System.Windows.Forms.ComboBox();
			this.gbDownload = new System.Windows.Forms.GroupBox();
			this.chkImage = new System.Windows.Forms.CheckBox();
			this.chkVideo = new System.Windows.Forms.CheckBox();
			this.chkSound = new System.Windows.Forms.CheckBox();
			this.chkScript = new System.Windows.Forms.CheckBox();
			this.chkActiveX = new System.Windows.Forms.CheckBox();
			this.chkJava = new System.Windows.Forms.CheckBox();
			this.lblUserAgent = new System.Windows.Forms.Label();
			this.txtUserAgent = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbDownload.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.Location = new System.Drawing.Point(8, 12);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(72, 16);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "フィルタ名(&N)";
			// 
			// txtCaption
			// 
			this.txtCaption.Location = new System.Drawing.Point(88, 8);
			this.txtCaption.Name = "txtCaption";
			this.txtCaption.Size = new System.Drawing.Size(216, 19);
			this.txtCaption.TabIndex = 1;
			// 
			// chkRequestOpen
			// 
			this.chkRequestOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkRequestOpen.Location = new System.Drawing.Point(8, 36);
			this.chkRequestOpen.Name = "chkRequestOpen";
			this.chkRequestOpen.Size = new System.Drawing.Size(296, 16);
			this.chkRequestOpen.TabIndex = 2;
			this.chkRequestOpen.Text = "外部から渡されたURLをこのフィルタで開く";
			// 
			// chkMetaRefresh
			// 
			this.chkMetaRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkMetaRefresh.Location = new System.Drawing.Point(8, 56);
			this.chkMetaRefresh.Name = "chkMetaRefresh";
			this.chkMetaRefresh.Size = new System.Drawing.Size(296, 16);
			this.chkMetaRefresh.TabIndex = 3;
			this.chkMetaRefresh.Text = "ページの自動読み込み（META REFRESH）を有効にする";
			// 
			// chkUseTarget
			// 
			this.chkUseTarget.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseTarget.Location = new System.Drawing.Point(8, 76);
			this.chkUseTarget.Name = "chkUseTarget";
			this.chkUseTarget.Size = new System.Drawing.Size(296, 16);
			this.chkUseTarget.TabIndex = 4;
			this.chkUseTarget.Text = "ターゲット／ウィンドウ指定を有効にする";
			// 
			// chkTabLock
			// 
			this.chkTabLock.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkTabLock.Location = new System.Drawing.Point(8, 96);
			this.chkTabLock.Name = "chkTabLock";
			this.chkTabLock.Size = new System.Drawing.Size(296, 16);
			this.chkTabLock.TabIndex = 5;
			this.chkTabLock.Text = "タブを常にロックする";
			// 
			// lblPopup
			// 
			this.lblPopup.Location = new System.Drawing.Point(8, 124);
			this.lblPopup.Name = "lblPopup";
			this.lblPopup.Size = new System.Drawing.Size(72, 16);
			this.lblPopup.TabIndex = 6;
			this.lblPopup.Text = "ポップアップ";
			// 
			// cmbPopup
			// 
			this.cmbPopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPopup.Items.AddRange(new object[] {
			"抑止しない",
			"ページ読み込みが完了するまでは抑止する",
			"完全に抑止する"});
			this.cmbPopup.Location = new System.Drawing.Point(88, 120);
			this.cmbPopup.Name = "cmbPopup";
			this.cmbPopup.Size = new System.Drawing.Size(216, 20);
			this.cmbPopup.TabIndex = 7;
			// 
			// gbDownload
			// 
			this.gbDownload.Controls.Add(this.chkJava);
			this.gbDownload.Controls.Add(this.chkActiveX);
			this.gbDownload.Controls.Add(this.chkScript);
			this.gbDownload.Controls.Add(this.chkSound);
			this.gbDownload.Controls.Add(this.chkVideo);
			this.gbDownload.Controls.Add(this.chkImage);
			this.gbDownload.Location = new System.Drawing.Point(8, 148);
			this.gbDownload.Name = "gbDownload";
			this.gbDownload.Size = new System.Drawing.Size(296, 72);
			this.gbDownload.TabIndex = 8;
			this.gbDownload.TabStop = false;
			this.gbDownload.Text = "フィルタ設定（チェックしたものは表示／実行されます）";
			// 
			// chkImage
			// 
			this.chkImage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkImage.Location = new System.Drawing.Point(16, 24);
			this.chkImage.Name = "chkImage";
			this.chkImage.Size = new System.Drawing.Size(64, 16);
			this.chkImage.TabIndex = 0;
			this.chkImage.Text = "画像";
			// 
			// chkVideo
			// 
			this.chkVideo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkVideo.Location = new System.Drawing.Point(104, 24);
			this.chkVideo.Name = "chkVideo";
			this.chkVideo.Size = new System.Drawing.Size(64, 16);
			this.chkVideo.TabIndex = 1;
			this.chkVideo.Text = "動画";
			// 
			// chkSound
			// 
			this.chkSound.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkSound.Location = new System.Drawing.Point(184, 24);
			this.chkSound.Name = "chkSound";
			this.chkSound.Size = new System.Drawing.Size(72, 16);
			this.chkSound.TabIndex = 2;
			this.chkSound.Text = "サウンド";
			// 
			// chkScript
			// 
			this.chkScript.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkScript.Location = new System.Drawing.Point(16, 48);
			this.chkScript.Name = "chkScript";
			this.chkScript.Size = new System.Drawing.Size(72, 16);
			this.chkScript.TabIndex = 3;
			this.chkScript.Text = "スクリプト";
			// 
			// chkActiveX
			// 
			this.chkActiveX.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkActiveX.Location = new System.Drawing.Point(104, 48);
			this.chkActiveX.Name = "chkActiveX";
			this.chkActiveX.Size = new System.Drawing.Size(72, 16);
			this.chkActiveX.TabIndex = 4;
			this.chkActiveX.Text = "ActiveX";
			// 
			// chkJava
			// 
			this.chkJava.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkJava.Location = new System.Drawing.Point(184, 48);
			this.chkJava.Name = "chkJava";
			this.chkJava.Size = new System.Drawing.Size(72, 16);
			this.chkJava.TabIndex = 5;
			this.chkJava.Text = "Java";
			// 
			// lblUserAgent
			// 
			this.lblUserAgent.Location = new System.Drawing.Point(8, 232);
			this.lblUserAgent.Name = "lblUserAgent";
			this.lblUserAgent.Size = new System.Drawing.Size(296, 16);
			this.lblUserAgent.TabIndex = 9;
			this.lblUserAgent.Text = "ユーザーエージェント（空欄は既定）(&U)";
			// 
			// txtUserAgent
			// 
			this.txtUserAgent.Location = new System.Drawing.Point(8, 252);
			this.txtUserAgent.Name = "txtUserAgent";
			this.txtUserAgent.Size = new System.Drawing.Size(296, 19);
			this.txtUserAgent.TabIndex = 10;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(136, 284);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(224, 284);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "キャンセル";
			// 
			// FilterOptionForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(312, 313);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtUserAgent);
			this.Controls.Add(this.lblUserAgent);
			this.Controls.Add(this.gbDownload);
			this.Controls.Add(this.cmbPopup);
			this.Controls.Add(this.lblPopup);
			this.Controls.Add(this.chkTabLock);
			this.Controls.Add(this.chkUseTarget);
			this.Controls.Add(this.chkMetaRefresh);
			this.Controls.Add(this.chkRequestOpen);
			this.Controls.Add(this.txtCaption);
			this.Controls.Add(this.lblCaption);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterOptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "フィルタのカスタマイズ";
			this.VisibleChanged += new System.EventHandler(this.FilterOptionForm_VisibleChanged);
			this.gbDownload.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// フィルタ名を全選択して、そのまま名前を入力できるようにする。
		/// </summary>
		private void FilterOptionForm_VisibleChanged(object sender, System.EventArgs e)
		{
			txtCaption.Focus();
			txtCaption.SelectAll();
		}
	}
}
