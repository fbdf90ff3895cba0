/*
 * Provides a Selector whose items are picked by mouse click or by Space on a focused item. In
 * single mode a pick sets SelectedItem. In multi mode it toggles the item in a SelectedItems
 * collection, whose change events set IsSelected on the matching ListBoxItem containers. Each
 * container gets key and mouse-enter handlers when it is created or recognised. Hovering an item
 * focuses it, so Space then acts on the item under the mouse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class GalleryListControl : Selector
    {

        public static readonly DependencyProperty SelectedItemsProperty =
               DependencyProperty.Register("SelectedItems", typeof(IList), typeof(GalleryListControl),
               new FrameworkPropertyMetadata((IList)null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));


        public GalleryListControl()
        {
            // Mouse positions are hit-tested relative to this element; the field is protected so a
            // subclass can point it elsewhere.
            mHitTestContainer = this;

            SelectedItemCollection collection = new SelectedItemCollection();
            // SelectedItems changes are observed here so the containers' IsSelected follows the
            // collection.
            collection.CollectionChangedEvent += new SelectedItemCollection.CollectionChangedEventHandler(SelectedItemCollectionChanged);
            SetValue(SelectedItemsProperty, collection);
        }

        public IList SelectedItems
        {
            get
            {
                return (IList)GetValue(SelectedItemsProperty);
            }
        }

        public bool IsMultiSelect
        {
            get{return mbMultiSelect;}
            set{mbMultiSelect=value;}
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs args)
        {
            base.OnPreviewMouseLeftButtonDown(args);
            // Remembers the item under the press so the release can confirm it.
            mMouseClickedItem = GetItem(args);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs args)
        {
            base.OnMouseLeftButtonUp(args);
            DependencyObject container = GetItem(args);
            // A pick happens only when press and release land on the same item, so dragging off an
            // item cancels it.
            if (container != null && container == mMouseClickedItem)
            {
                SelectItem(mMouseClickedItem);
            }
        }


        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            bool bContainer = item is ListBoxItem;

            // Items that are already ListBoxItems serve as their own containers and never pass
            // through GetContainerForItemOverride, so their handlers are attached here.
            if (bContainer)
            {
                ListBoxItem container = item as ListBoxItem;
                container.KeyDown -= new KeyEventHandler(ListBoxItemKeyDown);
                container.MouseEnter -= new MouseEventHandler(ListboxItemMouseEnter);
                container.KeyDown += new KeyEventHandler(ListBoxItemKeyDown);
                container.MouseEnter += new MouseEventHandler(ListboxItemMouseEnter);
            }
            return item is ListBoxItem;
        }

        protected virtual void SelectItem(DependencyObject obj)
        {
            // Multi-select toggles membership: clicking item A adds it, and clicking A again
            // removes it.
            if (IsMultiSelect)
            {
                if (SelectedItems.Contains(obj))
                {
                    SelectedItems.Remove(obj);
                }
                else
                {
                    SelectedItems.Add(obj);
                }
            }
            else
            {
                SelectedItem = obj;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            ListBoxItem container = new ListBoxItem();

            container.KeyDown += new KeyEventHandler(ListBoxItemKeyDown);
            container.MouseEnter += new MouseEventHandler(ListboxItemMouseEnter);
            return container;
        }

        protected ListBoxItem GetContainerItem(DependencyObject obj)
        {
            if(obj == null)
            {
                return null;
            }
            ListBoxItem container = obj as ListBoxItem;
            if(container == null)
            {
                container = ContainerFromElement(obj) as ListBoxItem;
            }
            return container;
        }

        protected ListBoxItem GetContainerItem(int index)
        {
            if(!HasItems)
            {
                return null;
            }

            // ContainerFromIndex gives null for items whose container has not been generated.
            return ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }
        /// <summary>
        /// Resolves the hit element to its container and then to the data item. Items that are not
        /// DependencyObjects come back as null, so clicks on them select nothing.
        /// </summary>
        private DependencyObject GetItem(MouseEventArgs args)
        {
            if (mHitTestContainer == null || args == null)
            {
                return null;
            }

            Object obj = mHitTestContainer.InputHitTest(args.GetPosition(mHitTestContainer));
            if (obj != null)
            {
                DependencyObject container = this.ContainerFromElement(obj as DependencyObject);
                if (container != null)
                {
                    Object item = this.ItemContainerGenerator.ItemFromContainer(container);
                    if (item != null)
                    {
                        return item as DependencyObject;
                    }
                }
            }
            return null;
        }


        private void ListBoxItemKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                if (args.Key == Key.Space)
                {
                    Object obj = ItemContainerGenerator.ItemFromContainer(item);
                    DependencyObject depObj = obj as DependencyObject;
                    if (depObj != null)
                    {
                        SelectItem(depObj);
                    }
                }
            }
        }

        private void SelectedItemCollectionChanged(object sender, CollectionChangedEventArgs args)
        {
            // A reset clears IsSelected on every item's container. Otherwise only the single added
            // or removed item is updated.
            if (args.IsReset)
            {
                foreach (object obj in Items)
                {
                    SetSelectedProperty(obj as DependencyObject, false);
                }
            }
            else if (args.ItemAdded != null)
            {
                SetSelectedProperty(args.ItemAdded as DependencyObject, true);
            }
            else if (args.ItemRemoved != null)
            {
                SetSelectedProperty(args.ItemRemoved as DependencyObject, false);
            }
        }

        /// <summary>
        /// Items without a generated container are skipped, so their IsSelected is not set when the
        /// collection changes.
        /// </summary>
        private void SetSelectedProperty(DependencyObject obj, bool bSelect)
        {
            if (obj == null)
            {
                return;
            }
            ListBoxItem container = ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
            if (container == null)
            {
                return;
            }
            container.IsSelected = bSelect;
        }

        private void ListboxItemMouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            // Focusing on hover sends the next Space key to the item under the mouse.
            item.Focus();
        }

        protected UIElement mHitTestContainer;
        private DependencyObject mMouseClickedItem;
        private bool mbMultiSelect;

    }



}
