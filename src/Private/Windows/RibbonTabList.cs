/*
 * Shows ribbon tabs as items, with an overflow popup and drag-and-drop that reorders tabs or moves
 * ribbon panels onto a tab. The preview mouse handlers record where the left button went down.
 * Once the pointer moves past the system drag distance, DoDragDrop shows a floating image of the
 * tab and runs the modal drag loop. During that loop OnDragOver reorders tabs live through
 * MoveTab, and a cancelled drag puts the tab back at its first index.
 * DragDropManager.PanelDragDropState is shared with the panel drag code and is kept in step
 * through IsDragging. Opening the overflow captures the mouse for the subtree, and the class
 * handlers for mouse-down and click close it again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Items are expected to be RibbonTab objects: every drag and drop path maps a hit container
    /// back to its item and casts it to RibbonTab, and it ignores anything else.
    /// </summary>
    [PrivateUseOnly]
    public class RibbonTabList : ItemsControl
    {
        #region IsOverflowItem Attached Property

        /// <summary>
        /// Read-only attached flag, written only through this key by SetIsOverflowItem. It
        /// inherits, so the descendants of a container marked as overflowed also read true. A
        /// change remeasures and rearranges both the element and its parent.
        /// </summary>
        internal static readonly DependencyPropertyKey IsOverflowItemPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsOverflowItem", typeof(bool), typeof(RibbonTabList),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Identifies the IsOverflowItem attached property.
        /// </summary>
        public static readonly DependencyProperty IsOverflowItemProperty = IsOverflowItemPropertyKey.DependencyProperty;

        #endregion

        #region HasOverflowItems Attached Property

        /// <summary>
        /// Read-only and written only through this internal key; the HasOverflowItems instance
        /// property reads it back without a setter.
        /// </summary>
        internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasOverflowItems", typeof(bool), typeof(RibbonTabList),
             new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the HasOverflowItems attached property.
        /// </summary>
        public static readonly DependencyProperty HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;

        #endregion

        #region IsOverflowOpen Dependency Property

        /// <summary>
        /// Identifies the IsOverflowOpen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOverflowOpenProperty = DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(RibbonTabList),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOverflowOpenChanged));

        #endregion

        /// <summary>
        /// Sets the default style key so the theme template for this type is used, and registers
        /// the class handlers that close the overflow.
        /// </summary>
        static RibbonTabList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonTabList), new FrameworkPropertyMetadata(typeof(RibbonTabList)));
            // Passing true means this runs even for mouse-downs already marked handled, but
            // OnMouseButtonDown acts only on unhandled ones. While the overflow is open, the
            // subtree capture routes clicks made outside the list to this element, so they close
            // it.
            EventManager.RegisterClassHandler(typeof(RibbonTabList), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(RibbonTabList), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// Closes the overflow on any unhandled mouse-down that reaches the list, then marks the
        /// event handled so it goes no further.
        /// </summary>
        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            RibbonTabList _this = (RibbonTabList)sender;
            if (!e.Handled)
            {
                _this.CloseOverflowPanel();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs for every button click bubbling through the list. A click on a button inside this
        /// list's own overflow panel or main tab panel closes the overflow. A click on a tab button
        /// can also open the panel bar popup.
        /// </summary>
        private static void OnButtonClick(object e, RoutedEventArgs args)
        {
            RibbonTabList _this = (RibbonTabList)e;
            ButtonBase buttonSource = args.OriginalSource as ButtonBase;

            if (_this.IsOverflowOpen && (buttonSource != null))
            {
                // GetAncestor finds the nearest panel of each type above the button. Comparing it
                // with this list's cached template parts keeps clicks from nested or foreign
                // panels from closing the overflow.
                if ((RibbonUtil.GetAncestor(buttonSource, typeof(RibbonTabListOverflowPanel)) == _this.RibbonTabListOverflowPanel) ||
                   (RibbonUtil.GetAncestor(buttonSource, typeof(RibbonTabListPanel)) == _this.RibbonTabListPanel))
                {
                    _this.CloseOverflowPanel();
                }
            }

            if ((null != buttonSource) && (buttonSource is RibbonTabButton))
            {
                RibbonControl rc = _this.RibbonControl;
                if (rc != null)
                {
                    if (rc.RibbonOrientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        // In a horizontal ribbon whose auto-hide mode hides the panel bar,
                        // choosing a tab pops the panel bar up. It is set only when it is not
                        // already open.
                        if ((rc.AutoHideMode == Internal.Windows.RibbonAutoHideMode.HidePanelBar) && !rc.IsPopupPanelBarOpenWhenHidePanelBar)
                        {
                            rc.IsPopupPanelBarOpenWhenHidePanelBar = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ClearValue removes any local value or binding so the default, false, or a style value
        /// takes effect. If a lower-precedence source still yields true, a local false is then set
        /// to force the overflow closed.
        /// </summary>
        private void CloseOverflowPanel()
        {
            if (this.IsOverflowOpen)
            {
                this.ClearValue(IsOverflowOpenProperty);
                if (this.IsOverflowOpen)
                {
                    this.IsOverflowOpen = false;
                }
            }
        }

        /// <summary>
        /// Gets a value of the IsOverflowItem attached property for the specified element.
        /// </summary>
        public static bool GetIsOverflowItem(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(IsOverflowItemProperty);
        }

        [PrivateUseOnly]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOverflowOpen
        {
            get { return (bool)GetValue(IsOverflowOpenProperty); }
            set { SetValue(IsOverflowOpenProperty, value); }
        }

        /// <summary>
        /// Opening captures the mouse in SubTree mode, so the list keeps getting mouse input from
        /// outside its bounds until it closes. Closing drops keyboard focus if it sits inside the
        /// overflow panel. It releases capture only when this list still holds it, so capture owned
        /// by another element is left alone.
        /// </summary>
        private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            RibbonTabList o = (RibbonTabList)element;

            bool isOpen = (bool)e.NewValue;
            if (isOpen)
            {
                Mouse.Capture(o, CaptureMode.SubTree);
            }
            else
            {
                RibbonTabListOverflowPanel rtlop = o.RibbonTabListOverflowPanel;
                if ((rtlop != null) && rtlop.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(null);
                }

                if (Mouse.Captured == o)
                {
                    Mouse.Capture(null);
                }
            }
        }

        /// <summary>
        /// Invoked when an unhandled System.Windows.Input.Keyboard.KeyDown attached event reaches this class in its route.
        /// </summary>
        /// <param name="e">The System.Windows.Input.KeyEventArgs that contains event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Handles Home, End and Escape only when the key came from one of this list's own item
            // containers whose visual parent is a StackPanel. Any key not handled here, including
            // a failed focus move, goes on to the base handler.
            UIElement keyDownContainer = null;

            if (e.Source is UIElement uiSourceElem)
            {
                // ItemsControlFromItemContainer returns the owning ItemsControl only when the
                // source is an item container, so keys from inner elements of a tab skip this
                // handling.
                ItemsControl rcParentElem = ItemsControlFromItemContainer(uiSourceElem);
                if (rcParentElem == this)
                {
                    // get the visual tree parent
                    StackPanel rcTreeParentElem = VisualTreeHelper.GetParent(uiSourceElem) as StackPanel;
                    if (rcTreeParentElem != null)
                    {
                        switch (e.Key)
                        {
                            case Key.End:
                                // The source container is itself a child of this StackPanel, so
                                // the count is at least one and the last index is valid.
                                keyDownContainer = VisualTreeHelper.GetChild(rcTreeParentElem, VisualTreeHelper.GetChildrenCount(rcTreeParentElem) - 1) as UIElement;
                                break;

                            case Key.Home:
                                keyDownContainer = VisualTreeHelper.GetChild(rcTreeParentElem, 0) as UIElement;
                                break;

                            case Key.Escape:
                                {
                                    RibbonTabListOverflowPanel rtlop = this.RibbonTabListOverflowPanel;
                                    if ((rtlop != null) && rtlop.IsKeyboardFocusWithin)
                                    {
                                        // With focus inside the overflow panel, focus moves to the
                                        // last focusable element within the list instead of being
                                        // dropped.
                                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                                    }
                                    else
                                    {
                                        // Although documented as much, we've seen cases where 
                                        // UIElement:Focus() takes us to an element other than the
                                        // previously focused.  We've chosen to do the following
                                        // as BasePopup does a similar approach.
                                        Keyboard.Focus(null);
                                    }

                                    // The overflow closes after focus has been moved away from it,
                                    // so OnOverflowOpenChanged finds no focus left inside the
                                    // panel.
                                    CloseOverflowPanel();
                                }
                                break;
                        }

                        if (keyDownContainer != null)
                        {
                            // The key counts as handled only if focus actually moved; otherwise
                            // base.OnKeyDown still sees it.
                            if (keyDownContainer.Focus())
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }

            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// The property is read-only, so only the key can set it; the value arrives as an object
        /// and must be a bool for the property to accept it.
        /// </summary>
        internal static void SetIsOverflowItem(DependencyObject element, object value)
        {
            element.SetValue(IsOverflowItemPropertyKey, value);
        }

        [PrivateUseOnly]
        public bool HasOverflowItems
        {
            get { return (bool)GetValue(HasOverflowItemsProperty); }
        }

        /// <summary>
        /// Mouse-down point in list coordinates, and (0,0) doubles as "no press recorded".
        /// PreviewMouseMove treats only a point with positive X or Y as a pending press.
        /// </summary>
        Point mLButtonDownPoint = new Point(0.0, 0.0);

        /// <summary>
        /// AllowDrop is needed for the OnDragEnter, OnDragOver and OnDrop overrides to receive
        /// drags. The preview handlers run before the tab buttons see the mouse.
        /// </summary>
        public RibbonTabList()
        {
            AllowDrop = true;
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(RibbonTabList_PreviewMouseLeftButtonDown);
            PreviewMouseLeftButtonUp += new MouseButtonEventHandler(RibbonTabList_PreviewMouseLeftButtonUp);
            PreviewMouseMove += new MouseEventHandler(RibbonTabList_PreviewMouseMove);
        }

        [PrivateUseOnly()]
        public Autodesk.Windows.RibbonControl RibbonControl
        {
            get
            {
                return mRibbonControl;
            }
            set
            {
                mRibbonControl = value;
            }
        }

        /// <summary>
        /// Closes any floating drag window left from an earlier drag, then records where the press
        /// happened for the drag threshold test.
        /// </summary>
        private void RibbonTabList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mDragDropWindow != null)
                DestroyDragDropWindow();
            mLButtonDownPoint = e.GetPosition(this);
        }

        private void RibbonTabList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetLButtonDownPoint();
        }

        /// <summary>
        /// A drag starts only while the left button is down, no drag is running and a press is
        /// recorded. Example: a press at (10,5) and a move to (16,5) give a horizontal offset of 6,
        /// which starts a drag if 6 exceeds SystemParameters.MinimumHorizontalDragDistance.
        /// </summary>
        private void RibbonTabList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && (!IsDragging))
                if ((mLButtonDownPoint.X > 0.0) || (mLButtonDownPoint.Y > 0.0))
                {
                    // When the ribbon has the LockTabs bit set, tab dragging is blocked unless the
                    // Control key is held.
                    if (mRibbonControl != null)
                        if (!RibbonUtil.IsControlKeyPressed)
                            if ((mRibbonControl.LockMode & Internal.Windows.RibbonLockModes.LockTabs) == Internal.Windows.RibbonLockModes.LockTabs)
                                return;

                    Point mouseMovePoint = e.GetPosition(this);
                    if ((Math.Abs(mouseMovePoint.X - mLButtonDownPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(mouseMovePoint.Y - mLButtonDownPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        RibbonTab dragTab = null;
                        // The hit test uses the original press point rather than the current one,
                        // so the tab that was pressed is dragged even if the pointer has already
                        // moved off it.
                        object obj = InputHitTest(mLButtonDownPoint);

                        if (obj != null)
                        {
                            DependencyObject container = ContainerFromElement((DependencyObject)obj);
                            if (container != null)
                            {
                                object item = ItemContainerGenerator.ItemFromContainer(container);

                                dragTab = item as RibbonTab;
                                if (dragTab == null)
                                    return;

                                //keep a reference to ribbon tab element which will be dragged
                                FrameworkElement dragTabElem = container as FrameworkElement;
                                if (dragTabElem == null)
                                    return;

                                // The container's first visual child is the same size as the tab,
                                // so it is used both for the floating image and for measuring the
                                // grab offset.
                                if (VisualTreeHelper.GetChildrenCount(dragTabElem) > 0)
                                {
                                    // Get the visual child of the container. Its size will be equivalent to the size of the ribbon tab item.
                                    // Its offset from the container origin will be the offset where we clicked within the clicked Ribbon Panel
                                    FrameworkElement fe = VisualTreeHelper.GetChild(dragTabElem, 0) as FrameworkElement;
                                    if (fe != null)
                                    {
                                        dragTabElem = fe;
                                    }
                                }

                                // Converts the press from list coordinates through screen space
                                // into the tab element's coordinates, which gives the offset of
                                // the grab within the tab. Example: a tab whose left edge sits at
                                // x=100 in the list, pressed at x=130, gives an offset of 30.
                                Point dragStartPoint = PointToScreen(mLButtonDownPoint);
                                dragStartPoint = dragTabElem.PointFromScreen(dragStartPoint);
                                //if our tab is vertical, we need to swap X, Y
                                if (dragTab.RibbonControl.RibbonOrientation == Orientation.Vertical)
                                {
                                    // In a vertical ribbon the floating window is created with the
                                    // vertical flag, so the offset's X and Y are swapped to match
                                    // it.
                                    double temp = dragStartPoint.X;
                                    dragStartPoint.X = dragStartPoint.Y;
                                    dragStartPoint.Y = temp;
                                }

                                DoDragDrop(dragTab, dragTabElem, dragStartPoint, e);
                                // Runs after DoDragDrop returns, because the modal drag loop
                                // blocks until the drop or cancel, so the next move cannot start a
                                // second drag from the same press.
                                ResetLButtonDownPoint();
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Hooks the source events, shows the floating window and runs the blocking
        /// DragDrop.DoDragDrop. While it runs, OnDragOver moves the tab live. If the result is
        /// None, meaning a cancel or a drop outside, the tab returns to its first index. Example: a
        /// tab at index 2 dragged over to index 4, then Escape, calls MoveTab(4, 2). Every exit
        /// unhooks the handlers and clears the drag state.
        /// </summary>
        private DragDropEffects DoDragDrop(RibbonTab dragTab, FrameworkElement dragTabElem, Point dragStartPoint, MouseEventArgs e)
        {
            RibbonUtil.UnreferencedParameter(e);

            if (dragTab == null)
            {
                throw new System.ArgumentNullException("dragTab");
            }

            if (this.RibbonControl != null)
            {
                // Unpins and closes the slide-out before the drag, through the ribbon this list
                // belongs to.
                this.RibbonControl.UnpinAndCloseSlideOut();
            }

            mDragStartPoint = dragStartPoint;

            //subscribe to drag source event
            GiveFeedbackEventHandler giveFeedbackEventHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            GiveFeedback += giveFeedbackEventHandler;
            QueryContinueDragEventHandler queryContinueDragEventHandler = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
            QueryContinueDrag += queryContinueDragEventHandler;
            IsDragging = true;
            CreateDragDropWindow(dragTab, dragTabElem);

            // Clears the shared state before the drop handlers start writing DropEffect and
            // DropResult into it.
            DragDropManager.PanelDragDropState.Reset();

            mDraggedTab = dragTab;
            // An index of -1 means the tab is not in the resolved collection, so the setup already
            // done is undone and no drag loop runs.
            mnDraggedTabIndex = Tabs.IndexOf(dragTab);
            if (mnDraggedTabIndex < 0)
            {
                DestroyDragDropWindow();
                GiveFeedback -= giveFeedbackEventHandler;
                QueryContinueDrag -= queryContinueDragEventHandler;
                IsDragging = false;
                mDraggedTab = null;
                ResetDragState();
                return DragDropEffects.None;
            }

            // The tab object itself is the payload under the tab format, with autoConvert off.
            // CanDrop and DropObject look it up again by that format.
            DataObject dataObject = new DataObject(DragDropManager.DragFormatTab, dragTab, false);

            DragDropEffects allowedEffects = DragDropEffects.Move;
            DragDropEffects finalDropEffect = DragDrop.DoDragDrop(this, dataObject, allowedEffects);
            if (finalDropEffect == DragDropEffects.None)
            {
                int nNewIndex = Tabs.IndexOf(mDraggedTab);
                if (nNewIndex >= 0)
                    if (mnDraggedTabIndex >= 0)
                        if (nNewIndex != mnDraggedTabIndex)
                            MoveTab(nNewIndex, mnDraggedTabIndex);
            }

            DestroyDragDropWindow();

            GiveFeedback -= giveFeedbackEventHandler;
            QueryContinueDrag -= queryContinueDragEventHandler;

            IsDragging = false;

            //cleanup
            mDraggedTab = null;
            mnDraggedTabIndex = -1;
            ResetDragState();

            return finalDropEffect;
        }

        /// <summary>
        /// While the pointer is over the list the floating tab image is shown, and the default drag
        /// cursors are suppressed; outside the list they are used.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = !IsDraggingInside;
            e.Handled = true;
        }

        /// <summary>
        /// Escape cancels the drag, which makes DoDragDrop return None and restores the tab.
        /// Otherwise each poll moves the floating window after the pointer.
        /// </summary>
        void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                return;
            }

            UpdateDragDropWindowLocation();
        }

        /// <summary>
        /// The window is shown and placed at once, so it appears at the grab point before the first
        /// drag event arrives.
        /// </summary>
        void CreateDragDropWindow(RibbonTab dragTab, FrameworkElement dragTabElem)
        {
            mDragDropWindow = RibbonUtil.CreateDragDropWindow(dragTabElem, dragTab.RibbonControl.RibbonOrientation == Orientation.Vertical);
            mDragDropWindow.Show();
            UpdateDragDropWindowLocation();
        }

        /// <summary>
        /// It is hidden before being closed, and the field is cleared so a second call does
        /// nothing. It is also called on a new press to remove any window left behind.
        /// </summary>
        void DestroyDragDropWindow()
        {
            if (mDragDropWindow != null)
            {
                mDragDropWindow.Visibility = Visibility.Hidden;
                mDragDropWindow.Close();
                mDragDropWindow = null;
            }
        }

        /// <summary>
        /// RibbonUtil computes the window position from the grab offset. The window is visible only
        /// while the drag is over this list.
        /// </summary>
        void UpdateDragDropWindowLocation()
        {
            if (mDragDropWindow != null)
            {
                Point pt = RibbonUtil.GetDraggedWindowPosition(mDragDropWindow, mDragStartPoint);
                mDragDropWindow.Left = pt.X;
                mDragDropWindow.Top = pt.Y;
                mDragDropWindow.Visibility = IsDraggingInside ? Visibility.Visible : Visibility.Hidden;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Together with OnDragLeave this keeps IsDraggingInside in step, which controls the
            // cursors and the floating window's visibility.
            IsDraggingInside = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            IsDraggingInside = false;

            // Leaving the list clears any panel-drop highlight so no tab stays highlighted outside
            // the drag.
            if (mTargetTab != null)
            {
                mTargetTab.IsHighlightedForDrop = false;
                mTargetTab = null;
            }
        }

        /// <summary>
        /// On each drag-over tick an allowed drag runs DropObject in indicator mode: tabs are
        /// reordered live and target tabs for panels are highlighted. A drag that is not allowed
        /// clears the highlight.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (CanDrop(e))
                DropObject(e, true);
            else
            {
                //clear highlight if nec.
                if (mTargetTab != null)
                {
                    mTargetTab.IsHighlightedForDrop = false;
                    mTargetTab = null;
                }
            }
        }

        /// <summary>
        /// Commits the drop, meaning the panel move or copy; a tab drop has already been placed by
        /// the drag-over ticks. The highlight is cleared afterwards whether or not the drop was
        /// allowed.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (CanDrop(e))
                DropObject(e, false);

            //clear highlight if nec.
            if (mTargetTab != null)
            {
                mTargetTab.IsHighlightedForDrop = false;
                mTargetTab = null;
            }
        }


        /// <summary>
        /// Starts from "not allowed" in both e.Effects and the shared DropEffect and raises them
        /// only when a drop is accepted. Tab data is accepted only while this list is the drag
        /// source. Panel data is refused when the ribbon disallows panel drops in tabs, when the
        /// panels come from a contextual tab, or when the pointer is over their own tab. With Ctrl
        /// held a panel drop becomes Copy instead of Move.
        /// </summary>
        private bool CanDrop(DragEventArgs e)
        {
            DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.None;
            e.Handled = true;
            e.Effects = DragDropEffects.None;
            if (e.Data == null)
            {
                return false;
            }

            //
            // first earmark the dragdrop operation as not allowed and then adjust if it is
            // allowed.
            // note that since this code is called several times when dragging over, we want to
            // have only one place where we set the state to easier track what's going on
            //

            bool bDataPresent = e.Data.GetDataPresent(DragDropManager.DragFormatTab)
                || e.Data.GetDataPresent(DragDropManager.DragFormatPanel);
            if (bDataPresent == false)
            {
                return false;
            }
            // The shared IsDragging flag is true only while a ribbon drag is running, so data from
            // other drags with these formats is refused.
            if (DragDropManager.PanelDragDropState.IsDragging == false)
            {
                return false;
            }

            if (e.Data.GetDataPresent(DragDropManager.DragFormatTab))
            {
                // A tab payload is accepted only by the list that started the drag, because the
                // live reordering uses this list's mDraggedTab.
                if (IsDragging == false)
                    return false;
                RibbonTab rt = e.Data.GetData(DragDropManager.DragFormatTab) as RibbonTab;
                if (rt == null)
                {
                    return false;
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                    DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.Move;
                    return true;
                }
            }
            else
            {
                if (e.Data.GetDataPresent(DragDropManager.DragFormatPanel))
                {
                    if (this.RibbonControl != null)
                    {
                        if ((this.RibbonControl.DragDropOption & Internal.Windows.RibbonDragDropOptions.DisallowPanelDropInTab)
                            == Internal.Windows.RibbonDragDropOptions.DisallowPanelDropInTab)
                        {
                            return false;
                        }
                    }
                    RibbonPanelCollection rp = e.Data.GetData(DragDropManager.DragFormatPanel) as RibbonPanelCollection;
                    if (rp == null)
                        return false;

                    if (rp.Count < 1)
                        return false;

                    // The first panel alone decides the source tab for the whole collection.
                    RibbonPanel panel = rp[0] as RibbonPanel;

                    // cannot drag a ribbon panel from the contextual tab
                    RibbonTab rt = panel.Tab;
                    if (rt != null)
                    {
                        if (rt.IsContextualTab)
                        {
                            return false;
                        }
                    }

                    // get the candidate target ribbon tab
                    RibbonTab targetRt = null;
                    // When the pointer is not over any tab, targetRt stays null and the drop is
                    // still allowed here; DropObject then finds no target and does nothing.
                    object objT = this.InputHitTest(e.GetPosition(this));
                    if (null != objT)
                    {
                        DependencyObject container = ContainerFromElement((DependencyObject)objT);
                        if (null != container)
                        {
                            object item = ItemContainerGenerator.ItemFromContainer(container);
                            targetRt = item as RibbonTab;
                            if (targetRt == rt)
                            {
                                return false;
                            }
                        }
                    }

                    e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey ? DragDropEffects.Copy : DragDropEffects.Move;
                    DragDropManager.PanelDragDropState.DropEffect = e.Effects;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Resolves the tab under the pointer and then takes one of two paths. For a tab payload in
        /// indicator mode it moves the dragged tab next to the target. For a panel payload it
        /// highlights the target in indicator mode, and on a real drop moves or clones the panels
        /// into it. It returns false when there is no target or nothing applies.
        /// </summary>
        private bool DropObject(DragEventArgs e, bool bAsIndicator)
        {
            if (e.Data == null)
                return false;

            RibbonTab targetTab = null;
            FrameworkElement targetDE = null;
            object obj = this.InputHitTest(e.GetPosition(this));
            if (null != obj)
            {
                DependencyObject container = ContainerFromElement((DependencyObject)obj);
                if (null != container)
                {
                    targetDE = container as FrameworkElement;
                    object item = ItemContainerGenerator.ItemFromContainer(container);
                    targetTab = item as RibbonTab;
                }
            }
            // With no tab under the pointer, the previous highlight is cleared so it does not stay
            // on a tab the pointer has left.
            if ((targetTab == null) || (targetDE == null))
            {
                //clear highlight if nec.
                if (mTargetTab != null)
                {
                    mTargetTab.IsHighlightedForDrop = false;
                    mTargetTab = null;
                }
                return false;
            }

            //case 1: Dragging a tab
            RibbonTab rt = e.Data.GetData(DragDropManager.DragFormatTab) as RibbonTab;
            if (rt != null)
            {
                if (bAsIndicator)
                {
                    // Hovering over the dragged tab itself does nothing, which keeps it from
                    // swapping back and forth on every tick.
                    if (targetTab == mDraggedTab)
                        return false;

                    // True when the pointer is in the left half of the target, meaning the dragged
                    // tab should land before it; in the right half it lands after it.
                    bool bAppendIfTargetTabIsWide = false;
                    if (targetDE != null)
                    {
                        Point ptAtTargetTab = e.GetPosition(targetDE);
                        if (ptAtTargetTab.X < (targetDE.ActualWidth / 2.0))
                            bAppendIfTargetTabIsWide = true;
                    }

                    //move tab right here
                    int nIndexTargetTab = Tabs.IndexOf(targetTab);
                    if (nIndexTargetTab < 0)
                        return false;

                    int nIndexDraggedTab = Tabs.IndexOf(mDraggedTab);
                    // The index is adjusted for the removal MoveTab does first. Example with
                    // [A,B,C,D,E]: dragging B (1) over the left half of D (3) gives 2, and
                    // MoveTab(1,2) yields [A,C,B,D,E]. The right half keeps 3 and yields
                    // [A,C,D,B,E]. Dragging D over the right half of B gives 2 and yields
                    // [A,B,D,C,E].
                    if (nIndexDraggedTab < nIndexTargetTab)
                    {
                        if (bAppendIfTargetTabIsWide != false)
                            --nIndexTargetTab;
                    }
                    else if (nIndexDraggedTab > nIndexTargetTab)
                    {
                        if (!bAppendIfTargetTabIsWide)
                            ++nIndexTargetTab;
                    }

                    if (nIndexDraggedTab != nIndexTargetTab)
                        MoveTab(nIndexDraggedTab, nIndexTargetTab);
                }
                // A tab drop that is not an indicator has nothing left to do, because the
                // drag-over ticks already placed the tab.
                return true;
            }

            //otherwise, case 2: Dragging a ribbon panel (collection)
            if (bAsIndicator)
            {
                // Unhighlights the previous target only when it differs from the new one, then
                // highlights the current target.
                if (mTargetTab != null)
                {
                    if (mTargetTab != targetTab)
                        mTargetTab.IsHighlightedForDrop = false;
                }
                mTargetTab = targetTab;
                mTargetTab.IsHighlightedForDrop = true;
                return true;
            }


            RibbonPanelCollection rp = e.Data.GetData(DragDropManager.DragFormatPanel) as RibbonPanelCollection;
            if (rp == null)
                return false;
            if (rp.Count < 1)
                return false;
            // The source tab is taken from the first panel only, and dropping onto that same tab
            // does nothing.
            RibbonTab sourceTab = rp[0].Tab;
            if (sourceTab == null)
                return false;

            if (sourceTab == targetTab)
                return false;

            foreach (RibbonPanel ribbonPanel in rp)
            {
                // Clones only when KeyStates is exactly ControlKey, keeping the original in its
                // tab. Any other key state moves the panel, first removing it from the source tab.
                // DropResult tells the panel drag code what happened.
                if (e.KeyStates == DragDropKeyStates.ControlKey)
                {
                    RibbonPanel clonedPanel = ribbonPanel.Clone();
                    targetTab.Panels.Add(clonedPanel);
                    DragDropManager.PanelDragDropState.DropResult = DragDropResult.DropCopied;
                }
                else
                {
                    sourceTab.Panels.Remove(ribbonPanel);
                    targetTab.Panels.Add(ribbonPanel);
                    DragDropManager.PanelDragDropState.DropResult = DragDropResult.DropMoved;
                }
            }
            return true;
        }

        /// <summary>
        /// Unwraps an ICollectionView to its source collection. When there are tabs, the first
        /// tab's RibbonControl.Tabs is returned, so reordering edits the ribbon's own collection.
        /// With no tabs a new empty collection comes back: IndexOf returns -1 there and any change
        /// to it is not kept.
        /// </summary>
        internal RibbonTabCollection Tabs
        {
            get
            {
                RibbonTabCollection tabs = null;

                ICollectionView view = ItemsSource as ICollectionView;
                if (view != null)
                {
                    tabs = view.SourceCollection as RibbonTabCollection;
                }
                else
                {
                    tabs = ItemsSource as RibbonTabCollection;
                }

                if ((tabs != null) && (tabs.Count > 0))
                {
                    RibbonControl rc = tabs[0].RibbonControl;
                    if (rc != null)
                        return rc.Tabs;
                    else
                        return tabs;
                }
                return new RibbonTabCollection();
            }
        }

        /// <summary>
        /// Removes the tab first, so toIndex counts positions after the removal. Example: with 5
        /// tabs, MoveTab(1,4) leaves 4 items after removal; 4 is not less than 4, so the tab is
        /// appended at the end.
        /// </summary>
        void MoveTab(int fromIndex, int toIndex)
        {
            if (fromIndex == toIndex)
                return;

            RibbonTab t = Tabs[fromIndex];
            Tabs.RemoveAt(fromIndex);
            if (toIndex < Tabs.Count)
                Tabs.Insert(toIndex, t);
            else
                Tabs.Add(t);
        }

        void ResetLButtonDownPoint()
        {
            mLButtonDownPoint.X = mLButtonDownPoint.Y = 0.0;
        }


        /// <summary>
        /// Clearing the flag also clears IsDraggingInside. The value is mirrored into the shared
        /// state so that CanDrop and the panel drag code see whether a ribbon drag is running.
        /// </summary>
        bool IsDragging
        {
            get
            {
                return mbDragging;
            }
            set
            {
                mbDragging = value;
                if (!mbDragging)
                    mbDraggingInside = false;
                DragDropManager.PanelDragDropState.IsDragging = value;
            }
        }

        bool IsDraggingInside
        {
            get
            {
                return mbDraggingInside;
            }
            set
            {
                mbDraggingInside = value;
            }
        }
        /// <summary>
        /// Clears the recorded press and the shared panel drag state after every drag, whether it
        /// ended in a drop, a cancel or an early exit.
        /// </summary>
        void ResetDragState()
        {
            ResetLButtonDownPoint();
            DragDropManager.PanelDragDropState.Reset();
        }
        /// <summary>
        /// Hit-tests the point, maps the hit element to its item container and returns that
        /// container's item as a RibbonTab, or null at any failed step.
        /// </summary>
        RibbonTab GetTabAtPoint(Point pt)
        {
            object obj = this.InputHitTest(pt);
            if (null == obj)
            {
                return null;
            }

            DependencyObject container = ContainerFromElement((DependencyObject)obj);
            if (null == container)
            {
                return null;
            }

            object item = ItemContainerGenerator.ItemFromContainer(container);
            return item as RibbonTab;
        }

        /// <summary>
        /// The template part is looked up on first use and cached once found; until the template is
        /// applied the lookup returns null and is tried again next time.
        /// </summary>
        internal RibbonTabListPanel RibbonTabListPanel
        {
            get
            {
                if (mTabListPanel == null)
                {
                    mTabListPanel = FindRibbonTabListPanel();
                }

                return mTabListPanel;
            }
        }

        internal RibbonTabListOverflowPanel RibbonTabListOverflowPanel
        {
            get
            {
                if (mTabListOverflowPanel == null)
                {
                    mTabListOverflowPanel = FindRibbonTabListOverflowPanel();
                }

                return mTabListOverflowPanel;
            }
        }

        /// <summary>
        /// Returns null when the template has no part with this name, and throws
        /// NotSupportedException when the part exists but has another type.
        /// </summary>
        private RibbonTabListPanel FindRibbonTabListPanel()
        {
            DependencyObject el = GetTemplateChild("PART_RibbonTabListPanel");
            RibbonTabListPanel rtlp = el as RibbonTabListPanel;
            if ((el != null) && (rtlp == null))
            {
                throw new System.NotSupportedException();
            }
            return rtlp;
        }

        private RibbonTabListOverflowPanel FindRibbonTabListOverflowPanel()
        {
            DependencyObject el = GetTemplateChild("PART_RibbonTabListOverflowPanel");
            RibbonTabListOverflowPanel ptlop = el as RibbonTabListOverflowPanel;
            if ((el != null) && (ptlop == null))
            {
                throw new System.NotSupportedException();
            }
            return ptlop;
        }

        RibbonControl mRibbonControl;
        /// <summary>
        /// The grab offset inside the dragged tab's element, in the floating window's orientation,
        /// used to position that window.
        /// </summary>
        Point mDragStartPoint = new Point();
        Window mDragDropWindow;
        bool mbDragging;
        bool mbDraggingInside;

        RibbonTab mDraggedTab;
        /// <summary>
        /// The tab now highlighted as a panel-drop target, or null; every path that ends a hover
        /// over it clears its highlight.
        /// </summary>
        RibbonTab mTargetTab;
        /// <summary>
        /// The dragged tab's index before the drag, used to restore it on cancel; -1 when no drag
        /// is running.
        /// </summary>
        int mnDraggedTabIndex = -1;
        RibbonTabListPanel mTabListPanel;
        RibbonTabListOverflowPanel mTabListOverflowPanel;
    }
}
