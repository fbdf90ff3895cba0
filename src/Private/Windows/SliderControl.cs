/*
 * Turns horizontal mouse drags anywhere on a WPF slider into value changes. The first mouse move
 * with the left button down captures the mouse and records a baseline. Later moves turn pixel
 * deltas into a new value through tick snapping, sticky ticks or free scaling, then clamp it to
 * CurrentTrackMinimum..CurrentTrackMaximum. When the track ends have opposite signs,
 * SetProgressionRange limits that range to the half holding the value, and OnValueChanged calls it
 * again whenever the value reaches or crosses zero. Releasing the button ends the drag and raises
 * DragStop; a click without movement instead opens the inline text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Value is still kept within Minimum..Maximum by the base range control, but dragging also
    /// clamps it to the active track range, which can be narrower.
    /// </summary>
    [InternalUseOnly]
    public class SliderControl : System.Windows.Controls.Slider
    {
        #region Constant
        /// <summary>
        /// Net horizontal movement in pixels, summed with its sign, that must build up after
        /// capture before a drag may change Value, so a little jitter during a click leaves the
        /// value alone.
        /// </summary>
        private const double START_DRAG_INERTIA = 4.0;
        /// <summary>
        /// Total movement in pixels, summed as absolute values, needed since the last tick jump
        /// before another step is allowed; it is also the distance a sticky tick holds the value.
        /// </summary>
        private const double TICK_INERTIA = 4.0;
        /// <summary>
        /// Larger movement needed in follow-mouse snap mode to step off a value that sits at or
        /// beyond TrackMinimum or TrackMaximum.
        /// </summary>
        private const double OUT_OF_TRACK_RANGE_TICK_INERTIA = 20.0;
        /// <summary>
        /// Pixels per increment in the fixed-step drag mode; the delta is divided by it and
        /// truncated to an int, so with 1.0 a move of 0.6 pixel adds nothing and 3 pixels add three
        /// steps.
        /// </summary>
        private const double PIX_PER_INC = 1.0;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Both drag events bubble and are raised by OnDragStart and OnDragStop before the same
        /// args go to the ISliderControl, if any.
        /// </summary>
        public static readonly RoutedEvent DragStartEvent =
            EventManager.RegisterRoutedEvent("DragStart", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SliderControl));

        public static readonly RoutedEvent DragStopEvent =
            EventManager.RegisterRoutedEvent("DragStop", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SliderControl));

        /// <summary>
        /// Full range a drag may cover, 0 to 10 by default; when it spans zero only one sign half
        /// is active at a time through the CurrentTrack properties.
        /// </summary>
        public static readonly DependencyProperty TrackMaximumProperty =
            DependencyProperty.Register("TrackMaximum", typeof(double), typeof(SliderControl),
                new PropertyMetadata(10.0, OnTrackMaximumChanged));

        public static readonly DependencyProperty TrackMinimumProperty =
            DependencyProperty.Register("TrackMinimum", typeof(double), typeof(SliderControl),
                new PropertyMetadata(0.0, OnTrackMinimumChanged));
        
        /// <summary>
        /// Active drag range, set only inside this class: the whole track, or the half from
        /// TrackMinimum to 0 or from 0 to TrackMaximum. It stays at the double default of 0 until
        /// SetProgressionRange first runs.
        /// </summary>
        public static readonly DependencyProperty CurrentTrackMaximumProperty =
            DependencyProperty.Register("CurrentTrackMaximum", typeof(double), typeof(SliderControl),
                new PropertyMetadata());
        
        public static readonly DependencyProperty CurrentTrackMinimumProperty =
            DependencyProperty.Register("CurrentTrackMinimum", typeof(double), typeof(SliderControl),
                new PropertyMetadata());

        /// <summary>
        /// Step added per PIX_PER_INC pixels in the fixed-step mode when no modifier is held; Shift
        /// uses LargeChange and Control uses SmallChange instead.
        /// </summary>
        public static readonly DependencyProperty NormalChangeProperty =
            DependencyProperty.Register("NormalChange", typeof(double), typeof(SliderControl),
                new PropertyMetadata(0.5));

        /// <summary>
        /// Distance in value units at which a moving value is pulled onto the tick ahead; with
        /// whole-number ticks, 2.85 moving up lands on 3 because 2.85 + 0.2 &gt;= 3.
        /// </summary>
        public static readonly DependencyProperty StickValueProperty =
            DependencyProperty.Register("StickValue", typeof(double), typeof(SliderControl),
                new PropertyMetadata(0.2));

        /// <summary>
        /// Only read in the free drag mode; the snap-to-tick mode ignores it.
        /// </summary>
        public static readonly DependencyProperty IsTicksStickyProperty =
            DependencyProperty.Register("IsTicksSticky", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ShowProgressIndicatorProperty =
            DependencyProperty.Register("ShowProgressIndicator", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Written by SetProgressionRange: true for the half starting at zero or an all
        /// non-negative track, false for the negative half or an all non-positive track.
        /// </summary>
        public static readonly DependencyProperty IsValueInPositiveRangeProperty =
            DependencyProperty.Register("IsValueInPositiveRange", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));

        /// <summary>
        /// When true, the change is proportional to ActualWidth so a full-width drag covers the
        /// active range; when false, each pixel adds a fixed step or the value moves tick by tick.
        /// </summary>
        public static readonly DependencyProperty FollowMouseMovementProperty =
            DependencyProperty.Register("FollowMouseMovement", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(SliderControl),
                new PropertyMetadata(""));
        
        public static readonly DependencyProperty TextBox1VisibilityProperty =
            DependencyProperty.Register("TextBox1Visibility", typeof(Visibility), typeof(SliderControl),
                new PropertyMetadata(Visibility.Collapsed));
        
        /// <summary>
        /// NaN is the WPF value for automatic size, so by default the box sizes itself.
        /// </summary>
        public static readonly DependencyProperty TextBox1WidthProperty =
            DependencyProperty.Register("TextBox1Width", typeof(double), typeof(SliderControl),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty TextBox1EditableProperty =
            DependencyProperty.Register("TextBox1Editable", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));
        
        /// <summary>
        /// Binds two-way by default so a binding writes edits back; pressing Escape in the box
        /// copies this value back into the box.
        /// </summary>
        public static readonly DependencyProperty TextBox1TextProperty =
            DependencyProperty.Register("TextBox1Text", typeof(string), typeof(SliderControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion

        #region Members

        /// <summary>
        /// Template part named TextBox1; its handlers are attached in OnApplyTemplate only when the
        /// part is found.
        /// </summary>
        private System.Windows.Controls.TextBox mTextBox1 = null;
        /// <summary>
        /// Chosen on the first click without a drag and kept afterwards; each such click re-enables
        /// and focuses it.
        /// </summary>
        private System.Windows.Controls.TextBox mTextBoxToFocus = null;
        /// <summary>
        /// Last mouse position relative to this control; each move's delta is measured from it, and
        /// it is renewed at the end of every pressed move.
        /// </summary>
        private Point mPreviousMousePos;
        /// <summary>
        /// True from the first pressed move until the button is released or capture is lost; at
        /// release it tells a drag apart from a plain click.
        /// </summary>
        private bool mIsDraging;
        /// <summary>
        /// Value when the drag started, the base for follow-mouse snapping; it is moved to
        /// TrackMinimum or TrackMaximum when the value goes strictly past them.
        /// </summary>
        private double mValueBackup;
        /// <summary>
        /// Signed pixel sum collected before the drag becomes active, compared with
        /// START_DRAG_INERTIA by its absolute value.
        /// </summary>
        private double mCurrentMouseStartDragInertia;
        /// <summary>
        /// Absolute pixels moved since the last tick jump or sticky snap; it starts each drag at
        /// TICK_INERTIA so the first step is not delayed.
        /// </summary>
        private double mCurrentMouseTickInertia;
        /// <summary>
        /// Pixel sum for follow-mouse snapping in the half that reaches TrackMaximum, or across the
        /// whole track when it has a single sign.
        /// </summary>
        private double mMouseProgression1;

        /// <summary>
        /// Pixel sum for the negative half of a track that spans zero, scaled by -TrackMinimum over
        /// ActualWidth.
        /// </summary>
        private double mMouseProgression2;
        #endregion

        #region Static .ctor
        /// <summary>
        /// Sets the default style key to this type so WPF looks up a style keyed to SliderControl
        /// instead of the one for Slider.
        /// </summary>
        static SliderControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderControl),
                new FrameworkPropertyMetadata(typeof(SliderControl)));
        }
        #endregion

        #region Dependency Properties callback

        /// <summary>
        /// Moves the active maximum along only when it equalled the old TrackMaximum, meaning the
        /// active range reached the top of the track. With track -10..10 in the positive half,
        /// CurrentTrackMaximum is 10, so raising TrackMaximum to 20 sets it to 20 and recomputes
        /// the half.
        /// </summary>
        protected static void OnTrackMaximumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SliderControl control = obj as SliderControl;
            if (control.CurrentTrackMaximum == (double)eventArgs.OldValue)
            {
                control.CurrentTrackMaximum = (double)eventArgs.NewValue;
                control.SetProgressionRange(control.Value);
            }
        }

        /// <summary>
        /// Mirrors OnTrackMaximumChanged for the lower end: the active minimum moves only when it
        /// equalled the old TrackMinimum.
        /// </summary>
        protected static void OnTrackMinimumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SliderControl control = obj as SliderControl;
            if (control.CurrentTrackMinimum == (double)eventArgs.OldValue)
            {
                control.CurrentTrackMinimum = (double)eventArgs.NewValue;
                control.SetProgressionRange(control.Value);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Private setter: only SetProgressionRange and the track callbacks change the active
        /// range.
        /// </summary>
        [InternalUseOnly]
        public double CurrentTrackMaximum
        {
            get { return (double)GetValue(CurrentTrackMaximumProperty); }
            private set { SetValue(CurrentTrackMaximumProperty, value); }
        }
        
        [InternalUseOnly]
        public double CurrentTrackMinimum
        {
            get { return (double)GetValue(CurrentTrackMinimumProperty); }
            private set { SetValue(CurrentTrackMinimumProperty, value); }
        }
        
        [InternalUseOnly]
        public double TrackMaximum
        {
            get { return (double)GetValue(TrackMaximumProperty); }
            set { SetValue(TrackMaximumProperty, value); }
        }
        
        [InternalUseOnly]
        public double TrackMinimum
        {
            get { return (double)GetValue(TrackMinimumProperty); }
            set { SetValue(TrackMinimumProperty, value); }
        }
        
        [InternalUseOnly]
        public double NormalChange
        {
            get { return (double)GetValue(NormalChangeProperty); }
            set { SetValue(NormalChangeProperty, value); }
        }
        
        [InternalUseOnly]
        public double StickValue
        {
            get { return (double)GetValue(StickValueProperty); }
            set { SetValue(StickValueProperty, value); }
        }
        
        [InternalUseOnly]
        public bool IsTicksSticky
        {
            get { return (bool)GetValue(IsTicksStickyProperty); }
            set { SetValue(IsTicksStickyProperty, value); }
        }
        
        [InternalUseOnly]
        public bool ShowProgressIndicator
        {
            get { return (bool)GetValue(ShowProgressIndicatorProperty); }
            set { SetValue(ShowProgressIndicatorProperty, value); }
        }
        
        [InternalUseOnly]
        public bool IsValueInPositiveRange
        {
            get { return (bool)GetValue(IsValueInPositiveRangeProperty); }
            set { SetValue(IsValueInPositiveRangeProperty, value); }
        }
        
        [InternalUseOnly]
        public bool FollowMouseMovement
        {
            get { return (bool)GetValue(FollowMouseMovementProperty); }
            set { SetValue(FollowMouseMovementProperty, value); }
        }

        [InternalUseOnly]
        [Localizability(LocalizationCategory.Text)]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        
        [InternalUseOnly]
        public Visibility TextBox1Visibility
        {
            get { return (Visibility)GetValue(TextBox1VisibilityProperty); }
            set { SetValue(TextBox1VisibilityProperty, value); }
        }
        
        [InternalUseOnly]
        public double TextBox1Width
        {
            get { return (double)GetValue(TextBox1WidthProperty); }
            set { SetValue(TextBox1WidthProperty, value); }
        }
        
        [InternalUseOnly]
        public bool TextBox1Editable
        {
            get { return (bool)GetValue(TextBox1EditableProperty); }
            set { SetValue(TextBox1EditableProperty, value); }
        }
        
        [InternalUseOnly]
        public string TextBox1Text
        {
            get { return (string)GetValue(TextBox1TextProperty); }
            set { SetValue(TextBox1TextProperty, value); }
        }
        #endregion

        #region .ctor
        /// <summary>
        /// The handlers are attached as plain CLR events, so they do not run for routed mouse
        /// events already marked handled, such as moves over the text box.
        /// </summary>
        public SliderControl()
            : base()
        {
            this.MouseMove += new MouseEventHandler(OnMouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            this.LostMouseCapture += new MouseEventHandler(OnLostMouseCapture);
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }
        #endregion

        #region OnApplyTemplate
        /// <summary>
        /// Looks up the text box part each time a template is applied and wires the focus, key and
        /// mouse handlers that turn it into an inline editor.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mTextBox1 = Template.FindName("TextBox1", this) as System.Windows.Controls.TextBox;
            if (mTextBox1 != null)
            {
                mTextBox1.GotFocus += new RoutedEventHandler(OnTextBoxGotFocus);
                mTextBox1.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
                mTextBox1.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnTextBoxLostKeyboardFocus);
                mTextBox1.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
                mTextBox1.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
            }
        }
        #endregion

        #region Events
        [InternalUseOnly]
        public event RoutedEventHandler DragStart
        {
            add { AddHandler(DragStartEvent, value); }
            remove { RemoveHandler(DragStartEvent, value); }
        }
        
        [InternalUseOnly]
        public event RoutedEventHandler DragStop
        {
            add { AddHandler(DragStopEvent, value); }
            remove { RemoveHandler(DragStopEvent, value); }
        }
        #endregion

        #region Events handlers
        /// <summary>
        /// Sets the active range once loaded, since the CurrentTrack properties hold 0 until
        /// SetProgressionRange runs.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            SetProgressionRange(Value);
        }

        /// <summary>
        /// Ends a drag, or treats a release with no pressed move before it as a click that opens
        /// the inline editor.
        /// </summary>
        private void OnMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (mIsDraging == true)
            {
                // The flag is cleared before capture is released so the LostMouseCapture that may
                // follow does not raise DragStop a second time.
                mIsDraging = false;
                Mouse.Capture(null);
                // The wait cursor covers the DragStop handlers, which run synchronously, and the
                // arrow returns after them.
                Mouse.SetCursor(Cursors.Wait);
                OnDragStop();
                Mouse.SetCursor(Cursors.Arrow);
            }
            else
            {
                if (mTextBoxToFocus == null
                    && mTextBox1 != null
                    && mTextBox1.Focusable == true)
                {
                    // We show the TextBox
                    mTextBoxToFocus = mTextBox1;
                }

                if (mTextBoxToFocus != null)
                {
                    // The box disables itself whenever it loses focus, so it must be enabled again
                    // before it can take keyboard focus; SelectAll lets typing replace the whole
                    // value.
                    mTextBoxToFocus.IsEnabled = true;
                    Keyboard.Focus(mTextBoxToFocus);
                    mTextBoxToFocus.SelectAll();
                }
            }
        }

        /// <summary>
        /// Ends a drag when capture goes away while the button is still down; the flag is cleared
        /// first so a repeated LostMouseCapture does nothing.
        /// </summary>
        private void OnLostMouseCapture(Object sender, MouseEventArgs e)
        {
            if (mIsDraging == true)
            {
                mIsDraging = false;
                OnDragStop();
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Only the X coordinate counts; vertical movement never changes the value.
        /// </summary>
        private void OnMouseMove(Object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The first pressed move starts the drag: capture keeps moves outside the control
                // arriving here, every accumulator is reset, and the value is left unchanged on
                // this move.
                if (Mouse.Captured != this)
                {
                    OnDragStart();
                    mPreviousMousePos = Mouse.GetPosition(this);
                    Mouse.Capture(this);
                    mCurrentMouseStartDragInertia = 0;
                    // Primed to TICK_INERTIA so the first tick step or free move needs no extra
                    // distance.
                    mCurrentMouseTickInertia = TICK_INERTIA;
                    mIsDraging = true;
                    mValueBackup = Value;
                    mMouseProgression1 = 0;
                    mMouseProgression2 = 0;
                    return;
                }

                // Starts from the current Value; the branches below adjust it and it is clamped to
                // the active range at the end.
                Double newValue = Value;
                Double tmpMouseIncrement = Mouse.GetPosition(this).X - mPreviousMousePos.X;

                // Nothing changes until the signed sum reaches START_DRAG_INERTIA; until then the
                // else branch adds to it. With moves of +2 and +2 the sum reaches 4, so the third
                // move is the first that can change the value.
                if (tmpMouseIncrement != 0
                    && Math.Abs(mCurrentMouseStartDragInertia) >= START_DRAG_INERTIA)
                {
                    if (IsSnapToTickEnabled == true)
                    {
                        if (FollowMouseMovement == true)
                        {
                            Double tmpMouseValue;
                            
                            // Maps the pixel sums back to a target value from the drag's start
                            // value: track 0..10 over 200 pixels, mValueBackup 5 and
                            // mMouseProgression1 40 give 5 + 40 * 10 / 200 = 7. The sums used here
                            // do not yet include this move's delta.
                            if (TrackMinimum * TrackMaximum >= 0.0)
                            {
                                tmpMouseValue
                                    = mValueBackup +
                                        (mMouseProgression1 * ((CurrentTrackMaximum - CurrentTrackMinimum) / ActualWidth));
                            }
                            else
                            {
                                // For a track spanning zero each half has its own scale,
                                // TrackMaximum per width for positive pixels and -TrackMinimum per
                                // width for negative ones, so each half fills the full width.
                                tmpMouseValue
                                    = mValueBackup +
                                        (mMouseProgression1 * ((TrackMaximum - 0 ) / ActualWidth))
                                        + (mMouseProgression2 * ((0 - TrackMinimum ) / ActualWidth));
                            }

                            // Adds the delta to the sum of the active half: the first case is the
                            // range that reaches TrackMaximum, the second the negative half.
                            // Growth stops while the target is already past Maximum or Minimum and
                            // the mouse keeps pushing outward, so reversing direction responds at
                            // once.
                            if (CurrentTrackMaximum == TrackMaximum)
                            {
                                if (tmpMouseValue >= Maximum && tmpMouseIncrement > 0)
                                {
                                    // Do not change mMouseProgression1
                                }
                                else
                                {
                                    mMouseProgression1 += tmpMouseIncrement;
                                }
                            }
                            else if (CurrentTrackMinimum == TrackMinimum)
                            {
                                if (tmpMouseValue <= Minimum && tmpMouseIncrement < 0)
                                {
                                    // Do not change mMouseProgression2
                                }
                                else
                                {
                                    mMouseProgression2 += tmpMouseIncrement;
                                }
                            }

                            // Strictly inside the track the value jumps to the tick just past the
                            // target in the direction of motion: target 7 with whole-number ticks
                            // gives 8 moving right and 6 moving left.
                            if (newValue > TrackMinimum
                                && newValue < TrackMaximum)
                            {
                                if (tmpMouseIncrement > 0)
                                {
                                    Double tmpValue = GetNextTickValue(tmpMouseValue);
                                    if (newValue != tmpValue)
                                    {
                                        newValue = tmpValue;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                                else
                                {
                                    Double tmpValue = GetPreviousTickValue(tmpMouseValue);
                                    if (newValue != tmpValue)
                                    {
                                        newValue = tmpValue;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                            }
                            else
                            {
                                // At or past a track end the target is not used; only when
                                // strictly past it is the start value rebased to that end with
                                // both sums cleared. From there the value moves one tick per
                                // OUT_OF_TRACK_RANGE_TICK_INERTIA pixels.
                                if (newValue < TrackMinimum)
                                {
                                    mValueBackup = TrackMinimum;
                                    mMouseProgression1 = 0;
                                    mMouseProgression2 = 0;
                                }
                                else if (newValue > TrackMaximum)
                                {
                                    mValueBackup = TrackMaximum;
                                    mMouseProgression1 = 0;
                                    mMouseProgression2 = 0;
                                }

                                if (tmpMouseIncrement > 0)
                                {
                                    Double tmpValue = GetNextTickValue(newValue);
                                    if (mCurrentMouseTickInertia >= OUT_OF_TRACK_RANGE_TICK_INERTIA
                                        && newValue != tmpValue)
                                    {
                                        newValue = tmpValue;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                                else
                                {
                                    Double tmpValue = GetPreviousTickValue(newValue);
                                    if (mCurrentMouseTickInertia >= OUT_OF_TRACK_RANGE_TICK_INERTIA
                                        && newValue != tmpValue)
                                    {
                                        newValue = tmpValue;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without FollowMouseMovement the value moves one tick from its
                            // current value for every TICK_INERTIA pixels, whatever the control's
                            // width.
                            if (tmpMouseIncrement > 0)
                            {
                                Double tmpValue = GetNextTickValue(newValue);
                                if (mCurrentMouseTickInertia >= TICK_INERTIA
                                    && newValue != tmpValue)
                                {
                                    mCurrentMouseTickInertia = 0;
                                    newValue = tmpValue;
                                }
                            }
                            else
                            {
                                Double tmpValue = GetPreviousTickValue(newValue);
                                if (mCurrentMouseTickInertia >= TICK_INERTIA
                                    && newValue != tmpValue)
                                {
                                    mCurrentMouseTickInertia = 0;
                                    newValue = tmpValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Free mode runs only when TICK_INERTIA pixels have passed since the last
                        // sticky snap; before any snap the counter is already primed, so movement
                        // is continuous.
                        if (mCurrentMouseTickInertia >= TICK_INERTIA)
                        {
                            if (FollowMouseMovement == true)
                            {
                                // Modifiers are compared for equality, so only Shift alone (x5) or
                                // Control alone (x0.2) changes the factor and a combination keeps
                                // 1. Track 0..10 over 200 pixels: 3 pixels right adds 0.15, or
                                // 0.75 with Shift.
                                Double change = 1;
                                if (Keyboard.Modifiers == ModifierKeys.Shift)
                                {
                                    change = 5;
                                }
                                else if (Keyboard.Modifiers == ModifierKeys.Control)
                                {
                                    change = 0.2;
                                }
                                newValue += tmpMouseIncrement * ((CurrentTrackMaximum - CurrentTrackMinimum)
                                            / ActualWidth) * change;
                            }
                            else
                            {
                                // Fixed step per pixel: 3 pixels right with the default
                                // NormalChange of 0.5 adds 1.5.
                                Double change;
                                if (Keyboard.Modifiers == ModifierKeys.Shift)
                                {
                                    change = LargeChange;
                                }
                                else if (Keyboard.Modifiers == ModifierKeys.Control)
                                {
                                    change = SmallChange;
                                }
                                else
                                {
                                    change = NormalChange;
                                }

                                newValue += (int)(tmpMouseIncrement / PIX_PER_INC) * change;
                            }

                            // After a free move, a value within StickValue of the tick ahead is
                            // pulled onto it and the tick counter is cleared, so the next
                            // TICK_INERTIA pixels leave it there.
                            if (IsTicksSticky == true)
                            {
                                Double tmpNextTick = GetNextTickValue(newValue);
                                Double tmpPreviousTick = GetPreviousTickValue(newValue);

                                // Add the stick value
                                if (tmpMouseIncrement > 0)
                                {
                                    if (newValue + StickValue >= tmpNextTick)
                                    {
                                        newValue = tmpNextTick;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                                else
                                {
                                    if (newValue - StickValue <= tmpPreviousTick)
                                    {
                                        newValue = tmpPreviousTick;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    mCurrentMouseStartDragInertia += tmpMouseIncrement;
                }
                
                // Clamps to the active half, not the whole track. Landing on 0 at the end of a
                // half fires OnValueChanged, which switches halves; 0 always counts as positive in
                // SetProgressionRange.
                if (newValue > CurrentTrackMaximum)
                {
                    Value = CurrentTrackMaximum;
                }
                else if (newValue < CurrentTrackMinimum)
                {
                    Value = CurrentTrackMinimum;
                }
                else
                {
                    Value = newValue;
                }
                // Counted on every pressed move, even while the start distance builds, and added
                // after the checks so a snap on this move leaves the counter at this move's
                // distance.
                mCurrentMouseTickInertia += Math.Abs(tmpMouseIncrement);
                mPreviousMousePos = Mouse.GetPosition(this);
            }
        }

        /// <summary>
        /// Return moves focus to the slider, so the box loses keyboard focus and disables itself;
        /// marking it handled stops Return from reaching outer handlers. Escape restores the text
        /// from TextBox1Text.
        /// </summary>
        private void OnTextBoxKeyDown(Object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    this.Focus();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    ResetAndSelectText(sender);
                    break;
            }
        }

        /// <summary>
        /// Selecting everything on focus lets typed input replace the shown value.
        /// </summary>
        private void OnTextBoxGotFocus(Object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            tb.SelectAll();
        }

        /// <summary>
        /// Disabling on focus loss keeps the box from taking input until the next click enables it
        /// again in OnMouseLeftButtonUp.
        /// </summary>
        private void OnTextBoxLostFocus(Object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            tb.IsEnabled = false;
        }

        /// <summary>
        /// Also returns focus to the slider so keyboard input goes back to it after editing.
        /// </summary>
        private void OnTextBoxLostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            tb.IsEnabled = false;
            this.Focus();
        }

        /// <summary>
        /// Marking moves over the box handled stops the bubbling MouseMove from reaching this
        /// control's handler, so selecting text with the mouse does not start a drag.
        /// </summary>
        private void OnTextBoxMouseMove(Object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Recomputes the active half only when the value changes and the product of old and new
        /// values is at most zero. A move from 2 to -1 gives -2 and one from 0 to 3 gives 0, so
        /// both recompute; a move from 2 to 5 gives 10 and is skipped.
        /// </summary>
        protected override void OnValueChanged(Double oldValue, Double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (oldValue != newValue
                && oldValue * newValue <= 0)
            {
                SetProgressionRange(newValue);
            }
        }

        /// <summary>
        /// Raises the bubbling routed event first, then hands the same args to the ISliderControl
        /// from the DataContext when there is one.
        /// </summary>
        protected void OnDragStart()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            newEventArgs.RoutedEvent = DragStartEvent;
            RaiseEvent(newEventArgs);

            ISliderControl slider = GetISliderControl();

            if (slider == null)
            {
                return;
            }

            slider.OnDragStart(newEventArgs);
        }
        
        /// <summary>
        /// Same order as OnDragStart: routed event first, then the ISliderControl.
        /// </summary>
        protected void OnDragStop()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            newEventArgs.RoutedEvent = DragStopEvent;
            RaiseEvent(newEventArgs);

            ISliderControl slider = GetISliderControl();

            if (slider == null)
            {
                return;
            }

            slider.OnDragStop(newEventArgs);
        }
        #endregion

        #region Private methods

        private Double GetCloserTickValue(Double value)
        {
            Double closer = value < Minimum ? Minimum : value > Maximum ? Maximum : value;
            if (Ticks == null
                || Ticks.Count == 0)
            {
                Double mod = (closer - Minimum) % TickFrequency;
                if (mod != 0)
                {
                    if (mod < TickFrequency / 2.0)
                    {
                        closer = (int)((closer - Minimum) / TickFrequency) * TickFrequency + Minimum;
                    }
                    else
                    {
                        closer = (int)((closer - Minimum) / TickFrequency + 1) * TickFrequency + Minimum;
                    }
                }
            }
            else
            {
                Double closerVal = Maximum - Minimum;
                Double closerTick = closer;
                Double tmpDist = 0.0;
                for (Int32 i = 0; i < Ticks.Count; i++)
                {
                    tmpDist = Math.Abs(closer - Ticks[i]);
                    // We found the exact Tick value
                    if (tmpDist == 0)
                    {
                        closerVal = tmpDist;
                        closerTick = Ticks[i];
                        break;
                    }
                    if (tmpDist < closerVal)
                    {
                        closerVal = tmpDist;
                        closerTick = Ticks[i];
                    }
                }

                // Make sure that we don't take a too far away value
                if (Math.Abs(closer - Minimum) < closerVal)
                {
                    closerTick = Minimum;
                }
                if (Math.Abs(closer - Maximum) < closerVal)
                {
                    closerTick = Maximum;
                }

                closer = closerTick;
            }
            return closer;
        }

        /// <summary>
        /// Returns the first tick strictly above value. Without a Ticks list, ticks lie at Minimum
        /// plus multiples of TickFrequency: with Minimum 0 and frequency 0.5, value 1.2 gives
        /// (int)2.4 + 1 = 3 steps, so 1.5, and a value on a tick such as 1.5 gives 2.0.
        /// </summary>
        private Double GetNextTickValue(Double value)
        {
            Double next;
            if (Ticks == null
                || Ticks.Count == 0)
            {
                next = ((Int32)((value - Minimum) / TickFrequency) + 1) * TickFrequency + Minimum;
            }
            else
            {
                //Find the closer greater tick
                next = Maximum;
                // The smallest listed tick above value and below Maximum wins; Maximum is returned
                // when none qualify.
                for (Int32 i = 0; i < Ticks.Count; i++)
                {
                    if (Ticks[i] > value && Ticks[i] < next)
                    {
                        next = Ticks[i];
                    }
                }
            }
            return next;
        }

        /// <summary>
        /// Returns the first tick strictly below value. With Minimum 0 and frequency 0.5, value 1.2
        /// leaves remainder 0.2 and truncates to 1.0, while value 1.0 leaves remainder 0 and steps
        /// down to 0.5.
        /// </summary>
        private Double GetPreviousTickValue(Double value)
        {
            Double previous;
            if (Ticks == null
                || Ticks.Count == 0)
            {
                Double step = (value - Minimum) % TickFrequency;
                if (step == 0)
                {
                    previous = ((Int32)((value - Minimum) / TickFrequency) - 1) * TickFrequency + Minimum;
                }
                else
                {
                    previous = ((Int32)((value - Minimum) / TickFrequency)) * TickFrequency + Minimum;
                }
            }
            else
            {
                //Find the closer smaller tick
                previous = Minimum;
                // The largest listed tick below value and above Minimum wins; Minimum is returned
                // when none qualify.
                for (Int32 i = 0; i < Ticks.Count; i++)
                {
                    if (Ticks[i] < value && Ticks[i] > previous)
                    {
                        previous = Ticks[i];
                    }
                }
            }
            return previous;
        }

        /// <summary>
        /// Opposite-sign ends (a product below zero) split the track at zero: with track -10..10,
        /// value 3 gives 0..10 and value -2 gives -10..0. A track with a zero end, such as 0..10,
        /// has a product of 0 and is used whole.
        /// </summary>
        private void SetProgressionRange(Double value)
        {
            if (TrackMinimum * TrackMaximum < 0)
            {
                if (value >= 0)
                {
                    CurrentTrackMinimum = 0.0;
                    CurrentTrackMaximum = TrackMaximum;
                    IsValueInPositiveRange = true;
                }
                else
                {
                    CurrentTrackMinimum = TrackMinimum;
                    CurrentTrackMaximum = 0.0;
                    IsValueInPositiveRange = false;
                }
            }
            else
            {
                if (TrackMinimum >= 0.0)
                {
                    CurrentTrackMinimum = TrackMinimum;
                    CurrentTrackMaximum = TrackMaximum;
                    IsValueInPositiveRange = true;
                }
                else if (TrackMaximum <= 0.0)
                {
                    CurrentTrackMinimum = TrackMinimum;
                    CurrentTrackMaximum = TrackMaximum;
                    IsValueInPositiveRange = false;
                }
            }
        }

        /// <summary>
        /// Replaces the typed text with the TextBox1Text property value, dropping the edit, and
        /// selects it for retyping; only mTextBox1 is restored.
        /// </summary>
        private void ResetAndSelectText(Object sender)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            if (mTextBox1 == tb)
            {
                tb.Text = TextBox1Text;
            }
            tb.SelectAll();
        }

        /// <summary>
        /// Returns the DataContext only when it is a RibbonItem that also implements
        /// ISliderControl; otherwise null, and the drag notifications end with the routed events.
        /// </summary>
        private ISliderControl GetISliderControl()
        {
            RibbonItem callbackItem = DataContext as RibbonItem;

            if (callbackItem == null)
            {
                return null;
            }

            return callbackItem as ISliderControl;
        }
        #endregion
    }
}
