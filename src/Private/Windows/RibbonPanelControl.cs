/*
 * Shows one ribbon panel as a templated WPF control and handles what the user does with it:
 * dragging it, opening a right-click menu with an "Add to QAT" entry, and opening a slide-out
 * popup. OnApplyTemplate finds the named template parts and attaches handlers to them. The preview
 * mouse handlers record where the left button went down and raise a bubbling BeginDrag event once
 * the pointer has moved past the system drag distance. A right-button release records whether the
 * click hit an item or the panel, and the menu's open, click and close handlers read that target
 * and then clear it. When the ribbon is in hide-panel auto-hide mode, hovering over the title bar
 * starts a timer whose tick opens the popup if the cursor is still over the control.
 */
namespace Autodesk.Private.Windows {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.ComponentModel;
    using System.Windows.Threading;
    using Autodesk.Windows;
    using Autodesk.Windows.ToolBars;
    using System.Xml.Schema;
    using Autodesk.Internal;
    using Autodesk.Internal.Windows;
    
    /// <summary>
    /// Shows the RibbonPanel held in the Panel property. Template parts are found by their PART_
    /// names, so a custom template must keep those names or dragging, the context menu, the popup
    /// and the title bar lookups stop working.
    /// </summary>
    [PrivateUseOnly()]
    public class RibbonPanelControl : Control, INotifyPropertyChanged {

        /// <summary>
        /// The event bubbles, so an ancestor element performs the drag itself. It is raised only
        /// from DragSource_PreviewMouseMove, with the recorded press point as its origin.
        /// </summary>
        public static readonly RoutedEvent BeginDragEvent = EventManager.RegisterRoutedEvent("BeginDrag", RoutingStrategy.Bubble, typeof(EventHandler<BeginDragEventArgs>), typeof(RibbonPanelControl)); 

        /// <summary>
        /// Because the Inherits flag is set, elements inside the template can read the same panel.
        /// Changing it remeasures and rearranges both this control and its parent.
        /// </summary>
        public static readonly DependencyProperty PanelProperty = DependencyProperty.Register("Panel", typeof(RibbonPanel), typeof(RibbonPanelControl), new FrameworkPropertyMetadata((RibbonPanel) null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits, null));
        internal static readonly DependencyProperty IsCollapsedByResizingProperty = DependencyProperty.Register("IsCollapsedByResizing", typeof(bool), typeof(RibbonPanelControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, null));
        /// <summary>
        /// The change callback for this property fills FirstItemImage, so the collapsed view can
        /// show an image taken from the panel's items.
        /// </summary>
        internal static readonly DependencyProperty IsCollapsedNowProperty = DependencyProperty.Register("IsCollapsedNow", typeof(bool), typeof(RibbonPanelControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, 
            new PropertyChangedCallback(OnIsCollasedNowChanged)));
        /// <summary>
        /// Registered as a nullable bool with a default of false.
        /// </summary>
        internal static readonly DependencyProperty CanCollapseProperty = DependencyProperty.Register("CanCollapse", typeof(bool?), typeof(RibbonPanelControl), new FrameworkPropertyMetadata((bool?) false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, null));
        /// <summary>
        /// This property and the next two are used through the static Get/Set helpers on any
        /// FrameworkElement. Because they inherit, a value set on an ancestor flows down to the
        /// elements of the template.
        /// </summary>
        internal static readonly DependencyProperty PanelOrientationProperty = DependencyProperty.Register("PanelOrientation", typeof(Orientation), typeof(FrameworkElement), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, null));
        internal static readonly DependencyProperty PanelTitleBarDockProperty = DependencyProperty.Register("PanelTitleBarDock", typeof(PanelTitleBarDock), typeof(FrameworkElement), new FrameworkPropertyMetadata((PanelTitleBarDock) PanelTitleBarDock.Bottom, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, null));
        internal static readonly DependencyProperty IsPanelTitleVisibleProperty = DependencyProperty.Register("IsPanelTitleVisible", typeof(bool), typeof(FrameworkElement), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits, null));

        /// <summary>
        /// Makes the control look up a default style keyed on its own type, not the style for
        /// Control.
        /// </summary>
        static RibbonPanelControl() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelControl), new FrameworkPropertyMetadata(typeof(RibbonPanelControl)));
        }

        internal static Orientation GetPanelOrientation(FrameworkElement elem) {
            return (Orientation) elem.GetValue(PanelOrientationProperty);
        }
        internal static void SetPanelOrientation(FrameworkElement elem, Orientation value) {
            elem.SetValue(PanelOrientationProperty, value);
        }
        internal static PanelTitleBarDock GetPanelTitleBarDock(FrameworkElement elem) {
            return (PanelTitleBarDock) elem.GetValue(PanelTitleBarDockProperty);
        }
        internal static void SetPanelTitleBarDock(FrameworkElement elem, PanelTitleBarDock value) {
            elem.SetValue(PanelTitleBarDockProperty, value);
        }
        internal static Boolean GetIsPanelTitleVisible(FrameworkElement elem) {
            return (Boolean) elem.GetValue(IsPanelTitleVisibleProperty);
        }
        internal static void SetIsPanelTitleVisible(FrameworkElement elem, Boolean value) {
            elem.SetValue(IsPanelTitleVisibleProperty, value);
        }
        /// <summary>
        /// Static change callback that passes the change to the instance handler. The null check
        /// skips objects of any other type.
        /// </summary>
        private static void OnIsCollasedNowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            RibbonPanelControl ctl = obj as RibbonPanelControl;
            if (ctl == null) return;
            ctl.OnIsCollasedNowChanged(args);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wraps the routed event so that handlers go through AddHandler and RemoveHandler and are
        /// reached by RaiseEvent.
        /// </summary>
        private event RoutedEventHandler BeginDrag {
            add { AddHandler(BeginDragEvent, value); }
            remove { RemoveHandler(BeginDragEvent, value); }
        }

        private Popup mPanelPopup;
        private ContextMenu mContextMenu;
        /// <summary>
        /// Set when the right mouse button is released, read when the menu opens and when Add to
        /// QAT is clicked, and reset to None when the menu closes.
        /// </summary>
        private RibbonContextMenuTarget mnContextMenuTarget;
        private RibbonItem mContextMenuTargetItem;
        private MenuItem mAddToQatMenuItem;
        /// <summary>
        /// The press position relative to this control. The value (0,0) means no press is recorded.
        /// </summary>
        private Point mLButtonDownPoint;
        /// <summary>
        /// Set to true while BeginDrag handlers run, so that mouse moves during the drag do not
        /// raise the event again.
        /// </summary>
        private bool mbIsDragging;
        /// <summary>
        /// Created the first time the panel is hovered in hide-panel mode, and stopped on Unloaded.
        /// </summary>
        private DispatcherTimer mPopMainPanelTimer;
        public RibbonPanelControl() {
            // The background is taken from the shared ComponentManager resources, not from the
            // style.
            this.Background = (Brush)ComponentManager.Resources["RibbonPanelBackgroundBrush"];

            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(RibbonPanelControl_IsEnabledChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(RibbonPanelControl_IsVisibleChanged);
            this.Unloaded += new RoutedEventHandler(RibbonPanelControl_Unloaded);            
        }
        [PrivateUseOnly()]
        public RibbonPanel Panel {
            get { return (RibbonPanel) GetValue(PanelProperty); }
            set {
                // Null is rejected here, but the property is still null until it is first set.
                // That is why most members check Panel for null.
                if (value == null) {
                    throw new ArgumentNullException("value", "RibbonPanel cannot be null");
                }
                SetValue(PanelProperty, value);
            }
        }
        [PrivateUseOnly()]
        public bool IsCollapsedByResizing {
            get { return (bool) GetValue(IsCollapsedByResizingProperty); }
            set { SetValue(IsCollapsedByResizingProperty, value); }
        }      
        [PrivateUseOnly()]
        public bool IsCollapsedNow {
            get { return (bool) GetValue(IsCollapsedNowProperty); }
            set { SetValue(IsCollapsedNowProperty, value); }
        }
        [PrivateUseOnly()]
        public bool CanCollapse {
            get { return (bool) GetValue(CanCollapseProperty); }
            set { SetValue(CanCollapseProperty, value); }
        }

        private ImageSource mFirstItemImage;
        public ImageSource FirstItemImage {
            get {
                return mFirstItemImage;
            }
            set {
                // Reference equality means assigning the same instance again raises no
                // PropertyChanged.
                if (object.ReferenceEquals(mFirstItemImage, value)) {
                    return;
                }
                mFirstItemImage = value;
                NotifyPropertyChanged("FirstItemImage");
            }
        }
        internal Orientation PanelOrientation {
            get { return GetPanelOrientation(this); }
        }
        /// <summary>
        /// This value and PanelPopup stay null until OnApplyTemplate finds them.
        /// </summary>
        internal ToggleButton CollapsedPanelButton { 
            get { 
                return mCollapsedPanelButton; 
            } 
        }
        internal Popup PanelPopup {
            get { 
                return mPanelPopup; 
            } 
        }
        /// <summary>
        /// This getter and the ones below search the visual tree on first use and keep any element
        /// they find. A miss stays null, so the next call searches again.
        /// </summary>
        internal FrameworkElement OuterDockPanel {
            get {
                if (mOuterDockPanel == null)
                    mOuterDockPanel = RibbonUtil.GetDescendantByName(this, "PART_OuterDockPanel") as FrameworkElement;
                return mOuterDockPanel;
            }
        }
        internal PanelTitleBar PanelTitleBar { 
            get {
                if (mPanelTitleBar== null)
                    mPanelTitleBar = RibbonUtil.GetDescendantByName(this, "PART_PanelTitleBar") as PanelTitleBar;
                return mPanelTitleBar; 
            } 
        }
        /// <summary>
        /// Searches beneath PanelTitleBar, not beneath this control, so the title bar must be found
        /// first.
        /// </summary>
        internal FrameworkElement PanelTitleBarTextDockPanel { 
            get {
                if (mPanelTitleBarTextDockPanel == null)
                    mPanelTitleBarTextDockPanel = RibbonUtil.GetDescendantByName(PanelTitleBar, "PART_PanelTitleBarTextDockPanel") as FrameworkElement;
                return mPanelTitleBarTextDockPanel;
            } 
        }
        internal TextBlock PanelTitleBarTextBlock {
            get {
                if (mPanelTitleBarTextBlock == null)
                    mPanelTitleBarTextBlock = RibbonUtil.GetDescendantByName(PanelTitleBar, "PART_PanelTitleBarText") as TextBlock;
                return mPanelTitleBarTextBlock; 
            } 
        }
        internal FrameworkElement PanelViewOuterBorder { 
            get {
                if (mPanelViewOuterBorder == null)
                    mPanelViewOuterBorder = RibbonUtil.GetDescendantByName(this, "PART_PanelViewOuterBorder") as FrameworkElement;
                return mPanelViewOuterBorder; 
            } 
        }
        /// <summary>
        /// Found by type, not by name: the first PanelView descendant that turns up is the one
        /// cached.
        /// </summary>
        internal PanelView PanelView {
            get {
                if (mPanelView == null)
                    mPanelView = RibbonUtil.GetDescendantByType(this, typeof(PanelView)) as PanelView;
                return mPanelView; 
            } 
        }
        [PrivateUseOnly()]
        public RibbonTab Tab { 
            get {
                if (Panel == null)
                    return null;
                return Panel.Tab; 
            } 
        }
       
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            if (Panel == null)
                return;
            Panel.UnpinAndCloseSlideOut();

            // Panel.Source is optional. When it is null, the group location is not updated.
            if (Panel.Source != null)
                Panel.Source.UpdateGroupLocation();      

            ControlTemplate ct = Template;
            if (ct == null)
                return;
            // Drag handlers are attached only to the title bar and the collapsed button, so a drag
            // can start only from those two parts.
            AddDragSource("PART_PanelTitleBar");
            AddDragSource("PART_CollapsedPanelButton");
            // Reset so that a template without PART_AddToQAT leaves no handle to the previous menu
            // item.
            mAddToQatMenuItem = null;	  
            mContextMenu = ct.FindName("PART_RibbonPanelContextMenu", this) as ContextMenu;
            if (mContextMenu != null) {
                // The foreach casts every menu entry to MenuItem, so this menu may hold only
                // MenuItems. Only the first entry named PART_AddToQAT gets the click handler.
                foreach (MenuItem item in mContextMenu.Items) {
                    if (item.Name == "PART_AddToQAT") {
                        mAddToQatMenuItem = item;
                        mAddToQatMenuItem.Click += new RoutedEventHandler(AddToQatMenuItem_Click);
                        break;
                    }
                }
                mContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
                mContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);               
            }
            mPanelPopup = ct.FindName("PART_PanelPopup", this) as Popup;

            mCollapsedPanelButton = ct.FindName("PART_CollapsedPanelButton", this) as System.Windows.Controls.Primitives.ToggleButton;

            FrameworkElement el;
            // The hover-to-open handler is attached only when the panel sits in a RibbonControl
            // and is not floating.
            if (RibbonControl != null && !Panel.IsFloating) {
                el = RibbonUtil.GetDescendantByName(this, "PART_PanelTitleBarToggleButton") as FrameworkElement;
                if (el != null) {
                    el.MouseEnter += new MouseEventHandler(MainPanelTitleBar_MouseEnter);
                }
            }
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            // Acts only on a pinned panel whose popup is open and under the mouse. The window
            // behind the popup's content is brought to the top.
            if (Panel != null && Panel.IsPinned && mPanelPopup != null && mPanelPopup.IsOpen && mPanelPopup.IsMouseOver) {
                //Make sure the slide out panels parent window is brought to the top
                HwndSource hwndSrc = PresentationSource.FromVisual(mPanelPopup.Child) as HwndSource;
                if (hwndSrc != null) {
                    NativeMethods.BringWindowToTop(hwndSrc.Handle);                
                }
            }
        }
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e) {
            base.OnMouseRightButtonUp(e);
            //Update the "Add To QAT" context menu item
            if (mContextMenu != null) {
                // Starts from no target on every release, so a previous click never carries over.
                mContextMenuTargetItem = null;
                mnContextMenuTarget = RibbonContextMenuTarget.None;
                // With no parent RibbonControl, the target stays None and the Add to QAT item
                // keeps its earlier state.
                if (RibbonControl != null) {
                    mnContextMenuTarget = RibbonContextMenuTarget.Panel;
                    FrameworkElement element = e.OriginalSource as FrameworkElement;
                    // The clicked item is the DataContext of the element under the mouse. If that
                    // is not a RibbonItem, the panel itself is the target and Add to QAT is
                    // hidden.
                    mContextMenuTargetItem = element != null ? element.DataContext as RibbonItem : null;
                    if (mContextMenuTargetItem != null) {
                        mnContextMenuTarget = RibbonContextMenuTarget.Item;
                        if (mAddToQatMenuItem != null) {
                            QuickAccessToolBarSource tbSourceQAT= ComponentManager.QuickAccessToolBar;
                            // Visible only when all of these hold: this is the main ribbon, the
                            // item supports toolbar hosting, the panel has a Source, the item is
                            // not that Source's dialog launcher, and the QAT exists and is
                            // visible. For example, a dialog launcher item is always hidden here.
                            mAddToQatMenuItem.Visibility = mnContextMenuTarget == RibbonContextMenuTarget.Item && RibbonControl.IsMainRibbon &&
                                (mContextMenuTargetItem.SupportedHostControls & RibbonItemHostControls.ToolBar) == RibbonItemHostControls.ToolBar && 
                                Panel != null && Panel.Source != null && !Object.ReferenceEquals(mContextMenuTargetItem, Panel.Source.DialogLauncher) &&
                                tbSourceQAT != null && tbSourceQAT.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                            // The entry can be visible but disabled, when the item is already in
                            // the QAT or AllowInToolBar is false.
                            bool isItemAlreadyInQAT = false;
                            if (tbSourceQAT != null && tbSourceQAT.Items.IndexOf(mContextMenuTargetItem) >= 0) {
                                isItemAlreadyInQAT = true;
                            }
                            mAddToQatMenuItem.IsEnabled= mContextMenuTargetItem.AllowInToolBar && !isItemAlreadyInQAT;
                        }
                    }
                    else {
                        if (mAddToQatMenuItem != null) {
                            mAddToQatMenuItem.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting HorizontalOffset to the value it already has raises no change. Moving it to -1
        /// and back to 0 makes an open popup recompute its position. Closed popups are skipped.
        /// </summary>
        internal void UpdatePopupPositions() {
            if (mPanelPopup == null || !mPanelPopup.IsOpen)
                return;
            mPanelPopup.HorizontalOffset = -1;
            mPanelPopup.HorizontalOffset = 0;
        }        
        
        [PrivateUseOnly()]
        public RibbonControl RibbonControl { 
            get {
                // Walked up from this control on each access, not cached, so it follows the
                // control if it moves to another ribbon.
                return RibbonControl.GetParentRibbonControl(this);
            }
        }

        private void OnIsCollasedNowChanged(DependencyPropertyChangedEventArgs args) {
            UpdateFirstItemImage();
        }
        /// <summary>
        /// Picks the first item that has an image, preferring LargeImage over Image. For example,
        /// with items A (no images), B (Image only) and C (LargeImage), the result is B's Image.
        /// Once set, it is never recomputed here.
        /// </summary>
        private void UpdateFirstItemImage() {      
            // only bother with this if we have no image already
            if (FirstItemImage == null && Panel != null && Panel.Source != null) {
                foreach (RibbonItem ri in Panel.Source.ItemsRecursive) {
                    ImageSource isrc = ri.LargeImage;
                    if (isrc == null) {
                        isrc = ri.Image;
                    }
                    if (isrc != null) {
                        // found one!
                        FirstItemImage = isrc;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when there is no template or the named part is absent or is not a
        /// FrameworkElement.
        /// </summary>
        private void AddDragSource(string sName) {
            ControlTemplate ct = Template;
            if (ct == null)
                return;
            FrameworkElement element = ct.FindName(sName, this) as FrameworkElement;
            if (element == null)
                return;
            element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
            element.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonUp);
            element.PreviewMouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
        }
        /// <summary>
        /// Cache fields for the template part getters above.
        /// </summary>
        private ToggleButton mCollapsedPanelButton= null;
        FrameworkElement mOuterDockPanel = null;
        PanelTitleBar mPanelTitleBar = null;
        FrameworkElement mPanelViewOuterBorder = null;
        FrameworkElement mPanelTitleBarTextDockPanel = null;
        TextBlock mPanelTitleBarTextBlock = null;
        PanelView mPanelView = null;
        /// <summary>
        /// Passes on the target recorded when the right button was released, so handlers can tell
        /// an item menu from a panel menu.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e) {
            ContextMenu ctxMenu = sender as ContextMenu;
            if (ctxMenu != null) {
                RibbonControl rc = RibbonControl;
                if (rc != null)
                    rc.FireContextMenuOpened(this, ctxMenu, mnContextMenuTarget, null, Panel, mContextMenuTargetItem);
            }
        }
        private void ContextMenu_Closed(object sender, RoutedEventArgs e) {
            ContextMenu ctxMenu = sender as ContextMenu;
            if (ctxMenu != null) {
                RibbonControl rc = RibbonControl;
                if (rc != null)
                    rc.FireContextMenuClosed(this, ctxMenu);
            }
            // Cleared when the menu closes, so a later Add to QAT click cannot act on an item from
            // an earlier menu.
            mContextMenuTargetItem = null;
            mnContextMenuTarget = RibbonContextMenuTarget.None;
        }   
        /// <summary>
        /// Re-checks AllowInToolBar and whether the item is already present, so the same item is
        /// never added twice. An ArgumentException from the collection is shown in a message box
        /// instead of being thrown further.
        /// </summary>
        private void AddToQatMenuItem_Click(object sender, RoutedEventArgs e) {
            if (mContextMenuTargetItem == null || !mContextMenuTargetItem.AllowInToolBar)
                return;
            QuickAccessToolBarSource tbSourceQAT = ComponentManager.QuickAccessToolBar;
            if (tbSourceQAT == null)
                return;
            if (tbSourceQAT.Items.IndexOf(mContextMenuTargetItem) < 0) {
                try {
                    tbSourceQAT.Items.Add(mContextMenuTargetItem);
                } catch (ArgumentException ex) {
                    MessageBox.Show(ex.Message, "Invalid Operation", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None);
                }
            }
        }
        private void RibbonPanelControl_Unloaded(object sender, RoutedEventArgs e) {
            // Stopping the timer keeps a pending tick from opening the popup after the control has
            // left the tree.
            if (mPopMainPanelTimer != null)
                mPopMainPanelTimer.Stop();
        }
        private void RibbonPanelControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            bool bIsEnabled = (bool) e.NewValue;
            // The popup child's IsEnabled is set directly, to match this control's enabled state.
            if (mPanelPopup != null && mPanelPopup.Child != null)
                mPanelPopup.Child.IsEnabled = bIsEnabled;
        }
        private void RibbonPanelControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (Panel == null)
                return;
            bool bIsVisible = (bool) e.NewValue;
            //Hide or Show the slideout panel if it is poped up
            if (mPanelPopup != null && Panel.IsPinned) {
                mPanelPopup.Child.Visibility = bIsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Recorded relative to this control, the same frame that the move handler and
            // DragOrigin use.
            mLButtonDownPoint = e.GetPosition(this);
        }
        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            ResetLButtonDownPoint();
        }
        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed && !mbIsDragging) {
                // Both coordinates at zero means no press is recorded, so moves without a prior
                // press are ignored.
                if (mLButtonDownPoint.X > 0 || mLButtonDownPoint.Y > 0) {
                    Point pos = e.GetPosition(this);
                    // Example: with a threshold of 4, a press at (10,10) followed by a move to
                    // (15,11) gives dx = 5, which is more than 4, so a drag begins.
                    if (Math.Abs(pos.X - mLButtonDownPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(pos.Y - mLButtonDownPoint.Y) > SystemParameters.MinimumVerticalDragDistance) {
                        mbIsDragging = true;

                        BeginDragEventArgs bde = new BeginDragEventArgs(BeginDragEvent, this, mLButtonDownPoint);
                        this.RaiseEvent(bde);

                        // The flag is cleared and the point reset after the event returns, so the
                        // same press cannot start a second drag.
                        mbIsDragging = false;
                        ResetLButtonDownPoint();
                    }
                }
            }
        }
        private void ResetLButtonDownPoint() {
            mLButtonDownPoint.X = mLButtonDownPoint.Y = 0;
        }
        /// <summary>
        /// Hit-tests a point in this control's coordinates and returns the RibbonItem bound as
        /// DataContext, or null when nothing suitable is hit.
        /// </summary>
        private RibbonItem GetItemAtPoint(Point pt) {
            RibbonItem item = null;
            object obj = InputHitTest(pt);
            if (obj != null) {
                FrameworkElement element = obj as FrameworkElement;            
                if (element != null) {
                    object value = element.DataContext;
                    item = value as RibbonItem;
                }
            }
            return item;
        }
        
        
        private void MainPanelTitleBar_MouseEnter(object sender, MouseEventArgs e) {
            // Acts only in HidePanel auto-hide mode and when the control is inside a ribbon.
            if (RibbonControl == null || RibbonControl.CurrentAutoHideMode != RibbonAutoHideMode.HidePanel)
                return;          
            if (Panel == null)
                return;
            
            PrepareToPopMainPanel();
        }
        private void PrepareToPopMainPanel() {
            if (Panel == null)
                return;
            // When NativeMethods.GetFocus returns zero, the hover is ignored and no timer is
            // started.
            if (NativeMethods.GetFocus() == IntPtr.Zero)
                return;
            if (mPopMainPanelTimer == null) {
                // Created once. The delay in milliseconds comes from a resource that must hold a
                // boxed int, and it is read only here.
                mPopMainPanelTimer = new DispatcherTimer();
                int iDelay = (int) ComponentManager.Resources["PopMainPanelInHidePanelModeDelay"];
                mPopMainPanelTimer.Interval = new TimeSpan(0, 0, 0, 0, iDelay);
                mPopMainPanelTimer.Tick += new EventHandler(PopMainPanelTimer_Tick);
            }
            mPopMainPanelTimer.Start();
        }
        private void PopMainPanelTimer_Tick(object sender, EventArgs e) {
            // Works as a one-shot: the popup opens only if the cursor is still over the control,
            // and the timer stops either way.
            if (IsCursorInside() && mPanelPopup != null) {
                mPanelPopup.IsOpen = true;
            }
            if (mPopMainPanelTimer != null)
                mPopMainPanelTimer.Stop();
        }
        private bool IsCursorInside() {
            return RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition());
        }

        /// <summary>
        /// Raises PropertyChanged for plain CLR properties such as FirstItemImage, which are not
        /// dependency properties.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Carries the left-button press point, in RibbonPanelControl coordinates, to BeginDrag
    /// handlers.
    /// </summary>
    internal class BeginDragEventArgs : RoutedEventArgs {
        private Point mDragOrigin;

        internal BeginDragEventArgs(RoutedEvent routedEvent, object source, Point pt) : base(routedEvent, source) {
            mDragOrigin = pt;
        }

        public Point DragOrigin {
            get { return mDragOrigin; }
            set { mDragOrigin = value; }
        }
    }

    /// <summary>
    /// Draws a 2-pixel blue outline around an element whose DataContext is a RibbonItem with
    /// IsSelectedForEditing set.
    /// </summary>
    [PrivateUseOnly()]
    public class SelectedItemAdorner : System.Windows.Documents.Adorner {

        [PrivateUseOnly()]
        public SelectedItemAdorner(UIElement adornedElement) : base(adornedElement) { }

        protected override void OnRender(DrawingContext drawingContext) {
            if (AdornedElement == null)
                return;
            RibbonItem ribbonItem = null;
            FrameworkElement element = AdornedElement as FrameworkElement;
            if (element != null) {
                ribbonItem = element.DataContext as RibbonItem;
            }
            if (ribbonItem == null || !ribbonItem.IsSelectedForEditing)
                return;
            // The rectangle uses the element's DesiredSize and starts at its own origin, so it
            // covers the measured size, not the arranged size.
            Rect myRect = new Rect(AdornedElement.DesiredSize);
            Pen myPen = new Pen(new SolidColorBrush(Colors.Blue), 2);
            drawingContext.DrawRectangle(null, myPen, myRect);
        }
    }
}
