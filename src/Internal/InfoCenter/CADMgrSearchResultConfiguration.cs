/*
 * Reads the CAD manager's search settings from the registry under a given root key. These are
 * whether online search is enabled, whether custom search locations are allowed, and the result
 * units stored under the "SearchResults" subkey. It follows the same pattern as the RSS settings:
 * two boolean reads that fall back to true, then a collection load.
 */
using System;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
   /// <summary>
    /// Holds the Search Information from CADMgr.
    /// </summary>
    internal class CADMgrSearchResultConfiguration
    {
        #region Constructor
        public CADMgrSearchResultConfiguration(string rootKey)
        {
            mRootKey = rootKey;
            // The subkey fixed here decides where the collection reads its ItemCount and its
            // units.
            this.mSearchResultCollection = new ConfigurationUnitCollection("SearchResults");
        }
        #endregion

        #region protected data members
        private string mRootKey = "";
        #endregion

        #region public data members

        public ConfigurationUnitCollection mSearchResultCollection;

        /// <summary>
        /// Whether to Enable the Online Search from CADMgr
        /// </summary>
        public bool mEnableOnlineSearch = true;
        /// <summary>
        /// Whether to Enablel Customize Search
        /// </summary>
        public bool mEnableCustomizeSearch = true;
        #endregion

        #region Methods
        /// <summary>
        /// Each flag read is guarded on its own, so one failure does not affect the other. The
        /// collection load is not guarded, so an exception from it reaches the caller. Each call
        /// appends the stored units to any already loaded.
        /// </summary>
        public void LoadFromRegistry()
        {
            ConfigManager cmr = new ConfigManager(mRootKey, true);

            try
            {
                this.mEnableOnlineSearch = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableSearchLocations", this.mEnableOnlineSearch));
            }
            catch
            {
                this.mEnableOnlineSearch = true;
            }

            try
            {
                this.mEnableCustomizeSearch = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableCustomSearchLocations", this.mEnableCustomizeSearch));
            }
            catch
            {
                this.mEnableCustomizeSearch = true;
            }

            if (this.mSearchResultCollection != null)
            {
                this.mSearchResultCollection.LoadFromRegistry(cmr);
            }
        }
        #endregion
    }
}
