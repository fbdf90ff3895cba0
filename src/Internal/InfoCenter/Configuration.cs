using System;
using System.Windows;
using Autodesk.Windows;
using Autodesk.Private.InfoCenter;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// Provides access to all the configuration settings of the Communication Center.
    /// <para>
    /// The Channels that are available in the channel panel are :
    /// </para>
    /// <para>- Autodesk Channel</para> 
    /// <para>- CAW Balloon Notifications</para>
    /// <para>- Communication Center</para> 
    /// <para>- General settings</para> 
    /// <para>- RSS</para>
    /// <para>- Search results</para> 
    /// <para>
    /// Each channel has different properties that can be defined  
    /// by setting the properties on a Configuration object, which 
    /// the CommunicationCenter.Configuration Property returns.
    /// </para>
    /// <para>All changes should be saved to the registry with a call to the </para>
    /// <para>CommunicationCenter.Configuration.SaveToRegistry() method.</para>
    /// <para>On initial call of the CommunicationCenter class, the Configuration</para>
    /// <para>Object is created and all values are loaded from the Registry (if there are</para>
    /// <para>no values in the registry then the Configuration Object will be created</para>
    /// <para>with the default values).</para>
    /// <para>Accessing the Singleton instance of this CommunicationCenter class again</para>
    /// <para>returns the same Configuration object that has all values of the initial</para>
    /// <para>object.</para>
    /// <para>Notifications from the API:</para>
    /// <para>To receive notifications from the Configuration object, add a handler to the</para>
    /// <para>Configuration.PropertyChanged event handler. Whenever a </para>
    /// <para>Configuration.Property is changed (and not yet saved), it will notify the</para>
    /// <para>corresponding PropertyChanged event (it will give the unitName of the</para>
    /// <para>changed property. Then you can call SaveToRegistry() if the changes should</para>
    /// <para>be persisted.</para>
    /// </summary>
    [PrivateUseOnly]
    public class Configuration : INotifyPropertyChanged
    {
        const string kXmlFiles = "XmlFiles";
        const string kConfigFile = "ConfigFile";

        private string mRootKey = string.Empty;
        private string mUserDataFile = string.Empty;
        private string mUserDataFilePath = string.Empty;
        private string mCADMgrRoot;

        // these have to be internal members since they are being modified by CommCenterManager
        internal AutodeskChannelPanelConfiguration mAutodeskChannelConfiguration;
        internal BalloonPanelConfiguration mBalloonConfiguration;
        internal CommCenterPanelConfiguration mCommCenterConfiguration;
        internal GeneralPanelConfiguration mGeneralConfiguration;
        internal RSSPanelConfiguration mRSSConfiguration;
        internal SearchResultPanelConfiguration mSearchConfiguration;
        internal FavoriteConfiguration mFavoriteConfiguration;

        private CADMgrConfiguration mCADMgrConfiguration;

        private ICXmlSourceTree mXmlSourceTree;

        public Configuration(string RootKey, string userDataFilePath)
        {

            mAutodeskChannelConfiguration = new AutodeskChannelPanelConfiguration();
            mBalloonConfiguration = new BalloonPanelConfiguration();
            mCommCenterConfiguration = new CommCenterPanelConfiguration();
            mGeneralConfiguration = new GeneralPanelConfiguration();
            mRSSConfiguration = new RSSPanelConfiguration();
            mSearchConfiguration = new SearchResultPanelConfiguration();
            mFavoriteConfiguration = new FavoriteConfiguration();
            mXmlSourceTree = new ICXmlSourceTree();

            mUserDataFilePath = userDataFilePath;
            mRootKey = RootKey;


            int ch = RootKey.LastIndexOf("\\");
            //A root key without a parent key gives no valid index for Substring(0, ch),
            //so no CAD Manager settings are set up in that case.
            if (ch <= 0) return;
            mCADMgrRoot = RootKey.Substring(0, ch) + "\\CadManagerControl\\InfoCenter";

            mCADMgrConfiguration = new CADMgrConfiguration(mCADMgrRoot);

            mCommCenterConfiguration.mCADMgrCommCenterConfiguration = mCADMgrConfiguration.mCommCenterConfiguration;
            mSearchConfiguration.mCADMgrSearchResultConfiguration = mCADMgrConfiguration.mSearchResultConfiguration;
            mRSSConfiguration.mCADMgrRSSConfiguration = mCADMgrConfiguration.mRSSConfiguration;
        }

        ~Configuration()
        {
            // Changes are persisted only through an explicit SaveToRegistry() call.
        }

        #region Registry support

        public void LoadFromRegistry()
        {
            ConfigManager cmr = new ConfigManager(mRootKey, false);
            try
            {
                LoadFromRegistry(cmr);
            }
            finally
            {
                cmr.Dispose();
            }
        }

        private void LoadFromRegistry(ConfigManager cmr)
        {
            if (mAutodeskChannelConfiguration != null)
            {
                mAutodeskChannelConfiguration.LoadFromRegistry(cmr);
            }
            if (mBalloonConfiguration != null)
            {
                mBalloonConfiguration.LoadFromRegistry(cmr);
            }
            if (mCommCenterConfiguration != null)
            {
                mCommCenterConfiguration.LoadFromRegistry(cmr);
            }
            if (mGeneralConfiguration != null)
            {
                mGeneralConfiguration.LoadFromRegistry(cmr);
            }
            if (mRSSConfiguration != null)
            {
                mRSSConfiguration.LoadFromRegistry(cmr);
            }
            if (mSearchConfiguration != null)
            {
                mSearchConfiguration.LoadFromRegistry(cmr);
            }
            if (mFavoriteConfiguration != null)
            {
                mFavoriteConfiguration.LoadFromRegistry(cmr);
            }
            LoadFromXmlFile();
            LoadFromCustomXmlFiles();

        }

        private void LoadFromCustomXmlFiles()
        {
            string[] values = new string[0];
            try
            {
                string xmlConfigFiles = Path.Combine(mCADMgrRoot, kXmlFiles);
                ConfigManager cmr = new ConfigManager(xmlConfigFiles, true);
                values = cmr.LoadAllValues() as string[];
                cmr.Dispose();
            }
            catch (Exception)
            {

            }

            if (values == null)
                return;

            foreach (string filePath in values)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(ICXmlSourceTree));
                    if (!File.Exists(filePath))
                        continue;
                    XmlReader reader = XmlReader.Create(filePath);
                    try
                    {
                        ICXmlSourceTree customXmlTree = (ICXmlSourceTree)ser.Deserialize(reader);
                        if (customXmlTree != null)
                        {
                            mSearchConfiguration.CADMgrSearchResultUnitCollection.Add(customXmlTree.SearchLocations);
                            mRSSConfiguration.CADMgrRSSUnitCollection.Add(customXmlTree.RssFeeds);
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private void LoadFromXmlFile()
        {
            //Get the legacy infocenter.XML file(RSS and search results only) to continue updating future RSS/SR
            try
            {
                string subKey = mRootKey;

                ConfigManager cmr = new ConfigManager(subKey, false);
                this.mUserDataFile = Convert.ToString(cmr.ReadProperty(null, kConfigFile, string.Empty));
                cmr.Dispose();
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("Load Infocenter Xml error: " + ex.Message);
#endif
            }
            try
            {
                string primaryFilePath = Path.Combine(mUserDataFilePath, "Support");
                if (string.IsNullOrEmpty(mUserDataFile))
                    mUserDataFile = "infocenter.xml";


                if (File.Exists(Path.Combine(primaryFilePath, mUserDataFile)))
                    mUserDataFile = Path.Combine(primaryFilePath, mUserDataFile);
                else if (File.Exists(Path.Combine(mUserDataFilePath, mUserDataFile)))
                    mUserDataFile = Path.Combine(mUserDataFilePath, mUserDataFile);
                else if (Directory.Exists(primaryFilePath))
                    mUserDataFile = Path.Combine(primaryFilePath, mUserDataFile);
                else
                    mUserDataFile = Path.Combine(mUserDataFilePath, mUserDataFile);

                XmlSerializerICXmlSourceTree ser = new XmlSerializerICXmlSourceTree();
                if (!File.Exists(mUserDataFile))
                {
                    InfoLog.AppendMessage("File not found: " + mUserDataFile + "!");
                    return;
                }
                XmlReader reader = XmlReader.Create(mUserDataFile);
                try
                {
                    if (ser.CanDeserialize(reader))
                    {
                        mXmlSourceTree = (ICXmlSourceTree)ser.Deserialize(reader);
                        mSearchConfiguration.SearchResultUnitCollection = mXmlSourceTree.SearchLocations;
                        mRSSConfiguration.RSSUnitCollection = mXmlSourceTree.RssFeeds;
                        InfoLog.AppendMessage("Configuration Read from: " + mUserDataFile);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("Load Infocenter Xml error: " + ex.Message);
#endif
            }
        }

        public void SaveToRegistry()
        {
            ConfigManager cmr = new ConfigManager(mRootKey, false, true);
            try
            {
                SaveToRegistry(cmr);
            }
            finally
            {
                cmr.Dispose();
            }
        }

        private void SaveToRegistry(ConfigManager cmr)
        {
            if (mAutodeskChannelConfiguration != null)
            {
                mAutodeskChannelConfiguration.SaveToRegistry(cmr);
            }
            if (mBalloonConfiguration != null)
            {
                mBalloonConfiguration.SaveToRegistry(cmr);
            }
            if (mCommCenterConfiguration != null)
            {
                mCommCenterConfiguration.SaveToRegistry(cmr);
            }
            if (mGeneralConfiguration != null)
            {
                mGeneralConfiguration.SaveToRegistry(cmr);
            }
            if (mRSSConfiguration != null)
            {
                mRSSConfiguration.SaveToRegistry(cmr);
            }
            if (mSearchConfiguration != null)
            {
                mSearchConfiguration.SaveToRegistry(cmr);
            }
            if (mFavoriteConfiguration != null)
            {
                mFavoriteConfiguration.SaveToRegistry(cmr);
            }
            SaveToXmlFile();
        }

        private void SaveToXmlFile()
        {
            try
            {
                mXmlSourceTree.RssFeeds = mRSSConfiguration.RSSUnitCollection;
                mXmlSourceTree.SearchLocations = mSearchConfiguration.SearchResultUnitCollection;
                XmlSerializerICXmlSourceTree ser = new XmlSerializerICXmlSourceTree();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                XmlWriter writer = XmlWriter.Create(mUserDataFile, settings);
                try
                {
                    ser.Serialize(writer, mXmlSourceTree);
                }
                finally
                {
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("Save Infocenter Xml error: " + ex.Message);
#endif
            }
        }

        #endregion Registry support

        #region private helper classes

        public void UpdateFromRegistry()
        {
            LoadFromRegistry();
        }

        #endregion private helper classes

        #region Properties

        /// <summary>
        /// Enables/Disables the occurrence of any "Did you know?" balloons.
        /// <para>
        /// A "Did you know?" appears randomly at the start of CAW (default)
        /// </para>
        /// <para>
        /// This will enable or disable the balloon notifications.
        /// </para>
        /// <para>
        /// If this is set to //false// than all other "Did you know?" balloon 
        /// properties are ignored.
        /// </para>
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledDidYouKnowBalloons
        {
            get { return mBalloonConfiguration.IsEnabledDidYouKnowBalloons; }
            set { mBalloonConfiguration.IsEnabledDidYouKnowBalloons = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to use for "Did You Know?" balloon messages the same 
        /// display period as for "Live Update" etc. balloons.
        /// </summary>
        [InternalUseOnly]
        public bool IsDidYouKnowMessageUseBalloonTime
        {
            get { return mBalloonConfiguration.IsDidYouKnowMessageUseBalloonTime; }
            set { mBalloonConfiguration.IsDidYouKnowMessageUseBalloonTime = value; }
        }

        /// <summary>
        /// Gets a value describing whether the Autodesk channel is enabled from CAD Manger.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerChannel
        {
            get
            {
                return mCADMgrConfiguration != null && mCADMgrConfiguration.mCommCenterConfiguration.mEnableCADmgrChannel;
            }
        }

        /// <summary>
        /// Gets the Autodesk channel xml file identifier from the CADManager.
        /// </summary>
        [InternalUseOnly]
        public string CadManagerFeedLocation
        {
            get
            {
                return mCADMgrConfiguration.mCommCenterConfiguration.mFeedLocation;
            }
        }

        /// <summary>
        /// Gets the Autodesk channel display name from the CADManager.
        /// </summary>
        [InternalUseOnly]
        public string CadManagerFeedDisplayName
        {
            get
            {
                return mCADMgrConfiguration.mCommCenterConfiguration.mDisplayName;
            }
        }

        /// <summary>
        /// Gets a value describing whether the information is able to be updated from Autodesk web site from CAD Manger.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerInformationChannel
        {
            get
            {
                return mCADMgrConfiguration.mCommCenterConfiguration.mEnableInformationChannel;
            }
        }

        /// <summary>
        /// Gets a value describing whether RSS Feeds are enabled.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerRSSFeeds
        {
            get
            {
                return mCADMgrConfiguration.mRSSConfiguration.mEnableRSS;
            }
        }

        /// <summary>
        /// Gets a value describing whether users can customize RSS Feeds.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerCustomizeRssFeeds
        {
            get
            {
                return mCADMgrConfiguration.mRSSConfiguration.mEnableCustomizeRSSFeeds;
            }
        }

        /// <summary>
        /// Gets a configuration collection of RSS feeds from the CADManager.
        /// </summary>
        [InternalUseOnly]
        public ConfigurationUnitCollection CadManagerRSSFeedCollection
        {
            get { return mCADMgrConfiguration.mRSSConfiguration.mRssCollection; }
        }

        /// <summary>
        /// Gets a value describing whether online search is enabled.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerOnlineSearch
        {
            get {
                
                return mCADMgrConfiguration.mSearchResultConfiguration.mEnableOnlineSearch;
            }
        }

        /// <summary>
        /// Gets a value describing whether user can customize search.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledCADManagerCustomizeSearch
        {
            get {
                return mCADMgrConfiguration.mSearchResultConfiguration.mEnableCustomizeSearch;
            }
        }

        /// <summary>
        /// Gets a search resuls configuration collection from the CADManager.
        /// </summary>
        [InternalUseOnly]
        public ConfigurationUnitCollection CadManagerSearchLocationCollection
        {
            get { return mCADMgrConfiguration.mSearchResultConfiguration.mSearchResultCollection; }
        }

        /// <summary>
        /// Gets the time this was last updated from the Web. this is stored in the local machine 
        /// registry and is checked periodically for 4hr intervals or 1day such that we are 
        /// updated on the latest news information.
        /// </summary>
        [InternalUseOnly]
        public DateTime LastUpdateTime
        {
            get { return mGeneralConfiguration.LastUpdateTime; }
        }

        /// <summary>
        /// Gets or Sets the PollingFrequency for updating the LastUpdateTime.
        /// </summary>
        [InternalUseOnly]
        public PollingFrequency PollingFrequency
        {
            get 
            { 
                return mGeneralConfiguration.PollingFrequency; 
            }
            set 
            { 
                mGeneralConfiguration.PollingFrequency = value; 
            }
        }

        /// <summary>
        /// Gets/Sets the Country that the feed pertains to, values are filtered based 
        /// off of the feed country of the news (also settable in the product).
        /// </summary>
        [InternalUseOnly]
        public string Country
        {
            get { return mGeneralConfiguration.Country; }
            set { mGeneralConfiguration.Country = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panels should use an animation effect 
        /// when loading and unloading.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledAnimatedTransitionForPanels
        {
            get { return mGeneralConfiguration.AnimateEffect; }
            set { mGeneralConfiguration.AnimateEffect = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all available languages are included for search results 
        /// or only the selected search languages for local search results.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledSearchAllLanguages
        {
            get { return mSearchConfiguration.SearchAllLanguages; }
            set { mSearchConfiguration.SearchAllLanguages = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether online search results are included,
        /// <para>searching Autodesk online for product help and documentation.</para>
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledOnlineSearch
        {
            get { return mSearchConfiguration.SearchAutodeskOnline; }
            set { mSearchConfiguration.SearchAutodeskOnline = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the number of online results that will be displayed 
        /// by the xml feed.
        /// </summary>
        [InternalUseOnly]
        public int OnlineSearchItemsToDisplay
        {
            get { return mSearchConfiguration.SearchAutodeskOnlineNumResults; }
            set { mSearchConfiguration.SearchAutodeskOnlineNumResults = value; }
        }

        /// <summary>
        /// Gets or sets an instantiated configuration collection containing the search 
        /// collections that will be filtered within the Search results panel.
        /// </summary>
        /// <remarks>THE COLLECTION IS LAZILY FILLED. FIRST GET THE COLLECTION PROPERTY, MANIPULATE IT DIRECTLY, 
        /// THEN SAVE IT BACK SO THAT THE MANIPULATION IS SENT TO THE SOURCE. </remarks>
        [InternalUseOnly]
        public ConfigurationUnitCollection SearchLocationCollection
        {
            get { return mSearchConfiguration.SearchResultUnitCollection; }
            set { mSearchConfiguration.SearchResultUnitCollection = value; }
        }

        /// <summary>
        /// Determines whether to hide older results from the Communication Center results.
        /// </summary>
        [InternalUseOnly]
        public bool IsHideOldResults
        {
            get { return mCommCenterConfiguration.IsHideOldResults; }
            set { mCommCenterConfiguration.IsHideOldResults = value; }
        }

        /// <summary>
        ///  Determines how many old days for the communication center results.
        /// </summary>
        [InternalUseOnly]
        public int HideResultsOlderThan
        {
            get { return mCommCenterConfiguration.OldDays; }
            set { mCommCenterConfiguration.OldDays = value; }
        }

        /// <summary>
        /// Determines whether balloon notifications are enabled.
        /// <para>
        /// If this is set to //false// than all other balloon properties 
        /// are ignored.
        /// </para>
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloon
        {
            get { return mBalloonConfiguration.IsEnableBalloon; }
            set { mBalloonConfiguration.IsEnableBalloon = value; }
        }

        /// <summary>
        /// Determines whether general balloon notifications produced for live updates 
        /// of new content.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloonForLiveUpdate
        {
            get { return mBalloonConfiguration.IsBalloonForNewSoftwareUpdates; }
            set { mBalloonConfiguration.IsBalloonForNewSoftwareUpdates = value; }
        }

        /// <summary>
        /// Determines whether balloon notifications that appear for Critcal Product 
        /// information should be displayed.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloonForProductSupport
        {
            get { return mBalloonConfiguration.IsBalloonForProductSupport; }
            set { mBalloonConfiguration.IsBalloonForProductSupport = value; }
        }

        /// <summary>
        /// Determines whether balloon notifications that appear for producer notice 
        /// information should be displayed.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloonForCADManagerFeed
        {
            get { return mBalloonConfiguration.IsBalloonForCADManChannel; }
            set { mBalloonConfiguration.IsBalloonForCADManChannel = value; }
        }

        /// <summary>
        /// Determines whether balloon notifications that appear for RSS 
        /// feed items should be displayed.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloonForRSSFeeds
        {
            get { return mBalloonConfiguration.IsBalloonForRSSFeeds; }
            set { mBalloonConfiguration.IsBalloonForRSSFeeds = value; }
        }

        /// <summary>
        /// Determines whether balloon notifications that appear for local Did 
        /// You Know? message feed items should be displayed.
        /// </summary>
        [InternalUseOnly]
        public bool IsEnabledBalloonForDYKMessages
        {
            get { return mBalloonConfiguration.IsBalloonForDidYouKnowMessage; }
            set { mBalloonConfiguration.IsBalloonForDidYouKnowMessage = value; }
        }

        /// <summary>
        ///  Gets or sets the number of seconds the balloon notifications are displayed after 
        ///  closing 
        /// </summary>
        [InternalUseOnly]
        public int BalloonDisplayPeriod
        {
            get { return mBalloonConfiguration.DisplaySecond; }
            set { mBalloonConfiguration.DisplaySecond = value; }
        }

        /// <summary>
        ///  Gets or sets the percentage of the transparency of the balloon notification.
        /// </summary>
        [InternalUseOnly]
        public int BalloonTransparency
        {
            get { return mBalloonConfiguration.Transparency; }
            set { mBalloonConfiguration.Transparency = value; }
        }

        /// <summary>
        /// Gets or sets an instantiated collection containing all the Rss 
        /// feed items that have been saved in the registry or set from the properties.
        /// </summary>
        /// <remarks>THE COLLECTION IS LAZILY FILLED. FIRST GET THE COLLECTION PROPERTY, MANIPULATE IT DIRECTLY, 
        /// THEN SAVE IT BACK SO THAT THE MANIPULATION IS SENT TO THE SOURCE. </remarks>
        [InternalUseOnly]
        public ConfigurationUnitCollection RSSFeedCollection
        {
            get { return mRSSConfiguration.RSSUnitCollection; }
            set { mRSSConfiguration.RSSUnitCollection = value; }
        }

        internal string RootKey
        {
            get { return mRootKey; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when any of the properties of the Configuration changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                mGeneralConfiguration.PropertyChanged += value;
                mSearchConfiguration.PropertyChanged += value;
                mCommCenterConfiguration.PropertyChanged += value;
                mBalloonConfiguration.PropertyChanged += value;
                mRSSConfiguration.PropertyChanged += value;
            }
            remove
            {
                mGeneralConfiguration.PropertyChanged -= value;
                mSearchConfiguration.PropertyChanged -= value;
                mCommCenterConfiguration.PropertyChanged -= value;
                mBalloonConfiguration.PropertyChanged -= value;
                mRSSConfiguration.PropertyChanged -= value;
            }

        }
        #endregion Events
    }
}
