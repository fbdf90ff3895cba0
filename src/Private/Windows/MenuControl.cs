/*
 * Hosts an application menu in WPF and turns the menu's document list type, document view and
 * grouping into bindable properties on the control, while driving keyboard navigation and
 * incremental search over the menu. The constructor reads state from the ApplicationMenu held in
 * Menu and subscribes to its PropertyChanged, so later changes to DocumentListType, DocumentView,
 * DocumentGroupBy or MenuContent refresh the control's own properties. OnApplyTemplate looks up
 * the named template parts and hooks their mouse and key events. The key handlers then move
 * selection and focus in a cycle among the button list, the main menu list and the document list;
 * each jump between lists goes through KeyboardNavigateToListBox, which first clears the other
 * lists' selections. Typing in the search box drives a SearchWorker, on a new thread by default,
 * whose results are copied into SearchResults in small batches at dispatcher ApplicationIdle
 * priority.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// XAML content placed inside a MenuControl element is assigned to the Menu property.
    /// </summary>
    [ContentProperty("Menu")]
    internal class MenuControl : Control, INotifyPropertyChanged, ICommandTarget
    {
        /// <summary>
        /// Holds whichever of Menu.RecentDocumentsButton or Menu.OpenDocumentsButton matches
        /// Menu.DocumentListType, as chosen by UpdateCurrentDocumentsButton. Because of
        /// AffectsMeasure and AffectsArrange, swapping the button triggers a new layout pass.
        /// </summary>
        internal static readonly DependencyProperty CurrentDocumentsButtonProperty =
            DependencyProperty.Register(
            "CurrentDocumentsButton",
            typeof(RibbonItem),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Holds per-control clones of the generic "DocumentViewItems" resource.
        /// InitializeDocumentViews fills it once from the constructor.
        /// </summary>
        internal static readonly DependencyProperty DocumentViewItemsProperty =
            DependencyProperty.Register(
            "DocumentViewItems",
            typeof(RibbonCommandItemCollection),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Holds the selected document view item. Its change callback writes the item's Tag back
        /// into Menu.DocumentView, so the menu and this property stay in step in both directions.
        /// </summary>
        internal static readonly DependencyProperty DocumentViewItemProperty =
            DependencyProperty.Register(
            "DocumentViewItem",
            typeof(RibbonCommandItem),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnDocumentViewItemPropertyChanged));

        /// <summary>
        /// Holds per-control clones of the generic "DocumentGroupByItems" resource.
        /// InitializeDocumentGroupByItems fills it from the constructor.
        /// </summary>
        internal static readonly DependencyProperty DocumentGroupByItemsProperty =
            DependencyProperty.Register(
            "DocumentGroupByItems",
            typeof(RibbonCommandItemCollection),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Holds the selected grouping item. Its change callback pushes the item's Tag into
        /// Menu.DocumentGroupBy and re-sorts the document view.
        /// </summary>
        internal static readonly DependencyProperty DocumentGroupByItemProperty =
            DependencyProperty.Register(
            "DocumentGroupByItem",
            typeof(RibbonCommandItem),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnDocumentGroupByItemPropertyChanged));

        /// <summary>
        /// Holds the search results shown in the UI, as opposed to SearchWorker.SearchResults,
        /// which the worker fills. FetchSearchResults copies from the worker's list into this
        /// collection.
        /// </summary>
        internal static readonly DependencyProperty SearchResultsProperty =
            DependencyProperty.Register(
            "SearchResults",
            typeof(SearchResultCollection),
            typeof(MenuControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// While this is true, BeginSearch runs SearchWorker.Search on a new thread and polls for
        /// results through the dispatcher. When it is false, the search runs synchronously on the
        /// calling thread and all results are copied in one step.
        /// </summary>
        private bool mbSearchInSeparateThread = true;

        /// <summary>
        /// Overrides the default style key so that the theme style keyed by MenuControl is applied,
        /// and registers the type with InternalCommands as a generic command target.
        /// </summary>
        static MenuControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuControl), new FrameworkPropertyMetadata(typeof(MenuControl)));
            InternalCommands.RegisterGenericCommandTarget(typeof(MenuControl));
        }

        /// <summary>
        /// Static dependency-property callback; it forwards to the instance overload on the control
        /// whose DocumentViewItem changed.
        /// </summary>
        private static void OnDocumentViewItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((MenuControl)obj).OnDocumentViewItemPropertyChanged(args);
        }

        /// <summary>
        /// Static dependency-property callback; it forwards to the instance overload on the control
        /// whose DocumentGroupByItem changed.
        /// </summary>
        private static void OnDocumentGroupByItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((MenuControl)obj).OnDocumentGroupByItemPropertyChanged(args);
        }

        /// <summary>
        /// Raised for the CLR properties that are not dependency properties, such as Menu,
        /// SearchText, HasSearchText, SearchResultsView, RecentDocumentsView and SearchWorker, so
        /// that bindings to them update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public MenuControl()
            : this(new ApplicationMenu())
        { }

        /// <summary>
        /// The order of these steps matters. Menu must be set first, because every later call
        /// dereferences it; a null menu therefore fails in UpdateCurrentDocumentsButton.
        /// SearchWorker must exist before anything reads SearchText or SearchableContents. The
        /// document button and views are computed once here, and afterwards only when the menu
        /// raises PropertyChanged.
        /// </summary>
        public MenuControl(ApplicationMenu menu)
        {
            Menu = menu;
            SearchWorker = new SearchWorker();
            SearchResults = new SearchResultCollection();
            UpdateCurrentDocumentsButton();
            RefreshRecentDocumentsView();
            InitializeDocumentViews();
            InitializeDocumentGroupByItems();
            Loaded += MenuControl_Loaded;
            Unloaded += new RoutedEventHandler(MenuControl_Unloaded);
        }

        /// <summary>
        /// Cancels any running search when the control leaves the visual tree, so the worker thread
        /// is not left running for a menu that is no longer shown.
        /// </summary>
        void MenuControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CancelSearch();
        }

        /// <summary>
        /// Assigning the same instance again does nothing. Otherwise the handler is moved from the
        /// old menu to the new one, so the old menu's changes stop reaching this control. Only the
        /// subscription changes here: the document button, the views and the checked items are not
        /// recomputed until the new menu raises the matching notifications.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public ApplicationMenu Menu
        {
            get
            {
                return mMenu;
            }
            set
            {
                if (object.ReferenceEquals(mMenu, value))
                    return;

                if (mMenu != null)
                {
                    ((INotifyPropertyChanged)mMenu).PropertyChanged -= Menu_PropertyChanged;
                }

                mMenu = value;

                if (mMenu != null)
                {
                    ((INotifyPropertyChanged)mMenu).PropertyChanged += Menu_PropertyChanged;
                }

                NotifyPropertyChanged("Menu");
            }
        }

        #region ICommandTarget Members

        ICommand ICommandTarget.CommandHandlerInternal
        {
            get
            {
                // Prefers the menu's own command handler and falls back to the global
                // ComponentManager handler when the menu has none. Menu must be non-null here.
                if (Menu.CommandHandler == null)
                    return ComponentManager.CommandHandler;
                else
                    return Menu.CommandHandler;
            }
        }

        void ICommandTarget.OnPreviewExecute(object param)
        {
            // Preview notifications before a command runs are forwarded unchanged to
            // ComponentManager.
            ComponentManager.OnPreviewExecute(param);
        }

        [InternalUseOnly]
        public Collection<ISearchable> SearchableContents
        {
            get
            {
                // Reads through to the worker on every call. After BeginSearch assigns
                // Menu.SearchableContents to the worker, this returns the menu's collection.
                return SearchWorker.SearchableContents;
            }
        }

        #endregion

        public RibbonCommandItemCollection Buttons
        {
            get
            {
                // A pass-through to Menu.Buttons; nothing is cached.
                return Menu.Buttons;
            }
        }

        [DefaultValue(null)]
        internal RibbonItem CurrentDocumentsButton
        {
            get
            {
                // The setter is only used by UpdateCurrentDocumentsButton.
                return (RibbonItem)GetValue(CurrentDocumentsButtonProperty);
            }
            set
            {
                SetValue(CurrentDocumentsButtonProperty, value);
            }
        }

        [DefaultValue(null)]
        [PrivateUseOnly]
        public RibbonCommandItemCollection DocumentViewItems
        {
            get
            {
                // The setter is private and is only assigned in InitializeDocumentViews.
                return (RibbonCommandItemCollection)GetValue(DocumentViewItemsProperty);
            }
            private set
            {
                SetValue(DocumentViewItemsProperty, value);
            }
        }

        [DefaultValue(null)]
        [PrivateUseOnly]
        public RibbonCommandItem DocumentViewItem
        {
            get
            {
                return (RibbonCommandItem)GetValue(DocumentViewItemProperty);
            }
            set
            {
                // Setting a different item fires OnDocumentViewItemPropertyChanged, which updates
                // Menu.DocumentView.
                SetValue(DocumentViewItemProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the document group by items.
        /// </summary>
        /// <value>The document group by items.</value>
        [DefaultValue(null)]
        [PrivateUseOnly]
        public RibbonCommandItemCollection DocumentGroupByItems
        {
            get
            {
                return (RibbonCommandItemCollection)GetValue(DocumentGroupByItemsProperty);
            }
            set
            {
                // Assigned once in InitializeDocumentGroupByItems.
                SetValue(DocumentGroupByItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the document group by item.
        /// </summary>
        /// <value>The document group by item.</value>
        [DefaultValue(null)]
        [PrivateUseOnly]
        public RibbonCommandItem DocumentGroupByItem
        {
            get
            {
                return (RibbonCommandItem)GetValue(DocumentGroupByItemProperty);
            }
            set
            {
                // Setting a different item fires OnDocumentGroupByItemPropertyChanged, which
                // updates Menu.DocumentGroupBy and refreshes RecentDocumentsView.
                SetValue(DocumentGroupByItemProperty, value);
            }
        }

        [PrivateUseOnly]
        public string SearchText
        {
            get
            {
                // The text lives in the SearchWorker rather than in a field, so the worker always
                // searches with the current value.
                return SearchWorker.SearchText;
            }
            set
            {
                SearchWorker.SearchText = value;
                // HasSearchText is derived from SearchText, so both change notifications are
                // raised together.
                NotifyPropertyChanged("SearchText");
                NotifyPropertyChanged("HasSearchText");
            }
        }
        
        [PrivateUseOnly]
        public bool HasSearchText
        {
            get
            {
                // This is false for null or "" and true for anything else, including whitespace: "
                // " counts as search text.
                return (SearchWorker.SearchText != null && SearchWorker.SearchText != string.Empty);
            }
        }

        internal SearchResultCollection SearchResults
        {
            get
            {
                // Set once in the constructor. ClearSearchResults empties the collection in place
                // rather than replacing it, so the view cached in mSearchResultsView stays
                // attached to this instance.
                return (SearchResultCollection)GetValue(SearchResultsProperty);
            }
            set
            {
                SetValue(SearchResultsProperty, value);
                NotifyPropertyChanged("SearchResultsView");
            }
        }

        [PrivateUseOnly]
        public ICollectionView SearchResultsView
        {
            get
            {
                // The view is built lazily on first access and cached. Results are grouped by
                // their GroupName property, so results that share a group name appear together
                // under one header.
                if (mSearchResultsView == null)
                {
                    mSearchResultsView = new ListCollectionView(SearchResults);
                    mSearchResultsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                    mSearchResultsView.Refresh();
                }
                return mSearchResultsView;
            }
        }

        /// <summary>
        /// The documents that DocumentListType selects, recent or open, sorted and grouped by DocumentGroupBy.
        /// </summary>
        [PrivateUseOnly]
        public ListCollectionView RecentDocumentsView
        {
            get
            {
                // Built and reused by RefreshRecentDocumentsView; it is null while
                // Menu.MenuContent is null.
                return mRecentDocumentsView;
            }
            set
            {
                mRecentDocumentsView = value;
                // Raising the change lets bindings pick up a new view when the source collection
                // switches between open and recent documents.
                NotifyPropertyChanged("RecentDocumentsView");
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call runs first so that the template is applied before named parts are
            // looked up. Without a template none of the fields below are set, and every handler
            // that checks them for null does nothing.
            base.OnApplyTemplate();

            ControlTemplate ct = Template;
            if (ct == null)
                return;

            // Hooks TextChangedAndPaused on the template's search box; the same box is then
            // fetched again into mSearchTextBox for key and focus handling.
            InitializeSearch();

            // Key presses in the search box move focus into the result or menu lists. Gaining
            // focus clears all list selections, so no item stays highlighted while the user types.
            mSearchTextBox = ct.FindName("mSearchTextBox", this) as MenuSearchTextBox;
            if (mSearchTextBox != null)
            {
                mSearchTextBox.PreviewKeyDown += SearchTextBox_PreviewKeyDown;
                mSearchTextBox.GotKeyboardFocus += SearchTextBox_GotKeyboardFocus;
            }
            mSearchResultsList = ct.FindName("mSearchResultsList", this) as SearchResultListBox;

            // Flags this list as the main menu for MenuListBox. Leaving it with the mouse starts a
            // delayed deselection, which closes its submenu unless the pointer reaches the submenu
            // popup in time.
            mMainMenuListBox = ct.FindName("mFirstLevelMenuList", this) as MenuListBox;
            if (mMainMenuListBox != null)
            {
                mMainMenuListBox.IsMainMenu = true;
                mMainMenuListBox.PreviewKeyDown += MainMenuListBox_PreviewKeyDown;
                mMainMenuListBox.MouseLeave += MainMenuListBox_MouseLeave;
            }

            // Entering the second-level popup cancels the pending deselection started when the
            // mouse left the main list.
            mSecondLevelMenuPopup = ct.FindName("mSecondLevelMenuPopup", this) as Popup;
            mSecondLevelMenuPopup.MouseEnter += SecondLevelMenuPopup_MouseEnter;

            // The button list and the document list below share ListBox_MouseMove: hovering an
            // item in either one closes the main menu's submenu after a delay.
            mMainButtonListBox = ct.FindName("mButtonsList", this) as ListBox;
            if (mMainButtonListBox != null)
            {
                mMainButtonListBox.MouseMove += ListBox_MouseMove;
                mMainButtonListBox.PreviewKeyDown += ButtonListBox_PreviewKeyDown;
            }

            mDocumentListBox = ct.FindName("mDocumentList", this) as ListBox;
            if (mDocumentListBox != null)
            {
                mDocumentListBox.MouseMove += ListBox_MouseMove;
                mDocumentListBox.PreviewKeyDown += DocumentListBox_PreviewKeyDown;
            }

            // Hovering either document-type radio button also closes an open submenu after a
            // delay, through DocumentButtons_MouseEnter.
            RadioButton rbtn = ct.FindName("mRecentDocumentsButton", this) as RadioButton;
            rbtn.MouseEnter += new MouseEventHandler(DocumentButtons_MouseEnter);

            RadioButton rbt = ct.FindName("mOpenDocumentsButton", this) as RadioButton;
            rbt.MouseEnter += new MouseEventHandler(DocumentButtons_MouseEnter);
        }

        /// <summary>
        /// Scrolls the named MenuScrollViewer back to the top, but only when it is visible and is
        /// not already at the top. ClearSearchResults uses it so that a new result list starts at
        /// its first entry.
        /// </summary>
        void ClearScrollBarPosition(string scrollViewerName)
        {
            ControlTemplate ct = Template;
            if (ct == null)
                return;

            MenuScrollViewer scrollBar = ct.FindName(scrollViewerName, this) as MenuScrollViewer;
            if (
                scrollBar != null &&
                scrollBar.CanScrollUp &&
                scrollBar.IsVisible
                )
            {
                scrollBar.ScrollToHome();
            }
        }

        /// <summary>
        /// Releasing Alt closes the menu and turns the key tips off. The event is marked handled
        /// only when a Menu exists.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    if (Menu != null)
                    {
                        // Close the menu, activate the main ribbon's key tip mode
                        ComponentManager.AreKeyTipsVisible = false;
                        Menu.IsOpen = false;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Escape closes the menu only when the second-level popup is closed and key tips are not
        /// showing at the ApplicationMenuPopup level; in any other state Escape does nothing here.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
            {
                if (Menu != null)
                {
                    if (mSecondLevelMenuPopup != null &&
                        !mSecondLevelMenuPopup.IsOpen &&
                        (!ComponentManager.AreKeyTipsVisible ||
                         ComponentManager.Settings.KeyTipManager.KeyTipLevel != KeyTipLevel.ApplicationMenuPopup)) // Escape triggers key tip in popup too
                    {
                        Menu.IsOpen = false;
                    }
                }
            }
            else if (e.Key == Key.Tab ||
                     e.Key == Key.Right)
            {
                // When the submenu popup exists but is closed, Tab or Right moves focus to the
                // popup element.
                if (mSecondLevelMenuPopup != null &&
                    !mSecondLevelMenuPopup.IsOpen)
                {
                    mSecondLevelMenuPopup.Focus();
                }
            }
            else if (e.Key == Key.Enter)
            {
                // Enter acts only while the search results list is visible and has entries.
                if (mSearchResultsList == null ||
                    !mSearchResultsList.IsVisible ||
                    mSearchResultsList.Items.Count == 0)
                {
                    return;
                }
                // Finds the button named mMenuCommandButton inside the selected result's
                // container. The search is cancelled before the button is activated, so the worker
                // stops while the chosen command runs.
                Button btn = RibbonUtil.GetDescendantByName(mSearchResultsList.ItemContainerGenerator.ContainerFromIndex(mSearchResultsList.SelectedIndex) as ListBoxItem, "mMenuCommandButton") as Button;
                if (btn != null)
                {
                    CancelSearch();
                    RibbonUtil.ActivateButton(btn);
                }
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Only the first character of the composed text goes to the key tip manager, and empty
            // input is ignored. For example, text "ab" sends only 'a'.
            base.OnPreviewTextInput(e);
            if (string.IsNullOrEmpty(e.Text))
                return;
            ComponentManager.Settings.KeyTipManager.ProcessKey(e.Text[0]);
        }

        void MenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Validates the depth of every top-level ApplicationMenuItem, starting each one at
            // level 1. Entries of any other type are skipped.
            if (Menu != null && Menu.MenuContent != null)
            {
                foreach (object o in Menu.MenuContent.Items)
                {
                    ApplicationMenuItem item = o as ApplicationMenuItem;
                    if (item != null)
                    {
                        ValidateNestingDepth(item, c_MaxNesting, 1);
                    }
                }
            }

            {
                // On load, keyboard focus goes to the search box when search is enabled and a
                // template exists; otherwise it goes to the main menu list. If the chosen element
                // is null, focus is left unchanged.
                FrameworkElement feToFocusOnLoad = null;

                if (Menu != null && Menu.IsSearchEnabled && Template != null)
                {
                    feToFocusOnLoad = Template.FindName("mSearchTextBox", this) as FrameworkElement;
                }
                else
                {
                    feToFocusOnLoad = mMainMenuListBox;
                }

                if (feToFocusOnLoad != null)
                {
                    Keyboard.Focus(feToFocusOnLoad);
                }
            }
        }

        /// <summary>
        /// curNesting is passed by value, so each branch counts its own depth. Example with
        /// c_MaxNesting 3: a top item with a submenu becomes 2, a child with a submenu becomes 3,
        /// and a grandchild that has a submenu becomes 4 and throws. Third-level items may exist
        /// but may not have submenus of their own. Items that are not ApplicationMenuItem are
        /// neither counted nor descended into.
        /// </summary>
        void ValidateNestingDepth(ApplicationMenuItem menuItem, int maxNesting, int curNesting)
        {
            if (menuItem.HasItems)
            {
                // Rule of thumb: If a menu item has a submenu, increment nesting
                if (++curNesting > maxNesting)
                {
                    throw new InvalidOperationException("Application menu is too deep. Menu can be nested only 3 levels deep.");
                }
            }
            foreach (object o in menuItem.Items)
            {
                ApplicationMenuItem item = o as ApplicationMenuItem;
                if (item != null)
                {
                    ValidateNestingDepth(item, maxNesting, curNesting);
                }
            }
        }

        void InitializeSearch()
        {
            // Subscribes only when both a Menu and a template exist. Each call adds another
            // handler to the search box.
            if (Menu != null)
            {
                ControlTemplate ct = Template;
                if (ct != null)
                {
                    MenuSearchTextBox search = ct.FindName("mSearchTextBox", this) as MenuSearchTextBox;
                    if (search != null)
                    {
                        search.TextChangedAndPaused += SearchTextBox_TextChangedAndPaused;
                    }
                }
            }
        }

        void SecondLevelMenuPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mMainMenuListBox != null)
            {
                // The user moved in properly and is ready to traverse down.
                mMainMenuListBox.CancelDeselectItemWithDelay();
            }
        }

        void MainMenuListBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mMainMenuListBox != null)
            {
                // RibbonUtil.Contains is given the current cursor position and the main menu list.
                // When the cursor still counts as inside that list and the submenu popup is open,
                // the selection is kept; otherwise the item is deselected after a delay.
                Point cursorPos = RibbonUtil.GetCursorPosition();
                bool mouseInSubMenu = RibbonUtil.Contains(mMainMenuListBox, cursorPos);
                if (mouseInSubMenu &&
                    mSecondLevelMenuPopup != null &&
                    mSecondLevelMenuPopup.IsOpen)
                {
                    // Mouse has to cross over a band where it is not contained, but it is not outside the menu either.
                    return;
                }
                mMainMenuListBox.DeselectItemWithDelay();
            }
        }

        void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing unless a main menu item is selected, so plain hovering while no submenu
            // is showing costs only this check.
            if (mMainMenuListBox == null ||
                mMainMenuListBox.SelectedItem == null)
            {
                return;
            }

            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                ListBoxItem item = RibbonUtil.GetListBoxHitItem(listBox);
                // Only an item actually under the mouse triggers the delayed deselection; movement
                // over empty space in the list does not.
                if (item != null && item.IsMouseOver)
                {
                    mMainMenuListBox.DeselectItemWithDelay();
                }
            }
        }

        void DocumentButtons_MouseEnter(object sender, MouseEventArgs e)
        {
            // As with ListBox_MouseMove, a delayed deselection starts only when the main menu has
            // a selected item.
            if (mMainMenuListBox == null ||
                mMainMenuListBox.SelectedItem == null)
            {
                return;
            }
            mMainMenuListBox.DeselectItemWithDelay();
        }

        void SearchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Down:
                    // Arrow key
                    if (HasSearchText &&
                        mSearchResultsList != null)
                    {
                        // With search text, Tab or Down jumps into the results at the first
                        // qualifying index plus one. If no result qualifies as an enabled,
                        // visible, non-separator RibbonItem, GetFirstMenuItemIndex returns -1 and
                        // the target becomes index 0.
                        KeyboardNavigateToListBox(mSearchResultsList, GetFirstMenuItemIndex(mSearchResultsList) + 1);
                        e.Handled = true;
                    }
                    else if (mMainMenuListBox != null)
                    {
                        // Arrow key
                        KeyboardNavigateToListBox(mMainMenuListBox, GetFirstMenuItemIndex(mMainMenuListBox));
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                    // Arrow key
                    if (HasSearchText &&
                        mSearchResultsList != null)
                    {
                        // A -1 index from GetLastMenuItemIndex selects nothing, because
                        // SelectAndFocusListBoxItem rejects out-of-range indexes.
                        // KeyboardNavigateToListBox has already cleared the other lists by then.
                        KeyboardNavigateToListBox(mSearchResultsList, GetLastMenuItemIndex(mSearchResultsList));
                        e.Handled = true;
                    }
                    else if (mMainButtonListBox != null &&
                        mMainButtonListBox.Items.Count > 0)
                    {
                        // Arrow key
                        KeyboardNavigateToListBox(mMainButtonListBox, mMainButtonListBox.Items.Count - 1);
                        e.Handled = true;
                    }
                    break;
            }
        }

        void SearchTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clears selections in the main menu, button and document lists; the search results
            // list is not touched.
            ClearListBoxSelectedItem();
        }

        void DocumentListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // All three lists are needed because navigation from here can land in any of them.
            if (mDocumentListBox == null ||
                mMainButtonListBox == null || 
                mMainMenuListBox == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Down:
                    // Arrow key
                    if (mDocumentListBox.SelectedIndex == GetLastMenuItemIndex(mDocumentListBox))
                    {
                        KeyboardNavigateToListBox(mMainButtonListBox, 0);
                        e.Handled = true;
                    }
                    else
                    {
                        // If the row's pin had focus, moving to the next row keeps focus on the
                        // pin, so the user can walk down the column of pins.
                        if (IsDocumentPinKeyboardFocused(mDocumentListBox.SelectedIndex))
                        {
                            KeyboardNavigateToNextItem(mDocumentListBox);
                            KeyboardNavigateToDocumentPin(mDocumentListBox.SelectedIndex);
                        }
                        else
                        {
                            KeyboardNavigateToNextItem(mDocumentListBox);
                        }
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                    // Arrow key
                    if (mDocumentListBox.SelectedIndex == GetFirstMenuItemIndex(mDocumentListBox))
                    {
                        KeyboardNavigateToListBox(mMainMenuListBox, GetLastMenuItemIndex(mMainMenuListBox));
                        e.Handled = true;
                    }
                    else
                    {
                        if (IsDocumentPinKeyboardFocused(mDocumentListBox.SelectedIndex))
                        {
                            KeyboardNavigateToPreviousItem(mDocumentListBox);
                            KeyboardNavigateToDocumentPin(mDocumentListBox.SelectedIndex);
                        }
                        else
                        {
                            KeyboardNavigateToPreviousItem(mDocumentListBox);
                        }
                        e.Handled = true;
                    }
                    break;
                case Key.Left:
                    // Arrow key
                    if (IsDocumentPinKeyboardFocused(mDocumentListBox.SelectedIndex))
                    {
                        KeyboardNavigateToListBox(mDocumentListBox, mDocumentListBox.SelectedIndex);
                    }
                    else
                    {
                        KeyboardNavigateToListBox(mMainMenuListBox, GetFirstMenuItemIndex(mMainMenuListBox));
                    }
                    e.Handled = true;
                    break;
                case Key.Right:
                    // Arrow key
                    if (IsDocumentPinKeyboardFocused(mDocumentListBox.SelectedIndex))
                    {
                        KeyboardNavigateToListBox(mMainMenuListBox, GetFirstMenuItemIndex(mMainMenuListBox));
                    }
                    else
                    {
                        KeyboardNavigateToDocumentPin(mDocumentListBox.SelectedIndex);
                    }
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Space:
                    if (mDocumentListBox.SelectedItem != null)
                    {
                        // Enter or Space activates the row's MenuCommandButton when the row
                        // container itself has focus and turns key tips off. When the pin has
                        // focus and is enabled, the pin is toggled instead.
                        ListBoxItem item = mDocumentListBox.ItemContainerGenerator.ContainerFromItem(mDocumentListBox.SelectedItem) as ListBoxItem;
                        if (item != null)
                        {
                            if (item.IsKeyboardFocused)
                            {
                                MenuCommandButton btn = RibbonUtil.GetDescendantByType(item, typeof(MenuCommandButton)) as MenuCommandButton;
                                RibbonUtil.ActivateButton(btn);
                                ComponentManager.AreKeyTipsActive = false;
                            }
                            else
                            {
                                ToggleButton pin = RibbonUtil.GetDescendantByType(item, typeof(ToggleButton)) as ToggleButton;
                                if (pin != null && 
                                    pin.IsKeyboardFocused && 
                                    pin.IsEnabled)
                                {
                                    // IsChecked is a nullable bool: true becomes false and false
                                    // becomes true, while null stays null under lifted negation.
                                    pin.IsChecked = !pin.IsChecked;
                                }
                            }
                        }
                    }
                    // Enter and Space are marked handled even when nothing is selected, so they
                    // never reach the document list's own handling.
                    e.Handled = true;
                    break;
                case Key.Tab:
                    // Arrow key
                    if (mDocumentListBox.SelectedIndex == GetLastMenuItemIndex(mDocumentListBox) &&
                        IsDocumentPinKeyboardFocused(mDocumentListBox.SelectedIndex))
                    {
                        KeyboardNavigateToListBox(mMainButtonListBox, 0);
                        e.Handled = true;
                    }
                    break;

            }
        }

        void ButtonListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Requires all three lists, since Up and Down move into the document and main menu
            // lists.
            if (mDocumentListBox == null ||
                mMainButtonListBox == null ||
                mMainMenuListBox == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Tab:
                case Key.Down:
                    // Arrow key
                    if (mMainButtonListBox.SelectedIndex == mMainButtonListBox.Items.Count - 1)
                    {
                        KeyboardNavigateToListBox(mMainMenuListBox, GetFirstMenuItemIndex(mMainMenuListBox));
                    }
                    else
                    {
                        KeyboardNavigateToNextItem(mMainButtonListBox);
                    }
                    e.Handled = true;
                    break;
                case Key.Up:
                    // Arrow key
                    if (mMainButtonListBox.SelectedIndex == 0)
                    {
                        KeyboardNavigateToListBox(mDocumentListBox, GetLastMenuItemIndex(mDocumentListBox));
                    }
                    else
                    {
                        KeyboardNavigateToPreviousItem(mMainButtonListBox);
                    }
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Space:
                    // Activation needs the item container itself to have keyboard focus. The event
                    // is not marked handled, so other handlers still see it.
                    if (mMainButtonListBox.SelectedItem != null)
                    {
                        ListBoxItem item = mMainButtonListBox.ItemContainerGenerator.ContainerFromItem(mMainButtonListBox.SelectedItem) as ListBoxItem;
                        if (item != null && item.IsKeyboardFocused)
                        {
                            MenuCommandButton btn = RibbonUtil.GetDescendantByType(item, typeof(MenuCommandButton)) as MenuCommandButton;
                            RibbonUtil.ActivateButton(btn);
                            ComponentManager.AreKeyTipsActive = false;
                        }
                    }
                    break;
                case Key.Left:
                    // Arrow key
                    if (mMainButtonListBox.SelectedIndex == 0)
                    {
                        SelectAndFocusListBoxItem(mMainButtonListBox, mMainButtonListBox.Items.Count - 1);
                        e.Handled = true;
                    }
                    break;
                case Key.Right:
                    // Arrow key
                    if (mMainButtonListBox.SelectedIndex == mMainButtonListBox.Items.Count - 1)
                    {
                        SelectAndFocusListBoxItem(mMainButtonListBox, 0);
                        e.Handled = true;
                    }
                    break;

            }
        }

        void MainMenuListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (mMainMenuListBox == null)
                return;

            switch (e.Key)
            {
                case Key.Left:
                    {
                        // Left from the main menu lands on the first selectable document and then
                        // on its pin. An index of -1 selects nothing and focuses no pin.
                        int index = GetFirstMenuItemIndex(mDocumentListBox);
                        KeyboardNavigateToListBox(mDocumentListBox, index);
                        KeyboardNavigateToDocumentPin(index);
                        e.Handled = true;
                    }
                    break;
                case Key.Right:
                    // Arrow key
                    {
                        // A selected item that has a submenu leaves Right unhandled, so the
                        // MenuListBox can open the submenu. Otherwise Right moves to the document
                        // list.
                        ApplicationMenuItem selectedItem = mMainMenuListBox.SelectedItem as ApplicationMenuItem;
                        if (selectedItem != null &&
                            selectedItem.HasItems)
                        {
                            // Right arrow moves selection into submenu if possible
                            break;
                        }
                    }
                    KeyboardNavigateToListBox(mDocumentListBox, GetFirstMenuItemIndex(mDocumentListBox));
                    e.Handled = true;
                    break;
                case Key.Down:
                    // Arrow key
                    if (GetLastMenuItemIndex(mMainMenuListBox) == mMainMenuListBox.SelectedIndex)
                    {
                        KeyboardNavigateToListBox(mDocumentListBox, GetFirstMenuItemIndex(mDocumentListBox));
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                    // Arrow key
                    if (GetFirstMenuItemIndex(mMainMenuListBox) == mMainMenuListBox.SelectedIndex)
                    {
                        KeyboardNavigateToListBox(mMainButtonListBox, mMainButtonListBox.Items.Count - 1);
                        e.Handled = true;
                    }
                    break;
                case Key.Tab:
                    // Arrow key
                    if (GetLastMenuItemIndex(mMainMenuListBox) == mMainMenuListBox.SelectedIndex)
                    {
                        KeyboardNavigateToListBox(mDocumentListBox, GetFirstMenuItemIndex(mDocumentListBox));
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Focus the document pin under the document listbox item with index
        /// </summary>
        /// <param name="index">document listbox item index</param>
        void KeyboardNavigateToDocumentPin(int index)
        {
            // Out-of-range or negative indexes do nothing. The pin is the first ToggleButton
            // descendant that RibbonUtil.GetDescendantByType finds in the row.
            if (mDocumentListBox == null ||
                mDocumentListBox.Items.Count == 0 ||
                index < 0 ||
                index >= mDocumentListBox.Items.Count)
            {
                return;
            }

            // ContainerFromIndex returns null for an item whose container has not been generated;
            // in that case focus does not move.
            ListBoxItem item = mDocumentListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (item != null)
            {
                ToggleButton pin = RibbonUtil.GetDescendantByType(item, typeof(ToggleButton)) as ToggleButton;
                if (pin != null)
                {
                    Keyboard.Focus(pin);
                }
            }
        }

        /// <summary>
        /// Check if the pin under the document listbox item with index is keyboard focused
        /// </summary>
        /// <param name="index">document listbox item index</param>
        bool IsDocumentPinKeyboardFocused(int index)
        {
            // Returns false for an empty list, a bad index, a row without a generated container,
            // or a row without a ToggleButton.
            if (mDocumentListBox == null ||
                mDocumentListBox.Items.Count == 0 ||
                index < 0 ||
                index >= mDocumentListBox.Items.Count)
            {
                return false;
            }

            ListBoxItem item = mDocumentListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (item != null)
            {
                ToggleButton pin = RibbonUtil.GetDescendantByType(item, typeof(ToggleButton)) as ToggleButton;
                if (pin != null)
                {
                    return pin.IsKeyboardFocused;
                }
            }

            return false;
        }

        /// <summary>
        /// Highlight the next item 
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        void KeyboardNavigateToNextItem(ListBox listBox)
        {
            // Without a current selection there is no starting point, so nothing moves.
            if (listBox == null || listBox.SelectedItem == null)
                return;

            int selectedIndex = listBox.SelectedIndex;
            // Scans forward past separators, disabled or hidden items and non-RibbonItem entries,
            // without wrapping. Example: selected 2, item 3 a separator, item 4 disabled and item
            // 5 usable gives selection 5. If nothing qualifies, the selection stays put.
            while (++selectedIndex < listBox.Items.Count)
            {
                RibbonItem item = listBox.Items[selectedIndex] as RibbonItem;
                if (item != null &&
                    !(item is RibbonSeparator) &&
                    item.IsEnabled &&
                    item.IsVisible)
                {
                    SelectAndFocusListBoxItem(listBox, selectedIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Highlight the previous item
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        void KeyboardNavigateToPreviousItem(ListBox listBox)
        {
            if (listBox == null || listBox.SelectedItem == null)
                return;

            int selectedIndex = listBox.SelectedIndex;
            // The same scan as KeyboardNavigateToNextItem, run backwards; it stops at index 0
            // without wrapping.
            while (--selectedIndex >= 0)
            {
                RibbonItem item = listBox.Items[selectedIndex] as RibbonItem;
                if (item != null &&
                    !(item is RibbonSeparator) &&
                    item.IsEnabled &&
                    item.IsVisible)
                {
                    SelectAndFocusListBoxItem(listBox, selectedIndex);
                    break;
                }
            }
        }


        /// <summary>
        /// Highlight and focus the specific item in listbox
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        /// <param name="selectedIndex">item index</param>
        void SelectAndFocusListBoxItem(ListBox listBox, int selectedIndex)
        {
            // An invisible list or an out-of-range index (including -1) changes nothing. Selection
            // is set before the container lookup, so an item whose container has not been
            // generated becomes selected without receiving focus.
            if (listBox == null || !listBox.IsVisible ||
                selectedIndex < 0 || selectedIndex >= listBox.Items.Count)
                return;

            listBox.SelectedIndex = selectedIndex;
            ListBoxItem item = listBox.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
            if (item != null)
            {
                Keyboard.Focus(item);
            }
        }

        /// <summary>
        /// Clear the selected item in the mMainMenuListBox, mMainButtonListBox, and mDocumentListBox
        /// to avoid classical list with multiple selected items.
        /// Focus the menu list and select the target item.
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        /// <param name="selectedIndex">selected item index in the menu listbox</param>
        void KeyboardNavigateToListBox(ListBox listBox, int selectedIndex)
        {
            // An invisible target makes the whole move a no-op, so the current list's selection is
            // kept rather than cleared.
            if (listBox == null || !listBox.IsVisible)
                return;

            ClearListBoxSelectedItem();

            SelectAndFocusListBoxItem(listBox, selectedIndex);
        }

        /// <summary>
        /// Get the index of the first menu item in a menu listbox. 
        /// Only non-separator enabled items are counted.
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        int GetFirstMenuItemIndex(ListBox listBox)
        {
            // Returns -1 for a null or empty list, or when no item is a visible, enabled,
            // non-separator RibbonItem. Example: items [separator, disabled, enabled] give 2.
            int firstItemIndex = -1;

            if (listBox != null && listBox.Items.Count > 0)
            {
                while (++firstItemIndex < listBox.Items.Count)
                {
                    RibbonItem item = listBox.Items[firstItemIndex] as RibbonItem;
                    if (item != null &&
                           !(item is RibbonSeparator) &&
                           item.IsEnabled && item.IsVisible)
                    {
                        break;
                    }
                }
                // When the scan runs off the end, firstItemIndex equals Count, which is mapped to
                // -1.
                if (firstItemIndex >= listBox.Items.Count)
                    return -1;
            }

            return firstItemIndex;
        }

        /// <summary>
        /// Get the index of the last menu item in a menu listbox. 
        /// Only non-separator enabled items are counted.
        /// </summary>
        /// <param name="listBox">menu listbox</param>
        int GetLastMenuItemIndex(ListBox listBox)
        {
            // Returns -1 for a null or empty list or when nothing qualifies. Example: items
            // [enabled, enabled, separator] give 1.
            int lastItemIndex = -1;

            if (listBox != null && listBox.Items.Count > 0)
            {
                lastItemIndex = listBox.Items.Count;
                // Starting at Count and pre-decrementing visits Count-1 first. A scan that fails
                // leaves -1, which the check below returns unchanged.
                while (--lastItemIndex >= 0)
                {
                    RibbonItem item = listBox.Items[lastItemIndex] as RibbonItem;
                    if (item != null &&
                           !(item is RibbonSeparator) &&
                           item.IsEnabled && item.IsVisible)
                    {
                        break;
                    }
                }
                if (lastItemIndex < 0)
                    return -1;
            }

            return lastItemIndex;
        }

        void ClearListBoxSelectedItem()
        {
            if (mMainMenuListBox != null)
            {
                // The open submenu is closed before the reference is dropped; otherwise the popup
                // of the previously selected entry would stay open with nothing selected.
                if (mMainMenuListBox.SelectedListBoxItem != null)
                {
                    mMainMenuListBox.SelectedListBoxItem.IsSubMenuOpen = false;
                    mMainMenuListBox.SelectedListBoxItem = null;
                }
                mMainMenuListBox.SelectedItem = null;
            }

            if (mMainButtonListBox != null)
            {
                mMainButtonListBox.SelectedItem = null;
            }

            if (mDocumentListBox != null)
            {
                mDocumentListBox.SelectedItem = null;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // A click released outside both the submenu popup and the main list moves focus back
            // to the main list and collapses the current selection and its submenu.
            if (mSecondLevelMenuPopup != null &&
                !mSecondLevelMenuPopup.IsMouseOver &&
                !mMainMenuListBox.IsMouseOver)
            {
                mMainMenuListBox.Focus();
                if (mMainMenuListBox.SelectedListBoxItem != null)
                {
                    mMainMenuListBox.SelectedListBoxItem.IsSubMenuOpen = false;
                    mMainMenuListBox.SelectedListBoxItem = null;
                }
                mMainMenuListBox.SelectedItem = null;
            }
        }

        internal void CloseMenuCleanUp()
        {
            // While key tips are active, their level drops back to Tab, so key tip navigation
            // continues on the ribbon after the menu closes.
            if (ComponentManager.Settings.KeyTipManager.AreKeyTipsActive)
            {
                ComponentManager.Settings.KeyTipManager.KeyTipLevel = KeyTipLevel.Tab;
            }

            // A running search is only cancelled, and SearchText is cleared only when no search is
            // running. The results are cleared in both cases.
            if (SearchWorker.IsSearching)
            {
                CancelSearch();
            }
            else
            {
                ClearSearchText();
            }

            ClearSearchResults();

            // The submenu is closed and the selection reset only when a main list item is
            // selected.
            if (mMainMenuListBox != null && mMainMenuListBox.SelectedListBoxItem != null)
            {
                mMainMenuListBox.SelectedListBoxItem.IsSubMenuOpen = false;
                mMainMenuListBox.SelectedListBoxItem = null;
                mMainMenuListBox.SelectedItem = null;
            }
        }

        internal void InitializeMenu()
        {
            // Focus is left alone during key tip navigation.
            if (ComponentManager.AreKeyTipsActive)
            {
                // We don't want to interfere with keytip navigation
                return;
            }

            // The search box takes priority for initial focus. The main list is used only when
            // search is disabled or the box is missing from the template.
            if (Menu.IsSearchEnabled &&
                mSearchTextBox != null)
            {
                Keyboard.Focus(mSearchTextBox);
                return;
            }

            if (mMainMenuListBox != null)
            {
                Keyboard.Focus(mMainMenuListBox);
            }
        }

        void RefreshRecentDocumentsView()
        {
            // Without menu content there is no document source, so the view is dropped to null.
            if (Menu.MenuContent == null)
            {
                RecentDocumentsView = null;
                return;
            }

            // Open documents are shown when DocumentListType is OpenDocuments; any other value
            // shows recent documents.
            RibbonItemCollection documents = Menu.DocumentListType == DocumentListType.OpenDocuments ?
                Menu.MenuContent.OpenDocuments : Menu.MenuContent.RecentDocuments;
            // The view is rebuilt only when the source collection changed, so switching the list
            // type creates a new view while a grouping change reuses the existing one.
            if (RecentDocumentsView == null ||
                !object.ReferenceEquals(RecentDocumentsView.SourceCollection, documents))
            {
                RecentDocumentsView = new ListCollectionView(documents);
            }

            ListCollectionView view = RecentDocumentsView;

            // Sorting and grouping are cleared first, so that settings from a previous
            // DocumentGroupBy do not stack up.
            view.SortDescriptions.Clear();
            view.GroupDescriptions.Clear();

            // Date sorts by LastAccessTime descending and groups; Size sorts by FileSize
            // descending without grouping; Type sorts by FullName descending and groups. Ordered,
            // and any value not listed, keeps the source order.
            switch (Menu.DocumentGroupBy)
            {
                case DocumentGroupBy.Date:
                    view.SortDescriptions.Add(new SortDescription("LastAccessTime", ListSortDirection.Descending));
                    view.GroupDescriptions.Add(new DocumentItemGroupDescription(Menu.DocumentGroupBy));
                    break;
                case DocumentGroupBy.Size:
                    view.SortDescriptions.Add(new SortDescription("FileSize", ListSortDirection.Descending));
                    break;
                case DocumentGroupBy.Type:
                    view.SortDescriptions.Add(new SortDescription("FullName", ListSortDirection.Descending));
                    view.GroupDescriptions.Add(new DocumentItemGroupDescription(Menu.DocumentGroupBy));
                    break;
                case DocumentGroupBy.Ordered:
                    break;
            }

            view.Refresh();
        }

        void InitializeDocumentViews()
        {
            // GetGenericResourceStrict's result is cast to RibbonCommandItemCollection, which
            // throws InvalidCastException if the resource has another type.
            RibbonCommandItemCollection generic =
                (RibbonCommandItemCollection)ComponentManager.GetGenericResourceStrict("DocumentViewItems");

            DocumentViewItems = new RibbonCommandItemCollection();
            // Each control works on clones, so the IsChecked changes made by SyncDocumentViewItem
            // stay with this control. Items that are not ICloneable are left out.
            foreach (RibbonCommandItem sItem in generic)
            {
                ICloneable clone = sItem as ICloneable;
                if (clone != null)
                {
                    DocumentViewItems.Add((RibbonCommandItem)clone.Clone());
                }
            }

            // Checks the item whose Tag matches the menu's current DocumentView and selects it.
            SyncDocumentViewItem();
        }

        void InitializeDocumentGroupByItems()
        {
            // Handled the same way as InitializeDocumentViews: a strict cast, clones only, and
            // items that are not ICloneable dropped.
            RibbonCommandItemCollection generic =
                (RibbonCommandItemCollection)ComponentManager.GetGenericResourceStrict("DocumentGroupByItems");

            DocumentGroupByItems = new RibbonCommandItemCollection();
            foreach (RibbonCommandItem sItem in generic)
            {
                ICloneable clone = sItem as ICloneable;
                if (clone != null)
                {
                    DocumentGroupByItems.Add((RibbonCommandItem)clone.Clone());
                }
            }

            // Selecting the matching item here also runs its change callback, which sets
            // Menu.DocumentGroupBy to the same value and refreshes the document view.
            SyncDocumentGroupByItem();
        }

        void UpdateCurrentDocumentsButton()
        {
            // Any DocumentListType other than RecentDocuments or OpenDocuments throws, including
            // during construction.
            switch (Menu.DocumentListType)
            {
                case DocumentListType.RecentDocuments:
                    CurrentDocumentsButton = Menu.RecentDocumentsButton;
                    break;
                case DocumentListType.OpenDocuments:
                    CurrentDocumentsButton = Menu.OpenDocumentsButton;
                    break;
                default:
                    throw new InvalidOperationException("Unexpected enum value in UpdateCurrentDocumentsButton");
            }
        }

        void SyncDocumentViewItem()
        {
            // Each Tag is unboxed to DocumentView, so a Tag of another type throws. Every item
            // with a matching Tag is checked and the last one becomes DocumentViewItem. If none
            // matches, all items are unchecked and DocumentViewItem keeps its old value.
            foreach (RibbonCommandItem item in DocumentViewItems)
            {
                if (Menu.DocumentView == (DocumentView)item.Tag)
                {
                    DocumentViewItem = item;
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        void SyncDocumentGroupByItem()
        {
            // The same matching as SyncDocumentViewItem, keyed on Tag cast to DocumentGroupBy.
            // Assigning a different item to DocumentGroupByItem fires its callback, which is what
            // re-sorts the view after the menu's DocumentGroupBy changes.
            foreach (RibbonCommandItem item in DocumentGroupByItems)
            {
                if (Menu.DocumentGroupBy == (DocumentGroupBy)item.Tag)
                {
                    DocumentGroupByItem = item;
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        void OnDocumentViewItemPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // The arguments are unused because the current value is read from DocumentViewItem
            // itself.
            RibbonUtil.UnreferencedParameter(args);

            // Null is ignored, so clearing the item never changes Menu.DocumentView.
            if (DocumentViewItem == null)
            {
                return;
            }

            Menu.DocumentView = (DocumentView)DocumentViewItem.Tag;
        }

        void OnDocumentGroupByItemPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // The arguments are unused because the current value is read from DocumentGroupByItem
            // itself.
            RibbonUtil.UnreferencedParameter(args);

            if (DocumentGroupByItem == null)
            {
                return;
            }

            // The grouping is written back to the menu before the view is rebuilt, since
            // RefreshRecentDocumentsView reads Menu.DocumentGroupBy.
            Menu.DocumentGroupBy = (DocumentGroupBy)DocumentGroupByItem.Tag;
            RefreshRecentDocumentsView();
        }

        internal void StopSearch()
        {
            // While a search runs, only the search is cancelled. Otherwise the text is cleared and
            // focus returns to the search box.
            if (SearchWorker.IsSearching)
            {
                CancelSearch();
            }
            else
            {
                ClearSearchText();
                if (mSearchTextBox != null)
                {
                    Keyboard.Focus(mSearchTextBox);
                }
            }
        }

        void SearchTextBox_TextChangedAndPaused(object sender, EventArgs e)
        {
            TextBox searchBox = sender as TextBox;
            // Only a TextBox sender is accepted, because the text is read from it.
            if (searchBox == null)
            {
                throw new InvalidOperationException("Sender of MenuSearchTextBox.TextChangedAndPaused event should be TextBox");
            }

            // SearchText is stored before searching, so the worker sees the new text. Empty text
            // clears the results instead of starting a search.
            SearchText = searchBox.Text;
            if (string.IsNullOrEmpty(searchBox.Text))
            {
                ClearSearchResults();
            }
            else
            {
                BeginSearch();
            }
        }

        void BeginSearch()
        {
            // Hidden menus and menus with no searchable contents start no search, and the previous
            // results are left as they are.
            if (!IsVisible)
            {
                return;
            }
            if (Menu.SearchableContents.Count < 1)
            {
                return;
            }

            SearchWorker.SearchableContents = Menu.SearchableContents;

            // A search still running is cancelled, and BeginSearch is posted again at Normal
            // priority. Each retry repeats this check, so the new search starts only once
            // SearchWorker.IsSearching is false.
            if (SearchWorker.IsSearching)
            {
                CancelSearch();
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoSearchDelegate(BeginSearch));
                return;
            }

            // Old results are cleared before the new search, which also resets
            // mnNextSearchResultIndexToMove to 0.
            ClearSearchResults();

            if (mbSearchInSeparateThread)
            {
                // The worker's Search runs on its own thread while FetchSearchResults polls its
                // result list from the UI thread at ApplicationIdle priority, so result copying
                // happens when the dispatcher is otherwise idle.
                Thread searchThread = new Thread(new ThreadStart(SearchWorker.Search));
                searchThread.Start();
                if (mFetchSearchResultsDelegate == null)
                {
                    // The delegate is created once and reused for every post, including the
                    // re-posts made from FetchSearchResults.
                    mFetchSearchResultsDelegate = new FetchSearchResultsDelegate(FetchSearchResults);
                }
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, mFetchSearchResultsDelegate);
            }
            else
            {
                // The synchronous path finishes the whole search before copying, so all results
                // are added in one pass.
                SearchWorker.Search();
                FetchAllSearchResults();
            }
        }

        [PrivateUseOnly]
        public SearchWorker SearchWorker
        {
            get
            {
                return mSearchWorker;
            }
            set
            {
                // Assigning the same instance raises no notification.
                if (object.ReferenceEquals(mSearchWorker, value))
                    return;
                mSearchWorker = value;
                NotifyPropertyChanged("SearchWorker");
            }
        }

        void ClearSearchResults()
        {
            // Both lists are cleared and the copy index reset together; otherwise the next fetch
            // would start at a stale index into the worker's list.
            SearchResults.Clear();
            SearchWorker.SearchResults.Clear();
            mnNextSearchResultIndexToMove = 0;
            // The results scroller returns to the top, so a new result set is shown from its first
            // entry.
            ClearScrollBarPosition("mSearchResultsListViewer");

        }

        void CancelSearch()
        {
            SearchWorker.CancelSearch();
        }

        void ClearSearchText()
        {
            // Goes through the SearchText setter, so HasSearchText also reports false.
            SearchText = null;
        }

        void FetchSearchResults()
        {
            // A cancelled search copies nothing and posts no follow-up.
            if (SearchWorker.IsSearchCanceled)
            {
                return;
            }

            if (mnNextSearchResultIndexToMove < SearchWorker.SearchResults.Count)
            {
                // Copies up to six results per pass, because the counter breaks only once k
                // exceeds 5. Example: with the index at 0 and 20 results, items 0 to 5 are added,
                // i is advanced to 6 and stored. The next pass copies 6 to 11. A loop that ends
                // naturally leaves i equal to Count.
                int k = 0;
                int i;
                for (i = mnNextSearchResultIndexToMove; i < SearchWorker.SearchResults.Count; i++)
                {
                    SearchResults.Add(SearchWorker.SearchResults[i]);
                    if (++k > 5)
                    {
                        i++;
                        break;
                    }
                }
                mnNextSearchResultIndexToMove = i;
            }

            if (!SearchWorker.IsSearchCanceled)
            {
                // A new pass is posted while results remain to be copied or the worker is still
                // searching, so results that arrive later are also picked up.
                if (mnNextSearchResultIndexToMove < SearchWorker.SearchResults.Count ||
                    SearchWorker.IsSearching)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, mFetchSearchResultsDelegate);
                }
            }
            // Every pass selects the first result, so Enter from OnKeyDown acts on the top entry.
            mSearchResultsList.SelectedIndex = 0;
        }

        void FetchAllSearchResults()
        {
            // Copies everything from the current copy index, which ClearSearchResults has set to
            // 0, to the end. The index itself is not advanced here.
            for (int i = mnNextSearchResultIndexToMove; i < SearchWorker.SearchResults.Count; i++)
            {
                SearchResults.Add(SearchWorker.SearchResults[i]);
            }
        }

        void Menu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of list type switches both the header button and the source collection of
            // the document view.
            if (e.PropertyName == "DocumentListType")
            {
                UpdateCurrentDocumentsButton();
                RefreshRecentDocumentsView();
            }
            else if (e.PropertyName == "DocumentView")
            {
                // Changes of DocumentView and DocumentGroupBy only update the checked items. For
                // grouping, the refresh comes from the DocumentGroupByItem callback when the
                // selected item changes.
                SyncDocumentViewItem();
            }
            else if (e.PropertyName == "DocumentGroupBy")
            {
                SyncDocumentGroupByItem();
            }
            else if (e.PropertyName == "MenuContent")
            {
                // New menu content replaces the document collections, so the view is rebuilt or
                // set to null.
                RefreshRecentDocumentsView();
            }
        }

        void NotifyPropertyChanged(string info)
        {
            // Does nothing when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private ApplicationMenu mMenu;
        private SearchWorker mSearchWorker;
        /// <summary>
        /// Counts how many of the worker's results have been copied into SearchResults;
        /// FetchSearchResults resumes from here.
        /// </summary>
        private int mnNextSearchResultIndexToMove;
        private ListCollectionView mSearchResultsView;
        private ListCollectionView mRecentDocumentsView = null;
        /// <summary>
        /// The deepest allowed menu nesting, as checked by ValidateNestingDepth; the top level
        /// counts as 1.
        /// </summary>
        private const int c_MaxNesting = 3;
        /// <summary>
        /// These template parts stay null until OnApplyTemplate finds them, and most handlers check
        /// them before use.
        /// </summary>
        private MenuListBox mMainMenuListBox = null;
        private ListBox mMainButtonListBox = null;
        private ListBox mDocumentListBox = null;
        private SearchResultListBox mSearchResultsList = null;
        private Popup mSecondLevelMenuPopup = null;
        private MenuSearchTextBox mSearchTextBox = null;
        /// <summary>
        /// Used to post BeginSearch back to the dispatcher after cancelling a running search.
        /// </summary>
        private delegate void DoSearchDelegate();
        private delegate void FetchSearchResultsDelegate();
        /// <summary>
        /// Created on the first threaded search and reused for every ApplicationIdle post of
        /// FetchSearchResults.
        /// </summary>
        private FetchSearchResultsDelegate mFetchSearchResultsDelegate;
    }
}
