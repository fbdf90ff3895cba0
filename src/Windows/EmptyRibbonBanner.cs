using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Empty banner that can be used to manage the TitleBar.
    /// </summary>
    internal class EmptyRibbonBanner : DependencyObject
    {
        public EmptyRibbonBanner()
        {
        }
    }
}
