/*
 * Lays out exactly three children side by side, measuring from the last child to the first so that
 * later children claim width before earlier ones.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Autodesk.Private.Windows.ToolBars
{
    class ToolBarControlRootPanel : Panel
    {
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            int children_count = InternalChildren.Count;

            // Any other child count throws during measure.
            if (children_count != 3)
                throw new InvalidOperationException("ToolBarControlRootPanel should have 3 children");

            Size available = constraint;

            // Example: with width 300, child 2 wants 20 and child 1 wants 30, so child 0 is
            // measured with 250. With infinite width, every child is measured with infinity.
            for (int i = children_count - 1; i >= 0; --i)
            {
                UIElement child = InternalChildren[i];
                child.Measure(available);
                if (!double.IsInfinity(available.Width))
                    available.Width -= child.DesiredSize.Width;
            }

            // Children 1 and 2 are measured again with the full constraint, and those results feed
            // the returned size.
            InternalChildren[1].Measure(constraint);
            InternalChildren[2].Measure(constraint);

            Size retSize = new Size(0, 0);

            // The desired size is the sum of the widths and the tallest height.
            foreach (UIElement child in InternalChildren)
            {
                retSize.Width += child.DesiredSize.Width;
                retSize.Height = Math.Max(retSize.Height, child.DesiredSize.Height);
            }

            return retSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            Rect finalRect = new Rect(arrangeSize);
            double finalXposition = 0;

            foreach (UIElement child in InternalChildren)
            {
                // Each child starts where the previous one ended, gets its desired width, and is
                // at least as tall as the arranged height.
                finalRect.X += finalXposition;
                finalXposition = child.DesiredSize.Width;
                finalRect.Width = finalXposition;
                finalRect.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);

                child.Arrange(finalRect);
            }

            return arrangeSize;
        }

        private ToolBarControl ToolBarControl
        {
            get
            {
                ToolBarControl toolBarControl = TemplatedParent as ToolBarControl;
                if (toolBarControl == null)
                {
                    // In case the templated parent is ItemsPresenter (when ToolBar PART_ToolBarPanel control template
                    // is reimplemented by user, ItemsPresenter is introduced instead of ItemsControl hence instead of
                    // ToolBarControl), ToolBarControl is the templated parent of the ItemsPresenter.
                    ItemsPresenter itemsPresenter = TemplatedParent as ItemsPresenter;
                    if (itemsPresenter != null)
                    {
                        toolBarControl = itemsPresenter.TemplatedParent as ToolBarControl;
                    }
                }

                return toolBarControl;
            }
        }
    }
}
