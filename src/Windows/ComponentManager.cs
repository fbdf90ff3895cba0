/*
 * Acts as a single process-wide point of coordination for the ribbon library: all state lives in
 * static fields and is shared by every caller. Theme changes flow from the CurrentTheme,
 * IsApplicationActive and IsVistaCompositionEnabled setters into UpdateTheme, which picks toolbar
 * themes for the quick access toolbar and the info center and then switches their brushes between
 * active and inactive. Layout persistence runs through one shared XmlFiler: LoadState loads and
 * then applies the quick access toolbar node, and SaveState captures that node and then serializes
 * it. Public property setters skip unchanged values and raise the static PropertyChanged event
 * with a null sender. The help button, application menu, missing image and resource dictionaries
 * are created lazily on first access and then cached.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using Autodesk.Internal.Windows.ToolBars;
using AdInternal = Autodesk.Internal;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.Windows;

using Autodesk.Windows.ToolBars;
using System.Windows.Media.Animation;

namespace Autodesk.Windows
{
	/// <summary>
    /// Provides methods for loading/saving global settings, for raising static events and for
    /// applying themes for Autodesk Windows controls.
    /// </summary>
    [PublicApi]
	public static class ComponentManager
	{		
		/// <summary>
        /// Notification sent when a public static property is changed.
		/// </summary>
        [PrivateUseOnly]
		public static event EventHandler<PropertyChangedEventArgs> PropertyChanged;

		/// <summary>
        /// Notification sent when a ribbon item is initialized, for example, loaded
		/// from the application.
		/// </summary>
		/// <remarks>
		///   Register this event in order for an external application
		///   to be able to customize this item.
		/// </remarks>
        [InternalUseOnly]
		public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

		/// <summary>
		/// Notification sent by a ToolTip when it is opened.
		/// </summary>
        [InternalUseOnly]
		public static event EventHandler ToolTipOpened;

		/// <summary>
        /// Notification sent by a tooltip when it is closed.
		/// </summary>
        [InternalUseOnly]
		public static event EventHandler ToolTipClosed;

		/// <summary>
        /// Notification sent by a button when it is executed which happens
        /// before executing the associated command.
		/// </summary>
        /// <remarks>
        /// This event is raised before the command is executed, and can be used to synchronize
        /// the execution of commands with the event execution.  For example, when bound to
        /// an InputLock, this can be used to ensure that there are no pending commands
        /// in the input queue before a command is executed.
        /// </remarks>
        [InternalUseOnly]
		public static event EventHandler PreviewExecute;

		/// <summary>
		/// Notification sent before the Key Tips are opened in order for the host application
		/// to update the Key Tips designated for dynamically added Ribbon elements.
		/// </summary>
        [InternalUseOnly]
		public static event EventHandler KeyTipsOpening;
		
		/// <summary>
		/// Drag and drop format used when dragging and dropping controls from the Ribbon.
		/// </summary>
        [InternalUseOnly]
		public static string RibbonItemDragFormat { 
            // Returns the same constant on every call, so drag sources and drop targets agree on
            // the data format name.
            get { return "RibbonItemDragFormat"; }
        }

		/// <summary>
		///  Gets/Sets the window handle of the application.
		///  This property must be set by the host application.
		/// </summary>
        [InternalUseOnly]
		public static IntPtr ApplicationWindow
		{
			// Stored without raising PropertyChanged; it is read only when the application menu is
			// first created.
			get { return mApplicationWindow; }
			set 
			{ 
				mApplicationWindow= value; 
			}
		}

		/// <summary>
		/// Provides access to the application menu on the Ribbon menu button.
		/// </summary>
        [PublicApi]
        public static ApplicationMenu ApplicationMenu
		{
			get 
            {
                // Created once on first access; later reads return the cached instance.
                if (mApplicationMenu == null)
                    CreateApplicationMenu();

                return mApplicationMenu;
            }
		}

		#region Key Tips

        /// <summary>
        /// Forwards straight to the key tip manager held by Settings, so this class keeps no key
        /// tip state of its own.
        /// </summary>
        internal static bool AreKeyTipsActive
        {
            get { return ComponentManager.Settings.KeyTipManager.AreKeyTipsActive; }
            set { ComponentManager.Settings.KeyTipManager.AreKeyTipsActive = value; }
        }
		/// <summary>
		/// Gets and sets the visibility of the key tips.  This property is also used
		/// to make the ribbon accessible via the Alt key.
		/// </summary>
        [InternalUseOnly]
		public static bool AreKeyTipsVisible
		{
            get { return ComponentManager.Settings.KeyTipManager.AreKeyTipsVisible; }
            set { ComponentManager.Settings.KeyTipManager.AreKeyTipsVisible = value; }
		}

		#endregion
        
        #region Themes

        /// <summary>
        /// Initialized by a field initializer, so it already exists when the static constructor
        /// reads QuickAccessToolBar through Settings.
        /// </summary>
        private static ComponentSettings mSettings = new ComponentSettings();
        /// <summary>
        /// Contains the application level settings. 
        /// This class cannot be instantiated.
        /// </summary>
        [PrivateUseOnly]
        public static ComponentSettings Settings { get { return mSettings; } }

        /// <summary>
        /// Property to get/set the current theme.  The default is "Themes.Dark".
        /// </summary>
        [DefaultValue("Themes.Dark")]
        [InternalUseOnly]
        public static Theme CurrentTheme
        {
            get { return mSettings.CurrentTheme; }
            set
            {
                // Null is rejected before any state is touched, so a failed set leaves the
                // previous theme in place.
                if (value == null)
                    throw new ArgumentNullException("value", "CurrentTheme cannot be set to null value.");
                
                // Listeners are notified before UpdateTheme runs, so a handler that reads toolbar
                // brushes during the notification still sees the values from the previous theme.
                mSettings.CurrentTheme = value;
                NotifyPropertyChanged("CurrentTheme");
                UpdateTheme();
            }
        }
        #endregion 

        #region InternalOverridableServices

        /// <summary>
        /// A default handler is installed up front, so InvokeHelp has something to execute unless a
        /// caller assigns null.
        /// </summary>
        private static ICommand mCommandHandler = new DefaultCommandHandler();

        [InternalUseOnly]
        public static ICommand CommandHandler
        {
            get { return mCommandHandler; }
            set
            {

                // Reassigning the same instance returns early, so no duplicate PropertyChanged
                // notification is raised.
                if (object.ReferenceEquals(mCommandHandler, value))
                    return;

                mCommandHandler = value;
                ComponentManager.NotifyPropertyChanged("CommandHandler");
            }
        }

        /// <summary>
        /// Null by default; while it stays null, InvokeHelp falls back to CommandHandler.
        /// </summary>
        private static IComponentHostService mHostService = null;
        /// <summary>
        /// If the application implements a class that supports the 
        /// IComponentHostService interface, then it should set its instance
        /// of that class to this property at startup.
        /// This will allow the Ribbon to call out to the host application
        /// to request services such as launching Help, etc.
        /// </summary>
        [InternalUseOnly]
        public static IComponentHostService HostService
        {
            get { return mHostService; }
            set
            {
                if (object.ReferenceEquals(mHostService, value))
                    return;

                mHostService = value;
                ComponentManager.NotifyPropertyChanged("HostService");
            }
        }

		#endregion

		#region Actions

        /// <summary>
        /// The editable settings for displaying tooltips.
        /// </summary>
        [InternalUseOnly]
        public static AdInternal.Windows.ToolTipSettings ToolTipSettings
        {
            get { return mToolTipSettings; }
        }
        /// <summary>
        /// Created once and returned by reference, so edits made through ToolTipSettings are shared
        /// by every caller.
        /// </summary>
        private static ToolTipSettings mToolTipSettings = new ToolTipSettings();

		/// <summary>
		/// Processes a key message based on the key tips that are visible.
		/// </summary>
		/// <param name="message">The Windows message.</param>
		/// <param name="wParam">The WPARAM parameter.</param>
		/// <param name="lParam">The LPARAM parameter.</param>
		/// <param name="hwnd">The handle to the window.</param>
		/// <returns>True if the message was processed and should not be processed by the application.</returns>
        [InternalUseOnly]
		public static bool ProcessKey(uint message, IntPtr wParam, IntPtr lParam, IntPtr hwnd)
		{
            // Packs the raw window message fields into the hook structure that the key tip manager
            // expects; the return value is true when the key tips consumed the message.
            NativeMethods.CWPSTRUCT msg;
            msg.lParam = lParam;
            msg.wParam = wParam;
            msg.message = message;
            msg.hwnd = hwnd;

            return ComponentManager.Settings.KeyTipManager.ProcessKey(msg);
		}

		/// <summary>
		/// Processes the Help key to toggle Help popups.
		/// </summary>
		/// <returns>True if the ID_Help message was processed and should not be processed by the application.</returns>
        [InternalUseOnly]
		public static bool ProcessHelp()
		{
            return AdInternal.Windows.ToolTip.ProcessHelp();
		}

		#endregion

        #region LoadSave

        /// <summary>
        /// One filer instance is shared by LoadState and SaveState, so both operate on the same
        /// in-memory document.
        /// </summary>
        static XmlFiler mState = new XmlFiler();

        /// <summary>
        /// Loads the UI state from an xml stream.
        /// </summary>
        /// <param name="xml">The stream of xml to load state from.</param>
        [InternalUseOnly]
        public static void LoadState(string xml)
        {
            // Loading must come before ApplyState, which navigates the document that was just
            // loaded.
            mState.Load(xml);
            ApplyState();
                  
        }

        /// <summary>
        /// Saves the UI state to an xml stream.
        /// </summary>
        [InternalUseOnly]
        public static string SaveState()
        {
            // The quick access toolbar layout is written into the filer first, so Save serializes
            // the current layout and not a stale one.
            CaptureState();

            return mState.Save();
        }

        private static void ApplyState()
        {
            // If the loaded document has no QuickAccessToolBar node under the root, nothing is
            // applied and the current layout stays unchanged.
            if (mState == null)
                return;

            mState.MoveToRoot();
            if (!mState.MoveToNode("QuickAccessToolBar", null))
                return;

            object data = null;
            // The location is applied only when the enum value could be read, and the property
            // setter ignores a value equal to the current one.
            if (mState.ReadEnum("Location", typeof(QuickAccessToolBarLocation), ref data))
                ComponentManager.QuickAccessToolBarLocation = (QuickAccessToolBarLocation)data;

            // Reads from the same QuickAccessToolBar node that CaptureState writes, so the node
            // layout here must match the one produced on save.
            QuickAccessToolBar.ApplyState(mState, false);
        }

        private static void CaptureState()
        {
            // Writes a QuickAccessToolBar node holding the Location enum followed by whatever the
            // toolbar source records, which is the structure ApplyState reads back.
            mState.MoveToRoot();
            mState.CreateNode("QuickAccessToolBar", null);
            mState.WriteEnum("Location", typeof(QuickAccessToolBarLocation), QuickAccessToolBarLocation);
            QuickAccessToolBar.CaptureState(mState);
        }

        #endregion

        #region Resources
        static ImageSource mMissingImage = null;
        static ImageSource mMissingLargeImage = null;
        /// <summary>
        /// Points to an icon resource that may contain several frames; LoadMissingImage picks the
        /// small and large images from it.
        /// </summary>
        static Uri mMissingImageUri = new Uri("pack://application:,,,/AlneRa;component/Resources/Images/MissingImage.ico");

        /// <summary>
        /// Loaded lazily; if the icon yields no frames the field stays null, so every access
        /// retries the load and returns null.
        /// </summary>
        internal static ImageSource MissingImage
        {
            get 
            {
                if (mMissingImage == null)
                    LoadMissingImage();

                return mMissingImage; 
            }
        }

        internal static ImageSource MissingLargeImage
        {
            get
            {
                if (mMissingLargeImage == null)
                    LoadMissingImage();

                return mMissingLargeImage;
            }
        }

        /// <summary>
        /// Uses the first two frames of the icon: the narrower one becomes the small image and the
        /// wider one the large image.
        /// </summary>
        private static void LoadMissingImage()
        {
            ReadOnlyCollection<System.Windows.Media.Imaging.BitmapFrame> frames = RibbonUtil.LoadImage(mMissingImageUri);
            if (frames != null && frames.Count > 1)
            {
                System.Windows.Media.Imaging.BitmapFrame bitmap1 = frames[0];
                System.Windows.Media.Imaging.BitmapFrame bitmap2 = frames[1];

                // For widths 16 and 32, the 16-wide frame becomes MissingImage and the 32-wide
                // frame MissingLargeImage; when both widths are equal, both fields receive the
                // second frame.
                mMissingImage = (bitmap1.Width < bitmap2.Width) ? bitmap1 : bitmap2;
                mMissingLargeImage = (bitmap1.Width > bitmap2.Width) ? bitmap1 : bitmap2;
            }
            else if (frames != null && frames.Count > 0)
            {
                // A single-frame icon supplies the same bitmap for both sizes.
                mMissingImage = frames[0];
                mMissingLargeImage = frames[0];
            }
        }
        #endregion

        /// <summary>
        /// Created on first access to ApplicationMenu and never replaced afterwards.
        /// </summary>
        static ApplicationMenu mApplicationMenu = null;
        static IntPtr mApplicationWindow;

        /// <summary>
        /// ApplicationWindow must be set before the menu is first accessed, because the owner of
        /// the menu window is assigned only here, once, at creation.
        /// </summary>
        private static void CreateApplicationMenu()
        {
            if (mApplicationMenu != null)
                return;

            mApplicationMenu = new ApplicationMenu();

            if (ComponentManager.ApplicationWindow != IntPtr.Zero)
            {
                // Giving the menu window the application's native handle as its owner ties the WPF
                // window to the host frame window.
                WindowInteropHelper helper = new WindowInteropHelper(mApplicationMenu.MenuWindow);
                helper.Owner = ComponentManager.ApplicationWindow;
            }
        }

        /// <summary>
        /// The toolbar source lives on the toolbar tray held by Settings, so every access returns
        /// the same shared source.
        /// </summary>
        [PublicApi]
        public static QuickAccessToolBarSource QuickAccessToolBar
        {
            get
            {
                ComponentSettings settings = ComponentManager.Settings;
                if (settings != null) {
                    return settings.QuickAccessToolBarTray.Source;
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets and Sets the location of the QuickAccessToolBar.
        /// </summary>
        [DefaultValue(QuickAccessToolBarLocation.AboveRibbon)]
        [InternalUseOnly]
        public static QuickAccessToolBarLocation QuickAccessToolBarLocation
        {
            get { return ComponentManager.Settings.QuickAccessToolBarLocation; }
            set
            {
                // Setting the current value returns early, so no notification is raised.
                if (value == ComponentManager.Settings.QuickAccessToolBarLocation)
                    return;

                ComponentManager.Settings.QuickAccessToolBarLocation = value;
                NotifyPropertyChanged("QuickAccessToolBarLocation");
            }
        }

        /// <summary>
        /// These stay null until one of the CreateInfoCenter methods runs; a non-null toolbar marks
        /// the info center as already created.
        /// </summary>
        static InfoToolbar mInfoCenterToolBar = null;
        static System.Windows.Interop.HwndSource mInfoCenterToolBarHost = null;
        static PaletteMgr mInfoCenterPalleteManager = null;
        /// <summary>
        /// Recorded by the three-argument CreateInfoCenter overload and exposed through
        /// DelayLoadInfoCenter.
        /// </summary>
        static bool mbLoadOnUserInteraction = false;

        [InternalUseOnly]
        public static InfoToolbar InfoCenterToolBar
        {
            get { return mInfoCenterToolBar; }
        }

        [InternalUseOnly]
        public static PaletteMgr InfoCenterPaletteManager
        {
            get { return mInfoCenterPalleteManager; }
        }

        [InternalUseOnly]
        public static System.Windows.Interop.HwndSource InfoCenterToolBarHost
        {
            get
            {
                return mInfoCenterToolBarHost;
            }
            set
            {
                if (object.ReferenceEquals(mInfoCenterToolBarHost, value))
                    return;

                mInfoCenterToolBarHost = value;
                ComponentManager.NotifyPropertyChanged("InfoCenterToolBarHost");
            }
        }

        [PrivateUseOnly]
        internal static bool DelayLoadInfoCenter
        {
            get
            {
                return mbLoadOnUserInteraction;
            }
        }

        /// <summary>
        /// Can succeed only once per process; any later call to this method or to
        /// CreateHelpOnlyInfoCenter throws InvalidOperationException.
        /// </summary>
        [InternalUseOnly]
        public static void CreateInfoCenter(IntPtr hwndApplicationFrame, ICommunicationCenterConnector connector)
        {
            // Every argument is validated before any field is assigned, so a rejected call leaves
            // the info center uncreated and a later call can still succeed.
            if (mInfoCenterToolBar != null)
                throw new InvalidOperationException("The info center has already been initialized for the application.");
            if (connector == null)
                throw new ArgumentNullException("connector");
            if (hwndApplicationFrame == IntPtr.Zero)
                throw new ArgumentNullException("hwndApplicationFrame");
            if (!NativeMethods.IsWindow(hwndApplicationFrame))
                throw new ArgumentException("The specified window handle is not valid.", "hwndApplicationFrame");

            mInfoCenterToolBar = new InfoToolbar(false);
            mInfoCenterPalleteManager = new PaletteMgr(connector, mInfoCenterToolBar);

            // Runs after mInfoCenterToolBar is assigned, because UpdateInfoCenterTheme returns
            // early while the toolbar is null.
            UpdateInfoCenterTheme();

            // Assigning through the property raises PropertyChanged for InfoCenterToolBarHost.
            InfoCenterToolBarHost = mInfoCenterToolBar.CreateHwndSource(hwndApplicationFrame);
        }

        [InternalUseOnly]
        public static void CreateInfoCenter(IntPtr hwndApplicationFrame, ICommunicationCenterConnector connector, bool loadOnUserInteraction)
        {
            // The flag is stored first and then the two-argument overload does the validation and
            // creation.
            mbLoadOnUserInteraction = loadOnUserInteraction;
            CreateInfoCenter(hwndApplicationFrame, connector);
        }

        /// <summary>
        /// Builds a toolbar limited to help with no palette manager, so InfoCenterPaletteManager
        /// stays null after this call.
        /// </summary>
        [InternalUseOnly]
        public static void CreateHelpOnlyInfoCenter(IntPtr hwndApplicationFrame)
        {
            if (mInfoCenterToolBar != null)
                throw new InvalidOperationException("The info center has already been initialized for the application.");
            if (hwndApplicationFrame == IntPtr.Zero)
                throw new ArgumentNullException("hwndApplicationFrame");
            if (!NativeMethods.IsWindow(hwndApplicationFrame))
                throw new ArgumentException("The specified window handle is not valid.", "hwndApplicationFrame");

            // Unlike the full info center, no theme is applied here; the toolbar gets its theme
            // only on the next UpdateTheme or gradient change.
            mInfoCenterToolBar = new InfoToolbar(true);
            InfoCenterToolBarHost =  mInfoCenterToolBar.CreateHwndSource(hwndApplicationFrame);
        }

        /// <summary>
        /// Sources are searched in insertion order and the first match wins; the static constructor
        /// adds the quick access toolbar first.
        /// </summary>
        static Collection<IPersistentObjectSource> mPersistentSources = new Collection<IPersistentObjectSource>();
        // No initializer: mSettings, the first static field, already loads it while the type
        // initializes (themes, QAT), and an "= null" here would run later and drop that copy.
        static ResourceDictionary mResourceDictionary;
        static ResourceDictionary mGenericResourceDictionary = null;
        static bool mbIsApplicationButtonVisible = false;
        static bool mbIsApplicationButtonEnabled = true;
        static bool mbIsApplicationFrameEnabled = true;

        /// <summary>
        /// Adds a persistent source for use in converting objects to and from strings.
        /// </summary>
        /// <param name="source">The persistent source to add.</param>
        /// <remarks>
        /// Typically, the host application only needs to set this once for each source.
        /// There are default sources provided for the ribbon, and the quick access toolbar.
        /// This method allows for resolution of particular ribbon item object to a string cookie
        /// and visa-versa.
        /// </remarks>
        [PublicApi]
        public static void AddPersistentObjectSource(IPersistentObjectSource source)
        {
            // The quick access toolbar can only be the very first source added, which is what the
            // static constructor does while the collection is still empty; any later attempt to
            // add it throws.
            if (mPersistentSources.Count > 0 &&
                object.ReferenceEquals(ComponentManager.QuickAccessToolBar, source))
            {
                throw new InvalidOperationException("The quick access toolbar cannot be added to the persistent ribbon item sources");
            }
            // Collection.Add does not check for duplicates, so adding the same source twice makes
            // it appear twice in the lookup order.
            mPersistentSources.Add(source);
        }

        /// <summary>
        /// Removes a persistent ribbon item source.
        /// </summary>
        /// <param name="source">The source to remove.</param>
        [PublicApi]
        public static void RemovePersistentObjectSource(IPersistentObjectSource source)
        {
            // The quick access toolbar source is permanent; removing a source that was never added
            // simply does nothing.
            if (object.ReferenceEquals(ComponentManager.QuickAccessToolBar, source))
            {
                throw new InvalidOperationException("The quick access toolbar cannot be removed from the persistent ribbon item sources");
            }
            mPersistentSources.Remove(source);
        }

        [PublicApi]
        public static Object GetObjectFromCookie(string cookie)
        {
            // Returns the first non-null object from any source, or null when no source recognizes
            // the cookie.
            foreach (IPersistentObjectSource source in mPersistentSources)
            {
                object obj;
                obj = source.GetObjectFromCookie(cookie);
                if (obj != null)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Looks up a cookie used for serialization for a given object.
        /// </summary>
        /// <param name="obj">The object to lookup.</param>
        /// <returns>a serialization cookie for the given object.</returns>
        [PublicApi]
        public static string GetCookieForObject(Object obj)
        {
            // A source returning null or an empty string is skipped, so the lookup goes on to the
            // next source; null means no source recognized the object.
            foreach (IPersistentObjectSource source in mPersistentSources)
            {
                string cookie = source.GetCookieForObject(obj);
                if (!String.IsNullOrEmpty(cookie))
                    return cookie;
            }

            return null;
        }

        [PublicApi]
        public static bool IsCIPEnabled
        {
            // Plain storage with no change notification; the default is true.
            get { return mbIsCIPEnabled; }
            set { mbIsCIPEnabled = value; }
        }


        /// <summary>
        /// Initialize the singleton ComponentManager and listens to Quick Access Toolbar changes
        /// </summary>
		static ComponentManager()
		{
            // Registers the quick access toolbar as the first persistent source and listens for
            // its menu bar visibility so the toolbar themes can be reselected.
            AddPersistentObjectSource(ComponentManager.QuickAccessToolBar);

            ComponentManager.QuickAccessToolBar.PropertyChanged += new PropertyChangedEventHandler(QuickAccessToolBar_PropertyChanged);
		}

        private static void QuickAccessToolBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toolbar themes depend on IsMenuBarVisible, so a change reassigns CurrentTheme, and
            // its setter then runs UpdateTheme.
            if(e.PropertyName == "IsMenuBarVisible")
            {
                // Replaces the current theme with the built-in theme of the same color type, so a
                // custom theme object is swapped for the stock Dark or Light one.
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    ComponentManager.CurrentTheme = Autodesk.Internal.Windows.Themes.Dark;
                }
                else
                {
                    ComponentManager.CurrentTheme = Autodesk.Internal.Windows.Themes.Light;
                }
            }
        }


        /// <summary>
        /// Set only through the internal setter of Ribbon, which also keeps the ribbon registered
        /// as a persistent source.
        /// </summary>
        private static RibbonControl mMainRibbon = null;

        [InternalUseOnly]
		public static RibbonControl Ribbon
		{
			get { return mMainRibbon; }
			internal set 
			{
                if (object.ReferenceEquals(mMainRibbon, value))
                    return;

                // The previous ribbon is unregistered as a persistent source before it loses
                // main-ribbon status.
                if (mMainRibbon != null)
                {
                    ComponentManager.RemovePersistentObjectSource(mMainRibbon);

                    RibbonControl ribbon = mMainRibbon;
                    // The setter for IsMainRibbon will set the value back to null, so have to set
                    // it here before setting IsMainRibbon to false.
                    mMainRibbon = null;
                    ribbon.IsMainRibbon = false;
                }
                mMainRibbon = value;

                if (mMainRibbon != null)
                {
                    // Appended after the quick access toolbar, so cookie lookups still try the
                    // toolbar first.
                    ComponentManager.AddPersistentObjectSource(mMainRibbon);
                }
                
                ComponentManager.NotifyPropertyChanged("Ribbon");
			}
		}

        /// <summary>
        /// Determines whether the application button (QAT or application menu) is visible.
        /// Host application is responsible for hiding the button when it is
        /// hosting another widget such as a Palette.
        /// Defaults to false.
        /// </summary>
        [PrivateUseOnly]
        public static bool IsApplicationButtonVisible
        {
            get { return mbIsApplicationButtonVisible; }
            set
            {
                // Unchanged values return early, so the notification fires only on real changes;
                // the two setters below follow the same pattern.
                if (mbIsApplicationButtonVisible == value) return;

                mbIsApplicationButtonVisible = value;
                NotifyPropertyChanged("IsApplicationButtonVisible");
            }
        }
        /// <summary>
        /// Determines whether the application button (QAT or application menu) is enabled.
        /// Host application is responsible for disabling the button when it is
        /// hosting another widget such as a Palette.
        /// Defaults to true.
        /// </summary>
        [PrivateUseOnly]
        public static bool IsApplicationButtonEnabled
        {
            get { return mbIsApplicationButtonEnabled; }
            set
            {
                if (mbIsApplicationButtonEnabled == value) return;

                mbIsApplicationButtonEnabled = value;
                NotifyPropertyChanged("IsApplicationButtonEnabled");
            }
        }

        /// <summary>
        /// Determines whether the application frame (Ribbon and QAT) are enabled.  If false,
        /// IsApplicationButtonEnabled and IsApplicationButtonVisible are both overridden to false.
        /// Defaults to true.
        /// </summary>
        [PrivateUseOnly]
        public static bool IsApplicationFrameEnabled
        {
            // The getter returns only the stored flag.
            get { return mbIsApplicationFrameEnabled; }
            set
            {
                if (mbIsApplicationFrameEnabled == value) return;

                mbIsApplicationFrameEnabled = value;
                NotifyPropertyChanged("IsApplicationFrameEnabled");
            }
        }

        #region HelpButton

        private static RibbonMenuButton mHelpButton = null;
        [InternalUseOnly]
        public static RibbonMenuButton HelpButton
        {
            get
            {
                if (mHelpButton == null)
                    InitializeHelpButton();

                return mHelpButton;
            }
        }

        /// <summary>
        /// The Text, Name and Id values and the image and tooltip from the Resources dictionary are
        /// set once, on first access to HelpButton.
        /// </summary>
        private static void InitializeHelpButton()
        {
            mHelpButton = new RibbonMenuButton();
            mHelpButton.Text = mHelpButton.Name = "Help";
            mHelpButton.Id = "ID_Help";
            // Reading Resources loads the XAML dictionary on first use; a key missing from it
            // leaves the image or tooltip null.
            mHelpButton.Image = (System.Windows.Media.ImageSource)Resources["HelpImage"];
            mHelpButton.ToolTip = Resources["HelpButtonToolTip"];
            mHelpButton.IsSplit = true;
            mHelpButton.IsSynchronizedWithCurrentItem = false;
            // Clicks are routed to a dedicated help handler and not to the global CommandHandler.
            mHelpButton.CommandHandler = new HelpButtonCommandHandler();
        }
        #endregion

		#region internal commands and events

        /// <summary>
        /// A host service takes precedence and ends the call; without one, tooltip help requests
        /// are dropped and any other element is passed to CommandHandler.
        /// </summary>
        internal static void InvokeHelp(object elem)
        {
            if (mHostService != null)
            {
                mHostService.InvokeHelp(elem);
                return;
            }

            if (elem is AdInternal.Windows.ToolTip)
                return;

            if (mCommandHandler != null)
            {
                mCommandHandler.Execute(elem);
            }
        }

        internal static void FireItemInitializedEvent(RibbonItem item)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null reference; the other raise methods do the same.
            EventHandler<RibbonItemEventArgs> handler = ComponentManager.ItemInitialized;
            if (handler != null)
                handler(null, new RibbonItemEventArgs(item));
        }

        /// <summary>
        /// The event is raised with the tooltip as sender; handlers get RibbonItemToolTipEventArgs
        /// when a target item can be resolved, otherwise the original event args.
        /// </summary>
        internal static void FireToolTipOpened(AdInternal.Windows.ToolTip tooltip, EventArgs e)
        {
            EventHandler handler = ComponentManager.ToolTipOpened;
            if (handler != null)
            {
                RibbonItem item = GetToolTipTargetItem(tooltip);
                EventArgs args = null;

                if (item != null)
                {
                    // Opening marks the item as having shown its tooltip at least once; the flag
                    // is never cleared here.
                    args = new RibbonItemToolTipEventArgs(item);

					// keep track if tooltip has been opened already
					if (!item.IsToolTipOpenedOnce)
						item.IsToolTipOpenedOnce = true;
                }
                else
                    args = e;

                handler(tooltip, args);
            }
        }

        internal static void FireToolTipClosed(AdInternal.Windows.ToolTip tooltip, EventArgs e)
        {
            EventHandler handler = ComponentManager.ToolTipClosed;
            if (handler != null)
            {
                // Resolves the target item the same way as on open, so handlers can pair open and
                // close notifications by item.
                RibbonItem item = GetToolTipTargetItem(tooltip);
                EventArgs args = null;

                if (item != null)
                {
                    args = new RibbonItemToolTipEventArgs(item);
                }
                else
                    args = e;                

                handler(tooltip, args);
            }
        }

        internal static void FireKeyTipsOpening()
        {
            EventHandler handler = ComponentManager.KeyTipsOpening;
            if (handler != null)
            {
                // Raised with a null sender so the host can add key tips for ribbon elements
                // created at run time before they are shown.
                handler(null, EventArgs.Empty);
            }
        }

        internal static object GetGenericResourceStrict(string sName)
        {
            // A ResourceDictionary lookup yields null for a missing key, which is turned into an
            // exception so a missing theme resource fails right away instead of later.
            object resource = GenericResources[sName];

            if (resource == null)
                throw new System.Resources.MissingManifestResourceException(
                        String.Format(null, "Resource {0} could not be located", sName));

            return resource;
        }

        /// <summary>
        /// Loaded from the assembly's relative pack URI on first access and cached for the rest of
        /// the process.
        /// </summary>
        internal static ResourceDictionary Resources
        {
            get 
            {
                if (mResourceDictionary == null)
                {
                    Uri uri = new Uri("/AlneRa;component/Resources/Resource.xaml", UriKind.Relative);
                    mResourceDictionary = (ResourceDictionary)Application.LoadComponent(uri);
                }

                return mResourceDictionary; 
            }
        }

        /// <summary>
        /// Loaded lazily from the generic theme dictionary in the same way and cached.
        /// </summary>
        internal static ResourceDictionary GenericResources
        {
            get
            {
                if (mGenericResourceDictionary == null)
                {
                    Uri uri = new Uri("/AlneRa;component/Themes/generic.xaml", UriKind.Relative);
                    mGenericResourceDictionary = (ResourceDictionary)Application.LoadComponent(uri);
                }

                return mGenericResourceDictionary;
            }
        }

        private static RibbonItem GetToolTipTargetItem(AdInternal.Windows.ToolTip tooltip)
        {
            // For a list button that tracks its current item, the tooltip is attributed to that
            // current item; otherwise the data context is used, which yields null when it is not a
            // RibbonItem.
            RibbonListButton listButton = tooltip.DataContext as RibbonListButton;

            if (listButton != null &&
                listButton.IsSynchronizedWithCurrentItem &&
                listButton.Current != null)
            {
                return listButton.Current;
            }
            else
            {
                return tooltip.DataContext as RibbonItem;
            }
        }


        #endregion

        #region Gradients

        /// <summary>
        /// Defaults to true, so the active brushes are used until the host reports that the
        /// application is inactive.
        /// </summary>
        private static bool mbIsApplicationActive = true;

        [PrivateUseOnly]
        [DefaultValue(true)]
        public static bool IsApplicationActive
        {
            get { return mbIsApplicationActive; }
            set
            {
                if (mbIsApplicationActive == value)
                    return;

                // A change switches the application frame gradient and the toolbar brushes between
                // their active and inactive variants through UpdateTheme.
                mbIsApplicationActive = value;
                NotifyPropertyChanged("IsApplicationActive");

                UpdateTheme();
            }            
        }



        #endregion

        /// <summary>
        /// Decides whether the toolbar themes come from the dynamic gradient set (false) or the
        /// composition set, which also takes menu bar visibility into account.
        /// </summary>
        private static bool mbIsVistaCompositionEnabled = false;

        /// <summary>
        /// Gets or sets whether desktop composition (glass) is enabled.
        /// </summary>
        [DefaultValue(false)]
        public static bool IsVistaCompositionEnabled
        {
            get { return mbIsVistaCompositionEnabled; }
            set
            {
                if (mbIsVistaCompositionEnabled == value)
                    return;

                mbIsVistaCompositionEnabled = value;

                NotifyPropertyChanged("IsVistaCompositionEnabled");

                UpdateTheme();
            }
        }

        /// <summary>
        /// Backing field for IsCIPEnabled; unlike the other flags it raises no notification.
        /// </summary>
        static bool mbIsCIPEnabled = true;
        static LinearGradientBrush mQATGradientBrush = null;
        static LinearGradientBrush mInfoCenterGradientBrush = null;

        /// <summary>
        /// Returns true when the brush was just created or its colors changed, and false when both
        /// colors already match.
        /// </summary>
        private static bool IsGradientBrushUpdateNeeded(ref LinearGradientBrush brushInUse, Color colorTop, Color colorBottom)
        {
            if (brushInUse == null)
            {
                // The 90-degree angle gives a vertical gradient with colorTop at the top and
                // colorBottom at the bottom.
                brushInUse = new LinearGradientBrush(colorTop, colorBottom, 90);
            }
            else
            {
                // Expects exactly the two gradient stops that the constructor above creates.
                if (colorTop == brushInUse.GradientStops[0].Color && colorBottom == brushInUse.GradientStops[1].Color)
                {
                    return false;
                }
                // The existing brush is updated in place, so every drawing already using it picks
                // up the new colors.
                brushInUse.GradientStops[0].Color = colorTop;
                brushInUse.GradientStops[1].Color = colorBottom;
            }
            return true;
        }

        [PrivateUseOnly]
        public static void SetQuickAccessToolBarGradientBrush(Color colorTop, Color colorBottom)
        {
            // Repeating a call with the same two colors returns here without touching resources or
            // themes.
            bool bNeeded = IsGradientBrushUpdateNeeded(ref mQATGradientBrush, colorTop, colorBottom);
            if (!bNeeded)
                return;

            // Looks the drawing brush up in the library's own Resources dictionary, which must
            // define it; otherwise this throws.
            DrawingBrush drawingBrushQAT = ComponentManager.Resources["QuickAccessToolBar_DynamicGradientBrush"] as DrawingBrush;
            if (drawingBrushQAT == null)
                    throw new InvalidOperationException("QuickAccessToolBar_DynamicGradientBrush is not found in xaml resource");

            DrawingGroup imageDrawingGroup = drawingBrushQAT.Drawing as DrawingGroup;
            if (imageDrawingGroup != null && imageDrawingGroup.Children.Count > 0)
            {
                // The first child of the drawing group gets the shared gradient brush as its fill.
                GeometryDrawing geometryDrawing = (GeometryDrawing)imageDrawingGroup.Children[0];
                geometryDrawing.Brush = mQATGradientBrush;
            }
            // The quick access toolbar theme is reselected and its brushes refreshed so the new
            // gradient becomes visible.
            UpdateQuickAccessToolBarTheme();
        }

        [PrivateUseOnly]
        public static void SetInfoCenterGradientBrush(Color colorTop, Color colorBottom)
        {
            
            // Follows the same sequence as the quick access toolbar version, but uses the info
            // center brush and resource key.
            bool bNeeded = IsGradientBrushUpdateNeeded(ref mInfoCenterGradientBrush, colorTop, colorBottom);
            if (!bNeeded)
                return;

            DrawingBrush drawingBrushInfoCenter = ComponentManager.Resources["InfoCenterToolBar_DynamicGradientBrush"] as DrawingBrush;
            if (drawingBrushInfoCenter == null)
                    throw new InvalidOperationException("InfoCenterToolBar_DynamicGradientBrush is not found in xaml resource");

            DrawingGroup imageDrawingGroup = drawingBrushInfoCenter.Drawing as DrawingGroup;
            if (imageDrawingGroup != null && imageDrawingGroup.Children.Count > 0)
            {
                GeometryDrawing geometryDrawing = (GeometryDrawing)imageDrawingGroup.Children[0];
                geometryDrawing.Brush = mInfoCenterGradientBrush;
            }

            // Has no effect if the info center has not been created yet, although the gradient
            // brush has already been stored.
            UpdateInfoCenterTheme();
        }

        /// <summary>
        /// Shared entry point for any change to the theme, activation state or composition state.
        /// </summary>
        private static void UpdateTheme()
        {
            ApplicationFrameTheme theme = mSettings.CurrentTheme.ApplicationFrame;

            // Selects the frame gradient that matches IsApplicationActive before the toolbars are
            // updated.
            theme.CurrentGradient = IsApplicationActive ? theme.ActiveGradient : theme.InactiveGradient;
            UpdateQuickAccessToolBarTheme();
            UpdateInfoCenterTheme();
        }

        /// <summary>
        /// Chooses the toolbar theme from location, composition, color type and menu bar
        /// visibility; for example, above the ribbon with composition enabled, a dark theme and a
        /// visible menu bar gives DarkQuickAccessToolBarWithMenuBar.
        /// </summary>
        private static void UpdateQuickAccessToolBarTheme()
        {
            ToolBarTheme theme;

            // Below the ribbon, composition and menu bar visibility are ignored and only the color
            // type decides.
            if (QuickAccessToolBarLocation == QuickAccessToolBarLocation.BelowRibbon)
            {
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DarkQuickAccessToolBar;
                }
                else
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.LightQuickAccessToolBar;
                }
            }
            else if (IsVistaCompositionEnabled == false)
            {
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DynamicDarkQuickAccessToolBar;
                }
                else
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DynamicLightQuickAccessToolBar;
                }
            }
            else
            {
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    if (ComponentManager.QuickAccessToolBar.IsMenuBarVisible)
                    {
                        theme = Internal.Windows.ToolBars.ToolBarThemes.DarkQuickAccessToolBarWithMenuBar;
                    }
                    else
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DarkQuickAccessToolBar;
                    }
                    
                }
                else
                {
                    if (ComponentManager.QuickAccessToolBar.IsMenuBarVisible)
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.LightQuickAccessToolBarWithMenuBar;
                    }
                    else
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.LightQuickAccessToolBar;
                    }
                    
                }
            }

            // The same theme object goes to both the toolbar source and its tray, so the tray
            // update below also refreshes the toolbar's brushes.
            ComponentManager.QuickAccessToolBar.Theme = theme;
            ComponentManager.Settings.QuickAccessToolBarTray.Theme = theme;

            UpdateTheme((ToolBarTraySource)ComponentManager.Settings.QuickAccessToolBarTray, mbIsApplicationActive);

            
        }

        private static void UpdateInfoCenterTheme()
        {
            // Nothing to theme until CreateInfoCenter or CreateHelpOnlyInfoCenter has run.
            if (ComponentManager.InfoCenterToolBar == null)
                return;

            ToolBarTheme theme;
            // The info center ignores toolbar location; otherwise the choice follows the quick
            // access toolbar, including its menu bar visibility.
            if (!IsVistaCompositionEnabled)
            {
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DynamicDarkInfoCenterToolBar;
                }
                else
                {
                    theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DynamicLightInfoCenterToolBar;
                }
            }
            else
            {
                if (ComponentManager.CurrentTheme.ColorType == Autodesk.Internal.Windows.ThemeColorType.Dark)
                {
                    if (ComponentManager.QuickAccessToolBar.IsMenuBarVisible)
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DarkInfoCenterToolBarWithMenuBar;
                    }
                    else
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.DarkInfoCenterToolBar;
                    }
                }
                else
                {
                    if (ComponentManager.QuickAccessToolBar.IsMenuBarVisible)
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.LightInfoCenterToolBarWithMenuBar;
                    }
                    else
                    {
                        theme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.LightInfoCenterToolBar;
                    }
                }
            }

            ComponentManager.InfoCenterToolBar.Source.Theme = theme;

            UpdateTheme(ComponentManager.InfoCenterToolBar.Source, mbIsApplicationActive);
        }

        /// <summary>
        /// A null source is ignored; otherwise the call goes to the overload that takes a theme.
        /// </summary>
        internal static void UpdateTheme(ToolBarSource source, bool IsAppActive)
        {
            if (source != null)
                UpdateTheme(source.Theme, IsAppActive);
        }

        internal static void UpdateTheme(ToolBarTraySource source, bool IsAppActive)
        {
            if (source != null)
                UpdateTheme(source.Theme, IsAppActive);
        }

        /// <summary>
        /// Copies the active or inactive brush and border brush into the current slots, based on
        /// the IsApplicationActive property.
        /// </summary>
        internal static void UpdateTheme(ToolBarTheme theme, bool IsAppActive)
        {
            if (theme != null)
            {
                theme.CurrentBrush = IsApplicationActive ? theme.ActiveBrush : theme.InactiveBrush;
                theme.CurrentBorderBrush = IsApplicationActive ? theme.ActiveBorderBrush : theme.InactiveBorderBrush;
            }
        }


        /// <summary>
        /// Raised with a null sender because the class is static; the event args name the property
        /// that changed.
        /// </summary>
        static private void NotifyPropertyChanged(string propertyName)
        {
            EventHandler<PropertyChangedEventArgs> callback = ComponentManager.PropertyChanged;
            if (callback != null)
            {
                callback(null, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised with the command parameter as sender, before the command itself executes.
        /// </summary>
        internal static void OnPreviewExecute(object param)
        {
            EventHandler callback = ComponentManager.PreviewExecute;

            EventArgs e = new EventArgs();

            if (callback != null)
                callback(param, e);
        }
	}
}
