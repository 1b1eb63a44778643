/*
 * Keeps one debug console window in a static field: GetInstance builds it and restores its bounds
 * from Config, and closing saves them back and clears the field. ConsoleLog appends lines only
 * while the window is open. Its buttons run nothing themselves but raise ExecScript and ReloadTab
 * for the owner.
 */
using System;
using System.Windows.Forms;

namespace fub {
	public partial class DebugConsoleForm : Form {
		private static DebugConsoleForm Instance;
		public event EventHandler ReloadTab;
		public event EventHandler ExecScript;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private DebugConsoleForm() {
			InitializeComponent();
		}
		/// <summary>
		/// 自身をシングルトンで取得する
		/// </summary>
		public static DebugConsoleForm GetInstance() {
			if(null == Instance) {
				Instance = new DebugConsoleForm();
				Instance.Top = Config.Instance.DebugConsoleSetting.Top;
				Instance.Left = Config.Instance.DebugConsoleSetting.Left;
				Instance.Height = Config.Instance.DebugConsoleSetting.Height;
				Instance.Width = Config.Instance.DebugConsoleSetting.Width;
				// The output box is docked to the top above the splitter, so its height is the
				// splitter position.
				Instance.gbOutput.Height = Config.Instance.DebugConsoleSetting.Splitter;
				return Instance;
			} else {
				return Instance;
			}
		}

		public static bool IsEnable {
			get {
				return !(null == Instance);
			}
		}
		/// <summary>
		/// スクリプト実行とる時に出す、デバグ情報表示用
		/// </summary>
		public static void ConsoleLog(string msg) {
			if(null != Instance) {
				Instance.txtOutput.AppendText(msg + "\r\n");
				Instance.txtOutput.ScrollToCaret();
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// 位置を保存する
			if(Instance.WindowState == System.Windows.Forms.FormWindowState.Normal)
			{
				// Bounds are saved only in the Normal state, so a maximized or minimized size is
				// never stored.
				Config.Instance.DebugConsoleSetting.Top = Instance.Top;
				Config.Instance.DebugConsoleSetting.Left = Instance.Left;
				Config.Instance.DebugConsoleSetting.Height = Instance.Height;
				Config.Instance.DebugConsoleSetting.Width = Instance.Width;
				Config.Instance.DebugConsoleSetting.Splitter = Instance.gbOutput.Height;
			}
			
			// Cleared so IsEnable turns false, ConsoleLog stops writing and the next GetInstance
			// makes a new form.
			Instance = null;
			base.OnClosing(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// The masks are the WinForms modifier bits 0x10000 Shift, 0x20000 Control, 0x40000
			// Alt, so the branches below fire on bare F5, Control+F4 or Control+W, and Control+A.
			var mod_alt = 0x20000 == ((int)keyData & 0x20000);
			var mod_ctrl = 0x10000 == ((int)keyData & 0x10000);
			var mod_shift = 0x40000 == ((int)keyData & 0x40000);
			var keyCode = (keyData & Keys.KeyCode);
			if(!mod_alt && !mod_ctrl && !mod_shift && keyCode == Keys.F5) {
				btnExec.PerformClick();
				return true;
			} else if((mod_alt && !mod_ctrl && !mod_shift && keyCode == Keys.F4) ||
					  (mod_alt && !mod_ctrl && !mod_shift && keyCode == Keys.W)) {
				Close();
				return true;
			} else if(mod_alt && !mod_ctrl && !mod_shift && keyCode == Keys.A) {
				// Select all only when a text box has focus; otherwise the key falls through to
				// default handling.
				if(txtOutput.Focused) {
					txtOutput.SelectAll();
					return true;
				} else if(txtScript.Focused) {
					txtScript.SelectAll();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void btnClear_Click(object sender, EventArgs e) {
			txtOutput.Clear();
			txtOutput.Focus();
		}

		private void btnExec_Click(object sender, EventArgs e) {
			if (ExecScript != null) {
				// Subscribers receive the script text as the sender argument.
				ExecScript(txtScript.Text, e);
			}
		}

		private void btnReload_Click(object sender, EventArgs e) {
			if (ReloadTab != null) {
				ReloadTab(sender, e);
			}
		}
	}
}
