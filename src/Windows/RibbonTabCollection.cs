using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a collection of <see cref="RibbonTab"/> objects. RibbonControl.Tabs is one; the
    /// ribbon attaches each tab added to it and detaches each tab removed, Reset included.
    /// </summary>
    [PublicApi]
    public class RibbonTabCollection : RibbonObservableCollection<RibbonTab>
    {
    }
}
