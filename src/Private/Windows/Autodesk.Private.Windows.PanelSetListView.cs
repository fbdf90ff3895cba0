/*
 * Stacks the children of a ribbon, whose DataContext may be a RibbonTab, and keeps the ribbon
 * height steady in a horizontal ribbon without auto-hide. Measure stores each child's last nonzero
 * desired size in the DesiredSize property and raises the reported height to the stored height of
 * every visible tab. Arrange then gives each child at least the full arrange height, stacked one
 * below another. NeedToResetHeight on the ribbon control clears the stored sizes for one measure
 * and is then set back to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    class PanelSetListView : StackPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size desiredSize = base.MeasureOverride(constraint);

            Autodesk.Windows.RibbonControl ribbonControl = this.RibbonControl;
            if (ribbonControl == null)
                return desiredSize;
            if (ribbonControl.RibbonOrientation != System.Windows.Controls.Orientation.Horizontal)
                return desiredSize;
            // Outside this mode the plain stack measure is returned unchanged.
            if (ribbonControl.AutoHideMode != Internal.Windows.RibbonAutoHideMode.None)
                return desiredSize;

            bool bNeedToResetHeight = ribbonControl.NeedToResetHeight;

            foreach (FrameworkElement item in this.InternalChildren)
            {
                // On a reset the stored size returns to its default, Size.Empty, before this
                // measure's size is stored.
                if (bNeedToResetHeight)
                    item.ClearValue(PanelSetListView.DesiredSizeProperty);     //Reset DesiredSize before measure items.

                Size size = item.DesiredSize;
                // Only a size with positive height and width is stored, so a child that currently
                // measures as empty keeps its earlier stored size.
                if (size.Height > 0)
                {
                    if (item.DesiredSize.Width > 0)
                        item.SetValue(PanelSetListView.DesiredSizeProperty, item.DesiredSize);
                }

                Autodesk.Windows.RibbonTab contextTab = item.DataContext as Autodesk.Windows.RibbonTab;
                if (contextTab != null)
                {
                    // Hidden tabs do not contribute to the height.
                    if (!contextTab.IsVisible)
                        continue;

                    // While we are in Transition process, the PanelSetListView already displays two tabs and we want to resize the Ribbon height.
                    Size savedSize = (Size)item.GetValue(PanelSetListView.DesiredSizeProperty);
                    // The height grows to the largest stored height of a visible tab, even if that
                    // child now measures smaller. A child with nothing stored returns Size.Empty,
                    // whose negative-infinite height Math.Max ignores.
                    desiredSize.Height = Math.Max(desiredSize.Height, savedSize.Height);
                }
            }

            // The reset request applies to this one measure only.
            ribbonControl.NeedToResetHeight = false;
            return desiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Autodesk.Windows.RibbonControl ribbonControl = this.RibbonControl;
            if (ribbonControl == null)
                return base.ArrangeOverride(arrangeSize);
            if (ribbonControl.RibbonOrientation != System.Windows.Controls.Orientation.Horizontal)
                return base.ArrangeOverride(arrangeSize);
            // Custom stacking applies only when this panel stacks its children vertically.
            if (this.Orientation != System.Windows.Controls.Orientation.Vertical)
                return base.ArrangeOverride(arrangeSize);
            if (ribbonControl.AutoHideMode != Internal.Windows.RibbonAutoHideMode.None)
                return base.ArrangeOverride(arrangeSize);

            UIElementCollection children = this.Children;
            Rect rcChild = new Rect(arrangeSize);
            double previousChildSize = 0.0;
            // Arrange each child (tab) below each other with a reserved height.
            for (int i = 0, count = children.Count; i < count; ++i)
            {
                UIElement element = children[i];
                if (element == null)
                    continue;

                // Place the child one its top
                rcChild.Y += previousChildSize;

                Size reqSize = element.DesiredSize;
                // A zero-height child gets no space. Any other child gets at least the full
                // arrange height, and the next child starts below it. For example, with an arrange
                // height of 90, a child wanting 80 gets a 90-high slot and the next is placed 90
                // lower.
                previousChildSize = reqSize.Height > 0 ? Math.Max(element.DesiredSize.Height, arrangeSize.Height) : 0;

                rcChild.Height = previousChildSize;
                // The entire width is available to each child regardless of its height 
                rcChild.Width = Math.Max(arrangeSize.Width, element.DesiredSize.Width);

                element.Arrange(rcChild);
            }
            return arrangeSize;
        }

        Autodesk.Windows.RibbonControl RibbonControl
        {
            get
            {
                return Autodesk.Windows.RibbonControl.GetParentRibbonControl(this);
            }
        }

        /// <summary>
        /// Holds the last stored desired size for each child. Its default is Size.Empty, which the
        /// measure step treats as having no height.
        /// </summary>
        internal static readonly DependencyProperty DesiredSizeProperty =
            DependencyProperty.Register("DesiredSize",
            typeof(Size), typeof(FrameworkElement),
            new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.None, null));
    }
}
