/*
 * Provides a URL text box with an optional go button and a small panel on its left, and turns
 * Enter or a go-button click into one of four events chosen by Ctrl and Shift. The constructor
 * builds the go toolbar only when an image is given, then sizes the control from the image and the
 * box's font. The resize handlers keep the left panel, the box and the button vertically centred.
 * Key handling runs in ProcessDialogKey while the box has focus, and btnGo_Click makes the same
 * choice from the live keyboard state. Options in Config.Instance decide the select-all behaviour
 * and whether the IME is closed on click or focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using callaLio;

namespace fub
{
 /// <summary>
 /// アドレスバーコントロール
 /// </summary>
 public class AddressBar : System.Windows.Forms.UserControl
 {
  /// <summary>
  /// Docked left at a fixed 20 pixels wide, and holds pnlAddress.
  /// </summary>
  private System.Windows.Forms.Panel pnlLeft;
  private System.Windows.Forms.Panel pnlFill;
  /// <summary>
  /// The text box whose Text is the URL property; two Click handlers are attached to it, one in
  /// InitializeComponent for the IME and one in the constructor for select-all.
  /// </summary>
  private System.Windows.Forms.TextBox cmbAddress;

  /// <summary>
  /// Enterキー押下時イベント。
  /// </summary>
  public event System.EventHandler EnterPressed;
  /// <summary>
  /// Ctrl+Enterキー押下時イベント。
  /// </summary>
  public event System.EventHandler CtrlEnterPressed;
  /// <summary>
  /// Shift+Enterキー押下時イベント。
  /// </summary>
  public event System.EventHandler ShiftEnterPressed;
  /// <summary>
  /// Shift+Ctrl+Enterキー押下時イベント。
  /// </summary>
  public event System.EventHandler CtrlShiftEnterPressed;
  /// <summary>
  /// URLドラック開始時イベント。
  /// </summary>
  public event System.EventHandler URLDragStart;
  /// <summary>
  /// 移動ボタン右クリック時イベント。
  /// </summary>
  public event System.Windows.Forms.MouseEventHandler GoButtonRightClicked;

  /// <summary>
  /// Created only when the constructor gets a button image and null otherwise; GoButtonVisible and
  /// AddressBar_Resize test for that.
  /// </summary>
  private CommandBar tbGo;

  private System.Windows.Forms.Panel pnlRight;
  private CommandBarItem btnGo;

  private System.ComponentModel.IContainer components = null;

  /// <summary>
  /// Mouse-up on this panel focuses the box, and mouse moves over it with the left button held
  /// raise URLDragStart.
  /// </summary>
  public Panel pnlAddress;

  /// <summary>
  /// Set once the current focus has done its single select-all, and reset on LostFocus so the next
  /// click selects everything again.
  /// </summary>
  private bool _selected;

  /// <summary>
  /// コンストラクタ。
  /// </summary>
  /// <param name="UseAutoComplete">オートコンプリート有効 trure=有効 false=無効。</param>
  /// <param name="ButtonImage">移動ボタン画像。</param>
  public AddressBar(bool UseAutoComplete, Image ButtonImage)
  {
   // User painting with double buffering; the background comes from OnPaintBackground.
   this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
   this.InitializeComponent();

   if(null != ButtonImage)
   {
    this.tbGo = new CommandBar(CommandBarStyle.ToolBar);
    this.btnGo = new CommandBarItem(ButtonImage, "移動", new EventHandler(this.btnGo_Click), new MouseEventHandler(this.btnGo_RightClick));
    this.tbGo.Items.Add(this.btnGo);
    this.tbGo.Width = ButtonImage.Width;
    // With a 16-pixel image the panel is 24 pixels wide, leaving 8 pixels beyond the toolbar.
    this.pnlRight.ClientSize = new Size(this.tbGo.Width + 8, 0);//※ClientSizeの幅よりControlsの幅の方が広い、もしくは等しくないと表示されない
    this.pnlRight.Controls.Add(this.tbGo);

    // ボタンの幅および高さを調整
    this.tbGo.Dock = DockStyle.None;

    Size size = this.ClientSize;
    // The control grows to the image height plus 6 but never shrinks here; a 16-pixel image gives
    // at least 22.
    if(size.Height < ButtonImage.Height + 6)
    {
     this.ClientSize = new Size(this.ClientSize.Width, ButtonImage.Height + 6);
    }
   }
   else
   {
    // Without an image the right panel is hidden, and GoButtonVisible cannot show it again because
    // tbGo stays null.
    this.pnlRight.Visible = false;
   }

   // オートコンプリート設定
   if (UseAutoComplete)
   {
    this.cmbAddress.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
    this.cmbAddress.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllUrl;
   }

   // When the box does not already use the menu font, it switches to it and the whole control
   // takes the font's height. This runs after the image step, so it can replace the height set
   // there.
   if(!ReferenceEquals(cmbAddress.Font, SystemInformation.MenuFont))
   {
    cmbAddress.Font = SystemInformation.MenuFont;
    cmbAddress.Height = cmbAddress.Font.Height;
    this.Height = cmbAddress.Height;
   }

   // Attached after InitializeComponent, so on each click the IME handler wired there runs before
   // cmbAddress_Click.
   this.cmbAddress.Click            += new EventHandler(this.cmbAddress_Click);
   this.cmbAddress.LostFocus        += new EventHandler(this.cmbAddress_LostFocus);
   this.pnlAddress.MouseMove        += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
  }

  protected override void Dispose(bool disposing)
  {
   if(disposing && components != null) {
    components.Dispose();
   }
   base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
   this.pnlAddress = new System.Windows.Forms.Panel();
   pnlLeft = new System.Windows.Forms.Panel();
   pnlFill = new System.Windows.Forms.Panel();
   cmbAddress = new System.Windows.Forms.TextBox();
   this.pnlRight = new System.Windows.Forms.Panel();
   pnlLeft.SuspendLayout();
   pnlFill.SuspendLayout();
   this.SuspendLayout();
   pnlLeft.BackColor = System.Drawing.Color.Transparent;
   pnlLeft.Controls.Add(this.pnlAddress);
   pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
   pnlLeft.Location = new System.Drawing.Point(0, 0);
   pnlLeft.Name = "pnlLeft";
   pnlLeft.Size = new System.Drawing.Size(20, 20);
   pnlLeft.TabIndex = 1;
   this.pnlAddress.Location = new System.Drawing.Point(2, 2);
   this.pnlAddress.Name = "pnlAddress";
   this.pnlAddress.Size = new System.Drawing.Size(16, 16);
   this.pnlAddress.TabIndex = 0;
   this.pnlAddress.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnlAddress_MouseUp);
   pnlFill.BackColor = System.Drawing.Color.Transparent;
   pnlFill.Controls.Add(cmbAddress);
   pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
   pnlFill.Location = new System.Drawing.Point(20, 0);
   pnlFill.Name = "pnlFill";
   pnlFill.Size = new System.Drawing.Size(368, 20);
   pnlFill.TabIndex = 3;
   pnlFill.Resize += new System.EventHandler(this.pnlFill_Resize);
   cmbAddress.AllowDrop = true;
   cmbAddress.Anchor = ((System.Windows.Forms.AnchorStyles.Left));
   cmbAddress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
   cmbAddress.Location = new System.Drawing.Point(0, 0);
   cmbAddress.Name = "cmbAddress";
   cmbAddress.Size = new System.Drawing.Size(332, 19);
   cmbAddress.TabIndex = 0;
   cmbAddress.DoubleClick += new System.EventHandler(this.cmbAddress_DoubleClick);
   cmbAddress.Click += new System.EventHandler(this.cmbAddress_ImeOff);
   cmbAddress.DragDrop += new System.Windows.Forms.DragEventHandler(this.cmbAddress_DragDrop);
   cmbAddress.DragEnter += new System.Windows.Forms.DragEventHandler(this.cmbAddress_DragEnter);
   this.pnlRight.BackColor = System.Drawing.Color.Transparent;
   this.pnlRight.Dock = System.Windows.Forms.DockStyle.Right;
   this.pnlRight.Location = new System.Drawing.Point(388, 0);
   this.pnlRight.Name = "pnlRight";
   this.pnlRight.Size = new System.Drawing.Size(20, 20);
   this.pnlRight.TabIndex = 4;
   this.BackColor = System.Drawing.SystemColors.Control;
   this.Controls.Add(pnlFill);
   this.Controls.Add(this.pnlRight);
   this.Controls.Add(pnlLeft);
   this.ImeMode = System.Windows.Forms.ImeMode.Off;
   this.Name = "AddressBar";
   this.Size = new System.Drawing.Size(408, 20);
   this.Resize += new System.EventHandler(this.AddressBar_Resize);
   pnlLeft.ResumeLayout(false);
   pnlFill.ResumeLayout(false);
   pnlFill.PerformLayout();
   this.ResumeLayout(false);

  }

  /// <summary>
  /// 背景描画イベントハンドラ
  /// CommandBarと同じように描画
  /// </summary>
  /// <param name="pevent">PaintEventArgs。</param>
  protected override void OnPaintBackground(PaintEventArgs pevent)
  {
   base.OnPaintBackground (pevent);

   //------ VisualStyles ------
   VisualStyleAPI.DrawRebarBackground(this.Handle, pevent.Graphics, this.ClientRectangle, 
    VisualStyleAPI.ThemeRebarParts.RP_BAND);
  }

  /// <summary>
  /// コマンド実行
  /// </summary>
  protected override bool ProcessDialogKey(Keys keyData)
  {
   // Only keys that arrive while the text box or a child of it has focus are checked; all other
   // keys go straight to the base class.
   if (cmbAddress.ContainsFocus)
   {
    // Each modifier is tested as one bit of keyData, so an extra modifier such as Alt does not
    // stop a match.
    bool Ctrl = 131072 == ((int)keyData & 131072);
    bool Shift = 65536 == ((int)keyData & 65536);

    Keys key = (keyData & Keys.KeyCode);
    // Return with text that Common.IsNull does not treat as empty picks one event. A branch falls
    // through when its event has no subscribers.
    if (Keys.Return == key && !Common.IsNull(cmbAddress.Text))
    {
     if (Ctrl)
     {
      if (Shift && null != CtrlShiftEnterPressed)
      {
       this.CtrlShiftEnterPressed(this, EventArgs.Empty);
       return true;
      }
     }

     // Example: Ctrl+Shift+Enter with no CtrlShiftEnterPressed subscriber fails this test and the
     // Shift test below, and ends in EnterPressed.
     if (Ctrl && !Shift && null != CtrlEnterPressed)
     {
      this.CtrlEnterPressed(this, EventArgs.Empty);
      return true;
     }

     if (!Ctrl)
     {
      if (Shift && null != ShiftEnterPressed)
      {
       this.ShiftEnterPressed(this, EventArgs.Empty);
       return (true);
      }
     }

     // Plain Enter, and any combination whose own event has no subscribers, raises EnterPressed.
     // Returning true marks the key as handled.
     if (null != EnterPressed)
     {
      this.EnterPressed(this, EventArgs.Empty);
      return true;
     }
    }
   }

   // Reached for other keys, for empty text, or when no matching event has a subscriber.
   return base.ProcessDialogKey(keyData);
  }

  /// <summary>
  /// Configの更新を通知。
  /// </summary>
  public void UpdateSetting()
  {
   // Applies the AutoIMEOff option to the box's ImeMode; the constructor leaves it at NoControl,
   // so the option takes effect only through this call.
   this.cmbAddress.ImeMode = (Config.Instance.AddressBarOption.AutoIMEOff) ? ImeMode.Off : ImeMode.NoControl;
  }

  /// <summary>
  /// URLの取得、設定
  /// </summary>
  public string URL
  {
   get
   {
    return this.cmbAddress.Text;
   }
   set
   {
    this.cmbAddress.Text = value;
   }
  }

  /// <summary>
  /// 移動ボタンの表示状態を取得、設定。
  /// </summary>
  public bool GoButtonVisible
  {
   get
   {
    return this.pnlRight.Visible;
   }
   set
   {
    // Without a go toolbar the setter does nothing, so the empty right panel stays hidden.
    if(null == this.tbGo)
     return;

    this.pnlRight.Visible = value;
   }
  }

  /// <summary>
  /// アドレスバーにフォーカス。
  /// </summary>
  public void SetFocus()
  {
   // Focuses the box, selects all its text, then closes the IME if AutoIMEOff is on; mouse-up on
   // pnlAddress also calls it.
   cmbAddress.Focus();
   cmbAddress.SelectAll();
   cmbAddress_ImeOff(null, EventArgs.Empty);
  }
  //----

  /// <summary>
  /// URLドラッグイベント発生
  /// </summary>
  private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
  {
   // Fires on every mouse move while the left button is held, so subscribers can be called many
   // times during one drag.
   if(e.Button == MouseButtons.Left && null != this.URLDragStart)
   {
    this.URLDragStart(this, EventArgs.Empty);
   }
  }

  /// <summary>
  /// 全選択
  /// </summary>
  private void cmbAddress_Click(object sender, System.EventArgs e)
  {
   //------ フォーカスを与えられた場合、テキストを全選択 ------
   if(Config.Instance.AddressBarOption.SingleSelect && !this._selected)
   {
    // With SingleSelect on, only the first click after the box gains focus selects everything;
    // later clicks place the caret normally.
    cmbAddress.SelectAll();
    this._selected = true;
   }
  }

  /// <summary>
  /// 全選択を解除
  /// </summary>
  private void cmbAddress_LostFocus(object sender, System.EventArgs e)
  {
   this._selected = false;
  }
  //----

  private void cmbAddress_DoubleClick(object sender, System.EventArgs e)
  {
   // The double-click select-all happens only when SingleSelect is off, so the click and
   // double-click behaviours never both apply.
   if(!Config.Instance.AddressBarOption.SingleSelect)
    cmbAddress.SelectAll();
  }
  //----

  /// <summary>
  /// 移動ボタンクリック
  /// </summary>
  private void btnGo_Click(object sender, System.EventArgs e)
  {
   if(!Common.IsNull(cmbAddress.Text))
   {
    // Reads the keyboard at click time; GetKeyState returns a negative value while the key is
    // down.
    bool Ctrl = 0 > Win32API.GetKeyState((int)Keys.ControlKey);
    bool Shift = 0 > Win32API.GetKeyState((int)Keys.ShiftKey);

    // Same fall-through order as ProcessDialogKey, but nothing further happens when EnterPressed
    // has no subscriber.
    if(Ctrl)
    {
     if(Shift && null != CtrlShiftEnterPressed)
     {
      this.CtrlShiftEnterPressed(this, EventArgs.Empty);
      return;
     }
    }

    if(Ctrl && !Shift && null != CtrlEnterPressed)
    {
     this.CtrlEnterPressed(this, EventArgs.Empty);
     return;
    }

    if(!Ctrl)
    {
     if(Shift && null != ShiftEnterPressed)
     {
      this.ShiftEnterPressed(this, EventArgs.Empty);
      return;
     }
    }

    if(null != EnterPressed) {
     this.EnterPressed(this, EventArgs.Empty);
    }
   }
  }

  /// <summary>
  /// 移動ボタン右クリック
  /// </summary>
  private void btnGo_RightClick(object sender, MouseEventArgs e)
  {
   if(null != GoButtonRightClicked) 
   {
    // The sender passed on is tbGo rather than the address bar itself.
    this.GoButtonRightClicked(this.tbGo, e);
   }
  }
  //----

  private void pnlFill_Resize(object sender, System.EventArgs e)
  {
   // Centres the box in the fill panel. The halving is integer division done before Math.Ceiling,
   // so a gap of 1 pixel gives Top 0 and a gap of 5 gives 2.
   this.cmbAddress.Top   = (int)Math.Ceiling( (decimal)( ( pnlFill.ClientSize.Height - cmbAddress.Height ) / 2 ) );
   // The box is anchored only on the left, so its width is copied from the panel here.
   this.cmbAddress.Width = pnlFill.ClientSize.Width;
  }
  
  private void pnlAddress_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
  {
   this.SetFocus();
  }

  private void cmbAddress_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
  {
   // Internet-shortcut drags carry the UniformResourceLocator format; the URL is then read as text
   // with conversion allowed.
   if(e.Data.GetDataPresent("UniformResourceLocator"))
   {
    cmbAddress.Text = e.Data.GetData(DataFormats.Text, true).ToString();
    return;
   }

   // Otherwise plain text is used as it is; any other data leaves the box unchanged.
   if(e.Data.GetDataPresent(DataFormats.Text))
   {
    cmbAddress.Text = e.Data.GetData(DataFormats.Text).ToString();
   }
  }

  private void cmbAddress_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
  {
   // The effect chosen here sets the drag cursor and whether DragDrop runs at all: Link for URLs,
   // Copy for text and None for anything else.
   if(e.Data.GetDataPresent("UniformResourceLocator"))
   {
    e.Effect = DragDropEffects.Link;
    return;
   }

   if(e.Data.GetDataPresent(DataFormats.Text))
   {
    e.Effect = DragDropEffects.Copy;
    return;
   }

   e.Effect = DragDropEffects.None;
  }

  private void AddressBar_Resize(object sender, System.EventArgs e)
  {
   // Recentres only when the control is at least 2 pixels taller than pnlAddress; a height of 20
   // with the 16-pixel panel gives Top 2.
   if(1 < this.Height - pnlAddress.Height)
   {
    // pnlAddress
    this.pnlAddress.Top = (int)Math.Ceiling( (decimal)( ( this.Height - pnlAddress.Height ) / 2 ) );

    // tbGo
    if(null != this.tbGo)
     this.tbGo.Top = (int)Math.Ceiling( (decimal)( ( pnlRight.Height - tbGo.Height ) / 2 ) );
   }
  }

  private void cmbAddress_ImeOff(object sender, System.EventArgs e)
  {
   // Does nothing unless AutoIMEOff is set.
   if(!Config.Instance.AddressBarOption.AutoIMEOff)
    return;

   // Gets the box's input context, closes the IME on it, then releases the context; every get is
   // paired with a release.
   IntPtr hIMC = Win32API.ImmGetContext(this.cmbAddress.Handle);
   Win32API.ImmSetOpenStatus(hIMC, false);
   Win32API.ImmReleaseContext(this.cmbAddress.Handle, hIMC);

  }
 }
}
