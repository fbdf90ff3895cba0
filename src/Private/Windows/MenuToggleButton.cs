/*
 * Shows a context menu under a toggle button, built from the RibbonListButton in its DataContext.
 * The menu object is created once in the constructor. Its entries are discarded and rebuilt from
 * the source's ribbon items on every opening, recursing into nested ribbon menu items. On closing,
 * the checked state of each checkable leaf entry is copied back to its ribbon command item before
 * the source is told the dropdown closed. When the source is a synchronized RibbonMenuButton,
 * clicking a leaf entry makes its command item the source's current item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Toggle button that is used to dropdown a menu like the title bar dropdown bar
    /// List like buttons can optionally use this type of control to display the dropdown
    /// </summary>
    #region MenuToggleButton
    internal class MenuToggleButton : ToggleButton
    {
        #region Constructor
        /// <summary>
        /// Constructor of the Menu Toggle Button control
        /// </summary>
        public MenuToggleButton()
        {
            // Menu is an inheriting dependency property, so elements below this button can read
            // the same menu. Bottom placement against this button opens the menu directly
            // underneath it.
            Menu = new ContextMenu();
            Menu.Placement = PlacementMode.Bottom;
            Menu.PlacementTarget = this;
            Menu.Opened += new RoutedEventHandler(Menu_Opened);
            Menu.Closed += new RoutedEventHandler(Menu_Closed);
        }
        #endregion
        #region Event Handlers
        private void Menu_Opened(object sender, RoutedEventArgs e)
        {
            // Without a RibbonListButton source, the menu opens with whatever entries it already
            // holds and no opened event is fired.
            if (this.Source != null)
            {
                RibbonListButton bounded_menus = this.DataContext as RibbonListButton;
                if (bounded_menus != null)
                    bounded_menus.FireDropDownOpened();

                // Recreate the menu entries on each openning
                // Because user can change the drop down items dynamically
                Menu.Items.Clear();
                // Clearing first keeps entries from piling up across openings. Each new entry's
                // Tag holds the ribbon item it was built from.
                CreateMenuItem(this.Source.Items, this.Menu.Items);
            }
        }

        private void Menu_Closed(object sender, RoutedEventArgs e)
        {
            if (Menu != null && Menu.Items != null)
            {
                // Checked states are written back before FireDropDownClosed, so the source's
                // listeners already see the updated IsChecked values.
                UpdateMenuItems(Menu.Items);
                RibbonListButton bounded_menus = this.DataContext as RibbonListButton;
                if (bounded_menus != null)
                    bounded_menus.FireDropDownClosed();
            }
        }
        /// <summary>
        /// Entries that have children are treated as submenus and only walked. Separators are
        /// skipped because they are not MenuItems. A value is copied only when both the menu entry
        /// and its command item are checkable.
        /// </summary>
        private void UpdateMenuItems(ItemCollection items)
        {
            if (items != null && items.Count > 0)
            {
                foreach (object entry in items)
                {
                    MenuItem menu_item = entry as MenuItem;
                    if (menu_item != null)
                    {
                        if (menu_item.Items.Count > 0)
                        {
                            UpdateMenuItems(menu_item.Items);
                        }
                        else
                        {
                            if (menu_item.IsCheckable)
                            {
                                RibbonCommandItem cmd_item = menu_item.Tag as RibbonCommandItem;
                                if (cmd_item != null)
                                {
                                    if (cmd_item.IsCheckable)
                                        cmd_item.IsChecked = menu_item.IsChecked;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Dependency property for the Menu popup
        /// </summary>
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(MenuToggleButton),
                new FrameworkPropertyMetadata((ContextMenu)null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets or sets the Menu popup
        /// </summary>
        public ContextMenu Menu
        {
            get { return (ContextMenu)GetValue(MenuProperty); }
            // The setter is private, so only the constructor assigns the menu, and its Opened and
            // Closed handlers stay attached.
            private set { SetValue(MenuProperty, value); }
        }
        #endregion
        #region Helper Methods
        private object CreateMenuItem(RibbonItem item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item", "item cannot be null");
            }

            // Initialize runs before any property is read, so every value copied below comes from
            // the initialized item. A RibbonSeparator becomes a WPF separator with no Tag, which
            // UpdateMenuItems passes over.
            item.Initialize();
            if (item is RibbonSeparator)
            {
                return new System.Windows.Controls.Separator();
            }
            else
            {
                MenuItem e = new MenuItem();
                // The Tag links the entry back to its ribbon item for write-back and clicks. The
                // header uses Name when it is non-empty and Text otherwise; for example, Name ""
                // and Text "Copy" give the header "Copy".
                e.Tag = item;        
                // Set the content and the icon of menu item
                e.Header = string.IsNullOrEmpty(item.Name) ? item.Text : item.Name;
                Image image = new Image();
                // A disabled item's icon takes its opacity from the shared DisabledImageOpacity
                // resource; an enabled item keeps the image's default opacity of 1.
                if( !item.IsEnabled )
                    image.Opacity = (double)ComponentManager.GetGenericResourceStrict(
                        "DisabledImageOpacity");
                image.Source = item.Image;
                e.Icon = image;
                e.IsEnabled = item.IsEnabled;
                // The tooltip is built only when the item enables tooltips, and it gets its
                // content through the item's ToolTipResolver.
                if (item.IsToolTipEnabled)
                {
                    Autodesk.Internal.Windows.ToolTip toolTip = new Autodesk.Internal.Windows.ToolTip();
                    toolTip.ContentSource = item.ToolTipResolver;
                    toolTip.IsHelpEnabled = true;
                    e.ToolTip = toolTip;
                }
                // Attach the style
                e.Style = (Style)ComponentManager.GetGenericResourceStrict("MenuItemStyle");
                // Update the visibility
                if (item.IsVisible)
                    e.Visibility = Visibility.Visible;
                else
                    e.Visibility = Visibility.Collapsed;
                // Command items run through the shared InternalCommands.GenericCommand, with the
                // command item as the parameter, so entries need no handler of their own to
                // execute.
                RibbonCommandItem command_item = item as RibbonCommandItem;
                if (command_item != null)
                {
                    e.IsCheckable = command_item.IsCheckable;
                    e.IsChecked = command_item.IsChecked;
                    e.Command = InternalCommands.GenericCommand;
                    e.CommandParameter = command_item;
                }
                RibbonMenuItem menu_item = item as RibbonMenuItem;
                // Ribbon menu items with children become submenus. Only leaves can get the click
                // handler below, so choosing a submenu header never changes the current item.
                if(menu_item != null && menu_item.Items.Count > 0)
                {
                    CreateMenuItem(menu_item.Items, e.Items);
                }
                else
                {
                    // This is a very special case in an inner menu of a type menu button
                    if (Source is RibbonMenuButton &&
                        (Source as RibbonMenuButton).IsSynchronizedWithCurrentItem)
                    {
                        e.Click += new RoutedEventHandler(MenuItem_Click);
                    }
                }

                return e;
            }
        }

        private void CreateMenuItem(RibbonItemCollection items, ItemCollection menuItems)
        {
            object menu_item;
            // Entries are added in collection order. A null ribbon item makes the single-item
            // overload throw ArgumentNullException, which stops the rest of the build.
            foreach (RibbonItem item in items)
            {
                menu_item = CreateMenuItem(item);
                if (menu_item != null)
                {
                    menuItems.Add(menu_item);
                }
            }
        }

        /// <summary>
        /// Special case only for the menu button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Strip down to the first level, ignoring the inner one
            if (Source is RibbonMenuButton &&
                (Source as RibbonMenuButton).IsSynchronizedWithCurrentItem)
            {
                // This is the menu entry
                MenuItem item = sender as MenuItem;
                // The synchronized check is repeated at click time. The entry's Tag must be a
                // RibbonCommandItem for it to become Source.Current.
                if (item != null)
                {
                    RibbonCommandItem selected_item = item.Tag as RibbonCommandItem;
                    if (selected_item != null)
                    {
                        Source.Current = selected_item;
                    }
                }
            }           
        }

        /// <summary>
        /// Gets the menu button instance embed
        /// </summary>
        private RibbonListButton Source
        {
            get
            {
                // Read from DataContext on every access, so it is null whenever DataContext is not
                // a RibbonListButton.
                return DataContext as RibbonListButton;
            }
        }
        #endregion
    }
    #endregion//MenuToggleButton
}
