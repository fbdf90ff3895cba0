/*
 * Two WPF controls for ribbon editing: a panel preview that keeps its items from reacting to input
 * and turns a left click into a selection, and a chromeless floating window that can be dragged,
 * expands on hover and appears without taking activation. In the preview control, OnApplyTemplate
 * attaches Preview handlers to the template's items part, so keyboard and mouse input stops there
 * before it reaches child items. A left click sets SelectedItem, and the property callback then
 * updates the items' editing flags, the adorner layer and SelectedItemChanged. In FloatingFrame,
 * template parts feed a drag state machine that shares the press point and a dragging flag with
 * the hover timer. ShowWindow installs a thread hook that refuses the next activation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.Windows;
using Autodesk.Private.Windows;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Controls;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// Internal util control for preview purpose.
    /// </summary>
    [InternalUseOnly]
    public class RibbonPanelPreviewControl : System.Windows.Controls.Control, ICommandTarget
    {
        #region Events

        /// <summary>
        /// Explicit backing delegate so OnSelectedItemChanged can raise the event directly; it is
        /// null while there are no subscribers.
        /// </summary>
        private EventHandler<RibbonItemSelectionChangedEventArgs> mSelectedItemChanged;
        [InternalUseOnly]
        public event EventHandler<RibbonItemSelectionChangedEventArgs> SelectedItemChanged
        {
            add
            {
                mSelectedItemChanged += value;
            }
            remove
            {
                mSelectedItemChanged -= value;
            }
        }
        #endregion //Events

        #region Member Variables

        [InternalUseOnly]
        public static readonly DependencyProperty SelectedItemProperty;
        [InternalUseOnly]
        public static readonly DependencyProperty SourceProperty;

        /// <summary>
        /// Taken from the items part in OnApplyTemplate; stays null if that part is missing or has
        /// no adorner layer above it, and every use checks for that.
        /// </summary>
        AdornerLayer mAdornerLayer;
        #endregion


        #region Constructor
        [InternalUseOnly]
        public RibbonPanelPreviewControl()
            : base()
        {
            // The indexer result is cast directly, so the resource must be a Brush or absent.
            Background = (Brush)ComponentManager.Resources["RibbonPanelBackgroundBrush"];
            RibbonItemStyle.SetIsPreviewing(this, true);
            RibbonItemStyle.Apply(this, "RibbonItemStyle");
        }

        #endregion //Constructor

        #region Public Methods

        #endregion //Public Methods

        #region Public Properties

        [InternalUseOnly]
        [DefaultValue(null)]
        public RibbonPanelSource Source
        {
            get
            {
                return (RibbonPanelSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }


        [DefaultValue(null)]
        [InternalUseOnly]
        public RibbonItem SelectedItem
        {
            get
            {
                return (RibbonItem)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }


        [PrivateUseOnly]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // find the template parts

            if (Template == null)
            {
                return;
            }

            // If the part is absent, no handlers are attached and the preview's items receive
            // input normally.
            FrameworkElement element = Template.FindName("PART_RibbonItemsControl", this) as FrameworkElement;

            if (element != null)
            {
                //hide the whole thing + intercept any input
               mAdornerLayer = AdornerLayer.GetAdornerLayer(element);

                // Preview events tunnel from the part down to the items, so marking them handled
                // here keeps the items from ever seeing them.
                element.PreviewMouseLeftButtonDown += 
                    new System.Windows.Input.MouseButtonEventHandler(ItemsControl_PreviewMouseLeftButtonDown); 
                // child element will never get this event
                element.PreviewMouseRightButtonDown += 
                    new System.Windows.Input.MouseButtonEventHandler(ItemsControl_PreviewMouseRightButtonDown); 
                // child element will never get this event
                element.PreviewMouseRightButtonUp += 
                    new System.Windows.Input.MouseButtonEventHandler(ItemsControl_PreviewMouseRightButtonUp); 
                // child element will never get this event
                element.PreviewKeyDown += 
                    new System.Windows.Input.KeyEventHandler(ItemsControl_PreviewKeyDown); 
                // child element will never get this event
                 element.PreviewKeyUp += 
                    new System.Windows.Input.KeyEventHandler(ItemsControl_PreviewKeyUp); 
                // child element will never get this event
               
            }

            
        }

        /// <summary>
        /// Swallows right presses over the control only once a Source is set, so an empty preview
        /// passes them through.
        /// </summary>
        void ItemsControl_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            //do a hit test
            HitTestResult result = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (result != null)
            {
                e.Handled = true;
            }
        }

        void ItemsControl_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            //do a hit test
            HitTestResult result = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            if (result != null)
            {
                e.Handled = true;
            }

        }
        /// <summary>
        /// Every key press is consumed unconditionally, so no item in the preview can be driven
        /// from the keyboard.
        /// </summary>
        void ItemsControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }

        void ItemsControl_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Turns a left click into a selection: hit-test the control, map the visual hit to a
        /// RibbonItem, then store it in SelectedItem, whose callback does the rest.
        /// </summary>
        void ItemsControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            //do a hit test
            HitTestResult result = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            // A null result means the click hit nothing visible, and the event passes through
            // untouched.
            if (result != null)
            {

                FrameworkElement element = result.VisualHit as FrameworkElement;
                // Visuals drawn by a DrawingVisual are not FrameworkElements, so the hit is
                // redirected to its parent to find a data context.
                if(element == null && result.VisualHit is DrawingVisual)
                {
                    var dv = result.VisualHit as DrawingVisual;
                    if(dv != null)
                        element = dv.Parent as FrameworkElement;
                }
                // The ancestor's DataContext is preferred; otherwise the element's own context is
                // used, and a context that is not a RibbonItem sets SelectedItem to null, clearing
                // the previous selection.
                if (element != null)
                {
                    // the hit object may be the control's content - try to find the RCI ancestor
                    RibbonItemControl ancestor = 
                        RibbonUtil.GetAncestor(element, typeof(RibbonItemControl)) as RibbonItemControl;

                    //okay - we have the RCI, we are good to go
                    if(ancestor != null)
                        SelectedItem = ancestor.DataContext as RibbonItem;
                    else
                        SelectedItem = element.DataContext as RibbonItem;

                }

                // This reads SelectedItem after any assignment, so when no element was resolved an
                // earlier selection still marks the click handled.
                if (SelectedItem != null)
                {
                    // Only handle the event if we found a valid ribbon item
                    e.Handled = true;
                }

            }
        }


        #endregion //Public Properties

        #region Protected Methods
        #endregion //Protected Methods

        #region Private Methods

        /// <summary>
        /// Registers both properties; only SelectedItem gets a change callback, which is where all
        /// selection side effects live.
        /// </summary>
        static RibbonPanelPreviewControl()
        {
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(RibbonItem),
                typeof(RibbonPanelPreviewControl), new FrameworkPropertyMetadata(null, 
                    FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnSelectedItemChanged)));

            // Changing Source triggers a new measure of this control and of its parent, because a
            // different panel can have a different size.
            SourceProperty = DependencyProperty.Register("Source", typeof(RibbonPanelSource),
                typeof(RibbonPanelPreviewControl), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelPreviewControl), 
                new FrameworkPropertyMetadata(typeof(RibbonPanelPreviewControl)));

            InternalCommands.RegisterGenericCommandTarget(typeof(RibbonPanelPreviewControl));

        }

        /// <summary>
        /// Static entry point required by the property metadata; it forwards to the instance method
        /// on the control whose value changed.
        /// </summary>
        static void OnSelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RibbonPanelPreviewControl panel = obj as RibbonPanelPreviewControl;

            panel.OnSelectedItemChanged(args);
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so selecting the item that is already
        /// selected raises nothing.
        /// </summary>
        private void OnSelectedItemChanged(DependencyPropertyChangedEventArgs args)
        {
            RibbonItem oldItem = args.OldValue as RibbonItem;
            RibbonItem newItem = args.NewValue as RibbonItem;

            // The old item's flag is cleared before the new one is set, so at most one item in
            // this preview is flagged for editing at a time.
            if (oldItem != null)
            {
                oldItem.IsSelectedForEditing = false;
            }

            if (newItem != null)
            {
                newItem.IsSelectedForEditing = true;
            }

            // Refreshes adorners on the items part so any decoration tied to the editing flag
            // follows the new selection.
            if (mAdornerLayer != null)
            {
                mAdornerLayer.Update();
            }

            // Raised last, after both flags are updated, so handlers see the final state; for
            // example, clicking B while A is selected sends old A and new B.
            if (mSelectedItemChanged != null)
            {
                mSelectedItemChanged(this, new RibbonItemSelectionChangedEventArgs(oldItem, newItem));
            }
        }

        #region ICommandTarget Members

        /// <summary>
        /// Provides no command handler of its own.
        /// </summary>
        ICommand ICommandTarget.CommandHandlerInternal
        {
            get { return null; }
        }

        /// <summary>
        /// Pre-execution notifications are forwarded unchanged to ComponentManager.
        /// </summary>
        void ICommandTarget.OnPreviewExecute(object param)
        {
            ComponentManager.OnPreviewExecute(param);
        }

        #endregion



        #endregion //Private Methods
    }


    /// <summary>
    /// Base class for creating floating windows
    /// </summary>
    [InternalUseOnly]
    public class FloatingFrame: Window, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Property changed event notification; triggered when any known property changes
        /// </summary>
        [PrivateUseOnly]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Member Variables

        /// <summary>
        /// Indicates mose is over the frame
        /// </summary>
        internal static readonly DependencyProperty IsMouseInsideProperty;

        /// <summary>
        /// Created once in the static constructor and bound at class level, so every FloatingFrame
        /// routes it to its own OnFrameButtonCommand.
        /// </summary>
        private static readonly RoutedCommand mFrameButtonCommand;

        /// <summary>
        /// Press position relative to the window; (0,0) is the sentinel for no drag in progress,
        /// which ResetLButtonDownPoint restores.
        /// </summary>
        Point mLButtonDownPoint = new Point(0, 0);

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable; otherwise the
        /// garbage collector could collect it while the hook is still installed.
        /// </summary>
        NativeMethods.HookProc mHookFunction;
        /// <summary>
        /// Non-zero only between ShowWindow and the first activation, Dispose or finalization; each
        /// of these zeroes it after unhooking.
        /// </summary>
        IntPtr mHookHandle = IntPtr.Zero;

        RibbonCommandItemCollection mFrameButtons = new RibbonCommandItemCollection();

        private DispatcherTimer mMouseHoverTimer;
        private bool mbExpandOnMouseOver;
        /// <summary>
        /// Tracks whether Expand has run, so Expand and Contract are each called once per hover
        /// rather than on every tick.
        /// </summary>
        private bool mbExpanded = false;
        /// <summary>
        /// True only while a drag step runs; it blocks re-entrant drags and keeps IsMouseInside set
        /// if the move makes the mouse leave.
        /// </summary>
        private bool mbDraggingOrMoving = false;
        #endregion

        #region Constructors
        [InternalUseOnly]
        public FloatingFrame()
            : base()
        {
            // With no chrome and sizing to content, the window's size comes entirely from its
            // template.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = System.Windows.WindowStyle.None;

            mHookFunction = HookCallback;
        }
        #endregion
        #region Destructors
        #region IDisposable Members

        [PrivateUseOnly]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The hook is an unmanaged resource, so the finalizer also removes it when Dispose was
        /// never called.
        /// </summary>
        ~FloatingFrame()
        {
            Dispose(false);
        }

        [PrivateUseOnly]
        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the handle afterwards makes repeated Dispose calls do nothing.
            if (mHookHandle != IntPtr.Zero)
            {
                int result = NativeMethods.UnhookWindowsHookEx(mHookHandle);
                RibbonUtil.UnreferencedParameter(result);
                mHookHandle = IntPtr.Zero;
            }

        }
        #endregion
        #endregion
        #region Interface

        [InternalUseOnly]
        public RibbonCommandItemCollection FrameButtons
        {
            get { return mFrameButtons; }
        }

        [DefaultValue(false)]
        [InternalUseOnly]
        public bool ExpandOnMouseOver
        {
            get
            {
                return mbExpandOnMouseOver;
            }
            set
            {
                mbExpandOnMouseOver = value;
                // Turning the option on starts the timer only when the cursor is already inside;
                // otherwise OnMouseEnter starts it later. Turning it off stops the timer, but an
                // expanded frame is not contracted here.
                if (mbExpandOnMouseOver &&
                    RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition()))
                {
                    StartMouseHoverTimer();

                }
                else if (!mbExpandOnMouseOver)
                {
                    StopMouseHoverTimer();
                }
            }
        }

        [PrivateUseOnly]
        public static RoutedCommand FrameButtonCommand
        {
            get 
            {
                return mFrameButtonCommand; 
            }
        }
        #endregion Interface

        #region Properties
        /// <summary>
        /// Set by mouse enter and leave; it is a dependency property that affects measure, so the
        /// template can bind to it and resize.
        /// </summary>
        internal bool IsMouseInside
        {
            get
            {
                return (bool)GetValue(IsMouseInsideProperty);
            }
            set
            {
                SetValue(IsMouseInsideProperty, value);
            }
        }
        #endregion Properties

        #region Protected Methods

        static FloatingFrame()
        {
            // App will locate style by type name in the "Themes\\generic.xaml"
            
            IsMouseInsideProperty = DependencyProperty.Register("IsMouseInside",
                typeof(bool), typeof(FloatingFrame), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(FloatingFrame),
                new FrameworkPropertyMetadata(typeof(FloatingFrame)));

            // Binding at class level means every instance handles the command without per-instance
            // registration.
            mFrameButtonCommand = new RoutedCommand("FrameButtonCommand", typeof(RibbonPanelFrame));
            CommandManager.RegisterClassCommandBinding(typeof(FloatingFrame), new CommandBinding(mFrameButtonCommand, OnFrameButtonCommand));

        }

        /// <summary>
        /// Unwraps the routed event and passes only the command parameter to the virtual instance
        /// handler.
        /// </summary>
        private static void OnFrameButtonCommand(object sender, ExecutedRoutedEventArgs args)
        {
            var f = sender as FloatingFrame;
            f.OnFrameButtonCommand(args.Parameter);
        }

        [InternalUseOnly]
        protected virtual void OnFrameButtonCommand(object parameter)
        {
        }

        /// <summary>
        /// Return true when the override carries out the drag itself; false makes
        /// DragSource_PreviewMouseMove move the window by the mouse offset.
        /// </summary>
        [InternalUseOnly]
        protected virtual bool BeginDrag(Point startPt)
        {
            return false;
        }

        /// <summary>
        /// Hover hooks; by default they do nothing, and MouseHoverTimer_Tick calls them at most
        /// once per enter and leave cycle.
        /// </summary>
        protected virtual void Expand() { }
        protected virtual void Contract() { }

        /// <summary>
        /// Showing a window that is already visible does nothing, so the hook is not installed
        /// again.
        /// </summary>
        [InternalUseOnly]
        public void ShowWindow()
        {
            if (Visibility == Visibility.Visible)
            {
                return;
            }
            // The hook is installed before the window becomes visible so that the activation
            // caused by showing it is caught; it covers only the current thread.
            if (mHookHandle == IntPtr.Zero)
            {
                mHookHandle = NativeMethods.SetWindowsHookEx(NativeMethods.HookType.WH_CBT,
                mHookFunction, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
            }
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Re-wires drag handling whenever the template is applied; parts that are missing are
        /// skipped silently.
        /// </summary>
        [PrivateUseOnly]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Add draggable panel's mouse event handlers
            AddDragSource("mGripperPanelBorder");
            AddDragSource("mDraggablePanel");
        }

        /// <summary>
        /// The native handle exists only after the source is initialized, so the style change must
        /// happen here instead of in the constructor.
        /// </summary>
        [PrivateUseOnly]
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // add the popup bit to the window style
            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr hWnd = helper.Handle;

            IntPtr pOldStyles = NativeMethods.GetWindowLongPtr(hWnd, -16);
            // Reads the current value at the same index and ORs in int.MinValue, which sets only
            // the top bit and keeps every other bit.
            IntPtr pResult = NativeMethods.SetWindowLongPtr(hWnd, -16, (IntPtr)(pOldStyles.ToInt32() | int.MinValue));
            RibbonUtil.UnreferencedParameter(pResult);
        }
        
        /// <summary>
        /// Handle DragSource mouse down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Save mouse position of down
            mLButtonDownPoint = e.GetPosition(this);
            // Set global capture
            Mouse.Capture(sender as IInputElement);
        }

        /// <summary>
        /// Clearing the press point ends the drag even if the button is released over another
        /// element.
        /// </summary>
        void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetLButtonDownPoint();
            Mouse.Capture(sender as IInputElement, CaptureMode.None);
        }

        /// <summary>
        /// Starts a drag once the pointer has moved past the system threshold while the button is
        /// held and a press point is recorded.
        /// </summary>
        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed&&!mbDraggingOrMoving)
            {
                // prevent drag when open menu item 
                if (mLButtonDownPoint.X > 0 || mLButtonDownPoint.Y > 0)
                {
                    Point mouseMovePoint = e.GetPosition(this);

                    double dX = Math.Abs(mouseMovePoint.X - mLButtonDownPoint.X);
                    double dY = Math.Abs(mouseMovePoint.Y - mLButtonDownPoint.Y);

                    // For example, pressing at (10,10) and moving to (16,11) gives dX 6; with a
                    // threshold of 4, that starts a drag.
                    if (dX > SystemParameters.MinimumHorizontalDragDistance ||
                        dY > SystemParameters.MinimumVerticalDragDistance)
                    {
                        mbDraggingOrMoving = true;

                        // While BeginDrag runs the flag is set, so nested move events cannot start
                        // a second drag.
                        bool bAsynchronous = BeginDrag(mLButtonDownPoint);

                        // An override that took over the drag gets the press point cleared, so
                        // later moves do not start another drag.
                        if (bAsynchronous)
                        {
                            ResetLButtonDownPoint();
                        }
                        else 
                        {
                            // The window is moved by the offset from the press point; for example,
                            // a press at (10,10) and a pointer at (25,12) move Left by 15 and Top
                            // by 2.
                            Point newPos = e.GetPosition(this);

                            double dMoveX = newPos.X - mLButtonDownPoint.X;
                            double dMoveY = newPos.Y - mLButtonDownPoint.Y;

                            if (dMoveX != 0 || dMoveY != 0)
                            {
                                //a little cheezy, especially if the user is a bit into it
                                this.Left += dMoveX;
                                this.Top += dMoveY;
                            }
                        }
                        // The press point is kept after a manual move, so each further move past
                        // the threshold moves the window again.
                        mbDraggingOrMoving = false;
                    }
                }
            }
        }

        /// <summary>
        /// When hover expansion is enabled, the timer started here decides on each tick whether to
        /// expand.
        /// </summary>
        [PrivateUseOnly]
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            IsMouseInside = true;

            if (mbExpandOnMouseOver)
            {
                StartMouseHoverTimer();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
                // During a drag step the leave is ignored, so a window move that briefly takes the
                // cursor outside does not clear IsMouseInside.
                if (!mbDraggingOrMoving)
                {
                    IsMouseInside = false;
                }

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The timer is created lazily on first use and reused after that; the delay is read only
        /// once, at creation.
        /// </summary>
        private void StartMouseHoverTimer()
        {
            if (mMouseHoverTimer == null)
            {
                mMouseHoverTimer = new System.Windows.Threading.DispatcherTimer();

                // The resource must be a boxed int, and it is used as a delay in milliseconds.
                int expandTimerInterval = (int)ComponentManager.Resources["ExpandMainPanelOnMouseOverDelay"];

          
                // The arguments are days, hours, minutes, seconds and milliseconds, so a value of
                // 500 gives a half-second delay.
                mMouseHoverTimer.Interval = new TimeSpan(0,0,0,0,expandTimerInterval);
                mMouseHoverTimer.Tick += new EventHandler(MouseHoverTimer_Tick);
            }

            mMouseHoverTimer.Start();
        }

        private void StopMouseHoverTimer()
        {
            if (mMouseHoverTimer != null)
            {
                mMouseHoverTimer.Stop();
            }
        }

        /// <summary>
        /// Keeps ticking while the cursor is inside, which is how it later notices that the cursor
        /// has left.
        /// </summary>
        private void MouseHoverTimer_Tick(object sender, EventArgs e)
        {
            // The position is tested against the window bounds instead of relying on mouse events,
            // which can be missed while the mouse is captured.
            if (RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition()))
            {
                //Lock Expanded State
                if (!mbExpanded)
                {
                    mbExpanded = true;
                    Expand();
                }
            }
            else if (NativeMethods.GetCapture() == IntPtr.Zero)
            {
                //stop timer
                StopMouseHoverTimer();

                // Contraction waits until no window on this thread holds the mouse capture, so the
                // frame stays expanded while a drag or menu holds the mouse.
                if (mbExpanded)
                {
                    Contract();
                    mbExpanded = false;
                }
            }
        }


        /// <summary>
        /// Restores the (0,0) sentinel that DragSource_PreviewMouseMove treats as no press.
        /// </summary>
        private void ResetLButtonDownPoint()
        {
            mLButtonDownPoint.X = mLButtonDownPoint.Y = 0;
        }

        /// <summary>
        /// Looks up a named part in the current template and wires the three drag handlers to it;
        /// re-applying the template wires the new parts.
        /// </summary>
        private void AddDragSource(string sName)
        {
            ControlTemplate currentControlTemplate = this.Template;

            if (currentControlTemplate == null)
            {
                return;
            }
            // Name the grippers and draggable panels so that we can find them to mirror existing functions.
            FrameworkElement element = currentControlTemplate.FindName(sName, this) as FrameworkElement;

            if (element == null)
            {
                return;
            }

            // The handlers are Preview events, so the drag logic sees the mouse before child
            // elements inside the part do.
            element.PreviewMouseLeftButtonDown +=
                new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
            element.PreviewMouseLeftButtonUp +=
                new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonUp);
            element.PreviewMouseMove +=
               new MouseEventHandler(DragSource_PreviewMouseMove);
        }

        /// <summary>
        /// Look for CBT message and block the window activation
        /// </summary>
        /// <param name="code"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private IntPtr HookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            int result = 0;
            switch (code)
            {
                // Only the first activation after ShowWindow is blocked: the hook removes itself
                // and clears the handle before returning.
                case NativeMethods.HCBT_ACTIVATE:
                    result = NativeMethods.UnhookWindowsHookEx(mHookHandle);
                    RibbonUtil.UnreferencedParameter(result);
                    mHookHandle = IntPtr.Zero;
                    // A non-zero return from a CBT hook prevents the activation.
                    return (IntPtr)1;
                default:
                    break;
            }
            // All other codes are passed to the next hook unchanged.
            return NativeMethods.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        #region property changed notification

        /// <summary>
        /// Notify that the property value has changed
        /// </summary>
        /// <param name="info"></param>
        protected void NotifyPropertyChanged(string info)
        {
            // Raising does nothing when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #endregion Methods
    }
}
