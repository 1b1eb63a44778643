namespace fub {
  public partial class DropTarget : System.Windows.Forms.UserControl {
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      this.tvDropURL = new System.Windows.Forms.TreeView();
      this.tvDropText = new System.Windows.Forms.TreeView();
      this.SuspendLayout();
      // 
      // tvDropURL
      // 
      this.tvDropURL.AllowDrop = true;
      this.tvDropURL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tvDropURL.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tvDropURL.FullRowSelect = true;
      this.tvDropURL.HideSelection = false;
      this.tvDropURL.Location = new System.Drawing.Point(0, 0);
      this.tvDropURL.Name = "tvDropURL";
      this.tvDropURL.Scrollable = false;
      this.tvDropURL.ShowLines = false;
      this.tvDropURL.ShowPlusMinus = false;
      this.tvDropURL.ShowRootLines = false;
      this.tvDropURL.Size = new System.Drawing.Size(136, 301);
      this.tvDropURL.TabIndex = 3;
      this.tvDropURL.TabStop = false;
      this.tvDropURL.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragDrop);
      this.tvDropURL.DragOver += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragOver);
      this.tvDropURL.DragLeave += new System.EventHandler(this.tvDrop_DragLeave);
      this.tvDropURL.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragEnter);
      // 
      // tvDropText
      // 
      this.tvDropText.AllowDrop = true;
      this.tvDropText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tvDropText.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tvDropText.FullRowSelect = true;
      this.tvDropText.HideSelection = false;
      this.tvDropText.Location = new System.Drawing.Point(0, 0);
      this.tvDropText.Name = "tvDropText";
      this.tvDropText.Scrollable = false;
      this.tvDropText.ShowLines = false;
      this.tvDropText.ShowPlusMinus = false;
      this.tvDropText.ShowRootLines = false;
      this.tvDropText.Size = new System.Drawing.Size(136, 301);
      this.tvDropText.TabIndex = 2;
      this.tvDropText.TabStop = false;
      this.tvDropText.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragDrop);
      this.tvDropText.DragOver += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragOver);
      this.tvDropText.DragLeave += new System.EventHandler(this.tvDrop_DragLeave);
      this.tvDropText.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvDrop_DragEnter);
      // 
      // DropTarget
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tvDropURL);
      this.Controls.Add(this.tvDropText);
      this.Name = "DropTarget";
      this.Size = new System.Drawing.Size(136, 301);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.TreeView tvDropURL;
    private System.Windows.Forms.TreeView tvDropText;
  }
}
