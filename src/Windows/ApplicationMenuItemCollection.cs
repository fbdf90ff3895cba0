/*
 * Observable list of ApplicationMenuItem adding nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    [PublicApi]
    public class ApplicationMenuItemCollection : ObservableCollection<ApplicationMenuItem>
    {
    }
}
