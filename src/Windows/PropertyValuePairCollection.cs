/*
 * An observable list specialised to PropertyValuePair items, adding no members.
 */
using System.Collections.ObjectModel;
using Autodesk.Windows;
namespace Autodesk.Windows
{
  [PublicApi]
  public class PropertyValuePairCollection : ObservableCollection<PropertyValuePair>
  {
  }
}
