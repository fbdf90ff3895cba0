using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Tray that holds the ribbon panels. Also handles resizing of 
    /// panels when horizontal space is constrained.
    /// </summary>
    internal class RibbonPanelTray : StackPanel
    {
        private static double mfShowAsButtonModePanelWidth = (double)ComponentManager.Resources["ShowAsButtonModePanelWidth"];
        private double mfLastWidth = 0.0;

        #region MeasureOverride

        protected override Size MeasureOverride(Size constraint)
        {
            Mutter.TraceMessage(string.Format("Enter RibbonPanelTray.MeasureOverride {0}", constraint));

            if (Double.IsInfinity(constraint.Width))
                return base.MeasureOverride(constraint);

            if (RibbonControl == null)
                return base.MeasureOverride(constraint);

            //
            // bail if this isn't a horizontal ribbon
            //
            bool bIsVertical = (RibbonControl.RibbonOrientation
                == System.Windows.Controls.Orientation.Vertical);

            if (bIsVertical)
                return base.MeasureOverride(constraint);

            //
            // Ensure cache is cleared if layout changes
            //
            if (mfLastWidth != constraint.Width || RibbonControl.NeedToResetHeight)
            {
                // logging needed for Bug 370062
                if (ClearOverrides())
                    Mutter.TraceMessage("Overrides cleared");
                else
                    Mutter.TraceMessage("Overrides not found");

                mfLastWidth = constraint.Width;
                RibbonControl.NeedToResetHeight = false;
            }

            //
            // base.MeasureOverride will only tell us the desired 
            // size *if* everything fits.  Using infinty as the 
            // constraint will let it tell us the true desired size.
            //                
            Size sizeWithoutConstraints = new Size(Double.PositiveInfinity,
                Double.PositiveInfinity);

            //
            // Get the natural or desired width of the item, 
            // without any restictions from ribbon window width
            //
            Size desiredSizeWithoutConstraints = new Size();
            desiredSizeWithoutConstraints.Width = 0.0;
            desiredSizeWithoutConstraints.Height = 0.0;

            foreach (FrameworkElement child in InternalChildren)
            {
                child.Measure(sizeWithoutConstraints);

                desiredSizeWithoutConstraints.Width += child.DesiredSize.Width;
                desiredSizeWithoutConstraints.Height =
                    Math.Max(child.DesiredSize.Height,
                        desiredSizeWithoutConstraints.Height);
            }

            //
            // If all panels will fit without any resizing, then we are done.
            //
            if (desiredSizeWithoutConstraints.Width <= constraint.Width)
            {
                SizeToMinimumHeight(ref desiredSizeWithoutConstraints);

                Mutter.TraceMessage(String.Format(
                    "Exit RibbonPanelTray.MeasureOverride without resizing {0}",
                    desiredSizeWithoutConstraints));
                return desiredSizeWithoutConstraints;
            }

            //
            // We are going to assume all panels will fit without
            // being cut off.  We will just compress panels till
            // we meet this constraint
            //
            Size desiredSizeAfterResizing = new Size(0.0, 0.0);

            RibbonPanelCollection oPanels = GetPanels();

            //
            // Amount of width remaining to shrink.
            //
            double fWidthRemaining = desiredSizeWithoutConstraints.Width - constraint.Width;
            Mutter.TraceMessage(String.Format("Width to be reduced {0}", fWidthRemaining));

            RibbonResizePass[] nPasses = (RibbonResizePass[])
                Enum.GetValues(typeof(RibbonResizePass));

            bool bResultIfPanelBecomesCollapsed = false;
            double fPanelMinWidthSum = 0.0;
            const double fEpsilon = 0.01;
            
            foreach (RibbonResizePass nPass in nPasses)
            {
                Mutter.TraceMessage(string.Format("Resize pass {0}", nPass));

                bool bStop = false;

                //
                // resize each panel in reverse order
                //
                for (int nPanel = oPanels.Count - 1; nPanel >= 0; nPanel--)
                {
                    RibbonPanel panel = oPanels[nPanel];
                    // Find panel element
                    if (panel.Source != null)
                    {
                        FrameworkElement panelElement = RibbonUtil.GetTemplateElement(panel, this);

                        if (panelElement != null)
                        {
                            double fActualCompressed = 0.0;
                            if (nPass == RibbonResizePass.CompressControls &&
                                CompressControls(panelElement, panel.Source.Rows, fWidthRemaining,
                                        false, out fActualCompressed) ||
                                nPass == RibbonResizePass.HideButtonText &&
                                CompressButtons(panelElement, panel.Source.Rows, fWidthRemaining,
                                    nPass, RibbonControl.RibbonOrientation, out fActualCompressed) ||
                                nPass == RibbonResizePass.CompressButtons &&
                                CompressButtons(panelElement, panel.Source.Rows, fWidthRemaining,
                                    nPass, RibbonControl.RibbonOrientation, out fActualCompressed) ||
                                nPass == RibbonResizePass.CompressControlsToButtons &&
                                CompressControls(panelElement, panel.Source.Rows, fWidthRemaining,
                                    true, out fActualCompressed) ||
                                nPass == RibbonResizePass.CompressPanelsFirstPass &&
                                CompressPanels(panelElement, panel, out fActualCompressed, nPass) ||
                                nPass == RibbonResizePass.CompressPanelsSecondPass &&
                                CompressPanels(panelElement, panel, out fActualCompressed, nPass))
                            {
                                Mutter.TraceMessage(String.Format("Panel {0} resized by {1}",
                                    nPanel, fActualCompressed));

                                fPanelMinWidthSum += fActualCompressed;

                                if (!bResultIfPanelBecomesCollapsed && RibbonUtil.FuzzyZero(fActualCompressed) &&
                                    RibbonUtil.FuzzyZero(fPanelMinWidthSum))
                                {
                                    Size originalDesiredSizeAfterResizing = new Size(0, 0);

                                    foreach (FrameworkElement child in InternalChildren)
                                    {
                                        child.Measure(desiredSizeWithoutConstraints);

                                        originalDesiredSizeAfterResizing.Width +=
                                            child.DesiredSize.Width;
                                        originalDesiredSizeAfterResizing.Height =
                                            Math.Max(child.DesiredSize.Height,
                                                originalDesiredSizeAfterResizing.Height);
                                    }

                                    bResultIfPanelBecomesCollapsed = true;
                                }

                                fWidthRemaining -= fActualCompressed;

                                if (fWidthRemaining <= fEpsilon)
                                {
                                    //
                                    // Adjust the vertical size to prevent unnecessary panel measurements,
                                    // since vertical measurements will be reset upon next call.
                                    //
                                    Size nextMeasureSize = new Size(0.0, 0.0);

                                    foreach (FrameworkElement child in InternalChildren)
                                    {
                                        Size desiredSize = child.DesiredSize;
                                        desiredSize.Height += fEpsilon * (double)nPanel;

                                        child.Measure(desiredSize);

                                        nextMeasureSize.Width += child.DesiredSize.Width;
                                        nextMeasureSize.Height = Math.Max( child.DesiredSize.Height,
                                            nextMeasureSize.Height );
                                    }

                                    if (nextMeasureSize.Width <= constraint.Width)
                                    {
                                        desiredSizeAfterResizing = nextMeasureSize;
                                        bStop = true;
                                        break;
                                    }
                                    else
                                    {
                                        fWidthRemaining = nextMeasureSize.Width - constraint.Width;
                                    }
                                }
                            }
                        }
                    }
                }

                if (bStop)
                    break;
            }

            //
            // Consider the case where we have resized to our minimums,
            // but the ribbon still doesn't fit.  In this case we
            // measure the ribbon and add a tiny amount of height to
            // the measurements to let us break the horizontal measurements
            // between panels.
            //
            if (desiredSizeAfterResizing.Width == 0.0 &&
                desiredSizeAfterResizing.Height == 0.0)
            {
                foreach (FrameworkElement element in InternalChildren)
                {
                    Size size = element.DesiredSize;
                    size.Height += 2 * fEpsilon;

                    element.Measure(size);

                    desiredSizeAfterResizing.Width += element.DesiredSize.Width;
                    desiredSizeAfterResizing.Height =
                        Math.Max(element.DesiredSize.Height, desiredSizeAfterResizing.Height);
                }
            }

            SizeToMinimumHeight(ref desiredSizeAfterResizing);

            Mutter.TraceMessage(String.Format(
                "Exit RibbonPanelTray.MeasureOverride after resizing {0}", desiredSizeAfterResizing));
            return desiredSizeAfterResizing;
        }

        private void SizeToMinimumHeight(ref Size desiredSize)
        {
            if(RibbonControl != null)
            {
                if (RibbonControl.CurrentAutoHideMode != Autodesk.Internal.Windows.RibbonAutoHideMode.None)
                    return;
                if (RibbonControl.RibbonOrientation != Orientation.Horizontal)
                    return;
                if (RibbonControl.MainTabPanelContainer != null && RibbonControl.MainTabPanelContainer.Orientation != Orientation.Horizontal)
                    return;
            }

            double fMinPanelBarHeight = RibbonControl.MinPanelBarHeight;
            if (!double.IsNaN(RibbonControl.MinPanelBarHeight) &&
                desiredSize.Height < fMinPanelBarHeight &&
                fMinPanelBarHeight - desiredSize.Height < 20)
            {
                desiredSize.Height = fMinPanelBarHeight;
            }
            else
            {
                RibbonControl.MinPanelBarHeight = desiredSize.Height;
            }
        }

        /// <summary>
        /// Attempt to compress this panel by a certain amount of width by
        /// shrinking the controls on this panel.
        /// </summary>
        /// <param name="panel">The ribbon panel as a framework element</param>
        /// <param name="rows">The row to compress.</param>
        /// <param name="fCompressBy">Amount of UI to compress by.</param>
        /// <param name="bCompressToButton">True to allow items to shrink down to buttons.</param>
        /// <param name="fActualCompressed">Out. The actual amount compressed.</param>
        /// <returns>True if the panel became narrower.</returns>
        bool CompressControls(FrameworkElement panel, RibbonRowCollection rows,
            double fCompressBy, bool bCompressToButton, out double fActualCompressed)
        {
            Mutter.TraceMessage(
                String.Format("Enter CompressControls bCompressToButton={0}", bCompressToButton));

            fActualCompressed = 0.0;

            //
            // build up an ordered list of rows to compress
            //
            Dictionary<RibbonRow, FrameworkElement> rowFrameworkElementMap = 
                new Dictionary<RibbonRow, FrameworkElement>();

            RibbonRowCollection  compressibleRows = new RibbonRowCollection();

            double fNoCompressWidth = 0.0;
            double fMaxWidth = 0.0;

            foreach (RibbonRow row in rows)
            {
                if (!row.IsInSlideoutPanel)
                {
                    // Look to see if any items in this row can compress
                    bool bCanCompress = false;
                    foreach (RibbonItem item in row.Items)
                    {
                        if (item.CanResizeWidth)
                        {
                            bCanCompress = true;
                            break;
                        }
                    }

                    FrameworkElement rowElement = RibbonUtil.GetTemplateElement(row, panel);

                    if (rowElement != null)
                    {
                        if (bCanCompress)
                        {
                            // find proper insertion point to maintain ordering
                            // of largest to smallest

                            double fWidth = rowElement.DesiredSize.Width;

                            rowFrameworkElementMap[row] = rowElement;

                            if (!Double.IsNaN(fWidth) && fWidth > fMaxWidth)
                                fMaxWidth = fWidth;

                            int nInsertionPoint = -1;
                            int nCurRow = 0;

                            foreach (RibbonRow rowPos in compressibleRows)
                            {
                                double fPos = rowFrameworkElementMap[rowPos].DesiredSize.Width;
                                if (fWidth > fPos)
                                {
                                    nInsertionPoint = nCurRow;
                                    break;
                                }

                                nCurRow++;
                            }

                            if (nInsertionPoint >= 0)
                                compressibleRows.Insert(nInsertionPoint, row);
                            else
                                compressibleRows.Add(row);
                        }
                        else
                        {
                            if (!Double.IsNaN(rowElement.DesiredSize.Width))
                            {
                                if (rowElement.DesiredSize.Width > fNoCompressWidth)
                                    fNoCompressWidth = rowElement.DesiredSize.Width;
                            }
                        }
                    }
                }
            }

            Dictionary<RibbonItem, FrameworkElement> items =
                new Dictionary<RibbonItem, FrameworkElement>();

            foreach (RibbonRow currentRow in compressibleRows)
            {
                FrameworkElement rowElement = rowFrameworkElementMap[currentRow];
                double fOriginalWidth = rowElement.DesiredSize.Width;

                items.Clear();
                foreach (RibbonItem item in currentRow.Items)
                {
                    if (item.CanResizeWidth)
                    {
                        FrameworkElement itemElement = RibbonUtil.GetTemplateElement(item, panel);
                        if (itemElement != null)
                        {
                            items[item] = itemElement;
                        }
                    }
                }

                int nItems = items.Count;

                if (nItems >= 1)
                {
                    double fCompressEach = Math.Max(Math.Min(fOriginalWidth - fNoCompressWidth, fCompressBy), 0.0) / nItems;

                    // Make a local copy of the dictionary to avoid modified collection invalidation exception
                    foreach (RibbonItem item in new List<RibbonItem>(items.Keys))
                    {
                        if (item is RibbonRowPanel)
                        {
                            FrameworkElement oRowPanel = RibbonUtil.GetTemplateElement(item, rowElement);
                            if (oRowPanel != null)
                            {
                                double fItemActualCompressed = 0.0;
                                CompressControls(oRowPanel, ((RibbonRowPanel)item).Rows,
                                    fCompressBy, bCompressToButton, out fItemActualCompressed);
                            }
                        }
                        else
                        {

                            double fOldItemWidth = items[item].DesiredSize.Width;

                            double fNewItemWidth = fOldItemWidth - fCompressEach;

                            // Cannot be smalller then the allowed minimum
                            fNewItemWidth =  Math.Max(fNewItemWidth,
                                bCompressToButton ? item.ExtendedMinWidth : item.MinWidth);

                            Mutter.TraceMessage(String.Format("Resizing item fOldItemWidth={0} fNewItemWidth={1}",
                                fOldItemWidth, fNewItemWidth));

                            item.WidthOverride = fNewItemWidth;

                            if (bCompressToButton && fNewItemWidth <= item.ExtendedMinWidth)
                            {
                                item.ShowAsButton = true;
                            }
                        }
                    }

                    // Bug 370062 - a ribbon lockup was reproduced in our SP2b testing.
                    // It involved the Open/Save rows, but we already know that we 
                    // have spotty recreates involving other rows as well.  Root cause was 
                    // a situation where the availible with changed in the middle of an
                    // iteration resize, such that the goal always remained out of reach.
                    // Specifically, the solution to the standard attenuations was not 
                    // enough; rather it was the non-standard case where a row awkwardly 
                    // snuck under its minimum.  This would essentially triple our goal width,
                    // when used in the running total assignment, and so our running total 
                    // wouldn't ever break out of the sub-loop that was causing the lockup.
                    //
                    // Work around:  Until we can fix the shared library code to handle this
                    // gracefully ourselves, we will allow ourselves to go under the minimum 
                    // height in the first pass sweep.  Failing this (i.e. if the condition 
                    // is still not met after that) we will finally enforce the minimums.
                    Size rowElementSize = rowElement.DesiredSize;
                    rowElementSize.Height += 0.01;
                    rowElement.Measure(rowElementSize);

                    double fNewRowWidth = rowElement.DesiredSize.Width;
                    double fActuallyCompressedNow = fOriginalWidth - fNewRowWidth;
                    fNoCompressWidth = Math.Max(fNewRowWidth, fNoCompressWidth);


                    Mutter.TraceMessage(String.Format("Resizing item fOldRowWidth={0} fNewRowWidth={1}",
                        fOriginalWidth, fNewRowWidth));
                    //
                    // We calculate the amound actually compressed based
                    // on every row so that the final actual compressed value
                    // will be the one where the panel ends up being
                    // as small as possible.
                    //
                    if (fActualCompressed == 0.0)
                    {
                        fActualCompressed = fActuallyCompressedNow;
                    }
                    else
                    {
                        fActualCompressed = Math.Min(fActualCompressed, fActuallyCompressedNow);
                    }
                }
            }

            double fOldSize = panel.DesiredSize.Width;
            //
            // Bug 370062 - part II - see above comment.  If we are below the 
            // goal at this point, we will force the minimum, and hope the goal 
            // is satisfied.  If not, we will just break out of the ribbon's 
            // measure pass with what we have, even if the ribbon still doesn't quite fit.
            //
            Size panelSize = panel.DesiredSize;
            panelSize.Height += 0.04;
            panel.Measure(panelSize);

            double fNewSize = panel.DesiredSize.Width;
            double fActuallyCompressed = fOldSize - fNewSize;

            fActualCompressed = fActuallyCompressed;

            Mutter.TraceMessage(String.Format("Exit CompressControls {0}", fActualCompressed));

            return fActualCompressed > 0.0;
        }

        bool CompressButtons(FrameworkElement panel, RibbonRowCollection rows,
            double fCompressBy, RibbonResizePass nPass, 
            Orientation orientation, out double fActualCompressed)
        {
            fActualCompressed = 0.0;

            //
            // Don't try to change the size of the buttons in vertical mode,
            // since it has no effect
            //
            if (orientation == Orientation.Vertical)
                return false;

            bool bResult = false;

            double fOldSize = panel.DesiredSize.Width;

            //
            // For each row...
            //
            foreach (RibbonRow row in rows)
            {
                if (!row.IsInSlideoutPanel)
                {
                    // Process each item in the row in reverse order
                    // Skip over non-row panels since they are not compressible
                    for (int nItem = row.Items.Count - 1; nItem >= 0; nItem--)
                    {
                        RibbonItem item = row.Items[nItem];
                        if (item is RibbonRowPanel)
                        {
                            FrameworkElement itemElement = RibbonUtil.GetTemplateElement(item, panel);
                            if (itemElement != null)
                            {
                                if (CompressButtons(itemElement, ((RibbonRowPanel)item).Rows,
                                    fCompressBy, nPass, orientation, out fActualCompressed))
                                    bResult = true;
                            }
                        }
                        else if (item != null)
                        {
                            if (nPass == RibbonResizePass.HideButtonText)
                            {
                                // Compress panel by hiding text

                                if ((item.ResizeStyle & RibbonItemResizeStyles.HideText) ==
                                    RibbonItemResizeStyles.HideText && item.ShowText)
                                {
                                    // Only do it if not already collapsed by someone else
                                    if (!item.ShowTextOverride.HasValue)
                                    {
                                        item.ShowTextOverride = false;
                                        bResult = true;

                                        // Force the row to update its 
                                        // position based on the new ShowText state.
                                        FrameworkElement rowElement = RibbonUtil.GetTemplateElement(row, panel);
                                        if (rowElement != null)
                                        {
                                            Size rowSize = rowElement.DesiredSize;
                                            rowSize.Height += 0.02;
                                            rowElement.Measure(rowSize);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Compress button to the next smaller size.
                                if ((item.ResizeStyle & RibbonItemResizeStyles.ChangeSize) ==
                                    RibbonItemResizeStyles.ChangeSize &&
                                    item.Size != RibbonItemSize.Standard)
                                {
                                    // Only do it if not already collapsed by someone else
                                    if (!item.SizeOverride.HasValue)
                                    {
                                        item.SizeOverride = RibbonItemSize.Standard;
                                        bResult = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (bResult)
            {
                //
                // Do a measure pass on the panel to loosely calculate
                // how much we really compressed, prior to finalizing
                // the layout.
                //
                Size size = panel.DesiredSize;
                Size constraint = new Size(Math.Max(size.Width, 0.0), Math.Max(panel.DesiredSize.Height + 0.05, 0.0));
                panel.Measure(constraint);

                double dNewSize = panel.DesiredSize.Width;
                fActualCompressed = Math.Max(fOldSize - dNewSize, 0.0);
            }

            return bResult;
        }

        bool CompressPanels(FrameworkElement panelElem, RibbonPanel panel,
            out double fActualCompressed, RibbonResizePass nPass)
        {
            fActualCompressed = 0.0;

            if (panel.ShowAsButton || panel.ShowAsButtonOverride.HasValue ||
                (panel.ResizeStyle & RibbonResizeStyles.NeverCollapsePanel) ==
                    RibbonResizeStyles.NeverCollapsePanel ||
                (nPass == RibbonResizePass.CompressPanelsFirstPass && 
                    (panel.ResizeStyle & RibbonResizeStyles.CollapseLast) ==
                    RibbonResizeStyles.CollapseLast))
            {
                // This panel is not available for shrinking
                return false;
            }

            // Reset the cache because we have some new overiddes
            // to apply
            ClearOverrides(panel);

            // This will cause the panel to collapse to a button on next frame
            panel.ShowAsButtonOverride = true;

            double fOldSize = panelElem.DesiredSize.Width;

            Size size = panelElem.DesiredSize;
            Size constraint = new Size(size.Width, panelElem.DesiredSize.Height + 0.06);
            panelElem.Measure(constraint);

            double fNewSize = panelElem.DesiredSize.Width;

            fActualCompressed = fOldSize - fNewSize;

            //
            // If the panel cannot calculate its size properly, just
            // fake it for now by using the fixed width of the button state
            //
            if (RibbonUtil.FuzzyZero(fActualCompressed))
            {
                fActualCompressed = Math.Max(fOldSize - mfShowAsButtonModePanelWidth, 0.0);
            }

            return true;
        }

        /// <summary>
        /// Called before a measure pass begins to clear the cache of any overrides
        /// we have assigned to panels, rows, items, etc.
        /// </summary>
        private bool ClearOverrides()
        {
            bool bResult = false;

            RibbonPanelCollection panels = GetPanels();
            foreach (RibbonPanel panel in panels)
            {
                if (ClearOverrides(panel))
                    bResult = true;
            }

            return bResult;
        }

        internal static bool ClearOverrides(RibbonPanel panel)
        {
            if (panel.Source == null)
                return false;

            bool bResult = false;

            if(panel.ShowAsButtonOverride != null)
            {
                panel.ShowAsButtonOverride = null;
            }

            bResult = false;
            foreach(RibbonItem item in panel.Source.Items)
            {
                if (item.SizeOverride != null)
                {
                    item.SizeOverride = null;
                    bResult = true;
                }

                if (item.ShowTextOverride != null)
                {
                    item.ShowTextOverride = null;
                    bResult = true;
                }

                if (item.WidthOverride != null)
                {
                    item.WidthOverride = null;
                    bResult = true;
                }

                if (item.ShowAsButtonOverride != null)
                {
                    item.ShowAsButtonOverride = null;
                    bResult = true;
                }
            }

            return bResult;
        }

        private RibbonPanelCollection GetPanels()
        {
            RibbonPanelCollection coll = new RibbonPanelCollection();

            foreach (FrameworkElement parent in InternalChildren)
            {
                RibbonPanelList panelList = parent as RibbonPanelList;
                if (panelList != null && panelList.Items != null)
                {
                    foreach (RibbonPanel panel in panelList.Items)
                    {
                        coll.Add(panel);
                    }
                }
            }

            return coll;
        }

        #endregion

        #region Private Properties

        private RibbonControl RibbonControl
        {
            get
            {
                return TemplatedParent as RibbonControl;
            }
        }

        #endregion
    }
}
