/*
 * Reads the CAD manager's RSS settings from the registry under a given root key. These are whether
 * RSS is enabled, whether custom feeds are allowed, and the list of feed units stored under the
 * "RSSFeeds" subkey.
 */
using System;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    internal class CADMgrRSSConfiguration
    {
        #region Constructor
        public CADMgrRSSConfiguration(string rootKey)
        {
            mRootKey = rootKey;
            // The collection is created here with the "RSSFeeds" subkey, so its entries are read
            // from that subkey beneath the root key.
            this.mRssCollection = new ConfigurationUnitCollection("RSSFeeds");
        }
        #endregion
        #region protected data members
        string mRootKey = "";
        #endregion

        #region public data members
        /// <summary>
        /// Whether to enable RSS
        /// </summary>
        public bool mEnableRSS = true;
        /// <summary>
        /// Whether to enable Customize the RSS Feeds.
        /// </summary>
        public bool mEnableCustomizeRSSFeeds = true;

        public ConfigurationUnitCollection mRssCollection;
        #endregion

        #region Methods
        /// <summary>
        /// Both flags fall back to true if their read or conversion throws. The feed units are then
        /// loaded through the same ConfigManager. Because the collection appends on load and is
        /// never cleared here, calling this twice adds the stored feeds a second time.
        /// </summary>
        public void LoadFromRegistry()
        {

            ConfigManager cmr = new ConfigManager(mRootKey, true);

            try
            {
                mEnableRSS = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableRssFeeds", mEnableRSS));
            }
            catch
            {
                mEnableRSS = true;
            }

            try
            {
                mEnableCustomizeRSSFeeds = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableCustomRssFeeds", mEnableCustomizeRSSFeeds));
            }
            catch
            {
                mEnableCustomizeRSSFeeds = true;
            }


            if (this.mRssCollection != null)
            {
                this.mRssCollection.LoadFromRegistry(cmr);
            }

        }
        #endregion
    }
}
