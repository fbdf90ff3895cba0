using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// StackPanel that allows the tabs to work in the ribbon UI.  It arranges the
    /// list of tabs and the collapsed ribbon button.
    /// </summary>
    internal class RibbonTabListTray : StackPanel
    {
        #region MeasureOverride/ArrangeOverride

        /// <summary>
        /// When the tray gets its size during the layout process the tray it instructed the tab
        /// list to take up as much room as it desires and then allocates the remainder to the
        /// other child.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Double.IsInfinity(constraint.Width))
                return base.MeasureOverride(constraint);

            RibbonTabList tabList = null;
            foreach (FrameworkElement child in InternalChildren)
            {
                if (child is RibbonTabList)
                {
                    tabList = (RibbonTabList)child;
                    break;
                }
            }

            if (tabList == null)
                return base.MeasureOverride(constraint);

            //
            // By calculating the available size we should be using it after
            // the first time.
            //

            Size sizeWithoutConstraints = new Size(Double.PositiveInfinity,
                Double.PositiveInfinity);

            Size desiredSize = new Size(0.0, 0.0);

            foreach (FrameworkElement element in InternalChildren)
            {
                if (!object.ReferenceEquals(element, tabList))
                {
                    element.Measure(sizeWithoutConstraints);

                    desiredSize.Width += element.DesiredSize.Width;
                    desiredSize.Height = Math.Max(element.DesiredSize.Height,
                        desiredSize.Height);
                }
            }

            Size availableSize = constraint;

            double fTabListWidth = availableSize.Width - desiredSize.Width;
            availableSize.Width = Math.Max(fTabListWidth, 0.0);

            //
            // We only calculate the available size when measuring our
            // children because we already know what the desired size is
            // for it.
            //
            tabList.Measure(availableSize);

            desiredSize.Width += tabList.DesiredSize.Width;
            desiredSize.Height = Math.Max(tabList.DesiredSize.Height,
                desiredSize.Height);

            return desiredSize;
        }

        #endregion
    }
}
