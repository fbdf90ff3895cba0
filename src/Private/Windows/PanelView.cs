/*
 * Splits the panel's children into rows at break items, keeps those rows in mRows, and stacks them
 * top to bottom at arrange time with each item at its desired width. An outside caller shrinks the
 * panel by calling Resize once per pass, or WrapItems, with the width still to remove. Each call
 * recurses into nested row panels and returns how much the panel actually narrowed, by comparing
 * ComputeDesiredSize against mfLastMeasuredWidth and then moving that baseline. WrapItems suspends
 * row generation so later measures keep the wrapped rows. UndoResize clears the narrowing and
 * style changes, turns row generation back on and reports the width regained.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Private layout panel for laying out controls on a RibbonPanel.
    /// </summary>
    internal class PanelView : Panel, INotifyPropertyChanged
    {
        /// <summary>
        /// Minimum width that re-sizable items can shrink down to during resize/unsize
        /// </summary>
        private const double kMinResizableItemWidth = 16.0;

        /// <summary>
        /// Rows in top-to-bottom order, each holding its items left to right. MeasureOverride
        /// rebuilds them, WrapItems rearranges them, and ArrangeOverride, the resize methods and
        /// ComputeDesiredSize all read them.
        /// </summary>
        private Collection<PanelRow> mRows = new Collection<PanelRow>();
        /// <summary>
        /// Delegate field that the explicit PropertyChanged accessors add handlers to and remove
        /// them from.
        /// </summary>
        private PropertyChangedEventHandler m_Event;

        /// <summary>
        /// Width that was measured for the panel in the last measure.  Used while
        /// resizing expanding/collapsing elements as they can have variable size and
        /// this is what we use as sizing constraint next time.
        /// </summary>
        private double mfLastMeasuredWidth = 0.0;

        /// <summary>
        /// Only Top and Bottom are used: both are added to the height of every row whose height is
        /// above zero, in measure, arrange and ComputeDesiredSize. Left and Right are never read.
        /// </summary>
        private Thickness mRowMargin;

        /// <summary>
        /// When true, and the child count has not changed, MeasureOverride keeps the current
        /// (possibly wrapped) rows instead of rebuilding them from the children.
        /// SuspendRowGeneration sets it and UndoResize clears it.
        /// </summary>
        public bool mbSuspendRowGeneration;

        /// <summary>
        /// Child count at the last row rebuild; if children are added or removed, rows are rebuilt
        /// even while generation is suspended.
        /// </summary>
        private int mnLastChildrenCount;

        public PanelView()
            : base()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged { add { m_Event += value; } remove { m_Event -= value; } }


        /// <summary>
        /// Raises PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public Thickness RowMargin
        {
            get
            {
                return mRowMargin;
            }
            set
            {
                if (mRowMargin == value)
                    return;

                mRowMargin = value;
                this.NotifyPropertyChanged("RowMargin");
            }
        }

        /// <summary>
        /// Either rebuilds the rows from the children or, while suspended, sizes the existing rows,
        /// then records the width and optionally adds preview adorners. Worked example with
        /// RowMargin Top and Bottom of 1: children A (40x22), B (30x66), a break, then C (50x22)
        /// give row 1 with width 70 and height 66 (68 with margins), and row 2 with width 50 and
        /// height 22 (24 with margins). The desired size is 70 x 92.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size desiredSize = new Size(0, 0);

            // A rebuild happens unless generation is suspended and the child count is the same as
            // at the last rebuild.
            if (!mbSuspendRowGeneration || mnLastChildrenCount != InternalChildren.Count)
            {
                // Clearing here throws away any wrapping WrapItems did; only the break items
                // decide the rows again.
                mRows.Clear();

                PanelRow row = new PanelRow();
                double rowWidth = 0.0;
                // Set from the first RibbonPanelBreak on: the rows after it show in the panel's
                // slide-out, so their items take no room here.
                bool bIsSlideOut = false;

                int count = InternalChildren.Count;
                for (int i = 0; i < count; i++)
                {
                    FrameworkElement fe = InternalChildren[i] as FrameworkElement;
                    // Children that are not FrameworkElements never join a row, so they are
                    // neither measured nor arranged.
                    if (fe == null)
                        continue;

                    // Break into new row for each breaker object
                    bool bIsBreaker = (fe.DataContext is RibbonRowBreak || fe.DataContext is Autodesk.Windows.RibbonPanelBreak);
                    bIsSlideOut |= fe.DataContext is Autodesk.Windows.RibbonPanelBreak;
                    if (bIsSlideOut)
                        fe.Visibility = Visibility.Collapsed;

                    // Break items are not measured and not placed in a row; they only close the
                    // current row.
                    if (!bIsBreaker)
                    {
                        // Each item gets the panel's whole available size, not the width left in
                        // the row, so a row can be wider than the panel.
                        fe.Measure(availableSize);

                        rowWidth += fe.DesiredSize.Width;
                        row.Height = Math.Max(fe.DesiredSize.Height, row.Height);
                        row.Items.Add(new ItemElement(fe));
                    }

                    // Last element or break
                    if (bIsBreaker || (i == count - 1))
                    {
                        // The panel's width is its widest row. Two breaks in a row add an empty
                        // row whose height is zero.
                        desiredSize.Width = Math.Max(rowWidth, desiredSize.Width);
                        // Empty rows add no height and no margin.
                        if (row.Height > 0)
                        {
                            desiredSize.Height += (row.Height + this.RowMargin.Top + this.RowMargin.Bottom);
                        }

                        mRows.Add(row);
                        row = new PanelRow();
                        rowWidth = 0;
                    }
                }

                mnLastChildrenCount = count;
            }
            else
            {
                // While suspended, no child is measured again; the size comes from the children's
                // current DesiredSize across the current rows.
                desiredSize = ComputeDesiredSize();
            }

            // Get the measured width of the panel.  This is NOT neccesarily what we were
            // given as available size, as the panel can be pinned.
            this.mfLastMeasuredWidth = desiredSize.Width;

            // Preview the ribbon item images?
            if (RibbonItemStyle.GetIsPreviewing(this))
            {
                // While previewing, every measure pass adds a SelectedItemAdorner to each child,
                // if an adorner layer exists above the panel.
                AdornerLayer al = AdornerLayer.GetAdornerLayer(this);

                // adding a selected item adorner to the child controls of the panel.
                if (al != null)
                {
                    // For each child, the inner RibbonItemControl is adorned when one is found,
                    // and its tooltip is turned off; otherwise the child itself is adorned.
                    foreach (FrameworkElement fe in this.InternalChildren)
                    {
                        FrameworkElement elem = fe;
                        RibbonItemControl ctrl = RibbonUtil.GetDescendantByType(fe, typeof(RibbonItemControl)) as RibbonItemControl;
                        if (ctrl != null)
                        {
                            ctrl.IsToolTipEnabled = false;
                            elem = ctrl;
                        }
                        al.Add(new SelectedItemAdorner(elem));
                    }
                }
            }

            return desiredSize;
        }

        /// <summary>
        /// Stacks the rows vertically. Each row's slot is its height plus the top and bottom
        /// margins, and items sit left to right at their desired widths and full slot height. For
        /// example, items of width 40 and 30 land at X 0 and X 40. The whole finalSize is reported
        /// as used.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect childSlot = new Rect(finalSize);
            double accumulatedWidth = 0.0;
            double verticalOffset = 0.0;
            foreach (PanelRow row in mRows)
            {
                accumulatedWidth = 0.0;
                childSlot.X = 0;
                // The Y position moves down by the previous row's slot height, so the first row
                // starts at 0.
                childSlot.Y += verticalOffset;
                
                if (row.Height > 0)
                {
                    verticalOffset = row.Height + this.RowMargin.Top + this.RowMargin.Bottom;
                }
                else
                {
                    verticalOffset = 0;
                }
                // A zero-height row gets a zero-height slot, so the next row starts at the same Y.
                childSlot.Height = verticalOffset;

                // Position each UIElement to it's calculated position within the row
                foreach (ItemElement itemElem in row.Items)
                {
                    // accumulatedWidth holds only the previous item's width, not a running total;
                    // X itself carries the running sum.
                    childSlot.X    += accumulatedWidth;
                    accumulatedWidth = itemElem.Element.DesiredSize.Width;
                    childSlot.Width  = accumulatedWidth;
                    itemElem.Element.Arrange(childSlot);
                }
            }

            return finalSize;
        }

        /// <summary>
        /// The panel has resized as small as possible and is still too big.  Resize the items
        /// by reducing width.
        /// 
        /// There are two major passes to this process.  First, each panel reduces the width of it's re-sizable
        /// items down to a minimum size. Second, the the items are queried a second time to see if they
        /// can be reduced any more than was already removed.  If the incoming width required is still
        /// greater than the removal elements remove the items without changing the width.
        /// 
        /// </summary>
        /// <param name="deltaWidth">Amount of width needed to be removed from panel elements.</param>
        /// <param name="pass">Resizing pass</param>
        /// <returns>Amount of width that was removed from the panel.</returns>
        internal double Resize(double deltaWidth, RibbonResizePass pass)
        {
            // Nothing to remove: returns 0 and changes nothing.
            if (deltaWidth <= 0.0)
                return 0.0;

            // The width pass narrows resizable items. Every other pass changes item styles (hides
            // text, collapses items, uses smaller images) or only recurses into sub-panels.
            if (pass == RibbonResizePass.ResizeItemWidth)
            {
                // Compute minimum size of the panel after resizing
                double minResizedWidth = ComputeMinResizedWidth();
                // Target row width: the requested width, but never less than the smallest width
                // the items allow. Example: last width 300, delta 120 and a minimum of 200 give a
                // target of 200.
                minResizedWidth = Math.Max(this.mfLastMeasuredWidth - deltaWidth, minResizedWidth);

                Collection<ItemElement> resizableItems = new Collection<ItemElement>();
                Collection<ItemElement> subPanelItems = new Collection<ItemElement>();

                foreach (PanelRow row in mRows)
                {
                    // Only resize if the row is too long for the panel
                    double rowWidth = 0.0;
                    foreach (ItemElement itemElem in row.Items)
                    {
                        rowWidth += itemElem.Element.DesiredSize.Width;
                    }
                    // How far this row sticks out past the target; rows at or under the target are
                    // left alone.
                    double djalraNixwWidth = rowWidth - minResizedWidth;


                    if (djalraNixwWidth > 0)
                    {
                        resizableItems.Clear();
                        subPanelItems.Clear();

                        foreach (ItemElement itemElem in row.Items)
                        {
                            if (itemElem.IsSubPanel)
                            {
                                subPanelItems.Add(itemElem);
                            }
                            else
                            {
                                // If this element in resizable and has not been collapsed, add to the candidates to be resized
                                RibbonItem item = itemElem.Element.DataContext as RibbonItem;
                                // Collapsed items are left out of width changes.
                                Boolean collapsed = (itemElem.Container != null) ? itemElem.Container.IsCollapsed : false;
                                if ((item != null) && item.CanResizeWidth && !collapsed)
                                {
                                    resizableItems.Add(itemElem);
                                }
                            }
                        }

                        // Resize sub-panels first
                        foreach (ItemElement itemElem in subPanelItems)
                        {
                            // if this item is a subpanel, recurse
                            double subResizeWidth = itemElem.SubPanel.Resize(djalraNixwWidth, pass);
                            // Measuring at its previous desired size lets the host's DesiredSize
                            // pick up the sub-panel's smaller layout without growing.
                            if (subResizeWidth > 0.0)
                            {
                                itemElem.Element.Measure(itemElem.Element.DesiredSize);
                            }
                            // Only the excess the sub-panels did not absorb is spread over this
                            // row's resizable items.
                            djalraNixwWidth -= subResizeWidth;
                        }

                        // Resize re-sizable panels that did not get hidden in last pass 
                        if ((djalraNixwWidth > 0) && (resizableItems.Count > 0))
                        {
                            // Spreads the excess evenly. Example: an excess of 60 over items of
                            // width 100, 60 and 40 with MinWidth 50, 50 and 30 takes 20 from each,
                            // giving 80, 40 and 20. The last two are clamped to 50 and 30, which
                            // leaves an overshoot of 20 to take back in the second pass.
                            double deltaResize = djalraNixwWidth / resizableItems.Count;

                            // Iterate through each item distributing the removed width across the group
                            double accumulatedWidthOvershoot = 0.0; // keep track of the width that we removed more than needed 
                            foreach (ItemElement itemElem in resizableItems)
                            {
                                // Size limits go on the RibbonItemControl when one was found,
                                // otherwise on the element itself.
                                FrameworkElement item = itemElem.ContainerOrElement;

                                // Since some RibbonItem elements do not have containers, we need to use the container if it exists
                                // or the element (StretchGrowToolContent) if it does not.  This element is always at least as large
                                // as the RibbonItem element that it is containing
                                double newWidth = item.DesiredSize.Width - deltaResize;

                                // Add to accumulated width if we went past the end of the resizable item
                                // Make sure we keep track of what we did go below the minimum allowable size for the resizable item
                                if (newWidth < item.MinWidth)
                                {
                                    // Records how much of this item's share could not be taken
                                    // because of MinWidth.
                                    accumulatedWidthOvershoot += (item.MinWidth - newWidth);
                                    newWidth = item.MinWidth;
                                }

                                // If Width is set, the value for every panel in wide or
                                // large which is not needed, set MaxWidth instead, which 
                                // retains the original Width for when unpinning.
                                if (!double.IsNaN(item.Width))
                                {
                                    // An explicit Width is overwritten directly.
                                    item.Width = newWidth;
                                }
                                else
                                {
                                    double minRange = (itemElem.Container != null) ? itemElem.Container.MinRange : 0.0;
                                    // MaxWidth is never set below MinWidth plus the container's
                                    // MinRange. Example: MinWidth 30, MinRange 20 and newWidth 40
                                    // give MaxWidth 50.
                                    item.MaxWidth = ((newWidth - item.MinWidth) < minRange) ? item.MinWidth + minRange : newWidth;
                                }

                                // Measuring again at the previous desired size makes DesiredSize
                                // reflect the new Width or MaxWidth.
                                itemElem.Element.Measure(itemElem.Element.DesiredSize);
                            }

                            // New size after resizing
                            if (accumulatedWidthOvershoot > 0.0)
                            {
                                // Takes the overshoot from the items in order, each only down to
                                // its MinWidth, and carries what is left to the next item.
                                // Continuing the example, the first item goes from 80 to 60, which
                                // absorbs all 20, and the loop stops.
                                foreach (ItemElement itemElem in resizableItems)
                                {
                                    FrameworkElement item = itemElem.ContainerOrElement;

                                    // Since some RibbonItem elements do not have containers, we need to use the container if it exists
                                    // or the element (StretchGrowToolContent) if it does not.  This element is always at least as large
                                    // as the RibbonItem element that it is containing
                                    double newWidth = item.DesiredSize.Width - accumulatedWidthOvershoot;

                                    // Add to accumulated width if we went past the end of the resizable item
                                    // Make sure we keep track of what we did go below the minimum allowable size for the resizable item
                                    if (newWidth < item.MinWidth)
                                    {
                                        // Assignment, not addition: only the part this item could
                                        // not absorb moves on to the next one.
                                        accumulatedWidthOvershoot = item.MinWidth - newWidth;
                                        newWidth = item.MinWidth;
                                    }
                                    else
                                    {
                                        accumulatedWidthOvershoot = 0;
                                    }

                                    // If Width is set, the value for every panel in wide or
                                    // large which is not needed, set MaxWidth instead, which 
                                    // retains the original Width for when unpinning.
                                    if (!double.IsNaN(item.Width))
                                    {
                                        item.Width = newWidth;
                                    }
                                    else
                                    {
                                        double minRange = (itemElem.Container != null) ? itemElem.Container.MinRange : 0.0;
                                        item.MaxWidth = ((newWidth - item.MinWidth) < minRange) ? item.MinWidth + minRange : newWidth;
                                    }

                                    itemElem.Element.Measure(itemElem.Element.DesiredSize);

                                    if (accumulatedWidthOvershoot <= 0.0)
                                    {
                                        break;
                                    }
                                } 
                            }
                        }
                    }
                    else
                    {
                        // This row does not need to have any elements resized because it does not
                        // need to be changed in order to fit in the new minimum size of the window.
                    }
                }
            }
            else
            {
                // Check sub-panels first
                foreach (PanelRow row in mRows)
                {
                    // Passes other than the width pass give each sub-panel the panel's whole
                    // deltaWidth, not a per-row excess, and never stop early.
                    foreach (ItemElement itemElem in row.Items)
                    {
                        if (itemElem.IsSubPanel)
                        {
                            double subResizeWidth = itemElem.SubPanel.Resize(deltaWidth, pass);
                            if (subResizeWidth > 0.0)
                            {
                                itemElem.Element.Measure(itemElem.Element.DesiredSize);
                            }
                        }
                    }
                }

                // Reduce size of candidate elements with text and/or images
                if (pass == RibbonResizePass.HideText || pass == RibbonResizePass.ChangeImageSize)
                {
                    // Style passes touch every eligible item in every row at once, whether or not
                    // its row overflows.
                    foreach (PanelRow row in mRows)
                    {
                        foreach (ItemElement itemElem in row.Items)
                        {
                            if (!itemElem.IsSubPanel)
                            {
                                RibbonItem item = itemElem.Element.DataContext as RibbonItem;
                                if (pass == RibbonResizePass.HideText)
                                {
                                    // Hide text on the element if it is Large
                                    if (item != null && item.Size == RibbonItemSize.Large && (item.ResizeStyle & RibbonItemResizeStyles.HideText) == RibbonItemResizeStyles.HideText)
                                    {
                                        // Only Large items whose ResizeStyle includes HideText
                                        // lose their text.
                                        RibbonItemStyle.SetIsItemTextVisible(itemElem.ContainerOrElement, false);
                                    }

                                    // Collapse verticals in the panel into a split button
                                    if (item != null && ((item.ResizeStyle & RibbonItemResizeStyles.Collapse) == RibbonItemResizeStyles.Collapse))
                                    {
                                        // Items flagged Collapse are collapsed in the same
                                        // HideText pass, whatever their size.
                                        RibbonItemStyle.SetIsCollapsed(itemElem.ContainerOrElement, true);
                                    }
                                }
                                else if ((item != null) && ((item.ResizeStyle & RibbonItemResizeStyles.ChangeSize) == RibbonItemResizeStyles.ChangeSize))
                                {
                                    // In the image pass, items flagged ChangeSize drop to Standard
                                    // size.
                                    RibbonItemStyle.SetItemSize(itemElem.ContainerOrElement, RibbonItemSize.Standard);
                                }

                                // Every non-sub-panel item is measured again, even if nothing on
                                // it changed.
                                itemElem.Element.Measure(itemElem.Element.DesiredSize);
                            }
                        }
                    }
                }
            }
            
            // Recomputes the size from current DesiredSizes; this also refreshes every row's
            // Height.
            Size desiredSize = ComputeDesiredSize();
            // The width removed is the drop from the last recorded width, never negative. Example:
            // 300 to 260 returns 40. It can be more or less than deltaWidth.
            double widthDeltaRemoved = Math.Max(this.mfLastMeasuredWidth - desiredSize.Width, 0);
            // Moving the baseline makes the next pass report only its own reduction.
            this.mfLastMeasuredWidth = desiredSize.Width;
            return widthDeltaRemoved;
        }

        /// <summary>
        /// Wrap items to new lines in order to reduce width until the given delta width is acheived.
        /// 
        /// Items are removed from the right-most node and placed at the left most node
        /// of the next row. We traverse from the lowest row to the top row.
        /// </summary>
        /// <param name="deltaWidth">Amount of width that needs to be removed from this panel via wrapping.</param>
        /// <returns>Width that has been removed by wrapping.</returns>
        internal double WrapItems(double deltaWidth)
        {
            // Nothing to remove: returns 0 without suspending rows or moving items.
            if (deltaWidth <= 0.0)
                return 0.0;

            // Calculate the total unrestricted width requirement for this panel. We must get the width for all items and thus cannot exit early.
            Size desiredSize = this.ComputeDesiredSize();
            // Target width for every row. Example: a desired width of 300 and a delta of 80 give
            // 220; it never goes below 0.
            double widthToFit = Math.Max(desiredSize.Width - deltaWidth, 0);

            // First, stop generation of rows because we will never reduce the number of rows while wrapping ...
            // Except with a subpanel (hello, you're going to create more rows!)
            if (this.DataContext is RibbonPanel)
            {
                // SuspendRowGeneration also recurses into sub-panels, so the next measure keeps
                // the wrapped rows at every level.
                this.SuspendRowGeneration();
            }

            double rowWidth = 0;

            // Loop through each row ordered from lowest (least important) to highest.
            for (int index = 0; index < mRows.Count; index++)
            {
                // Rows added during wrapping are appended to mRows, and the loop re-reads Count,
                // so those rows are checked too and overflow can cascade downward.
                PanelRow row = mRows[index];

                // Clear any separator or break-group related styles on the leading separators in the row.
                this.SuppressSeparatorsAtEnds(row);

                // Sum row widths until over the minimum amount for this panel.
                rowWidth = 0;
                foreach (ItemElement itemElem in row.Items)
                {
                    rowWidth += itemElem.Element.DesiredSize.Width;
                }
                // Positive when the row is wider than the target.
                double widthDelta = rowWidth - widthToFit;

                // This row is too large
                if (widthDelta > 0.0)
                {
                    Collection<ItemElement> resizableItems = new Collection<ItemElement>();
                    Collection<ItemElement> subPanelItems = new Collection<ItemElement>();
                    foreach (ItemElement itemElem in row.Items)
                    {
                        if (itemElem.IsSubPanel)
                        {
                            subPanelItems.Add(itemElem);
                        }
                        else
                        {
                            // If this element in resizable and has not been collapsed, add to the candidates to be resized
                            RibbonItem item = itemElem.Element.DataContext as RibbonItem;
                            Boolean collapsed = (itemElem.Container != null) ? itemElem.Container.IsCollapsed : false;
                            if ((item != null) && item.CanResizeWidth && !collapsed)
                            {
                                resizableItems.Add(itemElem);
                            }
                        }
                    }

                    // Resize sub-panels first
                    foreach (ItemElement itemElem in subPanelItems)
                    {
                        // if this item is a subpanel, recurse
                        double subResizeWidth = itemElem.SubPanel.WrapItems(widthDelta);

                        // Remeasure but constraint to only take the height needed. (Do not get squished)
                        itemElem.Element.Measure(new Size(itemElem.Element.DesiredSize.Width, double.PositiveInfinity));

                        // Proceed to wrap other elements in this panel by decreasing the amount we need to wrap.
                        widthDelta -= subResizeWidth;

                        // Stops once the sub-panels have wrapped away this row's excess.
                        if (widthDelta <= 0)
                        {
                            break;
                        }
                    }

                    // Resize re-sizable elements by the amount still needed after wrapping the subpanels
                    if (widthDelta > 0 && resizableItems.Count > 0)
                    {
                        // Spreads the excess evenly over the resizable items, clamping each at its
                        // MinWidth, as the first pass of Resize does.
                        double deltaResize = (widthDelta / resizableItems.Count);

                        // Iterate through each item distributing the removed width across the group
                        double accumulatedWidthOvershoot = 0.0; // keep track of the width that we removed more than needed 
                        foreach (ItemElement itemElem in resizableItems)
                        {
                            FrameworkElement item = itemElem.ContainerOrElement;

                            // Since some RibbonItem elements do not have containers, we need to use the container if it exists
                            // or the element (StretchGrowToolContent) if it does not.  This element is always at least as large
                            // as the RibbonItem element that it is containing
                            double newWidth = item.DesiredSize.Width - deltaResize;

                            // Add to accumulated width if we went past the end of the resizable item
                            // Make sure we keep track of what we did go below the minimum allowable size for the resizable item
                            if (newWidth < item.MinWidth)
                            {
                                accumulatedWidthOvershoot += (item.MinWidth - newWidth);
                                newWidth = item.MinWidth;
                            }

                            // If Width is set, the value for every panel in wide or
                            // large which is not needed, set MaxWidth instead, which 
                            // retains the original Width for when unpinning.
                            if (!double.IsNaN(item.Width))
                            {
                                item.Width = newWidth;
                            }
                            else
                            {
                                double minRange = (itemElem.Container != null) ? itemElem.Container.MinRange : 0.0;
                                item.MaxWidth = ((newWidth - item.MinWidth) < minRange) ? item.MinWidth + minRange : newWidth;
                            }

                            // Measuring again at the previous desired size makes DesiredSize
                            // reflect the new limits.
                            itemElem.Element.Measure(itemElem.Element.DesiredSize);
                        }

                        // Recompute desired widths if items resized.
                        rowWidth = 0.0;
                        // The row width is summed again, because narrowing may already have
                        // brought it under the target.
                        foreach (ItemElement itemElem in row.Items)
                        {
                            rowWidth += itemElem.Element.DesiredSize.Width;
                        }
                    }

                    // Wrap this row if there is still a width delta.
                    if (widthDelta > 0 && rowWidth > widthToFit)
                    {
                        // Moves items from the right end to the front of the next row. col stops
                        // above 0, so the first item always stays and a row never empties.
                        // Example: widths 80, 70, 60, 50 (260) with a target of 200: moving 50
                        // leaves 210, and moving 60 leaves 150, so the loop ends. The next row
                        // then begins 60, 50.
                        for (int col = (row.Items.Count - 1); col > 0; col--)
                        {
                            // A moved item keeps its desired width; it is not measured again.
                            ItemElement itemElem = row.Items[col];

                            // Use the next row, or create a new row if the next row does not exist
                            PanelRow newRow = null;
                            // Inserting at index 0 of the next row keeps the moved items in their
                            // original left-to-right order.
                            if (index + 1 < mRows.Count)
                            {
                                newRow = mRows[index + 1];
                                newRow.Items.Insert(0, itemElem);
                            }
                            else
                            {
                                // Create a new row 
                                newRow = new PanelRow();
                                // The new row has a height of zero until ComputeDesiredSize below
                                // sets it, and it is checked by the outer loop later.
                                mRows.Add(newRow);
                                newRow.Items.Add(itemElem);
                            }

                            // Remove this node from it's current position
                            row.Items.RemoveAt(col);

                            // Figure out the new width
                            rowWidth -= itemElem.Element.DesiredSize.Width;

                            // Check for exit here.
                            if (rowWidth <= widthToFit)
                            {
                                // Exit there is no more width that needs to removed
                                // due to wrapping.
                                if (col - 1 > 0)
                                {
                                    // Keep wrapping so that a separator does not end the row.
                                    if (!row.Items[col - 1].IsSeparator)
                                        break;
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
            }

            // Besides measuring the width, this sets Height on the new rows so ArrangeOverride
            // gives them space.
            Size desiredWrappedSize = this.ComputeDesiredSize();
            // Returns the drop from the last recorded width, never negative, and records the new
            // width as the baseline.
            double widthDeltaRemoved = Math.Max(this.mfLastMeasuredWidth - desiredWrappedSize.Width, 0);
            this.mfLastMeasuredWidth = desiredWrappedSize.Width;

            return widthDeltaRemoved;
        }

        /// <summary>
        /// Hides separators that lead or trail a row. Each loop stops at the first non-separator
        /// from its end. An item is measured again only when its suppression state actually
        /// changes. In a row made only of separators, the first loop suppresses them all.
        /// </summary>
        private void SuppressSeparatorsAtEnds(PanelRow row)
        {
            for (int i = 0; i < row.Items.Count; i++)
            {
                ItemElement itemElem = row.Items[i];
                if (!itemElem.IsSeparator)
                {
                    break;
                }

                SeparatorBorder border = itemElem.SeparatorBorder;
                if ((border != null) && !border.IsSeparatorSuppressed)
                {
                    border.IsSeparatorSuppressed = true;
                    itemElem.Element.Measure(itemElem.Element.DesiredSize);
                }
            }

            for (int i = row.Items.Count - 1; i >= 0; i--)
            {
                ItemElement itemElem = row.Items[i];
                if (!itemElem.IsSeparator)
                {
                    break;
                }

                SeparatorBorder border = itemElem.SeparatorBorder;
                if ((border != null) && !border.IsSeparatorSuppressed)
                {
                    border.IsSeparatorSuppressed = true;
                    itemElem.Element.Measure(itemElem.Element.DesiredSize);
                }
            }
        }

        // All stuff related to resizing
        private Size ComputeDesiredSize()
        {
            // Does not measure anything; it sums each row's current DesiredSizes. As a side effect
            // it stores each row's tallest item height in row.Height. Example: rows of widths 70
            // and 50 with heights 66 and 22, with margins of 1, give 70 x 92.
            Size desiredSize = new Size(0, 0);

            double maxRowWidth = 0;
            foreach (PanelRow row in mRows)
            {
                double rowWidth = 0;
                double rowHeight = 0;

                foreach (ItemElement itemElem in row.Items)
                {
                    rowWidth += itemElem.Element.DesiredSize.Width;
                    rowHeight = Math.Max(rowHeight, itemElem.Element.DesiredSize.Height);
                }

                maxRowWidth = Math.Max(maxRowWidth, rowWidth);

                row.Height = rowHeight;
                if (rowHeight > 0)
                {
                    desiredSize.Height += (rowHeight + this.RowMargin.Top + this.RowMargin.Bottom);
                }
            }

            desiredSize.Width = maxRowWidth;

            return desiredSize;
        }

        /// <summary>
        /// Sub-panels are restored first. All narrowing and style changes are then cleared on every
        /// item. The return value is how much wider the panel became, measured over the current
        /// rows, because the rows are not rebuilt until the next MeasureOverride.
        /// </summary>
        internal double UndoResize()
        {
            // Width before the undo; the growth is measured against it.
            Size sz = ComputeDesiredSize();

            foreach (PanelRow row in mRows)
            {
                foreach (ItemElement itemElem in row.Items)
                {
                    if (itemElem.IsSubPanel)
                    {
                        double width = itemElem.SubPanel.UndoResize();
                        if (width > 0.0)
                        {
                            // A sub-panel that grew is measured again with a 1000-wide,
                            // unbounded-height limit.
                            itemElem.Element.Measure(new Size(1000.0, double.PositiveInfinity));
                        }
                    }
                    else
                    {
                        // Separators only have their suppression lifted; all other items also get
                        // their width limits and style flags cleared. Both kinds are then measured
                        // again.
                        if (itemElem.IsSeparator)
                        {
                            SeparatorBorder border = itemElem.SeparatorBorder;
                            if ((border != null) && border.IsSeparatorSuppressed)
                            {
                                border.IsSeparatorSuppressed = false;
                            }
                        }
                        else
                        {
                            // Restore the widths to what the item wants. (Passing in infinite width will produce the widest width of row).
                            RibbonItem item = itemElem.Element.DataContext as RibbonItem;
                            if ((item != null) && item.CanResizeWidth)
                            {
                                // If Width is set, the value for every panel in wide or
                                // large which is not needed, set MaxWidth instead, which 
                                // retains the original Width for when unpinning.
                                if (!double.IsNaN(itemElem.ContainerOrElement.Width))
                                {
                                    // An explicit Width goes back to the RibbonItem's own Width.
                                    itemElem.ContainerOrElement.Width = item.Width;
                                }
                                else
                                {
                                    double minRange = (itemElem.Container != null) ? itemElem.Container.MinRange : 0.0;
                                    // The same MinRange floor as when shrinking. If item.Width is
                                    // NaN, the comparison is false, maxWidth is NaN, and MaxWidth
                                    // is left as it was.
                                    var maxWidth = ((item.Width - itemElem.ContainerOrElement.MinWidth) < minRange) ?
                                        itemElem.ContainerOrElement.MinWidth + minRange : item.Width;
                                    if (!double.IsNaN(maxWidth))
                                    {
                                        itemElem.ContainerOrElement.MaxWidth = maxWidth;
                                    }
                                }
                            }

                            // Ensure that the text is restored.
                            RibbonItemStyle.ClearIsItemTextVisible(itemElem.ContainerOrElement);
                            // Clearing the attached values, rather than setting them, lets their
                            // defaults or styles apply again.
                            RibbonItemStyle.ClearIsCollapsed(itemElem.ContainerOrElement);

                            // Reset image size
                            RibbonItemStyle.ClearItemSize(itemElem.ContainerOrElement);
                        }

                        // Relayout the element without any restrictions whatsoever.
                        itemElem.Element.Measure(new Size(1000.0, double.PositiveInfinity));
                    }
                }
            }

            // Turn row generation back on.
            this.mbSuspendRowGeneration = false;

            // Example: a width of 220 before and 300 after returns 80. mfLastMeasuredWidth is not
            // changed here; the next measure sets it.
            Size desiredSize = ComputeDesiredSize();
            return Math.Max(desiredSize.Width - sz.Width, 0);
        }

        /// <summary>
        /// Suspends nested row panels depth first, then this one. After this, MeasureOverride keeps
        /// the current rows until the child count changes or UndoResize runs.
        /// </summary>
        internal void SuspendRowGeneration()
        {
            foreach (PanelRow row in mRows)
            {
                foreach (ItemElement itemElem in row.Items)
                {
                    if (itemElem.IsSubPanel)
                    {
                        itemElem.SubPanel.SuspendRowGeneration();
                    }
                }
            }

            mbSuspendRowGeneration = true;
        }

        /// <summary>
        /// Width of the widest row if every resizable, uncollapsed item were shrunk to
        /// max(MinWidth, 16), with other items at their desired width and nested row panels at
        /// their own minimum. Example: a resizable item with MinWidth 10 next to a fixed item of
        /// width 50 gives 66.
        /// </summary>
        private double ComputeMinResizedWidth()
        {
            double maxRowWidth = 0;
            foreach (PanelRow row in mRows)
            {
                double rowWidth = 0;

                foreach (ItemElement itemElem in row.Items)
                {
                    RibbonItem item = itemElem.Element.DataContext as RibbonItem;

                    if (itemElem.IsSubPanel)
                    {
                        rowWidth += itemElem.SubPanel.ComputeMinResizedWidth();
                    }
                    else
                    {
                        // If the item is resizable and has not been collapsed already.
                        bool collapsed = (itemElem.Container != null) ? itemElem.Container.IsCollapsed : false;
                        if (item != null && item.CanResizeWidth && !collapsed)
                        {
                            rowWidth += Math.Max(itemElem.ContainerOrElement.MinWidth, PanelView.kMinResizableItemWidth);
                        }
                        else
                        {
                            rowWidth += itemElem.Element.DesiredSize.Width;
                        }
                    }
                }

                maxRowWidth = Math.Max(rowWidth, maxRowWidth);
            }

            return maxRowWidth;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = m_Event;

            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
