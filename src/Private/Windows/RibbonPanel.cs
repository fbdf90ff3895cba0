/*
 * Lays out a ribbon's tab headers in one stacked line and moves the headers that don't fit into a
 * separate overflow list. RibbonTabListPanel generates item containers from the owning
 * RibbonTabList's generator and keeps them in GeneratedItemsCollection. On each measure it re-adds
 * all of them to its own element collection and measures them. It then strips trailing ones,
 * flagging each as an overflow item, until the rest fit. RibbonTabListOverflowPanel, during its
 * own measure, rebuilds its children from that shared generated list by picking the flagged,
 * non-separator elements, and stacks them. Both panels reach each other through the RibbonTabList
 * found via the templated parent, and both arrange children edge to edge at their desired sizes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Items-hosting stack panel that uses its own element collection instead of the usual
    /// children, so measuring can drop overflowing containers from its visual children while the
    /// generated list keeps them all.
    /// </summary>
    internal class RibbonTabListPanel : StackPanel
    {
        /// <summary>
        /// Measures every container without a limit along the stacking axis, then, if the sum
        /// exceeds the constraint, removes containers from the end until it fits. Example,
        /// horizontal with 200 available and widths 80, 80, 80: the total is 240, removing the last
        /// gives 160, so two stay, one is flagged and the returned width is 160.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            bool isHorizontal = (Orientation == Orientation.Horizontal);

            // Generation runs only when nothing has been generated yet or the items changed;
            // otherwise the cached containers are reused.
            GenerateItems();

            double dblConstraint;

            if (IsItemsHost)
            {
                // Reset the contents of the list overflow panel
                RibbonTabListOverflowPanel panel = RibbonTabListOverflowPanel;

                if (panel != null)
                {
                    // The overflow panel must release these elements first, because a visual can
                    // have only one parent and they are about to be re-added here.
                    panel.Children.Clear();
                }

                // Add the generated item elements now, even though they may not actually fit, because we are calculating which ones to overflow
                for (int i = 0; i < mGeneratedItemsCollection.Count; i++)
                {
                    UIElement element = mGeneratedItemsCollection[i];

                    // Earlier passes only ever remove trailing elements, so appending the missing
                    // ones in generated order restores the original sequence.
                    if (mUIElementCollection.IndexOf(element) < 0)
                    {
                        mUIElementCollection.Add(element);
                    }

                    // Clear possible overflow value from prior pass
                    RibbonTabList.SetIsOverflowItem(element, false);
                }
            }

            UIElementCollection children = mUIElementCollection;

            // Measure children and get total desired size
            Size desiredSize = new Size();

            // Infinite space along the stacking axis lets each child report its full natural
            // length, which the overflow check below compares against the real constraint.
            Size availableSize = constraint;
            if (isHorizontal)
            {
                availableSize.Width = Double.PositiveInfinity;
            }
            else
            {
                availableSize.Height = Double.PositiveInfinity;
            }
            dblConstraint = isHorizontal ? constraint.Width : constraint.Height;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                //measure each child using available size
                child.Measure(availableSize);
                Size childDesiredSize = child.DesiredSize;

                if (isHorizontal)
                {
                    desiredSize.Width += childDesiredSize.Width;
                    desiredSize.Height = Math.Max(desiredSize.Height, childDesiredSize.Height);
                }
                else
                {
                    desiredSize.Width = Math.Max(desiredSize.Width, childDesiredSize.Width);
                    desiredSize.Height += childDesiredSize.Height;
                }
            }

            double dblDimension = isHorizontal ? desiredSize.Width : desiredSize.Height;

            // An infinite constraint never passes this test, so nothing overflows in that case.
            if (dblDimension > dblConstraint)
            {
                // Remove as many items as we can until they all fit in the remaining space
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    UIElement child = children[i];

                    dblDimension -= isHorizontal ? child.DesiredSize.Width : child.DesiredSize.Height;

                    RibbonTabList.SetIsOverflowItem(child, true);
                    // Removing the element detaches it from this panel's visual children, so the
                    // overflow panel can take it.
                    children.Remove(child);

                    if (dblDimension <= dblConstraint)
                    {
                        break;
                    }
                }

                // Prevent the dblDimension from going negative.
                dblDimension = Math.Max(dblDimension, 0.0);

                if (isHorizontal)
                {
                    desiredSize.Width = dblDimension;
                }
                else
                {
                    desiredSize.Height = dblDimension;
                }
            }

            // Allow the RibbonTabList to make note if overflow is required.
            RibbonTabList list = RibbonTabList;

            if (list != null)
            {
                // Any item without a container left in this panel counts as overflow; for example,
                // three items with two children remaining sets the flag to true.
                list.SetValue(RibbonTabList.HasOverflowItemsPropertyKey, list.Items.Count > children.Count);
            }

            return desiredSize;
        }

        /// <summary>
        /// Places children one after another at their desired length along the stacking axis, each
        /// stretched across at least the full cross size. Example, horizontal with widths 60 and
        /// 90: the first goes at X 0 with width 60, the second at X 60 with width 90. Overflowed
        /// elements are no longer in the collection, so they get no slot here.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = mUIElementCollection;
            bool isHorizontal = (Orientation == Orientation.Horizontal);
            Rect rcChild = new Rect(arrangeSize);

            double dblPreviousDimension = 0.0;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                if (isHorizontal)
                {
                    // dblPreviousDimension holds the prior child's length, so each rectangle
                    // starts where the previous one ended.
                    rcChild.X += dblPreviousDimension;
                    dblPreviousDimension = child.DesiredSize.Width;
                    rcChild.Width = dblPreviousDimension;
                    rcChild.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                }
                else
                {
                    rcChild.Y += dblPreviousDimension;
                    dblPreviousDimension = child.DesiredSize.Height;
                    rcChild.Height = dblPreviousDimension;
                    rcChild.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                }

                child.Arrange(rcChild);
            }

            return arrangeSize;
        }

        /// <summary>
        /// Builds a container for every item through the list's generator and fills the cached
        /// generated list and the panel's element collection in the same order. When the panel is
        /// not an items host or has no owning list, it uses the logical children instead.
        /// mbChildrenGenerated stays false on that path, so the assignment repeats on every call.
        /// </summary>
        private void GenerateItems()
        {
            // If children have already been generated, just return
            if (mbChildrenGenerated)
            {
                return;
            }

            RibbonTabList list = RibbonTabList;

            // If the owner is an items host, we have to generate and manage child item elements
            if (IsItemsHost && list != null)
            {
                // ItemUIGenerator is a private property on ItemsControl so we have to use the next best thing
                if (mItemUIGenerator == null)
                {
                    // The generator and its ItemsChanged handler are set up once and kept;
                    // repeating this would subscribe the handler again.
                    mItemUIGenerator = ((IItemContainerGenerator)list.ItemContainerGenerator).GetItemContainerGeneratorForPanel(this);
                    mItemUIGenerator.ItemsChanged += OnItemsChanged;
                }

                // Containers from any earlier pass are discarded before generating, so the two
                // collections below start empty and stay in step.
                IItemContainerGenerator generator = mItemUIGenerator;

                // Remove any items previously generated
                generator.RemoveAll();

                // Create new uielementcollection
                if (mUIElementCollection == null)
                {
                    mUIElementCollection = CreateUIElementCollection(null);
                }
                else
                {
                    mUIElementCollection.Clear();
                }

                // Create an collection containing the generated children that will be added and measured later
                GeneratedItemsCollection.Clear();

                // Also reset the overflow panel
                RibbonTabListOverflowPanel panel = RibbonTabListOverflowPanel;
                if (panel != null)
                {
                    panel.Children.Clear();
                }

                // Start generation pass
                using (generator.StartAt(new GeneratorPosition(-1, 0), GeneratorDirection.Forward))
                {
                    // Position (-1, 0) with Forward starts before the first item, so GenerateNext
                    // yields a container for each item in order until it returns null.
                    UIElement element;

                    while ((element = generator.GenerateNext() as UIElement) != null)
                    {
                        mGeneratedItemsCollection.Add(element);
                        mUIElementCollection.Add(element);

                        // Clear possible overflow value from prior pass
                        RibbonTabList.SetIsOverflowItem(element, false);

                        generator.PrepareItemContainer(element);
                    }
                }

                // Mark that we've generated and all is well
                mbChildrenGenerated = true;
            }
            else
            {
                // Not an owner? Just assign the logicaltree children as the collection to measure and arrange
                mUIElementCollection = InternalChildren;
            }
        }

        /// <summary>
        /// Created lazily with room for five; the overflow panel reads this same list to find
        /// flagged elements.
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
        /// Triggers generation on first access, so callers get a collection even before the first
        /// measure.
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

        /// <summary>
        /// Every collection change action discards and regenerates all containers rather than
        /// patching them, then requests a new measure so overflow is worked out again.
        /// </summary>
        private void OnItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    mbChildrenGenerated = false;
                    GenerateItems();
                    break;
            }

            InvalidateMeasure();
        }

        /// <summary>
        /// Once the panel's own element collection exists, visual children come from it, so
        /// overflowed elements removed from it are no longer visited; before that, the base panel's
        /// children are used.
        /// </summary>
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if ((index < 0) || (index >= VisualChildrenCount))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (mUIElementCollection == null)
            {
                return base.GetVisualChild(index);
            }
            
            return mUIElementCollection[index];
        }

        /// <summary>
        /// Must agree with GetVisualChild, which checks its index against this count.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (mUIElementCollection == null)
                {
                    return base.VisualChildrenCount;
                }

                return mUIElementCollection.Count;
            }
        }

        /// <summary>
        /// The list may template this panel directly or host it inside an ItemsPresenter; both
        /// cases are tried, and null is returned when neither parent is a RibbonTabList.
        /// </summary>
        private RibbonTabList RibbonTabList
        {
            get
            {
                RibbonTabList list = TemplatedParent as RibbonTabList;

                if (list == null)
                {
                    ItemsPresenter itemsPresenter = TemplatedParent as ItemsPresenter;

                    if (itemsPresenter != null)
                    {
                        list = itemsPresenter.TemplatedParent as RibbonTabList;
                    }
                }
                return list;
            }
        }

        private RibbonTabListOverflowPanel RibbonTabListOverflowPanel
        {
            get
            {
                RibbonTabList list = RibbonTabList;

                if (list != null)
                {
                    return list.RibbonTabListOverflowPanel;
                }

                return null;
            }
        }

        private bool mbChildrenGenerated;
        private List<UIElement> mGeneratedItemsCollection;
        private ItemContainerGenerator mItemUIGenerator;
        private UIElementCollection mUIElementCollection;
    }

    /// <summary>
    /// Stacks the elements that the tab list panel flagged as overflow, taking them from the shared
    /// generated list rather than generating containers of its own.
    /// </summary>
    internal class RibbonTabListOverflowPanel : StackPanel
    {
        protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            // When templated, no logical parent is passed, so adding elements here changes only
            // the visual tree and leaves their logical parent as it was.
            return new UIElementCollection(this, TemplatedParent == null ? logicalParent : null);
        }

        /// <summary>
        /// Rebuilds its children on every measure from the current overflow flags; flags set by the
        /// tab list panel after this runs are picked up only on this panel's next measure.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = Children;

            RibbonTabList list = RibbonTabList;
            if (list != null)
            {
                RibbonTabListPanel tabListPanel = list.RibbonTabListPanel;
                if (tabListPanel != null)
                {
                    children.Clear();

                    List<UIElement> listChildren = tabListPanel.GeneratedItemsCollection;
                    for (int i = 0; i < listChildren.Count; i++)
                    {
                        UIElement element = listChildren[i];

                        // Separators can be flagged like any other element but are never shown in
                        // the overflow list.
                        if ((element != null) && (RibbonTabList.GetIsOverflowItem(element) && !(element is Separator)))
                        {
                            children.Add(element);
                        }
                    }
                }
            }

            // Measure stacks children vertically whatever the Orientation: the widest child sets
            // the width and the heights add up. Example, heights 20 and 24 with widths 100 and 80
            // give 100 by 44.
            Size desiredSize = new Size();

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];
                child.Measure(constraint);
                Size childSize = child.DesiredSize;
                desiredSize.Width = Math.Max(desiredSize.Width, childSize.Width);
                desiredSize.Height += childSize.Height;
            }

            return desiredSize;
        }

        /// <summary>
        /// Uses the same edge-to-edge placement as the tab list panel, here over this panel's own
        /// Children.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = Children;
            bool isHorizontal = (Orientation == Orientation.Horizontal);
            Rect rcChild = new Rect(arrangeSize);

            double dblPreviousDimension = 0.0;
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                if (isHorizontal)
                {
                    rcChild.X += dblPreviousDimension;
                    dblPreviousDimension = child.DesiredSize.Width;
                    rcChild.Width = dblPreviousDimension;
                    rcChild.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                }
                else
                {
                    rcChild.Y += dblPreviousDimension;
                    dblPreviousDimension = child.DesiredSize.Height;
                    rcChild.Height = dblPreviousDimension;
                    rcChild.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                }

                child.Arrange(rcChild);
            }

            return arrangeSize;
        }

        /// <summary>
        /// Only a direct templated parent is recognized here, unlike the tab list panel, which also
        /// looks through an ItemsPresenter.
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
                RibbonTabList list = RibbonTabList;

                if (list != null)
                {
                    return list.RibbonTabListPanel;
                }

                return null;
            }
        }
    }
}
