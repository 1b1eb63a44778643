/*
 * Removes a control from a collection after shifting its form's active control to a temporary
 * hidden button, so the control being removed does not hold focus.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace fub {
    public class ControlHelper {
        public static void Remove(Control.ControlCollection coll, Control item) {
            // A null collection or item makes the call do nothing.
            if (coll == null || item == null) return;

            Button btn = null;
            Form form = item.FindForm();
            if (form != null) {
                btn = new Button();
                btn.Visible = false;
                form.Controls.Add(btn);
                form.ActiveControl = btn;
            }

            coll.Remove(item);

            // The button exists only when the item had a form.
            if (form != null) {
                btn.Dispose();
                form.Controls.Remove(btn);
            }
        }
    }
}
