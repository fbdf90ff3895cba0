/*
 * Drop-down popup for a ribbon item that turns clicks in its list boxes into selections on the
 * owning drop-down button. On Loaded it hooks the preview left-button press of the child, if that
 * is a ListBox, or else of a ListBox named PART_DropDownList, and also of one named
 * PART_DropDownMenuList; Unloaded removes the same hooks. Opening and closing are reported through
 * RibbonPopupServices and then forwarded to the ribbon item when it implements IRibbonPopup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace Autodesk.Windows
{
    /// <summary>
    /// Popup that drops down from the RibbonButtons
    /// </summary>
    internal class RibbonItemPopup : System.Windows.Controls.Primitives.Popup
    {
        static RibbonItemPopup()
        {
            // RibbonItem defaults to null, inherits to elements below the popup, and any change
            // re-runs measure and arrange for the popup and its parent.
            RibbonItemProperty = DependencyProperty.Register("RibbonItem", typeof(RibbonItem), typeof(RibbonItemPopup),
                new FrameworkPropertyMetadata((RibbonItem)null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits));
        }

        public RibbonItemPopup() : base()
        {
            this.Loaded += new RoutedEventHandler(RibbonPopup_Loaded);
            this.Unloaded += new RoutedEventHandler(RibbonItemPopup_Unloaded);
        }

        private void RibbonPopup_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement root = this.Child as FrameworkElement;
            if (root == null) return;

            // Find drop down list, if there is one.
            ListBox listBox = this.Child as ListBox;
            if (listBox == null)
            {
                // The named part is looked up only when the child is not itself a ListBox; the
                // menu list below is looked up in either case.
                listBox = root.FindName("PART_DropDownList") as ListBox;
            }
            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonDown);
            }

            // Find drop down menu list, if there is one.
            ListBox menuListBox = root.FindName("PART_DropDownMenuList") as ListBox;
            if (menuListBox != null)
            {
                menuListBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MenuListBox_PreviewMouseLeftButtonDown);
            }
        }

        private void RibbonItemPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement root = this.Child as FrameworkElement;
            if (root == null) return;

            // Find drop down list, if there is one.
            ListBox listBox = this.Child as ListBox;
            if (listBox == null)
            {
                listBox = root.FindName("PART_DropDownList") as ListBox;
            }
            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonDown);
            }

            // Find drop down menu list, if there is one.
            ListBox menuListBox = root.FindName("PART_DropDownMenuList") as ListBox;
            if (menuListBox != null)
            {
                menuListBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(MenuListBox_PreviewMouseLeftButtonDown);
            }
        }

        public RibbonItem RibbonItem
        {
            get
            {
                return (RibbonItem)this.GetValue(RibbonItemProperty);
            }
            set
            {
                this.SetValue(RibbonItemProperty, value);
            }
        }

        /// <summary>
        /// Runs on the tunnelling preview press, before the list's own click handling.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox list = sender as ListBox;

            if (list == null)
                return;

            object item = this.GetListBoxHitItem(list, e);

            // A press on blank space maps to no item and leaves the popup as it is.
            if (item == null)
                return;

            bool bCloseMenu = false;

            RibbonDropDownButton button = this.RibbonItem as RibbonDropDownButton;
            if (button != null)
            {
                button.Current = item;
                button.ItemSelectedInternal(item);
                // The popup stays open only for a CheckList; any other list style, or a RibbonItem
                // that is not a RibbonDropDownButton, closes it.
                bCloseMenu = button.ListStyle == RibbonDropDownListStyle.CheckList;
            }

            this.IsOpen = bCloseMenu;
        }

        private void MenuListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox list = sender as ListBox;

            if (list == null)
                return;

            object item = this.GetListBoxHitItem(list, e);

            // Let go if user clicked on blank area.
            if (item == null)
                return;

            // Always close menu list.
            this.IsOpen = false;

            // The popup is already closed when the button is told about the menu selection.
            RibbonDropDownButton button = this.RibbonItem as RibbonDropDownButton;
            if (button != null)
            {
                button.MenuItemSelectedInternal(item);
            }
        }

        /// <summary>
        /// Hit-tests the press position in list coordinates, climbs from the hit element to its
        /// item container and maps that container back to its data item; null when nothing or no
        /// container is hit.
        /// </summary>
        private object GetListBoxHitItem(ListBox lb, MouseButtonEventArgs e)
        {
            object item = null;
            Point pt = e.GetPosition(lb);
            DependencyObject dpHit = lb.InputHitTest(pt) as DependencyObject;

            if (dpHit != null)
            {
                DependencyObject dpItem = lb.ContainerFromElement(dpHit);
                if (dpItem != null)
                {
                    object o = lb.ItemContainerGenerator.ItemFromContainer(dpItem);
                    item = o;
                }
            }

            return item;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // The shared popup event is raised before the item's own OnOpened, and OnClosed keeps
            // the same order.
            RibbonPopupServices.FirePopupOpenedEvent(this);

            IRibbonPopup popup = this.GetIRibbonPopup();

            if (popup == null)
            {
                return;
            }

            popup.OnOpened(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            RibbonPopupServices.FirePopupClosedEvent(this);

            IRibbonPopup popup = this.GetIRibbonPopup();

            if (popup == null)
            {
                return;
            }

            popup.OnClosed(e);
        }

        /// <summary>
        /// Uses the RibbonItem property first and falls back to the DataContext; returns null when
        /// neither is a RibbonItem or the item does not implement IRibbonPopup.
        /// </summary>
        private IRibbonPopup GetIRibbonPopup()
        {
            RibbonItem item = this.RibbonItem;

            if (item == null)
            {
                item = this.DataContext as RibbonItem;
            }

            if (item == null)
            {
                return null;
            }

            return item as IRibbonPopup;
        }

        public static readonly DependencyProperty RibbonItemProperty;
    }
}
