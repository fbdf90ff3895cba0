/*
 * A tooltip variant holding a list of preview objects plus a progressive flag, both raising change
 * notifications through the inherited NotifyPropertyChanged only when the stored value actually
 * changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
namespace Autodesk.Windows
{
  [PublicApi]
  public class PreviewToolTip : RibbonToolTipBase
  {
    private bool mbIsProgressive = true;
    private ObservableCollection<object> mItems = new ObservableCollection<object>();

    [DefaultValue(true)]
    [PublicApi]
    public bool IsProgressive
    {
      get
      {
        return this.mbIsProgressive;
      }
      set
      {
        if (this.mbIsProgressive == value)
          return;
        this.mbIsProgressive = value;
        this.NotifyPropertyChanged("IsProgressive");
      }
    }

    [PublicApi]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ObservableCollection<object> Items
    {
      get
      {
        return this.mItems;
      }
      set
      {
        // Replacement is compared by reference only, so a new collection with equal contents still
        // notifies, while edits inside the existing list are announced by the ObservableCollection
        // itself rather than here.
        if (object.ReferenceEquals((object) this.mItems, (object) value))
          return;
        this.mItems = value;
        this.NotifyPropertyChanged("Items");
      }
    }
  }
}
