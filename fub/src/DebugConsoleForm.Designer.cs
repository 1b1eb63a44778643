namespace fub {
	partial class DebugConsoleForm {
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugConsoleForm));
			this.btnClear = new System.Windows.Forms.ToolStripButton();
			this.tsConsole = new System.Windows.Forms.ToolStrip();
			this.btnExec = new System.Windows.Forms.ToolStripButton();
			this.btnReload = new System.Windows.Forms.ToolStripButton();
			this.gbOutput = new System.Windows.Forms.GroupBox();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.pnl = new System.Windows.Forms.Panel();
			this.gbScript = new System.Windows.Forms.GroupBox();
			this.txtScript = new System.Windows.Forms.TextBox();
			this.spH = new System.Windows.Forms.Splitter();
			this.tsConsole.SuspendLayout();
			this.gbOutput.SuspendLayout();
			this.pnl.SuspendLayout();
			this.gbScript.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnClear
			// 
			this.btnClear.AutoToolTip = false;
			this.btnClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnClear.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(86, 22);
			this.btnClear.Text = "出力のクリア(&C)";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// tsConsole
			// 
			this.tsConsole.CanOverflow = false;
			this.tsConsole.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsConsole.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnClear,
            this.btnExec,
            this.btnReload});
			this.tsConsole.Location = new System.Drawing.Point(0, 0);
			this.tsConsole.Name = "tsConsole";
			this.tsConsole.Size = new System.Drawing.Size(392, 25);
			this.tsConsole.TabIndex = 4;
			// 
			// btnExec
			// 
			this.btnExec.AutoToolTip = false;
			this.btnExec.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnExec.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnExec.Name = "btnExec";
			this.btnExec.Size = new System.Drawing.Size(109, 22);
			this.btnExec.Text = "スクリプトの実行(F5)";
			this.btnExec.Click += new System.EventHandler(this.btnExec_Click);
			// 
			// btnReload
			// 
			this.btnReload.AutoToolTip = false;
			this.btnReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnReload.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnReload.Name = "btnReload";
			this.btnReload.Size = new System.Drawing.Size(155, 22);
			this.btnReload.Text = "アクティブタブの再読み込み(&R)";
			this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
			// 
			// gbOutput
			// 
			this.gbOutput.Controls.Add(this.txtOutput);
			this.gbOutput.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbOutput.Location = new System.Drawing.Point(3, 3);
			this.gbOutput.Name = "gbOutput";
			this.gbOutput.Padding = new System.Windows.Forms.Padding(5, 2, 5, 5);
			this.gbOutput.Size = new System.Drawing.Size(386, 200);
			this.gbOutput.TabIndex = 1;
			this.gbOutput.TabStop = false;
			this.gbOutput.Text = "出力(&O)";
			// 
			// txtOutput
			// 
			this.txtOutput.AcceptsReturn = true;
			this.txtOutput.AcceptsTab = true;
			this.txtOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtOutput.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.txtOutput.Location = new System.Drawing.Point(5, 14);
			this.txtOutput.MaxLength = 0;
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOutput.Size = new System.Drawing.Size(376, 181);
			this.txtOutput.TabIndex = 0;
			this.txtOutput.WordWrap = false;
			// 
			// pnl
			// 
			this.pnl.Controls.Add(this.gbScript);
			this.pnl.Controls.Add(this.spH);
			this.pnl.Controls.Add(this.gbOutput);
			this.pnl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnl.Location = new System.Drawing.Point(0, 25);
			this.pnl.Name = "pnl";
			this.pnl.Padding = new System.Windows.Forms.Padding(3);
			this.pnl.Size = new System.Drawing.Size(392, 348);
			this.pnl.TabIndex = 0;
			// 
			// gbScript
			// 
			this.gbScript.Controls.Add(this.txtScript);
			this.gbScript.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbScript.Location = new System.Drawing.Point(3, 206);
			this.gbScript.Name = "gbScript";
			this.gbScript.Padding = new System.Windows.Forms.Padding(5, 2, 5, 5);
			this.gbScript.Size = new System.Drawing.Size(386, 139);
			this.gbScript.TabIndex = 0;
			this.gbScript.TabStop = false;
			this.gbScript.Text = "スクリプト(&S)";
			// 
			// txtScript
			// 
			this.txtScript.AcceptsReturn = true;
			this.txtScript.AcceptsTab = true;
			this.txtScript.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtScript.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.txtScript.Location = new System.Drawing.Point(5, 14);
			this.txtScript.MaxLength = 0;
			this.txtScript.Multiline = true;
			this.txtScript.Name = "txtScript";
			this.txtScript.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtScript.Size = new System.Drawing.Size(376, 120);
			this.txtScript.TabIndex = 0;
			this.txtScript.WordWrap = false;
			// 
			// spH
			// 
			this.spH.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.spH.Dock = System.Windows.Forms.DockStyle.Top;
			this.spH.Location = new System.Drawing.Point(3, 203);
			this.spH.Name = "spH";
			this.spH.Size = new System.Drawing.Size(386, 3);
			this.spH.TabIndex = 11;
			this.spH.TabStop = false;
			// 
			// DebugConsoleForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 373);
			this.Controls.Add(this.pnl);
			this.Controls.Add(this.tsConsole);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "DebugConsoleForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Debug Console";
			this.tsConsole.ResumeLayout(false);
			this.tsConsole.PerformLayout();
			this.gbOutput.ResumeLayout(false);
			this.gbOutput.PerformLayout();
			this.pnl.ResumeLayout(false);
			this.gbScript.ResumeLayout(false);
			this.gbScript.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.ToolStripButton btnClear;
		private System.Windows.Forms.ToolStrip tsConsole;
		private System.Windows.Forms.ToolStripButton btnExec;
		private System.Windows.Forms.ToolStripButton btnReload;
		private System.Windows.Forms.GroupBox gbOutput;
		private System.Windows.Forms.Panel pnl;
		private System.Windows.Forms.GroupBox gbScript;
		private System.Windows.Forms.TextBox txtScript;
		private System.Windows.Forms.Splitter spH;
		private System.Windows.Forms.TextBox txtOutput;
	}
}
