/*
 * Hosts a RibbonPanel, set through the Panel dependency property, and wires it to named parts of
 * the control template. OnApplyTemplate finds the title bars, context menu and slideout popup and
 * hooks drag, context-menu and mouse-enter handlers to them. Loaded, Unloaded and Panel changes
 * attach or detach the panel's PropertyChanged subscription. Mouse-enter events start one of three
 * lazily created DispatcherTimers, whose ticks expand or open the panel if the cursor is still
 * over the relevant element. A class-level routed command forwards execute and can-execute queries
 * to the RibbonButton shown by the element that raised them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Autodesk.Windows
{
	public class RibbonPanelControl : Control
	{
		/// <summary>
		/// Inherited by descendants; a change re-measures and re-arranges this control and its
		/// parent, and the callback moves the PropertyChanged subscription to the new panel.
		/// </summary>
		public static readonly DependencyProperty PanelProperty;
		/// <summary>
		/// NaN, the default, leaves content height unconstrained; OnApplyTemplate sets it to 0 for
		/// a docked panel in HidePanel auto-hide mode, and Inherits lets template descendants read
		/// it.
		/// </summary>
		internal static readonly DependencyProperty ContentHeightWorkaroundProperty;

		private static RoutedCommand RibbonButtonExecuteCommand;

		/// <summary>
		/// Found by name in OnApplyTemplate and used to raise, enable, show or reposition the
		/// slideout popup; null when the template has no such part.
		/// </summary>
		private Popup mSlideoutPanelPopup;
		/// <summary>
		/// Captured when the context menu opens so that the close notification reports the same
		/// target and item.
		/// </summary>
		private RibbonContextMenuTarget mnContextMenuTarget;
		private RibbonItem mCMenuTargetRibbonItem;
		/// <summary>
		/// Mouse position in this control's coordinates at the last press on a drag handle; (0,0)
		/// means no press is pending.
		/// </summary>
		private Point mLButtonDownPoint;

		/// <summary>
		/// Each timer is created on first use and stopped on Unload.
		/// </summary>
		private DispatcherTimer mExpandMainPanelTimer;
		private DispatcherTimer mPopMainPanelTimer;
		private DispatcherTimer mPopSlideoutPanelTimer;

		private FrameworkElement mSlideoutToggleButton;

		static RibbonPanelControl()
		{
			// Makes the theme style keyed to this type apply instead of the base Control style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelControl), new FrameworkPropertyMetadata(typeof(RibbonPanelControl)));

			PanelProperty = DependencyProperty.Register("Panel",
				typeof(RibbonPanel), typeof(RibbonPanelControl),
				new FrameworkPropertyMetadata(null,
					FrameworkPropertyMetadataOptions.AffectsMeasure |
					FrameworkPropertyMetadataOptions.AffectsArrange |
					FrameworkPropertyMetadataOptions.AffectsParentMeasure |
					FrameworkPropertyMetadataOptions.AffectsParentArrange |
					FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(OnPanelPropertyChanged)));

			ContentHeightWorkaroundProperty = DependencyProperty.Register("ContentHeightWorkaround",
				typeof(double), typeof(RibbonPanelControl),
				new FrameworkPropertyMetadata(Double.NaN,
					FrameworkPropertyMetadataOptions.AffectsMeasure |
					FrameworkPropertyMetadataOptions.AffectsArrange |
					FrameworkPropertyMetadataOptions.AffectsParentMeasure |
					FrameworkPropertyMetadataOptions.AffectsParentArrange |
					FrameworkPropertyMetadataOptions.Inherits, null));

			RibbonButtonExecuteCommand = new RoutedCommand("RibbonButtonExecute", typeof(RibbonPanelControl));
			// Any RibbonPanelControl handles RibbonButtonExecute when it is routed up from an
			// element inside it.
			CommandManager.RegisterClassCommandBinding(typeof(RibbonPanelControl),
				new CommandBinding(RibbonButtonExecuteCommand, new ExecutedRoutedEventHandler(RibbonPanelControl.OnRibbonButtonExecute),
				new CanExecuteRoutedEventHandler(RibbonPanelControl.CanExecuteRibbonButton)));
		}

		private static void OnPanelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			RibbonPanelControl ctl = obj as RibbonPanelControl;
			if (null == ctl)
				return;

			ctl.OnPanelChanged(args);
		}

		public RibbonPanelControl()
		{
			this.Background = (Brush)Module.Resources["RibbonPanelBackgroundBrush"];

			Loaded += RibbonPanelControl_Loaded;
			IsEnabledChanged += RibbonPanelControl_IsEnabledChanged;
			IsVisibleChanged += RibbonPanelControl_IsVisibleChanged;
			Unloaded += RibbonPanelControl_Unloaded;
		}

		public RibbonPanel Panel
		{
			get
			{
				return (RibbonPanel)GetValue(PanelProperty);
			}

			set
			{
				// The setter rejects null, so Panel is null only while it has never been set.
				if (null == value)
					throw new ArgumentNullException("RibbonPanel");

				SetValue(PanelProperty, value);
			}
		}

		internal double ContentHeightWorkaround
		{
			get
			{
				return (double)GetValue(ContentHeightWorkaroundProperty);
			}
			private set
			{
				SetValue(ContentHeightWorkaroundProperty, value);
			}
		}

		/// <summary>
		/// Only ExpandOnMouseOver changes matter here. The mouse-enter hook goes on the floating
		/// frame if there is one, otherwise on this control; removing before adding keeps repeated
		/// notifications from stacking duplicate handlers.
		/// </summary>
		private void Panel_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.Property == RibbonPanel.ExpandOnMouseOverProperty)
			{
				if (Panel == null || !Panel.ExpandOnMouseOver || RibbonControl == null)
					return;

				if (RibbonControl.RibbonOrientation == Orientation.Vertical || Panel.IsFloating)
				{
					if (Panel.FloatingFrame != null)
					{
						Panel.FloatingFrame.MouseEnter -= RibbonPanelControl_MouseEnter;
						Panel.FloatingFrame.MouseEnter += RibbonPanelControl_MouseEnter;
					}
					else
					{
						MouseEnter -= RibbonPanelControl_MouseEnter;
						MouseEnter += RibbonPanelControl_MouseEnter;
					}
				}
			}
		}

		public RibbonTab Tab
		{
			get
			{
				// Null without a panel, so callers can test Tab instead of Panel.
				if (Panel == null)
					return null;

				return Panel.Tab;
			}
		}
		public RibbonControl RibbonControl
		{
			get
			{
				if (Panel == null)
					return null;

				return Panel.RibbonControl;
			}
		}

		public static RoutedCommand RibbonButtonExecute
		{
			get
			{
				return RibbonButtonExecuteCommand;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (null == Panel)
				return;

			// A docked panel in HidePanel mode gets zero content height; any other case restores
			// NaN.
			if (RibbonControl != null &&
				RibbonControl.CurrentAutoHideMode == RibbonAutoHideMode.HidePanel &&
				!Panel.IsFloating)
				ContentHeightWorkaround = 0d;
			else
				ContentHeightWorkaround = double.NaN;

			if (Panel.Source != null)
				Panel.Source.UpdateGroupLocation();

            ControlTemplate template = this.Template;
			if (null == template)
				return;

			// Both parts become drag handles; AddDragSource skips a name the template lacks.
			AddDragSource("mPanelTitleBar");
			AddDragSource("mShowButtonModeToggle");

			ContextMenu panelCMenu = template.FindName("PART_RibbonPanelContextMenu", this) as ContextMenu;
			if (null != panelCMenu)
			{
				panelCMenu.Opened += ContextMenu_Opened;
				panelCMenu.Closed += ContextMenu_Closed;
			}

			mSlideoutPanelPopup = template.FindName("mSlideoutPanelPopup", this) as Popup;

			// Same hook as Panel_PropertyChanged, applied once here because the floating frame or
			// orientation may already be set when the template is applied.
			if (Panel != null && Panel.ExpandOnMouseOver && RibbonControl != null)
			{
				if (RibbonControl.RibbonOrientation == Orientation.Vertical || Panel.IsFloating)
				{
					if (Panel.FloatingFrame != null)
					{
						Panel.FloatingFrame.MouseEnter -= RibbonPanelControl_MouseEnter;
						Panel.FloatingFrame.MouseEnter += RibbonPanelControl_MouseEnter;
					}
					else
					{
						this.MouseEnter -= RibbonPanelControl_MouseEnter;
						this.MouseEnter += RibbonPanelControl_MouseEnter;
					}
				}
			}

			// In HidePanel mode, hovering the main title bar schedules opening the panel, and
			// hovering the hide-mode title bar schedules expanding the slideout.
			if (RibbonControl != null && 
				!Panel.IsFloating && 
				RibbonControl.CurrentAutoHideMode == RibbonAutoHideMode.HidePanel)
			{
				FrameworkElement button = template.FindName("mPanelTitleBar", this) as FrameworkElement;
				if (button != null)
					button.MouseEnter += MainPanelTitleBar_MouseEnter;

				mSlideoutToggleButton = template.FindName("mPanelTitleBar_HideMode", this) as FrameworkElement;
				if (null != mSlideoutToggleButton)
					mSlideoutToggleButton.MouseEnter += SlideoutPanelTitleBar_MouseEnter;
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			if ((null != Panel) && Panel.IsPinned)
			{
				// The popup child lives in its own HwndSource, so raising that window brings the
				// pinned slideout above other top-level windows when it is clicked.
				if ((null != mSlideoutPanelPopup) && mSlideoutPanelPopup.IsOpen && mSlideoutPanelPopup.IsMouseOver)
				{
					HwndSource s = (HwndSource)PresentationSource.FromVisual(mSlideoutPanelPopup.Child);

					if (null != s)
					{
						Win32.BringWindowToTop(s.Handle);
					}
				}
			}
		}

		internal void UpdatePopupPositions()
		{
			if ((null == mSlideoutPanelPopup) || (!mSlideoutPanelPopup.IsOpen))
				return;

			// Writing -1 and then 0 makes the offset really change, which forces the popup to
			// recompute its placement; writing 0 alone would do nothing when the offset is already
			// 0.
			mSlideoutPanelPopup.HorizontalOffset = -1.0;
			mSlideoutPanelPopup.HorizontalOffset = 0.0;
		}

		private void OnPanelChanged(DependencyPropertyChangedEventArgs args)
		{
			// Unsubscribing from the old panel keeps a replaced panel from calling back into this
			// control.
			RibbonPanel oldPanel = args.OldValue as RibbonPanel;
			if (null != oldPanel)
			{
				oldPanel.PropertyChanged -= Panel_PropertyChanged;
			}

			RibbonPanel newPanel = args.NewValue as RibbonPanel;
			if (null != newPanel)
			{
				newPanel.PropertyChanged += Panel_PropertyChanged;
			}
		}

		private void AddDragSource(string sName)
		{
			ControlTemplate template = this.Template;
			if (null == template)
				return;

			// Names are resolved in this control's template; non-FrameworkElement parts are
			// ignored.
			FrameworkElement fElem = template.FindName(sName, this) as FrameworkElement;
			if (null == fElem)
				return;

			fElem.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
			fElem.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
			fElem.PreviewMouseMove += DragSource_PreviewMouseMove;
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// Reset first so a menu opened without a RibbonControl reports no target when it
			// closes.
			mCMenuTargetRibbonItem = null;
			mnContextMenuTarget = RibbonContextMenuTarget.None;

			ContextMenu cMenu = sender as ContextMenu;

			if (null != cMenu && null != RibbonControl)
			{
				mnContextMenuTarget = RibbonContextMenuTarget.Panel;

				Point ptCurMousePos = Mouse.GetPosition(this);
				// Hit-testing at the mouse turns the target into Item when a RibbonItem is under
				// the cursor; otherwise it stays Panel.
				mCMenuTargetRibbonItem = GetItemAtPoint(ptCurMousePos);
				if (null != mCMenuTargetRibbonItem)
				{
					mnContextMenuTarget = RibbonContextMenuTarget.Item;
				}

				RibbonControl.FireContextMenuOpened(Panel, cMenu, mnContextMenuTarget, Tab, Panel, mCMenuTargetRibbonItem);
			}
		}

		private void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			ContextMenu cMenu = sender as ContextMenu;
			if (null != cMenu && null != RibbonControl)
			{
				RibbonControl.FireContextMenuClosed(Panel, cMenu, mnContextMenuTarget, Tab, Panel, mCMenuTargetRibbonItem);
			}
			// Cleared after firing so a later close without a matching open carries no stale item.
			mCMenuTargetRibbonItem = null;
			mnContextMenuTarget = RibbonContextMenuTarget.None;
		}

		private void RibbonPanelControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (null == Panel)
				return;

			// Initialize runs on each Load, including reloads after Unload.
			Panel.Initialize();

			// Remove-then-add leaves exactly one subscription even though OnPanelChanged may
			// already have added one.
			Panel.PropertyChanged -= Panel_PropertyChanged;
			Panel.PropertyChanged += Panel_PropertyChanged;

			if (Panel.ExpandOnMouseOver && Panel.FloatingFrame != null && RibbonControl != null &&
				(RibbonControl.RibbonOrientation == Orientation.Vertical || Panel.IsFloating))
			{
				Panel.FloatingFrame.MouseEnter -= RibbonPanelControl_MouseEnter;
				Panel.FloatingFrame.MouseEnter += RibbonPanelControl_MouseEnter;
			}
		}

		private void RibbonPanelControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Stopping the timers keeps their ticks from changing panel state while the control is
			// out of the tree.
			if (mExpandMainPanelTimer != null)
				mExpandMainPanelTimer.Stop();
			if (mPopMainPanelTimer != null)
				mPopMainPanelTimer.Stop();
			if (mPopSlideoutPanelTimer != null)
				mPopSlideoutPanelTimer.Stop();
			if (Panel != null)
			{
				Panel.PropertyChanged -= Panel_PropertyChanged;
				if (Panel.FloatingFrame != null)
					Panel.FloatingFrame.MouseEnter -= RibbonPanelControl_MouseEnter;
			}
		}

		private void RibbonPanelControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The popup child is set to the same enabled state as this control.
			bool isChildEnabled = (bool)e.NewValue;
			if (null != mSlideoutPanelPopup && null != mSlideoutPanelPopup.Child)
				mSlideoutPanelPopup.Child.IsEnabled = isChildEnabled;
		}

		private void RibbonPanelControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Panel == null)
				return;

			bool isVisible = (bool)e.NewValue;
			// A pinned slideout is shown or collapsed along with this control's visibility.
			if (null != mSlideoutPanelPopup && Panel.IsPinned)
				mSlideoutPanelPopup.Child.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// 重载单击事件，选择自定义控件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);

			// Selection by click works only when the panel has a Source whose items can be
			// searched.
			if (Panel == null || (Panel.Source == null))
				return;

			//判断自定义OnPreviewMouseLeftButtonDown事件
			if (!Panel.IsEditing)
			{
				// Outside editing mode the event is left unhandled, so normal clicks on items
				// still work.
				return;
			}

			//先取消所有之前选中的项目
			RibbonItem oldSelectedItem = null;
			// Every selected item is cleared; if several were selected, the last one in Source
			// order is reported as the old selection.
			foreach (RibbonItem item in Panel.Source.Items)
			{
				if (item.IsSelected)
				{
					oldSelectedItem = item;
					item.IsSelected = false;
				}
			}

			//选中当前点击的控件
			//备忘：鼠标左键点击的坐标
			RibbonItem newSelectedItem = null;
			Point mousePt = e.GetPosition(this);
			// The hit item may be a Source item itself or the SourceItem behind one; both resolve
			// to the Source entry below.
			RibbonItem item1 = GetItemAtPoint(mousePt);
			if (null != item1)
			{
				//遍历控件查找是否是自定义的可选择的控件
				foreach (RibbonItem item in Panel.Source.Items)
				{
					// Example: clicking a button whose DataContext is the SourceItem of Source
					// entry B selects B, not the hit item.
					if (object.ReferenceEquals(item1, item))
					{
						newSelectedItem = item1;
						break;
					}
					else if ((null != item.SourceItem) && object.ReferenceEquals(item1, item.SourceItem))
					{
						newSelectedItem = item;
						break;
					}
				}

				//设置控件IsSelected属性
				if (null != newSelectedItem)
				{
					newSelectedItem.IsSelected = true;
				}
			}

			//判断是否两次选中控件不同
			if (newSelectedItem != oldSelectedItem)
			{
				Panel.FireItemSelectionChanged(oldSelectedItem, newSelectedItem);
			}

			// Handling the event stops clicks on items in editing mode from also executing them.
			e.Handled = true;
		}

		#region Drag Drop
		private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Recorded for every press on a handle; the move handler compares later positions
			// against it.
			mLButtonDownPoint = e.GetPosition(this);
		}

		private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Releasing without dragging clears the pending press.
			ResetLButtonDownPoint();
		}

		private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			RibbonPanelDraggableCollection dragCollection = Panel.ParentCollection;
			if (dragCollection != null)
			{
				if (e.LeftButton == MouseButtonState.Pressed && !dragCollection.IsDragging)
				{
					// (0,0) is the no-press marker, so a press exactly at the control's origin
					// cannot start a drag.
					if (mLButtonDownPoint.X > 0 || mLButtonDownPoint.Y > 0)
					{
						// Holding Ctrl overrides the lock mode; otherwise docked or floating
						// panels cannot be dragged when their lock flag is set.
						if (RibbonControl != null &&
							!RibbonUtil.IsControlKeyPressed)
						{
							if ((RibbonControl.LockMode & RibbonLockMode.LockDockedPanels) == RibbonLockMode.LockDockedPanels && !Panel.IsFloating ||
								(RibbonControl.LockMode & RibbonLockMode.LockFloatingPanels) == RibbonLockMode.LockFloatingPanels && Panel.IsFloating)
								return;
						}

						Point curMousePos = e.GetPosition(this);
						// Example: with a horizontal minimum of 4, a press at (10,5) and a move to
						// (16,5) gives 6 > 4 and starts a drag.
						if (Math.Abs(curMousePos.X - mLButtonDownPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
							Math.Abs(curMousePos.Y - mLButtonDownPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
						{
							// A floating frame that holds at most one panel is dragged as a whole,
							// so the press point is converted through screen coordinates into the
							// frame's own coordinates.
							if (dragCollection.FloatingFrame != null && dragCollection.Count <= 1)
							{
								Point ptScreenPos = this.PointToScreen(mLButtonDownPoint);
								ptScreenPos = dragCollection.FloatingFrame.PointFromScreen(ptScreenPos);

								dragCollection.FloatingFrame.DoDragDrop(ptScreenPos, e);
							}
							else
							{
								dragCollection.DoDragDrop(this, mLButtonDownPoint, e);
							}

							// Clearing the press means one press starts at most one drag.
							ResetLButtonDownPoint();
						}
					}
				}
			}
		}

		private void ResetLButtonDownPoint()
		{
			mLButtonDownPoint.X = mLButtonDownPoint.Y = 0;
		}
		#endregion

		/// <summary>
		/// Returns the RibbonItem set as DataContext of the element hit at pt, or null if nothing
		/// is hit, the hit is not a FrameworkElement, or its DataContext is another type.
		/// </summary>
		private RibbonItem GetItemAtPoint(Point pt)
		{
			RibbonItem item = null;

			object objhittest = InputHitTest(pt);
			if (objhittest != null)
			{
				FrameworkElement fe = objhittest as FrameworkElement;
				if (fe != null)
				{
					object o = fe.DataContext;
					item = o as RibbonItem;
				}
			}
			return item;
		}

		/// <summary>
		/// Walks from the original source to the ContentPresenter that templated it and forwards to
		/// the RibbonButton it presents; any other shape is ignored and the event stays unhandled.
		/// </summary>
		public static void OnRibbonButtonExecute(object sender, ExecutedRoutedEventArgs args)
		{
			FrameworkElement fe = args.OriginalSource as FrameworkElement;
			if (fe == null)
				return;

			ContentPresenter contentPresenter = fe.TemplatedParent as ContentPresenter;
			if (contentPresenter == null)
				return;

			RibbonButton button = contentPresenter.Content as RibbonButton;
			if (button == null)
				return;

			button.ExecuteInternal(args);
		}

		public static void CanExecuteRibbonButton(object sender, CanExecuteRoutedEventArgs args)
		{
			// Unlike execute, the source must be a ButtonBase; if the chain fails, CanExecute
			// keeps its default.
			ButtonBase b = args.OriginalSource as ButtonBase;
			if (b == null)
				return;

			ContentPresenter contentPresenter = b.TemplatedParent as ContentPresenter;
			if (contentPresenter == null)
				return;

			RibbonButton button = contentPresenter.Content as RibbonButton;
			if (button == null)
				return;

			args.CanExecute = button.CanExecuteInternal(args);
		}

		#region Mouse Detection

		/// <summary>
		/// Fires on this control or on the floating frame, depending on where OnApplyTemplate or
		/// Loaded hooked it.
		/// </summary>
		private void RibbonPanelControl_MouseEnter(object sender, MouseEventArgs e)
		{
			if (Panel == null || !Panel.ExpandOnMouseOver)
				return;

			PrepareToExpandMainPanel();
		}

		private void MainPanelTitleBar_MouseEnter(object sender, MouseEventArgs e)
		{
			if (Panel == null)
				return;

			PrepareToPopMainPanel();
		}

		private void SlideoutPanelTitleBar_MouseEnter(object sender, MouseEventArgs e)
		{
			if (Panel == null)
				return;

			PrepareToPopSlideoutPanel();
		}

		private void PrepareToExpandMainPanel()
		{
			if (Panel == null)
				return;

			if (mExpandMainPanelTimer == null)
			{
				mExpandMainPanelTimer = new DispatcherTimer();

				// The delay is read once, in milliseconds, from module resources when the timer is
				// first created.
				int delay = (int)Module.Resources["ExpandMainPanelOnMouseOverDelay"];
				mExpandMainPanelTimer.Interval = new TimeSpan(0, 0, 0, 0, delay);
				mExpandMainPanelTimer.Tick += ExpandMainPanelTimer_Tick;
			}

			mExpandMainPanelTimer.Start();
		}

		private void PrepareToPopMainPanel()
		{
			if (Panel == null)
				return;

			if (mPopMainPanelTimer == null)
			{
				mPopMainPanelTimer = new DispatcherTimer();

				int delay = (int)Module.Resources["PopMainPanelInHidePanelModeDelay"];
				mPopMainPanelTimer.Interval = new TimeSpan(0, 0, 0, 0, delay);
				mPopMainPanelTimer.Tick += PopMainPanelTimer_Tick;
			}

			mPopMainPanelTimer.Start();
		}

		private void PrepareToPopSlideoutPanel()
		{
			if (Panel == null)
				return;

			if (mPopSlideoutPanelTimer == null)
			{
				mPopSlideoutPanelTimer = new DispatcherTimer();

				int delay = (int)Module.Resources["PopSlideoutPanelInHidePanelModeDelay"];
				mPopSlideoutPanelTimer.Interval = new TimeSpan(0, 0, 0, 0, delay);
				mPopSlideoutPanelTimer.Tick += PopSlideoutPanelTimer_Tick;
			}

			mPopSlideoutPanelTimer.Start();
		}

		/// <summary>
		/// Runs repeatedly while started: expands while the cursor is inside, and collapses then
		/// stops once it has left. With the mouse captured the timer keeps ticking and retries the
		/// collapse.
		/// </summary>
		private void ExpandMainPanelTimer_Tick(object sender, EventArgs e)
		{
			if (IsCursorInside())
			{
				if (!Panel.IsExpanded)
					Panel.IsExpanded = true;
			}
			else
			{
				if (Panel.IsExpanded &&
					Win32.GetCapture() == IntPtr.Zero) // Windows won't allow dropdown being closed while it is in the capture mode
				{
					Panel.IsExpanded = false;

					if (mExpandMainPanelTimer != null)
						mExpandMainPanelTimer.Stop();
				}
			}
		}

		/// <summary>
		/// One-shot: after the delay the panel opens only if the cursor is still inside, and the
		/// timer stops either way.
		/// </summary>
		private void PopMainPanelTimer_Tick(object sender, EventArgs e)
		{
			if (IsCursorInside() && !Panel.IsOpen)
				Panel.IsOpen = true;

			if (mPopMainPanelTimer != null)
				mPopMainPanelTimer.Stop();
		}

		private void PopSlideoutPanelTimer_Tick(object sender, EventArgs e)
		{
			if (Panel == null)
				return;

			// Expands the slideout only if the loaded hide-mode title bar still contains the
			// cursor when the delay ends.
			if ((mSlideoutToggleButton != null) && (mSlideoutToggleButton.IsLoaded && RibbonUtil.Contains(mSlideoutToggleButton, RibbonUtil.GetCursorPosition())))
			{
				if (!Panel.IsExpanded)
					Panel.IsExpanded = true;
			}

			if (mPopSlideoutPanelTimer != null)
				mPopSlideoutPanelTimer.Stop();
		}

		private bool IsCursorInside()
		{
			// Tests the screen cursor position against this control's bounds.
			return RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition());
		}
		#endregion
	}
}
