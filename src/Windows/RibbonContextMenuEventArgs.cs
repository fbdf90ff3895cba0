using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
  /// <summary>
  /// A class containing ContextMenu contexual menu information.
  /// </summary>
  public class RibbonContextMenuEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes an instance of RibbonContextMenuEventArgs class.
    /// </summary>
    public RibbonContextMenuEventArgs(ContextMenu menu, RibbonContextMenuTarget nTarget, RibbonTab tab, RibbonPanel panel, RibbonItem item)
    {
      mContextMenu = menu;
      mnTarget = nTarget;
      mTab = tab;
      mRibbonPanel = panel;
      mRibbonItem = item;
    }

    /// <summary>
    /// Gets or sets the ContextMenu.
    /// </summary>
    public ContextMenu ContextMenu
    {
      get
      {
        return mContextMenu;
      }
      set
      {
        mContextMenu = value;
      }
    }

    /// <summary>
    /// Gets or sets the ContextMenu target.
    /// </summary>
    public RibbonContextMenuTarget Target
    {
      get
      {
        return mnTarget;
      }
      set
      {
        mnTarget = value;
      }
    }

    /// <summary>
    /// Gets or sets the Tab context.
    /// </summary>
    public RibbonTab Tab
    {
      get
      {
        return mTab;
      }
      set
      {
        mTab = value;
      }
    }

    /// <summary>
    /// Gets or sets the panel context.
    /// </summary>
    public RibbonPanel Panel
    {
      get
      {
        return mRibbonPanel;
      }
      set
      {
        mRibbonPanel = value;
      }
    }

    /// <summary>
    /// Gets or sets the item context.
    /// </summary>
    public RibbonItem Item
    {
      get
      {
        return mRibbonItem;
      }
      set
      {
        mRibbonItem = value;
      }
    }

    private ContextMenu mContextMenu;
    private RibbonContextMenuTarget mnTarget;
    private RibbonTab mTab;
    private RibbonPanel mRibbonPanel;
    private RibbonItem mRibbonItem;
  }

  /// <summary>
  /// A class containing information about current size of RibbonHostWindow.
  /// </summary>
  public class RibbonHostWindowSizeEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes an instance of RibbonHostWindowSizeEventArgs class.
    /// </summary>
    public RibbonHostWindowSizeEventArgs(Size size)
    {
      mSize = size;
    }

    /// <summary>
    /// Gets or sets the size of RibbonHostWindow.
    /// </summary>
    public Size Size
    {
      get
      {
        return mSize;
      }
      set
      {
        mSize = value;
      }
    }

    private Size mSize;
  }
}
