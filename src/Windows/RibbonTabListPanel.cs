/*
 * A stack panel that generates tab containers from the owning RibbonTabList's
 * ItemContainerGenerator. It keeps all of them in GeneratedItemsCollection and the shown subset in
 * a private collection that also supplies its visual children. Each measure restores every tab,
 * measures them at unlimited width, and drops trailing tabs into overflow until the sum fits. It
 * then records on the owner whether any tab was dropped. Items changes regenerate every container
 * and invalidate measure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace Autodesk.Windows
{
    internal class RibbonTabListPanel : StackPanel
    {
        #region Public Properties
        /// <summary>
        /// All containers from the latest generation in item order, including overflowed ones; read
        /// by RibbonTabListOverflowPanel.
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
        /// The first access triggers generation; the result is never null afterwards.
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
        #endregion // Public Methods

        #region Protected Properties
        #endregion // Protected Properties
        #region Protected Methods
        /// <summary>
        /// Unlike the item panel, this always applies overflow: there is no orientation check, no
        /// resizable items, no reserved button width and no stopping item.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            GenerateItems();

            if (IsItemsHost)
            {
                // Refresh our children collection
                mUIElementCollection.Clear();

                RibbonTabListOverflowPanel overflowPanel = RibbonTabListOverflowPanel;
                if (overflowPanel != null)
                {
                    overflowPanel.Children.Clear();
                }

                for (int i = 0; i < mGeneratedItemsCollection.Count; i++)
                {
                    UIElement currentItem = mGeneratedItemsCollection[i];

                    mUIElementCollection.Add(currentItem);

                    // Changing this value actually triggers measure/arrange
                    // That's why we first remove all the items from our internal children collection
                    RibbonTabList.SetIsOverflowItem(currentItem, false);
                }
            }

            UIElementCollection children = mUIElementCollection;
            Size desiredSize = new Size();
            Size minimalSize = constraint;
            // Tabs are measured at unlimited width to get their natural width.
            minimalSize.Width = double.PositiveInfinity;

            double maxWidth = constraint.Width;

            // Measure all children at max size and sum desired sizes
            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];

                child.Measure(minimalSize);

                Size cachedChildSize = child.DesiredSize;

                desiredSize.Width += cachedChildSize.Width;
                desiredSize.Height = Math.Max(desiredSize.Height, cachedChildSize.Height);
            }

            double size = desiredSize.Width;
            // Example: maxWidth 250, tabs 100, 90 and 80 sum to 270; removing the last leaves 190
            // ≤ 250, so one tab overflows. With an infinite constraint this never runs.
            if (size > maxWidth)
            {
                // Calculate the overflow sequence
                for (int i = (children.Count - 1); i >= 0; i--)
                {
                    UIElement currentChild = children[i];

                    size -= currentChild.DesiredSize.Width;

                    RibbonTabList.SetIsOverflowItem(currentChild, true);
                    children.Remove(currentChild);

                    // Break as soon as size is <= available
                    if (size <= maxWidth)
                    {
                        break;
                    }
                }

                // Desired width is the width of the tabs still shown, clamped at zero.
                size = Math.Max(size, 0);
                desiredSize.Width = size;
            }

            RibbonTabList tabList = RibbonTabList;
            if (tabList != null)
            {
                // True when fewer containers remain than the owner has items.
                tabList.SetValue(RibbonTabList.HasOverflowItemsPropertyKey, (tabList.Items.Count > children.Count));
            }

            return desiredSize;
        }

        /// <summary>
        /// Lays out the shown tabs in sequence along Orientation, each at its desired extent.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = mUIElementCollection;
            bool isHorizontal = (this.Orientation == Orientation.Horizontal);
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

        #region Private Properties
        /// <summary>
        /// Accepts the list as template root or through an ItemsPresenter; null otherwise.
        /// </summary>
        private RibbonTabList RibbonTabList
        {
            get
            {
                RibbonTabList ribbonTabList = TemplatedParent as RibbonTabList;

                if (ribbonTabList == null)
                {
                    ItemsPresenter itemsPresenter = TemplatedParent as ItemsPresenter;
                    if (itemsPresenter != null)
                    {
                        ribbonTabList = itemsPresenter.TemplatedParent as RibbonTabList;
                    }
                }

                return ribbonTabList;
            }
        }

        private RibbonTabListOverflowPanel RibbonTabListOverflowPanel
        {
            get
            {
                RibbonTabList ribbonTabList = this.RibbonTabList;
                if (ribbonTabList != null)
                {
                    return ribbonTabList.RibbonTabListOverflowPanel;
                }

                return null;
            }
        }

        #endregion // Private Properties
        #region Private Methods
        /// <summary>
        /// Full regeneration guarded by the generated flag. It discards existing containers, clears
        /// both lists and the overflow panel, then creates, adds, unflags and prepares a container
        /// for every item. Without a tab list, or when not an items host, it falls back to
        /// InternalChildren.
        /// </summary>
        private void GenerateItems()
        {
            if (mbChildrenGenerated)
            {
                return;
            }

            RibbonTabList ribbonTabList = RibbonTabList;

            if ((IsItemsHost == true) && (null != ribbonTabList))
            {
                if (mItemUIGenerator == null)
                {
                    // Fetched and subscribed once per panel.
                    mItemUIGenerator = ((System.Windows.Controls.Primitives.IItemContainerGenerator)ribbonTabList.ItemContainerGenerator).GetItemContainerGeneratorForPanel(this);
                    mItemUIGenerator.ItemsChanged += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(OnItemsChanged);
                }

                System.Windows.Controls.Primitives.IItemContainerGenerator pItemUIGenerator = mItemUIGenerator;

                pItemUIGenerator.RemoveAll();

                if (mUIElementCollection == null)
                {
                    mUIElementCollection = CreateUIElementCollection(null);
                }
                else
                {
                    mUIElementCollection.Clear();
                }

                GeneratedItemsCollection.Clear();

                // Get a reference to the currently setup owner
                // this reference is needed in case this is generated before being attached to a visual tree (ie. during loading)
                RibbonTabListOverflowPanel overflowPanel = RibbonTabListOverflowPanel;
                if (overflowPanel != null)
                {
                    overflowPanel.Children.Clear();
                }

                // Starts before the first item and runs forward to the last.
                using (pItemUIGenerator.StartAt(new System.Windows.Controls.Primitives.GeneratorPosition(-1, 0), System.Windows.Controls.Primitives.GeneratorDirection.Forward))
                {
                    UIElement pCurrentChild;
                    while ((pCurrentChild = pItemUIGenerator.GenerateNext() as UIElement) != null)
                    {
                        mGeneratedItemsCollection.Add(pCurrentChild);

                        mUIElementCollection.Add(pCurrentChild);

                        // Initializing those value here will not trigger Measure/Arrange (it's too early)
                        RibbonTabList.SetIsOverflowItem(pCurrentChild, false);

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
        /// Every action forces a full regeneration and a new measure.
        /// </summary>
        private void OnItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs args)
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
        /// Visual children come from the private collection once it exists, so overflowed tabs are
        /// not children of this panel.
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

        #region Private Fields
        private ItemContainerGenerator mItemUIGenerator;
        private List<UIElement> mGeneratedItemsCollection;
        private bool mbChildrenGenerated = false;
        private UIElementCollection mUIElementCollection;
        #endregion // Private Fields
    }
}
