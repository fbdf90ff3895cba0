/*
 * Shows the toolbar's items in a row and, during measure, decides which ones overflow. It
 * collapses items from the end until the rest fit the available width, lists the collapsed items
 * in the owning ToolBarControl's OverflowItems and sets HasOverflowItems. It also forwards key-tip
 * activation to the ToolBarSource with the overflow argument false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows.ToolBars;
using Autodesk.Windows;


namespace Autodesk.Private.Windows.ToolBars
{
    class ToolBarControlPanel : StackPanel
    {
        #region Dependency Property Accessors

        /// <summary>
        /// Gets whether a key tip is attached to the button within this button group
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsItemKeyTipActive
        {
            get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
            set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
        }

        #endregion Dependency Property Accessors

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            ToolBarSource source = DataContext as ToolBarSource;
            ToolBarControl barControl = TemplatedParent as ToolBarControl;

            // Acts only on IsItemKeyTipActive changes, with a ToolBarSource DataContext and a
            // templated parent that is the ToolBarControl itself.
            if (source == null || barControl == null || !e.Property.Name.Equals("IsItemKeyTipActive"))
                return;

            if ((bool)e.NewValue)
                source.ApplyToolBarKeyTip(barControl, false);
            else
                source.RestoreRibbonItemKeyTip(barControl, false);
        }

        /// <summary>
        /// Width taken from the constraint once the first item overflows: 7 when the source shows
        /// the customize button, 20 when it doesn't.
        /// </summary>
        static readonly int mnOverflowButtonExtraWidth = 7;
        static readonly int mnOverflowButtonWidth = 20;

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            ToolBarControl bar = ToolBarControl;
            // Outside a ToolBarControl template, the panel measures as a plain StackPanel.
            if (bar == null)
                return base.MeasureOverride(constraint);
            Size totalSize = new Size(0.0, 0.0);

            // Items are measured with unlimited width, so each one's full desired width is known.
            Size customizeButtonMinSize = new Size(double.PositiveInfinity, constraint.Height);

            // First take out ToolBarControl.CustomizeButton where it always shows up in Toolbar control panel
            foreach (FrameworkElement child in InternalChildren)
            {
                RibbonItem item = child.DataContext as RibbonItem;

                // Children without a visible RibbonItem are still measured, but are left out of
                // the total and never collapsed here.
                if (item == null || ! item.IsVisible)
                {
                    child.Measure(customizeButtonMinSize);
                    continue;
                }

                // Restores items collapsed by an earlier pass, so every measure starts from the
                // full set.
                child.Visibility = Visibility.Visible;
                child.Measure(customizeButtonMinSize);
                totalSize.Width += child.DesiredSize.Width;
                totalSize.Height = Math.Max(child.DesiredSize.Height, totalSize.Height);
            }

            // OverflowItems is rebuilt from scratch on every measure.
            bar.OverflowItems.Clear();

            bool firstOverflow = true;
            // Walks backwards from the last child while the remaining total still exceeds the
            // width. Example: width 100 and four visible items of 30 (total 120) with the
            // customize button shown: item 3 collapses, the total drops to 90, the width becomes
            // 93 and the loop stops. With the button hidden the width becomes 80, so item 2 also
            // collapses and the total is 60.
            for (int iChild = InternalChildren.Count - 1; totalSize.Width > constraint.Width && iChild >= 0; iChild--)
            {
                FrameworkElement fe = InternalChildren[iChild] as FrameworkElement;

                if (fe == null)
                    continue;
                
                RibbonItem item = fe.DataContext as RibbonItem;

                if (item == null || !item.IsVisible)
                    continue;
                
                totalSize.Width = Math.Max(totalSize.Width - fe.DesiredSize.Width, 0.0d);

                // When ToolBarControl.CustomizeButton is hidden/shown, its visibility will change or
                // its logical distance relative to the overflow button changes accordingly to guarantee they
                // will not overlap. to compensate for that, we add an extra width to the toolbar so that we don't 
                // squeeze any more items
                if (firstOverflow)
                {
                    // Reads bar.Source, so overflow requires the source to be set.
                    constraint.Width = Math.Max(constraint.Width - (bar.Source.IsCustomizeButtonVisible ? mnOverflowButtonExtraWidth : mnOverflowButtonWidth), 0.0d);
                    firstOverflow = false;
                }

                // hide the item actually
                fe.Visibility = Visibility.Collapsed;
                // Inserting at 0 while walking backwards keeps OverflowItems in toolbar order.
                bar.OverflowItems.Insert(0, item);
            }

            bar.SetValue(ToolBarControl.HasOverflowItemsPropertyKey, bar.OverflowItems.Count > 0);

            // Returns only the width left to the visible items, together with their tallest
            // height.
            return totalSize;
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
