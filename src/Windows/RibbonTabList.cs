/*
 * Hosts ribbon tabs in an ItemsControl that manages an overflow state for the tab strip and lets
 * the user reorder tabs, or move and copy panels onto tabs, by drag and drop. The preview mouse
 * handlers record the press point. A move past the system drag distance finds the tab under the
 * pointer and enters DoDragDrop, which shows a floating copy of the tab and runs the drag loop.
 * During the loop, OnDragOver calls CanDrop and then DropObject in indicator mode, which moves the
 * dragged tab through the collection as the pointer travels. A cancelled drag moves the tab back
 * to where it started. Drag status is mirrored into RibbonControl.PanelDragDropState, so
 * RibbonControl must be assigned before any drag or IsDragging change. Opening the overflow
 * captures the mouse, and mouse downs or button clicks inside the list close it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;

namespace Autodesk.Windows
{
	public class RibbonTabList : ItemsControl
	{
		#region IsOverflowItemProperty
		/// <summary>
		/// The key is internal, so only this assembly can write the value, through
		/// SetIsOverflowItem. Inherits passes a value set on a container down to its descendants,
		/// and any change remeasures and rearranges both the element and its parent.
		/// </summary>
		internal static readonly DependencyPropertyKey IsOverflowItemPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsOverflowItem", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits));
		public static readonly DependencyProperty IsOverflowItemProperty = IsOverflowItemPropertyKey.DependencyProperty;
		#endregion // IsOverflowItemProperty

		#region HasOverflowItems
		/// <summary>
		/// Read-only attached flag with a default of false; the HasOverflowItems property below
		/// reads it from this list instance.
		/// </summary>
		internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasOverflowItems", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;
		#endregion // HasOverflowItems

		#region IsOverflowOpen
		/// <summary>
		/// Binds two-way by default, so a toggle bound to it in the template gets the closing done
		/// by CloseOverflowPanel. OnOverflowOpenChanged manages mouse capture.
		/// </summary>
		public static readonly DependencyProperty IsOverflowOpenProperty = DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(RibbonTabList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnOverflowOpenChanged)));

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsOverflowOpen
		{
			get
			{
				return (bool)GetValue(IsOverflowOpenProperty);
			}
			set
			{
				SetValue(IsOverflowOpenProperty, value);
			}
		}

		/// <summary>
		/// Opening takes subtree capture, so mouse presses outside the list are still routed here,
		/// where OnMouseButtonDown closes the overflow. Closing drops keyboard focus only if it sat
		/// in the overflow panel. It releases capture only if this list holds it, so capture owned
		/// by another element is left alone.
		/// </summary>
		private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			RibbonTabList tabList = (RibbonTabList)element;
			if ((bool)e.NewValue)
			{
				Mouse.Capture(tabList, CaptureMode.SubTree);
			}
			else
			{
				RibbonTabListOverflowPanel overflowPanel = tabList.RibbonTabListOverflowPanel;
				if (null != overflowPanel && overflowPanel.IsKeyboardFocusWithin)
				{
					Keyboard.Focus(null);
				}
				if (Mouse.Captured == tabList)
				{
					Mouse.Capture(null);
				}
			}
		}
		#endregion IsOverflowOpen

		#region Click and Mouse Handlers
		/// <summary>
		/// The MouseDown class handler is registered with handledEventsToo set to true, but
		/// OnMouseButtonDown itself does nothing for events already marked handled.
		/// </summary>
		static RibbonTabList()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonTabList), new FrameworkPropertyMetadata(typeof(RibbonTabList)));
			EventManager.RegisterClassHandler(typeof(RibbonTabList), Mouse.MouseDownEvent, new MouseButtonEventHandler(RibbonTabList.OnMouseButtonDown), true);
			EventManager.RegisterClassHandler(typeof(RibbonTabList), ButtonBase.ClickEvent, new RoutedEventHandler(RibbonTabList.OnButtonClick));
		}

		/// <summary>
		/// Any unhandled press reaching the list, including outside presses delivered through the
		/// subtree capture, closes the overflow and is consumed.
		/// </summary>
		private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			RibbonTabList tabList = (RibbonTabList)sender;
			if (!e.Handled)
			{
				tabList.CloseOverflowPanel();
				e.Handled = true;
			}
		}

		/// <summary>
		/// The first parameter is the sender, despite its name. Clicks first close the overflow,
		/// then may open the panel bar.
		/// </summary>
		private static void OnButtonClick(object e, RoutedEventArgs args)
		{
			RibbonTabList tabList = (RibbonTabList)e;
			ButtonBase button = args.OriginalSource as ButtonBase;
			if (tabList.IsOverflowOpen && null != button)
			{
				// Closing only happens for buttons whose nearest ancestor of each panel type is
				// this list's own template part, so a button that is not inside one of those two
				// parts leaves the overflow open.
				if (RibbonUtil.GetAncestor(button, typeof(RibbonTabListOverflowPanel)) == tabList.RibbonTabListOverflowPanel
					|| RibbonUtil.GetAncestor(button, typeof(RibbonTabListPanel)) == tabList.RibbonTabListPanel)
				{
					tabList.CloseOverflowPanel();
				}
			}

			// Open Panel bar automatically whenever user clicks on any tab
			if (null != button && button is RibbonTabButton)
			{
				RibbonControl ribbonControl = tabList.RibbonControl;
				if (null != ribbonControl
					&& ribbonControl.AutoHideMode == RibbonAutoHideMode.HidePanelBar
					&& !ribbonControl.IsPanelBarOpen )
				{
					ribbonControl.IsPanelBarOpen = true;
				}
			}
		}

		/// <summary>
		/// ClearValue drops any local value or local binding. If the property still reads true
		/// afterwards, because of a style or template value, a local false is set to force it shut.
		/// </summary>
		void CloseOverflowPanel()
		{
			if (IsOverflowOpen)
			{
				this.ClearValue(IsOverflowOpenProperty);
				if (IsOverflowOpen)
				{
					IsOverflowOpen = false;
				}
			}
		}

		/// <summary>
		/// Unlike SetIsOverflowItem, the getter rejects a null element with ArgumentNullException.
		/// </summary>
		public static bool GetIsOverflowItem(DependencyObject element)
		{
			if (null == element)
				throw new ArgumentNullException("element");
			return (bool)element.GetValue(IsOverflowItemProperty);
		}

		internal static void SetIsOverflowItem(DependencyObject element, object value)
		{
			element.SetValue(IsOverflowItemPropertyKey, value);
		}

		/// <summary>
		/// Handles keys only for events raised by a direct item container of this list whose visual
		/// parent is a StackPanel. Home and End focus the first and last child of that panel.
		/// Escape moves focus and closes the overflow. It is not marked handled, so the base class
		/// still sees it.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			UIElement uiElem = null;
			UIElement source = e.Source as UIElement;
			if (null != source && ItemsControl.ItemsControlFromItemContainer(source) == this)
			{
				StackPanel oPanel = VisualTreeHelper.GetParent(source) as StackPanel;
				if (oPanel != null)
				{
					switch (e.Key)
					{
						case Key.End:
							// The source is itself a child of oPanel, so the child count is at
							// least 1 and count - 1 is a valid index.
							uiElem = VisualTreeHelper.GetChild(oPanel, VisualTreeHelper.GetChildrenCount(oPanel) - 1) as UIElement;
							break;
						case Key.Home:
							uiElem = VisualTreeHelper.GetChild(oPanel, 0) as UIElement;
							break;
						case Key.Escape:
							RibbonTabListOverflowPanel overflowPanel = this.RibbonTabListOverflowPanel;
							if ( null != overflowPanel && overflowPanel.IsKeyboardFocusWithin)
							{
								// Focus inside the overflow panel is moved with a Last traversal
								// request from this list instead of being cleared, so it does not
								// vanish with the closing panel.
								MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
							}
							else
							{
								Keyboard.Focus(null);
							}
							CloseOverflowPanel();
							break;
					}

					if (null != uiElem)
					{
						// The key counts as handled only if focus actually moved; a refused Focus
						// falls through to the base class.
						if (uiElem.Focus())
						{
							e.Handled = true;
							return;
						}
					}
				}
			}

			if (!e.Handled)
				base.OnKeyDown(e);
		}
		#endregion // IsOpen

		#region Properties
		public bool HasOverflowItems
		{
			get
			{
				return (bool)GetValue(HasOverflowItemsProperty);
			}
		}
		#endregion Properties

		#region Private Fields

		/// <summary>
		/// (0,0) means no press is recorded. PreviewMouseMove arms a drag only when a coordinate is
		/// positive, so a press exactly at the list's top-left corner cannot start one.
		/// </summary>
		private Point mLButtonDownPoint = new Point(0.0, 0.0);
		/// <summary>
		/// Kept in step with PanelDragDropState.DragPanelIndex by the DragPanelIndex setter.
		/// </summary>
		int miDragPanelIndex = -1;
		/// <summary>
		/// Index of the dragged tab when the drag began, or -1 outside a drag; it is the target
		/// used to restore the tab on cancel.
		/// </summary>
		int mnDraggedTabIndex = -1;
		/// <summary>
		/// Index the dragged tab currently occupies after the live moves made in DropObject, or -1
		/// outside a drag.
		/// </summary>
		int mnLastInsertionIndex = -1;

		#endregion // Private Fields

		#region Construction
		/// <summary>
		/// AllowDrop lets the list receive the drag events. The preview handlers see presses and
		/// moves before the child tab buttons can handle them.
		/// </summary>
		public RibbonTabList() : base()
		{
			this.AllowDrop = true;
			this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(RibbonTabList_PreviewMouseLeftButtonDown);
			this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(RibbonTabList_PreviewMouseLeftButtonUp);
			this.PreviewMouseMove += new MouseEventHandler(RibbonTabList_PreviewMouseMove);
		}

		#endregion // Construction

		#region Public Members

		public RibbonControl RibbonControl
		{
			get { return mRibbonControl; }
			set { mRibbonControl = value; }
		}

		#endregion // Public Members

		#region Tab DragDrop
		private RibbonControl mRibbonControl;

		/// <summary>
		/// A floating window left over from an earlier drag is closed before the new press point is
		/// recorded in list coordinates.
		/// </summary>
		void RibbonTabList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (mDragDropWindow != null)
				DestroyDragDropWindow();
			mLButtonDownPoint = e.GetPosition(this);
		}

		void RibbonTabList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Releasing the button disarms the pending drag.
			ResetLButtonDownPoint();
		}

		/// <summary>
		/// A drag starts only when the left button is held, no drag is running, a press is
		/// recorded, the pointer has moved far enough, and tabs are not locked unless Ctrl is held.
		/// For example, with a threshold of 4, a press at (40,10) and a move to (45,10) give a gap
		/// of 5 &gt; 4, which starts a drag.
		/// </summary>
		void RibbonTabList_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && !IsDragging)
			{
				if (mLButtonDownPoint.X > 0.0 || mLButtonDownPoint.Y > 0.0)
				{
					// don't allow drag when tabs are locked, unless the Ctrl key is down
					if (null != mRibbonControl
						&& !RibbonUtil.IsControlKeyPressed
						&& (mRibbonControl.LockMode & RibbonLockMode.LockTabs) == RibbonLockMode.LockTabs)
						return;
					Point pt = e.GetPosition(this);
					// get Drag Tab
					if (Math.Abs(pt.X - mLButtonDownPoint.X) > SystemParameters.MinimumHorizontalDragDistance
						|| Math.Abs(pt.Y - mLButtonDownPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
					{
						RibbonTab dragTab = null;
						// The hit test uses the current pointer position, not the press point, so
						// the tab under the pointer now is the one dragged.
						object obj = this.InputHitTest(e.GetPosition(this));
						if (null != obj)
						{
							DependencyObject objContainer = ContainerFromElement(obj as DependencyObject);
							if (null != objContainer)
							{
								object item = ItemContainerGenerator.ItemFromContainer(objContainer);
								dragTab = item as RibbonTab;
								FrameworkElement dragTabElem = objContainer as FrameworkElement;
								if (null == dragTab
									|| null == dragTabElem)
									return;

								// mouse down point relative to the tab button, with an offset
								Point dragStartPoint = dragTabElem.PointFromScreen(PointToScreen(mLButtonDownPoint));
								Point offsetPoint = new Point(16, 2.66666);
								dragStartPoint.X += offsetPoint.X;
								dragStartPoint.Y += offsetPoint.Y;

								DoDragDrop(dragTab, dragTabElem, dragStartPoint, e);
								// DoDragDrop returns only after the drag loop ends, and resetting
								// afterwards keeps the next mouse move from starting another drag.
								ResetLButtonDownPoint();
							}
						}
					}
				}
			}
		}

		// return DragDropEffects.None if it was not dragged and dropped
		private DragDropEffects DoDragDrop(RibbonTab dragTab, FrameworkElement dragTabElem, Point dragStartPoint, MouseEventArgs e)
		{
			// Looks up the tab, sets up handlers, state and the floating window, runs the blocking
			// drag loop, then undoes all of it in reverse and returns the loop's effect.
			if (null == dragTab)
				throw new ArgumentNullException("dragTab");

			// The tab is looked up before the drag is set up, so a tab that isn't found leaves
			// nothing to undo.
			mnDraggedTabIndex = Tabs.IndexOf(dragTab);
			// Tabs returns an empty collection when no items source is set, so in that case the
			// lookup fails and the drag ends here with None.
			if (mnDraggedTabIndex < 0)
			{
				// for some reason, we couldn't find it.
				return DragDropEffects.None;
			}

			mDragStartPoint = dragStartPoint;

			GiveFeedbackEventHandler giveFeedbackHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
			GiveFeedback += giveFeedbackHandler;

			QueryContinueDragEventHandler queryContinueDragHandler = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
			QueryContinueDrag += queryContinueDragHandler;

			IsDragging = true;
			CreateDragDropWindow(dragTabElem);
			RibbonControl.PanelDragDropState.Reset();

			mDraggedTab = dragTab;
			// Before any live move the tab sits at its starting index, so the last insertion index
			// begins equal to it.
			mnLastInsertionIndex = mnDraggedTabIndex;

			DataObject data = new DataObject(RibbonControl.DragFormatTab, dragTab, false);
			// While this call blocks, GiveFeedback and QueryContinueDrag fire on this list, and
			// the target's drag events reorder Tabs live.
			DragDropEffects dropResult = DragDrop.DoDragDrop(this, data, DragDropEffects.Move);

			// enforce drop to its original place if it was not dropped
			if ( DragDropEffects.None == dropResult 
				&& mnLastInsertionIndex >= 0
				&& mnDraggedTabIndex >= 0
				&& mnLastInsertionIndex != mnDraggedTabIndex )
			{
				// A cancelled or failed drop leaves the tab where the live moves put it, so it is
				// moved back. For example, a tab dragged from index 1, shown at 3, and then
				// cancelled with Escape, gives Move(3, 1).
				Tabs.Move(mnLastInsertionIndex, mnDraggedTabIndex);
			}

			DestroyDragDropWindow();

			GiveFeedback -= giveFeedbackHandler;
			QueryContinueDrag -= queryContinueDragHandler;

			// Clearing IsDragging also clears the inside flag and updates the shared state. The
			// indices return to -1 so later drag events see no active tab drag.
			IsDragging = false;
			mDraggedTab = null;
			mnDraggedTabIndex = -1;
			mnLastInsertionIndex = -1;
			ResetDragState();

			return dropResult;
		}

		/// <summary>
		/// While the pointer is over the list, the default drag cursors are turned off and the
		/// floating tab image is shown instead. Outside the list, the normal cursors return.
		/// </summary>
		private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// use standard mouse cursor while the arrow is oer tab list
			e.UseDefaultCursors = !IsDraggingInside;
			e.Handled = true;
		}

		/// <summary>
		/// Fires repeatedly during the drag loop, so it also serves to keep the floating window
		/// under the pointer. Escape cancels, which makes DragDrop.DoDragDrop return None and
		/// triggers the restore.
		/// </summary>
		private void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Stop drag-drop
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
				return;
			}

			// Update drag-drop window location.
			UpdateDragDropWindowLocation();
		}

		/// <summary>
		/// The floating window is built by RibbonUtil from the tab element, then shown and
		/// positioned at once so it does not first appear at a default spot.
		/// </summary>
		void CreateDragDropWindow(FrameworkElement dragTab)
		{
			mDragDropWindow = RibbonUtil.CreateDragDropWindow(dragTab);
			mDragDropWindow.Show();
			UpdateDragDropWindowLocation();
		}

		/// <summary>
		/// The window is hidden before closing and the field is nulled, so a second call does
		/// nothing.
		/// </summary>
		void DestroyDragDropWindow()
		{
			if (null != mDragDropWindow)
			{
				mDragDropWindow.Visibility = Visibility.Hidden;
				mDragDropWindow.Close();
				mDragDropWindow = null;
			}
		}

		void UpdateDragDropWindowLocation()
		{
			if (null == mDragDropWindow)
				return;

			// The position is computed from the window and the grab point stored at drag start;
			// the window is visible only while the pointer is over the list.
			Point pos = RibbonUtil.GetDraggedWindowPosition(mDragDropWindow, mDragStartPoint);
			mDragDropWindow.Left = pos.X;
			mDragDropWindow.Top = pos.Y;
			mDragDropWindow.Visibility = IsDraggingInside ? Visibility.Visible : Visibility.Hidden;
		}

		protected override void OnDragEnter(System.Windows.DragEventArgs e)
		{
			base.OnDragEnter(e);
			IsDraggingInside = true;
		}
		protected override void OnDragLeave(System.Windows.DragEventArgs e)
		{
			base.OnDragLeave(e);
			// Leaving the list hides the floating window and removes any panel-drop highlight.
			IsDraggingInside = false;
			if (null != mTargetTab)
			{
				mTargetTab.IsHighlightedForDrop = false;
				mTargetTab = null;
			}
		}

		protected override void OnDragOver(System.Windows.DragEventArgs e)
		{
			base.OnDragOver(e);
			// Each move is checked again. A valid tab drag moves the tab live, and a valid panel
			// drag highlights the target; an invalid position removes the highlight.
			if (CanDrop(e))
			{
				DropObject(e, true);
			}
			else if (null != mTargetTab)
			{
				mTargetTab.IsHighlightedForDrop = false;
				mTargetTab = null;
			}
		}

		protected override void OnDrop(System.Windows.DragEventArgs e)
		{
			base.OnDrop(e);
			// For a tab drag the reorder has already happened during DragOver, so only panel drops
			// change anything here. The highlight is cleared either way.
			if (CanDrop(e))
			{
				DropObject(e, false);
			}
			if (null != mTargetTab)
			{
				mTargetTab.IsHighlightedForDrop = false;
				mTargetTab = null;
			}
		}

		private bool CanDrop(System.Windows.DragEventArgs e)
		{
			// The shared DropEffect is reset first, so every refusal below leaves it at None.
			RibbonControl.PanelDragDropState.DropEffect = System.Windows.DragDropEffects.None;

			if (null == e.Data)
				return false;
			bool isTab = e.Data.GetDataPresent(RibbonControl.DragFormatTab);
			bool isPanel = e.Data.GetDataPresent(RibbonControl.DragFormatPanel);
			if (!isTab && !isPanel)
				return false;

			// set false by default. 
			// otherwise you won't get feedback, if the event is handled by parents
			e.Handled = true;
			e.Effects = System.Windows.DragDropEffects.None;

			// Drags not registered in the shared drag state are refused even when the data format
			// matches.
			if (!RibbonControl.PanelDragDropState.IsDragging)
				return false;

			// if it's a drag from tab,
			if (e.Data.GetDataPresent(RibbonControl.DragFormatTab))
			{
				// A tab drag is accepted only if it was started by this list.
				if (!IsDragging)
					return false;
				RibbonTab tab = e.Data.GetData(RibbonControl.DragFormatTab) as RibbonTab;
				if (null == tab)
					return false;

				e.Effects = System.Windows.DragDropEffects.Move;
				RibbonControl.PanelDragDropState.DropEffect = System.Windows.DragDropEffects.Move;
				return true;
			}
			if (e.Data.GetDataPresent(RibbonControl.DragFormatPanel))
			{
				if (null != this.RibbonControl
					&& RibbonDragDropOption.DisallowPanelDropInTab == (this.RibbonControl.DragDropOption & RibbonDragDropOption.DisallowPanelDropInTab))
				{
					return false;
				}

				// if it's a drag from panel,
				RibbonPanelCollection panelList = e.Data.GetData(RibbonControl.DragFormatPanel) as RibbonPanelCollection;
				if (null == panelList || panelList.Count < 1)
					return false;

				// if it's in contextual tab, do nothing
				RibbonPanel panel = panelList[0];
				RibbonTab srcTab = panel.Tab;
				if (null != srcTab && srcTab.IsContextualTab)
					return false;

				// if it's over the source tab, abort
				RibbonTab targetTab = null;
				object obj = this.InputHitTest(e.GetPosition(this));
				if (null != obj)
				{
					DependencyObject objContainer = ContainerFromElement(obj as DependencyObject);
					if (null != objContainer)
					{
						object item = ItemContainerGenerator.ItemFromContainer(objContainer);
						targetTab = item as RibbonTab;
						// same tab?
						if (targetTab == srcTab)
							return false;
					}
				}
				// Ctrl held during the drag shows Copy; otherwise Move. The choice is copied into
				// the shared state.
				e.Effects = ((e.KeyStates & System.Windows.DragDropKeyStates.ControlKey) == System.Windows.DragDropKeyStates.ControlKey)
							? System.Windows.DragDropEffects.Copy
							: System.Windows.DragDropEffects.Move;
				RibbonControl.PanelDragDropState.DropEffect = e.Effects;
				return true;
			}
			return false;
		}

		/// <summary>
		/// In indicator mode (during DragOver) this reorders a dragged tab or highlights the panel
		/// target. Otherwise (on Drop) it moves or copies the dragged panels into the tab under the
		/// pointer.
		/// </summary>
		private bool DropObject(System.Windows.DragEventArgs e, bool bAsIndicator)
		{
			if (null == e.Data)
				return false;

			RibbonTab targetTab = null;
			FrameworkElement targetElem = null;
            object obj = this.InputHitTest(e.GetPosition(this));
            if (obj != null)
            {
                DependencyObject objContainer = ContainerFromElement(obj as DependencyObject);
                if (null != objContainer)
                {
                    targetElem =  objContainer as FrameworkElement;
                    object item = ItemContainerGenerator.ItemFromContainer(objContainer);
                    targetTab = item as RibbonTab;
                }
            }

			if (null == targetTab || null == targetElem)
			{
				// on drag release, or no target in over list
				if (null != mTargetTab)
				{
					mTargetTab.IsHighlightedForDrop = false;
					mTargetTab = null;
				}
				return false;
			}


			// handle tab reordering
			RibbonTab draggedTab = e.Data.GetData(RibbonControl.DragFormatTab) as RibbonTab;
			if (null != draggedTab)
			{
				if (bAsIndicator)
				{
					// Hovering over the dragged tab itself changes nothing.
					if (targetTab == mDraggedTab)
					{
						return false;
					}
					// e is relative to this(TabList), not to Target as needed for targetElem
					Point pt; 
					bool frontInsertion = false;
					if (null != targetElem)
					{
						pt = e.GetPosition(targetElem);
						// stick to the closer side
						if (pt.X < targetElem.ActualWidth / 2)
							frontInsertion = true;
					}

					int insertTo = Tabs.IndexOf(targetTab);
					if (insertTo < 0)
						return false;
					// insert to the rear side give feeling
					if (!frontInsertion)
						insertTo++;
					// The rear slot of the last tab would be past the end, so it is clamped. With
					// 5 tabs and the last target at 4, the computed 5 becomes 4.
					if (insertTo >= Tabs.Count)
						insertTo = Tabs.Count - 1;

					// Moving only when the slot changes avoids repeated moves while the pointer
					// stays in the same half of a tab, and the stored index is the origin for the
					// next move.
					if (mnLastInsertionIndex != insertTo)
					{
						Tabs.Move(mnLastInsertionIndex, insertTo);

						// update last insertion index
						mnLastInsertionIndex = insertTo;
					}
				}
				return true;
			}

			// if targetTab is different, show/hide indicator
			if (bAsIndicator)
			{
				// Only one tab is highlighted at a time: the previous target is cleared before the
				// new one is highlighted.
				if (null != mTargetTab && mTargetTab != targetTab)
				{
					mTargetTab.IsHighlightedForDrop = false;
				}
				mTargetTab = targetTab;
				mTargetTab.IsHighlightedForDrop = true;
				return true;
			}

			// handle Panel cross tab operation
			RibbonPanelCollection panelList = e.Data.GetData(RibbonControl.DragFormatPanel) as RibbonPanelCollection;
			if (null == panelList || panelList.Count < 1)
				return false;

			RibbonPanel panel = panelList[0];
			RibbonTab tab = panel.Tab;
			if (null == tab)
				return false;

			// same tab?
			if (tab == targetTab)
				return false;

			// move or copy from source tab to target tab
			foreach (RibbonPanel p in panelList)
			{
				// Copy is chosen only when the reported key state is exactly Ctrl, and the source
				// tab keeps its panel. Otherwise each panel is removed from the source tab and
				// added to the target. DropResult records which of the two happened.
				if (e.KeyStates == System.Windows.DragDropKeyStates.ControlKey)
				{
					RibbonPanel newPanel = p.Clone();
					targetTab.Panels.Add(newPanel);
					RibbonControl.PanelDragDropState.DropResult = DragDropResult.DropCopied;
				}
				else
				{
					tab.Panels.Remove(p);
					targetTab.Panels.Add(p);
					RibbonControl.PanelDragDropState.DropResult = DragDropResult.DropMoved;
				}
			}
			return true;
		}

		/// <summary>
		/// The collection is taken from ItemsSource, unwrapping an ICollectionView. If the first
		/// tab has an owning RibbonControl, that control's Tabs collection is used instead. No
		/// items gives a fresh empty collection on every call, so edits to it are lost.
		/// </summary>
		internal RibbonTabCollection Tabs
		{
			get
			{
				RibbonTabCollection tabs = null;
				ICollectionView view = ItemsSource as ICollectionView;
				if (null != view)
				{
					tabs = view.SourceCollection as RibbonTabCollection;
				}
				else
				{
					tabs = ItemsSource as RibbonTabCollection;
				}

				if (null != tabs && tabs.Count > 0)
				{
					RibbonControl rc = tabs[0].RibbonControl;
					if (null != rc)
						return rc.Tabs;
					return tabs;
				}
				return new RibbonTabCollection();
			}
		}

		#endregion

		private void ResetLButtonDownPoint()
		{
			// Zero in both coordinates is the disarmed value tested in PreviewMouseMove.
			mLButtonDownPoint.X = mLButtonDownPoint.Y = 0.0;
		}

		#region DragDrop state
		/// <summary>
		/// Stopping a drag also clears the inside flag. Every change is mirrored into
		/// PanelDragDropState, which needs RibbonControl to be assigned.
		/// </summary>
		private bool IsDragging
		{
			get
			{
				return mbDragging;
			}
			set
			{
				mbDragging = value;
				if (!mbDragging)
				{
					mbDraggingInside = false;
				}
				RibbonControl.PanelDragDropState.IsDragging = value;
			}
		}

		public int DragPanelIndex
		{
			get { return miDragPanelIndex; }
			// The index is stored locally and copied into the shared drag state on each set.
			set { miDragPanelIndex = value; RibbonControl.PanelDragDropState.DragPanelIndex = value; }
		}

		private bool IsDraggingInside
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

		private void ResetDragState()
		{
			// Clears the local press point and the shared drag state together after a drag.
			ResetLButtonDownPoint();
			RibbonControl.PanelDragDropState.Reset();
		}

		private Point mDragStartPoint;

		private Window mDragDropWindow;

		private bool mbDragging;

		private bool mbDraggingInside;

		private RibbonTab mDraggedTab;

		private RibbonTab mTargetTab;

		/// <summary>
		/// Hit-tests the point, maps the hit element to its item container, and returns that item
		/// if it is a RibbonTab, or null at any step that fails.
		/// </summary>
		private RibbonTab GetTabAtPoint(Point pt)
		{
			object obj = this.InputHitTest(pt);
			if (null == obj)
				return null;
			DependencyObject objContainer = ContainerFromElement(obj as DependencyObject);
			if (null == objContainer)
				return null;
			object item = ItemContainerGenerator.ItemFromContainer(objContainer);
			return item as RibbonTab;
		}

		#endregion

		#region Overflow Support

		// Represented by a special part in the generic.xaml
		RibbonTabListPanel mTabListPanel;

		/// <summary>
		/// The template part is looked up lazily and cached. A lookup before the template is
		/// applied returns null, and since null is not cached it is tried again on the next access.
		/// </summary>
		internal RibbonTabListPanel RibbonTabListPanel
		{
			get
			{
				if (null == mTabListPanel)
				{
					mTabListPanel = FindRibbonTabListPanel();
				}
				return mTabListPanel;
			}
		}

		// Represented by a special part in the generic.xaml
		RibbonTabListOverflowPanel mTabListOverflowPanel;
		internal RibbonTabListOverflowPanel RibbonTabListOverflowPanel
		{
			get
			{
				if (null == mTabListOverflowPanel)
				{
					mTabListOverflowPanel = FindRibbonTabListOverflowPanel();
				}
				return mTabListOverflowPanel;
			}
		}

		/// <summary>
		/// A missing part gives null. A part with the expected name but a different type throws
		/// NotSupportedException.
		/// </summary>
		private RibbonTabListPanel FindRibbonTabListPanel()
		{
			DependencyObject partDockPanel = GetTemplateChild("PART_RibbonTabListPanel");
			RibbonTabListPanel rtlp = partDockPanel as RibbonTabListPanel;
			if (partDockPanel != null && rtlp == null)
			{
				throw new NotSupportedException();
			}
			return rtlp;
		}
		private RibbonTabListOverflowPanel FindRibbonTabListOverflowPanel()
		{
			// Same rule as FindRibbonTabListPanel, applied to the overflow panel part.
			DependencyObject partOverflowPanel = GetTemplateChild("PART_RibbonTabListOverflowPanel");
			RibbonTabListOverflowPanel rtlop = partOverflowPanel as RibbonTabListOverflowPanel;
			if (partOverflowPanel != null && rtlop == null)
			{
				throw new NotSupportedException();
			}
			return rtlop;

		}
		#endregion						// Overflow Support

	}
}
