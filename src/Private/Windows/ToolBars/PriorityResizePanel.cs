using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;

namespace Autodesk.Private.Windows.ToolBars
{
    /// <summary>
    /// Represents a panel with defines an area within which UIElement objects are displayed
    /// on Ribbon's ToolBar. UIElement objects need to specify PriorityProperty in CLR.
    /// This panel will use the values of Priority to determine the order of resizing elements.
    /// Elements with priorities less than or equal to 0 will not be resized.
    /// </summary>
    [PrivateUseOnly]
    public class PriorityResizePanel : Panel
    {
        /// <summary>
        /// Priority resizing property.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty =
            DependencyProperty.RegisterAttached(
                "Priority",
                typeof(int),
                typeof(PriorityResizePanel),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// gets the priority value for the given object
        /// </summary>
        /// <param name="element">the given object</param>
        /// <returns>the priority value for the given object</returns>
        public static int GetPriority(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (int)element.GetValue(PriorityProperty);
        }

        /// <summary>
        /// sets the priority value for the given object
        /// </summary>
        /// <param name="element">the given object</param>
        /// <param name="priority">the priority value to be set</param>
        public static void SetPriority(UIElement element, int priority)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PriorityProperty, priority);
        }

        /// <summary>
        /// calculates the size of this Panel given an availableSize
        /// </summary>
        /// <param name="availableSize">the available size</param>
        /// <returns>the desired size of this Panel</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElementCollection children = this.InternalChildren;
            int count = this.InternalChildren.Count;
            if (count == 0)
            {
                return new Size(0, 0);
            }

            // We will save children's index to indexList with positive priorities in ascending order.
            // Items with priority less than or equal to 0 will be saved after them.
            int[] indexList = new int[count];
            for (int i = 0; i < count; i++)
            {
                indexList[i] = -1;
            }

            // Insert indexes in ascending order 
            int childIndex;
            for (childIndex = 0; childIndex < count; childIndex++)
            {
                int priority = GetPriority(children[childIndex]);

                // Keep items with priority less than or equal to 0 in the logical order
                if (priority <= 0)
                {
                    for (int index = 0; index < count; index++)
                    {
                        if (indexList[index] == -1)
                        {
                            indexList[index] = childIndex;
                            break;
                        }
                    }
                }
                else
                {
                    // Smaller priorities will be measured first. Larger priorities will be
                    // measured last so they will be more likely to be squeezed first by
                    // parent UIElement (the tool bar)
                    for (int index = 0; index < count; index++)
                    {
                        if (indexList[index] == -1)
                        {
                            indexList[index] = childIndex;
                            break;
                        }

                        // sort ascending and insert before larger or non-positive numbers
                        int newIndex = GetPriority(children[indexList[index]]);
                        if (newIndex > priority || newIndex <= 0)
                        {
                            for (int insertIndex = count - 1; insertIndex > index; insertIndex--)
                            {
                                indexList[insertIndex] = indexList[insertIndex - 1];
                            }
                            indexList[index] = childIndex;
                            break;
                        }
                    }
                }
            }

            double minWidth = 0.0;
            for (int i = 0; i < count; i++)
            {
                UIElement element = children[i];
                if (element != null)
                {
                    FrameworkElement childElement = element as FrameworkElement;
                    if (childElement != null)
                    {
                        minWidth += childElement.MinWidth;
                    }
                }
            }

            double maxHeight = 0, maxWidth = 0;
            for (int i = 0; i < count; i++)
            {
                UIElement child = children[indexList[i]];
                if (child != null)
                {
                    double childMinWidth = 0.0;
                    FrameworkElement childElement = child as FrameworkElement;
                    if (childElement != null)
                    {
                        childMinWidth = childElement.MinWidth;
                    }
                    double allMinSizeAfter = 0.0;
                    for (int j = i + 1; j < count; j++)
                    {
                        UIElement nextChild = children[indexList[j]];
                        if (nextChild != null)
                        {
                            FrameworkElement nextElement = nextChild as FrameworkElement;
                            if (nextElement != null)
                            {
                                allMinSizeAfter += nextElement.MinWidth;
                            }
                        }
                    }
                    double width = 0.0;
                    double availableWidth = availableSize.Width - maxWidth - allMinSizeAfter;
                    availableWidth = Math.Max(childMinWidth, availableWidth);
                    double height = Math.Max(0, availableSize.Height);
                    Size measureSize = new Size(availableWidth, height);
                    child.Measure(measureSize);
                    width = Math.Max(childMinWidth, child.DesiredSize.Width);
                    maxWidth += width;
                    maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
                }
            }
            return new Size(availableSize.Width, maxHeight);
        }

        /// <summary>
        /// positions child elements that are laid out based on Priority
        /// </summary>
        /// <param name="arrangeSize">The size that's available to the parent Panel</param>
        /// <returns>The actual size that is used after the element is arranged layout.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = this.InternalChildren;
            int childrenLength = children.Count;
            double minWidth = 0;
            int childrenWithoutPriorityCount = 0;
            int maxPriority = 0;
            double totalDesiredWidthWithPriority = 0.0;
            for (int childIndex = 0; childIndex < childrenLength; childIndex++)
            {
                UIElement child = children[childIndex];
                if (child != null)
                {
                    int priority = GetPriority(child);

                    // If priority <= 0
                    if (priority <= 0)
                    {
                        FrameworkElement element = child as FrameworkElement;
                        if (element != null)
                        {
                            minWidth += element.MinWidth;
                        }
                        childrenWithoutPriorityCount++;
                    }
                    else
                    {
                        totalDesiredWidthWithPriority += child.DesiredSize.Width;
                    }

                    // Get maxPriority
                    if (priority > maxPriority)
                    {
                        maxPriority = priority;
                    }
                }
            }

            // Don't resize any of the elements if there is enough space for elements with Priority leass than or equal to 0
            if (arrangeSize.Width - totalDesiredWidthWithPriority >= minWidth)
            {
                double arrangeWidth = 0;
                double widthPerElement = 0;
                if (childrenWithoutPriorityCount > 0)
                {
                    widthPerElement = (arrangeSize.Width - totalDesiredWidthWithPriority) / childrenWithoutPriorityCount;
                }
                for (int childIndex = 0; childIndex < childrenLength; childIndex++)
                {
                    UIElement child = children[childIndex];
                    int priority = GetPriority(child);
                    Rect arrangeRect = new Rect(arrangeWidth, 0, 0, arrangeSize.Height);
                    if (priority <= 0)
                    {
                        arrangeRect.Width = widthPerElement;
                        arrangeWidth += widthPerElement;
                    }
                    else
                    {
                        Size arrangeSizeTemp = child.DesiredSize;
                        arrangeRect.Width = arrangeSizeTemp.Width;
                        arrangeWidth += child.DesiredSize.Width;
                    }
                    child.Arrange(arrangeRect);
                }
                return arrangeSize;
            }

            // Find the value to participate in the resizing
            int resizePriority = FindLowestResizePriority(arrangeSize.Width - minWidth, maxPriority);
            double nonParticipantsMinWidth = 0;
            double participantsWidth = 0;
            int participantsCount = 0;

            // Count the items to participate in the resize based on priority
            // Count min width of non-participants
            // Count desired width of participants
            for (int childIndex = 0; childIndex < childrenLength; childIndex++)
            {
                UIElement child = children[childIndex];
                if (child != null)
                {
                    int priority = GetPriority(child);
                    if (priority > 0 && priority < resizePriority)
                    {
                        participantsWidth += child.DesiredSize.Width;
                    }
                    else if (priority == resizePriority)
                    {
                        participantsCount++;
                    }
                    // all other element
                    else if (priority > 0)
                    {
                        double childMinWidth = 0;
                        FrameworkElement element = child as FrameworkElement;
                        if (element != null)
                        {
                            childMinWidth = element.MinWidth;
                        }
                        nonParticipantsMinWidth += childMinWidth;
                    }
                }
            }
            double widthForParticipant = 0;
            if (participantsCount > 0)
            {
                widthForParticipant = Math.Max(0, (arrangeSize.Width - nonParticipantsMinWidth - participantsWidth - minWidth) / participantsCount);
            }

            // Arrange children
            double arrangeWidth2 = 0;
            for (int childIndex = 0; childIndex < childrenLength; childIndex++)
            {
                UIElement child = children[childIndex];
                if (child != null)
                {
                    Rect arrangeRect = new Rect(arrangeWidth2, 0, 0, arrangeSize.Height);
                    int priority = GetPriority(child);
                    // Priority <= 0, pin to the final width
                    if (priority <= 0)
                    {
                        arrangeWidth2 += (minWidth / childrenWithoutPriorityCount);
                        arrangeRect.Width = (minWidth / childrenWithoutPriorityCount);
                    }
                    else if (priority > 0 && priority < resizePriority)
                    {
                        // Priority smaller than the final resizePriority
                        arrangeWidth2 += child.DesiredSize.Width;
                        arrangeRect.Width = child.DesiredSize.Width;
                    }
                    else if (priority == resizePriority)
                    {
                        arrangeWidth2 += widthForParticipant;
                        arrangeRect.Width = widthForParticipant;
                    }
                    else
                    {
                        double childMinWidth = 0;
                        FrameworkElement element = child as FrameworkElement;
                        if (element != null)
                        {
                            childMinWidth = element.MinWidth;
                        }
                        arrangeWidth2 += childMinWidth;
                        arrangeRect.Width = childMinWidth;
                    }
                    child.Arrange(arrangeRect);
                }
            }
            return arrangeSize;
        }

        /// <summary>
        /// Finds the Priority value to participate in the logic to calculate the size for each child element.
        /// This logic will find the lowest priority to participate in resizing all the way down to 1,
        /// until the space is enough to hold all children.
        /// </summary>
        /// <param name="remainedWidth">the remaining width</param>
        /// <param name="currentPriority">the current priority</param>
        /// <returns>the priority to participate in the resizing of Ribbon's ToolBar panel.</returns>
        private int FindLowestResizePriority(double remainedWidth, int currentPriority)
        {
            // The lowest priority
            if (currentPriority <= 1)
            {
                return currentPriority;
            }

            UIElementCollection children = this.InternalChildren;
            int childrenLength = children.Count;
            double desiredTotal = 0, minTotal = 0;
            for (int childIndex = 0; childIndex < childrenLength; childIndex++)
            {
                UIElement child = children[childIndex];
                if (child != null)
                {
                    int priority = GetPriority(child);
                    if (priority > 0 && priority < currentPriority)
                    {
                        desiredTotal += child.DesiredSize.Width;
                    }
                    if (priority == currentPriority)
                    {
                        FrameworkElement element = child as FrameworkElement;
                        if (element != null)
                        {
                            minTotal += element.MinWidth;
                        }
                    }
                }
            }
            if (remainedWidth < minTotal + desiredTotal)
            {
                return FindLowestResizePriority(remainedWidth - minTotal, currentPriority - 1);
            }
            return currentPriority;
        }
    }
}
