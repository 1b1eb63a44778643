/*
 * Dialog that edits a GroupOption object in place. The constructor copies its fields into
 * checkboxes, text boxes, radio buttons and a combo box, and the OK handler writes them all back
 * into the same object, which the GroupOption property then returns. Cancel writes nothing, so the
 * object stays as it was. Check-change handlers keep enabled states consistent: the fixed-group
 * box gates the startup and filter-bar options, the filter-bar box gates the filter group, and the
 * startup radio buttons enable only their own path controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

namespace fub
{
	public class GroupOptionForm : Form
	{
		private CheckBox chkFixedGroup;
		private GroupBox gbStartup;
		private RadioButton rdoFolder;
		private TextBox txtFolderPath;
		private RadioButton rdoList;
		private TextBox txtListPath;
		private Button btnFolderBrowse;
		private Button btnListBrowse;
		private Button btnOK;
		private Button btnCancel;
        private Label label1;
        private TextBox txtCaption;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
        private CheckBox chkOpenStartup;
		private SaveFileDialog dlgGroup;
		/// <summary>
		/// This is the caller's object; OK edits it directly rather than a copy.
		/// </summary>
		private GroupOption _groupOption;
		private string _favoritesFolder;
        private CheckBox chkRequestOpen;
        private RadioButton rdoAutoSave;
        private CheckBox chkSaveHTML;
		private GroupBox gbFilter;
		private Label label2;
		private ComboBox cmbPopup;
		private GroupBox groupBox1;
		private CheckBox chkJava;
		private CheckBox chkActiveX;
		private CheckBox chkScript;
		private CheckBox chkSound;
		private CheckBox chkVideo;
		private CheckBox chkImage;
        private CheckBox chkUseTarget;
		private CheckBox chkTabLock;
		private CheckBox chkUseFilterBar;
        private CheckBox chkWebSearchOpen;
		private CheckBox chkMetaRefresh;
		/// <summary>
		/// The list-file dialog opens in this folder.
		/// </summary>
		private string _listFolder;
        public GroupOptionForm(GroupOption groupOption, string favoritesFolder, string listFolder)
        {
			InitializeComponent();

			_groupOption = groupOption;
			_favoritesFolder = favoritesFolder;
			_listFolder = listFolder;

            // Setting Checked here already fires chkFixedGroup_CheckedChanged, but before the
            // filter-bar box is loaded, so the enable rules are applied again at the end of the
            // constructor.
            chkFixedGroup.Checked = _groupOption.Fixed;
            txtCaption.Text = _groupOption.Caption;
            chkRequestOpen.Checked = _groupOption.RequestOpen;
            chkWebSearchOpen.Checked = _groupOption.WebSearchOpen;
            chkSaveHTML.Checked = _groupOption.SaveHTML;
			chkOpenStartup.Checked = _groupOption.OpenStartup;
			// Checking a radio button fires its CheckedChanged handler and so rdoChanged. If
			// StartupType matches none of the three constants, no button is checked here.
			switch (_groupOption.StartupType) 
			{
				case GroupOption.STARTUP_FOLDER:
					rdoFolder.Checked = true;
					break;
				case GroupOption.STARTUP_FILE:
					rdoList.Checked = true;
					break;
                case GroupOption.STARTUP_AUTOSAVE:
                    rdoAutoSave.Checked = true;
                    break;
			}
			txtFolderPath.Text = _groupOption.FolderPath;
			txtListPath.Text = _groupOption.FilePath;
            chkSaveHTML.Checked = _groupOption.SaveHTML;

			chkUseFilterBar.Checked = _groupOption.UseFilterBar;
			chkMetaRefresh.Checked = _groupOption.Filter.MetaRefresh;
			chkUseTarget.Checked = _groupOption.Filter.UseTarget;
			chkTabLock.Checked = _groupOption.Filter.AlwaysLock;
			// The stored value is used directly as an index into the three popup choices. The
			// combo box throws ArgumentOutOfRangeException for a value outside -1 to 2.
			cmbPopup.SelectedIndex = _groupOption.Filter.DeterPopup;
			// A set Image, Video or BGSound bit means the item is shown, so it checks the box. A
			// set Script, ActiveX or Java bit means the item is blocked, so those three boxes are
			// inverted.
			chkImage.Checked = Convert.ToBoolean(_groupOption.Filter.Download & (uint)DownloadFilter.Image);
			chkVideo.Checked = Convert.ToBoolean(_groupOption.Filter.Download & (uint)DownloadFilter.Video);
			chkSound.Checked = Convert.ToBoolean(_groupOption.Filter.Download & (uint)DownloadFilter.BGSound);
			chkScript.Checked = !Convert.ToBoolean(_groupOption.Filter.Download & (uint)DownloadFilter.Script);
			// ActiveX covers two bits; the box is checked only when neither ActiveX nor BHO is
			// set.
			chkActiveX.Checked = !Convert.ToBoolean(_groupOption.Filter.Download & ((uint)DownloadFilter.ActiveX | (uint)DownloadFilter.BHO));
			chkJava.Checked = !Convert.ToBoolean(_groupOption.Filter.Download & (uint)DownloadFilter.Java);

			// These rules are reapplied after every control is loaded, because the CheckedChanged
			// events raised above ran before all values were in place. Example: with fixed
			// unchecked, the filter-bar box is disabled, so gbFilter is disabled too, whatever the
			// filter-bar setting is.
			chkRequestOpen.Enabled = chkWebSearchOpen.Enabled = gbStartup.Enabled = 
				chkUseFilterBar.Enabled = chkFixedGroup.Checked;
			gbFilter.Enabled = chkUseFilterBar.Enabled && !chkUseFilterBar.Checked;
        }

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナ で生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.chkFixedGroup = new System.Windows.Forms.CheckBox();
            this.gbStartup = new System.Windows.Forms.GroupBox();
            this.chkSaveHTML = new System.Windows.Forms.CheckBox();
            this.rdoAutoSave = new System.Windows.Forms.RadioButton();
            this.btnListBrowse = new System.Windows.Forms.Button();
            this.btnFolderBrowse = new System.Windows.Forms.Button();
            this.txtListPath = new System.Windows.Forms.TextBox();
            this.rdoList = new System.Windows.Forms.RadioButton();
            this.txtFolderPath = new System.Windows.Forms.TextBox();
            this.rdoFolder = new System.Windows.Forms.RadioButton();
            this.chkOpenStartup = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtCaption = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dlgGroup = new System.Windows.Forms.SaveFileDialog();
            this.chkRequestOpen = new System.Windows.Forms.CheckBox();
            this.gbFilter = new System.Windows.Forms.GroupBox();
            this.chkMetaRefresh = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbPopup = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkJava = new System.Windows.Forms.CheckBox();
            this.chkActiveX = new System.Windows.Forms.CheckBox();
            this.chkScript = new System.Windows.Forms.CheckBox();
            this.chkSound = new System.Windows.Forms.CheckBox();
            this.chkVideo = new System.Windows.Forms.CheckBox();
            this.chkImage = new System.Windows.Forms.CheckBox();
            this.chkUseTarget = new System.Windows.Forms.CheckBox();
            this.chkTabLock = new System.Windows.Forms.CheckBox();
            this.chkUseFilterBar = new System.Windows.Forms.CheckBox();
            this.chkWebSearchOpen = new System.Windows.Forms.CheckBox();
            this.gbStartup.SuspendLayout();
            this.gbFilter.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkFixedGroup
            // 
            this.chkFixedGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkFixedGroup.Location = new System.Drawing.Point(8, 8);
            this.chkFixedGroup.Name = "chkFixedGroup";
            this.chkFixedGroup.Size = new System.Drawing.Size(128, 16);
            this.chkFixedGroup.TabIndex = 1;
            this.chkFixedGroup.Text = "固定グループ";
            this.chkFixedGroup.CheckedChanged += new System.EventHandler(this.chkFixedGroup_CheckedChanged);
            // 
            // gbStartup
            // 
            this.gbStartup.Controls.Add(this.chkSaveHTML);
            this.gbStartup.Controls.Add(this.rdoAutoSave);
            this.gbStartup.Controls.Add(this.btnListBrowse);
            this.gbStartup.Controls.Add(this.btnFolderBrowse);
            this.gbStartup.Controls.Add(this.txtListPath);
            this.gbStartup.Controls.Add(this.rdoList);
            this.gbStartup.Controls.Add(this.txtFolderPath);
            this.gbStartup.Controls.Add(this.rdoFolder);
            this.gbStartup.Controls.Add(this.chkOpenStartup);
            this.gbStartup.Location = new System.Drawing.Point(8, 104);
            this.gbStartup.Name = "gbStartup";
            this.gbStartup.Size = new System.Drawing.Size(304, 152);
            this.gbStartup.TabIndex = 4;
            this.gbStartup.TabStop = false;
            this.gbStartup.Text = "スタートアップ設定";
            // 
            // chkSaveHTML
            // 
            this.chkSaveHTML.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSaveHTML.Location = new System.Drawing.Point(216, 128);
            this.chkSaveHTML.Name = "chkSaveHTML";
            this.chkSaveHTML.Size = new System.Drawing.Size(80, 16);
            this.chkSaveHTML.TabIndex = 8;
            this.chkSaveHTML.Text = "HTML形式";
            // 
            // rdoAutoSave
            // 
            this.rdoAutoSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdoAutoSave.Location = new System.Drawing.Point(8, 128);
            this.rdoAutoSave.Name = "rdoAutoSave";
            this.rdoAutoSave.Size = new System.Drawing.Size(208, 16);
            this.rdoAutoSave.TabIndex = 7;
            this.rdoAutoSave.Text = "終了時に開いていたURLを自動保存";
            // 
            // btnListBrowse
            // 
            this.btnListBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnListBrowse.Location = new System.Drawing.Point(232, 96);
            this.btnListBrowse.Name = "btnListBrowse";
            this.btnListBrowse.Size = new System.Drawing.Size(56, 22);
            this.btnListBrowse.TabIndex = 6;
            this.btnListBrowse.Text = "参照";
            this.btnListBrowse.Click += new System.EventHandler(this.btnListBrowse_Click);
            // 
            // btnFolderBrowse
            // 
            this.btnFolderBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnFolderBrowse.Location = new System.Drawing.Point(232, 56);
            this.btnFolderBrowse.Name = "btnFolderBrowse";
            this.btnFolderBrowse.Size = new System.Drawing.Size(56, 22);
            this.btnFolderBrowse.TabIndex = 3;
            this.btnFolderBrowse.Text = "参照";
            this.btnFolderBrowse.Click += new System.EventHandler(this.btnFolderBrowse_Click);
            // 
            // txtListPath
            // 
            this.txtListPath.Location = new System.Drawing.Point(24, 96);
            this.txtListPath.Name = "txtListPath";
            this.txtListPath.Size = new System.Drawing.Size(200, 19);
            this.txtListPath.TabIndex = 5;
            // 
            // rdoList
            // 
            this.rdoList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdoList.Location = new System.Drawing.Point(8, 80);
            this.rdoList.Name = "rdoList";
            this.rdoList.Size = new System.Drawing.Size(120, 16);
            this.rdoList.TabIndex = 4;
            this.rdoList.Text = "リストファイル指定";
            this.rdoList.CheckedChanged += new System.EventHandler(this.rdoList_CheckedChanged);
            // 
            // txtFolderPath
            // 
            this.txtFolderPath.Location = new System.Drawing.Point(24, 56);
            this.txtFolderPath.Name = "txtFolderPath";
            this.txtFolderPath.Size = new System.Drawing.Size(200, 19);
            this.txtFolderPath.TabIndex = 2;
            // 
            // rdoFolder
            // 
            this.rdoFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rdoFolder.Location = new System.Drawing.Point(8, 40);
            this.rdoFolder.Name = "rdoFolder";
            this.rdoFolder.Size = new System.Drawing.Size(144, 16);
            this.rdoFolder.TabIndex = 1;
            this.rdoFolder.Text = "フォルダ指定";
            this.rdoFolder.CheckedChanged += new System.EventHandler(this.rdoFolder_CheckedChanged);
            // 
            // chkOpenStartup
            // 
            this.chkOpenStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkOpenStartup.Location = new System.Drawing.Point(8, 16);
            this.chkOpenStartup.Name = "chkOpenStartup";
            this.chkOpenStartup.Size = new System.Drawing.Size(156, 16);
            this.chkOpenStartup.TabIndex = 0;
            this.chkOpenStartup.Text = "起動時に開く";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(488, 264);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(568, 264);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "キャンセル";
            // 
            // txtCaption
            // 
            this.txtCaption.Location = new System.Drawing.Point(88, 28);
            this.txtCaption.Name = "txtCaption";
            this.txtCaption.Size = new System.Drawing.Size(176, 19);
            this.txtCaption.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(28, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "グループ名";
            // 
            // dlgGroup
            // 
            this.dlgGroup.DefaultExt = "dat";
            this.dlgGroup.OverwritePrompt = false;
            // 
            // chkRequestOpen
            // 
            this.chkRequestOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkRequestOpen.Location = new System.Drawing.Point(8, 56);
            this.chkRequestOpen.Name = "chkRequestOpen";
            this.chkRequestOpen.Size = new System.Drawing.Size(248, 16);
            this.chkRequestOpen.TabIndex = 2;
            this.chkRequestOpen.Text = "外部から渡されたURLをこのグループで開く";
            // 
            // gbFilter
            // 
            this.gbFilter.Controls.Add(this.chkMetaRefresh);
            this.gbFilter.Controls.Add(this.label2);
            this.gbFilter.Controls.Add(this.cmbPopup);
            this.gbFilter.Controls.Add(this.groupBox1);
            this.gbFilter.Controls.Add(this.chkUseTarget);
            this.gbFilter.Controls.Add(this.chkTabLock);
            this.gbFilter.Location = new System.Drawing.Point(320, 56);
            this.gbFilter.Name = "gbFilter";
            this.gbFilter.Size = new System.Drawing.Size(320, 200);
            this.gbFilter.TabIndex = 6;
            this.gbFilter.TabStop = false;
            this.gbFilter.Text = "フィルタ設定";
            // 
            // chkMetaRefresh
            // 
            this.chkMetaRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkMetaRefresh.Location = new System.Drawing.Point(8, 16);
            this.chkMetaRefresh.Name = "chkMetaRefresh";
            this.chkMetaRefresh.Size = new System.Drawing.Size(296, 16);
            this.chkMetaRefresh.TabIndex = 0;
            this.chkMetaRefresh.Text = "ページの自動読み込み（META REFRESH）を有効にする";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "ポップアップ";
            // 
            // cmbPopup
            // 
            this.cmbPopup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPopup.Items.AddRange(new object[] {
            "抑止しない",
            "ページ読み込みが完了するまでは抑止する",
            "完全に抑止する"});
            this.cmbPopup.Location = new System.Drawing.Point(72, 88);
            this.cmbPopup.Name = "cmbPopup";
            this.cmbPopup.Size = new System.Drawing.Size(216, 20);
            this.cmbPopup.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkJava);
            this.groupBox1.Controls.Add(this.chkActiveX);
            this.groupBox1.Controls.Add(this.chkScript);
            this.groupBox1.Controls.Add(this.chkSound);
            this.groupBox1.Controls.Add(this.chkVideo);
            this.groupBox1.Controls.Add(this.chkImage);
            this.groupBox1.Location = new System.Drawing.Point(8, 120);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(288, 72);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "フィルタ設定（チェックしたものは表示／実行されます）";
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
            // chkActiveX
            // 
            this.chkActiveX.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkActiveX.Location = new System.Drawing.Point(104, 48);
            this.chkActiveX.Name = "chkActiveX";
            this.chkActiveX.Size = new System.Drawing.Size(72, 16);
            this.chkActiveX.TabIndex = 4;
            this.chkActiveX.Text = "ActiveX";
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
            // chkSound
            // 
            this.chkSound.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkSound.Location = new System.Drawing.Point(184, 24);
            this.chkSound.Name = "chkSound";
            this.chkSound.Size = new System.Drawing.Size(72, 16);
            this.chkSound.TabIndex = 2;
            this.chkSound.Text = "サウンド";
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
            // chkImage
            // 
            this.chkImage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkImage.Location = new System.Drawing.Point(16, 24);
            this.chkImage.Name = "chkImage";
            this.chkImage.Size = new System.Drawing.Size(64, 16);
            this.chkImage.TabIndex = 0;
            this.chkImage.Text = "画像";
            // 
            // chkUseTarget
            // 
            this.chkUseTarget.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUseTarget.Location = new System.Drawing.Point(8, 40);
            this.chkUseTarget.Name = "chkUseTarget";
            this.chkUseTarget.Size = new System.Drawing.Size(248, 16);
            this.chkUseTarget.TabIndex = 1;
            this.chkUseTarget.Text = "ターゲット／ウィンドウ指定を有効にする";
            // 
            // chkTabLock
            // 
            this.chkTabLock.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkTabLock.Location = new System.Drawing.Point(8, 64);
            this.chkTabLock.Name = "chkTabLock";
            this.chkTabLock.Size = new System.Drawing.Size(248, 16);
            this.chkTabLock.TabIndex = 2;
            this.chkTabLock.Text = "タブを常にロックする";
            // 
            // chkUseFilterBar
            // 
            this.chkUseFilterBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkUseFilterBar.Location = new System.Drawing.Point(320, 32);
            this.chkUseFilterBar.Name = "chkUseFilterBar";
            this.chkUseFilterBar.Size = new System.Drawing.Size(248, 16);
            this.chkUseFilterBar.TabIndex = 5;
            this.chkUseFilterBar.Text = "フィルタバーに従う";
            this.chkUseFilterBar.CheckedChanged += new System.EventHandler(this.chkUseFilterBar_CheckedChanged);
            // 
            // chkWebSearchOpen
            // 
            this.chkWebSearchOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkWebSearchOpen.Location = new System.Drawing.Point(8, 80);
            this.chkWebSearchOpen.Name = "chkWebSearchOpen";
            this.chkWebSearchOpen.Size = new System.Drawing.Size(248, 16);
            this.chkWebSearchOpen.TabIndex = 3;
            this.chkWebSearchOpen.Text = "Web検索をこのグループで開く";
            // 
            // GroupOptionForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(650, 295);
            this.Controls.Add(this.chkWebSearchOpen);
            this.Controls.Add(this.chkUseFilterBar);
            this.Controls.Add(this.gbFilter);
            this.Controls.Add(this.chkRequestOpen);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtCaption);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbStartup);
            this.Controls.Add(this.chkFixedGroup);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GroupOptionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "グループのカスタマイズ";
            this.Load += new System.EventHandler(this.GroupOptionForm_Load);
            this.gbStartup.ResumeLayout(false);
            this.gbStartup.PerformLayout();
            this.gbFilter.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returns the same instance passed to the constructor; after OK it holds the edited
		/// values.
		/// </summary>
		public GroupOption GroupOption
		{
			get { return _groupOption; }
		}

		private void chkFixedGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			chkRequestOpen.Enabled = chkWebSearchOpen.Enabled = gbStartup.Enabled =
				chkUseFilterBar.Enabled = chkFixedGroup.Checked;
			// The filter group is editable only while the filter-bar box is enabled and unchecked.
			gbFilter.Enabled = chkUseFilterBar.Enabled && !chkUseFilterBar.Checked;
		}

		/// <summary>
		/// Runs before the form closes, since btnOK carries DialogResult.OK; this is the only place
		/// the option object is written.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			_groupOption.Fixed = chkFixedGroup.Checked;
            _groupOption.Caption = txtCaption.Text;
            _groupOption.RequestOpen = chkRequestOpen.Checked;
            _groupOption.WebSearchOpen = chkWebSearchOpen.Checked;
			_groupOption.OpenStartup = chkOpenStartup.Checked;
			// Any other state, including no radio button checked, is saved as autosave.
			if (rdoFolder.Checked)
				_groupOption.StartupType = GroupOption.STARTUP_FOLDER;
			else if (rdoList.Checked)
				_groupOption.StartupType = GroupOption.STARTUP_FILE;
			else 
				_groupOption.StartupType = GroupOption.STARTUP_AUTOSAVE;
			// Both paths are saved even when their radio button is not selected, so they reappear
			// if that option is chosen again later.
			_groupOption.FolderPath = txtFolderPath.Text;
            _groupOption.FilePath = txtListPath.Text;
            _groupOption.SaveHTML = chkSaveHTML.Checked;

			_groupOption.UseFilterBar = chkUseFilterBar.Checked;
			_groupOption.Filter.MetaRefresh = chkMetaRefresh.Checked;
			_groupOption.Filter.UseTarget = chkUseTarget.Checked;
			_groupOption.Filter.AlwaysLock = chkTabLock.Checked;
			_groupOption.Filter.DeterPopup = cmbPopup.SelectedIndex;

			// Download is rebuilt from zero, so any bit without a checkbox is cleared. Example:
			// with only Image and Script checked, the result is Image | ActiveX | BHO | Java.
			_groupOption.Filter.Download = 0;
			if (chkImage.Checked)
				_groupOption.Filter.Download |= (uint)DownloadFilter.Image;
			if (chkVideo.Checked)
				_groupOption.Filter.Download |= (uint)DownloadFilter.Video;
			if (chkSound.Checked)
				_groupOption.Filter.Download |= (uint)DownloadFilter.BGSound;
			if (!chkScript.Checked)
				_groupOption.Filter.Download |= (uint)DownloadFilter.Script;
			if (!chkActiveX.Checked)
				_groupOption.Filter.Download |= (uint)(DownloadFilter.ActiveX | DownloadFilter.BHO);
			if (!chkJava.Checked)
				_groupOption.Filter.Download |= (uint)DownloadFilter.Java;

		}

		private void btnFolderBrowse_Click(object sender, System.EventArgs e)
		{
			// The text box is replaced only when Common.IsNull returns false for the returned
			// path; otherwise it keeps its previous value.
			DirectoryPicker picker = new DirectoryPicker();
			picker.Description = "スタートアップで開くフォルダを選択";
			string path = picker.ShowDialog();
            if(!Common.IsNull(path))
				txtFolderPath.Text = path;
		}

		private void btnListBrowse_Click(object sender, System.EventArgs e)
		{
			// OverwritePrompt is off, so choosing an existing list file asks for no confirmation.
			// The dialog only supplies a name here; nothing is written.
			dlgGroup.InitialDirectory = _listFolder;
			dlgGroup.Filter = "URLリストファイル (*.dat)|*.dat";
			dlgGroup.Title = "URLリストを指定する";
			if (DialogResult.OK == dlgGroup.ShowDialog(this))
				txtListPath.Text = dlgGroup.FileName;
		}

		private void rdoFolder_CheckedChanged(object sender, System.EventArgs e)
		{
			rdoChanged();
		}

		private void rdoList_CheckedChanged(object sender, System.EventArgs e)
		{
			rdoChanged();
		}

        private void rdoAutoSave_CheckedChanged(object sender, System.EventArgs e)
        {
            rdoChanged();
        }

        /// <summary>
        /// Reads all three buttons rather than the sender, so the result is the same whichever of
        /// the paired uncheck and check events arrives last.
        /// </summary>
        private void rdoChanged()
        {
            txtFolderPath.Enabled = btnFolderBrowse.Enabled = rdoFolder.Checked;
            txtListPath.Enabled = btnListBrowse.Enabled = rdoList.Checked;
            chkSaveHTML.Enabled = rdoAutoSave.Checked;
        }

		private void chkUseFilterBar_CheckedChanged(object sender, System.EventArgs e)
		{
			// The user can toggle this box only while it is enabled, that is, while the group is
			// fixed. When the constructor fires this handler, the constructor's last line
			// overrides the result.
			gbFilter.Enabled = !chkUseFilterBar.Checked;
		}

		private void GroupOptionForm_Load(object sender, System.EventArgs e)
		{
			// Puts the cursor in the caption with its text selected, so typing replaces the name
			// at once.
			txtCaption.Focus();
			txtCaption.SelectAll();
		}
	}
}
