/*
 * A stack panel that generates item containers itself through the owning RibbonItemList's
 * ItemContainerGenerator. It keeps every generated container in GeneratedItemsCollection and the
 * currently shown subset in a private UIElementCollection, which also supplies its visual
 * children. When the RibbonControl's orientation is vertical, each measure restores all containers
 * to the shown set. It then either shares leftover width among resizable items or, if nothing
 * resizes and content is too wide, moves trailing items out by flagging them as overflow and
 * removing them. The result is published as HasOverflowItems on the owner. Any items change
 * regenerates every container and invalidates measure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;

namespace Autodesk.Windows
{
    /// <summary>
    /// Drives overflow for RibbonItemList; reaches its owner through TemplatedParent, directly or
    /// via an ItemsPresenter.
    /// </summary>
    internal class RibbonItemListPanel : StackPanel
    {
        #region Public Properties
        /// <summary>
        /// Every container from the latest generation in item order, including those currently
        /// removed as overflow; created lazily with room for 5.
        /// </summary>
        internal List<UIElement> GeneratedItemsCollection
        {
            get
            {
                if (mGeneratedItemsCollection == null)
                {
                    mGeneratedItemsCollection = new List<UIElement>(5);
                }
                return mGeneratedItemsCollection;
            }
        }

        /// <summary>
        /// The first access runs GenerateItems, which always leaves the collection non-null:
        /// generated when hosting items for an owner, InternalChildren otherwise.
        /// </summary>
        internal UIElementCollection UIElementCollection
        {
            get
            {
                if (mUIElementCollection == null)
                {
                    GenerateItems();
                }
                return mUIElementCollection;
            }
        }
        #endregion // Public Properties

        #region Public Methods
        /// <summary>
        /// Read once at type initialization; the resource must hold a boxed double. It is the width
        /// reserved in the overflow calculation below.
        /// </summary>
        static double mfOverflowButtonWidth = (double)ComponentManager.Resources["OverflowButtonWidth"];

        #endregion // Public Methods

        #region Protected Properties
        #endregion // Protected Properties

        #region Protected Methods
        /// <summary>
        /// Measure runs in three stages: generate if needed, reset the overflow state, then size.
        /// Overflow and resizing happen only when the ribbon orientation is vertical; otherwise
        /// children are simply measured and their widths summed.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Mutter.TraceMessage(string.Format("Enter RibbonItemListPanel.MeasureOverride {0}", constraint));

            bool isVertical = (RibbonOrientation == Orientation.Vertical);

            // A no-op after the first successful generation until an items change clears the flag.
            GenerateItems();

            if (IsItemsHost)
            {
                // Every vertical measure starts from the full set: the overflow panel is emptied
                // and each generated container is put back and unflagged.
                if (isVertical)
                {
                    RibbonItemListOverflowPanel overflowPanel = RibbonItemListOverflowPanel;
                    if (overflowPanel != null)
                    {
                        overflowPanel.Children.Clear();
                    }

                    for (int i = 0; i < mGeneratedItemsCollection.Count; i++)
                    {
                        UIElement currentItem = mGeneratedItemsCollection[i];

                        // Don't re-add items (they could have been there before while also remaining an overflow item [ie. become unavailable]).
                        if (mUIElementCollection.IndexOf(currentItem) < 0)
                        {
                            mUIElementCollection.Add(currentItem);
                        }

                        // Changing this value actually triggers measure/arrange
                        // That's why we first remove all the items from our internal children collection
                        RibbonItemList.SetIsOverflowItem(currentItem, false);
                    }
                }
            }

            // With infinite width nothing is deferred for resizing, and the sum can never exceed
            // the limit, so no overflow is computed.
            double maxWidth = constraint.Width;
            bool isInfinite = double.IsInfinity(maxWidth);

            UIElementCollection children = mUIElementCollection;
            Size desiredSize = new Size();
            Size minimalSize = constraint;

            if (isVertical)
            {
                // Fixed children are measured at unlimited width to get their natural width.
                minimalSize.Width = double.PositiveInfinity;

                // Measure all children at max size and sum desired sizes
                Collection<FrameworkElement> elementsToResize = null;
                for (int i = 0, count = children.Count; i < count; i++)
                {
                    bool forceMeasure = true;
                    UIElement child = children[i];

                    if (!isInfinite)
                    {
                        FrameworkElement frameworkElement = child as FrameworkElement;
                        RibbonItem item = null;
                        if (frameworkElement != null)
                        {
                            item = frameworkElement.DataContext as RibbonItem;
                        }

                        // Resizable items are skipped here and measured once the width left over
                        // by fixed items is known.
                        if (item != null && item.CanResizeWidth)
                        {
                            if (elementsToResize == null)
                            {
                                elementsToResize = new Collection<FrameworkElement>();
                            }
                            elementsToResize.Add(frameworkElement);
                            forceMeasure = false;
                        }
                    }

                    if (forceMeasure)
                    {
                        child.Measure(minimalSize);

                        desiredSize.Width = desiredSize.Width + child.DesiredSize.Width;
                        desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
                    }
                }

                if (elementsToResize != null && elementsToResize.Count > 0)
                {
                    // Try to fit the elements by distributing the space equally between elements that can resize

                    Size elementMeasureSize = constraint;
                    // Example: a constraint of 300 with fixed widths summing to 180 and two
                    // resizable items gives (300 - 180) / 2 = 60 each. If fixed items already use
                    // all the width, each gets 1.0.
                    elementMeasureSize.Width = constraint.Width > desiredSize.Width ? (constraint.Width - desiredSize.Width) / elementsToResize.Count : 1.0;

                    foreach (FrameworkElement element in elementsToResize)
                    {
                        RibbonRowPanel rowPanel = element.DataContext as RibbonRowPanel;

                        if (rowPanel != null)
                        {
                            // This row is reported as being resizable, it's because its unsized, it doesn't really resize, it just determines the smallest size it will get to.
                            element.Measure(elementMeasureSize);
                        }
                        else
                        {
                            // Floors the share at 16, so a share of 1.0 becomes 16 and the total
                            // can exceed the constraint.
                            double elementWidth = Math.Max(elementMeasureSize.Width, 16.0);

                            RibbonItem item = element.DataContext as RibbonItem;
                            if (item != null)
                            {
                                item.WidthOverride = elementWidth;
                            }

                            // Changing the WidthOverride isn't instantaneous, so we should force a measure with the 
                            // new computed desired width, otherwise we will request the render system to draw at a 
                            // size we don't have explicitly granted.
                            Size newMeasureSize = elementMeasureSize;
                            newMeasureSize.Width = elementWidth;
                            element.Measure(newMeasureSize);
                        }

                        desiredSize.Width = desiredSize.Width + element.DesiredSize.Width;
                        desiredSize.Height = Math.Max(desiredSize.Height, element.DesiredSize.Height);
                    }
                }
                else
                {
                    // Overflow is computed only when no item is resizable; with resizable items
                    // present, nothing is moved to overflow.
                    double width = desiredSize.Width;
                    if (width > maxWidth)
                    {
                        // Calculate the overflow sequence
                        width += mfOverflowButtonWidth;
                        // Removes from the end. Example: maxWidth 200, children 120, 60 and 50,
                        // button width 20: 230 + 20 = 250, removing 50 gives 200 ≤ 200, so only
                        // the last child overflows.
                        for (int i = (children.Count - 1); i >= 0; i--)
                        {
                            UIElement currentChild = children[i];

                            FrameworkElement frameworkElement = currentChild as FrameworkElement;
                            // Stops at a row-panel item, so it and every item before it stay shown
                            // even if the width still exceeds the limit.
                            if (frameworkElement != null && frameworkElement.DataContext is RibbonRowPanel)
                            {
                                // Since row panel is always at the end, we're guaranteed not to run out of 
                                // items in this loop if we break right at the row panel, BUT: If rows are 
                                // sharing space between multiple controls, we should block here too if the 
                                // row panel is not resizeable as well.
                                break;
                            }

                            width -= currentChild.DesiredSize.Width;

                            RibbonItemList.SetIsOverflowItem(currentChild, true);
                            // Removing from this collection also removes the child from this
                            // panel's visual children.
                            children.Remove(currentChild);

                            // Break as soon as width is <= available
                            if (width <= maxWidth)
                            {
                                break;
                            }
                        }

                        // Desired width becomes the remaining sum including the button allowance,
                        // clamped at zero.
                        width = Math.Max(width, 0);
                        desiredSize.Width = width;
                    }
                }

                RibbonItemList itemList = RibbonItemList;
                if (itemList != null)
                {
                    // True when the owner holds more items than remain shown, i.e. at least one
                    // container was removed.
                    itemList.SetValue(RibbonItemList.HasOverflowItemsPropertyKey, (itemList.Items.Count > children.Count));
                }
            }
            else
            {
                // Non-vertical orientation: every child gets the full constraint, with no overflow
                // and no change to HasOverflowItems.
                for (int i = 0, count = children.Count; i < count; i++)
                {
                    UIElement child = children[i];

                    child.Measure(constraint);

                    desiredSize.Width = desiredSize.Width + child.DesiredSize.Width;
                    desiredSize.Height = Math.Max(desiredSize.Height, child.DesiredSize.Height);
                }
            }

            Mutter.TraceMessage(string.Format("Exit RibbonItemListPanel.MeasureOverride after resizing {0}", desiredSize));

            return desiredSize;
        }

        /// <summary>
        /// Stacks shown children along the panel's own Orientation, not the ribbon orientation.
        /// Each child gets its desired extent along the stack, and the larger of the available and
        /// desired extent across it. Example: horizontal widths 50 and 80 put the second child at X
        /// = 50.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Relies on MeasureOverride having already created and filled the collection.
            UIElementCollection children = mUIElementCollection;
            bool isHorizontal = (Orientation == Orientation.Horizontal);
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

        #region Private Methods
        /// <summary>
        /// Rebuilds all containers from scratch. The generator is hooked once, existing containers
        /// are discarded, both lists and the overflow panel are cleared, and then every item gets a
        /// new container that is added, unflagged and prepared. The generated flag is set only on
        /// this path.
        /// </summary>
        private void GenerateItems()
        {
            if (mbChildrenGenerated)
            {
                return;
            }

            RibbonItemList ribbonItemList = this.RibbonItemList;

            if ((this.IsItemsHost == true) && (ribbonItemList != null))
            {
                if (mItemUIGenerator == null)
                {
                    // The panel-scoped generator is fetched once, and its ItemsChanged handler is
                    // attached at the same time, so it is never attached twice.
                    mItemUIGenerator = ((System.Windows.Controls.Primitives.IItemContainerGenerator)ribbonItemList.ItemContainerGenerator).GetItemContainerGeneratorForPanel(this);
                    mItemUIGenerator.ItemsChanged += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(OnItemsChanged);
                }

                IItemContainerGenerator pItemUIGenerator = mItemUIGenerator;

                // Discards previously realized containers so generation below restarts at the
                // first item.
                pItemUIGenerator.RemoveAll();

                if (mUIElementCollection == null)
                {
                    // Created with no logical parent.
                    mUIElementCollection = CreateUIElementCollection(null);
                }
                else
                {
                    mUIElementCollection.Clear();
                }

                GeneratedItemsCollection.Clear();

                // Get a reference to the currently setup owner
                // this reference is needed in case this is generated before being attached to a visual tree (ie. during loading)
                RibbonItemListOverflowPanel overflowPanel = RibbonItemListOverflowPanel;
                if (overflowPanel != null)
                {
                    overflowPanel.Children.Clear();
                }

                // Position (-1, 0) going forward starts before the first item, so generation
                // begins at index 0 and runs to the end.
                using (pItemUIGenerator.StartAt(new GeneratorPosition(-1, 0), GeneratorDirection.Forward))
                {
                    UIElement pCurrentChild;
                    while ((pCurrentChild = pItemUIGenerator.GenerateNext() as UIElement) != null)
                    {
                        mGeneratedItemsCollection.Add(pCurrentChild);

                        mUIElementCollection.Add(pCurrentChild);

                        // Initializing those value here will not trigger Measure/Arrange (it's too early)
                        RibbonItemList.SetIsOverflowItem(pCurrentChild, false);

                        // Preparation follows the add, so the container already belongs to this
                        // panel when the owner's prepare logic runs.
                        pItemUIGenerator.PrepareItemContainer(pCurrentChild);
                    }
                }

                mbChildrenGenerated = true;
            }
            else
            {
                // If this panel is not an items host, simply use the InternalChildren collection
                mUIElementCollection = InternalChildren;
            }
        }

        /// <summary>
        /// Every listed action clears the generated flag and regenerates all containers
        /// immediately, not just the affected ones.
        /// </summary>
        private void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Invalidate the children collection when items are added, removed, replaced or moved
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    mbChildrenGenerated = false;
                    GenerateItems();
                    break;
            }

            this.InvalidateMeasure();
        }

        /// <summary>
        /// Once the private collection exists it alone defines the visual children, so overflowed
        /// items are not children of this panel.
        /// </summary>
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if ((index < 0) || (index >= VisualChildrenCount))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (mUIElementCollection == null)
            {
                return base.GetVisualChild(index);
            }
            return mUIElementCollection[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (mUIElementCollection == null)
                {
                    return base.VisualChildrenCount;
                }
                else
                {
                    return mUIElementCollection.Count;
                }
            }
        }

        #endregion // Private Methods

        #region Private Properties
        /// <summary>
        /// The panel may be the template root of the list itself or the items host inside an
        /// ItemsPresenter; returns null when neither matches.
        /// </summary>
        private RibbonItemList RibbonItemList
        {
            get
            {
                RibbonItemList ribbonItemList = TemplatedParent as RibbonItemList;

                if (ribbonItemList == null)
                {
                    ItemsPresenter itemsPresenter = TemplatedParent as ItemsPresenter;
                    if (itemsPresenter != null)
                    {
                        ribbonItemList = itemsPresenter.TemplatedParent as RibbonItemList;
                    }
                }

                return ribbonItemList;
            }
        }

        private RibbonItemListOverflowPanel RibbonItemListOverflowPanel
        {
            get
            {
                RibbonItemList ribbonItemList = this.RibbonItemList;
                if (ribbonItemList != null)
                {
                    return ribbonItemList.RibbonItemListOverflowPanel;
                }

                return null;
            }
        }

        private RibbonControl RibbonControl
        {
            get
            {
                RibbonItemList ribbonItemList = this.RibbonItemList;
                if (ribbonItemList != null)
                {
                    return ribbonItemList.RibbonControl;
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to Horizontal when no RibbonControl is found, which turns off the overflow
        /// and resize logic in measure.
        /// </summary>
        private Orientation RibbonOrientation
        {
            get
            {
                RibbonControl ribbonControl = this.RibbonControl;
                if (ribbonControl == null)
                {
                    return Orientation.Horizontal;
                }

                return ribbonControl.RibbonOrientation;
            }
        }
        #endregion // Private Properties

        #region Private Fields
        /// <summary>
        /// Kept so ItemsChanged is subscribed only once per panel.
        /// </summary>
        private ItemContainerGenerator mItemUIGenerator;
        private List<UIElement> mGeneratedItemsCollection;
        /// <summary>
        /// Cleared by OnItemsChanged; set only after a successful generation.
        /// </summary>
        private bool mbChildrenGenerated = false;
        private UIElementCollection mUIElementCollection;
        #endregion // Private Fields
    }
}
