using System;
using System.Collections.Generic;

namespace fub.Collections
{
    public class PanelButtonCollection : CollectionWithEvents
    {
        /// <summary>
        /// Returns the same instance that was stored, so a caller can add a button and keep working
        /// with it in one expression.
        /// </summary>
        public PanelButton Add(PanelButton value)
        {
            base.List.Add(value);
            return value;
        }

        public void AddRange(PanelButton[] values)
        {
            // Each element goes through Add in array order, so the buttons are appended in that
            // order; a null array makes the foreach throw before anything is added.
            foreach (PanelButton s in values)
            {
                Add(s);
            }
        }

        public void Remove(PanelButton value)
        {
            base.List.Remove(value);
        }

        public void Insert(int index, PanelButton value)
        {
            base.List.Insert(index, value);
        }

        public bool Contains(PanelButton value)
        {
            return base.List.Contains(value);
        }

        public PanelButton this[int index]
        {
            get
            {
                // The "as" cast yields null rather than throwing if the stored item is not a
                // PanelButton; there is no setter, so replacing an item takes Remove followed by
                // Insert.
                return List[index] as PanelButton;
            }
        }

        public int IndexOf(PanelButton value)
        {
            return base.List.IndexOf(value);
        }
    }
}
