/*
 * Hosts a WebBrowser control (CWebBrowser) in its own window for pages that open as separate
 * windows, with a read-only URL box, a content filter drop-down, an attach button and a status
 * bar. The constructor takes a browser that already exists, hooks its events, sizes and places the
 * window from the browser's requested size and position or from saved settings, and registers the
 * form in Config.Instance.PopupForms. Browser events update the caption, status text, URL box,
 * lock icon and window geometry, and new-window requests open further PopupForms that reuse this
 * browser's DownloadControl flags. The filter items toggle DownloadControl bits and then refresh
 * the page. Attaching or closing runs removeEvents once, which unhooks every handler and may save
 * the window position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SHDocVw;

namespace fub {
	public class PopupForm : System.Windows.Forms.Form {
		/// <summary>
		/// Values of the command field in CommandStateChange events for the forward and back
		/// commands.
		/// </summary>
		private const int CSC_NAVIGATEFORWARD = 1;
		private const int CSC_NAVIGATEBACK = 2;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusStrip stPopup;
		private System.Windows.Forms.ToolStripStatusLabel pnlText;
		private System.Windows.Forms.ToolStripStatusLabel pnlSecureIcon;
		private System.Windows.Forms.Panel pnlWB;
		private System.Windows.Forms.ToolStrip tsPopup;
		private System.Windows.Forms.ToolStripTextBox txtURL;
		private System.Windows.Forms.ToolStripButton btnAttach;
		private System.Windows.Forms.ToolStripSplitButton btnFilter;
		private System.Windows.Forms.ToolStripMenuItem mnImage;
		private System.Windows.Forms.ToolStripMenuItem mnVideo;
		private System.Windows.Forms.ToolStripMenuItem mnBGM;
		private System.Windows.Forms.ToolStripMenuItem mnScript;
		private System.Windows.Forms.ToolStripMenuItem mnActiveX;
		private System.Windows.Forms.ToolStripMenuItem mnJava;
		private System.Windows.Forms.ToolStripMenuItem mnMetaRefresh;
		public CWebBrowser wb;
		private MainForm frmMain;
		/// <summary>
		/// Last enable states reported by OnCommandStateChange, handed to MainForm.AttachTab when
		/// the popup becomes a tab.
		/// </summary>
		private bool enableForward;
		private bool enableBack;

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fub.PopupForm));
			this.stPopup = new System.Windows.Forms.StatusStrip();
			this.pnlText = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlSecureIcon = new System.Windows.Forms.ToolStripStatusLabel();
			this.pnlWB = new System.Windows.Forms.Panel();
			this.tsPopup = new System.Windows.Forms.ToolStrip();
			this.txtURL = new System.Windows.Forms.ToolStripTextBox();
			this.btnFilter = new System.Windows.Forms.ToolStripSplitButton();
			this.mnImage = new System.Windows.Forms.ToolStripMenuItem();
			this.mnVideo = new System.Windows.Forms.ToolStripMenuItem();
			this.mnBGM = new System.Windows.Forms.ToolStripMenuItem();
			this.mnScript = new System.Windows.Forms.ToolStripMenuItem();
			this.mnActiveX = new System.Windows.Forms.ToolStripMenuItem();
			this.mnJava = new System.Windows.Forms.ToolStripMenuItem();
			this.mnMetaRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.btnAttach = new System.Windows.Forms.ToolStripButton();
			this.stPopup.SuspendLayout();
			this.tsPopup.SuspendLayout();
			this.SuspendLayout();
			this.stPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pnlText,
            this.pnlSecureIcon});
			this.stPopup.Location = new System.Drawing.Point(0, 251);
			this.stPopup.Name = "stPopup";
			this.stPopup.Size = new System.Drawing.Size(292, 22);
			this.stPopup.TabIndex = 2;
			this.pnlText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.pnlText.Name = "pnlText";
			this.pnlText.Size = new System.Drawing.Size(277, 17);
			this.pnlText.Spring = true;
			this.pnlText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pnlSecureIcon.Image = global::fub.Properties.Resources.Security;
			this.pnlSecureIcon.Name = "pnlSecureIcon";
			this.pnlSecureIcon.Size = new System.Drawing.Size(16, 17);
			this.pnlSecureIcon.Visible = false;
			this.pnlWB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlWB.Location = new System.Drawing.Point(0, 25);
			this.pnlWB.Name = "pnlWB";
			this.pnlWB.Size = new System.Drawing.Size(292, 226);
			this.pnlWB.TabIndex = 4;
			this.tsPopup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtURL,
            this.btnFilter,
            this.btnAttach});
			this.tsPopup.Location = new System.Drawing.Point(0, 0);
			this.tsPopup.Name = "tsPopup";
			this.tsPopup.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.tsPopup.Size = new System.Drawing.Size(292, 25);
			this.tsPopup.TabIndex = 6;
			this.tsPopup.Resize += new System.EventHandler(this.tsPopup_Resize);
			this.txtURL.AutoSize = false;
			this.txtURL.BackColor = System.Drawing.SystemColors.Window;
			this.txtURL.Name = "txtURL";
			this.txtURL.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.txtURL.ReadOnly = true;
			this.txtURL.Size = new System.Drawing.Size(183, 25);
			this.btnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnImage,
            this.mnVideo,
            this.mnBGM,
            this.mnScript,
            this.mnActiveX,
            this.mnJava,
            this.mnMetaRefresh});
			this.btnFilter.Image = ((System.Drawing.Image)(resources.GetObject("btnFilter.Image")));
			this.btnFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.btnFilter.Size = new System.Drawing.Size(68, 22);
			this.btnFilter.Text = "全て許可";
			this.btnFilter.ButtonClick += new System.EventHandler(this.btnFilter_ButtonClick);
			this.btnFilter.DropDownOpening += new System.EventHandler(this.btnFilter_DropDownOpening);
			this.mnImage.Name = "mnImage";
			this.mnImage.Size = new System.Drawing.Size(146, 22);
			this.mnImage.Text = "&Image";
			this.mnImage.Click += new System.EventHandler(this.mnImage_Click);
			this.mnVideo.Name = "mnVideo";
			this.mnVideo.Size = new System.Drawing.Size(146, 22);
			this.mnVideo.Text = "&Video";
			this.mnVideo.Click += new System.EventHandler(this.mnVideo_Click);
			this.mnBGM.Name = "mnBGM";
			this.mnBGM.Size = new System.Drawing.Size(146, 22);
			this.mnBGM.Text = "&BGM";
			this.mnBGM.Click += new System.EventHandler(this.mnBGM_Click);
			this.mnScript.Name = "mnScript";
			this.mnScript.Size = new System.Drawing.Size(146, 22);
			this.mnScript.Text = "&Script";
			this.mnScript.Click += new System.EventHandler(this.mnScript_Click);
			this.mnActiveX.Name = "mnActiveX";
			this.mnActiveX.Size = new System.Drawing.Size(146, 22);
			this.mnActiveX.Text = "&ActiveX";
			this.mnActiveX.Click += new System.EventHandler(this.mnActiveX_Click);
			this.mnJava.Name = "mnJava";
			this.mnJava.Size = new System.Drawing.Size(146, 22);
			this.mnJava.Text = "&Java";
			this.mnJava.Click += new System.EventHandler(this.mnJava_Click);
			this.mnMetaRefresh.Name = "mnMetaRefresh";
			this.mnMetaRefresh.Size = new System.Drawing.Size(146, 22);
			this.mnMetaRefresh.Text = "&Meta Refresh";
			this.mnMetaRefresh.Click += new System.EventHandler(this.mnMetaRefresh_Click);
			this.btnAttach.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAttach.Image = global::fub.Properties.Resources.attach;
			this.btnAttach.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAttach.Name = "btnAttach";
			this.btnAttach.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.btnAttach.Size = new System.Drawing.Size(23, 22);
			this.btnAttach.ToolTipText = "ポップアップをタブに変換します";
			this.btnAttach.Click += new System.EventHandler(this.btnAttach_Click);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.pnlWB);
			this.Controls.Add(this.tsPopup);
			this.Controls.Add(this.stPopup);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PopupForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "PopupForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PopupForm_FormClosing);
			this.stPopup.ResumeLayout(false);
			this.stPopup.PerformLayout();
			this.tsPopup.ResumeLayout(false);
			this.tsPopup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override void Dispose(bool disposing) {
			// Removing this form first means later Count checks see only the popups still open.
			// After an attach, wb is null here, so the browser now owned by the main form is not
			// disposed.
			Config.Instance.PopupForms.Remove(this);
			if (wb != null) {
				try {
					wb.Dispose();
					wb = null;
				} catch {
				}
			}
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public PopupForm(MainForm frmMain, CWebBrowser wb) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			this.frmMain = frmMain;
			
			this.SuspendLayout();
			stPopup.Font = SystemInformation.MenuFont;
			txtURL.Font = SystemInformation.MenuFont;
			this.wb = wb;
			((System.ComponentModel.ISupportInitialize)(this.wb)).BeginInit();
			wb.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			wb.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			wb.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(OnNavigateComplete2);
			wb.CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			wb.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(OnNewWindow2);
			wb.NewWindow3 += new AxSHDocVw.DWebBrowserEvents2_NewWindow3EventHandler(OnNewWindow3);
			wb.ScriptError += new EventHandler(OnScriptError);
			wb.SetSecureLockIcon += new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			wb.WindowSetHeight += new AxSHDocVw.DWebBrowserEvents2_WindowSetHeightEventHandler(OnWindowSetHeight);
			wb.WindowSetLeft += new AxSHDocVw.DWebBrowserEvents2_WindowSetLeftEventHandler(OnWindowSetLeft);
			wb.WindowSetTop += new AxSHDocVw.DWebBrowserEvents2_WindowSetTopEventHandler(OnWindowSetTop);
			wb.WindowSetWidth += new AxSHDocVw.DWebBrowserEvents2_WindowSetWidthEventHandler(OnWindowSetWidth);
			wb.Dock = DockStyle.Fill;
			wb.Enabled = true;
			wb.TabIndex = 0;
			wb.TabStop = false;
			pnlWB.Controls.Add(this.wb);

			((System.ComponentModel.ISupportInitialize)(this.wb)).EndInit();
			wb.TheaterMode = Config.Instance.GeneralOption.FlatScrollbar;
			wb.RegisterAsDropTarget = true;
			wb.RegisterAsBrowser = true;
			wb.Initialize();

			if (0 < this.wb.PopupHeight) {
				// Only the browser area takes the requested height, and the toolbar and status bar
				// keep theirs: a 273 high form with a 226 high browser and PopupHeight 400 becomes
				// 273 - 226 + 400 = 447.
				this.Height = this.Height - this.wb.Height + this.wb.PopupHeight;
			}
			if (0 < this.wb.PopupWidth) {
				this.Width = this.wb.PopupWidth;
			}
			// Count is still zero for the first popup, because this form is added only at the end.
			// That first popup takes the saved position; later ones use the browser's requested
			// Top and Left when they are not negative.
			if (Config.Instance.PopupForms.Count == 0) {
				this.Top = Config.Instance.WindowSetting.PopupTop;
				this.Left = Config.Instance.WindowSetting.PopupLeft;
			} else {
				if (0 <= this.wb.PopupTop) {
					this.Top = this.wb.PopupTop;
				}
				if (0 <= this.wb.PopupLeft) {
					this.Left = this.wb.PopupLeft;
				}
			}
			this.ResumeLayout(false);
			Config.Instance.PopupForms.Add(this);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			bool Alt = ((int)Keys.Alt == ((int)keyData & (int)Keys.Alt));
			bool Control = ((int)Keys.Control == ((int)keyData & (int)Keys.Control));
			bool Shift = ((int)Keys.Shift == ((int)keyData & (int)Keys.Shift));
			// Masks off the modifier bits so only the key itself is compared.
			Keys key = keyData & Keys.KeyCode;
			// Alt+F4 or Alt+W, with no Ctrl or Shift, closes the popup.
			if ((Alt && !Control && !Shift && key == Keys.F4) || (Alt && !Control && !Shift && key == Keys.W)) {
				Close();
				return true;
			} else {
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
		
	
		private void OnNavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e) {
			String url = e.uRL.ToString();
			SHDocVw.IWebBrowser2 wb2 = e.pDisp as SHDocVw.IWebBrowser2;
			bool bChild = false;
			// A dispatch that has a Parent is treated as a frame inside the page, so its URL is
			// not shown.
			if (wb2 != null && wb2.Parent != null) {
				bChild = true;
			}
			bool isFile = Common.CheckContentType(url);
			// The URL box shows about:blank, URLs containing "://" and drive paths containing
			// ":\". Anything containing "script:", anything Common.CheckContentType accepts, and
			// frame navigations are left out.
			if ("about:blank" == url || 0 <= url.IndexOf("://") || 0 <= url.IndexOf(":\\")) {
				if (0 > url.ToLower().IndexOf("script:") && !isFile && !bChild) {
					txtURL.Text = url;
				}
			}
			wb.SetFocus(pnlWB.Handle);
		}

		private void OnCommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e) {
			switch (e.command) {
				case CSC_NAVIGATEFORWARD: {
						enableForward = e.enable;
						break;
					}
				case CSC_NAVIGATEBACK: {
						enableBack = e.enable;
						break;
					}
			}
		}

		void OnNewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e) {
			// Once removeEvents has run, this popup refuses new windows.
			if (_removed) {
				e.cancel = true;
				return;
			}
			e.cancel = false;
			// The child gets a new browser with this one's DownloadControl flags. Passing its
			// Application back through ppDisp makes the new window the target of the navigation.
			PopupForm popup = new PopupForm(frmMain, new CWebBrowser(wb.DownloadControl));
			e.ppDisp = popup.wb.Application;
			popup.Show();

		}

		void OnNewWindow3(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow3Event e) {
			if (_removed) {
				e.cancel = true;
				return;
			}
			// javascript: URLs, and URLs without "://" other than about:blank, do not open a
			// window. They are navigated in this popup instead, and any failure is swallowed.
			if (e.bstrUrl.StartsWith("javascript:") || (0 > e.bstrUrl.IndexOf("://") && "about:blank" != e.bstrUrl)) {
				e.cancel = true;
				//リンク先をnavigateする。
				try {
					Object flags = System.Reflection.Missing.Value;
					wb.Navigate(e.bstrUrl, ref flags, ref flags, ref flags, ref flags);
				} catch {
				}
			}
		}
		private void OnSetSecureLockIcon(object sender, AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEvent e) {
			// Any nonzero lock-icon value shows the secure icon.
			this.pnlSecureIcon.Visible = (0 != e.secureLockIcon);
		}

		void OnScriptError(object sender, EventArgs e) {
		}

		void OnWindowSetHeight(object sender, AxSHDocVw.DWebBrowserEvents2_WindowSetHeightEvent e) {
			// Same chrome-keeping height calculation as in the constructor.
			this.Height = this.Height - wb.Height + e.height;
		}
		void OnWindowSetWidth(object sender, AxSHDocVw.DWebBrowserEvents2_WindowSetWidthEvent e) {
			this.Width = e.width;
		}
		void OnWindowSetTop(object sender, AxSHDocVw.DWebBrowserEvents2_WindowSetTopEvent e) {
			this.Top = e.top;
		}
		void OnWindowSetLeft(object sender, AxSHDocVw.DWebBrowserEvents2_WindowSetLeftEvent e) {
			this.Left = e.left;
		}

		void OnTitleChange(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e) {
			// Titles that Common.IsNull reports as empty after trimming leave the previous caption
			// in place.
			if (Common.IsNull(e.text.Trim()))
				return;
			this.Text = e.text;
		}

		void OnStatusTextChange(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e) {
			pnlText.Text = e.text;
		}

		private void tsPopup_Resize(object sender, EventArgs e) {
			// The URL box fills what the other two buttons leave, less 4 pixels: 292 - 68 - 23 - 4
			// = 197.
			txtURL.Width = tsPopup.ClientSize.Width - btnFilter.Width - btnAttach.Width - 4;
		}

		private void btnAttach_Click(object sender, System.EventArgs e) {
			// removeEvents runs while wb is still set, because it dereferences wb. wb is then
			// nulled so that Dispose leaves the attached browser alone. The FormClosing call to
			// removeEvents returns early thanks to the guard.
			removeEvents();
			this.frmMain.AttachTab(wb, enableForward, enableBack);
			wb = null;
			this.Close();
		}

		private void PopupForm_FormClosing(object sender, FormClosingEventArgs e) {
			removeEvents();
		}

		/// <summary>
		/// Set once by removeEvents. It makes further calls no-ops and makes both new-window
		/// handlers cancel.
		/// </summary>
		private bool _removed;
		private void removeEvents() {
			if (_removed) {
				return;
			}
			_removed = true;
			wb.TitleChange -= new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(OnTitleChange);
			wb.StatusTextChange -= new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(OnStatusTextChange);
			wb.NavigateComplete2 -= new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(OnNavigateComplete2);
			wb.CommandStateChange -= new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(OnCommandStateChange);
			wb.NewWindow2 -= new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(OnNewWindow2);
			wb.NewWindow3 -= new AxSHDocVw.DWebBrowserEvents2_NewWindow3EventHandler(OnNewWindow3);
			wb.ScriptError -= new EventHandler(OnScriptError);
			wb.SetSecureLockIcon -= new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEventHandler(OnSetSecureLockIcon);
			wb.WindowSetHeight -= new AxSHDocVw.DWebBrowserEvents2_WindowSetHeightEventHandler(OnWindowSetHeight);
			wb.WindowSetLeft -= new AxSHDocVw.DWebBrowserEvents2_WindowSetLeftEventHandler(OnWindowSetLeft);
			wb.WindowSetTop -= new AxSHDocVw.DWebBrowserEvents2_WindowSetTopEventHandler(OnWindowSetTop);
			wb.WindowSetWidth -= new AxSHDocVw.DWebBrowserEvents2_WindowSetWidthEventHandler(OnWindowSetWidth);
			// The position is saved only when this is the last open popup, the window is in Normal
			// state and it is not at -32000, the coordinate Windows gives a minimized window.
			if (1 == Config.Instance.PopupForms.Count && FormWindowState.Normal == WindowState && -32000 != this.Top && -32000 != this.Left) {
                Config.Instance.WindowSetting.PopupTop = this.Top;
                Config.Instance.WindowSetting.PopupLeft = this.Left;
			}
		}

		private void btnFilter_ButtonClick(object sender, EventArgs e) {
			// The image, video and BGM bits together, with every other flag cleared. The refresh
			// reloads the page under it.
			wb.DownloadControl = (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
			try {
				// A refresh failure is ignored, and the new flags stay set.
				Object flags = 0;
				wb.Refresh2(ref flags);
			} catch {
			}
		}

		private void mnImage_Click(object sender, EventArgs e) {
			// Image, video and BGM are allow bits: an unchecked item (bit clear) passes true and
			// sets the bit, and a checked item clears it.
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_DLIMAGES, !mnImage.Checked);
		}

		private void mnVideo_Click(object sender, EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_VIDEOS, !mnVideo.Checked);
		}

		private void mnBGM_Click(object sender, EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_BGSOUNDS, !mnBGM.Checked);
		}

		private void mnScript_Click(object sender, EventArgs e) {
			// Script, ActiveX, Java and meta refresh are NO_ bits, so the meaning flips: a checked
			// item (allowed) passes true and sets the blocking bit. The Checked states used here
			// come from btnFilter_DropDownOpening.
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS, mnScript.Checked);
		}
		private void mnActiveX_Click(object sender, EventArgs e) {
			ChangeFilter((uint)(tagDOWNLOADF.DLCTL_NO_RUNACTIVEXCTLS | tagDOWNLOADF.DLCTL_NO_DLACTIVEXCTLS), mnActiveX.Checked);
		}
		
		private void mnJava_Click(object sender, EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_JAVA, mnJava.Checked);
		}

		private void mnMetaRefresh_Click(object sender, EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_CLIENTPULL, mnMetaRefresh.Checked);
		}

		/// <summary>
		/// With bPlus the bits are OR-ed in. Otherwise they are cleared when any is set. A
		/// refresh applies the change.
		/// </summary>
		private void ChangeFilter(uint DownloadControl, bool bPlus) {
			// Example: with flags DLIMAGES|VIDEOS, ChangeFilter(VIDEOS, false) leaves DLIMAGES.
			// Calling with true and a bit already set leaves the flags unchanged, but the page
			// still refreshes.
			if (bPlus) {
				wb.DownloadControl |= DownloadControl;
			} else if ((wb.DownloadControl & DownloadControl) != 0) {
				wb.DownloadControl &= ~DownloadControl;
			}
			try {
				Object flags = 0;
				wb.Refresh2(ref flags);
			} catch {
			}
		}

		private void btnFilter_DropDownOpening(object sender, EventArgs e) {
			// Check marks are rebuilt from the live flags on every opening. Allow bits are checked
			// when set, and NO_ bits when clear. ActiveX is checked only when both of its bits are
			// clear.
			uint flag = wb.DownloadControl;
			mnImage.Checked = (uint)tagDOWNLOADF.DLCTL_DLIMAGES == (flag & (uint)tagDOWNLOADF.DLCTL_DLIMAGES);
			mnVideo.Checked = (uint)tagDOWNLOADF.DLCTL_VIDEOS == (flag & (uint)tagDOWNLOADF.DLCTL_VIDEOS);
			mnBGM.Checked = (uint)tagDOWNLOADF.DLCTL_BGSOUNDS == (flag & (uint)tagDOWNLOADF.DLCTL_BGSOUNDS);
			mnScript.Checked = 0 == (flag & (uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS);
			mnActiveX.Checked = 0 == (flag & (uint)(tagDOWNLOADF.DLCTL_NO_RUNACTIVEXCTLS | tagDOWNLOADF.DLCTL_NO_DLACTIVEXCTLS));
			mnJava.Checked = 0 == (flag & (uint)tagDOWNLOADF.DLCTL_NO_JAVA);
			mnMetaRefresh.Checked = 0 == (flag & (uint)tagDOWNLOADF.DLCTL_NO_CLIENTPULL);
		}
	}
}
