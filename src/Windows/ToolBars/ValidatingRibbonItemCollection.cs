/*
 * A ribbon item collection that lets subscribers veto each kind of change before it happens. Each
 * override copies its validation event to a local and, if a handler exists, raises it with a
 * ValidateItemEventArgs describing the action. An invalid result throws and leaves the collection
 * untouched; otherwise the base operation runs. With no handler attached, every change goes
 * through unchecked.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Autodesk.Windows;
namespace Autodesk.Windows.ToolBars
{
  [InternalUseOnly]
  public class ValidatingRibbonItemCollection : RibbonItemCollection
  {
    /// <summary>
    /// Adding and removing handlers are synchronized on the instance, so subscriptions from several
    /// threads do not lose updates.
    /// </summary>
    [method: MethodImpl(MethodImplOptions.Synchronized)]
    [InternalUseOnly]
    public event EventHandler<ValidateItemEventArgs> CanRemoveItemEvent;

    [method: MethodImpl(MethodImplOptions.Synchronized)]
    [InternalUseOnly]
    public event EventHandler<ValidateItemEventArgs> CanSetItemEvent;

    [method: MethodImpl(MethodImplOptions.Synchronized)]
    [InternalUseOnly]
    public event EventHandler<ValidateItemEventArgs> CanInsertItemEvent;

    [method: MethodImpl(MethodImplOptions.Synchronized)]
    [InternalUseOnly]
    public event EventHandler<ValidateItemEventArgs> CanMoveItemEvent;

    [method: MethodImpl(MethodImplOptions.Synchronized)]
    [InternalUseOnly]
    public event EventHandler<ValidateItemEventArgs> CanClearItemsEvent;

    [InternalUseOnly]
    protected override void ClearItems()
    {
      // Copying to a local means the null check and the call use the same delegate, even if a
      // handler is removed in between.
      EventHandler<ValidateItemEventArgs> canClearItemsEvent = this.CanClearItemsEvent;
      if (canClearItemsEvent != null)
      {
        // For a clear, the whole current item list is passed as the item, with the Reset action
        // and no index.
        ValidateItemEventArgs e = new ValidateItemEventArgs((object) this.Items, NotifyCollectionChangedAction.Reset);
        canClearItemsEvent((object) this, e);
        if (!e.IsValid)
        {
          // A handler can supply its own exception to throw; otherwise a generic
          // InvalidOperationException reports the veto.
          if (e.Exception != null)
            throw e.Exception;
          else
            throw new InvalidOperationException("Cannot clear the collection");
        }
      }
      base.ClearItems();
    }

    [InternalUseOnly]
    protected override void InsertItem(int index, RibbonItem item)
    {
      EventHandler<ValidateItemEventArgs> itemEvent = this.CanInsertItemEvent;
      if (itemEvent != null)
      {
        // The inserted item and target index are passed, and the item is not yet in the list when
        // handlers see it.
        ValidateItemEventArgs e = new ValidateItemEventArgs((object) item, NotifyCollectionChangedAction.Add, index);
        itemEvent((object) this, e);
        if (!e.IsValid)
        {
          if (e.Exception != null)
            throw e.Exception;
          else
            throw new InvalidOperationException("Cannot insert the specified item at the specified index.");
        }
      }
      base.InsertItem(index, item);
    }

    [InternalUseOnly]
    protected override void MoveItem(int oldIndex, int newIndex)
    {
      EventHandler<ValidateItemEventArgs> canMoveItemEvent = this.CanMoveItemEvent;
      if (canMoveItemEvent != null)
      {
        // Handlers receive the item currently at oldIndex and the destination newIndex; the old
        // index itself is not passed.
        ValidateItemEventArgs e = new ValidateItemEventArgs((object) this.Items[oldIndex], NotifyCollectionChangedAction.Move, newIndex);
        canMoveItemEvent((object) this, e);
        if (!e.IsValid)
        {
          if (e.Exception != null)
            throw e.Exception;
          else
            throw new InvalidOperationException("Cannot move the item from the old index to the new index.");
        }
      }
      base.MoveItem(oldIndex, newIndex);
    }

    [InternalUseOnly]
    protected override void RemoveItem(int index)
    {
      EventHandler<ValidateItemEventArgs> itemEvent = this.CanRemoveItemEvent;
      if (itemEvent != null)
      {
        // The item is read before removal, so handlers see what is about to leave.
        ValidateItemEventArgs e = new ValidateItemEventArgs((object) this.Items[index], NotifyCollectionChangedAction.Remove, index);
        itemEvent((object) this, e);
        if (!e.IsValid)
        {
          if (e.Exception != null)
            throw e.Exception;
          else
            throw new InvalidOperationException("Cannot remove the item at the specified index.");
        }
      }
      base.RemoveItem(index);
    }

    [InternalUseOnly]
    protected override void SetItem(int index, RibbonItem item)
    {
      EventHandler<ValidateItemEventArgs> canSetItemEvent = this.CanSetItemEvent;
      if (canSetItemEvent != null)
      {
        // Handlers get the incoming item, not the one being replaced, along with the slot index.
        ValidateItemEventArgs e = new ValidateItemEventArgs((object) item, NotifyCollectionChangedAction.Replace, index);
        canSetItemEvent((object) this, e);
        if (!e.IsValid)
        {
          if (e.Exception != null)
            throw e.Exception;
          else
            throw new InvalidOperationException("Cannot set the item at the specified index.");
        }
      }
      base.SetItem(index, item);
    }
  }
}
