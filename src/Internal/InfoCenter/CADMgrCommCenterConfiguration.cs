/*
 * Reads the CAD manager communication-center settings from the registry under the root key given
 * at construction. These settings are whether the channel is enabled, its feed location, its
 * display name, and whether the information channel is enabled. Each read has its own fallback on
 * failure. The location and display name are read only when the channel turns out to be enabled.
 */
using System;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    internal class CADMgrCommCenterConfiguration
    {
        #region Constructor
        public CADMgrCommCenterConfiguration(string rootKey)
        {
            mRootKey = rootKey;
        }
        #endregion
        #region protected data members
        private string mRootKey = "";
        #endregion
        #region public data members
        /// <summary>
        /// Public fields written directly by LoadFromRegistry; callers read them without change
        /// notification.
        /// </summary>
        public bool mEnableCADmgrChannel = true;
        public string mFeedLocation = "";
        public string mDisplayName = "";
        public bool mEnableInformationChannel = true;
        #endregion

        #region Properties
        /// <summary>
        /// Whether holds a valid name for Display.
        /// </summary>
        public bool HasValidDisplayName
        {
            get
            {
                // False for both null and the empty string; LoadFromRegistry sets null when the
                // name read fails.
                return this.mDisplayName != null && mDisplayName != "";
            }
        }
        /// <summary>
        /// Whether holds a valid URL of service.
        /// </summary>
        public bool HasValidFeedLocation
        {
            get
            {
                return this.mFeedLocation != null && mFeedLocation != "";
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens a new ConfigManager on the stored root key each time it is called, and reads
        /// values from the empty subkey.
        /// </summary>
        public void LoadFromRegistry()
        {
            ConfigManager cmr = new ConfigManager(mRootKey, true);

            // Get whether enabled Cadmgr's communication center channel
            try
            {
                this.mEnableCADmgrChannel = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableCadMgrChannel", this.mEnableCADmgrChannel));
            }
            catch
            {
                // A failed read disables the channel, which in turn skips the two reads below.
                this.mEnableCADmgrChannel = false;
            }

            //  Get the CADMgr's service URL.
            try
            {
                // When the channel is disabled, the location keeps its previous value instead of
                // being cleared.
                if (this.mEnableCADmgrChannel)
                {
                    this.mFeedLocation = System.Convert.ToString(cmr.ReadProperty("", "CadMgrLocation", this.mFeedLocation));
                }
            }
            catch
            {
                // Null here makes HasValidFeedLocation report false.
                this.mFeedLocation = null;
            }

            // Get the name to display,
            try
            {
                if (this.mEnableCADmgrChannel)
                {
                    this.mDisplayName = System.Convert.ToString(cmr.ReadProperty("", "CadMgrDisplayName", this.mDisplayName));
                }
            }
            catch
            {
                this.mDisplayName = null;
            }
            try
            {
                this.mEnableInformationChannel = System.Convert.ToBoolean(cmr.ReadProperty("", "EnableInformationChannel", this.mEnableInformationChannel));
            }catch{
                // Unlike the channel flag, a failed read leaves the information channel enabled.
                this.mEnableInformationChannel = true;
            }

        }
        #endregion
    }
}
