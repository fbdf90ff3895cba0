using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Tells what changed in a SelectedItemCollection: a reset, or the one item added or removed.
    /// </summary>
    public class CollectionChangedEventArgs : EventArgs
    {
        public CollectionChangedEventArgs(bool isReset, object itemAdded, object itemRemoved)
        {
            mbIsReset = isReset;
            mItemAdded = itemAdded;
            mItemRemoved = itemRemoved;
        }

        public bool IsReset
        {
            get { return mbIsReset; }
        }

        public object ItemAdded
        {
            get { return mItemAdded; }
        }

        public object ItemRemoved
        {
            get { return mItemRemoved; }
        }

        private bool mbIsReset;
        private object mItemAdded;
        private object mItemRemoved;
    }
}
