/*
 * Builds the main browser window's control tree, starts the program, and applies changes made in
 * the options dialog. Main keeps one running copy per install folder. The first copy runs the
 * form, and if the form ends in an exception it saves the open tabs for restoring. Later copies
 * wait for the first to write its window handle to a file, write their non-option arguments to a
 * temp file, and send that file's name to the first window with WM_COPYDATA. ShowOption records
 * settings before the dialog opens and refreshes only what changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using callaLio;
using fubhtml;
using System.Drawing;
using System.Drawing.Imaging;

namespace fub
{
	public partial class MainForm : System.Windows.Forms.Form
    {
		/// <summary>
		/// Layout is suspended on the status strip, body and form while controls are created and
		/// resumed at the end. Docked controls added later are laid out first, so the rebar (top)
		/// and status strip (bottom) are placed before pnlBody fills what remains. Inside pnlBody,
		/// pnlMain is added first so it fills the space left by the explorer and splitter.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.cmnTab = new System.Windows.Forms.ContextMenu();
			this.cmnClose = new System.Windows.Forms.MenuItem();
			this.cmnTabSep1 = new System.Windows.Forms.MenuItem();
			this.cmnLeftClose = new System.Windows.Forms.MenuItem();
			this.cmnOtherClose = new System.Windows.Forms.MenuItem();
			this.cmnRightClose = new System.Windows.Forms.MenuItem();
			this.cmnTabSep2 = new System.Windows.Forms.MenuItem();
			this.cmnMoveFirst = new System.Windows.Forms.MenuItem();
			this.cmnMoveLast = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.cmnLock = new System.Windows.Forms.MenuItem();
			this.cmnReload = new System.Windows.Forms.MenuItem();
			this.cmnTitleCopy = new System.Windows.Forms.MenuItem();
			this.cmnURLCopy = new System.Windows.Forms.MenuItem();
			this.cmnMerge = new System.Windows.Forms.MenuItem();
			this.cmnMergeX = new System.Windows.Forms.MenuItem();
			this.cmnMergeY = new System.Windows.Forms.MenuItem();
			this.cmnTabSep4 = new System.Windows.Forms.MenuItem();
			this.cmnPopupStatus = new System.Windows.Forms.MenuItem();
			this.cmnFilter = new System.Windows.Forms.MenuItem();
			this.cmnImage = new System.Windows.Forms.MenuItem();
			this.cmnVideo = new System.Windows.Forms.MenuItem();
			this.cmnSound = new System.Windows.Forms.MenuItem();
			this.cmnScript = new System.Windows.Forms.MenuItem();
			this.cmnActiveX = new System.Windows.Forms.MenuItem();
			this.cmnJava = new System.Windows.Forms.MenuItem();
			this.cmnMetaRefresh = new System.Windows.Forms.MenuItem();
			this.cmnPopup = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.cmnAllCheck = new System.Windows.Forms.MenuItem();
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.pnlRebar = new System.Windows.Forms.Panel();
			this.cmnMain = new System.Windows.Forms.ContextMenu();
			this.cmnGroup = new System.Windows.Forms.ContextMenu();
			this.cmnGroupClose = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.cmnGroupOpen = new System.Windows.Forms.MenuItem();
			this.cmnGroupCustomize = new System.Windows.Forms.MenuItem();
			this.niTray = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmnTray = new System.Windows.Forms.ContextMenu();
			this.mnRestore = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnExit = new System.Windows.Forms.MenuItem();
			this.sbMain = new System.Windows.Forms.StatusStrip();
			this.pnlToolStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.pnlPercent = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlOffline = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlSecurity = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlError = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlCaretMode = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlExecScripts = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlBody = new System.Windows.Forms.Panel();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.spMain = new System.Windows.Forms.Splitter();
			this.pnlExplorer = new System.Windows.Forms.Panel();
			this.ttMain = new System.Windows.Forms.ToolTip(this.components);
			this.sbMain.SuspendLayout();
			this.pnlBody.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmnTab
			// 
			this.cmnTab.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.cmnClose,
				this.cmnTabSep1,
				this.cmnLeftClose,
				this.cmnOtherClose,
				this.cmnRightClose,
				this.cmnTabSep2,
				this.cmnMoveFirst,
				this.cmnMoveLast,
				this.menuItem2,
				this.cmnLock,
				this.cmnReload,
				this.cmnTitleCopy,
				this.cmnURLCopy,
				this.cmnMerge,
				this.cmnTabSep4,
				this.cmnPopupStatus,
				this.cmnFilter});
			// 
			// cmnClose
			// 
			this.cmnClose.Index = 0;
			this.cmnClose.Text = "このタブを閉じる(&C)";
			this.cmnClose.Click += new System.EventHandler(this.cmnClose_Click);
			// 
			// cmnTabSep1
			// 
			this.cmnTabSep1.Index = 1;
			this.cmnTabSep1.Text = "-";
			// 
			// cmnLeftClose
			// 
			this.cmnLeftClose.Index = 2;
			this.cmnLeftClose.Text = "このタブより左を全て閉じる(&F)";
			this.cmnLeftClose.Click += new System.EventHandler(this.cmnLeftClose_Click);
			// 
			// cmnOtherClose
			// 
			this.cmnOtherClose.Index = 3;
			this.cmnOtherClose.Text = "このタブ以外を全て閉じる(&O)";
			this.cmnOtherClose.Click += new System.EventHandler(this.cmnOtherClose_Click);
			// 
			// cmnRightClose
			// 
			this.cmnRightClose.Index = 4;
			this.cmnRightClose.Text = "このタブより右を全て閉じる(&E)";
			this.cmnRightClose.Click += new System.EventHandler(this.cmnRightClose_Click);
			// 
			// cmnTabSep2
			// 
			this.cmnTabSep2.Index = 5;
			this.cmnTabSep2.Text = "-";
			// 
			// cmnMoveFirst
			// 
			this.cmnMoveFirst.Index = 6;
			this.cmnMoveFirst.Text = "左端に移動(&Z)";
			this.cmnMoveFirst.Click += new System.EventHandler(this.cmnMoveFirst_Click);
			// 
			// cmnMoveLast
			// 
			this.cmnMoveLast.Index = 7;
			this.cmnMoveLast.Text = "右端に移動(&X)";
			this.cmnMoveLast.Click += new System.EventHandler(this.cmnMoveLast_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 8;
			this.menuItem2.Text = "-";
			// 
			// cmnLock
			// 
			this.cmnLock.Index = 9;
			this.cmnLock.Text = "ロック／ロック解除(&L)";
			this.cmnLock.Click += new System.EventHandler(this.cmnLock_Click);
			// 
			// cmnReload
			// 
			this.cmnReload.Index = 10;
			this.cmnReload.Text = "最新の情報に更新(&R)";
			this.cmnReload.Click += new System.EventHandler(this.cmnReload_Click);
			// 
			// cmnTitleCopy
			// 
			this.cmnTitleCopy.Index = 11;
			this.cmnTitleCopy.Text = "タイトルをコピー(&T)";
			this.cmnTitleCopy.Click += new System.EventHandler(this.cmnTitleCopy_Click);
			// 
			// cmnURLCopy
			// 
			this.cmnURLCopy.Index = 12;
			this.cmnURLCopy.Text = "タイトルとURLコピー(&U)";
			this.cmnURLCopy.Click += new System.EventHandler(this.cmnURLCopy_Click);
			// 
			// cmnMerge
			// 
			this.cmnMerge.Index = 13;
			this.cmnMerge.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.cmnMergeX,
				this.cmnMergeY});
			this.cmnMerge.Text = "アクティブタブと結合(&M)";
			// 
			// cmnMergeX
			// 
			this.cmnMergeX.Index = 0;
			this.cmnMergeX.Text = "[｜] 横に並べて結合(&X)";
			this.cmnMergeX.Click += new System.EventHandler(this.cmnMergeX_Click);
			// 
			// cmnMergeY
			// 
			this.cmnMergeY.Index = 1;
			this.cmnMergeY.Text = "[－] 縦に並べて結合(&Y)";
			this.cmnMergeY.Click += new System.EventHandler(this.cmnMergeY_Click);
			// 
			// cmnTabSep4
			// 
			this.cmnTabSep4.Index = 14;
			this.cmnTabSep4.Text = "-";
			// 
			// cmnPopupStatus
			// 
			this.cmnPopupStatus.Index = 15;
			this.cmnPopupStatus.Text = "抑止されたポップアップ(&P)";
			// 
			// cmnFilter
			// 
			this.cmnFilter.Index = 16;
			this.cmnFilter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.cmnImage,
				this.cmnVideo,
				this.cmnSound,
				this.cmnScript,
				this.cmnActiveX,
				this.cmnJava,
				this.cmnMetaRefresh,
				this.cmnPopup,
				this.menuItem1,
				this.cmnAllCheck});
			this.cmnFilter.Text = "フィルタ(&S)";
			// 
			// cmnImage
			// 
			this.cmnImage.Index = 0;
			this.cmnImage.Text = "&Image";
			this.cmnImage.Click += new System.EventHandler(this.cmnImage_Click);
			// 
			// cmnVideo
			// 
			this.cmnVideo.Index = 1;
			this.cmnVideo.Text = "&Video";
			this.cmnVideo.Click += new System.EventHandler(this.cmnVideo_Click);
			// 
			// cmnSound
			// 
			this.cmnSound.Index = 2;
			this.cmnSound.Text = "&BGM";
			this.cmnSound.Click += new System.EventHandler(this.cmnSound_Click);
			// 
			// cmnScript
			// 
			this.cmnScript.Index = 3;
			this.cmnScript.Text = "&Script";
			this.cmnScript.Click += new System.EventHandler(this.cmnScript_Click);
			// 
			// cmnActiveX
			// 
			this.cmnActiveX.Index = 4;
			this.cmnActiveX.Text = "&ActiveX";
			this.cmnActiveX.Click += new System.EventHandler(this.cmnActiveX_Click);
			// 
			// cmnJava
			// 
			this.cmnJava.Index = 5;
			this.cmnJava.Text = "&Java";
			this.cmnJava.Click += new System.EventHandler(this.cmnJava_Click);
			// 
			// cmnMetaRefresh
			// 
			this.cmnMetaRefresh.Index = 6;
			this.cmnMetaRefresh.Text = "&Meta Refresh";
			this.cmnMetaRefresh.Click += new System.EventHandler(this.cmnMetaRefresh_Click);
			// 
			// cmnPopup
			// 
			this.cmnPopup.Index = 7;
			this.cmnPopup.Text = "&Popup";
			this.cmnPopup.Click += new System.EventHandler(this.cmnPopup_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 8;
			this.menuItem1.Text = "-";
			// 
			// cmnAllCheck
			// 
			this.cmnAllCheck.Index = 9;
			this.cmnAllCheck.Text = "全てオン(&X)";
			this.cmnAllCheck.Click += new System.EventHandler(this.cmnAllCheck_Click);
			// 
			// dlgSave
			// 
			this.dlgSave.DefaultExt = "dat";
			// 
			// dlgOpen
			// 
			this.dlgOpen.Multiselect = true;
			// 
			// pnlRebar
			// 
			this.pnlRebar.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlRebar.Location = new System.Drawing.Point(0, 0);
			this.pnlRebar.Name = "pnlRebar";
			this.pnlRebar.Size = new System.Drawing.Size(510, 24);
			this.pnlRebar.TabIndex = 0;
			// 
			// cmnGroup
			// 
			this.cmnGroup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.cmnGroupClose,
				this.menuItem3,
				this.cmnGroupOpen,
				this.cmnGroupCustomize});
			// 
			// cmnGroupClose
			// 
			this.cmnGroupClose.Index = 0;
			this.cmnGroupClose.Text = "このグループを閉じる(&C)";
			this.cmnGroupClose.Click += new System.EventHandler(this.cmnGroupClose_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// cmnGroupOpen
			// 
			this.cmnGroupOpen.Index = 2;
			this.cmnGroupOpen.Text = "グループの新規作成(&N)";
			this.cmnGroupOpen.Click += new System.EventHandler(this.cmnGroupOpen_Click);
			// 
			// cmnGroupCustomize
			// 
			this.cmnGroupCustomize.Index = 3;
			this.cmnGroupCustomize.Text = "グループのカスタマイズ(&R)...";
			this.cmnGroupCustomize.Click += new System.EventHandler(this.cmnGroupCustomize_Click);
			// 
			// niTray
			// 
			this.niTray.ContextMenu = this.cmnTray;
			this.niTray.Icon = ((System.Drawing.Icon)(resources.GetObject("niTray.Icon")));
			this.niTray.Text = "fub";
			this.niTray.Click += new System.EventHandler(this.niTray_Click);
			// 
			// cmnTray
			// 
			this.cmnTray.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnRestore,
				this.menuItem4,
				this.mnExit});
			// 
			// mnRestore
			// 
			this.mnRestore.DefaultItem = true;
			this.mnRestore.Index = 0;
			this.mnRestore.Text = "元のサイズに戻す(&R)";
			this.mnRestore.Click += new System.EventHandler(this.mnRestore_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "-";
			// 
			// mnExit
			// 
			this.mnExit.Index = 2;
			this.mnExit.Text = "fubの終了(&X)";
			this.mnExit.Click += new System.EventHandler(this.mnExit_Click);
			// 
			// sbMain
			// 
			this.sbMain.AllowDrop = true;
			this.sbMain.AutoSize = false;
			this.sbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.pnlToolStatus,
				this.pnlStatus,
				this.pnlProgress,
				this.pnlPercent,
				this.pnlOffline,
				this.pnlSecurity,
				this.pnlError,
				this.pnlCaretMode,
				this.pnlExecScripts});
			this.sbMain.Location = new System.Drawing.Point(0, 428);
			this.sbMain.Name = "sbMain";
			this.sbMain.Size = new System.Drawing.Size(510, 22);
			this.sbMain.TabIndex = 12;
			this.sbMain.DragOver += new System.Windows.Forms.DragEventHandler(this.sbMain_DragOver);
			this.sbMain.DragDrop += new System.Windows.Forms.DragEventHandler(this.sbMain_DragDrop);
			// 
			// pnlToolStatus
			// 
			this.pnlToolStatus.AutoSize = false;
			this.pnlToolStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.pnlToolStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.pnlToolStatus.Margin = new System.Windows.Forms.Padding(0, 3, 2, 2);
			this.pnlToolStatus.Name = "pnlToolStatus";
			this.pnlToolStatus.Size = new System.Drawing.Size(200, 17);
			this.pnlToolStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pnlToolStatus.Visible = false;
			// 
			// pnlStatus
			// 
			this.pnlStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.pnlStatus.Name = "pnlStatus";
			this.pnlStatus.Size = new System.Drawing.Size(35, 17);
			this.pnlStatus.Spring = true;
			this.pnlStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlProgress
			// 
			this.pnlProgress.AutoSize = false;
			this.pnlProgress.Name = "pnlProgress";
			this.pnlProgress.Size = new System.Drawing.Size(100, 16);
			this.pnlProgress.Visible = false;
			// 
			// pnlPercent
			// 
			this.pnlPercent.AutoSize = false;
			this.pnlPercent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.pnlPercent.Name = "pnlPercent";
			this.pnlPercent.Size = new System.Drawing.Size(40, 17);
			this.pnlPercent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.pnlPercent.Visible = false;
			// 
			// pnlOffline
			// 
			this.pnlOffline.AutoSize = false;
			this.pnlOffline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pnlOffline.Image = global::fub.Properties.Resources.Offline;
			this.pnlOffline.Name = "pnlOffline";
			this.pnlOffline.Size = new System.Drawing.Size(16, 17);
			this.pnlOffline.Visible = false;
			// 
			// pnlSecurity
			// 
			this.pnlSecurity.AutoSize = false;
			this.pnlSecurity.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pnlSecurity.Image = global::fub.Properties.Resources.Security;
			this.pnlSecurity.Name = "pnlSecurity";
			this.pnlSecurity.Size = new System.Drawing.Size(16, 17);
			this.pnlSecurity.Visible = false;
			// 
			// pnlError
			// 
			this.pnlError.AutoSize = false;
			this.pnlError.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pnlError.Image = global::fub.Properties.Resources.ScriptError;
			this.pnlError.Name = "pnlError";
			this.pnlError.Size = new System.Drawing.Size(16, 17);
			this.pnlError.Visible = false;
			this.pnlError.MouseEnter += new System.EventHandler(this.pnlError_MouseEnter);
			this.pnlError.MouseLeave += new System.EventHandler(this.pnlError_MouseLeave);
			// 
			// pnlCaretMode
			// 
			this.pnlCaretMode.AutoSize = false;
			this.pnlCaretMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.pnlCaretMode.Margin = new System.Windows.Forms.Padding(5, 3, 5, 2);
			this.pnlCaretMode.Name = "pnlCaretMode";
			this.pnlCaretMode.Size = new System.Drawing.Size(11, 17);
			this.pnlCaretMode.Text = "I";
			this.pnlCaretMode.Visible = false;
			// 
			// pnlExecScripts
			// 
			this.pnlExecScripts.AutoSize = false;
			this.pnlExecScripts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pnlExecScripts.DoubleClickEnabled = true;
			this.pnlExecScripts.Image = global::fub.Properties.Resources.US;
			this.pnlExecScripts.Name = "pnlExecScripts";
			this.pnlExecScripts.Size = new System.Drawing.Size(16, 17);
			this.pnlExecScripts.Visible = false;
			this.pnlExecScripts.MouseEnter += new System.EventHandler(this.pnlExecScripts_MouseEnter);
			this.pnlExecScripts.MouseLeave += new System.EventHandler(this.pnlExecScripts_MouseLeave);
			this.pnlExecScripts.DoubleClick += new System.EventHandler(this.pnlExecScripts_DoubleClick);
			this.pnlExecScripts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlExecScripts_MouseDown);
			// 
			// pnlBody
			// 
			this.pnlBody.Controls.Add(this.pnlMain);
			this.pnlBody.Controls.Add(this.spMain);
			this.pnlBody.Controls.Add(this.pnlExplorer);
			this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBody.Location = new System.Drawing.Point(0, 24);
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.Size = new System.Drawing.Size(510, 404);
			this.pnlBody.TabIndex = 13;
			// 
			// pnlMain
			// 
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(139, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(371, 404);
			this.pnlMain.TabIndex = 0;
			// 
			// spMain
			// 
			this.spMain.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.spMain.Location = new System.Drawing.Point(136, 0);
			this.spMain.Name = "spMain";
			this.spMain.Size = new System.Drawing.Size(3, 404);
			this.spMain.TabIndex = 10;
			this.spMain.TabStop = false;
			// 
			// pnlExplorer
			// 
			this.pnlExplorer.BackColor = System.Drawing.SystemColors.Control;
			this.pnlExplorer.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlExplorer.Location = new System.Drawing.Point(0, 0);
			this.pnlExplorer.Name = "pnlExplorer";
			this.pnlExplorer.Size = new System.Drawing.Size(136, 404);
			this.pnlExplorer.TabIndex = 0;
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(510, 450);
			this.Controls.Add(this.pnlBody);
			this.Controls.Add(this.sbMain);
			this.Controls.Add(this.pnlRebar);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "fuckin uni$ys browser";
			this.sbMain.ResumeLayout(false);
			this.sbMain.PerformLayout();
			this.pnlBody.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		[STAThread]
		static void Main(string[] args)
		{
			// Resets the floating-point control word to the C runtime default before any other
			// code runs.
			_controlfp(_CW_DEFAULT, 0xfffff);

			// Both calls must happen before any window is created, so they come before the form.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// The key is the lowercased startup path with backslashes removed plus a suffix, so
			// copies in different folders do not block each other; "C:\Apps\fub" gives
			// "c:appsfubfubmutex".
			using (SingleProgramInstance sev = new SingleProgramInstance(Application.StartupPath.ToLower().Replace(@"\", "") + "fubmutex"))
			{
				// Up to three attempts: if the running copy exits while this one waits, the loop
				// retries and this process may become the single instance.
				for (int i = 0; i < 3; i++)
				{
					// シングルインスタンス
					if (sev.IsSingleInstance)
					{
					    // Declared outside the try so the finally block can still reach a form
					    // whose run threw.
					    MainForm mainForm = null;
						bool isErrorEnd = false;

						try
						{
							mainForm = new MainForm();

							Application.Run(mainForm);
						}

						catch (System.AccessViolationException e)
						{
							isErrorEnd = true;

							MessageBox.Show("IEコンポーネントが保護違反を起こしました。\r\n\r\n再現性があり、IEで同様の操作をしても落ちないことを確認された場合は\r\n直せる可能性がありますのでご報告ください。\r\n\r\n" + e.Message + "\r\n" + e.StackTrace, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						catch (Exception e)
						{
							isErrorEnd = true;

							if (DialogResult.Yes == MessageBox.Show("回復不能なエラーが発生しました。\r\n以下のエラー内容をクリップボードにコピーしてもよろしいですか？\r\n\r\n" + e.Message + "\r\n" + e.StackTrace, "エラー", MessageBoxButtons.YesNo, MessageBoxIcon.Error))
							{
								Common.SafeClipboardCopy(e.Message + "\r\n" + e.StackTrace);
							}
						}

						finally
						{
							// Saving happens only after an exception and only if the constructor
							// finished.
							if (isErrorEnd && mainForm != null)
							{
								if (mainForm._groupMode)
								{
									string restorePath = Config.Instance.ConfigFilePath;
									if (!Directory.Exists(restorePath))
									{
										Directory.CreateDirectory(restorePath);
									}
									restorePath += @"\restore.dat";											

									// Each group's options are collected into one array, and its
									// URL list is written to restore.dat. The flag passed is false
									// only for the first group.
									CGroupOption cGroupOption = new CGroupOption(Config.Instance.ConfigFilePath + @"\group.xml");
									GroupOption[] groupOptions = new GroupOption[mainForm.groupTab.TabPages.Count];
									for (int j = 0; j < mainForm.groupTab.TabPages.Count; j++)
									{
										BrowserTabControl tabControl = mainForm.groupTab.GetTabControl(j);

										groupOptions[j] = tabControl.GroupOption;
										tabControl.AddUrlList(restorePath, (0 < j));
									}

									cGroupOption.SaveGroupOption(groupOptions, false);
								}

								else
								{
									// With StartupType 2 the active tab list goes to the log
									// folder, as HTML or as .dat depending on SaveHTML; any other
									// value writes it to restore.dat.
									if (2 == Config.Instance.StartupOption.StartupType)
									{
										if (Config.Instance.StartupOption.SaveHTML)
										{
											mainForm.groupTab.ActiveTabControl.SaveUrlListToHTML(mainForm.logFolder + @"log.html");
										}
										else
										{
											mainForm.groupTab.ActiveTabControl.SaveUrlList(mainForm.logFolder + @"log.dat");
										}
									}
									else
									{
										string restorePath = Config.Instance.ConfigFilePath;
										if (!Directory.Exists(restorePath))
										{
											Directory.CreateDirectory(restorePath);
										}
										restorePath += @"\restore.dat";											

										mainForm.groupTab.ActiveTabControl.SaveUrlList(restorePath);
									}
								}
							}
						}

						// The owning instance leaves Main once its form has closed, normally or by
						// error.
						return;
					}

					string folder = Application.StartupPath + TEMP;
					try
					{
						// Polls up to 600 times at 100 ms, about 60 seconds, and stops early when
						// the handle file appears or this process becomes the single instance.
						for (int j = 0; j < 600; j++)
						{
							if (File.Exists(folder + "fub.hwnd") || sev.IsSingleInstance)
							{
								break;
							}

							Thread.Sleep(100);
						}

						if (sev.IsSingleInstance)
						{
							continue;
						}

						// 既存のウィンドウを最前面へ
						using (StreamReader sr = new StreamReader(folder + "fub.hwnd"))
						{
							string line = sr.ReadLine();
							sr.Close();

							// The handle file's first line is parsed as a 32-bit integer; a
							// malformed line throws and the catch below ends startup.
							IntPtr handle = (IntPtr)Convert.ToInt32(line);

							// Counts arguments not starting with "-"; for "a.html -x b.html" c is
							// 2, so the temp file gets the "multi" prefix.
							int c = 0;
							for (int j = 0; j < args.Length; j++)
							{
								if (!args[j].StartsWith("-"))
								{
									++c;
								}
							}

							string prefix = "fub";
							if (1 < c)
							{
								prefix = "multi";
							}

							string tmp = Common.CreateTempFile(prefix);

							// Writes one URL per line in Shift-JIS, skipping option arguments.
							using (StreamWriter sw = new StreamWriter(tmp, false, Encoding.GetEncoding("sjis")))
							{
								for (int j = 0; j < args.Length; j++)
								{
									if (!args[j].StartsWith("-"))
									{
										sw.WriteLine(Common.GetUrlFromArg(args[j]));
									}
								}

								sw.Close();
							}

		                    //COPYDATASTRUCT構造体のインスタンスを作成
		                    Win32API.COPYDATASTRUCT cds = new Win32API.COPYDATASTRUCT();
		                    // Only the file name is sent, not the full path; cbData adds one for
		                    // the terminator.
		                    cds.lpData = System.IO.Path.GetFileName(tmp);
		                    cds.cbData = cds.lpData.Length + 1;

		                    //構造体をIntPtrにコピー
		                    IntPtr ptrCds = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
		                    Marshal.StructureToPtr(cds, ptrCds, false);

		                    // SendMessage returns only after the target window has handled the
		                    // message, so the buffer can be freed right after.
		                    Win32API.SendMessage(handle, Win32API.WM_COPYDATA, handle, ptrCds);

		                    //IntPtrのメモリを開放
		                    Marshal.FreeHGlobal(ptrCds);

						}

						return;
					}

					catch
					{
						// Any failure, such as a missing file or bad handle, leaves the loop, and
						// the process exits without opening a form.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Settings are copied before the dialog opens so each one can be compared afterwards; only
		/// the affected parts are refreshed.
		/// </summary>
		private void ShowOption()
		{
			bool useOrder = Config.Instance.FavoritesOption.UseOrder;
			bool useFolderOpen = Config.Instance.FavoritesOption.UseFolderOpen;
			bool useAddHere = Config.Instance.FavoritesOption.UseAddHere;
			bool displayIcon = Config.Instance.FavoritesOption.DisplayIcon;
			bool displayLinkBarIcon = Config.Instance.FavoritesOption.DisplayLinkBarIcon;
			bool displayLinkBarFavicon = Config.Instance.FavoritesOption.DisplayLinkBarFavicon;
			bool displayFaviconOnly = Config.Instance.FavoritesOption.DisplayFaviconOnly;
			bool displayIconOnly = Config.Instance.FavoritesOption.DisplayIconOnly;
			bool autoMnemonic = Config.Instance.FavoritesOption.AutoMnemonic;
			bool multipleColumn = Config.Instance.FavoritesOption.MultipleColumn;
			int column = Config.Instance.FavoritesOption.Column;
			bool useFavoritesWidth = Config.Instance.FavoritesOption.UseFavoritesWidth;
			int favoritesWidth = Config.Instance.FavoritesOption.FavoritesWidth;
			bool rightSideExplorerBar = Config.Instance.GeneralOption.RightSideExplorerBar;
			bool autoIMEOff = Config.Instance.AddressBarOption.AutoIMEOff;
			bool singleSelect = Config.Instance.AddressBarOption.SingleSelect;
			using (OptionForm frmOption = new OptionForm(listFolder))
			{
				if (DialogResult.OK == frmOption.ShowDialog(this))
				{
					if (useOrder != Config.Instance.FavoritesOption.UseOrder ||
						useFolderOpen != Config.Instance.FavoritesOption.UseFolderOpen ||
						useAddHere != Config.Instance.FavoritesOption.UseAddHere ||
						displayIcon != Config.Instance.FavoritesOption.DisplayIcon ||
						displayIconOnly != Config.Instance.FavoritesOption.DisplayIconOnly ||
						displayFaviconOnly != Config.Instance.FavoritesOption.DisplayFaviconOnly ||
						displayLinkBarFavicon != Config.Instance.FavoritesOption.DisplayLinkBarFavicon ||
						displayLinkBarIcon != Config.Instance.FavoritesOption.DisplayLinkBarIcon ||
						autoMnemonic != Config.Instance.FavoritesOption.AutoMnemonic ||
						multipleColumn != Config.Instance.FavoritesOption.MultipleColumn ||
						column != Config.Instance.FavoritesOption.Column ||
						useFavoritesWidth != Config.Instance.FavoritesOption.UseFavoritesWidth ||
						favoritesWidth != Config.Instance.FavoritesOption.FavoritesWidth)
					{
						ReloadFavorites();
					}

					if (rightSideExplorerBar != Config.Instance.GeneralOption.RightSideExplorerBar)
					{
						if (Config.Instance.GeneralOption.RightSideExplorerBar)
						{
							// The splitter is docked to the same side as the explorer panel so it
							// stays next to it.
							this.pnlExplorer.Dock = DockStyle.Right;
							this.spMain.Dock = DockStyle.Right;
						}
						else
						{
							this.pnlExplorer.Dock = DockStyle.Left;
							this.spMain.Dock = DockStyle.Left;
						}
					}

					if (useFavoritesWidth != Config.Instance.FavoritesOption.UseFavoritesWidth ||
						favoritesWidth != Config.Instance.FavoritesOption.FavoritesWidth)
					{
						// A change in favorites width means both toolbars rebuild their items.
						this.tbMain.UpdateItems();
						this.tbLink.UpdateItems();
					}

					if (autoIMEOff != Config.Instance.AddressBarOption.AutoIMEOff ||
						singleSelect != Config.Instance.AddressBarOption.SingleSelect)
					{
						this.tbAddress.UpdateSetting();
					}

					if (Config.Instance.GeneralOption.ShortTitle)
					{
						Caption = " - fub";
					}
					else
					{
						Caption = " - fuckin uni$ys browser";
					}
					// A TaskTray value of 0 hides the tray icon; any other value shows it.
					this.niTray.Visible = (Config.Instance.GeneralOption.TaskTray == 0) ? false : true;
				}
				// These steps run even when the dialog is cancelled, and focus then returns to the
				// active tab's browser.
				this.groupTab.UpdateSetting();

				this.OpenSQLite(true);
				this.groupTab.ActiveTabControl.SetFocusWB();
			}
		}
	}
}
