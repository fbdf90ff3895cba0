using Autodesk.Private.InfoCenter;
using System;
using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;

namespace Autodesk.Internal.InfoCenter
{
    internal class SearchResultPanelConfiguration : PanelConfiguration
    {

        private static string SubKey = "SearchResults";
        private static string SearchAllLanguagesKey = "SearchAllLanguages";
        private static string SearchJalranixOnlineKey = "SearchJalranixOnline";
        private static string SearchJalranixOnlineNumResultsKey = "SearchJalranixOnlineNumResults";

        private bool mSearchAllLanguages;
        private bool mSearchAutodeskOnline = true;
        private int mSearchAutodeskOnlineNumResults = 5;
        private ConfigurationUnitCollection mSearchResultUnitCollection;
        public CADMgrSearchResultConfiguration mCADMgrSearchResultConfiguration;
        /// <summary>
        /// Overloaded constructor for Built-In SearchResultConfiguration Panel.
        /// </summary>
        public SearchResultPanelConfiguration()
        {
            mSearchResultUnitCollection = new ConfigurationUnitCollection(SubKey);
        }

        /// <summary>
        /// Gets the value that decides whether to allow user cutomize search location or not
        /// </summary>
        public bool EnableCustomSearchLocations
        {
            get
            {
                if (mCADMgrSearchResultConfiguration == null)
                    return true;
                return mCADMgrSearchResultConfiguration.mEnableCustomizeSearch;
            }
        }

        /// <summary>
        /// Gets the value that decides whether to enable search online or not
        /// </summary>
        public bool EnableSearchOnline
        {
            get
            {
                if (mCADMgrSearchResultConfiguration == null)
                    return true;
                return mCADMgrSearchResultConfiguration.mEnableOnlineSearch;
            }
        }

        /// <summary>
        /// Gets/Sets a value indicating whether Search Autodesk Online that enables
        /// <para>searching Autodesk online for product help and documentation.</para>
        /// </summary>
        public bool SearchAutodeskOnline
        {
            get { return mSearchAutodeskOnline; }
            set
            {
                if (mSearchAutodeskOnline != value)
                {
                    mSearchAutodeskOnline = value;
                    NotifyPropertyChanged("IsEnabledOnlineSearch");
                }
            }
        }

        /// <summary>
        /// Gets/Sets a value indicating whether all available languages are included for search results 
        /// or only the selected search languages for local search results.
        /// </summary>
        public bool SearchAllLanguages
        {
            get { return mSearchAllLanguages; }
            set
            {
                if (mSearchAllLanguages != value)
                {
                    mSearchAllLanguages = value;
                    NotifyPropertyChanged("IsEnabledSearchAllLanguages");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the number of online results that will be displayed 
        /// by the xml feed.
        /// </summary>
        public int SearchAutodeskOnlineNumResults
        {
            get { return mSearchAutodeskOnlineNumResults; }
            set
            {
                if (value < 1 || value > 20)
                {
                    throw new ArgumentOutOfRangeException("OnlineSearchItemsToDisplay", "Value must be between 1-20");
                }
                else if (mSearchAutodeskOnlineNumResults != value)
                {
                    mSearchAutodeskOnlineNumResults = value;
                    NotifyPropertyChanged("OnlineSearchItemsToDisplay");
                }
                mSearchAutodeskOnlineNumResults = value;
            }
        }


        /// <summary>
        /// Gets the search results configuration collection from the CADManager.
        /// </summary>
        public ConfigurationUnitCollection CADMgrSearchResultUnitCollection
        {
            get
            {
                if (mCADMgrSearchResultConfiguration != null)
                {
                    return mCADMgrSearchResultConfiguration.mSearchResultCollection;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets/Sets an instantiated configuration collection containing the search 
        /// collections that will be filtered within the Search results panel.
        /// </summary>
        public ConfigurationUnitCollection SearchResultUnitCollection
        {
            get { return mSearchResultUnitCollection; }
            set
            {
                if (!ReferenceEquals(mSearchResultUnitCollection, value))
                {
                    mSearchResultUnitCollection = value;
                    NotifyPropertyChanged("SearchLocationCollection");
                }
            }
        }

        /// <summary>
        /// Load all values
        /// </summary>
        public override void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            mSearchAllLanguages = Convert.ToBoolean(cmr.ReadProperty(SubKey, SearchAllLanguagesKey, mSearchAllLanguages));
            mSearchAutodeskOnline = Convert.ToBoolean(cmr.ReadProperty(SubKey, SearchJalranixOnlineKey, mSearchAutodeskOnline));
            mSearchAutodeskOnlineNumResults = Convert.ToInt32(cmr.ReadProperty(SubKey, SearchJalranixOnlineNumResultsKey, mSearchAutodeskOnlineNumResults));

            if (mCADMgrSearchResultConfiguration != null)
                mCADMgrSearchResultConfiguration.LoadFromRegistry();
        }

        /// <summary>
        /// Save all values
        /// </summary>
        public override void SaveToRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            // Standard Properties
            cmr.WriteProperty(SubKey, SearchAllLanguagesKey, mSearchAllLanguages);
            cmr.WriteProperty(SubKey, SearchJalranixOnlineKey, mSearchAutodeskOnline);
            cmr.WritePropertyInt32(SubKey, SearchJalranixOnlineNumResultsKey, mSearchAutodeskOnlineNumResults);
        }
    }
}
