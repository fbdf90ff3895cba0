/*
 * Holds the top-level menu of a menu browser, with three footer submenus that list recent files,
 * opened files and recent actions, and runs text searches over the menu tree. Lookups by ID,
 * macro, name or action path walk Items recursively through MenuBrowserMenuItem. They ask
 * CommandTarget to populate lazy-loaded nodes first, so CommandTarget must be set before those
 * calls reach a lazy item. The recent lists move a repeated entry to the top and, once full, evict
 * the oldest unpinned entry. Search fills one SearchResultCollection that SearchResultsView groups
 * by header, with best matches first, then direct matches, then related matches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;

namespace Autodesk.Windows
{
    public class MenuBrowserMenu : Menu
    {
        /// <summary>
        /// Hard cap shared by the recent file list and the recent action list. Once either holds
        /// this many entries, adding a new one first removes an unpinned entry.
        /// </summary>
        internal const int maxRecentItemCount = 50;

        /// <summary>
        /// Marks the footer submenus. FooterMenuView keeps only elements where this reads true, and
        /// the action-path lookup and Search skip top-level items that carry it. AffectsMeasure
        /// makes a change trigger a new layout measure.
        /// </summary>
        public static readonly DependencyProperty IsFooterMenuProperty = DependencyProperty.Register(
            "IsFooterMenu", typeof(bool), typeof(MenuBrowserMenu),
            new FrameworkPropertyMetadata() { AffectsMeasure = true, Inherits = true });

        /// <summary>
        /// Host callback used to populate lazy nodes, evaluate item expressions and fetch menu
        /// icons.
        /// </summary>
        private IMenuBrowserCommandTarget mCommandTarget;
        public IMenuBrowserCommandTarget CommandTarget { 
            get { return mCommandTarget; }
            set { mCommandTarget = value; }
        }

        private MenuBrowserMenuItem mRecentFileMenu;
        private MenuBrowserMenuItem mOpenedFileMenu;
        private MenuBrowserMenuItem mRecentActionMenu;
        private FileItem mActiveDocument;

        /// <summary>
        /// Static, so every MenuBrowserMenu instance reads and writes this same profile through
        /// UserProfile and the index properties below.
        /// </summary>
        private static MenuBrowserMenu.UserProfileData mUserProfile = new MenuBrowserMenu.UserProfileData();

        private ListCollectionView mFooterMenuView;
        private ListCollectionView mSearchResultsView;

        public static bool GetIsFooterMenu(UIElement el) { return (bool)el.GetValue(IsFooterMenuProperty); }
        public static void SetIsFooterMenu(UIElement el, bool bFooter) { el.SetValue(IsFooterMenuProperty, bFooter); }

        private int nMaxRecentFileCount = 9;
        private int nMaxRecentActionCount = 9;
        private string msExitButtonCaption = String.Empty;
        private string msOptionsButtonCaption = String.Empty;
        private string msOptionsButtonMacro = String.Empty;
        private string msCurrentThemeName = String.Empty;
        private bool mbShowOptionButton = true;

        /// <summary>
        /// mSearchResults is the collection that SearchResultsView wraps, and Search refills it in
        /// place. The other two are scratch lists used only while Search runs.
        /// </summary>
        private SearchResultCollection mSearchResults = null;
        private SearchResultCollection mTempSearchResults = null;
        private SearchResultCollection mRelatedResults = null;

        /// <summary>
        /// The three footer submenus are appended in this order, so at construction they are the
        /// first entries in Items. Their headers come from resource keys.
        /// </summary>
        public MenuBrowserMenu()
        {
            mSearchResults = new SearchResultCollection();
            mTempSearchResults = new SearchResultCollection();
            mRelatedResults = new SearchResultCollection();
            // Create footer(but not really a footer, docked to bottom now) menus
            mRecentFileMenu = new MenuBrowserMenuItem();
            mRecentFileMenu.Header = (string)ComponentManager.Resources["MbRecentFiles"];
            SetIsFooterMenu(mRecentFileMenu, true);
            Items.Add(mRecentFileMenu);

            mOpenedFileMenu = new MenuBrowserMenuItem();
            mOpenedFileMenu.Header = (string)ComponentManager.Resources["MbOpenedFiles"];
            SetIsFooterMenu(mOpenedFileMenu, true);
            Items.Add(mOpenedFileMenu);

            mRecentActionMenu = new MenuBrowserMenuItem();
            mRecentActionMenu.Header = (string)ComponentManager.Resources["MbRecentActions"];
            SetIsFooterMenu(mRecentActionMenu, true);
            Items.Add(mRecentActionMenu);
        }
    
        /// <summary>
        /// Views onto the footer submenus' children. The methods below cast each element while
        /// iterating: the two file lists are expected to hold FileItem entries and the action list
        /// ActionItem entries.
        /// </summary>
        internal ItemCollection RecentFileList { get { return mRecentFileMenu.Items; } }
        internal ItemCollection OpenedFileList { get { return mOpenedFileMenu.Items; } }
        internal ItemCollection RecentActionList { get { return mRecentActionMenu.Items; } }

        public int MaxRecentFileCount
        {
            get { return nMaxRecentFileCount; }
            set { nMaxRecentFileCount = value; }
        } 
    
        public int MaxRecentActionCount
        {
            get { return nMaxRecentActionCount; }
            set { nMaxRecentActionCount = value; }
        }
    
        internal FileItem ActiveDocument { get { return mActiveDocument; } }

        // Find item by ID or Macro
        public MenuBrowserMenuItem GetMenuItem(string key, MenuItemQueryEnum queryMethod, bool bSearchInLazyNodes)
        {
            // Runs in two passes. The first compares each top-level item on the chosen field and
            // recurses into submenus. The second runs only when bSearchInLazyNodes is set: it
            // populates each lazy-loaded item through CommandTarget and searches it again, because
            // its children may not exist before population. A query method outside the three cases
            // returns null at the first non-separator item.
            if( key == null || String.Empty == key )
              return null;

            foreach( object entry in Items )
            {
              MenuBrowserMenuItem menuItem = entry as MenuBrowserMenuItem;
              if( menuItem == null || menuItem.IsSeparator )
                continue;

              string valueToCompare = null;
              switch( queryMethod )
              {
                case MenuItemQueryEnum.kByID:
                  valueToCompare = menuItem.UID;
                break;
                case MenuItemQueryEnum.kByMacro:
                  valueToCompare = menuItem.Macro;
                break;
                case MenuItemQueryEnum.kByName:
                  valueToCompare = menuItem.Name;
                break;
                default:
                  return null;
              }

              // Case-insensitive, so a key of "line" matches a UID of "LINE". A null field
              // compares unequal to the non-empty key.
              if( String.Compare(valueToCompare, key, true) == 0 )
                return menuItem;

              if( menuItem.IsSubMenu )
              {
                MenuBrowserMenuItem mi = menuItem.GetMenuItem(key, queryMethod);
                if( mi != null )
                  return mi;
              }
            }

            if( !bSearchInLazyNodes )
              return null;

            foreach( object entry in Items )
            {
              MenuBrowserMenuItem lazyMenu = entry as MenuBrowserMenuItem;
              if( lazyMenu == null || !lazyMenu.IsLazyLoaded )
                continue;

              // Get lazy menu
              CommandTarget.PopulateLazyNode(lazyMenu.UID);

              MenuBrowserMenuItem menuItem = lazyMenu.GetMenuItem(key, queryMethod);
              if( menuItem != null )
                return menuItem;
            }

            return null;
        }

        internal MenuBrowserMenuItem FindMenuItemByActionPath(String actionPath)
        {
            // Top-level items match on their HeaderText and deeper ones on the " > "-joined path
            // built by ActionPath; footer menus are skipped. StartsWith is a plain string prefix,
            // so for "Draw > Line" an item headed "Dr" is also descended into. The recursion then
            // returns null and the loop goes on.
            if( actionPath == null || String.Empty == actionPath )
              return null;

            foreach( object entry in Items )
            {
              MenuBrowserMenuItem menuItem = entry as MenuBrowserMenuItem;
              if( menuItem == null || menuItem.IsSeparator || GetIsFooterMenu(menuItem) )
                continue;

              if( menuItem.ActionPath == actionPath )
                return menuItem;

              // Is it within this path
              if( actionPath.StartsWith(menuItem.ActionPath) )
              {
                // Lazy items are populated before descending so that their children exist for the
                // recursive search.
                if( menuItem.IsLazyLoaded )
                  CommandTarget.PopulateLazyNode(menuItem.UID);
                if( menuItem.IsSubMenu )
                {
                  MenuBrowserMenuItem mi = menuItem.FindMenuItemByActionPath(actionPath);
                  if( mi != null )
                    return mi;
                }
              }
            }

            return null;
        }

        public void AddToRecentFileList(string filename, bool pinned, DateTime accessTime)
        {
            // Names are uppercased so that paths differing only in case share one entry. New
            // entries are created from this uppercased form and compared against PathName.
            string uppercaseName = filename.ToUpper();

            // Find filename
            FileItem fileItem = null;
            foreach( FileItem item in RecentFileList)
            {
              if( item.PathName == uppercaseName )
              {
                fileItem = item;
                break;
              }
            }

            // A repeat moves the entry to index 0 and overwrites its access time and pinned flag,
            // so the count does not change.
            if( fileItem != null )
            {
              // Move the existing entry to the top
              RecentFileList.Remove(fileItem);
              RecentFileList.Insert(0, fileItem);

              fileItem.AccessTime = accessTime;
              fileItem.Pinned = pinned;

              return;
            }

            // This is the usual behavior.
            if (RecentFileList.Count < maxRecentItemCount)
            {
              RecentFileList.Insert(0, new FileItem(uppercaseName, pinned, accessTime) );
              return;
            }

            // We need to remove the old items that are not pinned to the list
            for (int i = maxRecentItemCount - 1; i >=0; i--)
            {
              // Scans from the oldest slot upward. With 50 entries where indexes 49 and 48 are
              // pinned, index 47 is removed and the new file takes index 0, so the count stays at
              // 50. If every slot is pinned, the file is not added.
              FileItem item = RecentFileList[i] as FileItem;
              if (item != null && !item.Pinned)
              {
                RecentFileList.RemoveAt(i);
                //Only take the latest 50
                RecentFileList.Insert(0, new FileItem(uppercaseName, pinned, accessTime) );
                break;
              }
            }
        }

        /// <summary>
        /// Opened files match on both the uppercased path and the document title, so one file open
        /// under two titles gets two entries. New entries are appended at the end, not the top.
        /// bActive records the matched or new entry as ActiveDocument.
        /// </summary>
        public void AddToOpenedFileList(string filename, string docTitle, bool bActive)
        {
          // Find filename
          string uppercaseName = filename.ToUpper();
          FileItem fileItem = null;
          foreach( FileItem item in OpenedFileList)
          {
            if( item.PathName == uppercaseName && item.DocTitle == docTitle )
            {
              fileItem = item;
              break;
            }
          }

          if( fileItem == null )
          {
            fileItem = new FileItem(uppercaseName, docTitle);
            OpenedFileList.Add(fileItem);
          }

          if( bActive )
            mActiveDocument = fileItem;
        }

        /// <summary>
        /// Matches on path alone and removes only the first entry found, whatever its title; an
        /// unknown name is ignored. ActiveDocument is left unchanged.
        /// </summary>
        public void RemoveFromOpenedFileList(string filename)
        {
          // Find filename
          string uppercaseName = filename.ToUpper();
          FileItem fileItem = null;
          foreach( FileItem item in OpenedFileList)
          {
            if( item.PathName == uppercaseName )
            {
              fileItem = item;
              break;
            }
          }

          if( fileItem != null )
            OpenedFileList.Remove(fileItem);
        }

        /// <summary>
        /// Actions match on UID, which ActionItem sets to the action path, and on the exact macro;
        /// unlike the file lists, this match is case-sensitive. A repeat moves to the top with its
        /// pinned flag replaced. Otherwise the same 50-entry eviction of the oldest unpinned entry
        /// applies as for recent files.
        /// </summary>
        public void AddToRecentActionList(string actionPath, string actionMacro, bool bPinned)
        {
            // Find action
            ActionItem actionItem = null;
            foreach( ActionItem item in RecentActionList)
            {
              if( actionPath == item.UID &&
                actionMacro == item.Macro)
              {
                actionItem = item;
                break;
              }
            }

            if( actionItem != null )
            {
              // Move the existing entry to the top
              RecentActionList.Remove(actionItem);

              RecentActionList.Insert(0, actionItem);

              actionItem.Pinned = bPinned;

              return;
            }

            // This is the usual behavior.
            if (RecentActionList.Count < maxRecentItemCount)
            {
              RecentActionList.Insert(0, new ActionItem(actionPath, actionMacro, bPinned) );
              return;
            }

            // We need to remove the old items that are not pinned to the list
            for (int i = maxRecentItemCount - 1; i >=0; i--)
            {
              ActionItem item = RecentActionList[i] as ActionItem;
              if (item != null && !item.Pinned)
              {
                RecentActionList.RemoveAt(i);
                //Only take the latest 50
                RecentActionList.Insert(0, new ActionItem(actionPath, actionMacro, bPinned));
                break;
              }
            }
        }

        /// <summary>
        /// Records an item chosen from the menu, always unpinned, keyed by its current action path
        /// and macro.
        /// </summary>
        internal void AddToRecentActionList(MenuBrowserMenuItem item)
        {
          AddToRecentActionList(item.ActionPath, item.Macro, false);
        }

        internal CollectionView FooterMenuView
        {
            get
            {
                // Created once over Items. The filter is reassigned on every read, which makes the
                // view apply it again, so items flagged since the last read show up. Entries that
                // are not UIElements always pass FooterMenuFilter.
                if( mFooterMenuView == null )
                    mFooterMenuView = new ListCollectionView(Items);
                mFooterMenuView.Filter = new Predicate<object>(FooterMenuFilter);
                return mFooterMenuView;
            }
        }

        internal CollectionView SearchResultsView
        {
            get
            {
                // Built once over the same collection that Search refills, so bindings to this
                // view stay valid across searches.
                if( mSearchResultsView == null )
                {
                    mSearchResultsView = new ListCollectionView(SearchResults);

                    // Grouping instead of sorting keeps the order in which
                    // the results are added.
                    mSearchResultsView.GroupDescriptions.Add(new PropertyGroupDescription("Header"));
                }
                return mSearchResultsView;
            }
        }

        internal SearchResultCollection SearchResults
        {
            get { return mSearchResults; }
        }

        private bool FooterMenuFilter(object de)
        {
            UIElement uiel = de as UIElement;
            if( uiel == null )
                return true;
            return GetIsFooterMenu(uiel);
        }

        private void SearchInSubMenu(string strText, string header, MenuBrowserMenuItem submenu)
        {
            // Walks one submenu depth-first and adds hits to mTempSearchResults. strText must
            // already be uppercase: headers, macros and help strings are uppercased before
            // comparison, but tags are compared against strText as given, and Search passes an
            // uppercased word. A submenu with an expression is evaluated through CommandTarget
            // before its children are read.
            string sRelatedSearchResult = (string)ComponentManager.Resources["MbRelatedSearchResult"];
            string sSubmenu = (string)ComponentManager.Resources["MbSubmenu"];

            if (submenu.HasExpression)
              CommandTarget.Evaluate(submenu);

            foreach( MenuBrowserMenuItem item in submenu.Items )
            {
              if( item.IsSeparator )
                continue;

              string headerText = item.HeaderText;
              // A header hit is filed under the top-level header passed in. Its detail is the
              // submenu label for items with children, else the action path.
              if( headerText.ToUpper().Contains(strText.ToUpper()) )
              {
                mTempSearchResults.Add(
                  new SearchResult(header, headerText, item.HasItems?sSubmenu:item.ActionPath, item )
                  );

              }
              else
              {
                // Without a header hit, a match in the macro, help string or tags files the item
                // under the related-result label, with flags for which fields matched.
                bool bCommand = item.Macro != null && item.Macro.ToUpper().Contains(strText.ToUpper());
                bool bHelpString = item.HelpString != null && item.HelpString.ToUpper().Contains(strText.ToUpper());
                bool bTag = false;
                if( item.HasTags )
                {
                  for (int i = 0; i < item.Tags.Count; ++i)
                  {
                    if( item.Tags[i].ToUpper().Contains(strText) )
                    {
                      bTag = true;
                      break;
                    }
                  }
                }

                if( bCommand || bHelpString || bTag )
                {
                  mTempSearchResults.Add(
                    new SearchResult(sRelatedSearchResult, 
                    headerText, item.HasItems?sSubmenu:item.ActionPath,
                    item, bCommand, bTag, bHelpString ));

                }
              }

              // Recursion happens whether or not the item itself matched, so the children of a
              // matching submenu are searched too.
              if( item.IsSubMenu )
                SearchInSubMenu(strText, header, item);
            }
        }

        internal void Search(string strText)
        {
            // Runs in three stages. The first non-empty word searches the whole tree, each later
            // word narrows that candidate list, and a final pass sorts candidates into best,
            // direct and related groups. For "open file", an item headed "Open File..." survives
            // both words. Once the ellipsis is dropped its own words are exactly OPEN and FILE, so
            // it is also listed as a best match. "Open Recent File" is not, because RECENT is not
            // a search word.
            mSearchResults.Clear();
            mTempSearchResults.Clear();
            mRelatedResults.Clear();

            string sRelatedSearchResult = (string)ComponentManager.Resources["MbRelatedSearchResult"];

            // Splitting on single spaces yields empty entries for repeated spaces; those are
            // skipped below.
            string[] words = strText.Trim().Split(' ');
            bool bSearchInAllNodes = true;
            foreach (string item in words)
            {
                string subSearchText = item.Trim().ToUpper();

                if (subSearchText == string.Empty)
                    continue;

                if (bSearchInAllNodes)
                {
                    foreach (MenuBrowserMenuItem itm in Items)
                    {
                        // Footer submenus are not searched.
                        if (itm == null || GetIsFooterMenu(itm))
                            continue;

                        // Populate lazy nodes before we search
                        if (itm.IsLazyLoaded)
                        {
                            CommandTarget.PopulateLazyNode(itm.UID);
                            MenuBrowserView.EvaluateAllChildren(CommandTarget, itm.Items);
                        }

                        SearchInSubMenu(subSearchText, itm.HeaderText, itm);
                    }
                    bSearchInAllNodes = false;
                }
                else
                {
                    // Iterating backwards lets RemoveAt drop a candidate without shifting the ones
                    // not yet visited.
                    for( int i = mTempSearchResults.Count-1; i >=0; i-- )
                    {
                        SearchResult foundItem = mTempSearchResults[i];
                        // A related result whose header text now contains the word is promoted
                        // under its root menu's header, and its field flags are hidden. Otherwise
                        // it stays only if the word appears in its macro, help string or tags.
                        // Flags for newly matched fields are turned on and earlier ones are kept.
                        if (foundItem.Header.Equals(sRelatedSearchResult))
                        {
                            if (foundItem.Text.ToUpper().Contains(subSearchText))
                            {
                                foundItem.Header = foundItem.MenuItem.RootParent.HeaderText;
                                foundItem.MatchCommand = Visibility.Collapsed;
                                foundItem.MatchTag = Visibility.Collapsed;
                                foundItem.MatchToolTip = Visibility.Collapsed;
                            }
                            else
                            {
                                bool bCommand = foundItem.MenuItem.Macro != null &&
                                    foundItem.MenuItem.Macro.ToUpper().Contains(subSearchText);
                                bool bHelpString = foundItem.MenuItem.HelpString != null &&
                                    foundItem.MenuItem.HelpString.ToUpper().Contains(subSearchText);
                                bool bTag = false;
                                for (int j = 0; j < foundItem.MenuItem.Tags.Count; ++j)
                                {
                                    if (foundItem.MenuItem.Tags[j].ToUpper().Contains(subSearchText))
                                    {
                                        bTag = true;
                                        break;
                                    }
                                }

                                if ((bCommand || bHelpString || bTag))
                                {
                                    foundItem.MatchCommand = bCommand ? Visibility.Visible : foundItem.MatchCommand;
                                    foundItem.MatchTag = bTag ? Visibility.Visible : foundItem.MatchTag;
                                    foundItem.MatchToolTip = bHelpString ? Visibility.Visible : foundItem.MatchToolTip;
                                }
                                else
                                {
                                    mTempSearchResults.RemoveAt(i);
                                }
                            }
                        }
                        else
                        {
                            // A direct result stays if its header contains the word or, failing
                            // that, if the word appears in its macro, help string or tags;
                            // otherwise it is dropped. Its header group and flags are not changed.
                            if (!foundItem.Text.ToUpper().Contains(subSearchText))
                            {
                                bool bCommand = foundItem.MenuItem.Macro != null &&
                                    foundItem.MenuItem.Macro.ToUpper().Contains(subSearchText);
                                bool bHelpString = foundItem.MenuItem.HelpString != null &&
                                    foundItem.MenuItem.HelpString.ToUpper().Contains(subSearchText);
                                bool bTag = false;
                                for (int j = 0; j < foundItem.MenuItem.Tags.Count; ++j)
                                {
                                    if (foundItem.MenuItem.Tags[j].ToUpper().Contains(subSearchText))
                                    {
                                        bTag = true;
                                        break;
                                    }
                                }

                                if (!bCommand && !bHelpString && !bTag)
                                {
                                    mTempSearchResults.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }

            // Backward pass. Related results move to mRelatedResults. For the rest, bMatch becomes
            // true on any mismatch: first if a search word is missing from the header text, then
            // if any header word, with the ellipsis removed, equals no search word. Results that
            // pass both checks are copied under the best-match header, so they also remain in
            // their own group.
            for( int i = mTempSearchResults.Count-1; i >=0; i-- )
            {
                SearchResult foundResult = mTempSearchResults[i];
                if (foundResult.Header.Equals (sRelatedSearchResult))
                {
                    mRelatedResults.Add(foundResult);
                    mTempSearchResults.RemoveAt (i);
                    continue;
                }

                string itemText = foundResult.Text.ToUpper();
                bool bMatch = false;
                foreach (string fillWord in words)
                {
                    if (fillWord.Trim().ToUpper() != "" &&
                        !itemText.Contains(fillWord.Trim().ToUpper()))
                    {
                        bMatch = true;
                        break;
                    }
                }

                if (!bMatch)
                {
                    string[] subItem = itemText.Trim().Replace("...", "").Split(' ');
                    foreach (string subText in subItem)
                    {
                        if (subText.Trim() != "")
                        {
                            bool bTextFind = false;
                            foreach (string findWord in words)
                            {
                                if (findWord.Trim().ToUpper() == subText.Trim().ToUpper())
                                {
                                    bTextFind = true;
                                    break;
                                }
                            }

                            if (!bTextFind)
                            {
                                bMatch = true;
                                break;
                            }
                        }
                    }

                    if (!bMatch)
                    {
                        SearchResult newItem = new SearchResult(foundResult);
                        newItem.Header = (string)ComponentManager.Resources["MbBestMatchSearchResult"];
                        mSearchResults.Add(newItem);
                    }
                }
            }

            // Both lists were filled back to front, so reversing restores tree order. The final
            // order is best matches, then direct results, then related results.
            mSearchResults.Reverse();

            mRelatedResults.Reverse();

            mSearchResults.AddRange(mTempSearchResults);
            mSearchResults.AddRange(mRelatedResults);

            // Stores the whole query, uppercased, on the collection.
            mSearchResults.SearchString = strText.ToUpper();

        }

        internal void ClearRecentFilesList()
        { mRecentFileMenu.Items.Clear(); }

        internal void ClearRecentActionsList()
        { mRecentActionMenu.Items.Clear(); }

        public string ExitButtonCaption
        {
            get { return msExitButtonCaption; }
            set { msExitButtonCaption = value; }
        }

        /// <summary>
        /// Reads and writes the shared static profile, so a change here is seen by every menu
        /// instance.
        /// </summary>
        public int mGroupByIndex
        {
            get { return this.UserProfile.GroupByIndex; }
            set { UserProfile.GroupByIndex = value; }
        }

        public int mThumbnailSizeIndex
        {
            get { return this.UserProfile.ThumbnailSizeIndex; }
            set { UserProfile.ThumbnailSizeIndex = value; }
        }

        public string OptionsButtonCaption
        {
            get { return msOptionsButtonCaption; }
            set { msOptionsButtonCaption = value; }
        }

        public string OptionsButtonMacro
        {
            get { return msOptionsButtonMacro; }
            set { msOptionsButtonMacro = value; }
        }

        public string CurrentThemeName
        {
            get { return msCurrentThemeName; }
            set { msCurrentThemeName = value; }
        }

        public bool ShowOptionButton
        {
            get { return mbShowOptionButton; }
            set { mbShowOptionButton = value; }
        }

        internal MenuBrowserMenu.UserProfileData UserProfile
        {
            get { return mUserProfile; }
        }

        /// <summary>
        /// Returns null for a null collection. Otherwise it builds a PreviewToolTip with the title
        /// and one pair for each key whose value is non-empty, and serializes it to a XAML string
        /// with XamlWriter.Save.
        /// </summary>
        public static string GetDocumentToolTipXaml(string title, System.Collections.Specialized.NameValueCollection col)
        {
            if (col == null)
            {
                return null;
            }
            PreviewToolTip tip = new PreviewToolTip();
            tip.Title = title;
            foreach (string key in col.Keys)
            {
                if (!string.IsNullOrEmpty(col[key]))
                {
                    tip.Items.Add(new PropertyValuePair(key, col[key]));
                }
            }
            return System.Windows.Markup.XamlWriter.Save(tip);
        }

        /// <summary>
        /// Plain holder of per-user view settings. Defaults are 0 for both indexes, an empty last
        /// menu item and IsFooter true.
        /// </summary>
        internal class UserProfileData
        {
            private int mGroupByIndex;
            public int GroupByIndex
            {
                get
                {
                    return this.mGroupByIndex;
                }
                set
                {
                    this.mGroupByIndex = value;
                }
            }
            private int mThumbnailSizeIndex;
            public int ThumbnailSizeIndex
            {
                get
                {
                    return this.mThumbnailSizeIndex;
                }
                set
                {
                    this.mThumbnailSizeIndex = value;
                }
            }
            private string mMenuItem = "";
            public string LastMenuItem
            {
                get
                {
                    return this.mMenuItem;
                }
                set
                {
                    this.mMenuItem = value;
                }
            }

            private bool mIsFooter = true;
            public bool IsFooter
            {
                get
                {
                    return this.mIsFooter;
                }
                set
                {
                    this.mIsFooter = value;
                }
            }
        }
    }
}
