/*
 * Keeps an ordered list of arbitrary objects behind the non-generic IList interface and reports
 * each change through CollectionChangedEvent. Every mutating member changes the inner list first
 * and raises the event afterwards, so handlers see the updated contents. Add and Insert report an
 * added item, Remove and RemoveAt a removed one, the indexer setter a removal then an addition,
 * and Clear a reset with no items.
 */
using System.Collections;
using System.Collections.Generic;
using System ;

namespace Autodesk.Windows
{    
    #region SelectedItemCollection
    internal class SelectedItemCollection : IList
    {
        /// <summary>
        /// Created in the constructor and never reassigned, so it is non-null for the life of the
        /// instance; duplicates and null entries are accepted as List&lt;object&gt; accepts them.
        /// </summary>
        List<object> mItems = null;


        #region Constructors

		//----------------------------------------
        public SelectedItemCollection()
		//----------------------------------------
        {
            mItems = new List<object>();
        }

    #endregion

        #region Methods

        //----------------------------------------
        public Int32 Add(object value)
        //----------------------------------------
        {
            mItems.Add(value);
            FireCollectionChangedEvent(false, value, null);
            // Returns the new item's position: adding to a list of 2 items makes Count 3, so the
            // result is 2.
            return (mItems.Count - 1);
        }

        //----------------------------------------
        public void Clear()
        //----------------------------------------
        {
            mItems.Clear();
            FireCollectionChangedEvent(true, null, null);
        }

        //----------------------------------------
        public Boolean Contains(object value)
        //----------------------------------------
        {
            return mItems.Contains(value);
        }

        //----------------------------------------
        public Int32 IndexOf(object value)
        //----------------------------------------
        {
            return mItems.IndexOf(value);
        }

        //----------------------------------------
        public void Insert(Int32 index, Object value)
        //----------------------------------------
        {
            // As with Add, the event carries the item but not its position.
            mItems.Insert(index, value);
            FireCollectionChangedEvent(false, value, null);
        }
        
        //----------------------------------------
        public Boolean IsFixedSize
        //----------------------------------------
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------
        public Boolean IsReadOnly
        //----------------------------------------
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------
        public void Remove(Object value)
        //----------------------------------------
        {
            // List.Remove deletes only the first equal entry and returns false when none matches,
            // so the event is raised only when something was actually removed.
            if (mItems.Remove(value))
                FireCollectionChangedEvent(false, null, value);
        }

        //----------------------------------------
        public void RemoveAt(Int32 index)
        //----------------------------------------
        {
            // The item is read before removal so it can be reported; an out-of-range index throws
            // here, before the list or any listener is touched.
            Object itemRemoved = mItems[index];
            mItems.RemoveAt(index);
            FireCollectionChangedEvent(false, null, itemRemoved);
        }
        
        //----------------------------------------
        public Object this[Int32 index]
        //----------------------------------------
        {
            get
            {
                return mItems[index];
            }
            set
            {
                // A replacement is reported as two events, the old value leaving and then the new
                // one arriving, so listeners that track adds and removes stay in step even when
                // both values are the same object.
                Object itemReplaced = mItems[index];
                mItems[index] = value;
                FireCollectionChangedEvent(false, null, itemReplaced);
                FireCollectionChangedEvent(false, value, null);
            }
        }

        //----------------------------------------
        public void CopyTo(Array array, Int32 index)
        //----------------------------------------
        {
            Int32 arrayIndex = index;
            // Copies Count items starting at array position index; for example 3 items with index
            // 2 fill positions 2, 3 and 4, and SetValue throws if the array is too short or the
            // element type does not fit.
            for (Int32 i = 0; i < Count; i++)
            {
                array.SetValue(mItems[i], arrayIndex);
                ++arrayIndex;
            }
        }

        //----------------------------------------
        public Int32 Count
        //----------------------------------------
        {
            get
            {
                return mItems.Count;
            }
        }

        //----------------------------------------
        public Boolean IsSynchronized
        //----------------------------------------
        {
            get
            {
                return false;
            }
        }

        //----------------------------------------
        public Object SyncRoot
        //----------------------------------------
        {
            get
            {
                return null;
            }
        }

        //----------------------------------------
        public IEnumerator GetEnumerator()
        //----------------------------------------
        {
            return mItems.GetEnumerator();
        }

        #endregion

        #region Events
        /// <summary>
        /// event raised when an item has been added to or removed from the collection, or the collection was cleared
        /// </summary>
        public delegate void CollectionChangedEventHandler(object sender, CollectionChangedEventArgs args);

        //----------------------------------------
        private CollectionChangedEventHandler CollectionChangedEventHandlerStorage =  null;
        //----------------------------------------
        public event CollectionChangedEventHandler CollectionChangedEvent
        {
            // Synchronized makes add and remove lock on the instance, so concurrent subscriptions
            // do not lose each other's delegate combinations.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                CollectionChangedEventHandlerStorage += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                CollectionChangedEventHandlerStorage -= value;
            }
        }

        //----------------------------------------
        private void FireCollectionChangedEvent(bool bReset, object itemAdded, object itemRemoved)
        //----------------------------------------
        {
            CollectionChangedEventArgs args = new CollectionChangedEventArgs(bReset, itemAdded, itemRemoved);
            // Copying the delegate to a local means a handler removed on another thread cannot
            // null the field between the check and the call.
            CollectionChangedEventHandler handler = CollectionChangedEventHandlerStorage;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

    }
    #endregion
}
