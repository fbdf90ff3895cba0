/*
 * Pages the children of contentStack, showing ItemsPerPage of them at a time and collapsing the
 * rest. The previous and next click handlers move currentPage within bounds and call Update.
 * Update sets each child's visibility and enables or disables the pager buttons. initView goes
 * back to the first page. The control also keeps the StackPanel passed to its constructor and can
 * look two levels up its parent chain for an Expander.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Windows;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Interaction logic for CategoryExpander.xaml
    /// </summary>

    [PrivateUseOnly]
    public partial class CategoryExpander : UserControl
    {
        /// <summary>
        /// Values outside 1 to 20 are ignored without error. An accepted value repaginates at once
        /// but does not reset currentPage.
        /// </summary>
        internal Int32 ItemsPerPage
        {
            get
            {
                return mItemsPerPage;
            }

            set
            {
                if ((value > 0) && (value <= 20))
                {
                    mItemsPerPage = value;
                    Update();
                }
            }
        }

        public StackPanel _Parent
        {
            get
            {
                return mParent;
            }
        }

        private int currentPage = 0;
       
        private int mItemsPerPage = 5;
        private StackPanel mParent;

        public CategoryExpander(StackPanel parent)
        {
            InitializeComponent();
            mParent = parent;
        }

        private void clickPrev(object sender, RoutedEventArgs e)
        {
            if (currentPage <= 0)
            {
                return;
            }
            --currentPage;
            Update();
        }

        private void clickNext(object sender, RoutedEventArgs e)
        {
            // Next does nothing when the current page already reaches the last child. With 5 per
            // page and 10 children, page 1 gives last = 10, which is not below Count, so there is
            // no page 2.
            int first = currentPage * mItemsPerPage;
            int last = first + mItemsPerPage;
            if (last >= contentStack.Children.Count)
            {
                return;
            }
            ++currentPage;
            Update();
        }

        private void OnCategoryHeaderClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;  //Do not bubble this event, so the Expander will not be collapsed.
        }

        public void initView()
        {
            currentPage = 0;
            Update();
        }

        /// <summary>
        /// shows the items for the current page
        /// </summary>

        private void Update()
        {
            // With 5 per page, page 2 shows children 10 to 14, and everything below 10 or from 15
            // up is collapsed. Each loop also checks Count, so a short last page stays in range.
            int first_ = currentPage * mItemsPerPage;
            int last_  = first_ + mItemsPerPage;

            for (int i = 0; i < first_ && i < contentStack.Children.Count; i++)
            {
                contentStack.Children[i].Visibility = Visibility.Collapsed;
            }
            for (int i = first_; i < last_ && i < contentStack.Children.Count; i++)
            {
                contentStack.Children[i].Visibility = Visibility.Visible;
            }
            for (int i = last_; i < contentStack.Children.Count; i++)
            {
                contentStack.Children[i].Visibility = Visibility.Collapsed;
            }

            /// set pager buttons

            if (btnPrev == null)
            {
                // Returning here also skips the btnNext update below.
                return;
            }

            if (currentPage <= 0)
            {
                btnPrev.IsEnabled = false;
            }
            else
            {
                btnPrev.IsEnabled = true;
            }

            if (btnNext == null)
            {
                return;
            }

            // This uses the same end test as clickNext, so the Next button is enabled exactly when
            // a click would advance.
            if (last_ >= contentStack.Children.Count)
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }

            return;
        }

        internal Expander getGroupExpander()
        {
            // An Expander is returned only when this control sits directly in a StackPanel whose
            // own parent is an Expander. Any other layout gives null.
            UIElement parent = this.Parent as UIElement;
            if (parent is StackPanel)
            {
                UIElement grandParent = (parent as StackPanel).Parent as UIElement;
                if (grandParent is Expander)
                {
                    return grandParent as Expander;
                }
            }

            return null;
        }
    }
}
