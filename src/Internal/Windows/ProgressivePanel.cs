/*
 * Reveals a StackPanel's children one at a time. On load it hides them all, then shows child 0
 * either immediately or after InitialContentDelay milliseconds, and a DispatcherTimer advances to
 * the next child every ContentShowDuration milliseconds until the last child stays visible.
 * Children after the first, and the first when it is delayed, fade in through shared MaxHeight and
 * Opacity animations. Unloading resets the index, so the next load starts over. The settings are
 * inheritable attached properties, so a value set on an enclosing element reaches the panel.
 */
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;
using Autodesk.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Autodesk.Internal.Windows
{
    [InternalUseOnly]
    public class ProgressivePanel : StackPanel
    {
        /// <summary>
        /// Inherits so that a value set on an enclosing tooltip flows down to the panel; the
        /// default is false, which shows the first child at once.
        /// </summary>
        public static readonly DependencyProperty DelayInitialContentProperty
            = DependencyProperty.Register("DelayInitialContent", typeof(bool), typeof(ToolTip),
                                          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits))
                                          .AddOwner(typeof(DependencyObject),
                                                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// A value in milliseconds, converted to timer ticks by multiplying by 10,000.
        /// </summary>
        public static readonly DependencyProperty InitialContentDelayProperty
            = DependencyProperty.Register("InitialContentDelay", typeof(int), typeof(ToolTip),
                                          new FrameworkPropertyMetadata(kDefaultInitialContentDelay, FrameworkPropertyMetadataOptions.Inherits))
                                          .AddOwner(typeof(DependencyObject),
                                                    new FrameworkPropertyMetadata(kDefaultInitialContentDelay, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Milliseconds each child stays before the next one replaces it; the last child has no
        /// timer.
        /// </summary>
        public static readonly DependencyProperty ContentShowDurationProperty
            = DependencyProperty.Register("ContentShowDuration", typeof(int), typeof(ToolTip),
                                          new FrameworkPropertyMetadata(kDefaultContentShowDuration, FrameworkPropertyMetadataOptions.Inherits))
                                          .AddOwner(typeof(DependencyObject),
                                                    new FrameworkPropertyMetadata(kDefaultContentShowDuration, FrameworkPropertyMetadataOptions.Inherits));

        [InternalUseOnly]
        public static bool GetDelayInitialContent(DependencyObject el)
        {
            return (bool)el.GetValue(ProgressivePanel.DelayInitialContentProperty);
        }

        [InternalUseOnly]
        public static void SetDelayInitialContent(DependencyObject el, bool value)
        {
            el.SetValue(ProgressivePanel.DelayInitialContentProperty, value);
        }

        [InternalUseOnly]
        public static int GetInitialContentDelay(DependencyObject el)
        {
            return (int)el.GetValue(ProgressivePanel.InitialContentDelayProperty);
        }

        [InternalUseOnly]
        public static void SetInitialContentDelay(DependencyObject el, int value)
        {
            el.SetValue(ProgressivePanel.InitialContentDelayProperty, value);
        }

        [InternalUseOnly]
        public static int GetContentShowDuration(DependencyObject el)
        {
            return (int)el.GetValue(ProgressivePanel.ContentShowDurationProperty);
        }

        [InternalUseOnly]
        public static void SetContentShowDuration(DependencyObject el, int value)
        {
            el.SetValue(ProgressivePanel.ContentShowDurationProperty, value);
        }

        [InternalUseOnly]
        public ProgressivePanel()
        {
            // -1 means nothing is shown yet, and ShowNextContent turns it into index 0.
            mnCurrentContentIndex = -1;
            mContentShowDurationTimer = new System.Windows.Threading.DispatcherTimer();
            mContentShowDurationTimer.Tick += ContentShowDurationTimer_Tick;
            this.Loaded += ProgressivePanel_Loaded;
            this.Unloaded += ProgressivePanel_Unloaded;
        }

        private static DoubleAnimation CreateDoubleAnimation()
        {
            // 300 ms with equal acceleration and deceleration ratios, so the motion speeds up for
            // half the time and slows down for the other half.
            long kDuration = 300 * 10000L; // 300 milliseconds
            DoubleAnimation animation = new DoubleAnimation() {
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5,
                Duration = new Duration(new System.TimeSpan(kDuration))
            };
            return animation;
        }

        /// <summary>
        /// Stops the timer and forgets the current child, so a later load restarts from the first
        /// child.
        /// </summary>
        void ProgressivePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            mContentShowDurationTimer.Stop();
            mnCurrentContentIndex = -1;
            mCurrentContent = null;
        }

        void ProgressivePanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Everything is hidden first; with a delay, the first timer tick calls
            // ShowNextContent, which fades child 0 in.
            HideAllChildren();

            if (GetDelayInitialContent(this))
            {
                int delayDuration = GetInitialContentDelay(this);
                // For example, 2000 ms becomes 20,000,000 ticks, which is 2 seconds.
                mContentShowDurationTimer.Interval = new System.TimeSpan(delayDuration * 10000);
                mContentShowDurationTimer.Start();
            }
            else
            {
                ShowNextContent();
            }
        }

        [InternalUseOnly]
        public UIElement CurrentContent
        {
            get { return mCurrentContent; }
        }

        [InternalUseOnly]
        public void ShowNextContent()
        {
            // Stopping first keeps a manual call from being followed by a second advance from a
            // pending tick.
            mContentShowDurationTimer.Stop();

            if (this.Children.Count < 1 || this.IsShowingLastContent)
                return;

            int index = mnCurrentContentIndex;
            if (index < 0)
                index = 0;
            else
                ++index;

            this.ShowContent(index);

            // The timer is armed only while more children remain, so the last child stays until
            // the panel unloads.
            if (!this.IsShowingLastContent)
            {
                int contentShowDuration = GetContentShowDuration(this);
                mContentShowDurationTimer.Interval = new System.TimeSpan(contentShowDuration * 10000);
                mContentShowDurationTimer.Start();
            }
        }

        /// <summary>
        /// A negative index hides everything and resets. An index that is out of range or already
        /// current is ignored. Otherwise the previous child is set to Hidden, which in a StackPanel
        /// still keeps its layout space, and the new child is shown.
        /// </summary>
        [InternalUseOnly]
        public void ShowContent(int index)
        {
            if (index < 0)
            {
                mCurrentContent = null;
                mnCurrentContentIndex = -1;

                HideAllChildren();
            }
            else
            {
                if (index < this.Children.Count && index != mnCurrentContentIndex)
                {
                    mnCurrentContentIndex = index;
                    if (mCurrentContent != null)
                        mCurrentContent.Visibility = Visibility.Hidden;

                    mCurrentContent = this.Children[mnCurrentContentIndex];
                    // Fades in every child after the first, and the first only when its appearance
                    // was delayed; an undelayed first child appears at once.
                    if ((mnCurrentContentIndex == 0 && GetDelayInitialContent(this)) || (mnCurrentContentIndex > 0))
                    {
                        FadeInCurrentContent();
                    }
                    else
                    {
                        mCurrentContent.Visibility = Visibility.Visible;
                    }

                    // content loading is lazy, the content may be null right now
                    ContentSource contentSource = mCurrentContent as ContentSource;
                    // LoadContent runs only while Content is still null, so showing a child again
                    // doesn't reload it.
                    if (contentSource != null && contentSource.Content == null)
                    {
                        contentSource.LoadContent();
                    }
                }
            }
        }

        private void FadeInCurrentContent()
        {
            double desiredOpacity;
            // The element's own opacity becomes the fade target, and 1.0 is used when the value is
            // unset.
            if (mCurrentContent.GetValue(UIElement.OpacityProperty) == DependencyProperty.UnsetValue)
                desiredOpacity = 1.0;
            else
                desiredOpacity = mCurrentContent.Opacity;

            mCurrentContent.Opacity = 0.0;
            mCurrentContent.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            mCurrentContent.Visibility = Visibility.Visible;
            // Measuring at 350 wide with unbounded height yields the natural height. For example,
            // a child 80 high gets MaxHeight animated from 0 to 280, where the extra 200 gives
            // headroom over the measured height.
            mCurrentContent.Measure(new Size(350, Double.PositiveInfinity));
            mCurrentContent.Visibility = Visibility.Visible;

            Size desiredSize = mCurrentContent.DesiredSize;

            mHeightAnimation.From = 0.0;
            mHeightAnimation.To = desiredSize.Height + 200;

            // Both animations are static and shared by all panels; From and To are set just before
            // each BeginAnimation.
            mCurrentContent.BeginAnimation(FrameworkElement.MaxHeightProperty, mHeightAnimation);

            mOpacityAnimation.From = 0.0;
            mOpacityAnimation.To = desiredOpacity;

            mCurrentContent.BeginAnimation(UIElement.OpacityProperty, mOpacityAnimation);
        }

        bool IsShowingLastContent
        {
            // With no children, -1 >= -1 holds, so ShowNextContent does nothing.
            get { return mnCurrentContentIndex >= this.Children.Count - 1; }
        }

        internal ToolTip ParentToolTip
        {
            get
            {
                // Walks up the visual tree to the first ToolTip and caches it. A failed search
                // caches nothing, so later calls search again.
                if (mParentToolTip == null)
                {
                    DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this);
                    while (parent != null)
                    {
                        ToolTip tooltip = parent as ToolTip;
                        if (tooltip != null)
                        {
                            mParentToolTip = tooltip;
                            break;
                        }

                        parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                    }
                }

                return mParentToolTip;
            }
        }

        /// <summary>
        /// Reads prop from the current child. For a ContentSource it reads from the loaded content,
        /// and when that content is not a DependencyObject, including when it is still null, it
        /// returns the ContentSource itself. With no current child it reads the panel's own value.
        /// </summary>
        internal object GetCurrentPropertyValue(DependencyProperty prop)
        {
            object value = DependencyProperty.UnsetValue;
            DependencyObject target = this;

            if (mCurrentContent != null)
            {
                ContentSource contentSource = mCurrentContent as ContentSource;
                if (contentSource != null)
                {
                    target = contentSource.Content as DependencyObject;
                    if (target == null)
                        value = contentSource;
                }
                else
                {
                    target = this.mCurrentContent;
                }
            }

            if (target != null)
                value = target.GetValue(prop);

            return value;
        }

        private void HideAllChildren()
        {
            foreach (UIElement elem in this.Children)
                elem.Visibility = Visibility.Hidden;
        }

        void ContentShowDurationTimer_Tick(object sender, EventArgs e)
        {
            // Each tick, whether ending the initial delay or a show duration, advances by one
            // child.
            ShowNextContent();
        }

        static DoubleAnimation mHeightAnimation = CreateDoubleAnimation();
        static DoubleAnimation mOpacityAnimation = CreateDoubleAnimation();
        /// <summary>
        /// Both defaults are in milliseconds, so 2000 means 2 seconds.
        /// </summary>
        const int kDefaultContentShowDuration = 2000;
        const int kDefaultInitialContentDelay = 2000;
        ToolTip mParentToolTip;
        int mnCurrentContentIndex;
        UIElement mCurrentContent;
        System.Windows.Threading.DispatcherTimer mContentShowDurationTimer;
    }

}
