/*
 * Drives a menu browser panel with three parts: a paged main-menu list whose selection fills a
 * command tree, a footer list whose selection fills a recent pane with recent files, open files or
 * recent actions, and a search box whose matches replace both. Mode dependency properties hold the
 * state, and their change callbacks switch which named elements are visible. Menu must be set
 * before Loaded. Loaded localizes text, pages the list, restores the last selection and theme and
 * wires events, and Unloaded writes the selection back to Menu. Most clicks, keys and access keys
 * that run a command end in ExecuteLeafMenuItem, which calls Menu.CommandTarget and hides the host
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Autodesk.Windows;
using System.Collections;

namespace Autodesk.Windows
{
    /// <summary>
    /// Interaction logic for MenuBrowserView.xaml
    /// </summary>
    public partial class MenuBrowserView : UserControl
    {
        /// <summary>
        /// The clear-list handlers compare these values with the integer that TaskDialog.Show
        /// returns, and only Yes leads to clearing a list.
        /// </summary>
        private enum YesOrNoChoice
        {
            Yes = 1001,
            No = 1002,
        }
        /// <summary>
        /// Menu shows the normal inner border and Search shows the search border. Unknown, the
        /// registered default, changes neither border, so they stay as laid out until Loaded sets
        /// Menu.
        /// </summary>
        public enum MenuBrowserModeEnum
        {
            Menu,
            Search,
            Unknown
        }

        /// <summary>
        /// Chooses which of the searching message, the nothing-found message and the results list
        /// are visible. SearchShowResults hides the whole info panel and does not touch the two
        /// messages.
        /// </summary>
        public enum SearchModeEnum
        {
            SearchingText,
            SearchNothingFound,
            SearchShowResults,
            Unknown
        }

        /// <summary>
        /// ShowGrayItalicSearch shows the placeholder text and the search icon. Activated hides the
        /// placeholder and swaps the icon for the stop image, and SearchButton_Click acts only in
        /// that mode.
        /// </summary>
        public enum SearchBoxModeEnum
        {
            ShowGrayItalicSearch,
            Activated,
            Unknown
        }

        /// <summary>
        /// Member values are the indexes of mcmbGroupBy's items and of the MbGroupByItem resource
        /// keys built in Loaded, so this order must match the combo. GroupModeCount is the number
        /// of items.
        /// </summary>
        private enum GroupMode
        {
            OrderedList, // No grouping
            Date, // group by date modified
            Type, // group by document type
            GroupModeCount
        }

        /// <summary>
        /// Values equal mcmbThumbnailSize indexes. The preview size is 16 for Icons and 32 times
        /// the index otherwise, so Small, Medium and Large give 32, 64 and 96.
        /// </summary>
        private enum ThumbnailSize
        {
            Icons,
            Small,
            Medium,
            Large,
            ThumbnailSizeCount
        }

        /// <summary>
        /// MenuTraversed shows the sub-menu tree pane and hides the recent pane. Any other value,
        /// Unknown included, shows the recent pane instead.
        /// </summary>
        public enum MenuModeEnum
        {
            MenuTraversed,
            FooterTraversed,
            Unknown
        }

        /// <summary>
        /// FooterMenuList_SelectionChanged casts the footer list's SelectedIndex to this type. The
        /// footer entries must therefore come in this order: recent files at 0, open files at 1 and
        /// recent actions at 2.
        /// </summary>
        public enum FooterModeEnum
        {
            RecentFilesList,
            OpenFilesList,
            RecentActions,
            Unknown
        }

        /// <summary>
        /// Index of each footer entry in mFooterMenuList. Loaded uses it to place icons, and
        /// AddLeftListItemContextMenu uses it to find which footer entry is under the pointer.
        /// FooterMenuTypeCount is the entry count the icon code expects.
        /// </summary>
        private enum FooterMenuType
        {
            RecentFiles,
            OpenedFiles,
            RecentActions,
            FooterMenuTypeCount
        }

        /// <summary>
        /// Chooses which paging buttons show: back, more-menus, both or neither. The page buttons
        /// derive it from mnCurrentPage after each move.
        /// </summary>
        public enum MoreMenusButtonModeEnum
        {
            ShowNone,
            ShowBackButton,
            ShowMoreMenusButton,
            ShowBothButtons,
            Unknown
        }

        /// <summary>
        /// Delegate type used to queue AddSearchResults on the dispatcher.
        /// </summary>
        private delegate void NoArgDelegate();

        /// <summary>
        /// Setting carries the tooltip settings of the components (ComponentManager.ToolTipSettings)
        /// as the attached properties of System.Windows.Controls.ToolTipService.
        /// </summary>
        private static class ToolTipService
        {
            /// <summary>
            /// Builds a new object on every read and copies the current component tooltip settings
            /// into it, so a change to those settings is seen at the next read. Callers only query
            /// IsEnabled and InitialShowDelay from it.
            /// </summary>
            internal static DependencyObject Setting
            {
                get
                {
                    DependencyObject setting = new DependencyObject();
                    System.Windows.Controls.ToolTipService.SetIsEnabled(setting, ComponentManager.ToolTipSettings.IsEnabled);
                    System.Windows.Controls.ToolTipService.SetInitialShowDelay(setting, ComponentManager.ToolTipSettings.InitialShowDelay);
                    return setting;
                }
            }
        }

        /// <summary>
        /// Upper-case extensions. They are compared with Path.GetExtension results to enable the
        /// read-only and partial open entries of the recent file context menu.
        /// </summary>
        private const string dwgExt = ".DWG";
        private static readonly string[] auxExt = new string[] { ".DWS", ".DWT", ".DXF" };
        /// <summary>
        /// Static cache of CanExecute answers, keyed by upper-case command name and shared by all
        /// instances. Once an answer is stored, the command target is never asked about that
        /// command again.
        /// </summary>
        private static Hashtable CheckedCommands = new Hashtable();

        /// <summary>
        /// Next index into Menu.SearchResults for AddSearchResults to add. It is reset to 0 when a
        /// search starts or is cancelled.
        /// </summary>
        private int mCurrentSearchResultsIndex;
        /// <summary>
        /// Set through ShowDirectionIsUpper. When true, Loaded moves the host window up by its own
        /// height after measuring it.
        /// </summary>
        private bool bShowToUpper;
        /// <summary>
        /// Backing field of Menu. CancelSearch and a few handlers use it directly, and the rest go
        /// through the property.
        /// </summary>
        private MenuBrowserMenu mMenu;
        /// <summary>
        /// Records shown in the recent pane, rebuilt by SetRecentRecords. Item Tags and pin
        /// handlers address records by their position in this collection.
        /// </summary>
        private RecentRecordCollection mRecentRecords;
        /// <summary>
        /// Grouping view over mRecentRecords, created once and bound to mRecentList by
        /// UpdateRecentPane.
        /// </summary>
        private ListCollectionView mRecentRecordsView;
        /// <summary>
        /// Created on first hover. It delays the document tooltip by the configured initial show
        /// delay, and its Tag carries the hovered element and file.
        /// </summary>
        private DispatcherTimer mRecentFileTooltipTimer;
        /// <summary>
        /// Shared by tree items and search results. Its Tag carries the hovered element and menu
        /// item for CommandTooltipTimer_Tick.
        /// </summary>
        private DispatcherTimer mCommandTooltipTimer;
        /// <summary>
        /// 500 ms timer that turns hovering over a main or footer list entry into selecting it.
        /// </summary>
        private DispatcherTimer mMouseHoverTimer;
        /// <summary>
        /// 100 ms one-shot timer that runs a recent item after a click or Return. Its Tag holds the
        /// item to run.
        /// </summary>
        private DispatcherTimer mExecuteTimer;
        /// <summary>
        /// MenuBrowserView_KeyDown sets this before handing a key to an access key handler, and the
        /// handler clears it, so each key press is acted on once.
        /// </summary>
        private bool mbAccessKeyToBeHandled;
        /// <summary>
        /// Tree items that matched the last access key at the chosen level. Pressing the same key
        /// again moves to the next item in this list.
        /// </summary>
        private List<TreeViewItem> mAccessKeyItems;
        /// <summary>
        /// Last access key text. A different key resets mAccessKeyIndex so the cycle starts at the
        /// first match.
        /// </summary>
        private string mAccessKey;
        /// <summary>
        /// Position in mAccessKeyItems of the item selected last. It is -1 before the first press
        /// of a new key.
        /// </summary>
        private int mAccessKeyIndex;
        /// <summary>
        /// Single context menu that every right-click handler refills. It is replaced only after an
        /// open attempt throws.
        /// </summary>
        private ContextMenu mContextMenu;
        /// <summary>
        /// True while a context menu opened by OpenContextMenu is showing. Left-button-up handlers
        /// return early while it is set, so the click that closes the menu does not run a command.
        /// </summary>
        private bool mbInContextMenu;
        /// <summary>
        /// Zero-based page of the main menu list that MainMenuFilter lets through.
        /// </summary>
        private int mnCurrentPage;
        /// <summary>
        /// Filtered view over Menu.Items, created on first use by MainMenuView.
        /// </summary>
        private ListCollectionView mMainMenuView;
        /// <summary>
        /// Height limit supplied by the host through WindowMaxHeight. LeftMenuListMaxHeight derives
        /// the main list's space from it.
        /// </summary>
        private double mWindowMaxHeight;
        private MenuBrowserThemeDictionary mThemes;
        // The tooltip of the recent pane's documents, and the PreviewToolTip it shows unless the
        // host gives its own tooltip XAML.
        private static readonly Autodesk.Internal.Windows.ToolTip mDocumentToolTip = new Autodesk.Internal.Windows.ToolTip();
        private static readonly PreviewToolTip mDocumentToolTipContent = new PreviewToolTip();

        /// <summary>
        /// Registered under the name BrowserMode although the CLR wrapper is MenuBrowserMode, so
        /// anything that refers to the property by name must use BrowserMode.
        /// </summary>
        public static readonly DependencyProperty MenuBrowserModeProperty =
            DependencyProperty.Register("BrowserMode",
                typeof(MenuBrowserView.MenuBrowserModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(
                    MenuBrowserView.MenuBrowserModeEnum.Unknown,
                    FrameworkPropertyMetadataOptions.AffectsRender
                        | FrameworkPropertyMetadataOptions.Inherits,
                        OnMenuBrowserModeChanged));

        /// <summary>
        /// Makes exactly one of the two inner borders visible for Menu or Search and leaves them
        /// unchanged for any other value. Hidden rather than Collapsed keeps each border's layout
        /// slot.
        /// </summary>
        private static void OnMenuBrowserModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserModeEnum newMode = (MenuBrowserModeEnum)args.NewValue;
            if (newMode == MenuBrowserModeEnum.Menu)
            {
                mbv.mInnerBorderSearchMode.Visibility = System.Windows.Visibility.Hidden;
                mbv.mInnerBorderNormalMode.Visibility = System.Windows.Visibility.Visible;
            }
            else if (newMode == MenuBrowserModeEnum.Search)
            {
                mbv.mInnerBorderSearchMode.Visibility = System.Windows.Visibility.Visible;
                mbv.mInnerBorderNormalMode.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public MenuBrowserView.MenuBrowserModeEnum MenuBrowserMode
        {
            get
            {
                return (MenuBrowserView.MenuBrowserModeEnum)GetValue(MenuBrowserModeProperty);
            }
            set
            {
                SetValue(MenuBrowserModeProperty, value);
            }
        }

        /// <summary>
        /// SearchMode Dependency Property
        /// </summary>
        public static readonly DependencyProperty SearchModeProperty =
            DependencyProperty.Register("SearchMode",
                typeof(MenuBrowserView.SearchModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(MenuBrowserView.SearchModeEnum.Unknown,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits,
                    OnSearchModeChanged));

        /// <summary>
        /// SearchingText and SearchNothingFound keep the results list hidden and show the info
        /// panel with one of its two messages. SearchShowResults hides the panel and shows the
        /// list.
        /// </summary>
        private static void OnSearchModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserView.SearchModeEnum newMode = (MenuBrowserView.SearchModeEnum)args.NewValue;
            if (newMode == MenuBrowserView.SearchModeEnum.SearchingText)
            {
                mbv.mSearchResultsList.Visibility = Visibility.Hidden;
                mbv.mIsSearching.Visibility = Visibility.Visible;
                mbv.mNothingFound.Visibility = Visibility.Collapsed;
                mbv.mSearchInfoPanel.Visibility = Visibility.Visible;
            }
            else if (newMode == MenuBrowserView.SearchModeEnum.SearchNothingFound)
            {
                mbv.mSearchResultsList.Visibility = Visibility.Hidden;
                mbv.mIsSearching.Visibility = Visibility.Collapsed;
                mbv.mNothingFound.Visibility = Visibility.Visible;
                mbv.mSearchInfoPanel.Visibility = Visibility.Visible;
            }
            else if (newMode == MenuBrowserView.SearchModeEnum.SearchShowResults)
            {
                mbv.mSearchInfoPanel.Visibility = Visibility.Hidden;
                mbv.mSearchResultsList.Visibility = Visibility.Visible;
            }
        }

        public MenuBrowserView.SearchModeEnum SearchMode
        {
            get
            {
                return (MenuBrowserView.SearchModeEnum)GetValue(SearchModeProperty);
            }
            set
            {
                SetValue(SearchModeProperty, value);
            }
        }

        /// <summary>
        /// SearchBoxMode Dependency Property
        /// </summary>
        public static readonly DependencyProperty SearchBoxModeProperty =
            DependencyProperty.Register("SearchBoxMode",
                typeof(MenuBrowserView.SearchBoxModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(
                    MenuBrowserView.SearchBoxModeEnum.Unknown,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits,
                        OnSearchBoxModeChanged));

        /// <summary>
        /// Swaps the placeholder's visibility and the search button image. The images come from the
        /// control's resources, so SearchImage and StopSearchingImage must exist there as
        /// BitmapImage.
        /// </summary>
        private static void OnSearchBoxModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserView.SearchBoxModeEnum newMode =
                (MenuBrowserView.SearchBoxModeEnum)args.NewValue;
            if (newMode == MenuBrowserView.SearchBoxModeEnum.Activated)
            {
                mbv.mSearchText.Visibility = Visibility.Hidden;
                mbv.mSearchImage.Source =
                    (BitmapImage)mbv.Resources["StopSearchingImage"];
            }
            else if (newMode == MenuBrowserView.SearchBoxModeEnum.ShowGrayItalicSearch)
            {
                mbv.mSearchText.Visibility = Visibility.Visible;
                mbv.mSearchImage.Source =
                    (BitmapImage)mbv.Resources["SearchImage"];
            }
        }

        public MenuBrowserView.SearchBoxModeEnum SearchBoxMode
        {
            get
            {
                return (MenuBrowserView.SearchBoxModeEnum)GetValue(SearchBoxModeProperty);
            }
            set
            {
                SetValue(SearchBoxModeProperty, value);
            }
        }


        /// <summary>
        /// MenuMode Dependency Property
        /// </summary>
        public static readonly DependencyProperty MenuModeProperty =
            DependencyProperty.Register("MenuMode",
                typeof(MenuBrowserView.MenuModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(
                    MenuBrowserView.MenuModeEnum.Unknown,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits,
                        OnMenuModeChanged));

        /// <summary>
        /// Always gives the two panes opposite visibility, so exactly one of the sub-menu pane and
        /// the recent pane is visible.
        /// </summary>
        private static void OnMenuModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserView.MenuModeEnum newMode =
                (MenuBrowserView.MenuModeEnum)args.NewValue;
            mbv.mSubMenuPane.Visibility =
                (newMode == MenuBrowserView.MenuModeEnum.MenuTraversed ?
                    Visibility.Visible : Visibility.Hidden);
            mbv.mRecentPane.Visibility =
                (newMode == MenuBrowserView.MenuModeEnum.MenuTraversed ?
                    Visibility.Hidden : Visibility.Visible);
        }

        public MenuBrowserView.MenuModeEnum MenuMode
        {
            get
            {
                return (MenuBrowserView.MenuModeEnum)GetValue(MenuModeProperty);
            }
            set
            {
                SetValue(MenuModeProperty, value);
            }
        }

        /// <summary>
        /// FooterMode Dependency Property
        /// </summary>
        public static readonly DependencyProperty FooterModeProperty =
            DependencyProperty.Register("FooterMode",
                typeof(MenuBrowserView.FooterModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(
                    MenuBrowserView.FooterModeEnum.Unknown,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits,
                        OnFooterModeChanged));

        /// <summary>
        /// Sets the recent pane's title from a localized resource and shows the group-by combo only
        /// for recent files. The thumbnail-size combo is hidden only for recent actions.
        /// </summary>
        private static void OnFooterModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserView.FooterModeEnum newMode =
                (MenuBrowserView.FooterModeEnum)args.NewValue;
            // RecentActions and Unknown both fall through to the recent actions title.
            mbv.mRecentListTitle.Text = newMode == FooterModeEnum.OpenFilesList ?
                (string)ComponentManager.Resources["MbOpenedFiles"] :
                    newMode == MenuBrowserView.FooterModeEnum.RecentFilesList ?
                (string)ComponentManager.Resources["MbRecentFiles"] :
                (string)ComponentManager.Resources["MbRecentActions"];
            // Strips underscores that mark access keys, so a text such as "Open _Documents"
            // displays as "Open Documents".
            mbv.mRecentListTitle.Text = mbv.mRecentListTitle.Text.Replace("_", "");
            // The title is collapsed for recent files, and that is the one mode in which the
            // group-by combo is shown.
            mbv.mRecentListTitle.Visibility = (newMode == MenuBrowserView.FooterModeEnum.RecentFilesList) ?
                Visibility.Collapsed : Visibility.Visible;
            mbv.mcmbGroupBy.Visibility = (newMode == MenuBrowserView.FooterModeEnum.RecentFilesList) ?
                Visibility.Visible : Visibility.Hidden;
            mbv.mcmbThumbnailSize.Visibility =
                (newMode == MenuBrowserView.FooterModeEnum.RecentActions) ?
                    Visibility.Hidden : Visibility.Visible;
        }

        public MenuBrowserView.FooterModeEnum FooterMode
        {
            get
            {
                return (MenuBrowserView.FooterModeEnum)GetValue(FooterModeProperty);
            }
            set
            {
                SetValue(FooterModeProperty, value);
            }
        }

        /// <summary>
        /// MoreMenusButtonMode Dependency Property
        /// </summary>
        public static readonly DependencyProperty MoreMenusButtonModeProperty =
            DependencyProperty.Register("MoreMenusButtonMode",
                typeof(MenuBrowserView.MoreMenusButtonModeEnum), typeof(MenuBrowserView),
                new FrameworkPropertyMetadata(MenuBrowserView.MoreMenusButtonModeEnum.Unknown,
                    FrameworkPropertyMetadataOptions.AffectsRender |
                    FrameworkPropertyMetadataOptions.Inherits,
                        OnMoreMenusButtonModeChanged));

        /// <summary>
        /// Collapsed frees the buttons' space. ShowNone and Unknown collapse both buttons.
        /// </summary>
        private static void OnMoreMenusButtonModeChanged(DependencyObject element,
            DependencyPropertyChangedEventArgs args)
        {
            MenuBrowserView mbv = element as MenuBrowserView;
            MenuBrowserView.MoreMenusButtonModeEnum newMode =
                (MenuBrowserView.MoreMenusButtonModeEnum)args.NewValue;
            mbv.mButtonPreviousPage.Visibility =
                newMode == MoreMenusButtonModeEnum.ShowBackButton ||
                newMode == MoreMenusButtonModeEnum.ShowBothButtons ?
                    Visibility.Visible : Visibility.Collapsed;
            mbv.mButtonNextPage.Visibility =
                newMode == MoreMenusButtonModeEnum.ShowMoreMenusButton ||
                newMode == MoreMenusButtonModeEnum.ShowBothButtons ?
                    Visibility.Visible : Visibility.Collapsed;
        }

        public MenuBrowserView.MoreMenusButtonModeEnum MoreMenusButtonMode
        {
            get
            {
                return (MenuBrowserView.MoreMenusButtonModeEnum)GetValue(MoreMenusButtonModeProperty);
            }
            set
            {
                SetValue(MoreMenusButtonModeProperty, value);
            }
        }

        /// <summary>
        /// MenuListControlByMouse Dependency Property
        /// </summary>
        public static readonly DependencyProperty MenuListControlByMouseProperty =
            DependencyProperty.Register("MenuListControlByMouse", typeof(bool),
                typeof(MenuBrowserView),
                    new FrameworkPropertyMetadata(false,
                        FrameworkPropertyMetadataOptions.AffectsRender |
                        FrameworkPropertyMetadataOptions.Inherits));

        public bool MenuListControlByMouse
        {
            get
            {
                return (bool)GetValue(MenuListControlByMouseProperty);
            }
            set
            {
                SetValue(MenuListControlByMouseProperty, value);
            }
        }


        /// <summary>
        /// Icon cache keyed by the extension exactly as Path.GetExtension returns it. A lookup that
        /// found no icon is stored as null, so it is not retried.
        /// </summary>
        private Dictionary<string, BitmapSource> fileIconMap = new Dictionary<string, BitmapSource>();
        /// <summary>
        /// Whether Loaded focuses the search box. SetStartupWithAccessKey turns it off when a menu
        /// entry matches its key.
        /// </summary>
        private bool mStartupWithSearchFocus = true;
        /// <summary>
        /// -1 means not yet measured. PageMaxItems measures and stores the value, and Loaded resets
        /// it so each load measures again.
        /// </summary>
        private int mnPageMaxItems = -1;

        /// <summary>
        /// Only wires Loaded and Unloaded. Setup that needs Menu or realized XAML elements waits
        /// for Loaded.
        /// </summary>
        public MenuBrowserView()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(MenuBrowserView_Loaded);
            Unloaded += new RoutedEventHandler(MenuBrowserView_Unloaded);
            mRecentRecords = null;
            mRecentRecordsView = null;
            mRecentFileTooltipTimer = null;
            mCommandTooltipTimer = null;
            mAccessKeyItems = null;
        }

        /// <summary>
        /// CurrentTheme Dependency Property
        /// </summary>
        public static readonly DependencyProperty CurrentThemeProperty =
            DependencyProperty.Register("CurrentTheme", typeof(MenuBrowserTheme),
                typeof(MenuBrowserView),
                    new FrameworkPropertyMetadata((MenuBrowserTheme)null,
                        FrameworkPropertyMetadataOptions.AffectsRender |
                        FrameworkPropertyMetadataOptions.Inherits));

        public MenuBrowserTheme CurrentTheme
        {
            get
            {
                return (MenuBrowserTheme)GetValue(CurrentThemeProperty);
            }
            set
            {
                // Null is rejected here, even though the property's registered default is null
                // until Loaded picks a theme.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }

                SetValue(CurrentThemeProperty, value);
            }
        }

        /// <summary>
        /// Returns the current theme's name, or null when no theme is set. Setting a name looks it
        /// up in mThemes, which Loaded fills, and a name not found leaves the theme unchanged.
        /// </summary>
        public string CurrentThemeName
        {
            get
            {
                if (this.CurrentTheme == null)
                {
                    return null;
                }
                return this.CurrentTheme.Name;
            }
            set
            {
                MenuBrowserTheme nextTheme = null;
                if (mThemes.TryGetValue(value, out nextTheme))
                {
                    CurrentTheme = nextTheme;
                }
            }
        }

        /// <summary>
        /// Uses the theme stored under Dark. If that lookup returns null, it uses a new default
        /// MenuBrowserTheme.
        /// </summary>
        private void SetDefaultTheme()
        {
            // Find the default theme:
            // try the Dark theme.
            MenuBrowserTheme theme = mThemes["Dark"];

            // if not found, use a new MenuBrowserTheme()
            if (theme == null)
            {
                theme = new MenuBrowserTheme();
            }

            CurrentTheme = theme;
        }

        /// <summary>
        /// Chooses what the next Loaded selects and focuses, based on a start-up key. A NUL
        /// character changes nothing and returns true, and S asks for search focus. Any other key
        /// becomes an access key marker such as _R, searched first in the footer headers and then
        /// in the main headers. The first header containing it is stored as the profile's last
        /// item, so Loaded selects it and focuses its list instead of search. With no match, search
        /// focus is restored and false is returned.
        /// </summary>
        public bool SetStartupWithAccessKey(char accessKey)
        {
            string strKey = accessKey.ToString().ToUpper();
            if (strKey.Length == 0 || strKey == "\0")
            {
                return true;
            }
            if (strKey == "S")
            {
                mStartupWithSearchFocus = true;
                return true;
            }
            mStartupWithSearchFocus = false;
            strKey = "_" + strKey;

            // Search the footer menu list
            foreach (MenuBrowserMenuItem item in Menu.FooterMenuView)
            {
                if (item.Header.ToString().ToUpper().Contains(strKey))
                {
                    Menu.UserProfile.IsFooter = true;
                    Menu.UserProfile.LastMenuItem = item.Header.ToString();
                    return true;
                }
            }

            // Search the main menu list
            foreach (MenuBrowserMenuItem item in Menu.Items)
            {
                if (item.Header.ToString().ToUpper().Contains(strKey))
                {
                    Menu.UserProfile.IsFooter = false;
                    Menu.UserProfile.LastMenuItem = item.Header.ToString();
                    return true;
                }
            }

            mStartupWithSearchFocus = true;
            return false;
        }

        private void MenuBrowserView_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces PageMaxItems to measure again, because the window's height limit may differ
            // from the previous load.
            mnPageMaxItems = -1;

            // Add Localized Strings to ComboBoxes - Needs to be done after XAML is Initialized
            for (int i = 0; i < (int)GroupMode.GroupModeCount; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = (string)ComponentManager.Resources["MbGroupByItem" + i];
                mcmbGroupBy.Items.Add(cbi);
            }
            for (int i = 0; i < (int)ThumbnailSize.ThumbnailSizeCount; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = (string)ComponentManager.Resources["MbThumbnailSizeItem" + i];
                mcmbThumbnailSize.Items.Add(cbi);
            }
            // Insert the buttons text
            mButtonOptions.Content = (string)ComponentManager.Resources["MbOptions"];
            mButtonExit.Content = (string)ComponentManager.Resources["MbExitAutoCAD"];
            if (Menu.ExitButtonCaption.Length > 0)
            {
                mButtonExit.Content = Menu.ExitButtonCaption;
            }

            if (Menu.OptionsButtonCaption.Length > 0)
            {
                mButtonOptions.Content = Menu.OptionsButtonCaption;
            }

            mButtonOptions.Visibility =
                (Menu.ShowOptionButton == true) ? Visibility.Visible : Visibility.Hidden;

            // Setup footer menu list
            mFooterMenuList.ItemsSource = Menu.FooterMenuView;

            // Numbers only the non-footer items, consecutively. For example, items M0, F, M1 with
            // F a footer item get Index 0 and 1. MainMenuFilter pages by these numbers.
            int nIndex = 0;
            foreach (MenuBrowserMenuItem item in Menu.Items)
            {
                if (!MenuBrowserMenu.GetIsFooterMenu(item))
                {
                    item.Index = nIndex;
                    nIndex++;
                }
            }

            // Setup Paging - Private data is initialized in XAML
            mnCurrentPage = 0;
            // PageCount measures PageMaxItems by adding and removing temporary entries in
            // mMainMenuList.Items. That works only while the list has no ItemsSource, so the first
            // measurement must happen before ItemsSource is set below.
            if (PageCount > 1)
            {
                MoreMenusButtonMode = MoreMenusButtonModeEnum.ShowMoreMenusButton;

                // Captions of the paging buttons are set only when there is more than one page.
                mButtonPreviousPage.Content = (string)ComponentManager.Resources["MbBack"];
                mButtonNextPage.Content = (string)ComponentManager.Resources["MbMoreMenus"];
            }

            mMainMenuList.ItemsSource = MainMenuView;

            // Lays the window out so its ActualHeight is current. That height becomes its
            // MaxHeight, and when opening upward the window moves up by the same amount.
            MenuBrowserWindow.UpdateLayout();
            MenuBrowserWindow.MaxHeight = MenuBrowserWindow.ActualHeight;
            if( bShowToUpper )
                MenuBrowserWindow.Top -= MenuBrowserWindow.ActualHeight;

            // assigned event handlers
            mMainMenuList.SelectionChanged += new SelectionChangedEventHandler(MainMenuList_SelectionChanged);
            mFooterMenuList.SelectionChanged += new SelectionChangedEventHandler(FooterMenuList_SelectionChanged);
            mcmbGroupBy.SelectionChanged += new SelectionChangedEventHandler(GroupByComboBox_SelectionChanged);
            mcmbThumbnailSize.SelectionChanged += new SelectionChangedEventHandler(ThumbnailSizeComboBox_SelectionChanged);
            mButtonExit.Click += new RoutedEventHandler(ButtonExit_Click);
            mButtonOptions.Click += new RoutedEventHandler(ButtonOptions_Click);
            mButtonPreviousPage.Click += new RoutedEventHandler(ButtonPreviousPage_Click);
            mButtonNextPage.Click += new RoutedEventHandler(ButtonNextPage_Click);
            this.KeyDown += new System.Windows.Input.KeyEventHandler(MenuBrowserView_KeyDown);
            mMainMenuList.MouseMove += new System.Windows.Input.MouseEventHandler(MenuList_MouseMove);
            mMenuTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(MenuTree_SelectedItemChanged);
            mFooterMenuList.MouseMove += new System.Windows.Input.MouseEventHandler(MenuList_MouseMove);
            // AddListBoxItemEvents reaches only the item containers that exist now. The page
            // buttons wire the containers again after each page change.
            AddListBoxItemEvents(mMainMenuList, MainMenuListItem_GotKeyboardFocus,
                MenuListItem_MouseEnter);
            AddListBoxItemEvents(mFooterMenuList, FooterMenuListItem_GotKeyboardFocus,
                MenuListItem_MouseEnter);
            // A pasting handler activates the box before pasted text arrives.
            DataObject.AddPastingHandler(mSearchTextBox, new DataObjectPastingEventHandler(SearchTextBox_Pasting));
            mSearchTextBox.TextChanged += new TextChangedEventHandler(SearchTextBox_TextChanged);
            mSearchTextBox.LostFocus += new RoutedEventHandler(SearchTextBox_LostFocus);
            mSearchResultsList.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(SearchResultList_PreviewKeyDown);

            // Insert defaults - NEEDS to be done after XAML is Initialized
            mSearchText.Text = (string)ComponentManager.Resources["MbSearch"];
            mSearchText.IsHitTestVisible = false;
            // Each mode assignment runs its change callback, which sets the first visibility of
            // the panes and the search box.
            MenuBrowserMode = MenuBrowserModeEnum.Menu;
            MenuMode = Menu.UserProfile.IsFooter ? MenuModeEnum.FooterTraversed : MenuModeEnum.MenuTraversed;
            SearchBoxMode = SearchBoxModeEnum.ShowGrayItalicSearch;
            // Restores the combo indexes saved by Unloaded. Their SelectionChanged handlers are
            // already attached, so the recent records are rebuilt.
            mcmbGroupBy.SelectedIndex = Menu.mGroupByIndex;
            mcmbThumbnailSize.SelectedIndex = Menu.mThumbnailSizeIndex;

            // Looks up the profile's last item by header text in the list that the profile names.
            // Selecting it and calling the list's selection handler directly fills the tree or the
            // recent pane; the handlers ignore their arguments.
            bool bHasSelected = false;
            if (Menu.UserProfile.IsFooter == true)
            {
                foreach (object obj in mFooterMenuList.Items)
                {
                    MenuBrowserMenuItem item = obj as MenuBrowserMenuItem;
                    if (item != null && item.Header.ToString() == Menu.UserProfile.LastMenuItem)
                    {
                        mFooterMenuList.SelectedItem = item;
                        FooterMenuList_SelectionChanged(null, null);
                        bHasSelected = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (object obj in mMainMenuList.Items)
                {
                    MenuBrowserMenuItem item = obj as MenuBrowserMenuItem;
                    if (item != null && item.Header.ToString() == Menu.UserProfile.LastMenuItem)
                    {
                        mMainMenuList.SelectedItem = item;
                        MainMenuList_SelectionChanged(null, null);
                        bHasSelected = true;
                        break;
                    }
                }
            }

            // With no match, the first footer entry is selected in footer mode. With the usual
            // footer order, that entry is the recent files list.
            if (!bHasSelected)
            {
                mFooterMenuList.SelectedIndex = 0;
                MenuMode = MenuModeEnum.FooterTraversed;
                FooterMenuList_SelectionChanged(null, null);
            }

            // Set focus on search text box or list
            if (mStartupWithSearchFocus == true)
            {
                mSearchTextBox.Focus();
            }
            else
            {
                if (MenuMode == MenuModeEnum.FooterTraversed)
                {
                    FocusMenuList(mFooterMenuList);
                }
                else
                {
                    FocusMenuList(mMainMenuList);
                }
            }

            // Clears access key state so the first key press starts a new cycle.
            mbAccessKeyToBeHandled = false;
            mAccessKey = "";
            // Options is disabled while the command target reports zero-document mode.
            if (Menu.CommandTarget != null && Menu.CommandTarget.IsInZeroDocMode() == true)
            {
                mButtonOptions.IsEnabled = false;
            }
            mIsSearching.Text = (string)ComponentManager.Resources["MbSearching"];
            mNothingFound.Text = (string)ComponentManager.Resources["MbNothingFound"];

            Menu.SearchResults.SearchString = "";
            mSearchButton.Click += new RoutedEventHandler(SearchButton_Click);
            // The context menu is created here and refilled on each right-click. NewContextMenu
            // replaces it only after an open attempt fails.
            mContextMenu = new ContextMenu();
            mContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);

            // Icons are set only when the footer has exactly FooterMenuTypeCount entries, because
            // each icon is placed by FooterMenuType index.
            if (mFooterMenuList.Items.Count == (int)FooterMenuType.FooterMenuTypeCount)
            {
                (mFooterMenuList.Items[(int)FooterMenuType.RecentFiles] as MenuBrowserMenuItem).Icon =
                    this.Resources["RecentDocImage"];
                (mFooterMenuList.Items[(int)FooterMenuType.OpenedFiles] as MenuBrowserMenuItem).Icon =
                    this.Resources["OpenDocImage"];
                (mFooterMenuList.Items[(int)FooterMenuType.RecentActions] as MenuBrowserMenuItem).Icon =
                    this.Resources["RecentActionImage"];
            }

            mMouseHoverTimer = null;

            // Themes come from the ThemeDictionary resource, and an entry without a name takes its
            // dictionary key as its name. Without that resource, a dictionary holding only a Dark
            // theme is built, so SetDefaultTheme and CurrentThemeName have something to find.
            mThemes = this.Resources["ThemeDictionary"] as MenuBrowserThemeDictionary;
            if (mThemes != null)
            {
                foreach (string themeKey in mThemes.Keys)
                {
                    MenuBrowserTheme theme = mThemes[themeKey];
                    if (String.IsNullOrEmpty(theme.Name))
                    {
                        theme.Name = themeKey;
                    }
                }
            }
            else
            {
                mThemes = new MenuBrowserThemeDictionary();
                mThemes.Add("Dark", new MenuBrowserTheme("Dark"));
            }

            // The theme named by Menu is used first. If mThemes lacks that name,
            // CurrentThemeName's setter leaves CurrentTheme as it was.
            if (Menu != null && !String.IsNullOrEmpty(Menu.CurrentThemeName))
            {
                this.CurrentThemeName = Menu.CurrentThemeName;
            }
            else
            {
                SetDefaultTheme();
            }
        }

        /// <summary>
        /// Closes both tooltips. It then saves which list was active, the two combo indexes and the
        /// selected item's header into Menu, so the next Loaded can restore them. Finally it
        /// empties the records and the search results.
        /// </summary>
        private void MenuBrowserView_Unloaded(object sender, RoutedEventArgs e)
        {
            mDocumentToolTip.Close(true);
            if (Menu.CommandTarget != null)
            {
                Menu.CommandTarget.CloseCommandToolTip(true);
            }
            Menu.UserProfile.IsFooter = (MenuMode == MenuModeEnum.FooterTraversed);
            Menu.mGroupByIndex = mcmbGroupBy.SelectedIndex;
            Menu.mThumbnailSizeIndex = mcmbThumbnailSize.SelectedIndex;
            MenuBrowserMenuItem item = Menu.UserProfile.IsFooter ? mFooterMenuList.SelectedItem as MenuBrowserMenuItem :
                mMainMenuList.SelectedItem as MenuBrowserMenuItem;
            if (item != null)
            {
                Menu.UserProfile.LastMenuItem = item.Header.ToString();
            }

            if (mRecentRecords != null)
            {
                mRecentRecords.Clear();
            }
            if (Menu.SearchResults != null)
            {
                Menu.SearchResults.Clear();
            }
        }

        /// <summary>
        /// Handles keys raised inside the panel. Holding Alt marks the key for access key handling.
        /// Return or Space on a tree item toggles a branch, or records a leaf as a recent action
        /// and runs it. Escape hides the window. Tab moves focus from the footer to Options and
        /// from the tree to the footer. A letter, digit or numpad digit is converted to its key
        /// name and passed to the access key handler of the area that holds focus.
        /// </summary>
        private void MenuBrowserView_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                mbAccessKeyToBeHandled = true;
            }
            if ((e.Key == Key.Return || e.Key == Key.Space))
            {
                UIElement element = Keyboard.FocusedElement as UIElement;
                if (element == null)
                {
                    return;
                }
                if (mMenuTree.IsAncestorOf(element))
                {
                    MenuBrowserMenuItem menuItem =
                        mMenuTree.SelectedItem as MenuBrowserMenuItem;
                    if (menuItem == null)
                    {
                        return;
                    }
                    // Branches toggle their expansion. FindTreeViewItem with only-visible set
                    // searches realized, visible containers.
                    if (menuItem.HasItems)
                    {
                        TreeViewItem tvItem =
                            FindTreeViewItem(menuItem, mMenuTree.Items,
                                    mMenuTree.ItemContainerGenerator, true);
                        if (tvItem != null)
                        {
                            tvItem.IsExpanded = ! tvItem.IsExpanded;
                        }
                    }
                    else
                    {
                        Menu.CommandTarget.AddRecentAction(menuItem.ActionPath, menuItem.Macro);
                        ExecuteLeafMenuItem(menuItem);
                        if (e != null)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (MenuBrowserWindow != null)
                {
                    MenuBrowserWindow.Hide();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab)
            {
                UIElement element = Keyboard.FocusedElement as UIElement;
                if (element == null)
                {
                    return;
                }
                if (mFooterMenuList.IsAncestorOf(element))
                {
                    mButtonOptions.Focus();
                    e.Handled = true;
                }
                else if (mMenuTree.IsAncestorOf(element))
                {
                    // Selects the first footer entry when none is selected, so FocusMenuList
                    // focuses an item rather than the bare list.
                    if (mFooterMenuList.Items.Count > 0 &&
                        mFooterMenuList.SelectedIndex == -1)
                    {
                        mFooterMenuList.SelectedIndex = 0;
                    }
                    FocusMenuList(mFooterMenuList);
                    e.Handled = true;
                }
            }
            else
            {
                UIElement element = Keyboard.FocusedElement as UIElement;
                if (element == null)
                {
                    return;
                }
                // In the Key enumeration, D0 through Z is one contiguous range that covers the
                // digit and letter keys.
                if ((e.Key >= Key.D0 && e.Key <= Key.Z) ||
                    (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    KeyConverter converter = new KeyConverter();
                    string keyStr = converter.ConvertToString(e.Key);
                    AccessKeyPressedEventArgs args = new AccessKeyPressedEventArgs(keyStr);
                    args.Handled = false;
                    // Marks the key as pending so the handler below acts on it. The handler clears
                    // the flag again.
                    mbAccessKeyToBeHandled = true;
                    if (mMainMenuList.IsAncestorOf(element) || mMenuTree.IsAncestorOf(element))
                    {
                        AccessKey_Pressed(sender, args);
                        if (args.Handled)
                        {
                            e.Handled = true;
                        }

                    }
                    else if (mFooterMenuList.IsAncestorOf(element) ||
                        mRecentList.IsAncestorOf(element))
                    {
                        RecentListItemAccessKey_Pressed(sender, args);
                        if (args.Handled)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the box is active, the state in which the button shows the stop image.
        /// It cancels the search, empties the text, returns to menu mode with the placeholder and
        /// focuses the box again. Emptying the text also raises TextChanged, which cancels once
        /// more.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (SearchBoxMode == SearchBoxModeEnum.Activated)
            {
                CancelSearch();
                mSearchTextBox.Text = string.Empty;
                MenuBrowserMode = MenuBrowserModeEnum.Menu;
                SearchBoxMode = SearchBoxModeEnum.ShowGrayItalicSearch;
                mSearchTextBox.Focus();
            }
        }

        /// <summary>
        /// Up and Down move focus out of the box. Return selects the first result and runs it when
        /// results are shown. Space activates the box while the placeholder shows, and Delete is
        /// swallowed in that state. Escape in an active box acts like the stop button.
        /// </summary>
        private void SearchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool bExecute = false;

            if (e.Key == Key.Up)
            {
                TraversalRequest tRequest =
                    new TraversalRequest(FocusNavigationDirection.Up);
                mSearchTextBox.MoveFocus(tRequest);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                TraversalRequest tRequest =
                    new TraversalRequest(FocusNavigationDirection.Down);
                mSearchTextBox.MoveFocus(tRequest);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Return is marked handled even when there are no results.
                if (mSearchResultsList.Items.Count > 0)
                {
                    mSearchResultsList.SelectedIndex = 0;
                    bExecute = true;
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                if (SearchBoxMode == SearchBoxModeEnum.ShowGrayItalicSearch)
                {
                    SearchBoxMode = SearchBoxModeEnum.Activated;
                }
            }
            else if (e.Key == Key.Delete)
            {
                if (SearchBoxMode == SearchBoxModeEnum.ShowGrayItalicSearch)
                {
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (SearchBoxMode == SearchBoxModeEnum.Activated)
                {
                    SearchButton_Click(null, null);
                    e.Handled = true;
                }
            }

            // Runs only in SearchShowResults mode. For a branch result, ExecuteSearchResultItem
            // reveals the branch in the tree instead of running it.
            if (bExecute == true && SearchMode == SearchModeEnum.SearchShowResults
                && mSearchResultsList.SelectedItem != null)
            {
                SearchResult result = mSearchResultsList.SelectedItem as SearchResult;
                if (result != null && result.MenuItem != null)
                {
                    ExecuteSearchResultItem(result.MenuItem);
                    if (e != null)
                    {
                        e.Handled = true;
                    }
                }
            }

        }

        /// <summary>
        /// Pasting non-empty text switches the box to Activated. The search itself starts when
        /// TextChanged fires.
        /// </summary>
        private void SearchTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.StringFormat))
            {
                string data = e.DataObject.GetData(DataFormats.StringFormat) as string;
                if (data != null && data != "")
                {
                    SearchBoxMode = SearchBoxModeEnum.Activated;
                }
            }
        }

        /// <summary>
        /// Leaving the box always returns it to placeholder mode, whatever text it holds.
        /// </summary>
        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SearchBoxMode = SearchBoxModeEnum.ShowGrayItalicSearch;
        }

        /// <summary>
        /// Left arrow moves focus from the tree back to the main list's selected item, without
        /// marking the key handled.
        /// </summary>
        private void MenuTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                FocusMenuList(mMainMenuList);
            }
        }

        /// <summary>
        /// Return or Space on a recent item runs it through mExecuteTimer after 100 ms, the same
        /// path a mouse click takes, and on a pin button it toggles the pin. Left from an item
        /// returns to the footer list and otherwise moves focus to the previous element. Right
        /// moves focus to the next element, and Tab goes to Options.
        /// </summary>
        private void RecentList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element == null)
            {
                return;
            }
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (mRecentList.IsAncestorOf(element))
                {
                    if (element is ListBoxItem)
                    {
                        RecentRecord record = mRecentList.SelectedItem as RecentRecord;
                        if (record == null)
                        {
                            return;
                        }
                        // The document tooltip is hidden before the item runs.
                        mDocumentToolTip.Visibility = Visibility.Hidden;
                        if (mExecuteTimer == null)
                        {
                            mExecuteTimer = new DispatcherTimer();
                            mExecuteTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 100);
                            mExecuteTimer.Tick += new EventHandler(ExecuteTimer_Tick);
                        }
                        // ExecuteTimer_Tick reads the item from the timer's Tag. A second trigger
                        // within 100 ms replaces the first item, so only the last one runs.
                        mExecuteTimer.Tag = record.MenuItem;
                        mExecuteTimer.Start();
                    }
                    else if (element is System.Windows.Controls.Button)
                    {
                        ButtonPin_Click(element, null);
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Left)
            {
                if (element is ListBoxItem && mRecentList.IsAncestorOf(element))
                {
                    FocusMenuList(mFooterMenuList);
                }
                else
                {
                    TraversalRequest tRequest =
                        new TraversalRequest(FocusNavigationDirection.Previous);
                    element.MoveFocus(tRequest);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                TraversalRequest tRequest =
                    new TraversalRequest(FocusNavigationDirection.Next);
                element.MoveFocus(tRequest);
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                mButtonOptions.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Return or Space on a focused result runs or reveals it through ExecuteSearchResultItem.
        /// </summary>
        private void SearchResultList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                UIElement element = Keyboard.FocusedElement as UIElement;
                if (element == null)
                {
                    return;
                }
                if (mSearchResultsList.IsAncestorOf(element))
                {
                    SearchResult result = mSearchResultsList.SelectedItem as SearchResult;
                    if (result == null)
                    {
                        return;
                    }
                    ExecuteSearchResultItem(result.MenuItem);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Builds a throwaway item whose macro runs the options command, or the host's
        /// OptionsButtonMacro when that is not empty, with the same prefix and a trailing space.
        /// ExecuteLeafMenuItem runs it and hides the window.
        /// </summary>
        private void ButtonOptions_Click(object sender, RoutedEventArgs e)
        {
            if (Menu == null || Menu.CommandTarget == null)
            {
                return;
            }
            MenuBrowserMenuItem optionItem = new MenuBrowserMenuItem();
            optionItem.Macro = "\x3\x3_.+options 2 ";
            if (Menu.OptionsButtonMacro.Length > 0)
            {
                optionItem.Macro = "\x3\x3_." + Menu.OptionsButtonMacro + " ";
            }
            ExecuteLeafMenuItem(optionItem);

            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Prefers an existing menu item found by either of two IDs, so that item's own macro or
        /// system command runs. Only when neither is found does it build an item with a quit macro.
        /// </summary>
        private void ButtonExit_Click(object sender, RoutedEventArgs e)
        {
            if (Menu == null || Menu.CommandTarget == null)
            {
                return;
            }
            MenuBrowserMenuItem exitItem = Menu.GetMenuItem("57665", MenuItemQueryEnum.kByID, false);
            if (exitItem == null)
            {
                exitItem = Menu.GetMenuItem("ACAD::ID_Quit", MenuItemQueryEnum.kByID, false);
                if (exitItem == null)
                {
                    exitItem = new MenuBrowserMenuItem();
                    exitItem.Macro = "\x3\x3_.quit ";
                }
            }
            ExecuteLeafMenuItem(exitItem);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves one page back, and page 0 shows only the more-menus button. MainMenuView's getter
        /// reassigns Filter, which refreshes the view for the new page, and the new containers get
        /// their focus and hover handlers again.
        /// </summary>
        private void ButtonPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            if (PageCount <= 1)
            {
                return;
            }

            mnCurrentPage--;
            MoreMenusButtonMode = mnCurrentPage == 0 ? MoreMenusButtonModeEnum.ShowMoreMenusButton :
                MoreMenusButtonModeEnum.ShowBothButtons;
            mMainMenuList.ItemsSource = MainMenuView;
            AddListBoxItemEvents(mMainMenuList, MainMenuListItem_GotKeyboardFocus,
                MenuListItem_MouseEnter);
        }

        /// <summary>
        /// On the last page, PageCount - 1, only the back button shows. With 3 pages, moving from
        /// page 1 to page 2 gives ShowBackButton, while moving from 0 to 1 gives ShowBothButtons.
        /// </summary>
        private void ButtonNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (PageCount <= 1)
            {
                return;
            }

            mnCurrentPage++;
            MoreMenusButtonMode = mnCurrentPage == PageCount - 1 ? MoreMenusButtonModeEnum.ShowBackButton :
                MoreMenusButtonModeEnum.ShowBothButtons;
            mMainMenuList.ItemsSource = MainMenuView;
            AddListBoxItemEvents(mMainMenuList, MainMenuListItem_GotKeyboardFocus,
                MenuListItem_MouseEnter);
        }

        /// <summary>
        /// Runs a fixed customize macro through ExecuteLeafMenuItem. The context menu's Customize
        /// entry calls it too.
        /// </summary>
        private void Cui_Click(object sender, RoutedEventArgs e)
        {
            if (Menu == null || Menu.CommandTarget == null)
            {
                return;
            }
            MenuBrowserMenuItem item = new MenuBrowserMenuItem();
            item.Macro = "\x3\x3_cui ";
            ExecuteLeafMenuItem(item);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs a fixed macro for the quick customize command. The Customize QAT context menu entry
        /// calls it.
        /// </summary>
        private void QuickCui_Click(object sender, RoutedEventArgs e)
        {
            if (Menu == null || Menu.CommandTarget == null)
            {
                return;
            }
            MenuBrowserMenuItem item = new MenuBrowserMenuItem();
            item.Macro = "\x3\x3_quickcui ";
            ExecuteLeafMenuItem(item);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Unbinds and empties the list, then queues the first batch at Normal priority.
        /// ItemsSource must be null before Items can be cleared or filled directly.
        /// </summary>
        private void BeginSearchResults()
        {
            mCurrentSearchResultsIndex = 0;
            mSearchResultsList.ItemsSource = null;
            mSearchResultsList.Items.Clear();
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new NoArgDelegate(this.AddSearchResults));
        }

        /// <summary>
        /// Adds results to the list directly, five per call, and queues the next call at
        /// ApplicationIdle priority so input and rendering run between batches. When the index
        /// reaches the end, the added items are dropped and the list is bound to
        /// Menu.SearchResultsView instead.
        /// </summary>
        private void AddSearchResults()
        {
            int nNestedIndex = mCurrentSearchResultsIndex;
            int batchNum = 5; // Number of item added in a single invokation; Any larger number could cause severe performance problem
            while (mCurrentSearchResultsIndex < nNestedIndex + batchNum)
            {
                if (mCurrentSearchResultsIndex >= Menu.SearchResults.Count - 1)
                {
                    break;
                }
                mSearchResultsList.Items.Add(Menu.SearchResults[mCurrentSearchResultsIndex]);
                mCurrentSearchResultsIndex++;
            }

            // Done if every result item has been added
            if (mCurrentSearchResultsIndex >= Menu.SearchResults.Count - 1)
            {
                mSearchResultsList.ItemsSource = null;
                mSearchResultsList.Items.Clear();
                mSearchResultsList.ItemsSource = Menu.SearchResultsView;
                Menu.SearchResultsView.Refresh();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new NoArgDelegate(this.AddSearchResults));
            }
        }

        /// <summary>
        /// Resets the batch index and unbinds and empties the list before clearing the results. A
        /// batch already queued then finds no results and only binds the empty view.
        /// </summary>
        private void CancelSearch()
        {
            mCurrentSearchResultsIndex = 0;
            mSearchResultsList.ItemsSource = null;
            mSearchResultsList.Items.Clear();
            mMenu.SearchResults.Clear();
        }

        /// <summary>
        /// Does nothing before Loaded. Non-empty text switches to search mode with the searching
        /// message, lays the control out once, and runs Menu.Search on this thread. It then starts
        /// batched filling and chooses between the nothing-found message and the results from
        /// Menu.SearchResults.Count. Empty text cancels the search and returns to the menu.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            if (mSearchTextBox.Text != "")
            {
                SearchBoxMode = SearchBoxModeEnum.Activated;
                MenuBrowserMode = MenuBrowserModeEnum.Search;
                SearchMode = SearchModeEnum.SearchingText;
                this.UpdateLayout();
                mMenu.Search(mSearchTextBox.Text);
                BeginSearchResults();
                if (Menu.SearchResults.Count == 0)
                {
                    SearchMode = SearchModeEnum.SearchNothingFound;
                }
                else
                {
                    SearchMode = SearchModeEnum.SearchShowResults;
                    mSearchResultsList.SelectedIndex = 0;
                }
            }
            else
            {
                CancelSearch();
                MenuBrowserMode = MenuBrowserModeEnum.Menu;
                SearchBoxMode = SearchBoxModeEnum.ShowGrayItalicSearch;
            }
        }

        /// <summary>
        /// Fills the tree with the selected top-level item's children. A lazily loaded item is
        /// asked to populate first, and any exception from that is ignored. Then the handler
        /// switches to tree mode, clears the footer selection, selects the first visible tree item
        /// and scrolls to it, evaluates every item's expression, and keeps focus on the main list.
        /// </summary>
        private void MainMenuList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MenuBrowserMenuItem menuItem = mMainMenuList.SelectedItem as MenuBrowserMenuItem;
            if (menuItem != null)
            {
                if (menuItem.IsLazyLoaded && mMenu.CommandTarget != null)
                {
                    try
                    {
                        mMenu.CommandTarget.PopulateLazyNode(menuItem.UID);
                    }
                    catch
                    {
                    }
                }
                MenuMode = MenuModeEnum.MenuTraversed;
                // Clearing the footer selection runs FooterMenuList_SelectionChanged, whose null
                // branch clears the tree's source. The source is set again just below.
                mFooterMenuList.SelectedItem = null;
                if (mMainMenuList.SelectedItem == null)
                {
                    return;
                }
                mMenuTree.ItemsSource = ((MenuBrowserMenuItem)mMainMenuList.SelectedItem).Items;
                if (mMenuTree.Items.Count > 0)
                {
                    TreeViewItem tvItem =
                        FindTreeViewItem(mMenuTree.Items[0],
                            mMenuTree.Items, mMenuTree.ItemContainerGenerator, true);
                    if (tvItem != null)
                    {
                        tvItem.IsSelected = true;
                        tvItem.BringIntoView();
                    }
                }
                // Evaluates conditional items across the whole subtree, not only the top level of
                // the tree.
                EvaluateAllChildren(Menu.CommandTarget, mMenuTree.ItemsSource as ItemCollection);
                FocusMenuList(mMainMenuList);
            }
            else
            {
                mMenuTree.ItemsSource = null;
            }
        }

        /// <summary>
        /// Clears the main selection and switches to the recent pane, taking the footer mode from
        /// the selected index. It then rebuilds the records and their grouped view and attaches
        /// focus handlers to the new recent item containers.
        /// </summary>
        private void FooterMenuList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mFooterMenuList.SelectedItem != null)
            {
                mMainMenuList.SelectedItem = null;
                MenuMode = MenuModeEnum.FooterTraversed;
                FooterMode = (MenuBrowserView.FooterModeEnum)mFooterMenuList.SelectedIndex;
                SetRecentRecords();
                UpdateRecentPane();
                // Recent items get no hover handler here. Their tooltips are driven by handlers
                // named in the item template.
                AddListBoxItemEvents(mRecentList, RecentListItem_GotKeyboardFocus, null);
            }
            else
            {
                mMenuTree.ItemsSource = null;
            }
        }

        /// <summary>
        /// Rebuilds the records, because Date grouping lifts the recent file count limit, then
        /// regroups them and saves the index to Menu.
        /// </summary>
        private void GroupByComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetRecentRecords();
            UpdateRecentPane();
            Menu.mGroupByIndex = mcmbGroupBy.SelectedIndex;
        }

        /// <summary>
        /// Does nothing for recent actions, which show no previews. Each record's image becomes an
        /// icon or a preview, and PreviewSize becomes 16 for Icons or 32 times the index otherwise,
        /// so Large (3) gives 96. The view is refreshed, the index is saved to Menu and stored on
        /// every record.
        /// </summary>
        private void ThumbnailSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsRecentActionMode())
            {
                return;
            }
            if (mRecentRecords == null)
            {
                return;
            }
            foreach (RecentRecord record in mRecentRecords)
            {
                if (mcmbThumbnailSize.SelectedIndex == (int)ThumbnailSize.Icons)
                {
                    record.FileImage = GetFileIcon(record.MenuItem as FileItem);
                    record.PreviewSize = 16;
                }
                else
                {
                    record.FileImage = GetFilePreview(record.MenuItem as FileItem);
                    record.PreviewSize = (int)(32 * mcmbThumbnailSize.SelectedIndex);
                }
            }
            mRecentRecordsView.Refresh();
            Menu.mThumbnailSizeIndex = mcmbThumbnailSize.SelectedIndex;
            if (mRecentRecords.Count > 0)
            {
                foreach (RecentRecord record in mRecentRecords)
                {
                    record.PreviewSizeIndex = mcmbThumbnailSize.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// The button's Tag holds the record's index in mRecentRecords. The pinned state is read by
        /// comparing the record's PinImage with the pin resource by reference.
        /// </summary>
        private void ButtonPin_Click(object sender, RoutedEventArgs e)
        {
            Button pin = sender as Button;
            if (pin == null || Menu.CommandTarget == null)
            {
                return;
            }
            // For recent files, this index is translated below into the file's position in
            // Menu.RecentFileList, because SetRecentRecords can skip unpinned files. Recent
            // actions are recorded in list order from 0, so their record index is passed
            // unchanged.
            int recordIndex = int.Parse(pin.Tag.ToString());
            RecentRecord record = mRecentRecords[recordIndex];
            if (record == null)
            {
                return;
            }
            bool bPin = false;
            if (record.PinImage == GetPinImageSource(true))
            {
                bPin = true;
            }
            if (IsRecentFileMode())
            {
                // Get the real record index in recent file list
                int i = 0;
                for (; i < Menu.RecentFileList.Count; i++)
                {
                    FileItem item = Menu.RecentFileList[i] as FileItem;
                    if (item == record.MenuItem)
                    {
                        recordIndex = i;
                        break;
                    }
                }
                // The file is no longer in the recent list, so neither the host nor the image is
                // changed.
                if (i == Menu.RecentFileList.Count)
                {
                    return;
                }
                Menu.CommandTarget.PinRecentFile(recordIndex, !bPin);
            }
            else if (IsRecentActionMode())
            {
                Menu.CommandTarget.PinRecentAction(recordIndex, !bPin);
            }
            // Flips both the record's image and the image inside the button, which is expected to
            // be an ImageAligner wrapping an Image.
            record.PinImage = GetPinImageSource(!bPin);
            ImageAligner aligner = pin.Content as ImageAligner;
            Image image = aligner.Content as Image;
            image.Source = record.PinImage;
        }

        /// <summary>
        /// Does nothing while a context menu is open. The element's Tag indexes mRecentRecords, and
        /// the item runs through the 100 ms execute timer after the tooltip is hidden.
        /// </summary>
        private void RecentListItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsInContextMenu())
            {
                return;
            }

            mDocumentToolTip.Visibility = Visibility.Hidden;
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            int recordIndex = int.Parse(element.Tag.ToString());
            RecentRecord record = mRecentRecords[recordIndex];
            if (record == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = record.MenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (mExecuteTimer == null)
            {
                mExecuteTimer = new DispatcherTimer();
                mExecuteTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 100);
                mExecuteTimer.Tick += new EventHandler(ExecuteTimer_Tick);
            }
            mExecuteTimer.Tag = menuItem;
            mExecuteTimer.Start();
        }

        /// <summary>
        /// One-shot: the timer is stopped before the item stored in its Tag is run.
        /// </summary>
        private void ExecuteTimer_Tick(object sender, EventArgs e)
        {
            if (mExecuteTimer == null)
            {
                return;
            }

            mExecuteTimer.Stop();
            MenuBrowserMenuItem menuItem = mExecuteTimer.Tag as MenuBrowserMenuItem;
            ExecuteLeafMenuItem(menuItem);
        }

        /// <summary>
        /// Acts only for recent or open files while tooltips are enabled. It stores the element and
        /// file in the timer's Tag and starts the timer with the initial show delay. For example,
        /// 500 ms becomes 500 × 10,000 = 5,000,000 ticks. A later hover replaces the pending
        /// element and file.
        /// </summary>
        private void RecentListItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (System.Windows.Controls.ToolTipService.GetIsEnabled(ToolTipService.Setting) == false)
            {
                return;
            }

            if (!IsRecentFileMode() && !IsOpenedFileMode())
            {
                return;
            }
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            int recordIndex = int.Parse(element.Tag.ToString());
            RecentRecord record = mRecentRecords[recordIndex];
            if (record == null)
            {
                return;
            }
            FileItem item = record.MenuItem as FileItem;
            if (item == null)
            {
                return;
            }

            if (mRecentFileTooltipTimer == null)
            {
                mRecentFileTooltipTimer = new DispatcherTimer();
                mRecentFileTooltipTimer.Interval = new TimeSpan((int)(TimeSpan.TicksPerMillisecond
                    * System.Windows.Controls.ToolTipService.GetInitialShowDelay(ToolTipService.Setting)));
                mRecentFileTooltipTimer.Tick += new EventHandler(RecentTooltipTimer_Tick);
                mRecentFileTooltipTimer.Tag = new List<object>();
            }
            List<object> tag = mRecentFileTooltipTimer.Tag as List<object>;
            tag.Clear();
            tag.Add(element);
            tag.Add(item);
            mRecentFileTooltipTimer.Start();
        }

        /// <summary>
        /// Shows the document tooltip only if the pointer is still over the element that started
        /// the timer. The host may supply its own tooltip XAML. When it declines, the shared
        /// PreviewToolTip is filled with the path, the modified date, and whichever of version,
        /// last saved by and currently open by are non-empty.
        /// </summary>
        private void RecentTooltipTimer_Tick(object sender, EventArgs e)
        {
            if (mRecentFileTooltipTimer == null)
            {
                return;
            }

            mRecentFileTooltipTimer.Stop();
            List<object> tag = mRecentFileTooltipTimer.Tag as List<object>;
            if (tag == null || tag.Count != 2)
            {
                return;
            }
            FrameworkElement element = tag[0] as FrameworkElement;
            if (element == null)
            {
                return;
            }
            if (!element.IsMouseOver)
            {
                return;
            }

            FileItem item = tag[1] as FileItem;
            if (item == null)
            {
                return;
            }

            mDocumentToolTip.Visibility = Visibility.Visible;
            string strToolTipXaml = null;

            // A true return with empty XAML shows no tooltip.
            if (Menu.CommandTarget.GetExtendedDocumentToolTipXaml(item.PathName, ref strToolTipXaml) == true)
            {
                if (strToolTipXaml != null && strToolTipXaml.Length > 0)
                {
                    mDocumentToolTip.Content = strToolTipXaml;
                    mDocumentToolTip.Show();
                }
            }
            else
            {
                mDocumentToolTip.Content = mDocumentToolTipContent;
                // The host is asked once per FileItem. The loaded flag is set even when the file
                // does not exist, so a missing file keeps empty fields.
                if (item.IsToolTipInfoLoaded == false)
                {
                    string versionInfo = string.Empty;
                    string lastSaveBy = string.Empty;
                    string currentlyOpenBy = string.Empty;
                    if (Menu.CommandTarget != null && File.Exists(item.PathName))
                    {
                        Menu.CommandTarget.LoadDocumentToolTipInfo(item.PathName, ref versionInfo,
                            ref lastSaveBy, ref currentlyOpenBy);
                    }
                    item.VersionInfo = versionInfo;
                    item.LastSaveBy = lastSaveBy;
                    item.CurrentlyOpenBy = currentlyOpenBy;
                    item.IsToolTipInfoLoaded = true;
                }
                mDocumentToolTipContent.Title = item.PathName;
                mDocumentToolTipContent.Items.Clear();
                mDocumentToolTipContent.Items.Add(
                    new PropertyValuePair((string)ComponentManager.Resources["MbDateModified"], item.ModifiedDate.ToString()));
                if (!String.IsNullOrEmpty(item.VersionInfo))
                {
                    mDocumentToolTipContent.Items.Add(
                        new PropertyValuePair((string)ComponentManager.Resources["MbVersionInfo"], item.VersionInfo));
                }
                if (!String.IsNullOrEmpty(item.LastSaveBy))
                {
                    mDocumentToolTipContent.Items.Add(
                        new PropertyValuePair((string)ComponentManager.Resources["MbLastSaveBy"], item.LastSaveBy));
                }
                if (!String.IsNullOrEmpty(item.CurrentlyOpenBy))
                {
                    mDocumentToolTipContent.Items.Add(
                        new PropertyValuePair((string)ComponentManager.Resources["MbCurrentlyOpenBy"], item.CurrentlyOpenBy));
                }
                // The PreviewToolTip template shows the image at most 256 wide and never enlarges
                // it, so the 96-pixel "no preview" image keeps its size.
                mDocumentToolTipContent.Image = GetFilePreview(item);

                mDocumentToolTip.Show();
            }
        }

        /// <summary>
        /// The tooltip closes as soon as the pointer leaves the recent item.
        /// </summary>
        private void RecentListItem_MouseLeave(object sender, MouseEventArgs e)
        {
            mDocumentToolTip.Close();
        }

        /// <summary>
        /// The element's templated parent is the ContentPresenter that holds the menu item.
        /// Branches get no tooltip. The timer is shared with search result items, so the latest
        /// hover wins.
        /// </summary>
        private void MenuTreeItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (System.Windows.Controls.ToolTipService.GetIsEnabled(ToolTipService.Setting) == false)
            {
                return;
            }

            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = presenter.Content as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (menuItem.HasItems)
            {
                return;
            }
            if (mCommandTooltipTimer == null)
            {
                mCommandTooltipTimer = new DispatcherTimer();
                mCommandTooltipTimer.Interval = new TimeSpan((int)(TimeSpan.TicksPerMillisecond
                    * System.Windows.Controls.ToolTipService.GetInitialShowDelay(ToolTipService.Setting)));
                mCommandTooltipTimer.Tick += new EventHandler(CommandTooltipTimer_Tick);
                mCommandTooltipTimer.Tag = new List<object>();
            }
            List<object> tag = mCommandTooltipTimer.Tag as List<object>;
            tag.Clear();
            tag.Add(element);
            tag.Add(menuItem);
            mCommandTooltipTimer.Start();
        }

        /// <summary>
        /// Closes any open command tooltip and asks the host for a new one, passing the item's tags
        /// joined by commas. For example, tags draw and line give "draw,line".
        /// </summary>
        private void CommandTooltipTimer_Tick(object sender, EventArgs e)
        {
            if (mCommandTooltipTimer == null)
            {
                return;
            }

            mCommandTooltipTimer.Stop();
            List<object> tag = mCommandTooltipTimer.Tag as List<object>;
            if (tag == null || tag.Count != 2)
            {
                return;
            }
            FrameworkElement element = tag[0] as FrameworkElement;
            if (element == null)
            {
                return;
            }
            if (!element.IsMouseOver)
            {
                return;
            }

            MenuBrowserMenuItem menuItem = tag[1] as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }

            if (Menu.CommandTarget != null)
            {
                Menu.CommandTarget.CloseCommandToolTip(true);
                string strTags="";
                if( menuItem.Tags.Count > 0 )
                {
                    strTags = menuItem.Tags[0];
                    for( int i = 1; i < menuItem.Tags.Count; ++i )
                    { 
                        strTags = strTags + ',' + menuItem.Tags[i];
                    }
                }
                Menu.CommandTarget.ShowCommandToolTip(menuItem.UID, menuItem.HeaderText, 
                    menuItem.Shortcut, menuItem.CommandDisplayName, menuItem.HelpString,
                    strTags);
            }
        }

        /// <summary>
        /// Also used for search results through SearchResultsItem_MouseLeave.
        /// </summary>
        private void MenuTreeItem_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Menu.CommandTarget != null)
            {
                Menu.CommandTarget.CloseCommandToolTip(true);
            }
        }

        /// <summary>
        /// Branches are left to the tree's own expansion. Leaves are recorded as recent actions and
        /// run, with the tooltip closed first.
        /// </summary>
        private void MenuTreeItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsInContextMenu())
            {
                return;
            }
            if (Menu.CommandTarget != null)
            {
                Menu.CommandTarget.CloseCommandToolTip(false);
            }
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = presenter.Content as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (!menuItem.HasItems)
            {
                Menu.CommandTarget.AddRecentAction(menuItem.ActionPath, menuItem.Macro);
                ExecuteLeafMenuItem(menuItem);
                if (e != null)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Makes the selection follow the pointer: the hovered item's container is selected only if
        /// it accepted focus.
        /// </summary>
        private void MenuTreeItem_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = presenter.Content as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            TreeViewItem tvItem = FindTreeViewItem(menuItem, mMenuTree.Items,
                mMenuTree.ItemContainerGenerator, true);
            if (tvItem != null && tvItem.Focus() == true)
            {
                tvItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Does the same for the expander area of a branch, which has no ContentPresenter. It acts
        /// only while the pointer is over the template part named Expander.
        /// </summary>
        private void MenuTreeItemContainer_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            FrameworkElement expander = element.FindName("Expander") as FrameworkElement;
            if (expander == null)
            {
                return;
            }
            if (!expander.IsMouseOver)
            {
                return;
            }
            TreeViewItem tvItem = element.TemplatedParent as TreeViewItem;
            if (tvItem != null && tvItem.Focus() == true)
            {
                tvItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Keeps MenuTreeItem_Expanded attached only to the selected item's container: it is
        /// removed from the old selection and added to the new one. If the old value is not a menu
        /// item, the method returns before handling the new one.
        /// </summary>
        private void MenuTree_SelectedItemChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.OldValue != null && e.OldValue != DependencyProperty.UnsetValue)
            {
                MenuBrowserMenuItem oldMenu = e.OldValue as MenuBrowserMenuItem;
                if (oldMenu == null)
                {
                    return;
                }
                TreeViewItem oldTvItem =
                    FindTreeViewItem(oldMenu, mMenuTree.Items,
                        mMenuTree.ItemContainerGenerator, true);
                if (oldTvItem != null)
                {
                    oldTvItem.Expanded -= MenuTreeItem_Expanded;
                }
            }
            if (e.NewValue != null && e.NewValue != DependencyProperty.UnsetValue)
            {
                MenuBrowserMenuItem newMenu = e.NewValue as MenuBrowserMenuItem;
                if (newMenu == null)
                {
                    return;
                }
                TreeViewItem newTvItem =
                    FindTreeViewItem(newMenu, mMenuTree.Items,
                        mMenuTree.ItemContainerGenerator, true);
                if (newTvItem != null)
                {
                    newTvItem.Expanded += MenuTreeItem_Expanded;
                }
            }
        }

        /// <summary>
        /// Populates a lazily loaded item, then waits for the next layout pass, when the child
        /// containers exist. It brings the last child into view and then the item itself, so as
        /// many children as fit show under the header. The layout handler removes itself, so it
        /// runs once per expansion.
        /// </summary>
        private void MenuTreeItem_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            MenuBrowserMenuItem menu = tvi.Header as MenuBrowserMenuItem;
            if (menu.IsLazyLoaded && Menu.CommandTarget != null)
            {
                Menu.CommandTarget.PopulateLazyNode(menu.UID);
            }
            if (!tvi.HasItems)
            {
                return;
            }

            EventHandler layoutHandler = null;
            layoutHandler = (unused1, unused2) =>
            {
                tvi.LayoutUpdated -= layoutHandler;
                System.Windows.Controls.ItemContainerGenerator itemContainerGenerator = tvi.ItemContainerGenerator;
                if (itemContainerGenerator != null)
                {
                    TreeViewItem lastTvi = itemContainerGenerator.ContainerFromIndex(tvi.Items.Count - 1) as TreeViewItem;
                    if (lastTvi != null)
                    {
                        lastTvi.BringIntoView();
                        tvi.BringIntoView();
                    }
                }
            };

            tvi.LayoutUpdated += layoutHandler;
         }

        /// <summary>
        /// Hovering selects the list item, and focus follows only in the recent list.
        /// </summary>
        private void RecentOrSearchItemContainer_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ListBoxItem listItem = element.TemplatedParent as ListBoxItem;
            if (listItem != null)
            {
                listItem.IsSelected = true;
                if (mRecentList.IsAncestorOf(listItem))
                {
                    listItem.Focus();
                }
            }
        }

        /// <summary>
        /// Moving over a group header clears the recent list's selection and focuses the header.
        /// </summary>
        private void RecentListItemGroupHeader_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            mRecentList.SelectedIndex = -1;
            element.Focus();
        }

        /// <summary>
        /// Search result elements carry the menu item in Tag instead of through a ContentPresenter.
        /// Otherwise this follows MenuTreeItem_MouseEnter.
        /// </summary>
        private void SearchResultsItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (System.Windows.Controls.ToolTipService.GetIsEnabled(ToolTipService.Setting) == false)
            {
                return;
            }

            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = element.Tag as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (menuItem.HasItems)
            {
                return;
            }
            if (mCommandTooltipTimer == null)
            {
                mCommandTooltipTimer = new DispatcherTimer();
                mCommandTooltipTimer.Interval = new TimeSpan((int)(TimeSpan.TicksPerMillisecond
                    * System.Windows.Controls.ToolTipService.GetInitialShowDelay(ToolTipService.Setting)));
                mCommandTooltipTimer.Tick += new EventHandler(CommandTooltipTimer_Tick);
                mCommandTooltipTimer.Tag = new List<object>();
            }
            List<object> tag = mCommandTooltipTimer.Tag as List<object>;
            tag.Clear();
            tag.Add(element);
            tag.Add(menuItem);
            mCommandTooltipTimer.Start();
        }

        private void SearchResultsItem_MouseLeave(object sender, MouseEventArgs e)
        {
            MenuTreeItem_MouseLeave(sender, e);
        }

        /// <summary>
        /// Closes the command tooltip and passes the item to ExecuteSearchResultItem, which reveals
        /// branches and runs leaves.
        /// </summary>
        private void SearchResultsItem_MouseLeftButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            if (IsInContextMenu())
            {
                return;
            }
            if (Menu.CommandTarget != null)
            {
                Menu.CommandTarget.CloseCommandToolTip(false);
            }
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            MenuBrowserMenuItem item = element.Tag as MenuBrowserMenuItem;
            if (item == null)
            {
                return;
            }
            ExecuteSearchResultItem(item);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds visible tree items whose header contains the key with its underscore marker, such
        /// as _F for F, and keeps only the matches at the largest nesting level found. Pressing the
        /// same key again advances mAccessKeyIndex and wraps to 0, while a new key restarts at the
        /// first match. A branch match is expanded, and a leaf that is the only match is recorded
        /// and run at once.
        /// </summary>
        private void AccessKey_Pressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!mbAccessKeyToBeHandled)
            {
                return;
            }
            mbAccessKeyToBeHandled = false;

            if (mAccessKey != e.Key)
            {
                mAccessKeyIndex = -1;
            }
            mAccessKey = e.Key;
            if (mAccessKeyItems == null)
            {
                mAccessKeyItems = new List<TreeViewItem>();
            }
            mAccessKeyItems.Clear();
            string accessKey = "_" + e.Key.ToUpper();
            List<TreeViewItem> items = null;
            List<int> levels = null;
            FindTreeViewItemsByAccessKey(accessKey, mMenuTree.Items,
                mMenuTree.ItemContainerGenerator, 0, ref items, ref levels);
            if (items != null)
            {
                // select the item with the highest partent level
                List<int> currentLevelItems=new List<int>();
                // Example: match levels [0, 2, 1, 2] end with indexes 1 and 3 kept, the two
                // matches at level 2.
                currentLevelItems.Add(0);
                for (int i = 1; i < levels.Count; i++)
                {
                    if (levels[i] > levels[currentLevelItems[0]])
                    {
                        currentLevelItems.Clear();
                        currentLevelItems.Add(i);
                    }
                    else if (levels[i] == levels[currentLevelItems[0]])
                    {
                        currentLevelItems.Add(i);
                    }
                }
                foreach (int currentIndex in currentLevelItems)
                {
                    mAccessKeyItems.Add(items[currentIndex]);
                }
            }

            if (mAccessKeyItems != null && mAccessKeyItems.Count > 0)
            {
                mAccessKeyIndex++;
                if (mAccessKeyIndex >= mAccessKeyItems.Count)
                {
                    mAccessKeyIndex = 0;
                }
                mAccessKeyItems[mAccessKeyIndex].IsSelected = true;
                mAccessKeyItems[mAccessKeyIndex].Focus();
                if (mAccessKeyItems[mAccessKeyIndex].HasItems)
                {
                    mAccessKeyItems[mAccessKeyIndex].IsExpanded = true;
                }
                else
                {
                    if (mAccessKeyItems.Count == 1)
                    {
                        MenuBrowserMenuItem menuItem =
                            mAccessKeyItems[mAccessKeyIndex].Header
                            as MenuBrowserMenuItem;
                        if (menuItem == null)
                        {
                            return;
                        }
                        Menu.CommandTarget.AddRecentAction(menuItem.ActionPath, menuItem.Macro);
                        ExecuteLeafMenuItem(menuItem);
                        if (e != null)
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
            else
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element == null || !mMenuTree.IsAncestorOf(element))
                {
                    return;
                }
                ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
                if (presenter == null)
                {
                    return;
                }
                MenuBrowserMenuItem menu = presenter.Content as MenuBrowserMenuItem;
                if (menu == null)
                {
                    return;
                }
                if (menu.Parent is MenuBrowserMenu)
                {
                    mMainMenuList.SelectedItem = menu;
                }
            }
        }

        /// <summary>
        /// Focuses the hovered list's selected item. MenuListControlByMouse becomes false when the
        /// pointer is below the bottom edge of the list's last item, and true otherwise.
        /// </summary>
        private void MenuList_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ListBox listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }
            FocusMenuList(listBox);
            // detect control by mouse
            bool bControlByMouse = true;

            ListBoxItem item = listBox.ItemContainerGenerator.
                ContainerFromIndex(listBox.Items.Count - 1) as ListBoxItem;
            Point ptItem = Mouse.GetPosition(item);
            if (ptItem.Y > item.ActualHeight)
            {
                bControlByMouse = false;
            }
            MenuListControlByMouse = bControlByMouse;
        }

        /// <summary>
        /// notOwner is the list that contains the item. The item's index is found by comparing
        /// containers, and a 500 ms hover timer starts holding the index, the container and the
        /// list.
        /// </summary>
        private void MenuListItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            bool bFooterMenuItem = mFooterMenuList.IsAncestorOf(item);
            ListBox notOwner = bFooterMenuItem ? mFooterMenuList : mMainMenuList;
            int nItemIndex = -1;
            for (int i = 0; i < notOwner.Items.Count; i++)
            {
                ListBoxItem mul = notOwner.ItemContainerGenerator.ContainerFromIndex(i)
                    as ListBoxItem;
                if (mul == item)
                {
                    nItemIndex = i;
                    break;
                }
            }
            if (nItemIndex >= notOwner.Items.Count || nItemIndex < 0)
            {
                return;
            }
            MenuBrowserMenuItem mi = notOwner.Items[nItemIndex] as MenuBrowserMenuItem;

            if (mMouseHoverTimer == null)
            {
                mMouseHoverTimer = new DispatcherTimer();
                mMouseHoverTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 500);
                mMouseHoverTimer.Tick += new EventHandler(MouseHoverTimer_Tick);
                mMouseHoverTimer.Tag = new List<object>();
            }
            List<object> tag = mMouseHoverTimer.Tag as List<object>;
            tag.Clear();
            tag.Add(nItemIndex);
            tag.Add(item);
            tag.Add(notOwner);
            mMouseHoverTimer.Start();
        }

        /// <summary>
        /// Selects the hovered entry only if the pointer is still on it and it is not already
        /// selected. It then focuses the entry and calls that list's selection handler directly.
        /// </summary>
        private void MouseHoverTimer_Tick(object sender, EventArgs e)
        {
            mMouseHoverTimer.Stop();
            List<object> tag = mMouseHoverTimer.Tag as List<object>;
            if (tag == null || tag.Count != 3)
            {
                return;
            }
            int nItemIndex = (int)tag[0];
            ListBoxItem item = tag[1] as ListBoxItem;
            if (item == null)
            {
                return;
            }
            if (!item.IsMouseOver)
            {
                return;
            }
            ListBox notOwner = tag[2] as ListBox;
            if (nItemIndex == notOwner.SelectedIndex)
            {
                return;
            }

            notOwner.SelectedIndex = nItemIndex;
            item.Focus();
            if (notOwner == mMainMenuList)
            {
                MainMenuList_SelectionChanged(null, null);
            }
            else
            {
                FooterMenuList_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Keyboard focus selects the item, so arrow navigation changes the selection and raises
        /// the list's SelectionChanged.
        /// </summary>
        private void MainMenuListItem_GotKeyboardFocus(object sender,
            KeyboardFocusChangedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            item.IsSelected = true;
        }

        /// <summary>
        /// Same as the main list: focus selects, and selection fills the recent pane.
        /// </summary>
        private void FooterMenuListItem_GotKeyboardFocus(object sender,
            KeyboardFocusChangedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            item.IsSelected = true;
        }

        /// <summary>
        /// Focus selects the recent item, so keyboard navigation keeps SelectedItem in step for
        /// RecentList_PreviewKeyDown.
        /// </summary>
        private void RecentListItem_GotKeyboardFocus(object sender,
            KeyboardFocusChangedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }
            item.IsSelected = true;
        }

        /// <summary>
        /// Runs the first record whose number text, without underscores, equals the key string, so
        /// _3 matches a key string of 3. Unlike tree access keys, the item is not recorded as a
        /// recent action first.
        /// </summary>
        private void RecentListItemAccessKey_Pressed(object sender, AccessKeyPressedEventArgs e)
        {
            if (!mbAccessKeyToBeHandled)
            {
                return;
            }
            mbAccessKeyToBeHandled = false;
            foreach (RecentRecord record in mRecentRecords)
            {
                if (record.NumberText.Replace("_", "") == e.Key)
                {
                    ExecuteLeafMenuItem(record.MenuItem);
                    if (e != null)
                    {
                        e.Handled = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Arrow keys hand control back to the keyboard by clearing MenuListControlByMouse.
        /// </summary>
        private void MenuList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                MenuListControlByMouse = false;
            }
        }

        private void MenuList_MouseLeave(object sender, MouseEventArgs e)
        {
            MenuListControlByMouse = false;
        }

        /// <summary>
        /// Replaces the shared context menu with a fresh one. The old menu's Closed handler stays
        /// on the old instance.
        /// </summary>
        private void NewContextMenu()
        {
            mContextMenu = new ContextMenu();
            mContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
        }

        /// <summary>
        /// Removes a trailing separator left by the builders, then opens the menu only if entries
        /// remain. mbInContextMenu is kept in step with IsOpen.
        /// </summary>
        private void OpenContextMenu()
        {
            if (mContextMenu.Items.Count > 0)
            {
                // Remove the last separator
                Separator item = mContextMenu.Items.GetItemAt(mContextMenu.Items.Count - 1) as Separator;
                if (item != null)
                {
                    mContextMenu.Items.Remove(item);
                }

                if (mContextMenu.Items.Count > 0)
                {
                    mContextMenu.IsOpen = true;
                    mbInContextMenu = true;
                }
                else
                {
                    mContextMenu.IsOpen = false;
                    mbInContextMenu = false;
                }
            }
            else
            {
                mContextMenu.IsOpen = false;
                mbInContextMenu = false;
            }
        }

        private bool IsInContextMenu()
        {
            return mbInContextMenu;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            mbInContextMenu = false;
        }

        /// <summary>
        /// Pattern shared by every right-click handler below: fill the shared menu and open it. If
        /// opening throws, a new menu is created, filled again and opened once more, and a second
        /// failure is ignored. The event is marked handled either way.
        /// </summary>
        private void BlankArea_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddBlankAreaContextMenu();
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddBlankAreaContextMenu();
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right-click on the empty part of the recent pane offers the arrange and thumbnail
        /// submenus where they apply.
        /// </summary>
        private void RecentListBlankArea_MouseRightButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            AddRecentListBlankAreaContextMenu();
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddRecentListBlankAreaContextMenu();
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds the text editing menu for the search box.
        /// </summary>
        private void SearchTextBox_MouseRightButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            AddSearchTextBoxContextMenu();
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddSearchTextBoxContextMenu();
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right-click on a main or footer list. The builder decides from which element is under
        /// the pointer.
        /// </summary>
        private void MenuList_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddLeftListItemContextMenu();
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddLeftListItemContextMenu();
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// The element's Tag holds the record's index in mRecentRecords.
        /// </summary>
        private void RecentListItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            int recordIndex = int.Parse(element.Tag.ToString());
            RecentRecord record = mRecentRecords[recordIndex];
            if (record == null)
            {
                return;
            }
            AddRecentListItemContextMenu(record);
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddRecentListItemContextMenu(record);
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right-click on a tree item's content offers Execute and Customize QAT for that item.
        /// </summary>
        private void MenuTreeItem_MouseRightButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return;
            }
            MenuBrowserMenuItem menuItem = presenter.Content as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            AddMenuTreeItemContextMenu(menuItem);
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddMenuTreeItemContextMenu(menuItem);
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only the expander part of a branch offers the folder menu.
        /// </summary>
        private void MenuTreeItemContainer_MouseRightButtonUp(object sender,
            MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            FrameworkElement expander = element.FindName("Expander") as FrameworkElement;
            if (expander == null)
            {
                return;
            }
            if (!expander.IsMouseOver)
            {
                return;
            }
            TreeViewItem tvItem = element.TemplatedParent as TreeViewItem;
            if (tvItem == null)
            {
                return;
            }
            AddMenuTreeFolderItemContextMenu(tvItem);
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddMenuTreeFolderItemContextMenu(tvItem);
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Right-click on the Options button.
        /// </summary>
        private void ButtonOptions_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddButtonOptionsContextMenu();
            try
            {
                OpenContextMenu();
            }
            catch
            {
                // OpenContextMenu failed, try again using a new context menu
                NewContextMenu();
                AddButtonOptionsContextMenu();
                try
                {
                    OpenContextMenu();
                }
                catch
                {
                    // do nothing if we still fail to open
                }
            }
            e.Handled = true;
        }

        private void ContextMenu_Options_Click(object sender, RoutedEventArgs e)
        {
            ButtonOptions_Click(sender, e);
        }

        /// <summary>
        /// Tag is the group mode index. Setting the combo raises its SelectionChanged, which
        /// rebuilds and regroups the pane.
        /// </summary>
        private void ContextMenu_GroupBy_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                mcmbGroupBy.SelectedIndex = (int)((sender as System.Windows.Controls.MenuItem).Tag);
            }
        }

        /// <summary>
        /// Tag is the thumbnail size index. The combo's SelectionChanged swaps the images.
        /// </summary>
        private void ContextMenu_ThumbnailSize_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.MenuItem)
            {
                mcmbThumbnailSize.SelectedIndex = (int)((sender as System.Windows.Controls.MenuItem).Tag);
            }
        }

        /// <summary>
        /// Emptying the text raises TextChanged, which cancels the search.
        /// </summary>
        private void ContextMenu_ClearSearch_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.Text = "";
        }

        private void ContextMenu_Undo_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.Undo();
        }

        private void ContextMenu_Cut_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.Cut();
        }

        private void ContextMenu_Copy_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.Copy();
        }

        private void ContextMenu_Paste_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.Paste();
        }

        /// <summary>
        /// Removes the selected range by rebuilding the text, and TextChanged then runs the search
        /// again on the remaining text.
        /// </summary>
        private void ContextMenu_Delete_Click(object sender, RoutedEventArgs e)
        {
            string strNewText = mSearchTextBox.Text;
            // remove the selected text
            strNewText = strNewText.Remove(mSearchTextBox.SelectionStart, mSearchTextBox.SelectionLength);
            mSearchTextBox.Text = strNewText;
        }

        private void ContextMenu_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            mSearchTextBox.SelectAll();
        }

        private void ContextMenu_Cui_Click(object sender, RoutedEventArgs e)
        {
            Cui_Click(null, null);
            e.Handled = true;
        }

        private void ContextMenu_QuickCui_Click(object sender, RoutedEventArgs e)
        {
            QuickCui_Click(null, null);
            e.Handled = true;
        }

        /// <summary>
        /// Hides the browser, then asks for confirmation through a task dialog loaded from a XAML
        /// resource. On Yes it clears the model's recent file list, rebuilds the recent pane from
        /// the footer selection and tells the host to clear its list; false selects documents.
        /// </summary>
        private void ContextMenu_ClearRecentDocsList_Click(object sender, RoutedEventArgs e)
        {
            TaskDialog td = new TaskDialog();
            Uri uri = new Uri("/AlneRa;component/menubrowser/menubrowserTaskDialogs.xaml", UriKind.Relative);
            td.Load(uri, "ClearAllDocumentsTaskDialog", null);
            MenuBrowserWindow.Hide();
            if (e != null)
            {
                e.Handled = true;
            }
            if (td.Show(MenuBrowserWindow.ParentHwnd)
                == (int)YesOrNoChoice.Yes)
            {
                Menu.ClearRecentFilesList();
                FooterMenuList_SelectionChanged(null, null);
                Menu.CommandTarget.ClearRecentList(false);
            }
        }

        /// <summary>
        /// Same as the document case, but for recent actions; true tells the host to clear its
        /// action list.
        /// </summary>
        private void ContextMenu_ClearRecentActionList_Click(object sender, RoutedEventArgs e)
        {
            TaskDialog td = new TaskDialog();
            Uri uri = new Uri("/AlneRa;component/menubrowser/menubrowserTaskDialogs.xaml", UriKind.Relative);
            td.Load(uri, "ClearAllActionsTaskDialog", null);
            MenuBrowserWindow.Hide();
            if (e != null)
            {
                e.Handled = true;
            }
            if (td.Show(MenuBrowserWindow.ParentHwnd) == (int)YesOrNoChoice.Yes)
            {
                Menu.ClearRecentActionsList();
                FooterMenuList_SelectionChanged(null, null);
                Menu.CommandTarget.ClearRecentList(true);
            }
        }

        /// <summary>
        /// Context menu counterpart of ButtonPin_Click. The file's position comes from IndexOf on
        /// Menu.RecentFileList, and the view is refreshed instead of a button image being set.
        /// </summary>
        private void ContextMenu_PinRecent_Click(object sender, RoutedEventArgs e)
        {
            RecentRecord record =
                (sender as System.Windows.Controls.MenuItem).Tag as RecentRecord;
            if (record == null)
            {
                return;
            }
            bool bPin = false;
            if (record.PinImage == GetPinImageSource(true))
            {
                bPin = true;
            }
            if (IsRecentFileMode())
            {
                // The file's index in the recent file list, as the pin button finds it
                int fileIndex = Menu.RecentFileList.IndexOf(record.MenuItem);
                if (fileIndex < 0)
                {
                    return;
                }
                Menu.CommandTarget.PinRecentFile(fileIndex, !bPin);
            }
            else if (IsRecentActionMode())
            {
                Menu.CommandTarget.PinRecentAction(record.RecordIndex, !bPin);
            }
            record.PinImage = GetPinImageSource(!bPin);
            mRecentRecordsView.Refresh();
        }

        /// <summary>
        /// Runs the item in Tag without recording it as a recent action.
        /// </summary>
        private void ContextMenu_Execute_Click(object sender, RoutedEventArgs e)
        {
            MenuBrowserMenuItem menuItem =
                (sender as System.Windows.Controls.MenuItem).Tag as MenuBrowserMenuItem;
            if (menuItem == null)
            {
                return;
            }
            ExecuteLeafMenuItem(menuItem);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The entry's Name, set by the context menu builders, picks the way the file is opened.
        /// Open and SwitchTo call OpenFile, and the other names pass read-only and partial flags to
        /// OpenFileEx. The window is hidden afterwards.
        /// </summary>
        private void ContextMenu_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            FileItem item =
                (sender as System.Windows.Controls.MenuItem).Tag as FileItem;
            if (item == null)
            {
                return;
            }
            if (Menu.CommandTarget == null)
            {
                return;
            }
            switch ((sender as System.Windows.Controls.MenuItem).Name)
            {
                case "Open":
                case "SwitchTo":
                    Menu.CommandTarget.OpenFile(item.PathName, item.DocTitle);
                    break;
                case "ReadOnlyOpen":
                    Menu.CommandTarget.OpenFileEx(item.PathName, true, false);
                    break;
                case "PartialOpen":
                    Menu.CommandTarget.OpenFileEx(item.PathName, false, true);
                    break;
                case "PartialReadOnlyOpen":
                    Menu.CommandTarget.OpenFileEx(item.PathName, true, true);
                    break;
                default:
                    break;
            }
            if (MenuBrowserWindow != null)
            {
                MenuBrowserWindow.Hide();
            }
        }

        /// <summary>
        /// Passes the item's macro, header text and UID to the host.
        /// </summary>
        private void ContextMenu_AddToQAT_Click(object sender, RoutedEventArgs e)
        {
            if (Menu.CommandTarget == null)
            {
                return;
            }
            MenuBrowserMenuItem item =
                (sender as System.Windows.Controls.MenuItem).Tag as MenuBrowserMenuItem;
            if (item == null)
            {
                return;
            }
            Menu.CommandTarget.AddToQAT(item.Macro, item.HeaderText, item.UID);
        }

        /// <summary>
        /// Toggles only the clicked folder.
        /// </summary>
        private void ContextMenu_ExpandOrCollapse_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvItem = (sender as System.Windows.Controls.MenuItem).Tag as TreeViewItem;
            if (tvItem == null)
            {
                return;
            }
            tvItem.IsExpanded = !tvItem.IsExpanded;
        }

        /// <summary>
        /// Expands or collapses the folder and everything beneath it, in the opposite direction to
        /// the folder's current state.
        /// </summary>
        private void ContextMenu_ExpandOrCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvItem = (sender as System.Windows.Controls.MenuItem).Tag as TreeViewItem;
            if (tvItem == null)
            {
                return;
            }
            ExpandOrCollapseTreeViewItem(tvItem, !tvItem.IsExpanded);
        }

        /// <summary>
        /// Sets the item's expansion and lays it out so its child containers exist, then recurses
        /// into each child, so collapsing also collapses nested levels.
        /// </summary>
        private void ExpandOrCollapseTreeViewItem(TreeViewItem tvItem, bool bExpand)
        {
            if (!tvItem.HasItems)
            {
                return;
            }

            if (tvItem.ItemContainerGenerator == null)
            {
                return;
            }

            tvItem.IsExpanded = bExpand;
            tvItem.UpdateLayout();

            for (int i = 0; i < tvItem.Items.Count; i++)
            {
                TreeViewItem child = tvItem.ItemContainerGenerator.ContainerFromIndex(i)
                    as TreeViewItem;
                if (child != null)
                {
                    ExpandOrCollapseTreeViewItem(child, bExpand);
                }
            }
        }

        /// <summary>
        /// All overloads lead to the full form. It takes the header from the localized resource
        /// plus an optional suffix, sets Name for ContextMenu_OpenFile_Click, stores Tag for the
        /// click handler, and adds the item to the given collection.
        /// </summary>
        private System.Windows.Controls.MenuItem AddContextMenuItem(
            System.Windows.Controls.ItemCollection parentItems,
            string resKey, RoutedEventHandler handler, object Tag, bool IsEnabled, string strAppendToHeader)
        {
            return AddContextMenuItem(null, parentItems, resKey, handler, Tag, IsEnabled, strAppendToHeader);
        }
                            
        private System.Windows.Controls.MenuItem AddContextMenuItem(
            string itemName,
            System.Windows.Controls.ItemCollection parentItems,
            string resKey, RoutedEventHandler handler, object Tag, bool IsEnabled, string strAppendToHeader)
        {
            System.Windows.Controls.MenuItem currentItem = new System.Windows.Controls.MenuItem();
            currentItem.Name = itemName;
            currentItem.Header = (string)ComponentManager.Resources[resKey] + strAppendToHeader;
            currentItem.Tag = Tag;
            currentItem.IsEnabled = IsEnabled;
            currentItem.Click += new RoutedEventHandler(handler);
            parentItems.Add(currentItem);

            return currentItem;
        }

        /// <summary>
        /// Adds to the shared context menu, with a Name and no header suffix.
        /// </summary>
        private System.Windows.Controls.MenuItem AddContextMenuItem(
            string itemName,
            string resKey, RoutedEventHandler handler, object Tag, bool IsEnabled)
        {
            return AddContextMenuItem(itemName, mContextMenu.Items, resKey, handler, Tag, IsEnabled, "");
        }

        /// <summary>
        /// Adds to the shared context menu, without a Name or a header suffix.
        /// </summary>
        private System.Windows.Controls.MenuItem AddContextMenuItem(
            string resKey, RoutedEventHandler handler, object Tag, bool IsEnabled)
        {
            return AddContextMenuItem(mContextMenu.Items, resKey, handler, Tag, IsEnabled, "");
        }

        private System.Windows.Controls.MenuItem AddContextMenuItem(
            string resKey, RoutedEventHandler handler, object Tag, bool IsEnabled, string strAppendToHeader)
        {
            return AddContextMenuItem(mContextMenu.Items, resKey, handler, Tag, IsEnabled, strAppendToHeader);
        }

        /// <summary>
        /// Adds Options only when the host shows the Options button, and returns null otherwise.
        /// </summary>
        private System.Windows.Controls.MenuItem AddOptionsContextMenu()
        {
            if (Menu.ShowOptionButton)
            {
                return AddContextMenuItem("MbOptions...", ContextMenu_Options_Click, null, true);
            }
            return null;
        }

        private System.Windows.Controls.MenuItem AddClearRecentDocsListContextMenu()
        {
            return AddContextMenuItem("MbClearRecentDocsList", ContextMenu_ClearRecentDocsList_Click, null, true);
        }

        private System.Windows.Controls.MenuItem AddClearRecentActionListContextMenu()
        {
            return AddContextMenuItem("MbClearRecentActionList", ContextMenu_ClearRecentActionList_Click, null, true);
        }

        /// <summary>
        /// The entry is enabled only when CheckinQAT returns false for the item's UID. Without a
        /// command target it stays disabled.
        /// </summary>
        private System.Windows.Controls.MenuItem AddAddToQATContextMenu(MenuBrowserMenuItem menuItem)
        {
            bool bChecked = false;
            if (Menu.CommandTarget != null)
            {
                bChecked = !Menu.CommandTarget.CheckinQAT(menuItem.UID);
            }
            return AddContextMenuItem("MbAddToQAT", ContextMenu_AddToQAT_Click, menuItem, bChecked);
        }

        /// <summary>
        /// Uses the cached CanExecute answer for QUICKCUI.
        /// </summary>
        private System.Windows.Controls.MenuItem AddCustomizeQATContextMenu()
        {
            if (CanExecute("QUICKCUI"))
            {
                return AddContextMenuItem("MbCustomizeQAT", ContextMenu_QuickCui_Click, null, true);
            }
            return null;
        }

        /// <summary>
        /// Separators that end up last are removed again by OpenContextMenu.
        /// </summary>
        private void AddSeparator()
        {
            mContextMenu.Items.Add(new Separator());
        }

        /// <summary>
        /// Clears the menu and offers only Options, so the menu may end up empty and stay closed.
        /// </summary>
        private void AddBlankAreaContextMenu()
        {
            mContextMenu.Items.Clear();
            AddOptionsContextMenu();
        }

        /// <summary>
        /// Recent files get an arrange-by submenu with one checked entry per group mode. Recent and
        /// open files get a thumbnails submenu. Options comes last, and recent actions get only
        /// Options.
        /// </summary>
        private void AddRecentListBlankAreaContextMenu()
        {
            mContextMenu.Items.Clear();
            if (IsRecentFileMode() || IsOpenedFileMode())
            {
                if (IsRecentFileMode())
                {
                    System.Windows.Controls.MenuItem groupByItem = new System.Windows.Controls.MenuItem();
                    groupByItem.Header = (string)ComponentManager.Resources["MbArrangeDocumentsBy"];
                    for (int i = 0; i < (int)GroupMode.GroupModeCount; i++)
                    {
                        System.Windows.Controls.MenuItem loitem = 
                            AddContextMenuItem(groupByItem.Items, "MbGroupByItem" + i, ContextMenu_GroupBy_Click, i, true, "");
                        if (mcmbGroupBy.SelectedIndex == i)
                        {
                            loitem.IsChecked = true;
                        }
                    }
                    mContextMenu.Items.Add(groupByItem);
                }
                
                System.Windows.Controls.MenuItem thumbnailSizeItem = new System.Windows.Controls.MenuItem();
                thumbnailSizeItem.Header = (string)ComponentManager.Resources["MbThumbnails"];
                for (int i = 0; i < (int)ThumbnailSize.ThumbnailSizeCount; i++)
                {
                    System.Windows.Controls.MenuItem item = AddContextMenuItem(thumbnailSizeItem.Items,
                        "MbThumbnailSizeItem" + i, ContextMenu_ThumbnailSize_Click, i, true, "");
                    if (mcmbThumbnailSize.SelectedIndex == i)
                    {
                        item.IsChecked = true;
                    }
                }
                mContextMenu.Items.Add(thumbnailSizeItem);
                AddSeparator();
            }

            AddOptionsContextMenu();
        }

        /// <summary>
        /// Each entry's enabled state reflects the box at right-click time. Cut, Copy and Delete
        /// need a selection, and Paste needs non-empty clipboard text.
        /// </summary>
        private void AddSearchTextBoxContextMenu()
        {
            mContextMenu.Items.Clear();
            AddContextMenuItem("MbClearSearch", ContextMenu_ClearSearch_Click, null,
                mSearchTextBox.Text.Length != 0);
            AddSeparator();
            AddContextMenuItem("MbUndo", ContextMenu_Undo_Click, null, mSearchTextBox.CanUndo);
            AddSeparator();
            AddContextMenuItem("MbCut", ContextMenu_Cut_Click, null,
                mSearchTextBox.SelectedText.Length != 0);
            AddContextMenuItem("MbCopy", ContextMenu_Copy_Click, null,
                mSearchTextBox.SelectedText.Length != 0);
            AddContextMenuItem("MbPaste", ContextMenu_Paste_Click, null,
                System.Windows.Clipboard.GetText().Length != 0);
            AddContextMenuItem("MbDelete", ContextMenu_Delete_Click, null,
                mSearchTextBox.SelectedText.Length != 0);
            AddSeparator();
            AddContextMenuItem("MbSelectAll", ContextMenu_SelectAll_Click, null,
                mSearchTextBox.Text.Length != 0);
        }

        /// <summary>
        /// Over the main list, it offers only Customize, when that command is allowed. Over the
        /// footer, it adds a clear entry for the recent files or recent actions entry under the
        /// pointer, then Options. The footer containers are looked up by FooterMenuType index.
        /// </summary>
        private void AddLeftListItemContextMenu()
        {
            mContextMenu.Items.Clear();
            if (mMainMenuList.IsMouseOver)
            {
                if (CanExecute("CUI"))
                {
                    AddContextMenuItem("MbCustomize", ContextMenu_Cui_Click, null, true);
                }
                return;
            }

            if (((ListBoxItem)(mFooterMenuList.ItemContainerGenerator.
                ContainerFromIndex((int)FooterMenuType.RecentFiles))).IsMouseOver)
            {
                AddClearRecentDocsListContextMenu();
                AddSeparator();
            }
            else if (((ListBoxItem)(mFooterMenuList.ItemContainerGenerator.
                ContainerFromIndex((int)FooterMenuType.RecentActions))).IsMouseOver)
            {
                AddClearRecentActionListContextMenu();
                AddSeparator();
            }

            AddOptionsContextMenu();
        }

        /// <summary>
        /// Chooses the item menu from the current footer mode.
        /// </summary>
        private void AddRecentListItemContextMenu(RecentRecord record)
        {
            mContextMenu.Items.Clear();
            if (IsRecentFileMode())
            {
                AddRecentFileItemContextMenu(record);
            }
            else if (IsOpenedFileMode())
            {
                AddOpenedFileItemContextMenu(record);
            }
            else if (IsRecentActionMode())
            {
                AddRecentActionItemContextMenu(record);
            }
        }

        /// <summary>
        /// Read-only open is enabled for the dwg extension and the auxiliary ones. Both partial
        /// opens need the dwg extension and the host's CanPartiallyOpen. The pin entry reads Unpin
        /// when the record shows the pin image.
        /// </summary>
        private void AddRecentFileItemContextMenu(RecentRecord record)
        {
            FileItem fileItem = record.MenuItem as FileItem;
            if (fileItem != null)
            {
                AddContextMenuItem("Open", "MbOpen", ContextMenu_OpenFile_Click,
                    record.MenuItem, true);
                AddContextMenuItem("ReadOnlyOpen", "MbReadOnlyOpen", ContextMenu_OpenFile_Click,
                    record.MenuItem, Path.GetExtension(fileItem.PathName)
                    == dwgExt || Array.IndexOf(auxExt, Path.GetExtension(fileItem.PathName)) != -1);
                AddContextMenuItem("PartialOpen", "MbPartialOpen", ContextMenu_OpenFile_Click,
                    record.MenuItem, (Path.GetExtension(fileItem.PathName) == dwgExt) &&
                        (Menu.CommandTarget.CanPartiallyOpen(fileItem.PathName)));
                AddContextMenuItem("PartialReadOnlyOpen", "MbPartialReadOnlyOpen", ContextMenu_OpenFile_Click,
                    record.MenuItem, (Path.GetExtension(fileItem.PathName) == dwgExt) &&
                        (Menu.CommandTarget.CanPartiallyOpen(fileItem.PathName)));
            }
            string resKey = (GetPinImageSource(true) == record.PinImage) ? "MbUnpin" : "MbPin";
            AddContextMenuItem(resKey, ContextMenu_PinRecent_Click, record, true);
            AddClearRecentDocsListContextMenu();
            AddSeparator();
            AddOptionsContextMenu();
        }

        /// <summary>
        /// Open documents offer switching to them, then Options.
        /// </summary>
        private void AddOpenedFileItemContextMenu(RecentRecord record)
        {
            AddContextMenuItem("SwitchTo", "MbSwitchTo", ContextMenu_OpenFile_Click,
                    record.MenuItem, true);
            AddSeparator();
            AddOptionsContextMenu();
        }

        /// <summary>
        /// The Execute header is followed by the action's own header text.
        /// </summary>
        private void AddRecentActionItemContextMenu(RecentRecord record)
        {
            System.Windows.Controls.MenuItem menuItem = AddContextMenuItem("MbExecute",
                ContextMenu_Execute_Click, record.MenuItem,
                true, " " + record.MenuItem.Header.ToString());
            string resKey = (GetPinImageSource(true) == record.PinImage) ? "MbUnpin" : "MbPin";
            AddContextMenuItem(resKey, ContextMenu_PinRecent_Click, record, true);
            AddClearRecentActionListContextMenu();
            AddSeparator();
            AddCustomizeQATContextMenu();
            AddSeparator();
            AddOptionsContextMenu();
        }

        /// <summary>
        /// Shows the item's icon at the system small icon size next to Execute.
        /// </summary>
        private void AddMenuTreeItemContextMenu(MenuBrowserMenuItem menuItem)
        {
            mContextMenu.Items.Clear();
            System.Windows.Controls.MenuItem item = AddContextMenuItem("MbExecute",
                ContextMenu_Execute_Click, menuItem, true, " " + menuItem.Header.ToString());
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = (BitmapSource)menuItem.Icon;
            image.Height = SystemParameters.SmallIconHeight;
            image.Width = SystemParameters.SmallIconWidth;
            item.Icon = image;
            AddSeparator();
            AddCustomizeQATContextMenu();
        }

        /// <summary>
        /// Labels follow the folder's current state, so a collapsed folder offers Expand and Expand
        /// All. Items without children get an empty menu, which stays closed.
        /// </summary>
        private void AddMenuTreeFolderItemContextMenu(TreeViewItem tvItem)
        {
            mContextMenu.Items.Clear();
            if (tvItem == null)
            {
                return;
            }
            if (!tvItem.HasItems)
            {
                return;
            }
            string strExpandKey = !tvItem.IsExpanded ? "MbExpand" : "MbCollapse";
            string strAllExpandKey = !tvItem.IsExpanded ? "MbExpandAll" : "MbCollapseAll";
            AddContextMenuItem(strExpandKey, ContextMenu_ExpandOrCollapse_Click, tvItem, true);
            AddContextMenuItem(strAllExpandKey, ContextMenu_ExpandOrCollapseAll_Click, tvItem, true);
            AddSeparator();
            if (CanExecute("CUI"))
            {
                AddContextMenuItem("MbCustomize", ContextMenu_Cui_Click, null, true);
            }
        }

        /// <summary>
        /// Offers Customize QAT when that command is allowed.
        /// </summary>
        private void AddButtonOptionsContextMenu()
        {
            mContextMenu.Items.Clear();
            MenuBrowserMenuItem menuItem = new MenuBrowserMenuItem();
            menuItem.Header = (string)ComponentManager.Resources["MbOptions"] + "...";
            menuItem.Macro = "\x3\x3_options ";
            menuItem.UID = "ID_Preferenc";

            AddCustomizeQATContextMenu();
        }

        /// <summary>
        /// Lays the list out so its containers exist, then attaches the handlers to each realized
        /// container and skips those not generated. It is called again after paging or a footer
        /// change, when new containers appear.
        /// </summary>
        private void AddListBoxItemEvents(ListBox listBox,
            KeyboardFocusChangedEventHandler delegateHanlder,
            MouseEventHandler mouseEventHanlder)
        {
            if (listBox.ItemContainerGenerator != null)
            {
                listBox.UpdateLayout();
                for (int i = 0; i < listBox.Items.Count; i++)
                {
                    ListBoxItem item = listBox.ItemContainerGenerator.ContainerFromIndex(i)
                        as ListBoxItem;
                    if (item != null)
                    {
                        item.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(delegateHanlder);
                        if (mouseEventHanlder != null)
                        {
                            item.MouseEnter += new MouseEventHandler(mouseEventHanlder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without a command target and does not cache that answer.
        /// </summary>
        private bool CanExecute(string command)
        {
            if (Menu.CommandTarget == null)
            {
                return false;
            }
            command = command.ToUpper();
            if (CheckedCommands.ContainsKey(command))
            {
                return (bool)CheckedCommands[command];
            }
            else
            {
                bool result = Menu.CommandTarget.CanExecute(command);
                CheckedCommands.Add(command, result);
                return result;
            }
        }

        /// <summary>
        /// With no selection the list itself takes focus. Otherwise the selected item's container
        /// does, when it exists.
        /// </summary>
        private void FocusMenuList(ListBox listBox)
        {
            if (listBox == null)
            {
                return;
            }
            if (listBox.SelectedIndex == -1)
            {
                listBox.Focus();
                return;
            }

            ListBoxItem item = listBox.ItemContainerGenerator.ContainerFromIndex(
                listBox.SelectedIndex) as ListBoxItem;
            if (item != null)
            {
                item.Focus();
            }
        }

        /// <summary>
        /// Position in the main list's current items, which hold only the current page, or -1.
        /// </summary>
        private int GetIndexInMainMenuList(MenuBrowserMenuItem menuItem)
        {
            for (int i = 0; i < mMainMenuList.Items.Count; i++)
            {
                MenuBrowserMenuItem item = mMainMenuList.Items[i] as MenuBrowserMenuItem;
                if (item == menuItem)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Leaves are recorded as recent actions and run. A branch is revealed instead: menu mode
        /// returns, its top-level ancestor is selected in the main list, which fills the tree, and
        /// each ancestor below the top level is expanded and selected from the item upward. Finally
        /// the item is selected, scrolled into view, and the cursor moved to its top-left corner.
        /// If the top-level item is not on the current page, nothing is revealed.
        /// </summary>
        private void ExecuteSearchResultItem(MenuBrowserMenuItem menuItem)
        {
            if (menuItem.HasItems)
            {
                MenuBrowserMode = MenuBrowserModeEnum.Menu;
                MenuBrowserMenuItem topLevelItem = GetTopLevelMenuItem(menuItem);
                if (topLevelItem == null)
                {
                    return;
                }
                int nIndex = GetIndexInMainMenuList(topLevelItem);
                if (nIndex == -1)
                {
                    return;
                }
                mMainMenuList.SelectedIndex = nIndex;

                MenuBrowserMenuItem treeNode = menuItem;
                TreeViewItem first = null;
                while (!(treeNode.Parent is MenuBrowserMenu))
                {
                    TreeViewItem treeNodeItem = FindTreeViewItem(treeNode,
                        mMenuTree.Items, mMenuTree.ItemContainerGenerator, false);
                    if (treeNodeItem != null)
                    {
                        treeNodeItem.IsExpanded = true;
                        treeNodeItem.IsSelected = true;
                        if (first == null)
                        {
                            first = treeNodeItem;
                        }
                    }
                    treeNode = treeNode.Parent as MenuBrowserMenuItem;
                }
                if (first != null)
                {
                    first.IsSelected = true;
                    first.IsExpanded = true;
                    first.BringIntoView();
                    first.UpdateLayout();
                    // Mouse.GetPosition gives device-independent units relative to the item, and
                    // scaling by DPI / 96 gives pixels. At 144 DPI, a point (30, 10) becomes (45,
                    // 15), and the cursor then moves by (-45, -15).
                    Point pt = Mouse.GetPosition(first);
                    pt.X = (pt.X / 96) * Autodesk.Internal.Windows.ToolTip.DPI;
                    pt.Y = (pt.Y / 96) * Autodesk.Internal.Windows.ToolTip.DPI;
                    OffsetCursor(-Convert.ToInt32(pt.X), -Convert.ToInt32(pt.Y));
                }
            }
            else
            {
                Menu.CommandTarget.AddRecentAction(menuItem.ActionPath, menuItem.Macro);
                ExecuteLeafMenuItem(menuItem);
            }
        }

        /// <summary>
        /// Moves the system cursor by x and y pixels from where it is. Nothing happens unless
        /// GetCursorPos returns 1.
        /// </summary>
        static internal void OffsetCursor(int x, int y)
        {
            System.Drawing.Point pt = new System.Drawing.Point();
            if (GetCursorPos(ref pt) == 1)
            {
                SetCursorPos(pt.X + x, pt.Y + y);
            }
        }

        /// <summary>
        /// Returns the first item in Menu.Items, footer items included, whose upper-cased header
        /// contains the key text, or null.
        /// </summary>
        private MenuBrowserMenuItem FindFirstRootMenuItemByAccessKey(string accessKey)
        {
            foreach (MenuBrowserMenuItem item in Menu.Items)
            {
                if (item.Header.ToString().ToUpper().Contains(accessKey))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first walk over realized, visible containers that descends only into expanded
        /// branches. Each header containing the key adds its container and depth to the two lists,
        /// which are created at the first match. A level whose generator has not produced
        /// containers is skipped, and a missing container ends that level.
        /// </summary>
        private void FindTreeViewItemsByAccessKey(string accessKey,
            ItemCollection items, ItemContainerGenerator icg, int currentLevel,
            ref List<TreeViewItem> tvResultItems, ref List<int> resultItemLevels)
        {
            if (icg == null)
            {
                return;
            }
            if (icg.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }
            for (int i = 0; i < items.Count; i++)
            {
                TreeViewItem container = icg.ContainerFromIndex(i) as TreeViewItem;
                if (container == null)
                {
                    return;
                }
                if (container.IsVisible)
                {
                    MenuBrowserMenuItem item = container.Header as MenuBrowserMenuItem;
                    if (item != null)
                    {
                        // compare by string
                        if (item.Header.ToString().ToUpper().Contains(accessKey))
                        {
                            if (tvResultItems == null)
                            {
                                tvResultItems = new List<TreeViewItem>();
                            }
                            tvResultItems.Add(container);
                            if (resultItemLevels == null)
                            {
                                resultItemLevels = new List<int>();
                            }
                            resultItemLevels.Add(currentLevel);
                        }

                        if (container.HasItems && container.IsExpanded == true)
                        {
                            FindTreeViewItemsByAccessKey(accessKey, container.Items,
                                container.ItemContainerGenerator, currentLevel + 1,
                                ref tvResultItems, ref resultItemLevels);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search for the container whose Header is the given item. With bOnlyVisible
        /// set, hidden containers are skipped and only subtrees with generated containers are
        /// searched. Without it, a branch lacking containers is expanded and laid out so its
        /// children get them, then searched and returned to its former expansion. A missing
        /// container ends the search at that level.
        /// </summary>
        private TreeViewItem FindTreeViewItem(object item, ItemCollection items,
            ItemContainerGenerator icg, bool bOnlyVisible)
        {
            if (icg == null)
            {
                return null;
            }
            for (int i = 0; i < items.Count; i++)
            {
                TreeViewItem container = icg.ContainerFromIndex(i) as TreeViewItem;
                if (container == null)
                {
                    break;
                }
                if (bOnlyVisible && !container.IsVisible)
                {
                    continue;
                }
                if (container.Header == item)
                {
                    return container;
                }

                if (container.HasItems && container.ItemContainerGenerator != null)
                {
                    bool bIsExpanded = container.IsExpanded;
                    if (!bOnlyVisible && container.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        container.IsExpanded = true;
                        container.UpdateLayout();
                    }
                    if (container.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        TreeViewItem childItem =
                            FindTreeViewItem(item, container.Items, container.ItemContainerGenerator, bOnlyVisible);
                        if (!bOnlyVisible && bIsExpanded != container.IsExpanded)
                        {
                            container.IsExpanded = bIsExpanded;
                            container.UpdateLayout();
                        }
                        if (childItem != null)
                        {
                            return childItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order. A file item opens unless it is the active document. An item
        /// with a macro runs that macro. An action item is looked up by its UID as an action path,
        /// and the found item's macro or system command runs. Anything else runs as a system
        /// command. Every non-null item ends with the window hidden.
        /// </summary>
        private void ExecuteLeafMenuItem(MenuBrowserMenuItem menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            if (menuItem is FileItem)
            {
                FileItem fileItem = menuItem as FileItem;
                if (fileItem != Menu.ActiveDocument)
                {
                    Menu.CommandTarget.OpenFile(fileItem.PathName, fileItem.DocTitle);
                }
            }
            else if (!String.IsNullOrEmpty(menuItem.Macro))
            {
                Menu.CommandTarget.Execute(menuItem);
            }
            else if (menuItem is ActionItem)
            {
                ActionItem actionItem = menuItem as ActionItem;
                MenuBrowserMenuItem execMenuItem = Menu.FindMenuItemByActionPath(actionItem.UID);
                if (execMenuItem != null)
                {
                    if (!String.IsNullOrEmpty(execMenuItem.Macro))
                    {
                        Menu.CommandTarget.Execute(execMenuItem);
                    }
                    else
                    {
                        Menu.CommandTarget.ExecuteSysCommand(execMenuItem);
                    }
                }
            }
            else
            {
                Menu.CommandTarget.ExecuteSysCommand(menuItem);
            }

            if (MenuBrowserWindow != null)
            {
                MenuBrowserWindow.Hide();
            }
        }

        /// <summary>
        /// Recursively asks the command target to evaluate each item that has an expression, so
        /// states are current before the tree is shown. Without a target nothing is evaluated.
        /// </summary>
        internal static void EvaluateAllChildren(IMenuBrowserCommandTarget cmdTarget,
            ItemCollection items)
        {
            if (cmdTarget == null)
            {
                return;
            }
            foreach (object item in items)
            {
                MenuBrowserMenuItem menuItem = item as MenuBrowserMenuItem;
                if (menuItem.HasExpression)
                {
                    cmdTarget.Evaluate(menuItem);
                }
                if (menuItem.HasItems)
                {
                    EvaluateAllChildren(cmdTarget, menuItem.Items);
                }
            }
        }

        /// <summary>
        /// Walks up the parents while they are menu items. It returns the last one only if that
        /// one's parent is the MenuBrowserMenu, and null otherwise, so an item directly under the
        /// menu returns itself.
        /// </summary>
        private MenuBrowserMenuItem GetTopLevelMenuItem(MenuBrowserMenuItem menuItem)
        {
            MenuBrowserMenuItem parentItem = menuItem;
            while (parentItem.Parent is MenuBrowserMenuItem)
            {
                parentItem = parentItem.Parent as MenuBrowserMenuItem;
            }
            if (parentItem.Parent is MenuBrowserMenu)
            {
                return parentItem;
            }
            return null;
        }

        /// <summary>
        /// Must be set before the control loads, because most handlers read it without a null
        /// check.
        /// </summary>
        public MenuBrowserMenu Menu
        {
            get
            {
                return mMenu;
            }
            set
            {
                mMenu = value;
            }
        }

        /// <summary>
        /// Rebuilds mRecentRecords from the selected footer item's children for the current mode.
        /// Open files are all kept, and recent actions take the first MaxRecentActionCount.
        /// </summary>
        private void SetRecentRecords()
        {
            if (mFooterMenuList.SelectedItem == null)
            {
                return;
            }
            if (mRecentRecords == null)
            {
                mRecentRecords = new RecentRecordCollection();
            }
            mRecentRecords.Clear();
            ItemCollection sourceItems = ((MenuBrowserMenuItem)mFooterMenuList.SelectedItem).Items;
            if (IsRecentFileMode())
            {
                // Recent files are capped at MaxRecentFileCount except when grouped by date, where
                // every file is kept.
                int maxCount = mcmbGroupBy.SelectedIndex != (int)(GroupMode.Date) ?
                        Menu.MaxRecentFileCount < sourceItems.Count ?
                        Menu.MaxRecentFileCount : sourceItems.Count : sourceItems.Count;

                // Count pinned file
                int nPinnedCount = 0;
                foreach (FileItem item in sourceItems)
                {
                    if (item.Pinned == true)
                    {
                        nPinnedCount++;
                    }
                }
                
                // Pinned files always count within the cap, and unpinned ones fill the rest in
                // list order. With a cap of 9, 12 files and 3 pinned, the 3 pinned files and the
                // first 6 unpinned are kept.
                int nNotPinCount = maxCount - nPinnedCount;
                if (nNotPinCount < 0)
                {
                    nNotPinCount = 0;
                }
                int nCount = 0;
                for (int i = 0; i < sourceItems.Count && nCount < maxCount; i++)
                {
                    FileItem item = sourceItems[i] as FileItem;
                    if (item.Pinned)
                    {
                        AddRecentFileRecord(item);
                        nCount++;
                    }
                    else if (nNotPinCount > 0)
                    {
                        AddRecentFileRecord(item);
                        nNotPinCount--;
                        nCount++;
                    }
                }
            }
            else if (IsOpenedFileMode())
            {
                for (int i = 0; i < sourceItems.Count; i++)
                {
                    AddOpenedFileRecord(sourceItems[i]);
                }
            }
            else if (IsRecentActionMode())
            {
                int maxCount = Menu.MaxRecentActionCount < sourceItems.Count ?
                        Menu.MaxRecentActionCount : sourceItems.Count;
                for (int i = 0; i < maxCount; i++)
                {                    
                    AddRecentActionRecord(sourceItems[i]);
                }
            }
        }

        /// <summary>
        /// Regroups the view by FileTime or FileType for recent files, renumbers the records,
        /// refreshes the view and binds it to mRecentList.
        /// </summary>
        private void UpdateRecentPane()
        {
            if (mRecentRecords == null)
            {
                return;
            }
            if (mRecentRecordsView == null)
            {
                mRecentRecordsView = new ListCollectionView(mRecentRecords);
            }
            mRecentRecordsView.GroupDescriptions.Clear();
            if (IsRecentFileMode())
            {
                if (mcmbGroupBy.SelectedIndex == (int)(GroupMode.Date))
                {
                    mRecentRecordsView.GroupDescriptions.Add(new PropertyGroupDescription("FileTime"));
                }
                else if (mcmbGroupBy.SelectedIndex == (int)(GroupMode.Type))
                {
                    mRecentRecordsView.GroupDescriptions.Add(new PropertyGroupDescription("FileType"));
                }
                if (mcmbGroupBy.SelectedIndex == (int)GroupMode.OrderedList)
                {
                    foreach (RecentRecord item in mRecentRecords)
                    {
                        item.ResetNumberTextFromIndex();
                    }
                }
                else
                {
                    // Grouped lists are numbered 1, 2, 3 and so on in displayed group order, so
                    // groups of 2 and 1 records get numbers 1 and 2, then 3.
                    int i = 0;
                    foreach (CollectionViewGroup item in mRecentRecordsView.Groups)
                    {
                        foreach (RecentRecord child in item.Items)
                        {
                            i++;
                            child.NumberText = i.ToString();
                        }
                    }
                }
            }
            mRecentRecordsView.Refresh();
            mRecentList.ItemsSource = RecentRecordsView;
        }

        /// <summary>
        /// The record's index is its position in mRecentRecords, which item Tags and
        /// ButtonPin_Click rely on. Time and type groups come from the access time and the
        /// extension, for the grouped views.
        /// </summary>
        private void AddRecentFileRecord(object it)
        {
            FileItem fileItem = it as FileItem;
            if (fileItem == null)
            {
                return;
            }
            mRecentRecords.Add(new RecentRecord(it, RecentRecord.RecordType.RecentFile,
                fileItem.Header.ToString(),
                mRecentRecords.Count, Autodesk.Private.Windows.RibbonUtil.GetTimeGroup(fileItem.AccessTime),
                Autodesk.Private.Windows.RibbonUtil.GetFileTypeGroup(Path.GetExtension(fileItem.PathName)),
                GetPreviewImageSource(fileItem), GetPinImageSource(fileItem.Pinned), false,
                mcmbThumbnailSize.SelectedIndex == (int)ThumbnailSize.Icons ? 
                16 : (int)( 32 * mcmbThumbnailSize.SelectedIndex ), mcmbThumbnailSize.SelectedIndex ));
        }

        /// <summary>
        /// When the upper-cased title contains PathName, the matched path text in the title is
        /// replaced with Path.GetFileName of that text. The record is marked when the file is
        /// Menu's active document.
        /// </summary>
        private void AddOpenedFileRecord(object it)
        {
            FileItem fileItem = it as FileItem;
            if (fileItem == null)
            {
                return;
            }
            string title = fileItem.Header.ToString();
            if (fileItem.PathName.Length > 0)
            {
                int nIndex = title.ToUpper().IndexOf(fileItem.PathName);
                if (nIndex >= 0)
                {
                    string strPathName = title.Substring(nIndex, fileItem.PathName.Length - 1);
                    string strFileName = Path.GetFileName(strPathName);
                    title = title.Replace(strPathName, strFileName);
                }
            }
            mRecentRecords.Add(new RecentRecord(it, RecentRecord.RecordType.OpenFile,
                title, mRecentRecords.Count, "", "",
                GetPreviewImageSource(fileItem), null, Menu.ActiveDocument == fileItem,
                mcmbThumbnailSize.SelectedIndex == (int)ThumbnailSize.Icons ? 16 : (int)(32 * mcmbThumbnailSize.SelectedIndex), mcmbThumbnailSize.SelectedIndex));
        }

        /// <summary>
        /// Records with no preview image and a pin image matching the action's pinned state.
        /// </summary>
        private void AddRecentActionRecord(object it)
        {
            ActionItem actionItem = it as ActionItem;
            if (actionItem == null)
            {
                return;
            }
            mRecentRecords.Add(new RecentRecord(it, RecentRecord.RecordType.RecentAction,
                actionItem.Header.ToString(), mRecentRecords.Count, "", "", null,
                GetPinImageSource(actionItem.Pinned), false,
                mcmbThumbnailSize.SelectedIndex == (int)ThumbnailSize.Icons ? 16 : (int)(32 * mcmbThumbnailSize.SelectedIndex), mcmbThumbnailSize.SelectedIndex));
        }

        /// <summary>
        /// Creates the records and their view on first read, so binding never sees null.
        /// </summary>
        internal CollectionView RecentRecordsView
        {
            get
            {
                if (mRecentRecords == null)
                {
                    mRecentRecords = new RecentRecordCollection();
                }
                if (mRecentRecordsView == null)
                {
                    mRecentRecordsView = new ListCollectionView(mRecentRecords);
                }
                return mRecentRecordsView;
            }
        }
        #region Exposed Windows Api
        /// <summary>
        /// GetCursorPos and SetCursorPos serve OffsetCursor, and the icon functions serve
        /// GetFileIcon.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int GetCursorPos(ref System.Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        internal static extern int SetCursorPos(int x, int y);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("Shell32.dll")]
        static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        [DllImport("Shell32.dll")]
        static extern int ExtractIconEx(string lpszFile, int nIconIndex, 
            IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

        [DllImport("User32.dll")]
        static extern int DestroyIcon(IntPtr hIcon);
        #endregion

        /// <summary>
        /// Looks up the icon by the file's extension only.
        /// </summary>
        private BitmapSource GetFileIcon(FileItem fileItem)
        {
            return GetFileIcon(Path.GetExtension(fileItem.PathName));
        }

        /// <summary>
        /// Reads the icon location from the registry: the extension's default value names a class,
        /// and that class's DefaultIcon default value gives the location. Without one, a
        /// shell32.dll location is used. The resulting image, or null, is cached per extension.
        /// </summary>
        private BitmapSource GetFileIcon(string strExt)
        {
            if (!fileIconMap.ContainsKey(strExt))
            {
                BitmapSource ret = null;
                string strIconKey = null;
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(strExt);
                if (key != null && key.GetValue("") != null)
                {
                    string strtmp = key.GetValue("").ToString();
                    if (strtmp != "")
                    {
                        key = Registry.ClassesRoot.OpenSubKey(strtmp);
                        if (key != null)
                        {
                            key = key.OpenSubKey("DefaultIcon");
                            if (key != null && key.GetValue("") != null)
                            {
                                strIconKey = key.GetValue("").ToString();
                            }
                        }
                    }
                }
                if (strIconKey == null || strIconKey.Length == 0)
                {
                    strIconKey = Environment.SystemDirectory + @"\shell32.dll,0";
                }
                // A value such as app.exe,3 splits at its last comma into the file app.exe and
                // index 3. Without a number after a comma, the whole value is tried as a file
                // below.
                int nIndex = strIconKey.LastIndexOf(',');
                int nIconIndex = 0;
                string strIconFile = null;
                bool bValidIconFile = false;
                if (nIndex != -1)
                {
                    string strIconIndex = strIconKey.Substring(nIndex + 1);
                    if (int.TryParse(strIconIndex, out nIconIndex))
                    {
                        bValidIconFile = true;
                        strIconFile = strIconKey.Substring(0, nIndex);
                    }
                }
                bool bIconDone = false;
                if (!bValidIconFile)
                {
                    try
                    {
                        // Handles 0 and 1 from ExtractIcon are both treated as failure. Every
                        // handle is released after the image is copied.
                        IntPtr hIcon = ExtractIcon(IntPtr.Zero, strIconKey, 0);
                        if (hIcon.ToInt32() != 1 && hIcon != IntPtr.Zero)
                        {
                            System.Drawing.Bitmap icon = System.Drawing.Bitmap.FromHicon(hIcon);
                            IntPtr hBitmap = icon.GetHbitmap();
                            ret = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                hBitmap, IntPtr.Zero, Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                            DeleteObject(hBitmap);
                            icon.Dispose();
                            DestroyIcon(hIcon);
                            bIconDone = true;
                        }
                    }
                    catch
                    {
                    }
                }
                // An icon file without a readable index falls back to a fixed shell32.dll icon. If
                // extraction finds nothing, it is retried once with the first shell32.dll icon.
                if (!bIconDone)
                {
                    if (!bValidIconFile)
                    {
                        strIconFile = Environment.SystemDirectory + @"\shell32.dll";
                        nIconIndex = 2;
                    }
                    try
                    {
                        IntPtr[] largeIconPtr = new IntPtr[1];
                        IntPtr[] smallIconPtr = new IntPtr[1];
                        int nRet = ExtractIconEx(strIconFile, nIconIndex, largeIconPtr, smallIconPtr, 1);
                        if (nRet <= 0)
                        {
                            strIconFile = Environment.SystemDirectory + @"\shell32.dll";
                            nIconIndex = 0;
                            nRet = ExtractIconEx(strIconFile, nIconIndex, largeIconPtr, smallIconPtr, 1);
                        }
                        if (nRet > 0)
                        {
                            // The small icon is used, and both handles are destroyed.
                            bool bLarge = false;
                            IntPtr hIcon = bLarge ? largeIconPtr[0] : smallIconPtr[0];
                            System.Drawing.Bitmap icon = System.Drawing.Bitmap.FromHicon(hIcon);
                            IntPtr hBitmap = icon.GetHbitmap();
                            ret = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                hBitmap, IntPtr.Zero, Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                            DeleteObject(hBitmap);
                            icon.Dispose();
                            DestroyIcon(largeIconPtr[0]);
                            DestroyIcon(smallIconPtr[0]);
                        }
                    }
                    catch
                    {
                    }
                }
                fileIconMap.Add(strExt, ret);
            }
            return fileIconMap[strExt];
        }

        /// <summary>
        /// Returns the same resource instance on each call, so pin state can be tested by comparing
        /// references.
        /// </summary>
        private BitmapImage GetPinImageSource(bool bPin)
        {
            return (bPin ? Resources["PinImage"] : Resources["UnpinnedImage"]) as BitmapImage;
        }

        /// <summary>
        /// Icons mode uses the extension icon, and every other size uses the document preview.
        /// </summary>
        private BitmapSource GetPreviewImageSource(FileItem fileItem)
        {
            if (mcmbThumbnailSize.SelectedIndex == (int)ThumbnailSize.Icons)
            {
                return GetFileIcon(fileItem);
            }
            return GetFilePreview(fileItem);
        }

        /// <summary>
        /// The preview is cached on the FileItem. When the host has none, the NoPreview resource is
        /// stored instead, so the host is asked only once per item.
        /// </summary>
        private BitmapSource GetFilePreview(FileItem fileItem)
        {
            if (fileItem.Preview == null)
            {
                fileItem.Preview = Menu.CommandTarget.GetPreviewImage(fileItem.PathName);
                if (fileItem.Preview == null)
                {
                    fileItem.Preview = this.Resources["NoPreview"] as BitmapSource;
                }
            }
            return fileItem.Preview;
        }


        /// <summary>
        /// The mode helpers combine the three mode properties. All of them are false in search
        /// mode.
        /// </summary>
        private bool IsRecentFileMode()
        {
            return MenuBrowserMode == MenuBrowserModeEnum.Menu &&
                MenuMode == MenuModeEnum.FooterTraversed &&
                FooterMode == MenuBrowserView.FooterModeEnum.RecentFilesList;
        }

        private bool IsOpenedFileMode()
        {
            return MenuBrowserMode == MenuBrowserModeEnum.Menu &&
                MenuMode == MenuModeEnum.FooterTraversed &&
                FooterMode == MenuBrowserView.FooterModeEnum.OpenFilesList;
        }

        private bool IsRecentActionMode()
        {
            return MenuBrowserMode == MenuBrowserModeEnum.Menu &&
                MenuMode == MenuModeEnum.FooterTraversed &&
                FooterMode == MenuBrowserView.FooterModeEnum.RecentActions;
        }

        private bool IsMainMenuMode()
        {
            return MenuBrowserMode == MenuBrowserModeEnum.Menu &&
                MenuMode == MenuModeEnum.MenuTraversed;
        }

        /// <summary>
        /// One page when all non-footer items fit in PageMaxItems; otherwise pages of PageMaxItems
        /// - 1 items, rounded up. With 20 items and PageMaxItems 8, 20 / 7 gives 2 with remainder
        /// 6, so there are 3 pages.
        /// </summary>
        private int PageCount
        {
            get
            {
                int nItemCount = 0;
                foreach (MenuBrowserMenuItem item in Menu.Items)
                {
                    if (!MenuBrowserMenu.GetIsFooterMenu(item))
                    {
                        nItemCount++;
                    }
                }
                if (nItemCount <= PageMaxItems)
                {
                    return 1;
                }
                return nItemCount / (PageMaxItems - 1)
                    + ((nItemCount % (PageMaxItems - 1) == 0) ? 0 : 1);
            }
        }

        /// <summary>
        /// Non-menu objects always pass, and footer items never do. With several pages, only items
        /// whose Index lies in the current page's range pass, so page 1 with PageMaxItems 8 shows
        /// Index 7 through 13.
        /// </summary>
        private bool MainMenuFilter(object de)
        {
            MenuBrowserMenuItem item = de as MenuBrowserMenuItem;
            if (item == null)
            {
                return true;
            }
            if (MenuBrowserMenu.GetIsFooterMenu(item))
            {
                return false;
            }
            if (PageCount == 1)
            {
                return true;
            }
            return (item.Index >= mnCurrentPage * (PageMaxItems - 1))
                && (item.Index < (mnCurrentPage + 1) * (PageMaxItems - 1));
        }

        /// <summary>
        /// Reassigning Filter on every read makes the view refresh, which is how page changes take
        /// effect.
        /// </summary>
        private CollectionView MainMenuView
        {
            get
            {
                if (mMainMenuView == null)
                {
                    mMainMenuView = new ListCollectionView(Menu.Items);
                }
                mMainMenuView.Filter = MainMenuFilter;
                return mMainMenuView;
            }
        }

        /// <summary>
        /// Measures by adding two temporary items to the empty list. Twice the gap from the list's
        /// top to the first item is taken from LeftMenuListMaxHeight, and the rest is divided by
        /// the item pitch. With 400 available, a gap of 5 and items 24 apart, (400 - 10) / 24
        /// truncates to 16. The list must have no ItemsSource on the first read.
        /// </summary>
        private int PageMaxItems
        {
            get
            {
                if (mnPageMaxItems == -1)
                {
                    MenuBrowserMenuItem itemA = new MenuBrowserMenuItem();
                    itemA.Header = "A";
                    MenuBrowserMenuItem itemB = new MenuBrowserMenuItem();
                    itemB.Header = "B";
                    mMainMenuList.Items.Add(itemA);
                    mMainMenuList.Items.Add(itemB);
                    mMainMenuList.UpdateLayout();
                    mMoreMenusPanel.UpdateLayout();
                    System.Windows.Point pt = new System.Windows.Point(0.0, 0.0);
                    double dbStartY = mMainMenuList.PointToScreen(pt).Y;
                    ListBoxItem mlb =
                        mMainMenuList.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                    double dbFirstY = mlb.PointToScreen(pt).Y;
                    ListBoxItem mlbA =
                        mMainMenuList.ItemContainerGenerator.ContainerFromIndex(1) as ListBoxItem;
                    double dbMargin = mlbA.PointToScreen(pt).Y;
                    mnPageMaxItems = (int)((LeftMenuListMaxHeight - 
                        (dbFirstY - dbStartY) * 2) / (dbMargin - dbFirstY));
                    mMainMenuList.Items.Clear();
                }
                return mnPageMaxItems;
            }
        }

        /// <summary>
        /// Null when the control's parent is not a MenuBrowser, which callers check before hiding.
        /// </summary>
        internal MenuBrowser MenuBrowserWindow
        {
            get
            {
                return this.Parent as MenuBrowser;
            }
        }

        /// <summary>
        /// Read by Loaded to move the window up by its height.
        /// </summary>
        internal bool ShowDirectionIsUpper
        {
            get
            {
                return bShowToUpper;
            }
            set
            {
                bShowToUpper = value;
            }
        }

        internal double WindowMaxHeight
        {
            get
            {
                return mWindowMaxHeight;
            }
            set
            {
                mWindowMaxHeight = value;
            }
        }

        /// <summary>
        /// Subtracts fixed margins totalling 62 and the footer list's height, so a limit of 600
        /// with a 90-high footer leaves 448.
        /// </summary>
        private double LeftMenuListMaxHeight
        {
            get
            {
                return WindowMaxHeight - 30.0 - 30.0 - 2.0 - mFooterMenuList.ActualHeight;
            }
        }
    }
}
