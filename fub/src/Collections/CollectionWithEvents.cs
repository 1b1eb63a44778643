using System;
using System.Collections;

namespace fub.Collections
{
    /// <summary>
    /// Handler of a collection change: the position and the item inserted or removed.
    /// </summary>
    public delegate void CollectionChange(int index, object value);

    /// <summary>
    /// A CollectionBase that tells its owner of every insertion and removal, before and after.
    /// </summary>
    public class CollectionWithEvents : CollectionBase
    {
        public event CollectionChange Inserting;
        public event CollectionChange Inserted;
        public event CollectionChange Removing;
        public event CollectionChange Removed;

        protected override void OnInsert(int index, object value)
        {
            if (Inserting != null)
                Inserting(index, value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            if (Inserted != null)
                Inserted(index, value);
        }

        protected override void OnRemove(int index, object value)
        {
            if (Removing != null)
                Removing(index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (Removed != null)
                Removed(index, value);
        }
    }
}
