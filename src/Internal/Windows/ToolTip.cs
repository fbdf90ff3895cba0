/*
 * Extends the WPF tooltip with fade-in and fade-out animations, wrapping of every TextBlock it
 * shows, parsing of markup strings into content, and content loaded on demand from a source. A
 * string set as Content stays plain text only if it lacks '<' or '>'; otherwise it is parsed into
 * objects and cached in a static dictionary keyed by the string's hash code. When ContentSource is
 * set, a resolver built from it supplies Content each time the tooltip opens or is shown, and
 * Content is dropped again on close. Show and Close post their work to the tooltip's dispatcher,
 * so opening at the cursor or at a screen point, and fading out, run on the owning thread. A
 * static field records the tooltip that last opened so that ProcessHelp can route a help request
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Xml;

using Autodesk.Private.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// A tool tip.
    /// </summary>
    [InternalUseOnly]
    public class ToolTip : System.Windows.Controls.ToolTip
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ToolTip class.
        /// </summary>
        [InternalUseOnly]
        public ToolTip() : base()
        {
            // The width cap is what makes WrapText useful: wrapped TextBlocks break lines at 365
            // units instead of growing the tooltip sideways.
            MaxWidth = 365;
            SnapsToDevicePixels = true;
            // On OS major version 5 or lower only the margin is set; from version 6 up, Padding is
            // also bound to ContentMargin, so margin changes made in OnContentChanged become the
            // tooltip's padding.
            if (Environment.OSVersion.Version.Major <= 5)
            {
                mDefaultContentMargin = new Thickness(6);
            }
            else
            {
                mDefaultContentMargin = new Thickness(6);
                Binding contentMarginBinding = new Binding("ContentMargin");
                contentMarginBinding.Source = this;
                this.SetBinding(System.Windows.Controls.Control.PaddingProperty, contentMarginBinding);
            }

            // These handlers run alongside the OnOpened and OnClosed overrides: the handlers drive
            // the animations and the open-tooltip record, while the overrides drive content and
            // notifications.
            this.Opened += new RoutedEventHandler(ToolTip_Opened);
            this.Closed += new RoutedEventHandler(ToolTip_Closed);
            this.Loaded += new RoutedEventHandler(ToolTip_Loaded);

            // The fade-in animates opacity from 0 to 1. Its duration is 500 ms when the system
            // asks for fading tooltips, otherwise zero, and a zero duration makes ToolTip_Opened
            // skip it.
            mFadeInStoryboard = new Storyboard();
            DoubleAnimation anim = new DoubleAnimation();
            anim.From = 0;
            anim.To = 1;
            if (SystemParameters.ToolTipPopupAnimation == PopupAnimation.Fade)
            {
                // Default to 500 ms if there is a system configuration setting for the tooltip
                anim.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            }
            else
            {
                anim.Duration = new Duration(new TimeSpan(0));
            }

            Storyboard.SetTargetProperty(mFadeInStoryboard, new PropertyPath(Autodesk.Internal.Windows.ToolTip.OpacityProperty));
            mFadeInStoryboard.Children.Add(anim);

            // The fade-out sets no From value, so it starts at whatever opacity the tooltip has
            // and runs to 0.
            mFadeoutStoryboard = new Storyboard();
            DoubleAnimation anim2 = new DoubleAnimation();
            anim2.To = 0;
            if (SystemParameters.ToolTipPopupAnimation == PopupAnimation.Fade)
            {
                // Default to 500 ms if there is a system configuration setting for the tooltip
                anim2.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            }
            else
            {
                anim2.Duration = new Duration(new TimeSpan(0));
            }

            // When the fade-out completes, FadedOut sets IsOpen to false. A fade is therefore what
            // actually closes the tooltip on the delayed path of ClosePrivate.
            anim2.Completed += new EventHandler(FadedOut);

            Storyboard.SetTargetProperty(mFadeoutStoryboard, new PropertyPath(Autodesk.Internal.Windows.ToolTip.OpacityProperty));
            mFadeoutStoryboard.Children.Add(anim2);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Help Source file Uri for this tooltip
        /// </summary>
        [InternalUseOnly]
        public Uri HelpSource
        {
            get
            {
                // if the tooltip is a RibbonToolTip, return the RibbonToolTip's HelpSource property
                RibbonToolTip ribbonTooltip = this.Content as RibbonToolTip;
                // A RibbonToolTip used as Content takes precedence only when its own HelpSource is
                // non-null; otherwise the value stored on this tooltip is returned.
                if (ribbonTooltip != null && ribbonTooltip.HelpSource != null)
                {
                    return ribbonTooltip.HelpSource;
                }

                return RibbonItemControl.GetHelpSource(this);
            }

            set
            {
                // The setter always writes the value stored on this tooltip, so the getter can
                // still return a different value while the content is a RibbonToolTip with its own
                // HelpSource.
                RibbonItemControl.SetHelpSource(this, value);
            }
        }

        /// <summary>
        /// Gets or sets the Help Topic information for this tooltip
        /// </summary>
        [InternalUseOnly]
        public string HelpTopic
        {
            get
            {
                // if the tooltip is a RibbonToolTip, return the RibbonToolTip's HelpTopic property
                RibbonToolTip ribbonTooltip = this.Content as RibbonToolTip;
                // Same precedence as HelpSource: a non-null HelpTopic on RibbonToolTip content
                // wins over the value stored on this tooltip.
                if (ribbonTooltip != null && ribbonTooltip.HelpTopic != null)
                {
                    return ribbonTooltip.HelpTopic;
                }

                return RibbonItemControl.GetHelpTopic(this);
            }

            set
            {
                RibbonItemControl.SetHelpTopic(this, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether or not a Help Source and/or Help Topic will provide Help for this tooltip
        /// </summary>
        [PrivateUseOnly]
        public bool IsHelpEnabled
        {
            get { return (bool)GetValue(IsHelpEnabledProperty); }
            set { SetValue(IsHelpEnabledProperty, value); }
        }

		/// <summary>
		/// ContentSource is the source from which we will extract Content.
		/// Must be called by thread that owns the object.
		/// </summary>
		[PrivateUseOnly]
		public object ContentSource
		{
			get { return (object)GetValue(ContentSourceProperty); }
			set { SetValue(ContentSourceProperty, value); }
		}

		/// <summary>
		/// Static change callback registered on ContentSourceProperty; it forwards to the instance
		/// handler.
		/// </summary>
		private static void OnContentSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ToolTip toolTip = (ToolTip)obj;
			toolTip.OnContentSourceChanged(args);
		}

		/// <summary>
		/// Must be called by thread that owns the object
		/// </summary>
		private void OnContentSourceChanged(DependencyPropertyChangedEventArgs args)
		{
			// Dropping the cached resolver makes the next LoadContent build a new one from the new
			// source.
			m_contentResolver = null;
		}

        /// <summary>
        /// All three conditions must hold for help to be allowed: the global setting, this
        /// tooltip's IsHelpEnabled (false by default), and the IsHelpEnabled of any RibbonToolTip
        /// content. Content that is not a RibbonToolTip counts as allowed.
        /// </summary>
        private bool InheritedIsHelpEnabled
        {
            // This property is used to determine if the tooltip instance should allow help
            get
            {
                // if help has been globally disabled, return false
                if (!ComponentManager.ToolTipSettings.IsHelpEnabled)
                {
                    return false;
                }

                // if this tooltip has been explicitly disabled, return false
                if (!IsHelpEnabled)
                {
                    return false;
                }

                // System level tooltips do not have a Content property
                RibbonToolTip ribbonTooltip = this.Content as RibbonToolTip;

                // if the content of the tooltip is a RibbonToolTip, return it's IsHelpEnabled value
                // otherwise return the value provided by this
                return ribbonTooltip == null ? true : ribbonTooltip.IsHelpEnabled;
            }

            // Writes the same property as IsHelpEnabled, not a separate inherited value.
            set
            {
                SetValue(IsHelpEnabledProperty, value);
            }
        }

		#endregion

		#region Protected Methods

		protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);

            // Content is resolved before listeners are notified, so they see the loaded content.
            LoadContent();

            // Need to notify all interested people that the tooltip actually is opened
            // This is in a funciton so that tooltips on Wizards can post notification
            ComponentManager.FireToolTipOpened(this, e);

            // Resolving again after the notification picks up a ContentSource changed by a
            // listener, because such a change clears the cached resolver.
            LoadContent();

            String contentString = Content as string;

            // Empty content closes the tooltip at once. Here HasContent false or an empty string
            // both count as empty.
            if (!this.HasContent || (contentString != null && contentString.Equals("")))
            {
                // No content don't show
                this.IsOpen = false;
                return;
            }

            // A plain string is replaced by a styled TextBlock. Setting Content to it runs
            // OnContentChanged with a non-string, which sets ContentMargin to 0, so the
            // TextBlock's own margin supplies the spacing instead.
            if (contentString != null)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = contentString;
                textBlock.Style = ComponentManager.GetGenericResourceStrict("ToolTipTextBlockStyle") as Style;
                textBlock.Margin = mDefaultContentMargin;
                Content = textBlock;
            }
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);

            // Need to notify all interested people that the tooltip actually is closed
            // This is in a funciton so that tooltips on Wizards can post notification
            ComponentManager.FireToolTipClosed(this, e);

			// Only resolved content is dropped. Content set directly, without a source, survives
			// closing.
			if (ContentSource != null)
			{
				this.Content = null;
			}
		}

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Runs on the first IsOpen change of an instance that does not yet use the themed
            // style. It never runs when the instance started with the flag already true, as on OS
            // major version 6 or later.
            if ((!mbIsVistaStyle) && (e.Property == Autodesk.Internal.Windows.ToolTip.IsOpenProperty))
            {
                // WPF allows metadata for a type to be overridden only once, so the static flag
                // limits this to the first instance that gets here. It also makes later instances
                // start with mbIsVistaStyle true.
                if (!mbIsVistaStyleByDefault)
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTip), new FrameworkPropertyMetadata(typeof(ToolTip)));
                    mbIsVistaStyleByDefault = true;
                }

                Uri styleUri = new Uri("/AlneRa;Component/Themes/ToolTip.xaml", UriKind.RelativeOrAbsolute);
                ResourceDictionary r = Application.LoadComponent(styleUri) as ResourceDictionary;
                // The style is looked up by the runtime type, so a subclass needs its own entry
                // keyed by its type in the loaded dictionary.
                this.Style = r[this.GetType()] as Style;
                mbIsVistaStyle = true;
            }

            base.OnPropertyChanged(e);
        }

        #endregion

        #region Private Methods

        // when the tooltip is loaded, we need to find any textblocks within the and enable wrapping
        private void ToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the tooltip's visual tree exists, so the TextBlocks inside it can be
            // found.
            WrapText(this);
        }

        // Helper to wrap all text blocks under an element
        internal static void WrapText(DependencyObject root)
        {
            // Walks the visual tree breadth first and sets every TextBlock to wrap. Children of a
            // TextBlock are never queued, so the walk stops at each TextBlock found.
            if (root == null)
                return;

            Collection<DependencyObject> tree = new Collection<DependencyObject>();

            // prime tree with root
            tree.Add(root);

            // tree holds the current queue we are processing (breadth first)
            // The tree can grow as we iterate over it, so we should stick with indexes as opposed to a restartable enumerator
            for (int next = 0; next < tree.Count; next++)
            {
                DependencyObject d = tree[next];

                // Only visual children are visited. Logical content not yet in the visual tree is
                // missed, which is why callers run UpdateLayout first.
                int childrenCount = VisualTreeHelper.GetChildrenCount(d);
                for (int childId = 0; childId < childrenCount; childId++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(d, childId);

                    TextBlock textBlock = child as TextBlock;
                    if (textBlock != null)
                    {
                        if(textBlock.TextWrapping != TextWrapping.Wrap)
                        {
                            textBlock.TextWrapping = TextWrapping.Wrap;
                        }
                    }
                    else
                    {
                        // Appending while the outer loop reads tree.Count lets the queue grow
                        // until every non-TextBlock descendant has been visited.
                        tree.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Get the value of a property to the content that owns the tooltip.
        /// </summary>
        /// <param name="prop">Property to fetch</param>
        /// <returns>Property value</returns>
        internal object GetCurrentPropertyValue(DependencyProperty prop)
        {
            // The value is taken from the first match in this order: a ProgressivePanel as content
            // answers for itself, other DependencyObject content gives its own value, and anything
            // else falls back to the tooltip's value.
            object result = null;

            ProgressivePanel panel = this.Content as ProgressivePanel;
            if (panel != null)
            {
                result = panel.GetCurrentPropertyValue(prop);
            }
            else
            {
                DependencyObject d = this.Content as DependencyObject;
                if (d != null)
                {
                    result = d.GetValue(prop);
                }
                else
                {
                    result = this.GetValue(prop);
                }
            }

            return result;
        }

        // when the tooltip object isRENDERED, play the fade in
        private void ToolTip_Opened(object sender, RoutedEventArgs e)
        {
            // With a zero FadeInTime no animation runs, and opacity keeps its current value.
            if (FadeInTime > 0)
            {
                // Passing true makes the storyboard controllable, which the later Stop(this) calls
                // in ToolTip_Closed need.
                mFadeInStoryboard.Begin(this, true);
            }

            // Whenever textblocks' text change (because of binding to another textblock text and variable names)
            // the parent needs to update the layout so the text wraps
            this.UpdateLayout();
            // UpdateLayout before this call builds the visual tree for new or rebound content, so
            // the walk reaches its TextBlocks.
            WrapText(this);

            // Only this record lets ProcessHelp find a tooltip. It is set when any instance opens.
            mCurrentlyOpenToolTip = this;
        }

        private void ToolTip_Closed(object sender, RoutedEventArgs e)
        {
            // Stopping both storyboards removes their hold on Opacity, so the next open does not
            // start at a faded value.
            mFadeInStoryboard.Stop(this);
            mFadeoutStoryboard.Stop(this);

            // Cleared only when the recorded tooltip itself closes.
            if (mCurrentlyOpenToolTip == this)
            {
                mCurrentlyOpenToolTip = null;
            }
        }

        /// <summary>
        /// Sets ContentMargin by content kind. Non-string content gets 0; a string lacking '&lt;'
        /// or '&gt;' gets the default margin; any other string is parsed as markup and replaces
        /// Content. That replacement re-enters this method with a non-string, giving margin 0.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            String contentString = newContent as String;

            if (contentString == null)
            {
                ContentMargin = new Thickness(0);
                return;
            }

            // Both characters must appear. For example "a < b" stays plain text, while "<TextBlock
            // .../>" is parsed.
            if (contentString.IndexOf('<') == -1 || contentString.IndexOf('>') == -1)
            {
                ContentMargin = mDefaultContentMargin;
                return;
            }

            try
            {
                Object o = null;
                Object cached = null;
                // The cache key is the string's hash code; each entry keeps its source string, so
                // a cached object is reused only for the same string and while it has no parent.
                if (mXamlStringDictionary.TryGetValue(contentString.GetHashCode(), out cached) &&
                    cached is KeyValuePair<string, object> &&
                    ((KeyValuePair<string, object>)cached).Key == contentString)
                {
                    o = ((KeyValuePair<string, object>)cached).Value;
                }
                DependencyObject cachedObject = o as DependencyObject;
                if (o == null || (cachedObject != null && LogicalTreeHelper.GetParent(cachedObject) != null))
                {
                    XmlTextReader xReader = new XmlTextReader(new StringReader(contentString));
                    // DTDs are refused, so the reader rejects a document type declaration.
                    xReader.DtdProcessing = DtdProcessing.Prohibit;
                    o = XamlReader.Load(xReader);
                    mXamlStringDictionary[contentString.GetHashCode()] = new KeyValuePair<string, object>(contentString, o);
                }

                this.Content = o;
            }
            catch
            {
                // Unparseable markup leaves Content as the original string, shown as plain text
                // with the default margin.
                ContentMargin = mDefaultContentMargin;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The opacity of the background of the tooltip.
        /// </summary>
        [PrivateUseOnly]
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Start color for the tooltip background.
        /// </summary>
        [PrivateUseOnly]
        public Color BackgroundStartColor
        {
            get { return (Color)GetValue(BackgroundStartColorProperty); }
            set { SetValue(BackgroundStartColorProperty, value); }
        }

        /// <summary>
        /// End color for the tooltip background.
        /// </summary>
        [PrivateUseOnly]
        public Color BackgroundEndColor
        {
            get { return (Color)GetValue(BackgroundEndColorProperty); }
            set { SetValue(BackgroundEndColorProperty, value); }
        }

        /// <summary>
        /// Border color for the tooltip background.
        /// </summary>
        [PrivateUseOnly]
        public Color BackgroundBorderColor
        {
            get { return (Color)GetValue(BackgroundBorderColorProperty); }
            set { SetValue(BackgroundBorderColorProperty, value); }
        }

        /// <summary>
        /// Bound to Padding in the constructor on newer systems; written only by OnContentChanged.
        /// </summary>
        private Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Per-instance flag, seeded from the static default when the instance is created. It tells
        /// OnPropertyChanged whether the themed style still has to be applied.
        /// </summary>
        private bool mbIsVistaStyle = mbIsVistaStyleByDefault;

        #endregion

        #region Static

        /// <summary>
        /// True on OS major version 6 or later. OnPropertyChanged also sets it to true after
        /// overriding the default style key.
        /// </summary>
        private static bool mbIsVistaStyleByDefault = ((System.Environment.OSVersion.Version.Major >= 6));

        // BackgroundOpacity: Opacity value for the background brushes
        //
        public readonly static DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register("BackgroundOpacity",
            typeof(double), typeof(ToolTip),
            new FrameworkPropertyMetadata((double)1.0,
                FrameworkPropertyMetadataOptions.AffectsRender, null));

        // BackgroundStartColor: Gradient start color for the background brush
        //
        public readonly static DependencyProperty BackgroundStartColorProperty = DependencyProperty.Register("BackgroundStartColor",
            typeof(Color), typeof(ToolTip),
            new FrameworkPropertyMetadata(Color.FromRgb(0xEF, 0xEF, 0xEF),
                FrameworkPropertyMetadataOptions.AffectsRender, null));

        // BackgroundEndColor: Gradient end color for the background brush
        //
        public readonly static DependencyProperty BackgroundEndColorProperty = DependencyProperty.Register("BackgroundEndColor",
            typeof(Color), typeof(ToolTip),
            new FrameworkPropertyMetadata(Color.FromRgb(0xEC, 0xEC, 0xEC),
                FrameworkPropertyMetadataOptions.AffectsRender, null));

        // Gradient border color for the border brush
        //
        public readonly static DependencyProperty BackgroundBorderColorProperty = DependencyProperty.Register("BackgroundBorderColor",
            typeof(Color), typeof(ToolTip),
            new FrameworkPropertyMetadata(Color.FromRgb(0x81, 0x81, 0x81),
                FrameworkPropertyMetadataOptions.AffectsRender, null));

        /// <summary>
        /// Default of 5 units, but constructor and content changes overwrite it. AffectsMeasure
        /// remeasures the tooltip when the padding changes.
        /// </summary>
        public readonly static DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin",
            typeof(Thickness), typeof(ToolTip),
            new FrameworkPropertyMetadata(new Thickness(5.0), FrameworkPropertyMetadataOptions.AffectsMeasure, null));


        /// <summary>
        /// Dependency Property for the IsHelpEnabled property
        /// </summary>
        public readonly static DependencyProperty IsHelpEnabledProperty = DependencyProperty.Register("IsHelpEnabled",
            typeof(bool),
            typeof(ToolTip),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));


		/// <summary>
		/// ContentSource is the source from which we will extract Content.
		/// Must be called by thread that owns the object.
		/// </summary>
		internal readonly static DependencyProperty ContentSourceProperty = DependencyProperty.Register("ContentSource",
			typeof(object),
			typeof(ToolTip),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsMeasure,
				new PropertyChangedCallback(OnContentSourceChanged)));

        /// <summary>
        /// -1 marks that the display DPI has not been read yet; DPI caches the value after the
        /// first read.
        /// </summary>
        private static int mDpix = -1;

        /// <summary>
        /// Shared by every tooltip instance. Shown code only ever adds entries.
        /// </summary>
        private static Dictionary<int, object> mXamlStringDictionary = new Dictionary<int, object>();

        #endregion

		#region Fading

		/// <summary>
		/// Delegate types used to post Open, OpenEx and ClosePrivate through
		/// Dispatcher.BeginInvoke.
		/// </summary>
		delegate void OpenDelegate();
        delegate void OpenExDelegate(int x, int y);
        delegate void CloseDelegate(bool b);
        
        /// <summary>
        /// Margin given to plain text: used as ContentMargin for strings and as the margin of the
        /// TextBlock built in OnOpened.
        /// </summary>
        private Thickness mDefaultContentMargin;
        private Storyboard mFadeInStoryboard;
        private Storyboard mFadeoutStoryboard;
        /// <summary>
        /// Set once a fade-out has been started, so IsFadingOut never queries the clock state of a
        /// storyboard never begun on this tooltip.
        /// </summary>
        private bool mFadeOutApplied = false;

		/// <summary>
		/// Resolver cached from ContentSource. Cleared when the source changes, and rebuilt lazily
		/// by LoadContent.
		/// </summary>
		IContentResolver m_contentResolver;

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _controlfp(uint flags, uint mask);

        /// <summary>
        /// Index passed to GetDeviceCaps to read the horizontal logical pixels per inch.
        /// </summary>
        private const int LOGPIXELSX = 88;
        /// <summary>
        /// Passing this as both value and mask to _controlfp sets every exception-mask bit, so the
        /// listed floating-point exceptions are masked and do not trap.
        /// </summary>
        private const uint _MCW_EM = 0x0008001FU;

        private const uint EM_INEXACT   = 0x00000001U;   /* MCW_EM */
        private const uint EM_UNDERFLOW = 0x00000002U;   /* MCW_EM */
        private const uint EM_OVERFLOW  = 0x00000004U;   /* MCW_EM */
        private const uint EM_ZERODIVIDE= 0x00000008U;   /* MCW_EM */
        private const uint EM_INVALID   = 0x00000010U;   /* MCW_EM */
        private const uint EM_DENORMAL  = 0x00080000U;   /* MCW_EM */

        private const uint FP_ALL       = 0x0008001FU;


        /// <summary>
        /// Check to see if there's a tooltip open and if so, tries
        /// processing Help on the active toolttip
        /// </summary>
	    internal static bool ProcessHelp()
	    {
	        // Help is handled only if a tooltip is recorded, still open and allowed help. The
	        // return value tells the caller whether the request was consumed.
	        if (mCurrentlyOpenToolTip != null && mCurrentlyOpenToolTip.IsOpen &&
	            mCurrentlyOpenToolTip.InheritedIsHelpEnabled)
	        {
	            ComponentManager.InvokeHelp(mCurrentlyOpenToolTip);
	            return true;
	        }

	        return false;
	    }

        /// <summary>
        /// Last tooltip that raised Opened; null after that tooltip closes.
        /// </summary>
        private static ToolTip mCurrentlyOpenToolTip;
        
        /// <summary>
        /// The number of horizontal LOGICAL PIXELS per inch for the current display.
        /// </summary>
        internal static int DPI
        {
            get
            {
                if (mDpix != -1)
                {
                    return mDpix;
                }

                //initialize the logical pixels
                mDpix = 96;

                // The display DC is created only for this query and deleted right after. Any
                // failure leaves the cached fallback of 96.
                try
                {
                    //Grab a DC for just the display
                    IntPtr hDC = NativeMethods.CreateDC("DISPLAY", null, null, IntPtr.Zero);
                    // A zero handle skips the query, so the fallback of 96 stays cached and later
                    // reads do not retry.
                    if (hDC != IntPtr.Zero)
                    {
                        //get the logical dpi
                        mDpix = NativeMethods.GetDeviceCaps(hDC, LOGPIXELSX);

                        //something probably went wrong if were here. Set to our initialized value of 96
                        if (mDpix == 0)
                        {
                            mDpix = 96;
                        }
                        NativeMethods.DeleteDC(hDC);
                    }
                }
                catch (Exception) { } // We don't need to rethrow, the default value is enough

                return mDpix;
            }
        }

        /// <summary>
        /// Immediately close the tooltip without waiting for the fadeout to complete
        /// </summary>
        [InternalUseOnly]
        public void StopFadingOut()
        {
            if (IsFadingOut)
            {
                // Stopping removes the animation and does not close the tooltip. Because the fade
                // never completes, FadedOut does not run and the tooltip stays open at its base
                // opacity.
                mFadeoutStoryboard.Stop(this);
            }
        }

        /// <summary>
        /// Immediately stop the fadeout animation and finish the tooltip closing.
        /// </summary>
        [InternalUseOnly]
        public void SkipFadingOut()
        {
            if (IsFadingOut)
            {
                // Jumping to the end completes the fade-out clock, so its completion handler runs
                // FadedOut and IsOpen becomes false at once.
                mFadeoutStoryboard.SkipToFill(this);
            }
        }

        /// <summary>
        /// FadeInTime - Time in milliseconds that the fadein animation will be shown if fade-
        /// in is enabled
        /// </summary>
        [InternalUseOnly]
        public int FadeInTime
        {
            get
            {
                // Reads the duration back in whole milliseconds, truncated; the default is 500 or
                // 0 as set in the constructor.
                return (int)mFadeInStoryboard.Children[0].Duration.TimeSpan.TotalMilliseconds;
            }

            set
            {
                // Values at or beyond this max are ignored, since the tick conversion would overflow.
                if (value < int.MaxValue/10000)     // Make value into 100 nanosecond (0.1 microsecond) ticks
                {
                    // Milliseconds become 100-nanosecond ticks: 250 gives 2,500,000 ticks. The
                    // limit is 214748, and 214747 × 10000 = 2,147,470,000 still fits in an int.
                    mFadeInStoryboard.Children[0].Duration = new Duration(new TimeSpan(value*10000));
                }
            }
        }

        /// <summary>
        /// FadeoutTime - Time in milliseconds that the fadeout animation will be shown if fadeout
        /// is enabled
        /// </summary>
        [InternalUseOnly]
        public int FadeoutTime
        {
            get
            {
                return (int)mFadeoutStoryboard.Children[0].Duration.TimeSpan.TotalMilliseconds;
            }

            set
            {
                // Values at or beyond this max are ignored, since the tick conversion would overflow.
                if (value < int.MaxValue/10000)     // Make value into 100 nanosecond (0.1 microsecond) ticks
                {
                    // Same conversion and limit as FadeInTime. A value at or above 214748 leaves
                    // the duration unchanged.
                    mFadeoutStoryboard.Children[0].Duration = new Duration(new TimeSpan(value*10000));
                }
            }
        }

        /// <summary>
        /// Determines if the background animation for fading out is active
        /// </summary>
        protected bool IsFadingOut
        {
            get
            {
                // Reports true only while a fade-out started by ClosePrivate is still running on
                // this tooltip.
                return mFadeOutApplied &&
                    (mFadeoutStoryboard.GetCurrentState(this) == ClockState.Active);
            }
        }

        /// <summary>
        /// Method to request the tooltip to open from another thread than the one that the tooltip
        /// is on. This method is thread safe
        /// </summary>
        [InternalUseOnly]
        public void Show()
        {
            // Posting a show request on the dispatcher to avoid waiting this facility is 
            // critical
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenDelegate(Open));
        }

        /// <summary>
        /// Method to request the tooltip to open from another thread than the one that the tooltip
        /// is on. This method is thread safe
        /// </summary>
        [InternalUseOnly]
        public void Show(int coordinateX, int coordinateY)
        {
            // Posting a show request on the dispatcher to avoid waiting this facility is 
            // critical
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenExDelegate(OpenEx), coordinateX, coordinateY);
        }

        /// <summary>
        /// Runs on the dispatcher thread, posted by Show(). Opens the tooltip just below the
        /// current cursor position.
        /// </summary>
        private void Open()
        {
            try
            {
                // Guard against exceptions due to denormalized floats.
                _controlfp(_MCW_EM, _MCW_EM);

                LoadContent();

                // Stopping a pending fade-out first keeps it from completing and closing the
                // tooltip being reopened.
                StopFadingOut();
                // Setting IsOpen on an already open tooltip raises no new Opened event, so freshly
                // loaded content is wrapped here instead.
                if (IsOpen)
                {
                    WrapText(this);
                }


                Point p = RibbonUtil.GetCursorPosition();
                PlacementTarget = null;

                // The popup goes below a 1-unit-wide rectangle at the cursor, two-thirds of the
                // cursor height tall, scaled by DPI. For example, cursor height 32 at 144 DPI
                // gives 32 × 2/3 × 144/96 = 32.
                PlacementRectangle = new Rect(p.X,p.Y,1,(int)((SystemParameters.CursorHeight * 2 / 3) * DPI / 96));
                Placement = PlacementMode.Bottom;

                HorizontalOffset = 0;
                VerticalOffset = 0;

                IsOpen = true;

            }
            catch (DivideByZeroException)
            {
                // We can't let an exception escape here - tooltips are not something
                // to crash over. Eating the exception prevents the application from
                // crashing while the tooltip is displayed.
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread, posted by Show(x, y). Places the tooltip at an absolute
        /// screen point given in device pixels.
        /// </summary>
        private void OpenEx(int x, int y)
        {
            try
            {
                LoadContent();

                StopFadingOut();
                if (IsOpen)
                {
                    WrapText(this);
                }

                // Clearing the target and rectangle makes the offsets below act as absolute screen
                // coordinates under AbsolutePoint placement.
                PlacementTarget = null;
                PlacementRectangle = Rect.Empty;
                Placement = PlacementMode.AbsolutePoint;

                // Integer arithmetic converts device pixels to 96-DPI units, truncating. For
                // example, x = 301 at 144 DPI gives 28896 / 144 = 200.
                HorizontalOffset = (Convert.ToInt32(x * 96/DPI));
                VerticalOffset = (Convert.ToInt32(y * 96/DPI));

                IsOpen = true;
            }
            catch (DivideByZeroException)
            {
                // We can't let an exception escape here - tooltips are not something
                // to crash over. Eating the exception prevents the application from
                // crashing while the tooltip is displayed.
            }
        }

        /// <summary>
        /// Request the tooltip to close. We will fade out, and on fadeout compelete, set
        /// isOpen to false automatically
        /// </summary>
        [InternalUseOnly]
        public void Close()
        {
            Close(false);
        }

        /// <summary>
        /// Request the tooltip to close. We will fade out, and on fadeout compelete, set
        /// isOpen to false automatically
        /// </summary>
        [InternalUseOnly]
        public void Close(bool immediately)
        {
            // Posting a close request on the dispatcher to avoid deadlocking this facility is 
            // critical
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new CloseDelegate(ClosePrivate), immediately);
        }

        /// <summary>
        /// Runs on the dispatcher thread. A closed tooltip is left alone; otherwise the tooltip
        /// either fades out, with FadedOut closing it on completion, or closes at once.
        /// </summary>
        private void ClosePrivate(bool immediately)
        {
            if (!IsOpen)
            {
                return;
            }

            if (FadeoutTime > 0 && !immediately)
            {
                // Resets any running fade so the new one starts cleanly from the current opacity.
                StopFadingOut();
                mFadeoutStoryboard.Begin(this, true);
                mFadeOutApplied = true;
            }
            else
            {
                // Closes directly when fading is disabled (zero FadeoutTime) or the caller asked
                // for an immediate close.
                FadedOut(null, null);
            }
        }

        /// <summary>
        /// Does nothing without a ContentSource. Otherwise a cached resolver is reused or built,
        /// and a usable one sets Content every call, so callers get fresh resolved content on each
        /// open.
        /// </summary>
        private void LoadContent()
        {
            if (ContentSource != null)
            {
                if (m_contentResolver == null)
                {
                    // A source that is itself an IContentResolver is used directly; any other
                    // source goes to ToolTipResolver.Create.
                    m_contentResolver = ContentSource as IContentResolver;
                    if (m_contentResolver == null)
                    {
                        m_contentResolver = ToolTipResolver.Create(ContentSource);
                    }
                }
                // If no resolver could be built, Content is left as it was.
                if (m_contentResolver != null)
                {
                    Content = m_contentResolver.ResolvedContent;
                }
            }
        }

        // when the animation is done, hide the tooltip
        private void FadedOut(Object sender, EventArgs e)
        {
            // Serves both as the fade-out's completion handler and as the direct close path, which
            // passes null arguments.
            IsOpen = false;
        }

		#endregion
	}
}
