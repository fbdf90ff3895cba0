/*
 * Describes one hit from a menu search: header, text, location and the menu item it came from.
 * Three Visibility values record whether the command, the tag or the tooltip matched. The submenu
 * flag, icon and enabled state are read from the menu item on each access, so they need MenuItem
 * to be non-null.
 */
namespace Autodesk.Windows
{
    class SearchResult
    {
        private string msHeader;
        private string msText;
        private string msLocation;
        private System.Windows.Visibility mMatchCommand;
        private System.Windows.Visibility mMatchTag;
        private System.Windows.Visibility mMatchToolTip;
        private MenuBrowserMenuItem mMenuItem;
        /// <summary>
        /// Strings and menu item stay null, and the three match fields keep Visibility's default,
        /// Visible, because that enum value is zero.
        /// </summary>
        public SearchResult() { }

        public SearchResult(string sHeader, string sText, string sLocation, MenuBrowserMenuItem menuItem) 
        {
            msHeader = sHeader;
            msText = sText;
            msLocation = sLocation;
            // Without match flags, all three markers start Collapsed, which hides them and takes
            // no layout space.
            mMatchCommand = System.Windows.Visibility.Collapsed;
            mMatchTag = System.Windows.Visibility.Collapsed;
            mMatchToolTip = System.Windows.Visibility.Collapsed;
            mMenuItem = menuItem;
        }

        public SearchResult(string sHeader, string sText, string sLocation, MenuBrowserMenuItem menuItem, bool bMatchCommand, bool bMatchTag, bool bMatchToolTip)
        {
            msHeader = sHeader;
            msText = sText;
            msLocation = sLocation;
            // Each flag maps true to Visible and false to Collapsed.
            mMatchCommand = bMatchCommand ? System.Windows.Visibility.Visible:System.Windows.Visibility.Collapsed;
            mMatchTag = bMatchTag ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            mMatchToolTip = bMatchToolTip ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            mMenuItem = menuItem;
        }

        /// <summary>
        /// Copies field by field, so both results refer to the same menu item; oldSR must not be
        /// null.
        /// </summary>
        public SearchResult(SearchResult oldSR)
        {
            msHeader = oldSR.msHeader;
            msText = oldSR.msText;
            msLocation = oldSR.msLocation;
            mMatchCommand = oldSR.mMatchCommand;
            mMatchTag = oldSR.mMatchTag;
            mMatchToolTip = oldSR.mMatchToolTip;
            mMenuItem = oldSR.mMenuItem;
        }
        public string Header { get { return msHeader;} set { msHeader = value; } }
        public string Text { get { return msText; } set { msText = value; } }
        public string Location { get { return msLocation; } set { msLocation = value; } }
        public System.Windows.Visibility MatchCommand { get { return mMatchCommand; } set { mMatchCommand = value; } }
        public System.Windows.Visibility MatchTag { get { return mMatchTag; } set { mMatchTag = value; } }
        public System.Windows.Visibility MatchToolTip { get { return mMatchToolTip; } set { mMatchToolTip = value; } }
        public MenuBrowserMenuItem MenuItem { get { return mMenuItem; } set { mMenuItem = value; } }

        // Additional info for the search return list
        public bool IsSubmenuLink { get { return mMenuItem.HasItems; } }    // Does this search result display a submenu icon
        public object Icon { get { return mMenuItem.LazyIcon; } }           // Icon object of this item
        public bool IsEnabled { get { return mMenuItem.IsEnabled; } }   // Is this menu item enabled or disabled?
    }
}
