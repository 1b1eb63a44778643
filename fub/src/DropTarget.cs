/*
 * Shared drop panel with two tree views, one for text and one for URLs; DropType picks the active
 * one. Callers fill the nodes, set DropType and call Initialize to size the panel and show that
 * tree. Dragging over a tree selects the row under the cursor. A drop on a selected row goes to
 * ElementDrop subscribers, while a drop on no row hides the panel.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace fub {
  public partial class DropTarget : UserControl {
    public static readonly DropTarget Instance = new DropTarget();
    private DragEventHandler elementDrop;
    private int _dropType;

    /// <summary>
    /// Synchronized accessors lock the instance, so adds and removes from several threads don't
    /// race on the delegate field.
    /// </summary>
    public event DragEventHandler ElementDrop {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { elementDrop += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { elementDrop -= value; }
    }

    public DropTarget() {
      InitializeComponent();
      // Initialize multiplies this taller row height by the node count to get the panel height.
      tvDropText.ItemHeight += 3;
      tvDropURL.ItemHeight += 3;
    }

    public int DropType {
      get { return _dropType; }
      set { _dropType = value; }
    }

    /// <summary>
    /// Any DropType other than 0 or 1 gives null.
    /// </summary>
    public TreeView tvDrop {
      get {
        switch (_dropType) {
          case 0: return tvDropText;
          case 1: return tvDropURL;
          default: return null;
        }
      }
    }

    private void tvDrop_DragDrop(object sender, DragEventArgs e) {
      // No row under the drop point means no target, so the panel hides and subscribers are not
      // called.
      if (tvDrop.SelectedNode == null) {
        Hide();
        return;
      }
      if (elementDrop != null) {
        elementDrop(sender, e);
      }
    }

    private void tvDrop_DragEnter(object sender, DragEventArgs e) {
      // URL is tested first, so a link drag gets Link even if it also carries text; with none of
      // the three formats, Effect is left unchanged.
      if (e.Data.GetDataPresent("UniformResourceLocator")) {
        e.Effect = DragDropEffects.Link;
      } else if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        e.Effect = DragDropEffects.Copy;
      } else if (e.Data.GetDataPresent(DataFormats.Text)) {
        e.Effect = DragDropEffects.Copy;
      }
    }

    private void tvDrop_DragLeave(object sender, EventArgs e) {
      TreeView tree = sender as TreeView;
      tree.SelectedNode = null;
    }

    private void tvDrop_DragOver(object sender, DragEventArgs e) {
      // Drags refused in DragEnter keep Effect None, so they select no row.
      if (e.Effect == DragDropEffects.None) {
        return;
      }
      TreeView tree = sender as TreeView;
      TreeNode node = tree.GetNodeAt(tvDrop.PointToClient(Cursor.Position));
      tree.SelectedNode = node;
    }

    public void ResetItems() {
      tvDropText.Nodes.Clear();
      tvDropURL.Nodes.Clear();
    }

    public void Initialize() {
      tvDrop.SelectedNode = null;
      using (var g = CreateGraphics()) {
        var w = 0;
        for (var i = 0; i < tvDrop.Nodes.Count; i++) {
          var size = TextHelper.GetTextSize(g, tvDrop.Nodes[i].Text, tvDrop.Font);
          if (w < size.Width) {
            w = size.Width;
          }
        }
        // With a widest text of 100, the width becomes 120. With 4 nodes of height 15, the height
        // becomes 60. If there are no nodes, or all texts measure 0, the current width is kept.
        if (w == 0) {
          w = ClientSize.Width;
        } else {
          w += 20;
        }
        ClientSize = new Size(w, tvDrop.ItemHeight * tvDrop.Nodes.Count);
      }
      // Any other DropType leaves both trees' visibility as it was.
      switch (_dropType) {
        case 0:
          tvDropText.Visible = true;
          tvDropURL.Visible = false;
          break;
        case 1:
          tvDropURL.Visible = true;
          tvDropText.Visible = false;
          break;
      }
    }
  }
}
