/*
 * Lays out the overflow items that the main toolbar panel collapsed, wrapping them into rows no
 * wider than the computed wrap width. The owning ToolBarControl is found through the templated
 * parent, either directly or through an ItemsPresenter, and supplies the context menu for
 * right-clicked items. When the key-tip flag changes, the source applies or restores key tips with
 * its overflow argument set to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows.ToolBars;
using Autodesk.Windows;
using System.Windows.Input;

namespace Autodesk.Private.Windows.ToolBars
{
    class ToolBarControlOverflowPanel : StackPanel
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to infinity; together with the width rule in ArrangeOverride, that default
        /// keeps all items on one row.
        /// </summary>
        internal static readonly DependencyProperty WrapWidthProperty =
            DependencyProperty.Register("WrapWidth", typeof(double), typeof(ToolBarControlOverflowPanel),
            new FrameworkPropertyMetadata(Double.PositiveInfinity, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        #endregion Dependency Properties

        #region Dependency Property Accessors

        public double WrapWidth
        {
            get { return (double)GetValue(WrapWidthProperty); }
            set { SetValue(WrapWidthProperty, value); }
        }

        /// <summary>
        /// Gets whether a key tip is attached to the button within this button group
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsItemKeyTipActive
        {
            get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
            set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
        }

        /// <summary>
        /// Returns null when the panel is not inside a ToolBarControl template.
        /// </summary>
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

        #endregion Dependency Property Accessors

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            ToolBarSource source = DataContext as ToolBarSource;
            ToolBarControl barControl = TemplatedParent as ToolBarControl;

            // Acts only on changes to IsItemKeyTipActive, and only when DataContext is a
            // ToolBarSource and the templated parent is the ToolBarControl itself.
            if (source == null || barControl == null || !e.Property.Name.Equals("IsItemKeyTipActive"))
                return;

            if ((bool) e.NewValue)
                source.ApplyToolBarKeyTip(barControl, true);
            else
                source.RestoreRibbonItemKeyTip(barControl, true);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            // Outside a ToolBarControl, no menu is built.
            if (ToolBarControl == null)
                return;

            RibbonItem item = null;
            FrameworkElement src = e.OriginalSource as FrameworkElement;
            if (src != null)
                item = src.DataContext as RibbonItem;
            ContextMenu = ToolBarControl.GetContextMenu(item);
        }

        /// <summary>
        /// Packs children left to right into rows; a child that would push the current row past the
        /// wrap width starts a new row below. Returns the measured DesiredSize rather than the
        /// arranged bounds.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            int firstChildInLine = 0;
            Size lineSize = new Size();
            double x = 0;

            double longestLine = 0;

            UIElementCollection children = Children;

            // Preset the arrange bounds as the stack panel's width as the smallest allowed width
            // for this stack panel. The actual desired width should be based on wrap width.
            double clientWidth = 0;
            for (int i = 0; i < children.Count; i++)
            {
                clientWidth = clientWidth + children[i].DesiredSize.Width;
            }
            // Row width is the larger of the arrange width and the total child width, capped at
            // WrapWidth. Example: WrapWidth 100, bounds 60 and children 40, 40 and 40 give
            // min(100, max(60, 120)) = 100.
            double actualWrapWidth = Math.Min(WrapWidth, Math.Max(arrangeBounds.Width, clientWidth));

            // Arrange children into virtual lines, each with width that doesn't exceed the actual wrap width
            for (int i = 0; i < children.Count; i++)
            {
                Size childSize = children[i].DesiredSize;

                // Continuing the example: 40 + 40 = 80 fits, but the third child makes 120 > 100,
                // so children 0 and 1 are arranged at y 0, y then advances by the row height, and
                // child 2 starts the next row. A first child wider than the wrap width first
                // arranges an empty row of height 0 and then sits on a row of its own.
                if (lineSize.Width + childSize.Width > actualWrapWidth)
                {
                    ArrangeLine(x, lineSize.Height, firstChildInLine, i);

                    // x holds the vertical offset of the next row, not a horizontal position.
                    x += lineSize.Height;
                    firstChildInLine = i;
                    lineSize = childSize;
                }
                else
                {
                    lineSize.Width += childSize.Width;
                    lineSize.Height = Math.Max(childSize.Height, lineSize.Height);
                }
            }

            // Arranges the last open row, because the loop arranges a row only when a later child
            // overflows it.
            if (firstChildInLine < children.Count)
                ArrangeLine(x, lineSize.Height, firstChildInLine, children.Count);

            return DesiredSize;
        }

        // Arrange the imaginary lines within the panel one by one
        private void ArrangeLine(double y, double lineHeight, int start, int end)
        {
            double x = 0;
            UIElementCollection children = Children;

            // Each child gets the full row height and its own desired width, placed right after
            // the previous child.
            for (int i = start; i < end; i++)
            {
                UIElement child = children[i];
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineHeight));
                x += child.DesiredSize.Width;
            }
        }
    }
}
