using System;
using System.Windows;

namespace Autodesk.Windows
{
  /// <summary>
  /// Host event argument class
  /// </summary>
  public class HostEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Initializes a new instance of HostEventArgs class with handled=false.
    /// </summary>
    public HostEventArgs()
    {

    }

    /// <summary>
    /// Initializes a new instance of HostEventArgs class.
    /// </summary>
    /// <param name="bStopIfHandled">True to stop further firing the 
    /// event after the current event is handled.</param>
    public HostEventArgs(bool bStopIfHandled)
    {
      mbStopIfHandled = bStopIfHandled;
    }

    /// <summary>
    /// Event originator.
    /// </summary>
    public object OriginalSender
    {
      get
      {
        return mOriginalSender;
      }
      set
      {
        mOriginalSender = value;
      }
    }

    /// <summary>
    /// The original arguments of this event.
    /// </summary>
    public EventArgs OriginalEventArgs
    {
      get
      {
        return mOriginalEventArgs;
      }
      set
      {
        mOriginalEventArgs = value;
      }
    }

    /// <summary>
    /// Event target.
    /// </summary>
    public RibbonHostEventTarget Target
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
    /// True to Stop further firing the event when the current event is handled.
    /// </summary>
    public bool StopIfHandled
    {
      get
      {
        return mbStopIfHandled;
      }
      protected set
      {
        mbStopIfHandled = value;
      }
    }

    private object mOriginalSender;
    private EventArgs mOriginalEventArgs;
    private bool mbStopIfHandled;
    private RibbonHostEventTarget mnTarget = RibbonHostEventTarget.Visited;
  }

  /// <summary>
  /// RibbonItem SelectionChanged event argument class.
  /// </summary>
  public class RibbonItemSelectionChangedEventArgs : EventArgs
  {
    private RibbonItem mOldSelectedItem;
    private RibbonItem mNewSelectedItem;

    /// <summary>
    /// Initializes an empty instance.
    /// </summary>
    public RibbonItemSelectionChangedEventArgs()
    {
    }

    /// <summary>
    /// Initializes an instance by specifying the old selected item and the 
    /// new selected item.
    /// </summary>
    public RibbonItemSelectionChangedEventArgs(RibbonItem oldItem, RibbonItem newItem)
    {
      mOldSelectedItem = oldItem;
      mNewSelectedItem = newItem;
    }

    /// <summary>
    /// Gets or sets the the previous selected item.
    /// </summary>
    public RibbonItem OldSelectedItem
    {
      get
      {
        return mOldSelectedItem;
      }
      set
      {
        mOldSelectedItem = value;
      }
    }

    /// <summary>
    /// Gets or sets the new selected item.
    /// </summary>
    public RibbonItem NewSelectedItem
    {
      get
      {
        return mNewSelectedItem;
      }
      set
      {
        mNewSelectedItem = value;
      }
    }
  }
}

