using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a collection of <see cref="RibbonCommandItem"/> objects.
    /// </summary>
    /// <remarks>
    /// <newpara><b>New in 2010</b></newpara>
    /// </remarks>
    [PublicApi]
    public class RibbonCommandItemCollection : ObservableCollection<RibbonCommandItem> { }
}
