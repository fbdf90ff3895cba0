using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    /// <summary>
    /// This class represents a Slider Control.
    /// </summary>
    public class SliderControl : Slider
    {
        #region Private Const fields
        private const double START_DRAG_INERTIA = 4;
        private const double TICK_INERTIA = 4;
        private const double OUT_OF_TRACK_RANGE_TICK_INERTIA = 20;
        private const double PIX_PER_INC = 1;
        #endregion

        #region Public static fields

        /// <summary>
        /// Routed event that happens when user start dragging slider thumb.
        /// </summary>
        public static RoutedEvent DragStartEvent;
    
        /// <summary>
        /// Routed event that happens when user stop dragging slider thumb.
        /// </summary>
        public static RoutedEvent DragStopEvent;
    
        /// <summary>
        /// Identifies the TrackMaximum dependency property.
        /// </summary>
        public static DependencyProperty TrackMaximumProperty;
    
        /// <summary>
        /// Identifies the TrackMinimum dependency property.
        /// </summary>
        public static DependencyProperty TrackMinimumProperty;
    
        /// <summary>
        /// Identifies the CurrentTrackMaximumProperty dependency property.
        /// </summary>
        public static DependencyProperty CurrentTrackMaximumProperty;

        /// <summary>
        /// Identifies the CurrentTrackMinimumProperty dependency property.
        /// </summary>
        public static DependencyProperty CurrentTrackMinimumProperty;

        /// <summary>
        /// Identifies the NormalChange dependency property.
        /// </summary>
        public static DependencyProperty NormalChangeProperty;
    
        /// <summary>
        /// Identifies the StickValue dependency property.
        /// </summary>
        public static DependencyProperty StickValueProperty;
    
        /// <summary>
        /// Identifies the IsTicksSticky dependency property.
        /// </summary>
        public static DependencyProperty IsTicksStickyProperty;
    
        /// <summary>
        /// Identifies the IsProgressIndicator dependency property.
        /// </summary>
        public static DependencyProperty ShowProgressIndicatorProperty;
    
        /// <summary>
        /// Identifies the IsValueInPositiveRange dependency property.
        /// </summary>
        public static DependencyProperty IsValueInPositiveRangeProperty;
    
        /// <summary>
        /// Identifies the FollowMouseMovement dependency property.
        /// </summary>
        public static DependencyProperty FollowMouseMovementProperty;
    
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static DependencyProperty TitleProperty;
    
        /// <summary>
        /// Identifies the TextBox1Visibility dependency property.
        /// </summary>
        public static DependencyProperty TextBox1VisibilityProperty;

        /// <summary>
        /// Identifies the TextBox2Visibility dependency property.
        /// </summary>
        public static DependencyProperty TextBox2VisibilityProperty;

        /// <summary>
        /// Identifies the TextBox1Width dependency property.
        /// </summary>
        public static DependencyProperty TextBox1WidthProperty;

        /// <summary>
        /// Identifies the TextBox2Width dependency property.
        /// </summary>
        public static DependencyProperty TextBox2WidthProperty;

        /// <summary>
        /// Identifies the TextBox1Editable dependency property.
        /// </summary>
        public static DependencyProperty TextBox1EditableProperty;

        /// <summary>
        /// Identifies the TextBox2Editable dependency property.
        /// </summary>
        public static DependencyProperty TextBox2EditableProperty;

         /// <summary>
        /// Identifies the TextBox1Text dependency property.
        /// </summary>
        public static DependencyProperty TextBox1TextProperty;

        /// <summary>
        /// Identifies the TextBox2Text dependency property.
        /// </summary>
        public static DependencyProperty TextBox2TextProperty;

        #endregion

        #region Public static properties
        public static readonly DependencyProperty RibbonItemProperty =
            DependencyProperty.Register("RibbonItem", typeof(RibbonItem), typeof(SliderControl),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.Inherits
                )
            );
        #endregion

        #region Private fields
        private TextBox mTextBox1;
        private TextBox mTextBox2;
        private TextBox mTextBoxToFocus;

        private Point mPreviousMousePos;
        private bool mIsDraging;
        private double mValueBackup;

        private double mCurrentMouseStartDragInertia;
        private double mCurrentMouseTickInertia;

        private double mMouseProgression1;
        private double mMouseProgression2;
        #endregion

        #region Constructors

        static SliderControl()
        {
            TrackMaximumProperty = DependencyProperty.Register("TrackMaximum", typeof(double), typeof(SliderControl), 
                new PropertyMetadata(10.0, new PropertyChangedCallback(OnTrackMaximumChanged)));

            TrackMinimumProperty = DependencyProperty.Register("TrackMinimum", typeof(double), typeof(SliderControl), 
                new PropertyMetadata(0.0, new PropertyChangedCallback(OnTrackMinimumChanged)));

            CurrentTrackMaximumProperty = DependencyProperty.Register("CurrentTrackMaximum", typeof(double), typeof(SliderControl),
                new PropertyMetadata());

            CurrentTrackMinimumProperty = DependencyProperty.Register("CurrentTrackMinimum", typeof(double), typeof(SliderControl),
                new PropertyMetadata());

            NormalChangeProperty = DependencyProperty.Register("NormalChange", typeof(double), typeof(SliderControl), new PropertyMetadata(0.5));

            StickValueProperty = DependencyProperty.Register("StickValue", typeof(double), typeof(SliderControl), new PropertyMetadata(0.2));

            IsTicksStickyProperty = DependencyProperty.Register("IsTicksSticky", typeof(bool), typeof(SliderControl), new PropertyMetadata(false));

            ShowProgressIndicatorProperty = DependencyProperty.Register("ShowProgressIndicator", typeof(bool), typeof(SliderControl), 
                new PropertyMetadata(true));

            IsValueInPositiveRangeProperty = DependencyProperty.Register("IsValueInPositiveRange", typeof(bool), typeof(SliderControl), 
                new PropertyMetadata(true));

            FollowMouseMovementProperty = DependencyProperty.Register("FollowMouseMovement", typeof(bool), typeof(SliderControl), 
                new PropertyMetadata(true));

            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SliderControl),
                new PropertyMetadata(""));

            TextBox1VisibilityProperty = DependencyProperty.Register("TextBox1Visibility", typeof(Visibility), typeof(SliderControl),
                new PropertyMetadata(Visibility.Collapsed));

            TextBox2VisibilityProperty = DependencyProperty.Register("TextBox2Visibility", typeof(Visibility), typeof(SliderControl),
                new PropertyMetadata(Visibility.Collapsed));

            TextBox1WidthProperty = DependencyProperty.Register("TextBox1Width", typeof(double), typeof(SliderControl),
                new PropertyMetadata(double.NaN));

            TextBox2WidthProperty = DependencyProperty.Register("TextBox2Width", typeof(double), typeof(SliderControl),
                new PropertyMetadata(double.NaN));

            TextBox1EditableProperty = DependencyProperty.Register("TextBox1Editable", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));

            TextBox2EditableProperty = DependencyProperty.Register("TextBox2Editable", typeof(bool), typeof(SliderControl),
                new PropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderControl), new FrameworkPropertyMetadata(typeof(SliderControl)));

            DragStartEvent = EventManager.RegisterRoutedEvent("DragStart", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderControl));
            DragStopEvent = EventManager.RegisterRoutedEvent("DragStop", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SliderControl));

            TextBox1TextProperty = DependencyProperty.Register("TextBox1Text", typeof(string), typeof(SliderControl),
                        new FrameworkPropertyMetadata(){BindsTwoWayByDefault = true});

            TextBox2TextProperty = DependencyProperty.Register("TextBox2Text", typeof(string), typeof(SliderControl),
                        new FrameworkPropertyMetadata(){BindsTwoWayByDefault = true});
        }

        protected static void OnTrackMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderControl progressBar = d as SliderControl;

            if (progressBar.CurrentTrackMaximum == (double)e.OldValue)
            {
                progressBar.CurrentTrackMaximum = (double)e.NewValue;
                progressBar.SetProgressionRange(progressBar.Value);
            }
        }

        protected static void OnTrackMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderControl progressBar = d as SliderControl;

            if (progressBar.CurrentTrackMinimum == (double)e.OldValue)
            {
                progressBar.CurrentTrackMinimum = (double)e.NewValue;
                progressBar.SetProgressionRange(progressBar.Value);
            }
        }
        #endregion

        #region Public Properties
    
        public double CurrentTrackMaximum
        {
            get
            {
                return (double)GetValue(CurrentTrackMaximumProperty);
            }
            private set
            {
                SetValue(CurrentTrackMaximumProperty, value);
            }
        }

        public double CurrentTrackMinimum
        {
            get
            {
                return (double)GetValue(CurrentTrackMinimumProperty);

            }
            private set
            {
                SetValue(CurrentTrackMinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the TrackMaximum of slider.
        /// </summary>
        public double TrackMaximum
        {
            get
            {
                return (double)GetValue(TrackMaximumProperty);
            }
            set
            {
                SetValue(TrackMaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the TrackMinimu of slider.
        /// </summary>
        public double TrackMinimum
        {
            get
            {
                return (double)GetValue(TrackMinimumProperty);
            }
            set
            {
                SetValue(TrackMinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the normal value change when slider position is changed.
        /// </summary>
        public double NormalChange
        {
            get
            {
                return (double)GetValue(NormalChangeProperty);
            }
            set
            {
                SetValue(NormalChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the amount of tick stickiness.
        /// When mouse is moved towards a tick, and if the new value is within the inertia,
        /// it sticks to the tick's value.
        /// </summary>
        public double StickValue
        {
            get
            {
                return (double)GetValue(StickValueProperty);
            }
            set
            {
                SetValue(StickValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if the tick values are sticky.
        /// </summary>
        public bool IsTicksSticky
        {
            get
            {
                return (bool)GetValue(IsTicksStickyProperty);
            }
            set
            {
                SetValue(IsTicksStickyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether to show the progress indicator.
        /// </summary>
        public bool ShowProgressIndicator
        {
            get
            {
                return (bool)GetValue(ShowProgressIndicatorProperty);
            }
            set
            {
                SetValue(ShowProgressIndicatorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the value of the slider is in the positive part of the track.
        /// </summary>
        public bool IsValueInPositiveRange
        {
            get
            {
                return (bool)GetValue(IsValueInPositiveRangeProperty);
            }
            set
            {
                SetValue(IsValueInPositiveRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the progress indicator will follow to the movement of the mouse.
        /// </summary>
        public bool FollowMouseMovement
        {
            get
            {
                return (bool)GetValue(FollowMouseMovementProperty);
            }
            set
            {
                SetValue(FollowMouseMovementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the title of slider.
        /// </summary>
        [Localizability(LocalizationCategory.Text)]
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visbility for the text box 1.
        /// </summary>
        public Visibility TextBox1Visibility
        {
            get
            {
                return (Visibility)GetValue(TextBox1VisibilityProperty);
            }
            set
            {
                SetValue(TextBox1VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visbility for the text box 2.
        /// </summary>
        public Visibility TextBox2Visibility
        {
            get
            {
                return (Visibility)GetValue(TextBox2VisibilityProperty);
            }
            set
            {
                SetValue(TextBox2VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width for the text box 1.
        /// </summary>
        public double TextBox1Width
        {
            get
            {
                return (double)GetValue(TextBox1WidthProperty);
            }
            set
            {
                SetValue(TextBox1WidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width for the text box 2.
        /// </summary>
        public double TextBox2Width
        {
            get
            {
                return (double)GetValue(TextBox2WidthProperty);
            }
            set
            {
                SetValue(TextBox2WidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the text box 1 is editable.
        /// </summary>
        public bool TextBox1Editable
        {
            get
            {
                return (bool)GetValue(TextBox1EditableProperty);
            }
            set
            {
                SetValue(TextBox1EditableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the text box 2 is editable.
        /// </summary>
        public bool TextBox2Editable
        {
            get
            {
                return (bool)GetValue(TextBox2EditableProperty);
            }
            set
            {
                SetValue(TextBox2EditableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text of text box 1.
        /// </summary>
        public string TextBox1Text
        {
            get
            {
                return (string)GetValue(TextBox1TextProperty);
            }
            set
            {
                SetValue(TextBox1TextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text of text box 2.
        /// </summary>
        public string TextBox2Text
        {
            get
            {
                return (string)GetValue(TextBox2TextProperty);
            }
            set
            {
                SetValue(TextBox2TextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RibbonItem to update the slider.
        /// </summary>
        public RibbonItem RibbonItem
        {
            get { return (RibbonItem)GetValue(RibbonItemProperty); }
            set { SetValue(RibbonItemProperty, value); }
        }
        #endregion

        public SliderControl()
            : base()
        {
            // when mouse is down, and drag it to move the indicator
            this.MouseMove += new MouseEventHandler(OnMouseMove);

            // stops the drag when mouse up.
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);

            // stops the drag when mouse forced to release
            this.LostMouseCapture += new MouseEventHandler(OnLostMouseCapture);

            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        #region Public Methods

        /// <summary>
        /// Override for OnApplyTemplate.
        /// Finds the text boxes of the template and registers their events.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            mTextBox1 = (Template.FindName("TextBox1", this) as TextBox);
            mTextBox2 = (Template.FindName("TextBox2", this) as TextBox);

            // Gets the text box.
            if (mTextBox1 != null)
            {
                // Register all events and changes
                mTextBox1.GotFocus += new RoutedEventHandler(OnTextBoxGotFocus);
                mTextBox1.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
                mTextBox1.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
                mTextBox1.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
            }

            if (mTextBox2 != null)
            {
                // Register all events and changes
                mTextBox2.GotFocus += new RoutedEventHandler(OnTextBoxGotFocus);
                mTextBox2.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
                mTextBox2.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
                mTextBox2.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the user start to drag the slider thumb.
        /// </summary>
        public event RoutedEventHandler DragStart
        {
            add { AddHandler(DragStartEvent, value); }
            remove { RemoveHandler(DragStartEvent, value); }
        }

        /// <summary>
        /// Occurs when the user stop dragging the slider thumb.
        /// </summary>
        public event RoutedEventHandler DragStop
        {
            add { AddHandler(DragStopEvent, value); }
            remove { RemoveHandler(DragStopEvent, value); }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Handles the event when the control is loaded.
        /// Sets the display ranges.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Routed event argument</param>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetProgressionRange(this.Value);
        }

        /// <summary>
        /// Handles the mouse left button up: stops the drag, or focuses one of the text boxes.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Mouse button event argument</param>
        protected void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mIsDraging)
            {
                mIsDraging = false;
                OnDragStop();
                Mouse.Capture(null);
                return;
            }
            if ((mTextBoxToFocus == null || mTextBoxToFocus == mTextBox2) && mTextBox1 != null && mTextBox1.Focusable)
            {
                mTextBoxToFocus = mTextBox1;
            }
            else if (mTextBox2 != null && mTextBox2.Focusable)
            {
                mTextBoxToFocus = mTextBox2;
            }
            if (mTextBoxToFocus != null)
            {
                // Focus the text box.
                mTextBoxToFocus.IsEnabled = true;
                Keyboard.Focus(mTextBoxToFocus);
                mTextBoxToFocus.SelectAll();
            }
        }

        /// <summary>
        /// Handles the lost mouse capture.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Mouse event argument</param>
        protected void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (mIsDraging)
            {
                mIsDraging = false;
                OnDragStop();
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Handles the mouse move to move the indicator.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Mouse event argument</param>
        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Check whether the left button is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Mouse.Captured != this)
                {
                    OnDragStart();
                    mPreviousMousePos = Mouse.GetPosition(this);
                    Mouse.Capture(this);
                    mCurrentMouseStartDragInertia = 0;
                    mCurrentMouseTickInertia = TICK_INERTIA;
                    mIsDraging = true;
                    mValueBackup = Value;
                    mMouseProgression1 = 0;
                    mMouseProgression2 = 0;
                }
                else
                {
                    double mouseChange, newValue, incRate;

                    newValue = Value;
                    mouseChange = Mouse.GetPosition(this).X - mPreviousMousePos.X;
                    if (mouseChange != 0 && Math.Abs(mCurrentMouseStartDragInertia) >= START_DRAG_INERTIA)
                    {
                        if (IsSnapToTickEnabled)
                        {
                            if (FollowMouseMovement)
                            {
                                double mouseNewValue;

                                if ((TrackMinimum * TrackMaximum) >= 0)
                                {
                                    mouseNewValue = mValueBackup + mMouseProgression1 *
                                           ((CurrentTrackMaximum - CurrentTrackMinimum) / ActualWidth);
                                }
                                else
                                {
                                    mouseNewValue = mValueBackup + mMouseProgression1 * ((TrackMaximum - 0) / ActualWidth) +
                                        mMouseProgression2 * ((0 - TrackMinimum) / ActualWidth);
                                }

                                // accumulate the mouse change in case the user restricts by dragging
                                // the cursor to the end of track.
                                if (CurrentTrackMaximum == TrackMaximum)
                                {
                                    if (!(mouseNewValue >= Maximum && mouseChange > 0))
                                        mMouseProgression1 = mMouseProgression1 + mouseChange;
                                }
                                else if (CurrentTrackMinimum == TrackMinimum)
                                {
                                    if (!(mouseNewValue <= Minimum && mouseChange < 0))
                                        mMouseProgression2 = mMouseProgression2 + mouseChange;
                                }

                                if (newValue > TrackMinimum && newValue < TrackMaximum)
                                {
                                    if (mouseChange > 0)
                                    {
                                        double nextTickValue;

                                        nextTickValue = GetNextTickValue(mouseNewValue);
                                        if (newValue != nextTickValue)
                                        {
                                            newValue = nextTickValue;
                                            mCurrentMouseTickInertia = 0;
                                        }
                                    }
                                    else
                                    {
                                        double nextTickValue;

                                        nextTickValue = GetPreviousTickValue(mouseNewValue);
                                        if (newValue != nextTickValue)
                                        {
                                            newValue = nextTickValue;
                                            mCurrentMouseTickInertia = 0;
                                        }
                                    }
                                    
                                }
                                else
                                {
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

                                    if (mouseChange > 0)
                                    {
                                        double nextTickValue;
    
                                        nextTickValue = GetNextTickValue(newValue);
                                        if (mCurrentMouseTickInertia >= OUT_OF_TRACK_RANGE_TICK_INERTIA &&
                                                newValue != nextTickValue)
                                        {
                                            newValue = nextTickValue;
                                            mCurrentMouseTickInertia = 0;
                                        }
                                    }
                                    else
                                    {
                                        double previousTickValue;

                                        previousTickValue = GetPreviousTickValue(newValue);
                                        if (mCurrentMouseTickInertia >= OUT_OF_TRACK_RANGE_TICK_INERTIA &&
                                                newValue != previousTickValue)
                                        {
                                            newValue = previousTickValue;
                                            mCurrentMouseTickInertia = 0;
                                        }                            
                                    }
                                }
                            }
                            else
                            {
                                if (mouseChange > 0)
                                {
                                    double nextTickValue;

                                    nextTickValue = GetNextTickValue(newValue);
                                    if (mCurrentMouseTickInertia >= TICK_INERTIA && newValue != nextTickValue)
                                    {
                                        mCurrentMouseTickInertia = 0;
                                        newValue = nextTickValue;
                                    }
                                }
                                else
                                {
                                    double previousTickValue;

                                    previousTickValue = GetPreviousTickValue(newValue);
                                    if (mCurrentMouseTickInertia >= TICK_INERTIA && newValue != previousTickValue)
                                    {
                                        mCurrentMouseTickInertia = 0;
                                        newValue = previousTickValue;
                                    }
                                }
                            }
                        }
                        else if (mCurrentMouseTickInertia >= TICK_INERTIA)
                        {
                            if (FollowMouseMovement)
                            {
                                double mouseNewValue;
                                if (Keyboard.Modifiers == ModifierKeys.Shift)
                                {
                                    incRate = 5;
                                }
                                else if (Keyboard.Modifiers == ModifierKeys.Control)
                                {
                                    incRate = 0.2;
                                }
                                else
                                {
                                    incRate = 1;
                                }

                                // Calculate new value based on mouse position change.
                                mouseNewValue = newValue + mouseChange * ((CurrentTrackMaximum - CurrentTrackMinimum) / ActualWidth) *
                                    incRate;

                                newValue = mouseNewValue;
                            }
                            else
                            {
                                int pixelPerInc = (int)(mouseChange / PIX_PER_INC);
                                double inc;

                                if (Keyboard.Modifiers == ModifierKeys.Shift)
                                {
                                    inc = LargeChange;
                                }
                                else if (Keyboard.Modifiers == ModifierKeys.Control)
                                {
                                    inc = SmallChange;
                                }
                                else
                                {
                                    inc = NormalChange;
                                }

                                // Calculate new value based on mouse position change.
                                newValue = newValue + pixelPerInc * inc;
                            }

                            // Check whether there is tick stickiness needed.
                            if (IsTicksSticky)
                            {
                                double upperTick, lowerTick;

                                lowerTick = GetPreviousTickValue(newValue);
                                upperTick = GetNextTickValue(newValue);
                                if (mouseChange > 0)
                                {
                                    if (newValue + StickValue >= upperTick)
                                    {
                                        newValue = upperTick;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                                else
                                {
                                    if (newValue - StickValue <= lowerTick)
                                    {
                                        newValue = lowerTick;
                                        mCurrentMouseTickInertia = 0;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        mCurrentMouseStartDragInertia = mCurrentMouseStartDragInertia + mouseChange;
                    }

                    Value = newValue;
                    mCurrentMouseTickInertia = mCurrentMouseTickInertia + Math.Abs(mouseChange);
                    mPreviousMousePos = Mouse.GetPosition(this);
                }
            }
        }

        /// <summary>
        /// Handles the key down on the text boxes.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Keyboard event argument</param>
        protected void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // When enter, the focus moves back to the slider.
                case Key.Enter:
                    Focus();
                    e.Handled = true;
                    break;
                // When escape, the text is restored.
                case Key.Escape:
                    ResetAndSelectText(sender);
                    break;
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the text boxes.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Routed event argument</param>
        protected void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.SelectAll();
        }

        /// <summary>
        /// Handles the LostFocus event of the text boxes.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Routed event argument</param>
        protected void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.IsEnabled = false;
        }

        /// <summary>
        /// OnTextBoxMouseMove.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        /// <param name="e">Mouse event argument</param>
        protected void OnTextBoxMouseMove(object sender, MouseEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.SelectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Override OnValueChanged.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            if (oldValue != newValue && oldValue * newValue <= 0)
            {
                SetProgressionRange(newValue);
            }
        }

        /// <summary>
        /// Raises the DragStart event when the user starts to drag the slider's thumb.
        /// </summary>
        protected void OnDragStart()
        {
            RoutedEventArgs eventArg = new RoutedEventArgs();
            eventArg.RoutedEvent = DragStartEvent;
            RaiseEvent(eventArg);

            ISliderControl slider = GetISliderControl();
            if (slider == null)
            {
                return;
            }
            slider.OnDragStart(eventArg);
        }

        /// <summary>
        /// Raises the DragStop event when the user stops dragging the slider's thumb.
        /// </summary>
        protected void OnDragStop()
        {
            RoutedEventArgs eventArg = new RoutedEventArgs();
            eventArg.RoutedEvent = DragStopEvent;
            RaiseEvent(eventArg);

            ISliderControl slider = GetISliderControl();
            if (slider == null)
            {
                return;
            }
            slider.OnDragStop(eventArg);
        }
       
        #endregion

        #region Private methods

        private double GetCloserTickValue(double value)
        {
            
            double closerValue = value < Minimum ? Minimum :
                                 value > Maximum ? Maximum :
                                 value;

            // If tick frequency is used and ticks is not set for slider.
            if (Ticks == null || Ticks.Count == 0)
            {
                double remainder = (closerValue - Minimum) % TickFrequency;

                if (remainder != 0)
                {
                    if (remainder < TickFrequency / 2)
                    {
                        closerValue = (int)((closerValue - Minimum) / TickFrequency) *
                                      TickFrequency + Minimum;
                    }
                    else
                    {
                        closerValue = (int)((closerValue - Minimum) / TickFrequency + 1) *
                                      TickFrequency + Minimum;
                    }
                }
            }
            else
            {
                
                // If tick value is set.
                double closeness = Maximum - Minimum;
                double localCloseness;
                double returnValue = closerValue;

                for (int i = 0; i < Ticks.Count; i++)
                {
                    localCloseness = Math.Abs(closerValue - Ticks[i]);
                    if (localCloseness == 0)
                    {
                        closeness = localCloseness;
                        returnValue = Ticks[i];
                        break;
                    }
                    else
                    {
                        if (localCloseness < closeness)
                        {
                            closeness = localCloseness;
                            returnValue = Ticks[i];
                        }
                    }
                }

                if (Math.Abs(closerValue - Minimum) < closeness)
                {
                    returnValue = Minimum;
                }
                
                if (Math.Abs(closerValue - Maximum) < closeness)
                {
                    returnValue = Maximum;
                }

                closerValue = returnValue;
            }

            return closerValue;
        }


        private double GetNextTickValue(double value)
        {
            if (Ticks == null || Ticks.Count == 0)
            {
                return ((int)((value - Minimum) / TickFrequency) + 1) * TickFrequency + Minimum;
            }
            else
            {
                double nextValue = Maximum;
                for (int i = 0; i < Ticks.Count; i++)
                {
                    if (Ticks[i] > value)
                    {
                        if (Ticks[i] < nextValue)
                        {
                            nextValue = Ticks[i];
                        }
                    }
                }
                return nextValue;
            }
        }

        private double GetPreviousTickValue(double value)
        {
            if (Ticks == null || Ticks.Count == 0)
            {
                if ((value - Minimum) % TickFrequency == 0)
                {
                    return ((int)((value - Minimum) / TickFrequency) - 1) * TickFrequency + Minimum;
                }
                else
                {
                    return (int)((value - Minimum) / TickFrequency) * TickFrequency + Minimum;
                }
            }
            else
            {
                double previousValue = Minimum;
                for (int i = 0; i < Ticks.Count; i++)
                {
                    if (Ticks[i] < value)
                    {
                        if (Ticks[i] > previousValue)
                        {
                            previousValue = Ticks[i];
                        }
                    }
                }
                return previousValue;
            }
        }

        /// <summary>
        /// Sets the region of progression from positive to negative.
        /// If this progressbar's track range is from negative to positive.
        /// When the progress is from negative to positive, then 'Minimum' will
        /// be replaced by 0.
        /// When the progress is from positive to negative, then 'Maximum' will
        /// be replaced by 0.
        /// </summary>
        /// <param name="value"></param>
        private void SetProgressionRange(double value)
        {
            if ((TrackMinimum * TrackMaximum) < 0)
            {
                if (value >= 0)
                {
                    CurrentTrackMinimum = 0;
                    CurrentTrackMaximum = TrackMaximum;
                    IsValueInPositiveRange = true;
                }
                else
                {
                    CurrentTrackMinimum = TrackMinimum;
                    CurrentTrackMaximum = 0;
                    IsValueInPositiveRange = false;
                }
            }
            else
            {
                if (TrackMinimum >= 0)
                {
                    CurrentTrackMinimum = TrackMinimum;
                    CurrentTrackMaximum = TrackMaximum;
                    IsValueInPositiveRange = true;
                }
                else
                {
                    if (TrackMaximum <= 0)
                    {
                        CurrentTrackMinimum = TrackMinimum;
                        CurrentTrackMaximum = TrackMaximum;
                        IsValueInPositiveRange = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the event when the user presses escape on the text box.
        /// It resets the text box to the original value.
        /// </summary>
        /// <param name="sender">Object in which this action is triggered</param>
        private void ResetAndSelectText(object sender)
        {
            TextBox textBox = sender as TextBox;
            if (mTextBox1 == textBox)
            {
                textBox.Text = TextBox1Text;
            }
            else
            {
                textBox.Text = TextBox2Text;
            }
            textBox.SelectAll();
        }

        private ISliderControl GetISliderControl()
        {
            RibbonItem ribbonItem = RibbonItem;

            if (ribbonItem == null)
            {
                ribbonItem = DataContext as RibbonItem;
            }

            if (ribbonItem == null)
            {
                return null;
            }

            // Call to the new interfaces
            return ribbonItem as ISliderControl;
        }
        #endregion
    }
}
