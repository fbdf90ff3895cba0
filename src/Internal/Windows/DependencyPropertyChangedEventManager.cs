using System.Windows;

namespace Autodesk.Internal.Windows
{
  internal class DependencyPropertyChangedEventManager : WeakEventManager
  {
    public class PropertyChangedEventArgs : System.EventArgs
    {
      public DependencyPropertyChangedEventArgs mE;

      public PropertyChangedEventArgs(DependencyPropertyChangedEventArgs e)
      {
        mE = e;
      }

      public object OldValue
      {
        get
        {
          return mE.OldValue;
        }
      }

      public object NewValue
      {
        get
        {
          return mE.NewValue;
        }
      }

      public DependencyProperty Property
      {
        get
        {
          return mE.Property;
        }
      }
    }

    public interface INotifyPropertyChanged
    {
      event DependencyPropertyChangedEventManager.PropertyChangedEventHandler DependencyPropertyChanged;
    }

    public delegate void PropertyChangedEventHandler(object sender, DependencyPropertyChangedEventManager.PropertyChangedEventArgs e);
    
    #region Public API

    // Add a particular listener for an instance of this event on a particular source.
    public static void AddListener(INotifyPropertyChanged source, IWeakEventListener listener)
    {
      CurrentManager.ProtectedAddListener(source, listener);
    }
    
    // Removes a particular listener for an instance of this event on a particular source.
    public static void RemoveListener(INotifyPropertyChanged source, IWeakEventListener listener)
    {
      CurrentManager.ProtectedRemoveListener(source, listener);
    }

    #endregion

    #region Private Members
    // Get the event manager for the current thread.
    private static DependencyPropertyChangedEventManager CurrentManager
    {
      get
      {
        System.Type managerType = typeof(DependencyPropertyChangedEventManager);
        DependencyPropertyChangedEventManager manager =
            (DependencyPropertyChangedEventManager)GetCurrentManager(managerType);

        // at first use, create and register a new manager.
        if (manager == null)
        {
          manager = new DependencyPropertyChangedEventManager();
          SetCurrentManager(managerType, manager);
        }

        return manager;
      }
    }

    // Listen to the given source for the event.
    protected override void StartListening(object source)
    {
      INotifyPropertyChanged typedSource = (INotifyPropertyChanged)source;

      typedSource.DependencyPropertyChanged += new PropertyChangedEventHandler(OnDependencyPropertyChanged);
    }

    // Stop listening to the given source for the event.
    protected override void StopListening(object source)
    {
      INotifyPropertyChanged typedSource = (INotifyPropertyChanged)source;

      typedSource.DependencyPropertyChanged -= new PropertyChangedEventHandler(OnDependencyPropertyChanged);
    }

    // Event handler for the Dependency Property Changed event.
    void OnDependencyPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // this calls into WeakEventManager to deliver the event to all registered listeners
      DeliverEvent(sender, args);
    }
    #endregion
  }

}
