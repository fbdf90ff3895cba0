/*
 * Shows the tabs that RibbonTabListPanel has moved to overflow. On each measure it rebuilds its
 * children from that panel's generated containers, keeping those flagged as overflow and skipping
 * separators. It measures them stacked vertically and arranges them along its own Orientation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    internal class RibbonTabListOverflowPanel : StackPanel
    {
        #region Public Properties
        #endregion // Public Properties

        #region Public Methods
        #endregion // Public Methods

        #region Protected Properties
        #endregion // Protected Properties
        #region Protected Methods
        /// <summary>
        /// When created from a template, the collection gets no logical parent, so tabs added here
        /// do not become logical children of this panel.
        /// </summary>
        protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            return new UIElementCollection(this, TemplatedParent == null ? logicalParent : null);
        }

        /// <summary>
        /// Desired size is the widest child by the sum of all child heights, regardless of
        /// Orientation.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = this.Children;
            RibbonTabList tabList = this.RibbonTabList;

            if (tabList != null)
            {
                RibbonTabListPanel tabPanel = tabList.RibbonTabListPanel;
                if (tabPanel != null)
                {
                    // Cleared on every measure, so membership always follows the current overflow
                    // flags.
                    children.Clear();

                    List<UIElement> generatedItemsCollection = tabPanel.GeneratedItemsCollection;

                    for (int i = 0; i < generatedItemsCollection.Count; i++)
                    {
                        UIElement currentItem = generatedItemsCollection[i];

                        // Separators are never shown here, even when flagged as overflow.
                        if ((currentItem != null) && (RibbonTabList.GetIsOverflowItem(currentItem) == true) && !(currentItem is Separator))
                        {
                            children.Add(currentItem);
                        }
                    }
                }
            }

            Size desiredSize = new Size();
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                // Each child is measured against the full constraint.
                child.Measure(constraint);

                Size cachedChildSize = child.DesiredSize;

                desiredSize.Width = Math.Max(desiredSize.Width, cachedChildSize.Width);
                desiredSize.Height += cachedChildSize.Height;
            }

            return desiredSize;
        }

        /// <summary>
        /// Same stacking as the tab panel: desired extent along the axis, and at least the
        /// available extent across it.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = this.Children;
            bool isHorizontal = (this.Orientation == Orientation.Horizontal);
            Rect arrangeRect = new Rect(arrangeSize);
            double spacing = 0;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                if (isHorizontal)
                {
                    arrangeRect.X += spacing;
                    spacing = child.DesiredSize.Width;
                    arrangeRect.Width = spacing;
                    arrangeRect.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                }
                else
                {
                    arrangeRect.Y += spacing;
                    spacing = child.DesiredSize.Height;
                    arrangeRect.Height = spacing;
                    arrangeRect.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                }

                child.Arrange(arrangeRect);
            }

            return arrangeSize;
        }
        #endregion // Protected Methods

        #region Private Properties
        /// <summary>
        /// Only a direct templated parent counts; otherwise null, and measure just re-measures the
        /// existing children.
        /// </summary>
        private RibbonTabList RibbonTabList
        {
            get
            {
                return TemplatedParent as RibbonTabList;
            }
        }

        private RibbonTabListPanel RibbonTabListPanel
        {
            get
            {
                RibbonTabList ribbonTabList = this.RibbonTabList;
                if (ribbonTabList != null)
                {
                    return ribbonTabList.RibbonTabListPanel;
                }

                return null;
            }
        }

        #endregion // Private Properties
        #region Private Methods
        #endregion // Private Methods

        #region Private Fields
        #endregion // Private Fields
    }
}
