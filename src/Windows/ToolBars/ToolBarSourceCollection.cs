using System;
using System.Collections.ObjectModel;

namespace Autodesk.Windows.ToolBars {
	/// <summary>
	/// Represents a dynamic data collection of ToolBarSource objects that provides notifications when items get added or removed.
	/// </summary>
	[InternalUseOnly]
	public class ToolBarSourceCollection : System.Collections.ObjectModel.ObservableCollection<ToolBarSource>, System.ICloneable {
		/// <summary>
		/// invoked when to check if the item can be removed from this collection
		/// </summary>
        [InternalUseOnly]
        public event EventHandler<ValidateItemEventArgs> CanRemoveItemEvent;

		/// <summary>
		/// invoked when to check if the item can be replaced at the specified index in this collection
		/// </summary>
        [InternalUseOnly]
        public event EventHandler<ValidateItemEventArgs> CanSetItemEvent;

		/// <summary>
		/// invoked when to check if the item can be inserted at the specified index in this collection
		/// </summary>
        [InternalUseOnly]
        public event EventHandler<ValidateItemEventArgs> CanInsertItemEvent;
        
		/// <summary>
		/// invoked when to check if the item can be moved from the old index to the new index within this collection
		/// </summary>
        [InternalUseOnly]
        public event EventHandler<ValidateItemEventArgs> CanMoveItemEvent;

		/// <summary>
		/// invoked when to check if the collection can be cleared/reset
		/// </summary>
        [InternalUseOnly]
        public event EventHandler<ValidateItemEventArgs> CanClearItemsEvent;

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        [InternalUseOnly]
        public object Clone()
        {
            ToolBarSourceCollection obj = new ToolBarSourceCollection();
            foreach (ToolBarSource m in Items)
            {
                obj.Add((ToolBarSource)m.Clone());
            }
            return obj;
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        [InternalUseOnly]
        protected override void ClearItems()
        {
            if (CanClearItemsEvent != null)
            {
                ValidateItemEventArgs e = new ValidateItemEventArgs(Items, System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
                CanClearItemsEvent(this, e);
                if (!e.IsValid)
                {
                    if (e.Exception != null)
                    {
                        throw e.Exception;
                    }
                    throw new InvalidOperationException("Cannot clear the collection");
                }
            }
            base.ClearItems();
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        [InternalUseOnly]
        protected override void InsertItem(int index, ToolBarSource item)
        {
            if (CanInsertItemEvent != null)
            {
                ValidateItemEventArgs e = new ValidateItemEventArgs(item, System.Collections.Specialized.NotifyCollectionChangedAction.Add, index);
                CanInsertItemEvent(this, e);
                if (!e.IsValid)
                {
                    if (e.Exception != null)
                    {
                        throw e.Exception;
                    }
                    throw new InvalidOperationException("Cannot insert the specified item at the specified index.");
                }
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Moves the item at the specified index to a new location in the collection.
        /// </summary>
        /// <param name="oldIndex">The zero-based index specifying the location of the item to be moved.</param>
        /// <param name="newIndex">The zero-based index specifying the new location of the item.</param>
        [InternalUseOnly]
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            if (CanMoveItemEvent != null)
            {
                ValidateItemEventArgs e = new ValidateItemEventArgs(Items[oldIndex], System.Collections.Specialized.NotifyCollectionChangedAction.Move, newIndex);
                CanMoveItemEvent(this, e);
                if (!e.IsValid)
                {
                    if (e.Exception != null)
                    {
                        throw e.Exception;
                    }
                    throw new InvalidOperationException("Cannot move the item from the old index to the new index.");
                }
            }
            base.MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        [InternalUseOnly]
        protected override void RemoveItem(int index)
        {
            if (CanRemoveItemEvent != null)
            {
                ValidateItemEventArgs e = new ValidateItemEventArgs(Items[index], System.Collections.Specialized.NotifyCollectionChangedAction.Remove, index);
                CanRemoveItemEvent(this, e);
                if (!e.IsValid)
                {
                    if (e.Exception != null)
                    {
                        throw e.Exception;
                    }
                    throw new InvalidOperationException("Cannot remove the item at the specified index.");
                }
            }
            base.RemoveItem(index);
        }

		/// <summary>
        /// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The new value for the element at the specified index.</param>
        [InternalUseOnly]
        protected override void SetItem(int index, ToolBarSource item)
        {
            if (CanSetItemEvent != null)
            {
                ValidateItemEventArgs e = new ValidateItemEventArgs(item, System.Collections.Specialized.NotifyCollectionChangedAction.Replace, index);
                CanSetItemEvent(this, e);
                if (!e.IsValid)
                {
                    if (e.Exception != null)
                    {
                        throw e.Exception;
                    }
                    throw new InvalidOperationException("Cannot set the item at the specified index.");
                }
            }
            base.SetItem(index, item);
        }

        /// <summary>
        /// Find the ToolBarSource object in the collection with the specified id.
        /// </summary>
        /// <param name="id">ID of the ToolBarSource object being searched.</param>
        /// <returns>Found ToolBarSource object. Returns null if no object is found.</returns>
        [InternalUseOnly]
        internal ToolBarSource Find(string id) {
            if (!string.IsNullOrEmpty(id)) {
                foreach (ToolBarSource source in Items) {
                    if (string.CompareOrdinal(source.Id, id) == 0) {
                        return source;
                    }
                }
            }
            return null;
        }
	}
}
