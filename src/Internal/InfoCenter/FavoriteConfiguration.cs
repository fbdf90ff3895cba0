/*
 * Keeps the user's favorites as a collection of configuration units under the "Favorites" registry
 * subkey, loaded and saved through the ConfigManager passed in. A failed load is traced rather
 * than thrown. A save failure reaches the caller.
 */
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    internal class FavoriteConfiguration : PanelConfiguration
    {
        #region Constructor
        public FavoriteConfiguration()
        {
               // The collection takes the "Favorites" subkey from this point on, which fixes where
               // its count and units are stored.
               this.mFavoriteUnitCollection = new ConfigurationUnitCollection(SubKey);
        }
        #endregion
        #region protected data members
        static string SubKey                           = "Favorites";
        #endregion
        #region public data members
        public ConfigurationUnitCollection mFavoriteUnitCollection;
        #endregion

        #region Methods
        /// <summary>
        /// A load failure is logged through Trace and swallowed; units added before the failure
        /// stay in the collection. Repeated loads append again.
        /// </summary>
        public override void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            try
            {
                this.mFavoriteUnitCollection.LoadFromRegistry(cmr);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Failed to load favorites from registry: " + ex);
            }
        }

        /// <summary>
        /// Writes the current item count and each unit, replacing the stored count so that the
        /// index range matches the list.
        /// </summary>
        public override void SaveToRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }
            this.mFavoriteUnitCollection.SaveToRegistry(cmr);
        }
        #endregion
    }
}
