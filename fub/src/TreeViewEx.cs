/*
 * A TreeView whose Up and Down arrows wrap among top-level nodes: Up on the first root selects the
 * last root, and Down on the last root selects the first.
 */
using System;
using System.Windows.Forms;

namespace fub
{
    internal class TreeViewEx : System.Windows.Forms.TreeView
    {
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch(keyData)
            {
                case Keys.Up:
                    // Only a selected root at index 0 wraps, and returning true consumes the key
                    // so the default move does not also run.
                    if(0<this.Nodes.Count && this.SelectedNode != null && this.SelectedNode.Parent == null && this.SelectedNode.Index == 0)
                    {
                        this.SelectedNode = this.Nodes[this.Nodes.Count - 1];
                        return true;
                    }
                    break;
                case Keys.Down:
                    if(0<this.Nodes.Count && this.SelectedNode != null && this.SelectedNode.Parent == null && this.Nodes.Count-1 == this.SelectedNode.Index)
                    {
                        this.SelectedNode = this.Nodes[0];
                        return true;
                    }
                    break;
            }
            // Other keys, and Up or Down with modifiers (keyData includes them), fall through
            // unchanged.
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
