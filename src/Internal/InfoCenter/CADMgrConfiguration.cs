/*
 * Groups the three CAD manager configurations that share one registry root key: search results,
 * communication center and RSS. It creates all three up front and loads them in a fixed order.
 */
using Autodesk.Private.InfoCenter;


namespace Autodesk.Internal.InfoCenter
{
    internal class CADMgrConfiguration
    {
        #region public data members
        /// <summary>
        /// Public fields that a caller may replace or set to null; LoadFromRegistry recreates any
        /// that are null before loading.
        /// </summary>
        public CADMgrSearchResultConfiguration mSearchResultConfiguration = null;
        public CADMgrCommCenterConfiguration mCommCenterConfiguration = null;
        public CADMgrRSSConfiguration mRSSConfiguration = null;
        #endregion

        #region protected data members
        private string mRootKey = "";
        #endregion

        #region Constructor
        public CADMgrConfiguration(string rootKey)
        {
            mRootKey = rootKey;
            mSearchResultConfiguration = new CADMgrSearchResultConfiguration(mRootKey);
            mCommCenterConfiguration = new CADMgrCommCenterConfiguration(mRootKey);
            mRSSConfiguration = new CADMgrRSSConfiguration(mRootKey);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Loads the search, communication-center and RSS settings in that order. Each one opens
        /// its own ConfigManager on the same root key. An exception escaping one load stops the
        /// ones after it.
        /// </summary>
        public void LoadFromRegistry()
        {
            if (mSearchResultConfiguration == null)
            {
                mSearchResultConfiguration = new CADMgrSearchResultConfiguration(mRootKey);
            }
            mSearchResultConfiguration.LoadFromRegistry();

            if (mCommCenterConfiguration == null)
            {
                mCommCenterConfiguration = new CADMgrCommCenterConfiguration(mRootKey);
            }
            mCommCenterConfiguration.LoadFromRegistry();

            if (mRSSConfiguration == null)
            {
                mRSSConfiguration = new CADMgrRSSConfiguration(mRootKey);
            }
            mRSSConfiguration.LoadFromRegistry();
        }
        #endregion
    }
}
