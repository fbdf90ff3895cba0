/*
 * Lays out the ribbon panels of a tab and shrinks them to fit the available width. Each measure
 * first pairs every child with its RibbonPanelControl. After any earlier shrinking, it then
 * restores the panels to full size and measures them all without limits. If the total is wider
 * than the constraint, a horizontal ribbon either trims title text (in HidePanel auto-hide mode)
 * or runs each RibbonResizePass over panels sorted by that pass's priority. A vertical ribbon
 * instead asks oversized panels to wrap their items. A last measure with the real constraint
 * produces the returned size. FindClosestElement maps a screen point to the nearest child along
 * the stacking direction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Autodesk.Internal.Windows;

namespace Autodesk.Private.Windows
{
    class PanelListView : StackPanel
    {
        /// <summary>
        /// Cleared only at the end of a measure that had to shrink something. Until then the
        /// restore step is skipped, and a measure that returns early because everything fits leaves
        /// it unchanged.
        /// </summary>
        bool mbNeverResized = true;

        protected override Size MeasureOverride(Size constraint)
        {
            // With unlimited width nothing needs shrinking, and an invisible list is not laid out,
            // so both cases fall back to plain stack measuring.
            if (Double.IsInfinity(constraint.Width) || !this.IsVisible)
                return base.MeasureOverride(constraint);

            // The orientation and auto-hide mode come from the parent RibbonControl, so without
            // one there is nothing to base the resize rules on.
            if (RibbonControl == null)
                return base.MeasureOverride(constraint);

            bool bhorizontal = (RibbonControl.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal);
            // True only for a horizontal ribbon in HidePanel mode. In that mode panels are neither
            // restored nor resized, and only their titles get trimmed.
            bool bHidePanel = bhorizontal && (RibbonControl.AutoHideMode == RibbonAutoHideMode.HidePanel);

            List<PanelElement> listElements = new List<PanelElement>();
            foreach (FrameworkElement element in this.InternalChildren)
            {
                RibbonPanelControl ribbonPanelCtrl = RibbonUtil.GetDescendantByType(
                    element, typeof(RibbonPanelControl)) as RibbonPanelControl;

                // Before its template is applied, a child has no RibbonPanelControl in its tree.
                // Applying the template gives one more search, and if that also fails the whole
                // custom layout is dropped for this measure.
                if (ribbonPanelCtrl == null)
                {
                    element.ApplyTemplate();
                    ribbonPanelCtrl = RibbonUtil.GetDescendantByType(element, typeof(RibbonPanelControl)) as RibbonPanelControl;
                    if (ribbonPanelCtrl == null)
                    {
                        return base.MeasureOverride(constraint);
                    }
                }

                listElements.Add(new PanelElement(element, ribbonPanelCtrl));
            }

            // Truncate the outer panel for seamless UI effect
            if (!mbNeverResized)
            {
                // Every child that is not collapsed goes back to its full layout, so each measure
                // shrinks from the same starting point rather than from the last reduced state.
                foreach (PanelElement item in listElements)
                {
                    if (item.Element.Visibility != Visibility.Collapsed)
                    {
                        if (!bHidePanel)
                        {
                            PanelView panelView = item.PanelControl.PanelView;
                            if (panelView != null)
                            {
                                panelView.UndoResize();
                            }
                            UncollapsePanel(item);
                        }

                        FrameworkElement titleBar = item.PanelControl.PanelTitleBar;
                        FrameworkElement textDock = item.PanelControl.PanelTitleBarTextDockPanel;
                        FrameworkElement textBlk = item.PanelControl.PanelTitleBarTextBlock;

                        if (titleBar != null && textDock != null && textBlk != null)
                        {
                            // Lifts the title text limit, remeasures the title at a wide 3000 so
                            // it reports its natural width, and turns off the text tooltip; the
                            // trimming code turns it back on for a shortened title.
                            textDock.MaxWidth = Double.PositiveInfinity;
                            titleBar.Measure(new Size(3000, constraint.Height));
                            ToolTipService.SetIsEnabled(textBlk, false);
                        }
                    }
                }
            }

            // Double.MaxValue width and infinite height let each panel report its full natural
            // size. Sizes add up along the ribbon direction and take the maximum across it.
            Size size = new Size(Double.MaxValue, Double.PositiveInfinity);
            Size desiredSize = new Size(0,0);

            // Let the panels to use all the available sizes according to the Ribbon panel expansion policies.
            foreach (FrameworkElement element in this.InternalChildren)
            {
                element.Measure(size);

                if (bhorizontal)
                {
                    desiredSize.Width += element.DesiredSize.Width;
                    desiredSize.Height = Math.Max(element.DesiredSize.Height, desiredSize.Height);
                }
                else
                {
                    desiredSize.Width = Math.Max(element.DesiredSize.Width, desiredSize.Width);
                    desiredSize.Height += element.DesiredSize.Height;
                }
            }

            // Calculate the extra width.
            double extraWidth = desiredSize.Width - constraint.Width;
            // The excess is the unconstrained width minus the constraint width. Zero or less means
            // the panels already fit, so the unconstrained size is returned without the final
            // measure.
            if (extraWidth <= 0)
                return desiredSize;

            int nPanels = listElements.Count;

            bool handled = false;
            if (bhorizontal)
            {
                // Panels are visited from the last one first. In HidePanel mode this order decides
                // which titles are trimmed first. In the pass path it is the starting order for
                // the stable sorts, so panels with equal priority are still handled last-first.
                listElements.Reverse();

                double previousChildSize = 0.0;

                if (bHidePanel)
                {
                    // Titles are trimmed in two rounds, first down to 50 wide and then down to 25.
                    // For example, a 120-wide title with 100 excess is cut by min(120-50, 100) =
                    // 70 in the first round.
                    double[] thresholdsForNonVisibleTitle = new double[] { 50, 25 };

                    foreach (double threshold in thresholdsForNonVisibleTitle)
                    {
                        for (int i = 0; i < nPanels; ++i)
                        {
                            PanelElement item = listElements[i];

                            Autodesk.Windows.RibbonPanel ribbonPanel = item.Element.DataContext as Autodesk.Windows.RibbonPanel;

                            // Panels whose RibbonPanel carries NeverTrimTitle keep their full
                            // title in this mode.
                            if (ribbonPanel != null && (ribbonPanel.ResizeStyle & Autodesk.Windows.RibbonResizeStyles.NeverTrimTitle) == Autodesk.Windows.RibbonResizeStyles.NeverTrimTitle)
                                continue;
                            
                            FrameworkElement titleBar = item.PanelControl.PanelTitleBar;

                            if (titleBar != null)
                            {
                                double currentWidth = titleBar.DesiredSize.Width;
                                double trimmedWidth = Math.Min(Math.Max(titleBar.DesiredSize.Width - threshold, 0), extraWidth);
                                // A title already at or below the round's threshold, or no excess
                                // left, gives nothing to trim.
                                if (trimmedWidth <= 0) continue;

                                FrameworkElement textDock = item.PanelControl.PanelTitleBarTextDockPanel;
                                FrameworkElement textBlk = item.PanelControl.PanelTitleBarTextBlock;

                                if (textDock != null && textBlk != null)
                                {
                                    double currentTextBlkWidth = (double)textDock.DesiredSize.Width;

                                    textDock.MaxWidth = Math.Max(currentTextBlkWidth - trimmedWidth, 0);
                                    // Measuring at its current desired size applies the new
                                    // MaxWidth. The title bar is then remeasured, and its actual
                                    // drop in width, not the planned cut, is taken off the excess.
                                    textDock.Measure(textDock.DesiredSize);

                                    titleBar.Measure(titleBar.DesiredSize);
                                    extraWidth -= Math.Max(currentWidth - titleBar.DesiredSize.Width, (double)0);
                                    if (extraWidth <= 0) break;
                                }
                            }
                        }
                        // Stops the second round once the first has removed all the excess.
                        if (extraWidth <= 0) break;
                    }
                }
                else
                {
                    // Passes run in the order of the RibbonResizePass values. Only None, HideText,
                    // ChangeImageSize and CollapsePanel re-sort the list; any other pass keeps the
                    // order left by the previous one. Sorting is ascending by priority, so lower
                    // values are reduced first.
                    RibbonResizePass[] resizePasses = (RibbonResizePass[])Enum.GetValues(typeof(RibbonResizePass));

                    foreach (RibbonResizePass nextResizePass in resizePasses)
                    {
                        if (nextResizePass == RibbonResizePass.None)
                        {
                            Sort(listElements, CompareResizeControlPriority);
                        }
                        else if (nextResizePass == RibbonResizePass.HideText)
                        {
                            Sort(listElements, CompareHideTextPriority);
                        }
                        else if (nextResizePass == RibbonResizePass.ChangeImageSize)
                        {
                            Sort(listElements, CompareChangeSizePriority);
                        }
                        else if (nextResizePass == RibbonResizePass.CollapsePanel)
                        {
                            Sort(listElements, CompareCollapsePriority);
                        }

                        for (int i = 0; i < nPanels; ++i)
                        {
                            PanelElement item = listElements[i];

                            // Respect the following resizing rules for panels:
                            // For ResizeStyles.NeverResizeItemWidth, do not reduce the width of items on the panel when resizing the Ribbon width.
                            // For ResizeStyles.NeverHideText, do not Hide or show text of the panel when resizing the Ribbon width.
                            // For ResizeStyles.NeverChangeImageSize, do not change the image size of items on the panel when resizing the Ribbon width.
                            // For ResizeStyles.NeverCollapsePanel, do not collapse the panel when resizing the Ribbon width.
                            if (CanResizePanel(item.Element, nextResizePass) == false)
                                continue;

                            PanelView panelView = item.PanelControl.PanelView;
                            FrameworkElement titleBar = item.PanelControl.PanelTitleBar;
                            FrameworkElement outerBorder = item.PanelControl.PanelViewOuterBorder;

                            // Without these template parts there is nothing to measure or shrink,
                            // so the panel is passed over.
                            if (panelView == null || titleBar == null || outerBorder == null)
                                continue;

                            // The local is true when the panel has no RibbonPanel data or lacks
                            // the NeverTrimTitle flag, and in that case the title may be shortened
                            // as well.
                            bool neverTrimTitle = true;
                            Autodesk.Windows.RibbonPanel rPanel = item.Element.DataContext as Autodesk.Windows.RibbonPanel;
                            if (rPanel != null)
                            {
                                neverTrimTitle = (rPanel.ResizeStyle & Autodesk.Windows.RibbonResizeStyles.NeverTrimTitle) == 0;
                            }
                            double titleDesiredWidth = titleBar.DesiredSize.Width;
                            double panelViewDesiredWidth = outerBorder.DesiredSize.Width;
                            double titleDecreasingWidth = 0;
                            double width = 0.0;

                            // Width is how much the panel view is asked to lose. In the collapse
                            // pass it is only checked for being positive, since CollapsePanel
                            // takes no width.
                            if (nextResizePass == RibbonResizePass.CollapsePanel)
                            {
                                width = Math.Min(outerBorder.DesiredSize.Width, extraWidth);
                            }
                            else
                            {
                                if (neverTrimTitle)
                                {
                                    // When the view is wider than the title, only the view needs
                                    // to shrink. Otherwise the title is cut first and the view
                                    // loses only what is left. For example, title 120, view 90 and
                                    // excess 50 give a 50 title cut and a view request of
                                    // max(50-30, 0) = 20.
                                    if (outerBorder.DesiredSize.Width > titleBar.DesiredSize.Width)
                                    {
                                        width = Math.Min(outerBorder.DesiredSize.Width, extraWidth);
                                    }
                                    else
                                    {
                                        titleDecreasingWidth = Math.Min(titleBar.DesiredSize.Width, extraWidth);
                                        width = Math.Max(titleDecreasingWidth - (titleBar.DesiredSize.Width - outerBorder.DesiredSize.Width), 0);
                                    }
                                }
                                else
                                {
                                    // A title that may not be trimmed caps the view reduction at
                                    // the gap down to the title. For example, view 200, title 80
                                    // and excess 150 give 120.
                                    width = Math.Min(Math.Max(outerBorder.DesiredSize.Width - titleBar.DesiredSize.Width, 0), extraWidth);
                                }
                            }

                            double panelViewDecreasingWidth = 0;
                            if (width > 0)
                            {
                                // Resize panel view
                                if (nextResizePass == RibbonResizePass.CollapsePanel)
                                {
                                    panelViewDecreasingWidth = CollapsePanel(item);
                                }
                                else
                                {
                                    // The return value is treated as the width the panel view
                                    // actually gave up.
                                    panelViewDecreasingWidth = panelView.Resize(width, nextResizePass);
                                }

                                // Remeasure only if there are changes made
                                if (panelViewDecreasingWidth > 0)
                                    item.Element.Measure(item.Element.DesiredSize);

                                // After a resize, the title cut becomes however much the title now
                                // exceeds the remeasured view, replacing the earlier estimate. For
                                // example, a 120 title against a view now 70 wide gives 50.
                                titleDecreasingWidth = Math.Max(titleDesiredWidth - outerBorder.DesiredSize.Width, 0);
                            }

                            double titleDecreasedWidth = 0;
                            if (titleDecreasingWidth > 0)
                            {
                                FrameworkElement textDock = item.PanelControl.PanelTitleBarTextDockPanel;
                                FrameworkElement textBlk = item.PanelControl.PanelTitleBarTextBlock;
                                if (textDock != null && textBlk != null)
                                {
                                    double currentTextBlkWidth = (double)textDock.DesiredSize.Width;

                                    // This uses the same MaxWidth and remeasure steps as the
                                    // HidePanel trimming, and it turns the tooltip on for the
                                    // shortened title.
                                    textDock.MaxWidth = Math.Max(currentTextBlkWidth - titleDecreasingWidth, 0);
                                    textDock.Measure(textDock.DesiredSize);

                                    titleBar.Measure(titleBar.DesiredSize);
                                    titleDecreasedWidth = titleDecreasingWidth;
                                    ToolTipService.SetIsEnabled(textBlk, true);
                                }
                            }

                            // Calculate the decreased width for panel
                            double panelWidth = Math.Max(panelViewDesiredWidth, titleDesiredWidth);

                            double panelDecreasedWidthByPanelView = Math.Max(panelViewDesiredWidth - panelViewDecreasingWidth, (double)0);

                            double panelDecreasedWidthByTitle = Math.Max(titleDesiredWidth - titleDecreasedWidth, (double)0);

                            // A panel is as wide as the larger of its view and title, so the
                            // saving is the old maximum minus the new one. For example, view 200
                            // losing 60 with an untouched title of 120 gives max(200,120) -
                            // max(140,120) = 60.
                            double panelDecreasedWidth = Math.Max(panelWidth - Math.Max(panelDecreasedWidthByPanelView, panelDecreasedWidthByTitle), (double)0);

                            // The saving is taken off the remaining excess, and the pass loop
                            // stops once nothing is left.
                            extraWidth -= panelDecreasedWidth;
                            if (extraWidth <= 0)
                                break;
                        }
                        if (extraWidth <= 0)
                            break;
                    }
                }
            }
            else
            {
                // In a vertical ribbon the width is the widest panel, so each panel wider than the
                // constraint is asked to wrap by its own overshoot. For example, a 260-wide panel
                // in a 200 constraint asks for 60.
                for (int i = 0; i < nPanels; ++i)
                {
                    PanelElement item = listElements[i];
                    if (item.Element.DesiredSize.Width <= constraint.Width)
                        continue;

                    PanelView panelView = item.PanelControl.PanelView;
                    if (panelView == null)
                        continue;
                    double widthDiff = item.Element.DesiredSize.Width - constraint.Width;
                    double widthSaved = panelView.WrapItems(widthDiff);
                    // A panel is remeasured only if wrapping saved some width.
                    if (widthSaved > 0)
                        item.Element.Measure(item.Element.DesiredSize);
                }
            }

            desiredSize.Width = 0;
            desiredSize.Height = 0;

            // Measure with the constraint size to actually get the arrange size.
            foreach (FrameworkElement element in this.InternalChildren)
            {
                // The final measure uses the real constraint on the already reduced panels, and
                // the totals become the size this measure returns.
                element.Measure(constraint);
                if (bhorizontal)
                {
                    desiredSize.Width += element.DesiredSize.Width;
                    desiredSize.Height = Math.Max(element.DesiredSize.Height, desiredSize.Height);
                }
                else
                {
                    desiredSize.Width = Math.Max(element.DesiredSize.Width, desiredSize.Width);
                    desiredSize.Height += element.DesiredSize.Height;
                }
            }

            // From now on every measure starts by restoring the panels, because they may hold
            // reduced layouts.
            mbNeverResized = false;
            return desiredSize;
        }

        /// <summary>
        /// Uses this stack's own Orientation, not the ribbon's, and expects pt in screen
        /// coordinates. Walking the children in order, it stops at the first child that starts
        /// after pt. If pt is before the previous child's middle, that previous child is returned,
        /// otherwise the later child. For example, with children at 0–100 and 100–200, pt 30 gives
        /// the first child and pt 70 gives the second. A point before the first child returns it,
        /// and a point past the start of the last child returns null.
        /// </summary>
        internal FrameworkElement FindClosestElement(Point pt)
        {
            bool horizontal = (this.Orientation == System.Windows.Controls.Orientation.Horizontal);
            FrameworkElement preEl = null;
            Rect preRect = Rect.Empty;
            foreach (FrameworkElement el in this.InternalChildren)
            {
                Point point = el.PointToScreen(new Point(0, 0));
                Rect rect = new Rect(point.X, point.Y, el.ActualWidth, el.ActualHeight);
                if ((horizontal && pt.X < rect.Left) ||
                    (!horizontal && pt.Y < rect.Top))
                {
                    if (preEl != null)
                    {
                        if ((horizontal && pt.X < preRect.Left + preRect.Width / 2.0) ||
                            (!horizontal && pt.Y < preRect.Top + preRect.Height / 2.0))
                            return preEl;
                        else
                            return el;
                    }
                    else
                        return el;
                }

                preEl = el;
                preRect = rect;
            }

            return null;
        }

        #region Resize Rules
        // Compare two panels based on approriate resizing rules.
        // This method is used while we sorting panels from low priority to high priority for sizing smaller.
        private static int CompareResizeControlPriority(PanelElement elem1, PanelElement elem2)
        {
            // A panel without RibbonPanel data compares equal to everything, so the insertion sort
            // never moves another element past it.
            Autodesk.Windows.RibbonPanel panel1 = elem1.Element.DataContext as Autodesk.Windows.RibbonPanel;
            Autodesk.Windows.RibbonPanel panel2 = elem2.Element.DataContext as Autodesk.Windows.RibbonPanel;

            if (panel1 == null || panel2 == null)
                return 0;

            if (panel1.ResizeItemWidthPriority == panel2.ResizeItemWidthPriority)
                return 0;
            return panel1.ResizeItemWidthPriority.CompareTo(panel2.ResizeItemWidthPriority);
        }

        private static int CompareHideTextPriority(PanelElement elem1, PanelElement elem2)
        {
            Autodesk.Windows.RibbonPanel panel1 = elem1.Element.DataContext as Autodesk.Windows.RibbonPanel;
            Autodesk.Windows.RibbonPanel panel2 = elem2.Element.DataContext as Autodesk.Windows.RibbonPanel;

            if (panel1 == null || panel2 == null)
                return 0;

            // This orders by ascending HideTextPriority, and the same null rule and direction
            // apply to the image size and collapse comparisons below.
            return panel1.HideTextPriority.CompareTo(panel2.HideTextPriority);
        }

        private static int CompareChangeSizePriority(PanelElement elem1, PanelElement elem2)
        {
            Autodesk.Windows.RibbonPanel panel1 = elem1.Element.DataContext as Autodesk.Windows.RibbonPanel;
            Autodesk.Windows.RibbonPanel panel2 = elem2.Element.DataContext as Autodesk.Windows.RibbonPanel;

            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.ChangeImageSizePriority.CompareTo(panel2.ChangeImageSizePriority);
        }

        private static int CompareCollapsePriority(PanelElement elem1, PanelElement elem2)
        {
            Autodesk.Windows.RibbonPanel panel1 = elem1.Element.DataContext as Autodesk.Windows.RibbonPanel;
            Autodesk.Windows.RibbonPanel panel2 = elem2.Element.DataContext as Autodesk.Windows.RibbonPanel;

            if (panel1 == null || panel2 == null)
                return 0;

            return panel1.CollapsePanelPriority.CompareTo(panel2.CollapsePanelPriority);
        }

        //
        // Return true if panel can be resized at the given pass.
        // 
        private static bool CanResizePanel(FrameworkElement panelElem, RibbonResizePass pass)
        {
            // Returns false only when the element's RibbonPanel has the whole Never flag for this
            // pass. Passes with no matching flag, such as None, and elements without RibbonPanel
            // data are always allowed.
            Autodesk.Windows.RibbonPanel rPanel = panelElem.DataContext as Autodesk.Windows.RibbonPanel;
            if (rPanel != null)
            {
                Autodesk.Windows.RibbonResizeStyles resizeStyle = Autodesk.Windows.RibbonResizeStyles.None;

                switch (pass)
                {
                    case RibbonResizePass.ResizeItemWidth:
                        resizeStyle = Autodesk.Windows.RibbonResizeStyles.NeverResizeItemWidth;
                        break;

                    case RibbonResizePass.HideText:
                        resizeStyle = Autodesk.Windows.RibbonResizeStyles.NeverHideText;
                        break;

                    case RibbonResizePass.ChangeImageSize:
                        resizeStyle = Autodesk.Windows.RibbonResizeStyles.NeverChangeImageSize;
                        break;

                    case RibbonResizePass.CollapsePanel:
                        resizeStyle = Autodesk.Windows.RibbonResizeStyles.NeverCollapsePanel;
                        break;
                }

                if (resizeStyle != Autodesk.Windows.RibbonResizeStyles.None)
                {
                    if ((rPanel.ResizeStyle & resizeStyle) == resizeStyle)
                        return false;
                }
            }
            return true;
        }

        //
        // Collapse the entire panel as if clicking on the drop down button next to the panel title.
        // Return the width of panel that has been reduced.
        // 
        private static double CollapsePanel(PanelElement panelElem)
        {
            RibbonPanelControl panelCtrl = panelElem.PanelControl;
            // An already collapsed panel cannot save more width.
            if (panelCtrl.IsCollapsedNow)
                return 0;

            FrameworkElement outerDock = panelElem.PanelControl.OuterDockPanel;
            if (outerDock == null)
                return 0;

            // Remeasuring at its own desired size gives a current width to compare against.
            outerDock.Measure(outerDock.DesiredSize);
            double originWidth = outerDock.DesiredSize.Width;

            panelCtrl.IsCollapsedByResizing = true;
            // With IsCollapsedByResizing set, the dock is remeasured with 200 more than its
            // current width, and the drop in its desired width is the saving.
            outerDock.Measure(new Size(outerDock.DesiredSize.Width + 200, outerDock.DesiredSize.Height));
            double diff = originWidth - outerDock.DesiredSize.Width;

            // If collapsing saved nothing, the flag is cleared and the dock remeasured, leaving
            // the panel expanded and returning 0.
            if (diff <= 0)
            {
                panelCtrl.IsCollapsedByResizing = false;
                outerDock.Measure(outerDock.DesiredSize);
                diff = 0;
            }
            return diff;
        }

        //
        // Un-collapse the entire panel. 
        // Return the increment of the width of the panel if succeed.
        // 
        private static double UncollapsePanel(PanelElement panelElem)
        {
            RibbonPanelControl panelCtrl = panelElem.PanelControl;

            FrameworkElement outerDock = panelElem.PanelControl.OuterDockPanel;
            if (outerDock == null)
                return 0;

            double originWidth = outerDock.DesiredSize.Width;

            // Clearing the flag and remeasuring at width 1100 with unlimited height gives the
            // expanded width. The growth is returned, never below 0.
            panelCtrl.IsCollapsedByResizing = false;

            outerDock.Measure(new Size(1100, double.PositiveInfinity));

            return Math.Max(outerDock.DesiredSize.Width - originWidth, 0);
        }

        /// <summary>
        /// Sorts the elements in the entire IList{T} using the specified Comparison{T}.
        /// </summary>
        private static void Sort<T>(IList<T> list, Comparison<T> comparison)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            if (comparison == null)
                throw new ArgumentNullException("comparison");

            // Insertion sort is stable because the shift loop stops at equal items, so panels with
            // equal priority keep their order. Lists of zero or one item are left as they are.
            for (int i = 1; i < list.Count; ++i)
            {
                T item = list[i];
                int j = i - 1;
                while ((j >= 0) && (comparison(list[j], item) > 0))
                {
                    list[j + 1] = list[j];
                    --j;
                }
                list[j + 1] = item;
            }
        }
        #endregion

        Autodesk.Windows.RibbonControl RibbonControl
        {
            get
            {
                // The parent RibbonControl is looked up again on every access and may be null.
                return Autodesk.Windows.RibbonControl.GetParentRibbonControl(this);
            }
        }
    }
}
