/*
 * Lets a drag thumb among this panel's children resize a ribbon item vertically. On Loaded it
 * takes the RibbonItem from the DataContext, keeps the last ContentControl child as the measured
 * control and subscribes to every Thumb's DragDelta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.Windows
{
    /// <summary>
    /// Utility class
    /// </summary>
    internal class RibbonItemTray : StackPanel
    {
        public RibbonItemTray()
        {
            this.Loaded += new RoutedEventHandler(RibbonItemTray_Loaded);
        }

        private void RibbonItemTray_Loaded(object sender, RoutedEventArgs e)
        {
            mRibbonItem = this.DataContext as RibbonItem;

            foreach (UIElement child in this.Children)
            {
                if (child is ContentControl)
                {
                    this.mControl = child as ContentControl;
                }
                else if (child is Thumb)
                {
                    Thumb thumb = child as Thumb;
                    thumb.DragDelta += new DragDeltaEventHandler(thumb_DragDelta);
                }
            }
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.mRibbonItem != null && this.mControl != null)
            {
                // The new height is the control's current height plus the drag; for example 120
                // with a change of -30 gives 90, while -150 gives -30 and is ignored.
                double nHieght = this.mControl.ActualHeight + e.VerticalChange;

                if (nHieght > 0)
                {
                    this.mRibbonItem.Height = nHieght;
                }
            }
        }

        private RibbonItem mRibbonItem = null;
        private ContentControl mControl = null;
    }
}
