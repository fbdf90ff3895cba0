/*
 * Holds one property/value pair of untyped objects and raises PropertyChanged when either side is
 * replaced, so bound views can follow edits to a pair.
 */
using System.ComponentModel;
using Autodesk.Windows;
namespace Autodesk.Windows
{
  [PublicApi]
  public class PropertyValuePair : INotifyPropertyChanged
  {
    private object mProperty;
    private object mValue;

    [PrivateUseOnly]
    public event PropertyChangedEventHandler PropertyChanged;

    [PublicApi]
    public PropertyValuePair()
    {
    }

    [PublicApi]
    public PropertyValuePair(object property, object value)
    {
      // Init writes the fields directly without notifying, since no handler can be attached while
      // the object is still being constructed.
      this.Init(property, value);
    }

    [DefaultValue(null)]
    [PublicApi]
    public object Property
    {
      get
      {
        return this.mProperty;
      }
      set
      {
        // Equality is by reference, so assigning a boxed value type such as 5 twice produces two
        // distinct boxes and notifies both times.
        if (object.ReferenceEquals(this.mProperty, value))
          return;
        this.mProperty = value;
        this.NotifyPropertyChanged("Property");
      }
    }

    [DefaultValue(null)]
    [PublicApi]
    public object Value
    {
      get
      {
        return this.mValue;
      }
      set
      {
        if (object.ReferenceEquals(this.mValue, value))
          return;
        this.mValue = value;
        this.NotifyPropertyChanged("Value");
      }
    }

    private void Init(object property, object value)
    {
      this.mProperty = property;
      this.mValue = value;
    }

    protected internal void NotifyPropertyChanged(string propertyName)
    {
      // With no subscribers the notification is simply dropped.
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
