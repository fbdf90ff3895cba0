/*
 * Connects the information toolbar's buttons to their palettes and keeps those palettes fed with
 * results. The constructor loads the profile configuration and subscribes to toolbar events. The
 * first idle moment, button click or poll calls FirstInvoke, which builds the button/palette pairs
 * and their sources once per profile and arms the poll timer. Timer callbacks start one background
 * worker per source, and the results are passed to the palettes through each palette's Dispatcher.
 * Settings changes flow back through ConfigurationPropertyChanged or OnSettingsChanged, which
 * rebuild sources, adjust category capacities and re-arm polling. A single live instance is
 * published in the static mManager so that the static helpers can reach it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Resources;
using System.Windows.Ink;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Globalization;
using System.Threading;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using Autodesk.Private.InfoCenter;

// windows form items and methods
using Autodesk.Windows;
using System.Windows.Forms.Integration;
using Autodesk.InfoCenter;
using Autodesk.Internal.InfoCenter;
using Microsoft.Win32.SafeHandles;

namespace Autodesk.Internal.InfoCenter
{
	/// <summary>
	/// Manages the relationship between a toolbar button and its Information Center palette
	/// </summary>
	[InternalUseOnly]
	public class PaletteMgr : IDisposable
	{
		#region Member Variables
		/// <summary>
		/// Static helpers such as InvokeHelp, OnIcLaunch, ShowSettingsDlg and ShowDialog reach the
		/// live instance through this field; the constructor sets it and Dispose and the finalizer
		/// clear it.
		/// </summary>
		internal static PaletteMgr mManager = null;
		/// <summary>
		/// Shared by all instances and exposed through CommCenterConnector; it is passed by ref
		/// into the subscription and web search sources.
		/// </summary>
		private static ICommunicationCenterConnector mICommCenterConnector = null;
		private const string kIsysCfgFileName = "\\ISYS.CFG";

		// InfoCenter
		private static CultureInfo mCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
		/// <summary>
		/// Captured from whichever thread first touches the type; SetThreadCulture copies it and
		/// the UI culture onto other threads.
		/// </summary>
		private static CultureInfo mCurrentCulture = Thread.CurrentThread.CurrentCulture;
		private EventHandler<InfoToolbarItemClickedEventArgs> mICQueryHandler;
		static IsysUtilities mIsysUtil = null;
		internal static int DisplayDurationMaxValue = 2147483;
		private EventHandler<IcLaunchEventArgs> mIcLaunchHandler;
		private EventHandler<HelpEventArgs> mHelpClickedHandler;
		private EventHandler mSubAwareStatusReadyHandler;
		private EventHandler mSettingsDialogLaunchedHandler;
		private EventHandler mActivePaletteClosedHandler;
		private EventHandler mActivePalettePinToggledHandler;
		private EventHandler<SearchLocationClickedEventArgs> mSearchDropDownClickedHandler;
		/// <summary>
		/// True until FirstInvoke runs, and set back to true when the profile changes so that the
		/// pairs are rebuilt on the next entry point; Initialized reports its inverse.
		/// </summary>
		bool mFirstInvoke = true;

		InfoToolbar mToolbar = null;
		SearchOptions mSearchMenu = null;
		/// <summary>
		/// Holds BtnPalettePair objects in the order InitSources adds them, which is the order
		/// OnClickButton indexes with PaletteIndex.
		/// </summary>
		ArrayList mBtnPalettePairArray = null;
		/// <summary>
		/// Flat list of every source that was created, kept apart from the per-pair SourceArray
		/// lists.
		/// </summary>
		ArrayList mSourceArray = null;
		/// <summary>
		/// Pair whose palette was last shown; the show methods hide it before showing another pair.
		/// </summary>
		BtnPalettePair mActivePair = null;
		/// <summary>
		/// Poll workers still running; it is created lazily by StartThreadToPollNow and shrunk as
		/// each worker completes.
		/// </summary>
		ArrayList mThreadArray = null;


		/// <summary>
		/// Polling period from the last SetCommCenterPollTimer call; zero means no timed polling,
		/// which the settings handlers treat as the default poll time.
		/// </summary>
		TimeSpan mRecurringInterval = TimeSpan.Zero;
		CommCntrSource mCommCntrSource = null; // must register with CommCenter to get new item event
		FavoritesSource mFavSource = null; // must add items to favorites
		Configuration mConfiguration = null;
		String mSubAwareProductDownloadsUrl = null;
		Private.InfoCenter.SubAwareSource mSubAwareSrc = null;
		RssSource mCadMgrChannel = null;

		/// <summary>
		/// Guard flags that let the Init methods run once; the Load methods return early while
		/// their flag is false, because the pair they look up does not exist yet.
		/// </summary>
		bool initCommCntr = false;
		bool initSearch = false;
		bool initSubCtr = false;
		/// <summary>
		/// One-shot timer that is re-armed on every firing: first for the time left until the next
		/// due poll, then for each full interval.
		/// </summary>
		Timer mOffsetPollStartTime = null;
		/// <summary>
		/// mRootProfileKey falls back to mRootKey when the connector reports no profile, so
		/// registry data is always stored under a non-empty key.
		/// </summary>
		string mRootKey = null;
		string mRootProfileKey = null;
		#endregion

		#region Event Handlers

		/// <summary>
		/// Event handler triggered when there is a query from one of the palettes
		/// </summary>
		[InternalUseOnly]
		public event EventHandler<InfoToolbarItemClickedEventArgs> ICQuery
		{
			// Synchronized on an instance accessor takes a lock on this object, so concurrent add
			// and remove calls cannot lose a handler while the delegate is combined.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mICQueryHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mICQueryHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered when a client wants to launch an item
		/// </summary>
		[InternalUseOnly]
		public event EventHandler<IcLaunchEventArgs> IcLaunch
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mIcLaunchHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mIcLaunchHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered when a client wants to display a chm help file
		/// </summary>
		[InternalUseOnly]
		public event EventHandler<HelpEventArgs> HelpClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mHelpClickedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mHelpClickedHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered when SubAware Status is ready, so that client can initialize its SubAwareOptionSet
		/// </summary>
		[InternalUseOnly]
		public event EventHandler SubAwareStatusReady
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mSubAwareStatusReadyHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mSubAwareStatusReadyHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered after the information center settings are dispayed
		/// </summary>
		[InternalUseOnly]
		public event EventHandler SettingsDialogLaunched
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mSettingsDialogLaunchedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mSettingsDialogLaunchedHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered after the active palette is closed
		/// </summary>
		[InternalUseOnly]
		public event EventHandler ActivePaletteClosed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mActivePaletteClosedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mActivePaletteClosedHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered after the pin state of the active palette is toggled
		/// </summary>
		[InternalUseOnly]
		public event EventHandler ActivePalettePinToggled
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mActivePalettePinToggledHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mActivePalettePinToggledHandler -= value;
			}
		}

		/// <summary>
		/// Event handler triggered when an item is clicked on the search menu
		/// </summary>
		[InternalUseOnly]
		public event EventHandler<SearchLocationClickedEventArgs> SearchDropDownClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				mSearchDropDownClickedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				mSearchDropDownClickedHandler -= value;
			}
		}

		/// <summary>
		/// Called when Information Center dlls are loaded
		/// </summary>
		/// <param name="commCenterConn">communication center that Information Center is to use to get  
		/// profile information and currently selected help language.</param>
		/// <param name="toolbar">user interface created with the toolbar </param>
		[InternalUseOnly]
		public PaletteMgr(ICommunicationCenterConnector commCenterConn, InfoToolbar toolbar)
		{
			// Assigned before anything else, so the static helpers can reach this instance as soon
			// as construction begins.
			mManager = this;

			mICommCenterConnector = commCenterConn;
			// A null UI culture from the connector keeps the culture captured from the thread at
			// type load.
			CultureInfo tmp = mICommCenterConnector.CurrentUICulture();
			if (tmp != null)
			{
				mCurrentUICulture = tmp;
			}

			// make sure all new threads are in the same culture
			SetThreadCulture();
			mToolbar = toolbar;
			mBtnPalettePairArray = new ArrayList();
			mSourceArray = new ArrayList();

			// get roots

			mRootKey = mICommCenterConnector.ProductRootKey;
			// Profile change notifications are subscribed to only when a real profile key exists;
			// with no profile, everything is stored under the product root key and never switches.
			mRootProfileKey = mICommCenterConnector.CurrentProfileKey;
			if (mRootProfileKey == null || mRootProfileKey == String.Empty)
				mRootProfileKey = mRootKey;
			else
				mICommCenterConnector.CurrentProfileChanged += new EventHandler<EventArgs>(ClientCurrentProfileChanged);


			// get the configuration data
			mConfiguration = new Configuration(mRootProfileKey + "\\InfoCenter",
			  mICommCenterConnector.GetProductProfile().UserDataFilePath);
			// Settings are read before PropertyChanged is hooked, so loading them does not trigger
			// ConfigurationPropertyChanged and its registry write.
			mConfiguration.LoadFromRegistry();
			mConfiguration.PropertyChanged += new PropertyChangedEventHandler(
			  ConfigurationPropertyChanged);

			if (null != mToolbar)
			{
				// listen for toolbar events
				mToolbar.InfoToolbarButtonClicked += new EventHandler<InfoToolbarItemClickedEventArgs>(OnClickButton);
				mToolbar.LocationChanged += new EventHandler<EventArgs>(OnToolbarLocationChanged);

				mToolbar.Source.Items[4].IsVisible =
				  mICommCenterConnector.SubAwareClientInfo != "DISABLED";
				mToolbar.UpdateLayout();

				mSearchMenu = new SearchOptions(mConfiguration.mSearchConfiguration, mToolbar);
				mSearchMenu.SearchLocationClicked += new EventHandler<SearchLocationClickedEventArgs>(SearchMenuCtrl_ItemClicked);

				// Query handler
				if (mICommCenterConnector != null)
				{
					// Subscribed after OnClickButton, and multicast handlers run in subscription
					// order, so ICQuery subscribers are notified after the palette has already
					// been shown.
					mToolbar.InfoToolbarButtonClicked += new EventHandler<InfoToolbarItemClickedEventArgs>(OnIcQuery);
				}
			}
			else
			{
				// Reached only after the configuration is loaded and mManager is set, because the
				// toolbar check comes late in the constructor.
				throw (new ArgumentNullException("Must pass a valid InfoToolbar instance to the PaletteMgr"));
			}

			// Do first invoke on application idle time.
			ComponentDispatcher.ThreadIdle += new EventHandler(OnAppIdle);
		}

		/// <summary>
		/// Runs once, on the first idle moment of the UI thread, and defers building palettes and
		/// sources until then unless the component manager asks to delay loading.
		/// </summary>
		private void OnAppIdle(object sender, EventArgs e)
		{
			// A new delegate with the same target and method compares equal to the subscribed one,
			// so this removes the handler and later idle events do not repeat the work.
			ComponentDispatcher.ThreadIdle -= new EventHandler(OnAppIdle);

			if( !ComponentManager.DelayLoadInfoCenter )
				FirstInvoke();
		}

		/// <summary>
		/// On a profile switch, an initialized state is first saved under the old profile key:
		/// palette layouts, configuration and favorites. Pairs and sources are then dropped, and
		/// the configuration is reloaded for the new key. Before the first invoke there is nothing
		/// to save, so only the reload happens.
		/// </summary>
		private void ClientCurrentProfileChanged(object sender, EventArgs e)
		{

			// save the favorites
			if (mFirstInvoke == false)
			{
				// The favorites source is disposed here before the pair list is cleared, which
				// ends its part in the old profile.
				mFavSource.Dispose();
				mFavSource = null;
				foreach (BtnPalettePair pair in mBtnPalettePairArray)
				{
					if ((null != pair) && (null != pair.Palette) && (mRootProfileKey != null) && (mRootProfileKey != ""))
					{
						pair.Palette.SaveToRegistry();
					}
				}
				// Clearing the lists drops every palette pair; FirstInvoke builds new ones once
				// mFirstInvoke is true again.
				mBtnPalettePairArray.Clear();
				mSourceArray.Clear();

				mConfiguration.SaveToRegistry();

				if (InfoCenterSettingsDlg.GetInstance() != null)
				{
					InfoCenterSettingsDlg.GetInstance().Dispose();
				}
			}

			// make a new configuration object for this new current profile
			mRootProfileKey = mICommCenterConnector.CurrentProfileKey;
			// Uses the same fallback as the constructor: an empty profile key maps to the product
			// root key.
			if (mRootProfileKey == null || mRootProfileKey == String.Empty)
				mRootProfileKey = mRootKey;
			mConfiguration.PropertyChanged -= new PropertyChangedEventHandler(
			  ConfigurationPropertyChanged);
			mConfiguration = new Configuration(mRootProfileKey + "\\InfoCenter",
			  mICommCenterConnector.GetProductProfile().UserDataFilePath);
			mConfiguration.LoadFromRegistry();
			mConfiguration.PropertyChanged += new PropertyChangedEventHandler(
			  ConfigurationPropertyChanged);

			// allow for many calls to FirstInvoke
			mFirstInvoke = true;
			// Search, subscription and comm center pairs are recreated by the next FirstInvoke
			// because their guards are cleared here.
			initCommCntr = false;
			initSearch = false;
			initSubCtr = false;

			// Re-arms polling from the new profile's PollingFrequency and LastUpdateTime.
			SetCommCenterPollTimer();
		}

		/// <summary>
		/// Called when a configuration property changes outside the settings dialog
		/// </summary>
		/// <param name="sender">The configuration object</param>
		/// <param name="e">Name of the changed property</param>
		private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes made while the settings dialog is closed are only written to the registry.
			// Changes made while it is open are mirrored into the dialog and routed by property
			// name to the matching reload step.
			InfoCenterSettingsDlg icsDlg = InfoCenterSettingsDlg.GetInstance();
			if (icsDlg == null)
			{
				// With no dialog instance, nothing else is refreshed; palettes pick up the values
				// the next time they are shown.
				mConfiguration.SaveToRegistry();
				return;
			}

			// the settings dialog is storing its own changes
			if (icsDlg.Saving)
			{
				// The dialog sets Saving while it writes its own changes, and OnSettingsChanged
				// handles those instead, so returning here avoids applying them twice.
				return;
			}

			mConfiguration.SaveToRegistry();
			InfoCenterSettingsDlg.GetInstance().ReloadSettings();

			// Each pair drops its cached copies of settings so that it rereads them from
			// mConfiguration.
			for (int i = 0; i < this.mBtnPalettePairArray.Count; i++)
			{
				BtnPalettePair pair = this.mBtnPalettePairArray[i] as BtnPalettePair;
				pair.ClearCachedSettings();
			}

			string propertyName = e.PropertyName;

			//----- recalculate how many results should be shown in palette -----
			if (propertyName == "HideResultsOlderThan" || propertyName == "IsHideOldResults")
			{
				// The filter values are static, so they apply to every comm center result list;
				// the palette is only flagged and rebuilds on its next update.
				CommCenterResultFilter.mOldDays = mConfiguration.mCommCenterConfiguration.OldDays;
				CommCenterResultFilter.mFilt = mConfiguration.mCommCenterConfiguration.IsHideOldResults;

				BtnPalettePair commPair = GetCommCenterPair();
				if (commPair != null && commPair.Palette != null)
				{
					commPair.Palette.UpdateNeeded = true;
				}
			}

			// Read before any timer change below; a zero interval here means polling was off, so
			// enabling it should poll at once instead of waiting a full period.
			bool isDefaultPollTime = this.mRecurringInterval.TotalSeconds <= 0;

			if (propertyName.Contains("Balloon"))
			{
				// Matches any property whose name contains "Balloon", for example
				// "BalloonOpacity", so every balloon setting clears the toolbar's shown balloons.
				mToolbar.CleanUp(mConfiguration.IsDidYouKnowMessageUseBalloonTime);
			}

			if (propertyName == "Country")
			{
				CommCntrSrc.CountryCode = mConfiguration.Country;
			}

			if (propertyName == "IsEnabledCADManagerChannel"
				|| propertyName == "CadManagerFeedLocation"
				|| propertyName == "CadManagerFeedDisplayName"
				|| propertyName == "IsEnabledCADManagerInformationChannel"
				|| propertyName == "Country"
				|| propertyName == "RSSFeedCollection")
			{
				// Sources are rebuilt before category capacities are applied, because the capacity
				// update works on the categories the new sources produce.
				LoadCommCenterSources();
				UpdateCommCenterPaletteFromConfiguration();
			}

			if (propertyName.Contains("Search"))
			{
				// Any property name containing "Search" rebuilds all search sources and then their
				// category capacities.
				LoadSearchSources();
				UpdateSearchPaletteFromConfiguration();
			}

			if (propertyName == "PollingFrequency")
			{
				// Example: moving from Never to Daily arms a one-day timer, and because
				// isDefaultPollTime was true a full poll also runs now.
				SetCommCenterPollTimer();
				if (isDefaultPollTime)
				{
					PollCommCenterData(true);
				}
			}

			if (propertyName == "IsEnabledAnimatedTransitionForPanels")
			{
				for (int i = 0; i < this.mBtnPalettePairArray.Count; i++)
				{
					BtnPalettePair pair = this.mBtnPalettePairArray[i] as BtnPalettePair;
					if (pair != null && pair.Palette != null)
					{
						pair.Palette.Animate =
							  mConfiguration.mGeneralConfiguration.AnimateEffect;
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Called to do any startup that requires an instance 
		/// </summary>
		private void FirstInvoke()
		{
			// Every public entry point calls this; the flag makes the body run once per profile.
			// Favorites are created first because the search, subscription and comm center pairs
			// all receive mFavSource as their Favorites.
			if (mFirstInvoke) // we want to call this function many times
			{
				mFirstInvoke = false;
				//-----load Favorites-----
				// data is stored in the user area, but load is only required once for 
				// any of the profiles for the product
				if (null == mFavSource)
				{
					// Kept when it already exists, since UpdateFavorites can create it lazily
					// before the first invoke.
					mFavSource = new FavoritesSource(mRootProfileKey);
					mSourceArray.Add(mFavSource);
				}
				InitSources();
				SetCommCenterPollTimer();
			}
		}

		/// <summary>
		/// Called when info comes from pollworker, so that we dont have to wait for entire pollworker finish
		/// </summary>
		/// <param name="sender">Pollworker object</param>
		/// <param name="e">Item information that pollworker got</param>
		private void OnCommCenterSourceNewMessage(object sender, NewItemEventArgs e)
		{
			// A non-null item goes through the same balloon path as a worker progress report; a
			// null item only flags the comm center palette for a later rebuild.
			try
			{
				if (e.NewItem != null)
				{
					// The progress value is ignored by PollWorker_ProgressChanged; only UserState
					// is read.
					PollWorker_ProgressChanged(sender, new ProgressChangedEventArgs(10, e.NewItem));
				}
				// an item was added to CommCenterSource, so we want to update the Commcenter palette
				else if (GetCommCenterPair().Palette != null)
				{
					// GetCommCenterPair returns null before FirstInvoke, and the resulting
					// exception is caught and logged below.
					GetCommCenterPair().Palette.UpdateNeeded = true;
				}
			}
			catch (Exception eMessage)
			{
				InfoLog.AppendMessage(eMessage.ToString());
			}
		}

		/// <summary>
		/// Called when new search results are available
		/// </summary>
		/// <param name="sender">Webservice source object</param>
		/// <param name="e">A dummy search result item instance</param>
		private void OnWebSearchSourceQueryCompleted(object sender, NewItemEventArgs e)
		{
			// Favorite flags are set on the finished results before they are handed to the search
			// palette on its own UI thread.
			try
			{
				SearchCompletedEventArgs args = new SearchCompletedEventArgs();
				//---- add results -----
				SourceBase source = sender as SourceBase;
				if (null == sender || null == source || null == source.Results)
				{
					return;
				}
				args.ResultItemCollection = source.Results;
				// don't forget to check favorites
				ResultItemCollection results = source.Results;
				// CheckFavorites takes the collection by ref and may replace it, so the result is
				// read back into args afterwards.
				this.mFavSource.CheckFavorites(ref results);
				args.ResultItemCollection = results;

				// pass the object to the handler defined in the search palette class
				if (null != SearchPalette)
				{
					SearchCompletedEventHandler methodToCall = new SearchCompletedEventHandler(SearchPalette.OnSearchCompleted);
					// Dispatcher.Invoke at Send priority blocks this thread until the palette has
					// processed the results.
					SearchPalette.Dispatcher.Invoke(DispatcherPriority.Send, methodToCall, source, args);
				}

			}
			catch (Exception )
			{
				InfoLog.AppendMessage("Unable to add WebSource Search results to Palette");
			}
		}

		private BtnPalettePair GetFavoritePair()
		{
			return GetBtnPalettePair(PaletteType.Favorite);
		}

		private BtnPalettePair GetCommCenterPair()
		{
			return GetBtnPalettePair(PaletteType.CommunicationCenter);
		}

		private BtnPalettePair GetSearchPair()
		{
			return GetBtnPalettePair(PaletteType.Search);
		}

		private BtnPalettePair GetSubCtrPair()
		{
			return GetBtnPalettePair(PaletteType.SubscriptionCenter);
		}

		/// <summary>
		/// Linear search by palette type; it returns the first match and null before FirstInvoke
		/// has created the pairs.
		/// </summary>
		private BtnPalettePair GetBtnPalettePair(PaletteType type)
		{
			// use the tag data to determine the palette
			for (int i = 0; i < mBtnPalettePairArray.Count; i++)
			{
				BtnPalettePair pair = mBtnPalettePairArray[i] as BtnPalettePair;
				if ((null != pair) && pair.paletteType == type)
				{
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// Initialize all the search sources.
		/// </summary>
		private void InitSources()
		{
			// The call order fixes the list indexes: 0 search, 1 subscription, 2 comm center, 3
			// favorites, which OnClickButton maps PaletteIndex onto.
			InitSearch();
			InitSubCtr();
			InitCommCenter();
			InitFavorite();
		}

		private void InitSearch()
		{
			if (initSearch == false)
			{
				// The pair's first argument is passed as it stands; the other pairs use different
				// values.
				BtnPalettePair mainSearchPair = new BtnPalettePair(3, mToolbar, PaletteType.Search, mConfiguration);
				mainSearchPair.Favorites = mFavSource;
				mBtnPalettePairArray.Add(mainSearchPair);

				mIsysUtil = new IsysUtilities(mICommCenterConnector.GetProductProfile().ProductPath,
					mICommCenterConnector.GetProductProfile().UserDataFilePath);

				initSearch = true;
				LoadSearchSources();
			}
		}
		/// <summary>
		/// Add isysSource, RepeatingResultCtrol Use unit's properity
		/// </summary>
		/// <param name="unitCollection">the properity of unit to be added</param>
		private void AddSearchUnitCollection(ConfigurationUnitCollection unitCollection)
		{
			// For every checked unit, a search source is created from a local index file after
			// resolving its path. Units that cannot be resolved or indexed are logged or skipped,
			// and the remaining units are still processed.
			BtnPalettePair mainSearchPair = GetSearchPair();
			if (mainSearchPair == null || unitCollection == null)
			{
				return;
			}

			string productPath = mICommCenterConnector.GetProductProfile().ProductPath;
			string userFilePath = mICommCenterConnector.GetProductProfile().UserDataFilePath;
			// Fallback directory tried when a unit's file is not found directly under the product
			// path.
			string alternativeProductPath = Path.Combine(productPath, "help");

			for (int i = 0; i < unitCollection.Count; i++)
			{
				ConfigurationUnit unit = unitCollection[i];
				if (unit != null && unit.Checked)
				{
					SourceBase searchSource = null;
					try
					{
						// Example: product path C:\P and Url docs\a.idx give C:\P\docs\a.idx; an
						// absolute Url replaces the base path entirely in Path.Combine.
						string expectedPath = Path.Combine(productPath, unit.Url);
						Uri oneLineConfigUri = new Uri(expectedPath, UriKind.RelativeOrAbsolute);

						// This is only logged; reading LocalPath on a relative Uri throws, and the
						// catch below logs that too, so such a unit gets no source.
						if (!oneLineConfigUri.IsAbsoluteUri)
						{
							InfoLog.AppendMessage("Search Location URL incorect");
							InfoLog.AppendMessage("Search Location url: " + unit.Url);
							InfoLog.AppendMessage("Base Path: " + expectedPath);
						}
						// if the file is not in the product path, try the help folder
						if (!File.Exists(oneLineConfigUri.LocalPath))
						{

							// Example: C:\P\docs\a.idx is missing, so C:\P\help\docs\a.idx is
							// tried next.
							oneLineConfigUri = new Uri(Path.Combine(alternativeProductPath, unit.Url));
						}
						if (oneLineConfigUri.IsFile && File.Exists(oneLineConfigUri.LocalPath))
						{
							FileInfo mainIsys = new FileInfo(oneLineConfigUri.LocalPath);
							// When the configuration file named by kIsysCfgFileName sits beside
							// the file, that folder is handed to the source; otherwise the user
							// data folder is used.
							if (File.Exists((mainIsys.DirectoryName) + kIsysCfgFileName)) // if cfg file exist, not on website
							{
								searchSource =
									new IsysSource(productPath, mainIsys.DirectoryName,
										unit.Group, unit.Name, oneLineConfigUri.LocalPath);
							}
							else if (mIsysUtil.FileInIndex(oneLineConfigUri.LocalPath))
							{
								// The file is already in the shared index, so it can be searched
								// without re-indexing.
								searchSource =
									new IsysSource(productPath, userFilePath,
										unit.Group, unit.Name, oneLineConfigUri.LocalPath);
							}
							else
							{
								// Indexing can fail; a unit whose file is not added gets no source
								// and is silently left out.
								bool addfile = mIsysUtil.AddFileToIndex(oneLineConfigUri.LocalPath);
								if (addfile)
								{
									// create the search source
									searchSource =
										new IsysSource(productPath, userFilePath, unit.Group, unit.Name, oneLineConfigUri.LocalPath);
								}
							}
						}
					}
					catch (Exception e)
					{
						// One bad unit is logged and skipped so that the remaining units still get
						// sources.
						InfoLog.AppendMessage(e.ToString());
					}

					if (searchSource != null)
					{
						// Registered both in the global list and in the search pair, which is what
						// queries run against.
						mSourceArray.Add(searchSource);
						mainSearchPair.AddSources(searchSource);
					}
				}
			}
		}

		/// <summary>
		/// Gets a new list of Search Sources to display
		/// </summary>
		private void LoadSearchSources()
		{
			// The search pair is rebuilt from the current configuration: the old sources are
			// disposed, local index sources are created from both unit lists, and an online source
			// is added when the online search flag is set.
			if (!initSearch)
			{
				return;
			}

			//-----Generate the search sources-----
			BtnPalettePair mainSearchPair = GetSearchPair();
			// Disposing before clearing releases index handles the old sources hold; only sources
			// that implement IDisposable are disposed.
			if (mainSearchPair.SourceArray != null)
			{
				// remove sources used by the pair
				foreach (SourceBase item in mainSearchPair.SourceArray)
				{
					IDisposable temp = item as IDisposable;
					if ((null != item) && (null != temp))
					{
						temp.Dispose();
					}
				}
				mainSearchPair.SourceArray.Clear();
			}
			else
			{
				mainSearchPair.SourceArray = new ArrayList();
			}

			// With no configuration, the pair is left with an empty source list.
			if (mConfiguration == null)
			{
				return;
			}

			SearchResultPanelConfiguration searchSetting = mConfiguration.mSearchConfiguration;

			if (null != searchSetting)
			{
				//-----Create IsysSource-----
				AddSearchUnitCollection(searchSetting.CADMgrSearchResultUnitCollection);
				// The manager-defined locations are added before the user's own, so their sources
				// come first in the pair.
				AddSearchUnitCollection(searchSetting.SearchResultUnitCollection);
				// online source
				WebSearchSource webSrc;
				if (searchSetting.SearchAutodeskOnline)
				{
					// The handler is attached after the source joins the pair; its results reach
					// the palette through OnWebSearchSourceQueryCompleted.
					webSrc =
						new WebSearchSource(ref mICommCenterConnector, searchSetting.SearchAllLanguages);
					if (null != webSrc)
					{
						mSourceArray.Add(webSrc);
						mainSearchPair.AddSources(webSrc);
						webSrc.NewItemEvent += new EventHandler<NewItemEventArgs>(OnWebSearchSourceQueryCompleted);
					}
				}
			}
		}

		/// <summary>
		/// Creates the comm center pair once and loads its feeds; mFavSource must already exist
		/// because it is handed to the pair here.
		/// </summary>
		private void InitCommCenter()
		{
			if (initCommCntr == false)
			{
				BtnPalettePair commPair = new BtnPalettePair(5, mToolbar, PaletteType.CommunicationCenter, mConfiguration);
				mBtnPalettePairArray.Add(commPair);
				commPair.Favorites = mFavSource;

				initCommCntr = true;
				LoadCommCenterSources();
			}
		}

		/// <summary>
		/// Adds one RssSource per checked unit, using the unit name as display name and the Url as
		/// feed location.
		/// </summary>
		private void AddRSSUnitCollection(ConfigurationUnitCollection unitCollection)
		{
			if (unitCollection == null || GetCommCenterPair() == null)
			{
				return;
			}

			for (int i = 0; i < unitCollection.Count; i++)
			{
				ConfigurationUnit unit = unitCollection[i];
				if (unit != null && unit.Checked)
				{
					RssSource rssSource = new RssSource(unit.Name, unit.Url);
					mSourceArray.Add(rssSource);
					GetCommCenterPair().AddSources(rssSource);
				}
			}
		}

		/// <summary>
		/// The feed list of the comm center pair is rebuilt from the configuration, in this order:
		/// manager channel, RSS units, then CommCntrSrc. With timed polling, the new non-CommCntr
		/// sources are polled at once.
		/// </summary>
		private void LoadCommCenterSources()
		{
			if (!initCommCntr)
			{
				return;
			}

			BtnPalettePair commPair = GetCommCenterPair();

			if (mConfiguration == null)
			{
				return;
			}

			// The list is cleared without disposing the old sources.
			if (commPair.SourceArray != null)
			{
				commPair.SourceArray.Clear();
			}
			//register CAD manager channel source
			string CadMgrLocation = mConfiguration.mCommCenterConfiguration.CadMgrLocation;
			string CadMgrDisplayName = mConfiguration.mCommCenterConfiguration.CadMgrDisplayName;

			// The channel needs both the enabled flag and a location; an empty display name falls
			// back to the localized default text.
			if (mConfiguration.mCommCenterConfiguration.CadMgrChannelEnabled && (CadMgrLocation != null))
			{
				if (CadMgrDisplayName == null || CadMgrDisplayName == "")
				{
					CadMgrDisplayName =
					  LocalResources.GetString("STR_CAD_MANAGER_CHANNEL");
				}
				mCadMgrChannel = new RssSource(CadMgrDisplayName, CadMgrLocation);
				commPair.AddSources(mCadMgrChannel);
			}
			AutodeskChannelPanelConfiguration autoConfig = mConfiguration.mAutodeskChannelConfiguration;
			// These early returns also skip adding CommCntrSrc, so the pair then holds only the
			// manager channel, if any.
			if (autoConfig == null || autoConfig.mAutodeskChannelUnitCollection == null)
			{
				return;
			}

			RSSPanelConfiguration rssConfig = mConfiguration.mRSSConfiguration;
			if (rssConfig == null)
			{
				return;
			}
			// Custom feeds load only when RSS as a whole and custom feeds are both enabled.
			if (rssConfig.EnableRSS)
			{
				AddRSSUnitCollection(rssConfig.CADMgrRSSUnitCollection);
				if (rssConfig.EnableCustomRssFeeds)
				{
					AddRSSUnitCollection(rssConfig.RSSUnitCollection);
				}
			}

			// CommCntrSrc is lazily created and hooked to OnCommCenterSourceNewMessage on first
			// access.
			commPair.AddSources(CommCntrSrc);

			// The palette is emptied and flagged, so it rebuilds from the new sources the next
			// time it is shown.
			if (commPair.Palette != null)
			{
				commPair.Palette.Clear();
				commPair.Palette.UpdateNeeded = true;
			}

			// Passing false polls every source except CommCntrSrc, which keeps its own
			// timer-driven poll.
			if (IsPollDataWithTimer)
			{
				PollCommCenterData(false);
			}
		}

		/// <summary>
		/// Unlike the other Init methods, this has no guard flag, so every call appends another
		/// favorites pair.
		/// </summary>
		private void InitFavorite()
		{
			BtnPalettePair favPair = new BtnPalettePair(6, mToolbar, PaletteType.Favorite, mConfiguration);
			mBtnPalettePairArray.Add(favPair);
			favPair.AddSources(mFavSource);
		}


		/// <summary>
		/// Creates the subscription pair once; it needs mFavSource to exist, so it must run after
		/// FirstInvoke sets it.
		/// </summary>
		private void InitSubCtr()
		{
			if (initSubCtr == false)
			{
				BtnPalettePair subPair = new BtnPalettePair(4, mToolbar, PaletteType.SubscriptionCenter, mConfiguration);
				mBtnPalettePairArray.Add(subPair);
				subPair.Favorites = mFavSource;

				initSubCtr = true;
				LoadSubCtrSources();
			}
		}

		private void LoadSubCtrSources()
		{
			if (!initSubCtr)
			{
				return;
			}

			BtnPalettePair subPair = GetSubCtrPair();

			// Reading SubAwareSrc creates and initializes the source on first use.
			subPair.AddSources(SubAwareSrc);
			mSourceArray.Add(SubAwareSrc);

			SubStatusSource subSrc = new SubStatusSource(ref mICommCenterConnector);
			subSrc.Initialize();
			subPair.AddSources(subSrc);
			mSourceArray.Add(subSrc);
		}

		/// <summary>
		/// Updates the favorites settings in the information center
		/// </summary>
		/// <param name="sender">The link item that manipulated the favorite star</param>
		internal void UpdateFavorites(Object sender)
		{
			#region Code

			// Toggles the favorite state of the item behind a balloon or a link, then refreshes
			// stars and favorites views and stores the list. A sender that is neither, or that has
			// no item, is ignored.
			LinkItemControl theLink = null;
			LinkItemNode item;
			InfoBalloon balloon;
			// A balloon carries its LinkItemNode directly; a link control exposes it through
			// LinkItem.
			if (sender is InfoBalloon)
			{
				balloon = sender as InfoBalloon;
				item = balloon.Item;
			}
			else
			{
				theLink = sender as LinkItemControl;
				if (null == theLink)
				{
					return;
				}
				item = theLink.LinkItem;
			}
			if (null == item)
			{
				return;
			}

			//----- get the item to edit favorites -----
			if (null == mFavSource)
			{
				// Created lazily here because a balloon can be clicked before FirstInvoke has run.
				mFavSource = new FavoritesSource(mRootProfileKey);
				mSourceArray.Add(mFavSource);
			}

			bool changed = false;
			// changed is true only when the item was added; it later picks between appending to
			// and rebuilding the favorites palette.
			if (!item.IsFavorite)
			{
				mFavSource.AddFavoriteItem(item.ResultItem);
				item.ResultItem.IsFavorite = true;
				changed = true;
			}
			else
			{
				mFavSource.RemoveFavoriteItem(item.ResultItem);
				item.ResultItem.IsFavorite = false;
			}

			//----- update palette -----
			if ((null != ActivePalette) && ActivePalette.Type == PaletteType.Favorite
				&& (null != theLink))
			{
				// Only when the favorites palette is the active one and a link started the change;
				// changes from a balloon skip this view update.
				if (changed)
				{
					ActivePalette.AddResultItem(theLink.ResultItem, true);
				}
				else
				{
					// clear and requery
					ActivePalette.Clear();
					// A removal cannot be applied incrementally, so the palette is cleared and
					// refilled from the stored favorites.
					ActivePalette.AddResultItemCollection(
					   mFavSource.Results, true);
				}
				//----- update state of star -----
				foreach (BtnPalettePair pair in mBtnPalettePairArray)
				{
					if (null != pair)
					{
						if (null != pair.Palette)
						{
							// Every palette showing the same link gets its star set to the new
							// state.
							pair.Palette.SetFavorite(theLink, changed);
						}
					}
				}
			}
			// Star icons are reset on all palettes in every case, including changes from a
			// balloon.
			foreach (BtnPalettePair pair in mBtnPalettePairArray)
			{
				if (null != pair)
				{
					if (null != pair.Palette)
					{
						pair.Palette.ResetFavoriteIcon();
					}
				}
			}

			//----- update link -----
			if (null != theLink)
			{
				// Flips the clicked link's own star after the palettes have been updated.
				theLink.SwitchFavorite();
			}

			// Persists the favorites list after each toggle.
			mFavSource.StoreFavorites();
			#endregion
		}

		/// <summary>
		/// Call to update a panels group in the information center
		/// </summary>
		/// <param name="pair">The BtnPalettePair object correlating to the panel</param>
		internal void UpdatePaletteFromConfiguration(BtnPalettePair pair)
		{
			// Applies the configuration to the pair's palette type and then redraws the palette.
			// The pair's Palette must be non-null, because UpdatePalette is called without a
			// check.
			if (pair != null)
			{
				switch (pair.paletteType)
				{
					case PaletteType.Search:
						UpdateSearchPaletteFromConfiguration();
						break;
					case PaletteType.CommunicationCenter:
						UpdateCommCenterPaletteFromConfiguration();
						break;
					case PaletteType.Favorite:
						UpdateFavoritePaletteFromConfiguration();
						break;
					case PaletteType.SubscriptionCenter:
						UpdateSubCtrPaletteFromConfiguration();
						break;
					case PaletteType.Others:
						break;
				}
				// Favorites and subscription types apply nothing, so for them only this redraw
				// runs.
				pair.Palette.UpdatePalette();
			}
		}

		/// <summary>
		/// Updates the collection number from a configuration collection
		/// </summary>
		/// <param name="palette">The irelated InfoPalette</param>
		/// <param name="coll">The ConfigurationUnitCollection to change</param>
		private void UpdatePaletteFromConfigurationCollection(InfoPalette palette, ConfigurationUnitCollection coll)
		{
			// Brings the palette's categories in line with a unit list: checked units get their
			// page capacity, and unchecked units lose their category.
			if (palette == null || coll == null)
			{
				return;
			}
			for (int i = 0; i < coll.Count; i++)
			{
				ConfigurationUnit unit = coll[i];
				if (unit != null)
				{
					if (unit.Checked)
					{
						// Example: checked unit Group G, Name N, DisplayNum 5; when G/N is missing
						// the setter returns false, so G/N is added and given capacity 5.
						if (!palette.SetCategoryPageCapacity(unit.Group, unit.Name, unit.DisplayNum, false))
						{
							CategoryNode node = palette.AddCategory(unit.Group, unit.Name, false);
							if (node != null)
								node.PageCapacity = unit.DisplayNum;
						}
					}
					else
					{
						// Removing a category that does not exist is not guarded against here; the
						// palette call is passed the group and name as they are.
						palette.RemoveCategory(unit.Group, unit.Name, false);
					}
				}
			}
		}

		/// <summary>
		/// Pushes the search unit lists' display counts into the search palette's categories.
		/// </summary>
		private void UpdateSearchPaletteFromConfiguration()
		{
			BtnPalettePair searchPair = GetSearchPair();
			if (searchPair == null || searchPair.Palette == null || mConfiguration == null || mConfiguration.mSearchConfiguration == null)
			{
				return;
			}


			// When online search is disabled, none of the collections below are applied, not even
			// the local ones.
			if (mConfiguration.mSearchConfiguration.EnableSearchOnline == false)
			{
				return;
			}
			InfoPalette searchResultPanel = searchPair.Palette;

			if (mConfiguration.mSearchConfiguration.CADMgrSearchResultUnitCollection != null)
				UpdatePaletteFromConfigurationCollection(searchResultPanel, mConfiguration.mSearchConfiguration.CADMgrSearchResultUnitCollection);

			if (mConfiguration.mSearchConfiguration.EnableCustomSearchLocations)
				if (mConfiguration.mSearchConfiguration.SearchResultUnitCollection != null)
					UpdatePaletteFromConfigurationCollection(searchResultPanel, mConfiguration.mSearchConfiguration.SearchResultUnitCollection);

			// The online category is keyed by a localized group string and an empty name, and only
			// its capacity is set here.
			if (mConfiguration.mSearchConfiguration.SearchAutodeskOnline)
			{
				searchResultPanel.SetCategoryPageCapacity(LocalResources.GetString("STR_ADSK_ONLINE"), String.Empty,
				  mConfiguration.mSearchConfiguration.SearchAutodeskOnlineNumResults, false);
			}
		}
		/// <summary>
		/// Has nothing to apply, so favorites updates consist of the palette redraw alone.
		/// </summary>
		private void UpdateFavoritePaletteFromConfiguration()
		{
			return;
		}

		/// <summary>
		/// Applies channel units first, then RSS lists; custom feeds are applied only when both RSS
		/// and custom feeds are enabled.
		/// </summary>
		private void UpdateCommCenterPaletteFromConfiguration()
		{
			BtnPalettePair commPair = GetCommCenterPair();
			if (commPair == null || commPair.Palette == null || mConfiguration == null ||
			  mConfiguration.mAutodeskChannelConfiguration == null ||
			  mConfiguration.mAutodeskChannelConfiguration.mAutodeskChannelUnitCollection == null)
			{
				return;
			}
			InfoPalette pollResultPanel = commPair.Palette;

			UpdatePaletteFromConfigurationCollection(pollResultPanel, mConfiguration.mAutodeskChannelConfiguration.mAutodeskChannelUnitCollection);

			// if RSS is enabled, update these setting, too
			if (mConfiguration.mRSSConfiguration != null && mConfiguration.mRSSConfiguration.EnableRSS)
			{
				// This collection is passed on without a null check; the helper itself returns on
				// null.
				UpdatePaletteFromConfigurationCollection(pollResultPanel, mConfiguration.mRSSConfiguration.CADMgrRSSUnitCollection);
				if (mConfiguration.mRSSConfiguration.EnableCustomRssFeeds)
				{
					if (null != mConfiguration.mRSSConfiguration.RSSUnitCollection)
						UpdatePaletteFromConfigurationCollection(pollResultPanel, mConfiguration.mRSSConfiguration.RSSUnitCollection);
				}
			}
		}
		/// <summary>
		/// Runs after all poll workers finish and copies each feed's availability back into the
		/// Checked flag of its configuration unit, so the RSS settings show which feeds could be
		/// read.
		/// </summary>
		private void UpdateRSSAvailability()
		{
			BtnPalettePair commPair = GetCommCenterPair();
			if (commPair == null)
			{
				return;
			}
			RSSPanelConfiguration rssConfig = mConfiguration.mRSSConfiguration;
			if (rssConfig == null)
			{
				return;
			}
			ConfigurationUnitCollection rssCollection = null;
			// With RSS disabled, no unit is touched and the units keep their last Checked values.
			if (rssConfig.EnableRSS)
			{
				if (mConfiguration.mRSSConfiguration.CADMgrRSSUnitCollection != null)
				{
					rssCollection = mConfiguration.mRSSConfiguration.CADMgrRSSUnitCollection;
					for (int i = 0; i < rssCollection.Count; i++)
					{
						ConfigurationUnit unit = rssCollection[i];
						if (null != unit)
						{
							RssSource source = null;
							// A source matches a unit when both the display name and the feed Url
							// (QueryString) are equal.
							for (int j = 0; j < commPair.SourceArray.Count; j++)
							{ //find all CAD Manager Channel sources
								source = commPair.SourceArray[j] as RssSource;
								if (null != source &&
								  source.Name == unit.Name &&
								  source.QueryString == unit.Url)
								{
									break;
								}
							}
							// Checked is overwritten with the feed's availability, so an
							// unreachable feed shows up as unchecked in the dialog.
							if (null != source)
							{
								// update the checkbox on the RSS settings dlg
								unit.Checked = source.IsAvailable;
							}
						}
					}
				}

				// Custom units are matched the same way, but only while custom feeds are enabled.
				if (rssConfig.EnableCustomRssFeeds && mConfiguration.mRSSConfiguration.RSSUnitCollection != null)
				{
					rssCollection = mConfiguration.mRSSConfiguration.RSSUnitCollection;
					for (int i = 0; i < rssCollection.Count; i++)
					{
						ConfigurationUnit unit = rssCollection[i];
						if (null != unit)
						{
							RssSource source = null;
							for (int j = 0; j < commPair.SourceArray.Count; j++)
							{ //find all Custom RSS sources
								source = commPair.SourceArray[j] as RssSource;
								if (null != source &&
								  source.Name == unit.Name &&
								  source.QueryString == unit.Url)
								{
									break;
								}
							}
							if (null != source)
							{
								// update the checkbox on the RSS settings dlg
								unit.Checked = source.IsAvailable;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Has nothing to apply for the subscription palette.
		/// </summary>
		private void UpdateSubCtrPaletteFromConfiguration()
		{
		}


		/// <summary>
		/// Applies the changes the settings dialog made, using the flags the dialog sets. With no
		/// dialog instance, nothing happens.
		/// </summary>
		private void OnSettingsChanged(SettingsChangedEventArgs e)
		{
			InfoCenterSettingsDlg icsDlg = InfoCenterSettingsDlg.GetInstance();
			if (icsDlg == null)
				return;

			//----- recalculate how many results should be shown in palette -----
			if (icsDlg.IsNeedToUpdateFilter)
			{
				// The old-results filter is static, so it is updated before the palette is flagged
				// for a rebuild.
				if (GetCommCenterPair() != null && GetCommCenterPair().Palette != null && mConfiguration != null && mConfiguration.mCommCenterConfiguration != null)
				{
					CommCenterResultFilter.mOldDays = mConfiguration.mCommCenterConfiguration.OldDays;
					CommCenterResultFilter.mFilt = mConfiguration.mCommCenterConfiguration.IsHideOldResults;

					GetCommCenterPair().Palette.UpdateNeeded = true;
				}
			}

			//----- do all the per palette updates -----
			for (int i = 0; i < this.mBtnPalettePairArray.Count; i++)
			{
				// Cached settings are cleared on every pair before the reloads below read the
				// configuration again.
				BtnPalettePair pair = this.mBtnPalettePairArray[i] as BtnPalettePair;
				pair.ClearCachedSettings();
			}

			//----- first path update for when the dlg is closed -----
			bool isDefaultPollTime = true;

			// Read before SetCommCenterPollTimer below recalculates mRecurringInterval; a positive
			// value means timed polling was already active.
			if (this.mRecurringInterval.TotalSeconds > 0)
			{
				isDefaultPollTime = false;
			}
			//udpate balloon
			if (icsDlg.IsNeedToUpdateBalloon)
			{
				// The balloon time flag decides how CleanUp treats balloons already on screen.
				mToolbar.CleanUp(mConfiguration.IsDidYouKnowMessageUseBalloonTime);
			}
			// need to create new palettes that are not there.
			if (icsDlg.IsNeedToUpdatePaletteCommCenter)
			{
				// The rebuild also polls the new feeds when polling is timed, which is why the
				// full poll below is skipped when this flag is set.
				LoadCommCenterSources();
				UpdateCommCenterPaletteFromConfiguration();
			}

			if (icsDlg.IsNeedToUpdatePaletteSearch)
			{
				LoadSearchSources();
				UpdateSearchPaletteFromConfiguration();
			}
			//if poll frequency has been changed
			if (icsDlg.IsNeedToUpdatePollTimer)
			{
				// Re-arms the one-shot timer from LastUpdateTime and the new frequency.
				SetCommCenterPollTimer();
			}

			if (icsDlg.IsNeedToUpdatePollTimer)
			{
				// Example: the frequency goes from Never to Hourly with no feed changes, so a full
				// poll runs now rather than an hour later.
				if (isDefaultPollTime && !icsDlg.IsNeedToUpdatePaletteCommCenter)
				{
					PollCommCenterData(true);
				}
			}
			if (icsDlg.IsNeedToChangeAnimate && mConfiguration != null
			   && mConfiguration.mGeneralConfiguration != null)
			{
				// Applies the animation setting to every palette that already exists.
				for (int i = 0; i < this.mBtnPalettePairArray.Count; i++)
				{
					BtnPalettePair pair = this.mBtnPalettePairArray[i] as BtnPalettePair;
					if (pair != null && pair.Palette != null)
					{
						pair.Palette.Animate =
							  mConfiguration.mGeneralConfiguration.AnimateEffect;
					}
				}
			}
			InfoLog.AppendMessage("OnSettingsChanged: Settings Changed");
		}

		private void OnClickButton(object sender, InfoToolbarItemClickedEventArgs e)
		{
			// The first click can arrive before the idle handler has built the pairs, so they are
			// built here if needed.
			FirstInvoke();

			// the sender will send an int that determines which palette is to be shown
			// use the tag data to determine the palette
			if (!(sender is InfoToolbar) ||
				e.PaletteIndex >= mBtnPalettePairArray.Count ||
				e.PaletteIndex < 0)
			{
				return;
			}

			// PaletteIndex is used as a list index and relies on the order fixed in InitSources.
			BtnPalettePair clickedPair = (BtnPalettePair)mBtnPalettePairArray[e.PaletteIndex];

			// close visible palette that was not clicked if it is visible
			if (null != mActivePair)
			{
				if (null != mActivePair.Palette)
				{
					// A different visible palette is hidden first, so only one palette is shown at
					// a time.
					if (mActivePair.Palette.IsVisible && clickedPair != mActivePair)
					{
						mActivePair.ShowPalette(false, null, String.Empty, String.Empty);
						mActivePair = null;
					}
				}
			}

			if (null != clickedPair)
			{
				// The query text from the toolbar is passed along with no group or category
				// filter.
				clickedPair.ShowPalette(true, e.QueryText, String.Empty, String.Empty);
				UpdatePaletteFromConfiguration(clickedPair);
				mActivePair = clickedPair;
			}
		}

		private void SearchMenuCtrl_ItemClicked(object sender, SearchLocationClickedEventArgs e)
		{
			// Handles a search menu choice: builds pairs if needed, shows the search palette for
			// the whole index or one location, then notifies SearchDropDownClicked subscribers.
			FirstInvoke();

			BtnPalettePair pair = GetSearchPair();

			// close visible palette that was not clicked if it is visible
			if (null != mActivePair)
			{
				if (null != mActivePair.Palette)
				{
					// Only palettes of another type are closed; an open search palette stays and
					// is requeried.
					if (mActivePair.Palette.IsVisible && mActivePair.paletteType != PaletteType.Search)
					{
						mActivePair.ShowPalette(false, null,
						  String.Empty, String.Empty);
						mActivePair = null;
					}
				}
			}

			// Search all passes empty group and category, while a single location narrows the
			// query to its group and category.
			if (e.SearchAll)
			{
				pair.ShowPalette(true, e.QueryText, String.Empty,
				  String.Empty);
				UpdatePaletteFromConfiguration(pair);
				mActivePair = pair;
			}
			else
			{
				pair.ShowPalette(true, e.QueryText, e.SearchGroup,
				  e.SearchCategory);
				UpdatePaletteFromConfiguration(pair);
				mActivePair = pair;
			}

			// The sender is passed on unchanged, so calls routed through OnSearchDropDownClicked
			// report the PaletteMgr as sender.
			if (null != this.mSearchDropDownClickedHandler)
			{
				mSearchDropDownClickedHandler(sender, e);
			}
		}

		private void OnToolbarLocationChanged(object sender, EventArgs e)
		{
			ToolbarMoved();
		}

		/// <summary>
		/// Turns PollingFrequency into a period in milliseconds and arms the one-shot timer for the
		/// time left until LastUpdateTime plus that period. With a period of zero, or on-demand or
		/// never polling, the timer is disarmed.
		/// </summary>
		private void SetCommCenterPollTimer()
		{
			// default is never
			long pollFreq = 0;
			if (mConfiguration != null && mConfiguration.mGeneralConfiguration != null)
			{
				switch (mConfiguration.mGeneralConfiguration.PollingFrequency)
				{
					case PollingFrequency.EveryHour:
						pollFreq = 60 * 60 * 1000;
						// The "superfast" OpenSearchUrl value shortens the hourly period to one
						// minute.
						if (mConfiguration.mGeneralConfiguration.OpenSearchUrl == "superfast")
						{
							pollFreq = 1 * 60 * 1000;
						}
						break;
					case PollingFrequency.EveryFourHours:
						pollFreq = 4 * 60 * 60 * 1000;
						break;
					case PollingFrequency.Daily:
						pollFreq = 24 * 60 * 60 * 1000;
						break;
					case PollingFrequency.Weekly:
						pollFreq = 7 * 24 * 60 * 60 * 1000;
						break;
					case PollingFrequency.Monthly:
						// 30 days is 2,592,000,000 ms, above Int32.MaxValue, so the L suffix keeps
						// this product from overflowing int arithmetic; the smaller cases fit in
						// int.
						pollFreq = 30L * 24 * 60 * 60 * 1000;
						break;
					// On demand and never leave pollFreq at zero, which disarms the timer below.
					case PollingFrequency.OnDemand:
						break;//no change
					case PollingFrequency.Never:
						break;//no change
				}
				// Example: Daily gives 86,400,000 ms, which becomes a one-day TimeSpan;
				// StartPollFrequencyTimer later uses it as each re-arm delay.
				mRecurringInterval = new TimeSpan(
				  pollFreq * TimeSpan.TicksPerMillisecond);
			}
			// Disarming only changes an existing timer, and Infinite due time stops any pending
			// call; if no timer exists, nothing is created.
			if (pollFreq == 0 || !IsPollDataWithTimer)
			{
				if (null != mOffsetPollStartTime)
				{
					mOffsetPollStartTime.Change(System.Threading.Timeout.Infinite, 0);
				}
			}
			else
			{
				// minimum start interval must be a positive TimeSpan, maximum from MaxValue to MaxValue
				DateTime lastTime = System.DateTime.Today;// give a dummy date if mConfiguration is null

				if (mConfiguration.mGeneralConfiguration != null)
				{
					lastTime = mConfiguration.mGeneralConfiguration.LastUpdateTime;
				}
				// Example: last update at 08:00 with a Daily period gives a next update at 08:00
				// tomorrow; at 14:00 the offset is 18 hours.
				DateTime nextUpdateTime = lastTime.AddMilliseconds(pollFreq);
				TimeSpan offsetStart = nextUpdateTime.Subtract(System.DateTime.Now);

				// A poll already overdue becomes zero, so the timer fires at once; an offset
				// longer than one period is limited to one period.
				if (offsetStart <= TimeSpan.Zero)
					offsetStart = TimeSpan.Zero;
				else if (offsetStart > mRecurringInterval)
					offsetStart = mRecurringInterval;

				TimerCallback callback = new TimerCallback(StartPollFrequencyTimer);
				if (null == mOffsetPollStartTime)
				{
					// A zero period makes the timer fire once; re-arming happens in the callback.
					mOffsetPollStartTime = new Timer(callback, null,
					  offsetStart, TimeSpan.Zero);
				}
				else
				{
					mOffsetPollStartTime.Change(offsetStart, TimeSpan.Zero);
				}
			}
		}

		private void StartPollFrequencyTimer(Object nothing)
		{
			// Runs on a thread-pool thread as a System.Threading.Timer callback; the work is
			// passed to the toolbar's dispatcher, where it chains the next firing one full
			// interval ahead and then polls every source.
			mToolbar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ZeroParameterMethodDelegate(() =>
			{
				if (bDisposed)
					return;
				if (this.mRecurringInterval != TimeSpan.Zero)
				{
					// A zero interval leaves the timer unarmed, so this poll is the last until the
					// settings change.
					mOffsetPollStartTime.Change(this.mRecurringInterval, TimeSpan.Zero);
				}
				// default is true, for both offset timer and recurring timer anyway
				PollCommCenterData(true);
			}));
		}

		/// <summary>
		/// Update the time stamps, clear the RSS feed and the autodesk channel then start threads
		/// </summary>
		/// <param name="pollCommCenter">If true, the commcenter objects will be added to the list of objects to update,
		/// if false (but all parameters are still true) everthing but the comm center</param>
		private void PollCommCenterData(bool pollCommCenter)
		{
			// Starts background polls, then records the poll time: selected channel units and RSS
			// units get a timestamp, and LastUpdateTime is set, which later timer calculations
			// start from.
			try
			{
				// Polling may be the first activity, so the pairs whose sources are polled must
				// exist first.
				FirstInvoke();
				// stop if not connected to internet
				if (NetworkConnection.DetectConnectedToInternet() == false)
				{
					// Offline, nothing is polled and no timestamp or LastUpdateTime is changed, so
					// the next timer calculation still sees the poll as overdue.
					return;
				}

				// must be on main thread when updating timestamps and visibilities before starting a new thread
				StartThreadToPollNow(pollCommCenter);
			}
			catch (Exception e)
			{
				// The inner exception message is logged when there is one; after a failure, no
				// timestamps are written.
				InfoLog.AppendMessage((e.InnerException ?? e).Message);
				return;
			}

			// if the poll settings are saved to the registry, they should be updated here
			bool rssSelected = false;

			// Checked channel units are stamped with the current time in the shared general
			// format.
			if (mConfiguration != null && mConfiguration.mAutodeskChannelConfiguration != null)
			{
				for (int i = 0; i < mConfiguration.mAutodeskChannelConfiguration.mAutodeskChannelUnitCollection.Count; i++)
				{
					ConfigurationUnit unit = mConfiguration.mAutodeskChannelConfiguration.mAutodeskChannelUnitCollection[i];
					if (unit != null)
					{
						if (unit.Checked)
						{
							unit.TimeStamp = DateTime.Now.ToString(TimeFormatter.GeneralFormat());
						}
						if (unit.Name == AutodeskChannelPanel.RSSFeedsName)
						{
							rssSelected = true;
						}
					}
				}
			}

			// RSS units are stamped only if the channel list contains the RSS feeds entry, and
			// then every RSS unit is stamped, checked or not.
			if (rssSelected && mConfiguration != null && mConfiguration.mRSSConfiguration != null)
			{
				for (int i = 0; i < mConfiguration.mRSSConfiguration.RSSUnitCollection.Count; i++)
				{
					ConfigurationUnit unit = mConfiguration.mRSSConfiguration.RSSUnitCollection[i];
					if (unit != null)
					{
						unit.TimeStamp = DateTime.Now.ToString(TimeFormatter.GeneralFormat());
					}
				}
			}

			if (mConfiguration.mGeneralConfiguration != null)
			{
				// This value is the base of the next offset that SetCommCenterPollTimer computes.
				mConfiguration.mGeneralConfiguration.LastUpdateTime = DateTime.Now;
			}
		}

		internal void StartThreadToPollNow(bool pollCommCenter)
		{
			if (mThreadArray == null)
			{
				mThreadArray = new ArrayList();
			}
			// Synchronized wrappers lock on the shared list's SyncRoot, so this wrapper and the
			// ones created in the completion handler and Dispose serialize their changes.
			ArrayList synchronizedThreadArray = System.Collections.ArrayList.Synchronized(mThreadArray);
			//close all previous threads
			foreach (PollWorker td in synchronizedThreadArray)
			{
				// Workers from an earlier poll are asked to cancel and are forgotten, so their
				// results are no longer tracked by this list.
				td.CancelAsync();
			}
			synchronizedThreadArray.Clear();

			PollWorker worker;

			//----- start worker to poll comm center data -----
			foreach (SourceBase source in GetCommCenterPair().SourceArray)
			{
				// Favorites are local, so they are never polled.
				if (source is FavoritesSource)
					continue;
				// With pollCommCenter false only CommCntrSource is skipped; all feed sources are
				// still polled.
				if (pollCommCenter || !(source is CommCntrSource))
				{
					// start a thread to poll the comm center data
					worker = new PollWorker();
					worker.ProgressChanged +=
					  new ProgressChangedEventHandler(PollWorker_ProgressChanged);
					worker.RunWorkerCompleted +=
					  new RunWorkerCompletedEventHandler(PollWorker_RunWorkerCompleted);
					// The source is the worker argument; the completion handler reads it back from
					// e.Result.
					worker.RunWorkerAsync(source);
					synchronizedThreadArray.Add(worker);
				}
			}

			//----- start worker to poll subscriptionStatus -----
			if (GetSubCtrPair() != null)
			{
				// Every subscription source is polled on each call, whatever pollCommCenter says.
				foreach (SourceBase subBase in GetSubCtrPair().SourceArray)
				{
					if (subBase is FavoritesSource)
						continue;
					// start a thread to poll the subscription data
					worker = new PollWorker();
					worker.ProgressChanged +=
					  new ProgressChangedEventHandler(PollWorker_ProgressChanged);
					worker.RunWorkerCompleted +=
					  new RunWorkerCompletedEventHandler(PollWorker_RunWorkerCompleted);
					worker.RunWorkerAsync(subBase);
					synchronizedThreadArray.Add(worker);
				}
			}
			// The count logged includes both comm center and subscription workers.
			InfoLog.AppendMessage(
			  String.Format("Polling:{0} threads started",
			  synchronizedThreadArray.Count.ToString()));
		}

		/// <summary>
		/// Handles a finished worker: marks favorites in its results, drops the worker from the
		/// running list, and sends the results to the subscription or comm center palette depending
		/// on the result group.
		/// </summary>
		private void PollWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				SearchCompletedEventArgs args = new SearchCompletedEventArgs();
				// dispose the thread and remove from the list
				if (mThreadArray != null)
				{
					ArrayList synchronizedThreadArray = System.Collections.ArrayList.Synchronized(mThreadArray);
					// The worker is disposed as soon as it is removed; after that, only its
					// results are used.
					synchronizedThreadArray.Remove(sender as PollWorker);
					((IDisposable)sender).Dispose();

					// When the last worker finishes, the RSS availability flags are written back
					// into the configuration.
					if (synchronizedThreadArray.Count <= 0)
					{
						UpdateRSSAvailability();
						InfoLog.AppendMessage("Polling: All threads finished");
					}
				}

				// A result that is not a source or has no results ends the handler early, after
				// the worker is removed from the list.
				SourceBase source = e.Result as SourceBase;
				if (null == sender || null == source || null == source.Results)
				{
					return;
				}
				args.ResultItemCollection = source.Results;
				// don't forget to check favorites
				ResultItemCollection results = source.Results;
				this.mFavSource.CheckFavorites(ref results);
				args.ResultItemCollection = results;

				// pass the results to the palette on its own dispatcher
				if (null != CommCenterPalette && args.ResultItemCollection.Group != LocalResources.GetString("STR_SUBCTR"))
				{
					// Anything not in the subscription group goes to the comm center palette,
					// which is updated synchronously on its dispatcher.
					SearchCompletedEventHandler methodToCall = new SearchCompletedEventHandler(CommCenterPalette.OnSearchCompleted);
					CommCenterPalette.Dispatcher.Invoke(DispatcherPriority.Send, methodToCall, sender, args);
				}

				if (GetSubCtrPair() == null)
					return;
				InfoPalette pollSubPanel = GetSubCtrPair().Palette;
				// The localized subscription group string routes these results to the subscription
				// palette instead.
				if (pollSubPanel != null && args.ResultItemCollection.Group == LocalResources.GetString("STR_SUBCTR"))
				{
					SearchCompletedEventHandler methodToCall = new SearchCompletedEventHandler(pollSubPanel.OnSearchCompleted);
					pollSubPanel.Dispatcher.Invoke(DispatcherPriority.Send, methodToCall, sender, args);
				}
			}
			catch (Exception eMessage)
			{
				InfoLog.AppendMessage(eMessage.Message);
			}
		}

		/// <summary>
		/// Shows a notification balloon for a new item when balloons are on and the item's group is
		/// one the user enabled balloons for. Items from other groups are silently dropped.
		/// </summary>
		internal void PollWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try
			{
				ResultItem item = e.UserState as ResultItem;
				if (item == null || !(mConfiguration.mBalloonConfiguration.IsEnableBalloon))
					return;

				// check if this is a rss folder
				string name = mConfiguration.mCommCenterConfiguration.CadMgrDisplayName;
				// An empty manager channel name is replaced by the same localized default
				// LoadCommCenterSources uses, so item groups match.
				if (name == null || name == "")
					name = LocalResources.GetString("STR_CAD_MANAGER_CHANNEL"); // default  
				bool isRSS = mConfiguration.mBalloonConfiguration.IsBalloonForRSSFeeds &&
					item.Group == LocalResources.GetString("STR_RSS_FEEDS");
				bool isCAD = mConfiguration.mBalloonConfiguration.IsBalloonForCADManChannel &&
				  item.Group == name;

				// Channel items show a balloon if either the software update or the product
				// support balloon option is on.
				bool isSWAP = (item.Group == LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL")) && (mConfiguration.mBalloonConfiguration.IsBalloonForNewSoftwareUpdates ||
					mConfiguration.mBalloonConfiguration.IsBalloonForProductSupport);

				// if this is not the right type of item, show nothing
				if (isRSS || isCAD || isSWAP)
				{
					//----- show balloon -----
					int displaySec = mConfiguration.mBalloonConfiguration.DisplaySecond;
					float displayOpacity = (float)mConfiguration.mBalloonConfiguration.BalloonOpacity;

					// Position 0,0 is passed; the toolbar places the balloon.
					InfoBalloon infoWindow = new InfoBalloon(item,
					  0/*locPoint.X*/, 0/*locPoint.Y*/, displaySec, displayOpacity);
					ShowBalloonDelegate SBD = new ShowBalloonDelegate(mToolbar.ShowBalloon);
					// BeginInvoke queues the balloon at ApplicationIdle priority on the toolbar
					// thread, so the worker does not wait and the balloon appears when the UI is
					// idle.
					this.mToolbar.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, SBD, infoWindow);
				}
			}
			catch (Exception eMessage)
			{
				InfoLog.AppendMessage(eMessage.ToString());
			}
		}

		private void ShowBalloon(InfoBalloonBase bln)
		{
			if (bln == null)
				return;

			try
			{
				ShowBalloonDelegate show = new ShowBalloonDelegate(mToolbar.ShowBalloon);

				// Queued the same way as worker balloons, at idle priority on the toolbar's
				// dispatcher, without waiting.
				this.mToolbar.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, show, bln);
			}
			catch (Exception eMessage)
			{
				InfoLog.AppendMessage(eMessage.ToString());
			}
		}
		private void ShowPalette(BtnPalettePair pair, string query)
		{
			FirstInvoke();

			if (null != pair)
			{
				if (null != mActivePair)
				{
					// Unlike OnClickButton, the active pair is always hidden first, even when it
					// is the pair about to be shown.
					mActivePair.ShowPalette(false, null, String.Empty, String.Empty);
				}
				pair.ShowPalette(true, query, String.Empty,
				  String.Empty);
				UpdatePaletteFromConfiguration(pair);
				mActivePair = pair;
			}
		}
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Lets the Dispose lambda be passed to Dispatcher.Invoke, which takes a Delegate.
		/// </summary>
		private delegate void ZeroParameterMethodDelegate();
		/// <summary>
		/// Set at the end of Dispose(bool) and by the finalizer; it gates only the managed cleanup
		/// block.
		/// </summary>
		private bool bDisposed = false;

		[InternalUseOnly]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Managed cleanup runs once: it clears balloons, saves each palette's state on that
		/// palette's thread and disposes every pair's sources. Worker, index and log shutdown
		/// follow outside that guard and run on every call.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!bDisposed)
			{
				if (disposing)
				{
					// Passing true asks the toolbar for a full balloon cleanup.
					mToolbar.CleanUp(true);
					if (null != mOffsetPollStartTime)
					{
						mOffsetPollStartTime.Dispose();
						mOffsetPollStartTime = null;
					}
					mToolbar.InfoToolbarButtonClicked -= new EventHandler<InfoToolbarItemClickedEventArgs>(OnClickButton);
					mToolbar.InfoToolbarButtonClicked -= new EventHandler<InfoToolbarItemClickedEventArgs>(OnIcQuery);
					mToolbar.LocationChanged -= new EventHandler<EventArgs>(OnToolbarLocationChanged);
					if (null != mICommCenterConnector)
					{
						mICommCenterConnector.CurrentProfileChanged -= new EventHandler<EventArgs>(ClientCurrentProfileChanged);
					}
					foreach (BtnPalettePair pair in mBtnPalettePairArray)
					{
						if ((null != pair) && (null != pair.Palette) && (mRootProfileKey != null) && (mRootProfileKey != ""))
						{
							// Each palette is saved on its own dispatcher with a blocking Invoke,
							// so every save has finished before its sources are disposed below.
							pair.Palette.Dispatcher.Invoke(DispatcherPriority.Normal, new ZeroParameterMethodDelegate(()=>
							pair.Palette.SaveToRegistry()));
						}
					}

					// Only sources held by pairs are disposed; entries that exist only in
					// mSourceArray are not reached.
					foreach (BtnPalettePair btnPair in mBtnPalettePairArray)
					{
						foreach (SourceBase sb in btnPair.SourceArray)
						{
							IDisposable temp = sb as IDisposable;
							if ((null != sb) && (null != temp))
							{
								temp.Dispose();
							}
						}
					}
				}
			}
			// shut down the threads
			if (mThreadArray != null)
			{
				// Workers are cancelled and disposed, then the list is emptied so their
				// completions find nothing to remove.
				ArrayList synchronizedThreadArray = System.Collections.ArrayList.Synchronized(mThreadArray);
				foreach (PollWorker td in synchronizedThreadArray)
				{
					td.CancelAsync();
					td.Dispose();
				}
				mThreadArray.Clear();
			}
			// The index utilities are released before the shared index helper shuts down.
			if (null != IsysUtility)
			{
				IsysUtility.Dispose();
			}
			InitializeIsysHelper.DisposeIsys();

			InfoLog.DisposeWriter();
			// Clearing the static instance makes the static helpers see no manager after disposal.
			mManager = null;
			bDisposed = true;
		}
		/// <summary>
		/// Only clears the static instance, when it still refers to this object, and marks the
		/// object disposed; no managed cleanup happens here.
		/// </summary>
		~PaletteMgr()
		{
			// clear mManager only if it is still this instance, so a newer live manager is kept
			if (ReferenceEquals(mManager, this))
				mManager = null;
			bDisposed = true; //This line is added to ensure the dispose method is called once for PaletteMgr.
		}
		#endregion
		#region Properties Accessors
		bool IsPollDataOnDemand
		{
			get
			{
				return (mConfiguration != null && mConfiguration.mGeneralConfiguration != null && mConfiguration.mGeneralConfiguration.PollingFrequency == PollingFrequency.OnDemand);
			}
		}
		bool IsPollDataNever
		{
			get
			{
				return (mConfiguration != null && mConfiguration.mGeneralConfiguration != null && mConfiguration.mGeneralConfiguration.PollingFrequency == PollingFrequency.Never);
			}
		}

		/// <summary>
		/// True for every timed frequency, and also when there is no configuration, since both
		/// helper checks are then false.
		/// </summary>
		bool IsPollDataWithTimer
		{
			get
			{
				return (!IsPollDataOnDemand && !IsPollDataNever);
			}
		}
		/// <summary>
		/// Becomes true after FirstInvoke has built the pairs and goes back to false after a
		/// profile change.
		/// </summary>
		[InternalUseOnly]
		public bool Initialized
		{
			get
			{
				return !mFirstInvoke;
			}
		}
		//-----For direct call from MC3, if MC3 initialized later than InfoCenter-----
		[InternalUseOnly]
		public void Initialize()
		{
			FirstInvoke();
		}

		/// <summary>
		/// Return the SubAwareSource(nessesary for Two-way SubAware, including two-way
		/// Subscription Status). Initialize when this property is first got.
		/// </summary>
		internal Private.InfoCenter.SubAwareSource SubAwareSrc
		{
			// Created on first read; the handlers are attached before Initialize runs, so any
			// StatusReady or NewItemEvent it raises reaches them.
			get
			{
				if (null == mSubAwareSrc)
				{
					mSubAwareSrc = new Private.InfoCenter.SubAwareSource(ref mICommCenterConnector);
					mSubAwareSrc.StatusReady += new EventHandler(OnSubAwareSourceStatusReady);
					mSubAwareSrc.NewItemEvent += new EventHandler<NewItemEventArgs>(OnSubAwareSourceNewItem);
					mSubAwareSrc.Initialize();
				}
				return mSubAwareSrc;
			}
		}

		/// <summary>
		/// Pushes the source's full result collection into the subscription palette on its
		/// dispatcher and flags the palette for a rebuild. Any failure is logged.
		/// </summary>
		private void OnSubAwareSourceNewItem(object sender, NewItemEventArgs e)
		{
			// update the subscription centre palette
			try
			{
				// find out if sender is correct
				SourceBase source = sender as SourceBase;
				if (null == sender || null == source || null == source.Results)
				{
					return;
				}
				ResultItemCollection args = source.Results;
				// update if needed
				if (null != GetSubCtrPair().Palette)
				{
					// Flagged first, then the collection is added synchronously at Send priority
					// on the palette's thread.
					GetSubCtrPair().Palette.UpdateNeeded = true; // OnPollSearchCompleted should handle view updates
					Private.InfoCenter.AddResultItemDelegate methodToCall = new Private.InfoCenter.AddResultItemDelegate(GetSubCtrPair().Palette.AddResultItemCollection);
					GetSubCtrPair().Palette.Dispatcher.Invoke(DispatcherPriority.Send, methodToCall, args);
				}

			}
			catch (Exception eMessage)
			{
				InfoLog.AppendMessage(eMessage.ToString());
			}
		}

		private void OnSubAwareSourceStatusReady(object sender, EventArgs e)
		{
			// forward event to subscriber
			if (mSubAwareStatusReadyHandler != null)
			{
				// Subscribers see the PaletteMgr as sender rather than the source.
				mSubAwareStatusReadyHandler(this, e);
			}
			//To support CIP,temporarily add here since CIPNotifier can't listen to the notification from Info Center.
			try
			{
				// Any exception from the CIP check or the MC3 update is swallowed, so a failure
				// there never stops the forwarded event.
				if (Autodesk.Windows.ComponentManager.IsCIPEnabled)
				{
					UpdateCIPSubscriptionStatus();
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Sends the status as an int, and only while MC3 reports both initialized and active.
		/// </summary>
		private void UpdateCIPSubscriptionStatus()
		{
			if (MC3DotNetWrapper.mgMLFacade.IsMC3Initialized() && MC3DotNetWrapper.mgMLFacade.IsMC3Active())
				MC3DotNetWrapper.mgMLFacade.UpdateSubscriptionStatus((int)SubAwareStatus);
		}

		/// <summary>
		/// SubAware Status detected from Subscription table.
		/// </summary>
		[InternalUseOnly]
		public SubAwareStatus SubAwareStatus
		{
			// Reading this property creates and initializes the subscription source if it does not
			// exist yet.
			get
			{
				if (SubAwareSrc != null)
					return SubAwareSrc.Status;
				return SubAwareStatus.Error;
			}
		}

		/// <summary>
		/// Return the CommCntrSource, initialize when this property
		/// is first got.
		/// </summary>
		private CommCntrSource CommCntrSrc
		{
			// Created once and added to mSourceArray only on creation, so repeated reads do not
			// duplicate it or its event handler.
			get
			{
				if (mCommCntrSource == null)
				{
					mCommCntrSource = new CommCntrSource(mICommCenterConnector);
					mSourceArray.Add(mCommCntrSource);
					mCommCntrSource.NewItemEvent += new EventHandler<NewItemEventArgs>(OnCommCenterSourceNewMessage);
				}
				return mCommCntrSource;
			}
		}

		/// <summary>
		/// Gives access to the communication center connector that the client is using
		/// </summary>
		static internal ICommunicationCenterConnector CommCenterConnector
		{
			get
			{
				return mICommCenterConnector;
			}
		}

		/// <summary>
		/// Return the current user interface culture.
		/// </summary>
		static internal CultureInfo UICulture
		{
			get
			{
				return mCurrentUICulture;
			}
		}

		/// <summary>
		/// Return the current culture.
		/// </summary>
		static internal CultureInfo Culture
		{
			get
			{
				return mCurrentCulture;
			}
		}
		/// <summary>
		/// These accessors return null both before the pair exists and before the pair has created
		/// its palette.
		/// </summary>
		internal InfoPalette FavoritePalette
		{
			get
			{
				BtnPalettePair pair = GetFavoritePair();
				if (null != pair)
				{
					return pair.Palette;
				}
				else
				{
					return null;
				}
			}
		}
		internal InfoPalette CommCenterPalette
		{
			get
			{
				BtnPalettePair pair = GetCommCenterPair();
				if (null != pair)
				{
					return pair.Palette;
				}
				else
				{
					return null;
				}
			}
		}
		internal InfoPalette SearchPalette
		{
			get
			{
				BtnPalettePair pair = GetSearchPair();
				if (null != pair)
				{
					return pair.Palette;
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Null when no palette has been shown yet, or after a switch made through the menu or a
		/// button set the active pair to null.
		/// </summary>
		internal InfoPalette ActivePalette
		{
			get
			{
				if (null != mActivePair)
				{
					return mActivePair.Palette;
				}
				else
				{
					return null;
				}
			}
		}
		#endregion // Properity Accessors
		#region Public Methods

		/// <summary>
		/// The palette is shown with a null query.
		/// </summary>
		internal void ShowCommCntrPalette()
		{
			ShowPalette(GetCommCenterPair(), null);
		}

		/// <summary>
		/// Shows the search palette
		/// </summary>
		/// <param name="query">The search query</param>
		internal void ShowSearchPalette(string query)
		{
			// A null query shows nothing; an empty string still opens the search palette.
			if (null != query)
			{
				ShowPalette(GetSearchPair(), query);
			}
		}

		internal void ShowFavoritesPalette()
		{
			ShowPalette(GetFavoritePair(), null);
		}

		/// <summary>
		/// Call to show a balloon from a result item
		/// </summary>
		/// <param name="ri">Result Item to be used in the balloon</param>
		[InternalUseOnly]
		public void ShowBalloon(ResultItem ri)
		{
			// Example: balloons disabled in the configuration make this return without creating a
			// balloon, even for a valid item.
			if (ri == (ResultItem)null || !(mConfiguration.mBalloonConfiguration.IsEnableBalloon))
			{
				return;
			}
			//----- show balloon -----
			int displaySec = mConfiguration.mBalloonConfiguration.DisplaySecond;
			float displayOpacity = (float)mConfiguration.mBalloonConfiguration.BalloonOpacity;

			InfoBalloon infoWindow = new InfoBalloon(ri,
			  0/*locPoint.X*/, 0/*locPoint.Y*/, displaySec, displayOpacity);
			ShowBalloon(infoWindow);
		}

		/// <summary>
		/// Show WPF informaion center balloon.
		/// </summary>
		/// <param name="messageId">Unique identifier of the balloon.</param>
		/// <param name="appName">The application name that will be displayed in the balloon.</param>
		/// <param name="title">Main text in balloon.</param>
		/// <param name="xamlFragment">XAML markup for a Grid with rows and columns defined with the reminder text in a
		/// TextBox element with row and column span set to three. The grid will be used for the main balloon framework.</param>
		[InternalUseOnly]
		public void ShowBalloon(string messageId, string appName, string title, string xamlFragment)
		{
			//----- Do not show that balloon if user asked to never show it again -----
			int result = Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.GetResult(messageId);
			// A non-zero result means the user hid this message id, so the balloon is skipped.
			if (result != 0)
			{
				return;
			}

			// isLonghorn is set for OS major version 6 or higher and is cleared when the minor
			// version is above 0 and desktop composition is off.
			System.Version OSVersion = Environment.OSVersion.Version;
			bool isLonghorn = (OSVersion.Major >= 6);
			if (isLonghorn && OSVersion.Minor > 0 && !Autodesk.Windows.NativeMethods.DwmIsCompositionEnabled())
			{
				isLonghorn = false;
			}

			// Default display time when there is no manager or balloon configuration.
			int seconds = 5;
			float opacity = isLonghorn ? (float)mConfiguration.mBalloonConfiguration.BalloonOpacity : 1.0f;

			if (null != mManager && null != mManager.Configuration && null != mManager.Configuration.mBalloonConfiguration)
			{
				//----- check if desired to show DidYouKnow balloons -----
				if ((!mConfiguration.mBalloonConfiguration.IsEnableBalloon)
					|| !mManager.Configuration.mBalloonConfiguration.IsEnabledDidYouKnowBalloons
					|| !mManager.Configuration.mBalloonConfiguration.IsBalloonForDidYouKnowMessage
					)
				{
					return;
				}
				// Either the common balloon display time is used or the fixed
				// DisplayDurationMaxValue.
				if (mManager.Configuration.mBalloonConfiguration.IsDidYouKnowMessageUseBalloonTime)
				{
					seconds = mManager.Configuration.mBalloonConfiguration.DisplaySecond;
				}
				else
				{
					seconds = DisplayDurationMaxValue;
				}
				if (isLonghorn)
					opacity = (float)mManager.Configuration.mBalloonConfiguration.BalloonOpacity;
			}

			// isLonghorn is passed on to the balloon, and without it the opacity stays at 1.0.
			Private.InfoCenter.WpfInfoBalloon balloon = new Private.InfoCenter.WpfInfoBalloon(messageId, appName, title, xamlFragment
										, seconds, opacity, isLonghorn);
			ShowBalloon(balloon);
		}

		/// <summary>
		/// Show WPF informaion center balloon.
		/// </summary>
		/// <param name="messageId">Unique identifier of the balloon.</param>
		/// <param name="appName">The application name that will be displayed in the balloon.</param>
		/// <param name="title">Main text in balloon.</param>
		/// <param name="balloonContent">WPF Content that will be displayed in the balloon.</param>
		[InternalUseOnly]
		public void ShowBalloon(string messageId, string appName, string title, System.Windows.UIElement balloonContent)
		{
			//----- Do not show that balloon if user asked to never show it again -----
			int result = Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.GetResult(messageId);
			// Same checks and timing as the XAML overload; only the balloon content differs.
			if (result != 0)
			{
				return;
			}

			System.Version OSVersion = Environment.OSVersion.Version;
			bool isLonghorn = (OSVersion.Major >= 6);
			if (isLonghorn && OSVersion.Minor > 0 && !Autodesk.Windows.NativeMethods.DwmIsCompositionEnabled())
			{
				isLonghorn = false;
			}

			int seconds = 5;
			float opacity = isLonghorn ? (float)mConfiguration.mBalloonConfiguration.BalloonOpacity : 1.0f;

			if (null != mManager && null != mManager.Configuration && null != mManager.Configuration.mBalloonConfiguration)
			{
				//----- check if desired to show DidYouKnow balloons -----
				if ((!mConfiguration.mBalloonConfiguration.IsEnableBalloon)
					|| !mManager.Configuration.mBalloonConfiguration.IsEnabledDidYouKnowBalloons
					|| !mManager.Configuration.mBalloonConfiguration.IsBalloonForDidYouKnowMessage
					)
				{
					return;
				}
				if (mManager.Configuration.mBalloonConfiguration.IsDidYouKnowMessageUseBalloonTime)
				{
					seconds = mManager.Configuration.mBalloonConfiguration.DisplaySecond;
				}
				else
				{
					seconds = DisplayDurationMaxValue;
				}
				if (isLonghorn)
					opacity = (float)mManager.Configuration.mBalloonConfiguration.BalloonOpacity;
			}

			Private.InfoCenter.WpfInfoBalloon balloon = new Private.InfoCenter.WpfInfoBalloon(messageId, appName, title, balloonContent
										, seconds, opacity, isLonghorn);
			ShowBalloon(balloon);
		}

		/// <summary>
		/// Call to add sources to the search palette
		/// </summary>
		/// <param name="sb">Sources to be added</param>
		internal void AddSearchSource(Private.InfoCenter.SourceBase sb)
		{
			// Before FirstInvoke there is no search pair and the source is dropped; the comm
			// center and removal methods below behave the same way.
			BtnPalettePair pair = GetSearchPair();
			if (null != pair)
			{
				pair.AddSources(sb);
			}
		}

		/// <summary>
		/// Call to add sources to CommCenterSource
		/// </summary>
		/// <param name="sb">Sources to be added</param>
		internal void AddCommCntrSource(Private.InfoCenter.SourceBase sb)
		{
			BtnPalettePair pair = GetCommCenterPair();
			if (null != pair)
			{
				pair.AddSources(sb);
			}
		}

		/// <summary>
		/// Call to remove sources from the search palette
		/// </summary>
		/// <param name="sb">Sources to be removed</param>
		internal void RemoveSearchSource(Private.InfoCenter.SourceBase sb)
		{
			BtnPalettePair pair = GetSearchPair();
			if (null != pair)
			{
				pair.RemoveSources(sb);
			}
		}

		/// <summary>
		/// Call to remove sources from the CommCenterSources
		/// </summary>
		/// <param name="sb">Sources to be removed</param>
		internal void RemoveCommCntrSource(Private.InfoCenter.SourceBase sb)
		{
			BtnPalettePair pair = GetCommCenterPair();
			if (null != pair)
			{
				pair.RemoveSources(sb);
			}
		}

		/// <summary>
		/// Call to retrieve a source by index
		/// </summary>
		/// <param name="index">Index of the source to be retrived</param>
		/// <returns></returns>
		internal Private.InfoCenter.SourceBase GetSearchSource(int index)
		{
			// Needs the search pair to exist; before FirstInvoke the lookup returns null and this
			// call throws.
			return GetSearchPair().GetSource(index);
		}
		/// <summary>
		/// Call to retrieve a source by index
		/// </summary>
		/// <param name="index">Index of the source to be retrived</param>
		/// <returns></returns>
		internal Private.InfoCenter.SourceBase GetCommCntrSource(int index)
		{
			return GetCommCenterPair().GetSource(index);
		}

		internal FavoritesSource FavoritesSource
		{
			get
			{
				return mFavSource;
			}
		}
		[InternalUseOnly]
		public Configuration Configuration
		{
			get
			{
				return this.mConfiguration;
			}
			set
			{
				// The existing configuration must be non-null for this Equals call.
				if (mConfiguration.Equals(value))
				{
					return;
				}

				mConfiguration.PropertyChanged -= new PropertyChangedEventHandler(ConfigurationPropertyChanged);
				mConfiguration = value;
				mConfiguration.PropertyChanged += new PropertyChangedEventHandler(ConfigurationPropertyChanged);
				// The name "All" matches none of the specific property checks, so this only saves
				// to the registry and, with the dialog open, reloads it and clears cached
				// settings.
				ConfigurationPropertyChanged(this, new PropertyChangedEventArgs("All"));
			}
		}

		/// <summary>
		/// The url of the product downloads list on the subscription center server.
		/// If there is a value this will be used as the url's folder name, otherwise the host default will be used.
		/// </summary>
		[InternalUseOnly]
		public string SubAwareProductDownloadsUrl
		{
			get
			{
				return mSubAwareProductDownloadsUrl;
			}
			set
			{
				// Null or malformed strings throw before anything is stored, since
				// IsWellFormedUriString returns false for null.
				if (!System.Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
				{
					throw new System.UriFormatException("Url string must be a valid Uri");
				}

				// A case-insensitive match counts as the same value and leaves the stored string
				// unchanged.
				if (0 == String.Compare(mSubAwareProductDownloadsUrl, value, true))
				{
					return;
				}

				mSubAwareProductDownloadsUrl = value;
			}
		}

		/// <summary>
		/// Called on toolbar moves; only visible palettes are repositioned, and hidden ones take
		/// their position when next shown.
		/// </summary>
		internal void ToolbarMoved()
		{
			for (int i = 0; i < this.mBtnPalettePairArray.Count; i++)
			{
				BtnPalettePair pair = this.mBtnPalettePairArray[i] as BtnPalettePair;
				if ((null != pair)
				  && (null != pair.Palette)
				  && (pair.Palette.IsVisible))
				{
					pair.LocatePalette();
				}
			}
		}
		internal InfoToolbar GetToolBar
		{
			get
			{
				return this.mToolbar;
			}
		}

		[InternalUseOnly]
		public void OnActivePaletteClosed()
		{
			// Closes the active palette in response to an external request, as opposed to the
			// overload below that reports a close to subscribers.
			if (ActivePalette != null)
				ActivePalette.ClosePalette();
		}
		[InternalUseOnly]
		public void OnActivePalettePinToggled()
		{
			if (this.ActivePalette != null)
				ActivePalette.TogglePinState();
		}

		/// <summary>
		/// Forwards the closing of the active palette to the subscribers
		/// </summary>
		internal void OnActivePaletteClosed(object sender, EventArgs e)
		{
			// Forwards a close that the palette reports to this manager's subscribers.
			if (null != mActivePaletteClosedHandler)
			{
				mActivePaletteClosedHandler(sender, e);
			}
		}

		/// <summary>
		/// Forwards the pin toggle of the active palette to the subscribers
		/// </summary>
		internal void OnActivePalettePinToggled(object sender, EventArgs e)
		{
			if (null != mActivePalettePinToggledHandler)
			{
				mActivePalettePinToggledHandler(sender, e);
			}
		}

		static internal void SetThreadCulture()
		{
			// Called by the constructor and available to worker code so every thread uses the
			// product's UI culture and culture; matching cultures are left alone.
			if (Thread.CurrentThread.CurrentUICulture != UICulture)
			{
				Thread.CurrentThread.CurrentUICulture = UICulture;
			}
			if (Thread.CurrentThread.CurrentCulture != Culture)
			{
				Thread.CurrentThread.CurrentCulture = PaletteMgr.Culture;
			}
		}
		#endregion
	// specialized dialogs and methods used internally only
	#region Internal helpers
		#region Help
		/// <summary>
		/// Invoke the help file passed in.
		/// </summary>
		/// <param name="filename">path to help file</param>
		/// <param name="topic">help topic</param>
		static internal void InvokeHelp(string filename, string topic)
		{
			//----- use manager to invoke help -----
			if (null != mManager.mHelpClickedHandler)
			{
				// A subscribed host handles help itself, and the built-in viewer is skipped;
				// mManager must be set, as it is dereferenced here.
				mManager.mHelpClickedHandler(mManager, new HelpEventArgs(filename, topic));
				return;
			}

			//----- use default to invoke help -----
			System.Windows.Forms.Form control = new System.Windows.Forms.Form();
			// An invisible form gives Help.ShowHelp a parent control handle.
			control.CreateControl();
			if (!String.IsNullOrEmpty(filename))
			{
				// An empty or null file name shows nothing.
				System.Windows.Forms.Help.ShowHelp(control, filename, topic);
			}
		}

		/// <summary>
		/// Call to invoke the help event
		/// </summary>
		/// <param name="args"></param>
		static public void OnHelpClicked(HelpEventArgs args)
		{
			// Picks the chm file name for chm help and the Uri otherwise, then passes the topic
			// along.
			InvokeHelp(args.IsChmFile? args.ChmFilename : args.Uri, args.Topic);
		}
		#endregion
		#region Show Query in Search
		/// <summary>
		/// Internal method used trigger the query event to show a result in the search palette
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void OnIcQuery(object sender, InfoToolbarItemClickedEventArgs e)
		{
			//----- manager is not a static class, so Invoke is not called -----
			if (null != mICQueryHandler)
			{
				// Forwards toolbar clicks to ICQuery subscribers; with none, nothing happens.
				mICQueryHandler(sender, e);
			}
		}
		/// <summary>
		/// Internal method to show a result in the search palette
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static internal void OnIcLaunch(object sender, IcLaunchEventArgs e)
		{
			//----- are we connected to the information center -----
			if (null != mManager.mIcLaunchHandler)
			{
				//----- is another client connected -----
				mManager.mIcLaunchHandler(sender, e);
			}
		}
		/// <summary>
		/// Private method to show a result in the search palette
		/// </summary>
		static internal void OnIcLaunch(int icType, string group, string category, string title, string url)
		{
			// Builds launch args from the fields and raises IcLaunch with the manager as sender;
			// with no manager or no subscriber, nothing happens.
			if (mManager != null && mManager.mIcLaunchHandler != null)
			{
				IcLaunchEventArgs args = new IcLaunchEventArgs();
				args.mIcType = icType;
				args.mGroup = group;
				args.mCategory = category;
				args.mTitle = title;
				args.mUrl = url;
				mManager.mIcLaunchHandler(mManager, args);
			}
		}
		/// <summary>
		/// Call to show a result in the search palette
		/// </summary>
		/// <param name="e"></param>
		static public void OnIcLaunch(IcLaunchEventArgs e)
		{
			ResultItem temp;
			// Unknown types fall into the default group and get a plain result item with a parsed
			// Uri; e.mUrl must be an absolute URI or the Uri constructor throws.
			switch ((IcType)e.mIcType)
			{
				case IcType.kChm:
				case IcType.kWeb:
				case IcType.kLocal:
				default:
					temp = new ResultItem();
					temp.Group = e.mGroup;
					temp.Category = e.mCategory;
					temp.Uri = new Uri(e.mUrl);
					temp.Title = e.mTitle;
					break;
				case IcType.kLiveUpdate:
					temp = new ResultItem();
					temp.Group = e.mGroup;
					temp.Category = e.mCategory;
					temp.Uri = new Uri(e.mUrl);
					temp.Title = e.mTitle;
					// Live update items route their click to CommCntrSrc, which is created on
					// first use.
					temp.ResultClicked += new EventHandler<ResultClickEventArgs>(mManager.CommCntrSrc.LiveUpdateClicked);
					break;
				case IcType.kSubAware:
					SubAwareResultItem tempSub= new Private.InfoCenter.SubAwareResultItem();
					tempSub.Group = e.mGroup;
					tempSub.Category = e.mCategory;
					tempSub.Title = e.mTitle;
					// Subscription items pick their ResReqId by comparing group or title with
					// localized strings, checked in this order; anything unmatched gets 4.
					if (String.Compare(tempSub.Group, LocalResources.GetString("STR_SUBCTR_ELEARN_LESSONS")) == 0)
					{
						tempSub.ResReqId = 5;
						string urlString = e.mUrl;
						// The url must contain "||"; for example "M1||C2" gives ModuleId "M1" and
						// CourseId "C2", while without it IndexOf returns -1 and Substring throws.
						int index = urlString.IndexOf("||");
						tempSub.ModuleId = urlString.Substring(0, index);
						tempSub.CourseId = urlString.Substring(index + 2);
					}
					else if (String.Compare(tempSub.Title, LocalResources.GetString("STR_SUBCTR_VIEW_CATALOG")) == 0)
					{
						tempSub.ResReqId = 1;
					}
					else if (String.Compare(tempSub.Title, LocalResources.GetString("STR_SUBCTR_SUPPORT_REQUEST")) == 0)
					{
						tempSub.ResReqId = 2;
					}
					else if (String.Compare(tempSub.Title, LocalResources.GetString("STR_SUBCTR_VIEW_REQUESTS")) == 0)
					{
						tempSub.ResReqId = 3;
					}
					else
					{
						tempSub.ResReqId = 4;
					}
					tempSub.ResultClicked += new EventHandler<ResultClickEventArgs>(mManager.SubAwareSrc.SubAwareResultClicked);
					break;
			}
		}
		#endregion
		#region Event Router
		/// <summary>
		/// Call to launch the settings dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static internal void ShowSettingsDlg(object sender, EventArgs e)
		{
			// The settings dialog is a lazily created singleton; its first creation also wires
			// SettingsChanged to OnSettingsChanged.
			if (InfoCenterSettingsDlg.GetInstance() == null)
			{
				InitSettingsDlg();
			}

			// Subscribers run before the dialog reloads its values and opens.
			if (mManager.mSettingsDialogLaunchedHandler != null)
			{
				mManager.mSettingsDialogLaunchedHandler(sender, e);
			}

			// Reload makes the dialog show the current configuration values, including changes
			// made since it was last open.
			InfoCenterSettingsDlg.GetInstance().ReloadSettings();

			// Opened modally with the host window as owner, so this call returns only when the
			// dialog closes.
			ShowDialog(null, InfoCenterSettingsDlg.GetInstance(), true);
		}

		/// <summary>
		/// Call to initilize the service dialog
		/// </summary>
		static internal void InitSettingsDlg()
		{
			// The instance is built from the current configuration and CommCntrSrc, which is
			// created here if needed; mManager must be set. The search menu is subscribed only
			// when the dialog is created, so it hears each change once.
			bool isNewDlg = InfoCenterSettingsDlg.GetInstance() == null;
			InfoCenterSettingsDlg.GetInstance(mManager.mConfiguration, mManager.CommCntrSrc);
			// set SettingsChanged event
			InfoCenterSettingsDlg.GetInstance().SettingsChanged +=
			  new SettingsChangedEventHandler(mManager.OnSettingsChanged);
			if (isNewDlg && mManager.mSearchMenu != null)
				InfoCenterSettingsDlg.GetInstance().SettingsChanged += new SettingsChangedEventHandler(mManager.mSearchMenu.OnSettingsChanged);
		}
		#endregion
		#region Search Menu Router
		/// <summary>
		/// Brings up the search palette and searches for an item
		/// </summary>
		/// <param name="args">The new args to be searched</param>
		[InternalUseOnly]
		public void OnSearchDropDownClicked(SearchLocationClickedEventArgs args)
		{// bring up the palette
			// The toolbar text is updated first, so the search box matches the query being run.
			this.mToolbar.SearchText = args.QueryText;

			// invoke the event on search menu class
			SearchMenuCtrl_ItemClicked(this, args);
		}
		/// <summary>
		/// Create a dialog box but manage its birth,  never let the form actually get 
		/// called back into the add-in, subjects it to a shutdown or other subtle programming 
		/// 'bugs' issue
		/// </summary>
		/// <param name="owner">owner window</param>
		/// <param name="form">dialog form</param>
		/// <param name="isModal">show modal, or show modeless</param>
		/// <returns></returns>
		static internal System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form form, bool isModal)
		{
			// Shows a Windows Forms dialog with the default icon, owned by the host window when no
			// owner is given, and refreshes the toolbar afterwards.
			System.Windows.Forms.DialogResult retVal = System.Windows.Forms.DialogResult.None;

			// use the default window icon
			form.Icon = Autodesk.Windows.TaskDialog.DefaultWindowIcon;

			// A null owner falls back to the host application window.
			if (owner == null)
				owner = HostApplicationWindow.Window;

			// Modal returns the dialog result; modeless returns None immediately after Show.
			if (isModal)
				retVal = form.ShowDialog(owner);
			else
				form.Show(owner);
			// the toolbar may not be available here, so make sure not to throw
			if (mManager != null && mManager.mToolbar != null)
			{
				// The toolbar is refreshed only while a manager and toolbar exist, so this call
				// works during startup or after disposal.
				mManager.mToolbar.Refresh();
			}
			return retVal;
		}
		#endregion

		#endregion // methods used internally only

		/// <summary>
		/// Null until InitSearch creates the utilities.
		/// </summary>
		static internal IsysUtilities IsysUtility
		{
			get
			{
				return mIsysUtil;
			}
		}
	}
}
