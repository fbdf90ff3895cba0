/*
 * Exposes the RSS panel settings: the panel's own feed collection under the "RSSFeeds" subkey,
 * plus an optional CAD manager RSS configuration that gates RSS and custom feeds. With no CAD
 * manager configuration attached, both gates report enabled. Loading only refreshes the CAD
 * manager part, and saving writes nothing.
 */
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    internal class RSSPanelConfiguration : PanelConfiguration
    {
        #region Constructor
        public RSSPanelConfiguration()
        {
            this.mRSSUnitCollection = new ConfigurationUnitCollection(SubKey);
        }
        #endregion

        #region Properties

        static string SubKey                           = "RSSFeeds";

        ConfigurationUnitCollection mRSSUnitCollection;
        /// <summary>
        /// Null until a caller assigns it; while it is null, both switches below report true and
        /// CADMgrRSSUnitCollection returns null.
        /// </summary>
        public CADMgrRSSConfiguration mCADMgrRSSConfiguration = null;

        /// <summary>
        /// Whether to Enable Customize RSS
        /// </summary>
        public bool EnableCustomRssFeeds
        {
            get
            {
                return mCADMgrRSSConfiguration == null || mCADMgrRSSConfiguration.mEnableCustomizeRSSFeeds;
            }
        }

        public bool EnableRSS
        {
            get
            {
                return mCADMgrRSSConfiguration == null || mCADMgrRSSConfiguration.mEnableRSS;
            }
        }

        /// <summary>
        /// Holds the RSS infromation from CADMgr.
        /// </summary>
        public ConfigurationUnitCollection CADMgrRSSUnitCollection
        {
            get
            {
                if (mCADMgrRSSConfiguration != null)
                {
                    return mCADMgrRSSConfiguration.mRssCollection;
                }
                return null;
            }
        }
        /// <summary>
        /// The setter compares references, so assigning the same collection instance raises no
        /// notification. The notified name is "RSSFeedCollection".
        /// </summary>
        public ConfigurationUnitCollection RSSUnitCollection
        {
            get
            {
                return mRSSUnitCollection;
            }
            set
            {
                if (mRSSUnitCollection != value)
                {
                    mRSSUnitCollection = value;
                    NotifyPropertyChanged("RSSFeedCollection");
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The manager passed in is checked for null but not otherwise used. The CAD manager
        /// configuration opens its own ConfigManager on its root key, and the panel's own
        /// collection is not loaded here.
        /// </summary>
        public override void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null) return;

            if (mCADMgrRSSConfiguration != null)
            {
                // load the CAD Mgr defaults
                mCADMgrRSSConfiguration.LoadFromRegistry();
            }

        }
        /// <summary>
        /// Intentionally writes nothing, so changes to RSSUnitCollection are not persisted through
        /// this method.
        /// </summary>
        public override void SaveToRegistry(ConfigManager cmr)
        {
        }
        #endregion

    }
}
