using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Autodesk.Windows
{
  /// <summary>
  /// Class to maintain status of popup's.  This class is used 
  /// by Ribbon components to close popups when clicked on, and to control popup interaction.
  /// </summary>
  public static class RibbonPopupServices
  {
    private static EventHandler mPopupOpened;
    private static PopupClosingEventHandler mPopupClosing;
    private static EventHandler mPopupClosed;
    private static object mObject;

    /// <summary>
    /// Occurs when a popup gets opened.
    /// </summary>
    public static event EventHandler PopupOpened
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add 
      { 
        mPopupOpened += value; 
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        mPopupOpened -= value;
      }
    }

    /// <summary>
    /// Occurs when a popup is closing.
    /// </summary>
    public static event PopupClosingEventHandler PopupClosing
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        mPopupClosing += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        mPopupClosing -= value;
      }
    }

    /// <summary>
    /// Occurs when a popup gets closed.
    /// </summary>
    public static event EventHandler PopupClosed
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        mPopupClosed += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        mPopupClosed -= value;
      }
    }

    /// <summary>
    /// Opens a ContextMenu.
    /// </summary>
    /// <param name="menu">A ContextMenu to open.</param>
    public static void Show(ContextMenu menu)
    {
      if (menu == null)
      {
        throw new System.ArgumentNullException("menu");
      }

      menu.Opened += new RoutedEventHandler(ContextMenu_Opened);
      menu.Closed += new RoutedEventHandler(ContextMenu_Closed);
      menu.IsOpen = true;
    }

    /// <summary>
    /// Opens a popup.
    /// </summary>
    /// <param name="popup">A popup to open</param>
    public static void Show(Popup popup)
    {
      if (popup == null)
      {
        throw new System.ArgumentNullException("popup");
      }

      popup.Opened += new EventHandler(Popup_Opened);
      popup.Closed += new EventHandler(Popup_Closed);
      popup.IsOpen = true;
    }

    /// <summary>
    /// Closes popup.
    /// </summary>
    public static void Close()
    {
      if (mObject != null)
      {
        RibbonPopup ribbonPopup = mObject as RibbonPopup;
        if (ribbonPopup != null)
        {
          if (ribbonPopup.CanClose())
          {
            ribbonPopup.Close();
          }
        }
        else
        {
          Popup popup = mObject as Popup;
          if (popup != null && popup.IsOpen == true)
          {
            popup.IsOpen = false;
          }
          else
          {
            ComboBox comboBox = mObject as ComboBox;
            if (comboBox != null && comboBox.IsDropDownOpen == true)
            {
              comboBox.IsDropDownOpen = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// Fire popup opened event.
    /// </summary>
    /// <param name="sender">An object that is sending this event.</param>
    public static void FirePopupOpenedEvent(object sender)
    {
      FirePopupOpenedEvent(sender, new EventArgs());
    }

    /// <summary>
    /// Fire popup closing event.
    /// </summary>
    /// <param name="sender">An object that is sending this event.</param>
    /// <param name="bKeepOpen">True if popup should stay open regardless of 
    /// the state of the event.  False otherwise.</param>
    public static void FirePopupClosingEvent(object sender, out bool bKeepOpen)
    {
      RibbonPopupEventArgs args = new RibbonPopupEventArgs();
      FirePopupClosingEvent(sender, args);
      bKeepOpen = args.KeepOpen;
    }

    /// <summary>
    /// Fire popup closed event.
    /// </summary>
    /// <param name="sender">An object that is sending this event.</param>
    public static void FirePopupClosedEvent(object sender)
    {
      FirePopupClosedEvent(sender, new EventArgs());
    }

    private static void FirePopupOpenedEvent(object sender, EventArgs e)
    {
      mObject = sender;
      if (mPopupOpened != null)
      {
        mPopupOpened(sender, e);
      }
    }

    private static void FirePopupClosingEvent(object sender, RibbonPopupEventArgs e)
    {
      object previous = mObject;
      mObject = null;
      if (mPopupClosing != null)
      {
        mPopupClosing(sender, e);
      }
      if (e.KeepOpen && mObject == null)
      {
        mObject = previous;
      }
    }

    private static void FirePopupClosedEvent(object sender, EventArgs e)
    {
      mObject = null;
      if (mPopupClosed != null)
      {
        mPopupClosed(sender, e);
      }
    }

    private static void Popup_Opened(object sender, EventArgs e)
    {
      FirePopupOpenedEvent(sender, e);
      Popup popup = sender as Popup;
      if (popup != null)
      {
        popup.Opened -= Popup_Opened;
      }
    }

    private static void Popup_Closed(object sender, EventArgs e)
    {
      FirePopupClosedEvent(sender, e);
      Popup popup = sender as Popup;
      if (popup != null)
      {
        popup.Closed -= Popup_Closed;;
      }
    }

    private static void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      FirePopupOpenedEvent(sender, e);
      ContextMenu menu = sender as ContextMenu;
      if (menu != null)
      {
        menu.Opened -= ContextMenu_Opened;
      }
    }

    private static void ContextMenu_Closed(object sender, RoutedEventArgs e)
    {
      FirePopupClosedEvent(sender, e);
      ContextMenu menu = sender as ContextMenu;
      if (menu != null)
      {
        menu.Closed -= ContextMenu_Closed;
      }
    }

    public delegate void PopupClosingEventHandler(object sender, RibbonPopupEventArgs e);
  }

  /// <summary>
  /// A class that holds information regarding Popup Closing event.
  /// </summary>
  public class RibbonPopupEventArgs : EventArgs
  {
    private bool mbKeepOpen;

    /// <summary>
    /// Gets or sets whether the popup should stay open.
    /// </summary>
    public bool KeepOpen
    {
      get
      {
        return mbKeepOpen;
      }
      set
      {
        mbKeepOpen = value;
      }
    }
  }
}
