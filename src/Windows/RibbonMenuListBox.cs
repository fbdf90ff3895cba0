/*
 * List box that raises the Click event of the first newly selected item when that item is a
 * MenuItem, so choosing an entry acts like clicking it; other items and deselections do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.Windows
{
    internal class RibbonMenuListBox : ListBox
    {
        public RibbonMenuListBox() : base()
        {
            this.SelectionChanged += new SelectionChangedEventHandler(RibbonMenuListBox_SelectionChanged);
        }

        private void RibbonMenuListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                MenuItem menuItem = e.AddedItems[0] as MenuItem;

                if (menuItem != null)
                {
                    RoutedEventArgs eventArgs = new RoutedEventArgs(MenuItem.ClickEvent);
                    menuItem.RaiseEvent(eventArgs);
                }
            }
        }
    }
}
