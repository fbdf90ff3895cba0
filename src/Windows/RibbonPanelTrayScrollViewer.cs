using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    /// <summary>
    /// A scroll viewer used as a hold for the panel tray.  It simply makes
    /// sure there is enough space for the panel tray and adds scroll bar
    /// space to it when needed.
    /// </summary>
    internal class RibbonPanelTrayScrollViewer : ScrollViewer
    {
        #region MeasureOverride

        protected override Size MeasureOverride(Size constraint)
        {
            //
            // We will recognize that there is no horizontal constraint
            // at the design size (infinite size) so this calculation
            // cannot be done at that time.  As soon as we know how
            // wide we are we can calculate the size needed for our
            // child.
            //
            if (Double.IsInfinity(constraint.Width))
            {
                return base.MeasureOverride(constraint);
            }

            RibbonPanelTray tray = Content as RibbonPanelTray;

            if (tray == null)
                return base.MeasureOverride(constraint);

            
            //
            // Assume a vertical scroll bar
            //
            Size sizeAvailable = constraint;
            sizeAvailable.Width = Math.Max(sizeAvailable.Width - 20.0, 0.0);

            tray.Measure(sizeAvailable);

            
            Size desiredSize = new Size();
            desiredSize.Width = tray.DesiredSize.Width;
            desiredSize.Height = Math.Max(tray.DesiredSize.Height, 0.0);

            //
            // Account for the scroll bar in the desired size.
            //
            desiredSize.Height += 20.0;

            return desiredSize;
        }

        #endregion
    }
}
