using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.Private.Windows
{
    internal class SearchResultListBox : ListBox
    {
        #region Fields
        private bool mbIsKeyboardNavigation = false;
        private MenuControl mMenuControl;
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mMenuControl = RibbonUtil.GetAncestor(this, typeof(MenuControl)) as MenuControl;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            ListBoxItem item = new ListBoxItem();
            item.MouseMove += new MouseEventHandler(ListBoxItem_MouseMove);
            item.MouseLeave += new MouseEventHandler(ListBoxItem_MouseLeave);
            this.MouseMove -= new MouseEventHandler(SearchResultListBox_MouseMove);
            this.MouseMove += new MouseEventHandler(SearchResultListBox_MouseMove);

            return item;
        }

        void SearchResultListBox_MouseMove(object sender, MouseEventArgs e)
        {
            mbIsKeyboardNavigation = false;
        }

        void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (!mbIsKeyboardNavigation)
            {
                ListBoxItem lbi = sender as ListBoxItem;
                if (null != lbi)
                {
                    if (!lbi.IsSelected)
                    {
                        lbi.IsSelected = true;
                        Keyboard.Focus(lbi);
                    }
                }
            }
        }

        void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!mbIsKeyboardNavigation)
            {
                ListBoxItem lbi = sender as ListBoxItem;
                if (null != lbi)
                {
                    this.SelectedItem = null;
                    Keyboard.Focus(this);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // HACK: 
            // Stimulate the orignal keyboard navigation mode.
            // For keay page down/page up. We should it to Contained. So the focus won't be moved to other controls for a large list.
            // For keay down/up. We should it to Once. So the focus can be move to outside.
            KeyboardNavigationMode mode = KeyboardNavigation.GetDirectionalNavigation(this);
            if (e.Key == Key.Next || e.Key == Key.Prior)
                KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Contained);

            base.OnKeyDown(e);
            if (e.Key == Key.Next || e.Key == Key.Prior)
                KeyboardNavigation.SetDirectionalNavigation(this, mode);

            // Navigation keys switch to keyboard navigation mode
            if (e.Key == Key.Home || e.Key == Key.End
                || e.Key == Key.Next || e.Key == Key.Prior
                || e.Key == Key.Down || e.Key == Key.Up)
            {
                mbIsKeyboardNavigation = true;
            }

            // OK. We have 4 types of items to scroll (DocumentItem, RibbonCommandItem, ApplicationMenuItem and Label
            // So the selection scrolling & navigation etc is taken care by list scrolling/selection system. 
            // We just need to make the right button fire.
            if (e.Key == Key.Space)
            {
                Button btn = RibbonUtil.GetDescendantByName(ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as ListBoxItem, "mMenuCommandButton") as Button;
                if (null != btn)
                {
                    if (null != mMenuControl)
                        mMenuControl.SearchWorker.CancelSearch();

                    RibbonUtil.ActivateButton(btn);
                }
            }
        }
    }
}
