using System;
using System.Windows;

namespace Autodesk.Windows
{
  /// RibbonItem Selected event argument class.
  /// </summary>
  public class ItemSelectedEventArgs : RoutedEventArgs
  {
    private object mSelectedItem;

    /// <summary>
    /// Initializes an empty instance.
    /// </summary>
    public ItemSelectedEventArgs()
    {
    }

    /// <summary>
    /// Initializes an instance by an item.
    /// </summary>
    public ItemSelectedEventArgs(object selectedItem)
    {
      mSelectedItem = selectedItem;
    }

    /// <summary>
    /// Represents the selected item.
    /// </summary>
    public object SelectedItem
    {
      get
      {
        return mSelectedItem;
      }
      set
      {
        mSelectedItem = value;
      }
    }
  }

  /// <summary>
  /// RibbonItem click event argument class.
  /// </summary>
  public class ClickEventArgs : EventArgs
  {
    private bool mbHandled;

    /// <summary>
    /// Initializes an empty instance that doesn't have the event been handled.
    /// </summary>
    public ClickEventArgs()
    {
      mbHandled = false;
    }

    /// <summary>
    /// Gets or sets whether the Click event has been handled.
    /// </summary>
    public bool Handled
    {
      get
      {
        return mbHandled;
      }
      set
      {
        mbHandled = value;
      }
    }
  }

  /// <summary>
}

