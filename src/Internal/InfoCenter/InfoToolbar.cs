/*
 * Builds a fixed, position-ordered set of toolbar items and acts as the command handler for every
 * item that has none of its own. A click on one of those items reaches Execute, which maps the
 * item's Id to a palette index, copies the current search text and raises
 * InfoToolbarButtonClicked. Enter in the search box, suggested searches and
 * OnInfoToolbarButtonClicked reach the same event through OnToolbarButtonClicked. The show and
 * hide buttons instead swap which one is visible, collapse or expand the search box, and raise
 * nothing. Many members reach items by their position in Source.Items, so the insertion order in
 * InitializeToolbar must not change. When the toolbar is hosted through CreateHwndSource, a
 * message hook answers dialog-code queries and turns window moves into LocationChanged, and the
 * hosted width is bounded by measuring the toolbar with and without the search box.
 */
#region Imports
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using Autodesk.InfoCenter;
using Autodesk.Private.Windows;
using Autodesk.Private.InfoCenter;
using System.Windows.Media;
#endregion

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// A specialization of the ToolBarControl class holding all of the buttons, text
    /// boxes, etc. that appear in the Information Center toolbar.
    /// This object supports ICommand, hence it can be used as its own command handler
    /// for the buttons that it contains.
    /// 
    /// The InfoToolbar object can be used as the root visual of a hosting Hwnd.
    /// </summary>
    [DesignerCategory("code")]
    [InternalUseOnly]
    public class InfoToolbar : Autodesk.Private.Windows.ToolBars.ToolBarControl, ICommand
    {
        #region Constants

        /// <summary>
        /// Win32 window style and message values, used in the HwndSourceParameters and compared in
        /// MessageFilter.
        /// </summary>
        internal const int WS_CHILD         = 0x40000000;
        internal const int WS_VISIBLE       = 0x10000000;
        internal const int WS_EX_TOPMOST    = 0x00000008;
        /// <summary>
        /// WM_GETDLGCODE is answered with DLGC_WANTMESSAGE so the parent dialog passes keyboard
        /// messages on to this window, and WM_MOVE is turned into LocationChanged.
        /// </summary>
        internal const int WM_GETDLGCODE    = 0x0087;
        internal const int WM_MOVE          = 0x0003;
        internal const int DLGC_WANTMESSAGE = 0x0004;

        #endregion Constants


        #region Constructors

        internal InfoToolbar(bool helpOnly)
        {
            // The flag must be stored before InitializeToolbar runs, because the item loop there
            // reads mbHelpOnly to decide which items to hide.
            mbHelpOnly = helpOnly;
            InitializeToolbar();
        }

        /// <summary>
        /// Creates and initializes all the elements of the Info Center toolbar.
        /// </summary>
        private void InitializeToolbar()
        {
            // Batches the property changes made during setup, and is paired with the EndInit at
            // the end of this method.
            this.BeginInit();

            // The dictionary supplies only the tooltip objects looked up by key below; if the cast
            // yields null, the first r[...] lookup throws a NullReferenceException.
            Uri uri = new Uri("/AlneRa;Component/InfoCenter/InfoCenterTaskDialogs.xaml", UriKind.RelativeOrAbsolute);
            ResourceDictionary r = Application.LoadComponent(uri) as ResourceDictionary;

            // Create the two toggle buttons used to show and hide the search text box

            ToolBarActionButton showSearchText = CreateActionButton("ID_IC_ShowSearchText", "STR_SHOWSEARCH", "IC_TB_ExpandButton");
            // Only one of the two paired buttons is shown at a time, and hiding the expand button
            // here means the search box starts out expanded.
            showSearchText.IsVisible = false;
            ToolBarActionButton hideSearchText = CreateActionButton("ID_IC_HideSearchText", "STR_HIDESEARCH", "IC_TB_CollapseButton");

            // Create the search text box

            InfoCenterTextBox textBox = new InfoCenterTextBox();
            // TextBoxWidth is a static field, so every toolbar instance gets the same 180-unit
            // box.
            textBox.Width = TextBoxWidth;
            textBox.SelectTextOnFocus = true;
            textBox.Size = RibbonItemSize.Standard;
            textBox.Name = LocalResources.GetString("STR_SEARCH");
            textBox.Prompt = LocalResources.GetString("STR_DEFAULT_QUERY_TEXT");
            textBox.Id = "ID_IC_SearchText";
            // InfoCenterTextBox raises EnterPressed for any key passed to OnEnterPressed, and the
            // handler then ignores every key but Return and ignores empty text.
            textBox.EnterPressed += new EventHandler<KeyEventArgs>(OnSearchTextEnterPressed);
            textBox.IsToolTipEnabled = false;
            // FocusChanged fires only when InfoCenterTextBox.IsKeyboardFocused actually changes,
            // and it is passed on as ToolbarFocusChanged.
            textBox.FocusChanged += new EventHandler(OnFocusChanged);

            // Create the search button

            RibbonSplitButton searchButton = new RibbonSplitButton();
            // The same localized string serves as both the accessible name and the display text.
            searchButton.Name = searchButton.Text = LocalResources.GetString("STR_SEARCH");
            searchButton.Id = "ID_IC_SearchButton";
            searchButton.Image = ComponentManager.Resources["IC_SearchImage"] as ImageSource;
            searchButton.ListStyle = RibbonSplitButtonListStyle.List;
            searchButton.IsSynchronizedWithCurrentItem = false;
            searchButton.ToolTip = r["SearchButtonTooltip"];

            //Create the subscription button

            RibbonButton subscriptionButton = new RibbonButton();
            subscriptionButton.Text = subscriptionButton.Name =LocalResources.GetString("STR_SUBCTR");
            subscriptionButton.Id = "ID_IC_SubscriptionButton";
            subscriptionButton.ShowText = false;
            subscriptionButton.Image = ComponentManager.Resources["IC_SubscriptionImage"] as ImageSource;
            subscriptionButton.ToolTip = r["SubCtrButtonTooltip"];

            //Create the comm center button

            RibbonButton commCenterButton = new RibbonButton();
            commCenterButton.Text = commCenterButton.Name = LocalResources.GetString("STR_COMMCNTR");
            commCenterButton.Id = "ID_IC_CommunicationCenterButton";
            commCenterButton.ShowText = false;
            commCenterButton.Image = ComponentManager.Resources["IC_CommCenterImage"] as ImageSource;
            commCenterButton.ToolTip = r["CommCenterButtonTooltip"];

            // Create the favorites button

            RibbonButton favoritesButton = new RibbonButton();
            favoritesButton.Text = favoritesButton.Name = LocalResources.GetString("STR_FAVORITES");
            favoritesButton.Id = "ID_IC_FavoritesButton";
            favoritesButton.ShowText = false;
            favoritesButton.Image = ComponentManager.Resources["IC_FavoritesImage"] as ImageSource;
            favoritesButton.ToolTip = r["FavoritesButtonTooltip"];

            // Create the search text box visibility toggle. This is a simple toggle button
            // so that it can be bound to another UI element if required.

            RibbonToggleButton searchTextVisibilityToggle = new RibbonToggleButton();
            // At construction the toggle is enabled only if the text box is visible, and
            // SetSearchTextVisibility keeps the two in step later through Items[8].
            searchTextVisibilityToggle.IsEnabled = textBox.IsVisible;
            searchTextVisibilityToggle.Id = "ID_IC_SEARCHTEXTUSERVISIBILITY";
            searchTextVisibilityToggle.IsVisible = false;


            //Creat the Ribbon Source, which will contain all the buttons
            InfoToolBarSource source = new InfoToolBarSource();
            // Every item copies this height in the loop below.
            source.Height = 24;

            // Add all of the items to the Source. The order in which they are added
            // is critically important, as they are accessed via their index elsewhere in the API.
            source.Items.Insert(0, showSearchText);
            source.Items.Insert(1, hideSearchText);
            source.Items.Insert(2, textBox);
            source.Items.Insert(3, searchButton);
            source.Items.Insert(4, subscriptionButton);
            source.Items.Insert(5, commCenterButton);
            source.Items.Insert(6, favoritesButton);
            source.Items.Insert(7, ComponentManager.HelpButton);
            source.Items.Insert(8, searchTextVisibilityToggle);
            source.FreezeItems = true;

            // Give all items a size and height of our standard.
            // Also, set their ResizeStyle to NoResize so that they do not collapse because
            // we put them somewhere too small!

            foreach (RibbonItem item in source.Items)
            {
                item.Size = RibbonItemSize.Standard;
                item.Height = source.Height;
                item.ResizeStyle = RibbonItemResizeStyles.NoResize;

                // The text box, a plain RibbonItem here, is skipped by this check, and its clicks
                // arrive only through EnterPressed.
                if (item is RibbonCommandItem)
                {
                    RibbonCommandItem commandItem = item as RibbonCommandItem;

                    // An existing handler is kept, so the help button taken from ComponentManager
                    // may still route its clicks elsewhere; all the other command items send their
                    // clicks to Execute.
                    if (commandItem.CommandHandler == null) { commandItem.CommandHandler = this; }
                }

                // If we are in Help Only mode, hide all buttons except for the help icon

                if (mbHelpOnly == true && !ReferenceEquals(item, ComponentManager.HelpButton))
                {
                    // Because the items are disabled as well as hidden, KeepFocus always returns
                    // true in help-only mode, since any disabled item makes it true.
                    item.IsVisible = false;
                    item.IsEnabled = false;
                }
            }

            // The source is assigned only after every item has been sized and wired, so the
            // control receives the finished list.
            Source = source;

            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);

            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            this.Name = LocalResources.GetString("STR_INFOCENTER");
            this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;

            // Snap all rendering to device pixels
            this.SnapsToDevicePixels = true;

            // These calls reach the same source object assigned above, through the Source
            // property.
            Source.CanUserControlContent = false;
            Source.HasCustomizeCommand = false;

            this.EndInit();
        }

        /// <summary>
        /// Cleans up the balloons. Expected to be called at the end of exe life.
        /// </summary>
        internal void CleanUp(bool closeIndefiniteDurationDYKBalloons)
        {
            // The manager exists only after ShowBalloon has created it, so a toolbar that never
            // showed a balloon skips the cleanup.
            if (BalloonManager.Manager != null)
            {
                BalloonManager.Manager.CleanUp(closeIndefiniteDurationDYKBalloons);
            }
        }

        /// <summary>
        /// Called when attempting to apply a new Ribbon theme.
        /// </summary>
        [InternalUseOnly]
        public void Refresh()
        {
            // Applying a theme only forces a layout pass; no items are rebuilt.
            this.UpdateLayout();
        }

#pragma warning disable 1591
        [InternalUseOnly]
        public void Moved()
        {
            // Lets the host report a move directly, with the same effect as WM_MOVE reaching
            // MessageFilter.
            OnLocationChanged(new EventArgs());
        }
#pragma warning restore 1591

        internal void triggerSuggestedSearch(string suggestion)
        {
            // The SearchText setter ignores a null or empty suggestion, in which case the box
            // keeps its old text even though the event is still raised.
            SearchText = suggestion;
            InfoToolbarItemClickedEventArgs args = new InfoToolbarItemClickedEventArgs(suggestion, false);
            // Palette index 0 is the same index Execute assigns to the search button.
            args.PaletteIndex = 0;
            OnToolbarButtonClicked(this, args);
        }

        internal void ShowBalloon(InfoBalloonBase bln)
        {
            PaletteMgr.SetThreadCulture();

            if (BalloonManager.Manager == null)
            {
                // The manager is created lazily on the first balloon, with this toolbar passed to
                // it, and CleanUp checks for it later.
                BalloonManager.CreateManager(this);
            }

            BalloonManager.Manager.Add(bln);
        }

        private static FrameworkElement GetTemplateElement(object obj, DependencyObject parent)
        {
            if (obj == null || parent == null)
            {
                return null;
            }

            // The search is level by level first: all direct children are compared before any
            // subtree is entered, and the first FrameworkElement whose DataContext is the same
            // object as obj is returned.
            int childCount = VisualTreeHelper.GetChildrenCount(parent);

            // First check all direct children of this parent for the specified data context

            for (int i = 0; i < childCount; i++)
            {
                FrameworkElement fe = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;

                if (fe != null && fe.DataContext == obj)
                {
                    return fe;
                }
            }

            // Make a recursive call on all children of this parent

            for (int i = 0; i < childCount; i++)
            {
                // The recursion descends one child at a time, so a match deep in child 0 is
                // returned before a shallower match under child 1 is found; null means no element
                // has that DataContext yet, for example because the item's template has not been
                // built.
                FrameworkElement fe = GetTemplateElement(obj, VisualTreeHelper.GetChild(parent, i));

                if (fe != null)
                {
                    return fe;
                }
            }

            return null;
        }

        [PrivateUseOnly]
        public System.Windows.Interop.HwndSource CreateHwndSource(IntPtr parentHwnd)
        {
            // The window starts at zero size at the origin as a child of parentHwnd, with only
            // WS_CHILD among its styles, and the hook sends every message through MessageFilter.
            System.Windows.Interop.HwndSource hs = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters("InfoCenterHwndSource")
            {
                PositionX = 0,
                PositionY = 0,
                Height = 0,
                Width = 0,
                ParentWindow = parentHwnd,
                WindowStyle = InfoToolbar.WS_CHILD,
                ExtendedWindowStyle = InfoToolbar.WS_EX_TOPMOST,
                HwndSourceHook = new System.Windows.Interop.HwndSourceHook(this.MessageFilter)
            });

            // The window's width then follows the toolbar's desired width, which the MinWidth and
            // MaxWidth set in InitializeWidths bound.
            hs.SizeToContent = SizeToContent.Width;

            this.Visibility = Visibility.Visible;
            hs.RootVisual = this;
            // Widths are measured only after the toolbar is the root visual, so the measurement
            // runs in the hosted tree.
            InitializeWidths();

            return hs;
        }

        /// <summary>
        /// Measures the two extreme states of the toolbar: with the search text box
        /// shown (maximum width) and hidden (minimum width).
        /// </summary>
        private void InitializeWidths()
        {
            // Index 2 is the search text box.
            RibbonItem searchBox = this.Source.Items[2];
            bool originalVisibility = searchBox.IsVisible;

            searchBox.IsVisible = true;
            Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            // Measuring with unlimited space yields the toolbar's natural width; with the 180-unit
            // box shown this is the widest state, and it becomes MaxWidth.
            Measure(size);
            MaxWidth = DesiredSize.Width;

            searchBox.IsVisible = false;
            Measure(size);
            // With the box hidden, the desired width loses the box's share, and that smaller value
            // becomes MinWidth.
            MinWidth = DesiredSize.Width;

            // The earlier visibility is restored, so measuring leaves the visible state unchanged.
            searchBox.IsVisible = originalVisibility;
        }

        // This is used to handle a Windows Message which indicates that we are one of the controls
        // that lets our parent control send a WM_CHAR to us, which is essential to support
        // correct keyboard navigation.

        internal IntPtr MessageFilter(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The handle and message parameters are not needed; only the message number is
            // examined.
            RibbonUtil.UnreferencedParameter(hwnd);
            RibbonUtil.UnreferencedParameter(wParam);
            RibbonUtil.UnreferencedParameter(lParam);

            if (message == WM_GETDLGCODE)
            {
                // Tell dialog to send us character messages
                handled = true;
                // Setting handled makes this return value the answer to WM_GETDLGCODE in place of
                // default processing.
                return new IntPtr(DLGC_WANTMESSAGE);
            }

            if (message == WM_MOVE)
            {
                // WM_MOVE is not marked handled, so default processing still runs after
                // LocationChanged is raised.
                OnLocationChanged(new EventArgs());
            }

            // Every other message is left unhandled with a zero result.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Helper method to generate one of the ToolBarActionButtons
        /// </summary>
        private ToolBarActionButton CreateActionButton(string id, string resourceName, string imageResourceName)
        {
            ToolBarActionButton actionButton = new ToolBarActionButton();

            // Action buttons show only their image, with no tooltip, and the localized string is
            // shared by Text and Name.
            actionButton.Text = actionButton.Name = LocalResources.GetString(resourceName);
            actionButton.Id = id;
            actionButton.ShowText = false;
            actionButton.Image = ComponentManager.Resources[imageResourceName] as ImageSource;
            actionButton.IsToolTipEnabled = false;

            return actionButton;
        }

        /// <summary>
        /// Helper method to show or hide search text, depending on prior state
        /// </summary>
        private void SetSearchTextVisibility(RibbonItem buttonToHide, RibbonItem buttonToShow, bool isVisible)
        {
            // Toggle visibility of the two actions first
            buttonToHide.IsVisible = false;
            // buttonToHide is the button that was clicked and buttonToShow is its partner, so
            // exactly one of items 0 and 1 stays visible after each toggle.
            buttonToShow.IsVisible = true;

            // Now either hide or show the search box
            RibbonItem searchBox = this.Source.Items[2];

            // And force this toobar to resize itself, since it just got substantially smaller OR larger
            this.InvalidateVisual();

            // When the box is hidden, the hosted window shrinks toward the MinWidth measured in
            // InitializeWidths, and when shown it grows toward MaxWidth.
            searchBox.IsVisible = isVisible;


            // Finally, the search text visibility toggle is enabled only while the search
            // text box is visible.

            RibbonItem helpButton = this.Source.Items[8];
            // Index 8 holds the toggle created last in InitializeToolbar, not the help button at
            // index 7, so after a show click it is enabled and after a hide click it is disabled.
            helpButton.IsEnabled = isVisible;
        }
        #endregion Constructors


        #region Functions

        /// <summary>
        /// Raised on WM_MOVE from the hook and from Moved.
        /// </summary>
        internal event EventHandler<EventArgs> LocationChanged;

        protected void OnLocationChanged(EventArgs e)
        {
            if (LocationChanged != null)
            {
                LocationChanged(this, e);
            }
        }

        [InternalUseOnly]
        public event EventHandler<EventArgs> ToolbarFocusChanged;

        internal void OnFocusChanged(object sender, EventArgs e)
        {
            if (ToolbarFocusChanged != null)
            {
                ToolbarFocusChanged(this, e);
            }

            // Prompts WPF to re-query command states after a focus change, although CanExecute
            // here always returns true.
            CommandManager.InvalidateRequerySuggested();
        }

        [InternalUseOnly]
        public event EventHandler<InfoToolbarItemClickedEventArgs> InfoToolbarButtonClicked;

        /// <summary>
        /// Use this method to raise the <see cref="InfoToolbarButtonClicked"/> event.
        /// </summary>
        /// <param name="e"></param>
        [InternalUseOnly]
        public void OnInfoToolbarButtonClicked(InfoToolbarItemClickedEventArgs e)
        {
            // Make textbox contain the search text (if any) that we just used.
            SearchText = e.QueryText;

            // The event goes out even when QueryText is empty, in which case the setter left the
            // box unchanged.
            OnToolbarButtonClicked(this, e);
        }

        private void OnToolbarButtonClicked(object sender, InfoToolbarItemClickedEventArgs e)
        {
            if (InfoToolbarButtonClicked != null)
            {
                // Nothing happens when no handler is attached.
                InfoToolbarButtonClicked(this, e);
            }
        }

        // NOTE: This gets called if the user presses the Enter key in the middle
        // of entering text into the search box. The Search Results are shown,
        // being the default tab at palette index 0.
        private void OnSearchTextEnterPressed(object sender, KeyEventArgs e)
        {
            if (sender is InfoCenterTextBox &&
                    e.Key == Key.Return)
            {
                InfoCenterTextBox textBox = sender as InfoCenterTextBox;

                // Null text, empty text or a Value that is not a string all end here without
                // raising anything.
                if (string.IsNullOrEmpty(textBox.Value as string))
                {
                    return;
                }

                InfoToolbarItemClickedEventArgs args = new InfoToolbarItemClickedEventArgs(string.Empty, false);
                // The query comes from the box's Value, while Execute reads TextValue.
                args.QueryText = textBox.Value as string;
                args.PaletteIndex = 0;
                // Subscribers to CanExecuteChanged are notified before the search click is raised.
                RaiseCanExecuteChanged();
                OnToolbarButtonClicked(this, args);
            }
        }

        /// <summary>
        /// The size-change subscription made in InitializeToolbar does nothing at present.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion Functions


        #region Properties

        [InternalUseOnly]
        public bool KeepFocus
        {
            get
            {
                // Both items are read by position, and if either position holds an item of another
                // type, the property reports false.
                InfoCenterTextBox searchBox = (this.Source.Items[2] as InfoCenterTextBox);
                RibbonSplitButton searchButton = (this.Source.Items[3] as RibbonSplitButton);
                bool bFocus = false;

                // If it's not initialized yet, return false
                if (searchBox == null || searchButton == null)
                {
                    return false;
                }

                // If any of the items are disabled, this toolbar should keep the focus.
                foreach (RibbonItem item in this.Source.Items)
                {
                    // A single disabled item makes the result true, for example the index 8 toggle
                    // after a hide-search click.
                    bFocus = bFocus || !item.IsEnabled;
                }

                // Return true if search's dropbox is active, search is disabled
                // otherwise just return the keyboard focus state on the components
                return searchButton.IsActive || bFocus || this.IsFocused || searchBox.IsKeyboardFocused;
            }
        }

        internal int CommCenterButtonLeft
        {
            get
            {
                // Sums the widths of items 0 through 4, which come before the communication
                // button, to give that button's left offset from the toolbar's start.
                double pxLeft = 0;

                for (int i = 0; i < 5; i++)
                {
                    RibbonItem item = this.Source.Items[i];

                    // It is common for templates to not yet be created or
                    // for their size to not yet be set if the template hasn't been instantiated.

                    if (item != null)
                    {
                        FrameworkElement fe = GetTemplateElement(item, this);

                        // An item with no templated element yet adds its assigned Width; for
                        // example, the text box then contributes 180.
                        if (fe == null ||
                                (Double.IsNaN(fe.ActualWidth) && !Double.IsNaN(item.Width)))
                        {
                            if (!Double.IsNaN(item.Width))
                            {
                                pxLeft += item.Width;
                            }
                        }
                        else
                        {
                            pxLeft += fe.ActualWidth;
                        }
                    }
                }

                // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so
                // 258.5 becomes 258 and 259.5 becomes 260.
                return Convert.ToInt32(pxLeft);
            }
        }

        internal int CommCenterButtonWidth
        {
            get
            {
                // Index 5 is the communication button; the result is 0 until its template exists,
                // and the cast truncates, so 23.7 becomes 23.
                FrameworkElement element = GetTemplateElement(this.Source.Items[5], this);

                if (element == null || Double.IsNaN(element.ActualWidth))
                {
                    return 0;
                }
                return (int)element.ActualWidth;
            }
        }

        internal RibbonSplitButton SearchButton
        {
            get
            {
                // This is null if index 3 does not hold a split button.
                return (this.Source.Items[3] as RibbonSplitButton);
            }
        }

        /// <summary>
        /// Accessor for the text in the search edit box.
        /// </summary>
        internal string SearchText
        {
            get
            {
                // An empty string is returned if index 2 is not the search box.
                InfoCenterTextBox searchBox = (this.Source.Items[2] as InfoCenterTextBox);
                if (searchBox == null)
                {
                    return String.Empty;
                }

                return searchBox.TextValue;
            }

            set
            {
                InfoCenterTextBox searchBox = (this.Source.Items[2] as InfoCenterTextBox);

                // Null or empty values are ignored, so the box cannot be cleared through this
                // setter.
                if (searchBox == null ||
                        string.IsNullOrEmpty(value))
                {
                    return;
                }

                searchBox.TextValue = value;
            }
        }

        [PrivateUseOnly]
        public override bool UseComponentManagerTheme
        {
            get
            {
                // The toolbar always follows the shared component manager's theme.
                return true;
            }
        }

        public bool HelpOnly
        {
            get
            {
                return mbHelpOnly;
            }
        }
        #endregion Properties


        #region ICommand members

        [PrivateUseOnly]
        public bool CanExecute(object parameter)
        {
            // Every command is always executable, so CanExecuteChanged only prompts a re-query.
            return true;
        }

        [PrivateUseOnly]
        public event EventHandler CanExecuteChanged;

        [PrivateUseOnly]
        public void Execute(object parameter)
        {
            // Only ribbon items are acted on; any other parameter is ignored.
            if (!(parameter is RibbonItem))
            {
                return;
            }

            InfoToolbarItemClickedEventArgs args = new InfoToolbarItemClickedEventArgs(string.Empty, false);
            InfoCenterTextBox txtBox = (this.Source.Items[2] as InfoCenterTextBox);

            if (txtBox != null)
            {
                // Every palette click carries the box's current text, even when the box is
                // collapsed.
                args.QueryText = txtBox.TextValue;
            }

            RibbonItem item = parameter as RibbonItem;

            // Indices 0 through 3 follow the order of the search, subscription, communication and
            // favorites buttons; any other Id falls through with the PaletteIndex the args
            // constructor set and still raises the event.
            switch(item.Id)
            {
                case "ID_IC_SearchButton":
                    args.PaletteIndex = 0;
                    break;
                case "ID_IC_SubscriptionButton":
                    args.PaletteIndex = 1;
                    break;
                case "ID_IC_CommunicationCenterButton":
                    args.PaletteIndex = 2;
                    break;
                case "ID_IC_FavoritesButton":
                    args.PaletteIndex = 3;
                    break;

                // Only the search text box show/hide buttons are handled here
                case "ID_IC_ShowSearchText":
                    // The show button hides itself, shows the hide button at index 1 and expands
                    // the box, then returns without raising a click.
                    SetSearchTextVisibility(item, this.Source.Items[1], true);
                    return;

                case "ID_IC_HideSearchText":
                    // The reverse of the show case: the hide button gives way to the show button
                    // at index 0 and the box collapses.
                    SetSearchTextVisibility(item, this.Source.Items[0], false);
                    return;
            }

            // Add a special flag so we can distinguish between a click in the text box itself and
            // a click in a button. If the search box is not visible, it is rolled out temporarily.

            if (!txtBox.IsVisible)
            {
                // For example, clicking the search button while the box is collapsed sets
                // TemporaryRollout, telling handlers the box is only rolled out for that click.
                args.TemporaryRollout = true;
            }

            OnToolbarButtonClicked(this, args);
        }

        private void RaiseCanExecuteChanged()
        {
            // Nothing happens when no handler is attached.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        #endregion ICommand members


        #region Data

        /// <summary>
        /// This flag is set only in the constructor.
        /// </summary>
        private bool mbHelpOnly;

        internal static double MaximumMeasuredWidth = -1;

        /// <summary>
        /// Constants for the widths of the various items
        /// </summary>
        private static int TextBoxWidth = 180;

        #endregion Data
    }

    /// <summary>
    /// Search Text Box with enter and focus appropriately exposed for the Text Box Control
    /// </summary>
    internal class InfoCenterTextBox : RibbonTextBox
    {
        internal void OnEnterPressed(KeyEventArgs e)
        {
            // Nothing happens when no handler is attached; the key is not filtered here.
            if (EnterPressed != null)
            {
                EnterPressed(this, e);
            }
        }

        internal event EventHandler<KeyEventArgs> EnterPressed;

        internal event EventHandler FocusChanged;

        internal bool IsKeyboardFocused
        {
            get
            {
                return mIsKeyboardFocused;
            }

            set
            {
                // Setting the same value again raises nothing, so assigning true twice raises
                // FocusChanged only once.
                if (mIsKeyboardFocused != value)
                {
                    mIsKeyboardFocused = value;

                    if (FocusChanged != null)
                    {
                        FocusChanged(this, new EventArgs());
                    }
                }
            }
        }

        private bool mIsKeyboardFocused;
    }
}
