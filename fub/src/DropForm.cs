/*
 * A borderless, topmost popup with no taskbar entry shows one of two tree lists of drop targets,
 * picked by DropType, and passes a drop onto a highlighted entry to ElementDrop subscribers. Only
 * one shared instance exists. Callers set DropType, then call Initialize so the form is sized to
 * the active tree's nodes and only that tree is visible. While dragging, the node under the cursor
 * is highlighted, and leaving a tree clears the highlight. Dropping with nothing highlighted hides
 * the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace fub
{
	sealed class DropForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static readonly DropForm Instance = new DropForm();
        private System.ComponentModel.Container components;
		private System.Windows.Forms.TreeView tvDropText;
		private System.Windows.Forms.TreeView tvDropURL;
		/// <summary>
		/// Backing delegate for ElementDrop. It stays null until a handler is added.
		/// </summary>
		private DragEventHandler _elementDrop = null;
        /// <summary>
        /// 0 selects tvDropText and 1 selects tvDropURL. Any other value makes tvDrop return null.
        /// </summary>
        private int _dropType = 0;

		private DropForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Item Height を３増やす
			tvDropText.ItemHeight += 3;
			// This runs before Initialize, which uses ItemHeight for the form's height.
			tvDropURL.ItemHeight += 3;

            // Both trees share these handlers. The handlers read the tree from sender, except
            // where they go through tvDrop.
            tvDropText.DragOver  += new System.Windows.Forms.DragEventHandler(tvDrop_DragOver);
            tvDropText.DragEnter += new System.Windows.Forms.DragEventHandler(tvDrop_DragEnter);
            tvDropText.DragLeave += new System.EventHandler(tvDrop_DragLeave);
            tvDropText.DragDrop  += new System.Windows.Forms.DragEventHandler(tvDrop_DragDrop);

            tvDropURL.DragOver  += new System.Windows.Forms.DragEventHandler(tvDrop_DragOver);
            tvDropURL.DragEnter += new System.Windows.Forms.DragEventHandler(tvDrop_DragEnter);
            tvDropURL.DragLeave += new System.EventHandler(tvDrop_DragLeave);
            tvDropURL.DragDrop  += new System.Windows.Forms.DragEventHandler(tvDrop_DragDrop);
        }

        /// <summary>
		/// リソースの後始末をします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
            this.tvDropText = new System.Windows.Forms.TreeView();
            this.tvDropURL = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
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
            this.tvDropText.TabIndex = 0;
            this.tvDropText.TabStop = false;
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
            this.tvDropURL.TabIndex = 1;
            this.tvDropURL.TabStop = false;
            // 
            // DropForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(136, 301);
            this.ControlBox = false;
            this.Controls.Add(this.tvDropURL);
            this.Controls.Add(this.tvDropText);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DropForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.VisibleChanged += new System.EventHandler(this.DropForm_VisibleChanged);
            this.ResumeLayout(false);

		}
        #endregion

        public event System.Windows.Forms.DragEventHandler ElementDrop
        {
            // Synchronized locks the instance, so an add and a remove running at the same time
            // cannot overwrite each other's Combine or Remove result.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this._elementDrop = (System.Windows.Forms.DragEventHandler) System.Delegate.Combine(this._elementDrop, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this._elementDrop = (System.Windows.Forms.DragEventHandler) System.Delegate.Remove(this._elementDrop, value);
            }
        }

        public int DropType
        {
            get
            {
                return _dropType;
            }
            set
            {
                _dropType = value;
            }
        }

        public TreeView tvDrop
        {
            get
            {
                switch (_dropType)
                {
                    case 0:
                        return this.tvDropText;
                    case 1:
                        return this.tvDropURL;
                    default:
                        return null;
                }
            }
        }

        private void tvDrop_DragDrop(object sender, DragEventArgs e)
        {
            // DragOver sets SelectedNode from GetNodeAt, so a drop away from any node finds null
            // here and only hides the form.
            if (this.tvDrop.SelectedNode == null)
            {
                this.Hide();
                return;
            }

			// Subscribers receive the tree as sender along with the original drag args, so they
			// can read its SelectedNode themselves.
			if(_elementDrop != null)
			{
				// イベント発行
				_elementDrop(sender, e);
			}
		}

        private void tvDrop_DragEnter(object sender, DragEventArgs e)
        {
            // URL is checked first, so data offering a URL gets Link even if it also offers files
            // or text. Data in none of these formats keeps its incoming Effect.
            if(e.Data.GetDataPresent("UniformResourceLocator"))
            {
                e.Effect = DragDropEffects.Link;
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void tvDrop_DragLeave(object sender, EventArgs e)
        {
            TreeView tv = sender as TreeView;

            tv.SelectedNode = null;
        }

        private void tvDrop_DragOver(object sender, DragEventArgs e)
        {
            // An Effect of None means the data was not accepted, so nothing is highlighted.
            if (e.Effect == DragDropEffects.None)
                return;

            TreeView tv = sender as TreeView;
            // Cursor.Position is in screen coordinates. Both trees fill the same client area, so
            // converting through tvDrop gives the point within the tree under the cursor.
            TreeNode tn = tv.GetNodeAt(this.tvDrop.PointToClient(Cursor.Position));

            tv.SelectedNode = tn;
        }

        public void Initialize()
        {
            using (Graphics g = this.CreateGraphics())
            {
                // Measures the widest node text so the form fits its longest entry.
                int nWidth = 0;
                for (int i = 0; i < this.tvDrop.Nodes.Count; i++)
                {
                    Size s = TextHelper.GetTextSize(g, this.tvDrop.Nodes[i].Text, this.tvDrop.Font);
                    if (nWidth < s.Width)
                    {
                        nWidth = s.Width;
                    }
                }

                // With no nodes, or only empty texts, the current width is kept. Otherwise 20
                // pixels are added, so a widest text of 100 gives 120.
                if (nWidth == 0)
                {
                    nWidth = this.ClientSize.Width;
                }
                else
                {
                    nWidth += 20;
                }

                // The height fits the nodes exactly: an ItemHeight of 18 with 4 nodes gives 72,
                // and no nodes gives 0.
                this.ClientSize = new Size(nWidth, this.tvDrop.ItemHeight * this.tvDrop.Nodes.Count);
            }

            // For DropType values other than 0 and 1, neither tree's visibility changes.
            switch (this._dropType)
            {
                case 0:
                    this.tvDropText.Visible = true;
                    this.tvDropURL.Visible = false;
                    break;

                case 1:
                    this.tvDropURL.Visible = true;
                    this.tvDropText.Visible = false;
                    break;
            }
        }

        private void DropForm_VisibleChanged(object sender, EventArgs e)
        {
            // Clearing on show keeps a highlight from an earlier drag from being reused by the
            // next drop.
            if (this.Visible)
            {
                this.tvDrop.SelectedNode = null;
            }
        }
    }
}
