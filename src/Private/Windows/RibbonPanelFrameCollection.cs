/*
 * Observable collection typed to hold floating panel frames; it adds no members of its own.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Internal.Windows;
    using Autodesk.Windows;

    internal class RibbonPanelFrameCollection : RibbonObservableCollection<RibbonPanelFrame>
    {
        public RibbonPanelFrameCollection()
        {
        }
    }
}
