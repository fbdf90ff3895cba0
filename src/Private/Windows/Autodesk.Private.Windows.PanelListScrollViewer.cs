/*
 * Hides Win32-hosted content inside this scroll viewer unless it lies fully within the viewer's
 * visible area. After every scroll change, it collects all HwndHost descendants and compares each
 * one's screen rectangle with the viewer's screen rectangle.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Autodesk.Private.Windows
{
    class PanelListScrollViewer : ScrollViewer
    {
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            Collection<FrameworkElement> hosts = new Collection<FrameworkElement>();
            RibbonUtil.GetElementsOfType(this, typeof(HwndHost), hosts);
            foreach (HwndHost host in hosts)
            {
                // PointToScreen throws for a visual that has no presentation source, so hosts not
                // yet connected to one are skipped and their visibility stays as it is.
                if (System.Windows.PresentationSource.FromVisual(host) != null)
                {
                    Point origLocation = host.PointToScreen(new Point(0, 0));
                    Rect origRect = new Rect(origLocation.X, origLocation.Y, host.ActualWidth, host.ActualHeight);

                    Point scrollLocation = this.PointToScreen(new Point(0, 0));
                    Rect scrollRect = new Rect(scrollLocation.X, scrollLocation.Y, this.ActualWidth, this.ActualHeight);

                    // A host that is only partly inside the viewer is hidden too. For example, a
                    // host spanning x 90 to 130 inside a viewer spanning 0 to 120 gets Hidden, not
                    // Visible.
                    host.Visibility = scrollRect.Contains(origRect) ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }
    }
}
