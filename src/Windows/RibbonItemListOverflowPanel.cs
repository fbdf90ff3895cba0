/*
 * Stacks the overflow items of the RibbonItemList whose template holds this panel. Each measure
 * pass rebuilds the children from the generated items of that list's panel, keeping in order the
 * non-null ones that are flagged as overflow items and are not Separators. It then measures each
 * child with the full constraint. Arrange lays the children out one after another along
 * Orientation, giving each its own desired length and at least the panel's full cross size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    internal class RibbonItemListOverflowPanel : StackPanel
    {
        protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            // Passing a null logical parent when the panel is templated means the items moved in
            // here do not become logical children of this panel.
            return new UIElementCollection(this, (TemplatedParent == null ? logicalParent : null));
        }

        #region Measure Arrange

        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = Children;

            RibbonItemList itemList = RibbonItemList;
            var panel = itemList?.RibbonItemListPanel;
            if (itemList != null && panel != null)
            {
                // Refilling on every measure picks up changes to the overflow flags; without a
                // RibbonItemList parent, the existing children are kept.
                children.Clear();
                List<UIElement> generatedItemsCollection = panel.GeneratedItemsCollection;
                for (int index = 0; index < generatedItemsCollection.Count; index++)
                {
                    UIElement element = generatedItemsCollection[index];
                    if (element != null && RibbonItemList.GetIsOverflowItem(element) && !(element is Separator))
                    {
                        children.Add(element);
                    }
                }
            }

            Size idealSize = new Size();
            for (int index = 0; index < children.Count; index++)
            {
                UIElement child = children[index];
                child.Measure(constraint);
                Size desiredSize = child.DesiredSize;
                // Example: children of 80 by 20 and 120 by 24 give an ideal size of 120 by 44.
                idealSize.Width = Math.Max(idealSize.Width, desiredSize.Width);
                idealSize.Height += desiredSize.Height;
            }

            return idealSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = Children;
            bool bHorizontal = (Orientation == Orientation.Horizontal);
            Rect arrangeRect = new Rect(arrangeSize);
            double accumulatedSpace = 0;
            for (int index = 0, count = children.Count; index < count; index++)
            {
                UIElement child = children[index];
                if (bHorizontal)
                {
                    arrangeRect.X += accumulatedSpace;
                    accumulatedSpace = child.DesiredSize.Width;
                    arrangeRect.Width = accumulatedSpace;
                    arrangeRect.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                }
                else
                {
                    // accumulatedSpace still holds the previous child's length when it is added,
                    // so children 20 and 24 high, none wider than 100, in a width of 100 get the
                    // rectangles (0,0,100,20) and (0,20,100,24).
                    arrangeRect.Y += accumulatedSpace;
                    accumulatedSpace = child.DesiredSize.Height;
                    arrangeRect.Height = accumulatedSpace;
                    arrangeRect.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                }
                child.Arrange(arrangeRect);
            }
            return arrangeSize;
        }

        #endregion

        private RibbonItemList RibbonItemList => TemplatedParent as RibbonItemList;

        private RibbonItemListPanel RibbonItemListPanel => RibbonItemList?.RibbonItemListPanel;
    }
}
