/*
 * Holds the communication center settings: whether old results are hidden and after how many days,
 * plus a local display name and feed location for the CAD manager channel. When an attached CAD
 * manager configuration reports a valid value, the name and location getters return that value and
 * their setters ignore writes; otherwise the locally stored strings are used. LoadFromRegistry
 * reads each value on its own, asks the CAD manager configuration to reload itself, and then
 * copies the old-days settings into static fields of CommCenterResultFilter. SaveToRegistry writes
 * back only the four local values.
 */
using Autodesk.Private.InfoCenter;
using System;

using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;


namespace Autodesk.Internal.InfoCenter
{
    internal class CommCenterPanelConfiguration : PanelConfiguration
    {
        #region String constants
        private static string SubKey = "CommCenter";
        private static string HideOldResultsKey = "IsHideOldResults";
        private static string OldDaysKey = "OldDays";

        /// <summary>
        /// Unlike the first two keys, these two are read and written with a null sub key instead of
        /// SubKey.
        /// </summary>
        private static string CadMgrLocationKey = "CadMgrLocation";
        private static string CADMgrDisplayNameKey = "CadMgrDisplayName";
        #endregion



        /// <summary>
        /// Defaults are hiding on and a 14 day cutoff; the current field value is also what each
        /// ReadProperty call receives as its third argument.
        /// </summary>
        private bool mHideOldResults = true;
        private int mOldDays = 14;

        private string mCadMgrDisplayName = "";
        private string mCadMgrLocation = "";

        /// <summary>
        /// Assigned by the owning configuration after construction and may stay null; every read of
        /// it in this class checks for null first.
        /// </summary>
        public CADMgrCommCenterConfiguration mCADMgrCommCenterConfiguration;

        public CommCenterPanelConfiguration()
        {
        }

        /// <summary>
        /// Gets/Sets whether to hide old results from the internal feed.
        /// </summary>
        public bool IsHideOldResults
        {
            get { return mHideOldResults; }
            set
            {
                if (mHideOldResults != value)
                {
                    mHideOldResults = value;

                    // The event name matches the Configuration property of the same name, so its
                    // subscribers can tell which setting changed.
                    NotifyPropertyChanged("IsHideOldResults");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the OldDays number that denotes how many accounts of old days.
        /// </summary>
        public int OldDays
        {
            get { return mOldDays; }
            set
            {
                // Zero or negative values throw, so 0 or -3 is rejected, while 7 is stored and
                // raises an event.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("HideResultsOlderThan", "Value must be greater than 0");
                }
                else if (mOldDays != value)
                {
                    mOldDays = value;
                    // The event and the exception use "HideResultsOlderThan", the name under which
                    // Configuration exposes this value, not "OldDays".
                    NotifyPropertyChanged("HideResultsOlderThan");
                }
            }
        }

        /// <summary>
        /// Gets the Display Name of the custom communicaton channel from CAD Manager.
        /// </summary>
        public string CadMgrDisplayName
        {
            get
            {
                // For example, with a local name "Office" and a CAD manager configuration that has
                // a valid display name, the CAD manager's mDisplayName is returned and "Office" is
                // hidden.
                if (HasValidDisplayNameFromCADMgr)
                    return mCADMgrCommCenterConfiguration.mDisplayName;
                else
                    return mCadMgrDisplayName;
            }
            set
            {
                // A write made while the CAD manager value is valid is dropped without an event,
                // so SaveToRegistry later stores the older local name.
                if (!HasValidDisplayNameFromCADMgr)
                    mCadMgrDisplayName = value;
            }
        }

        /// <summary>
        /// Gets the latest updated url of the custom communicaton channel from CAD Manager.
        /// </summary>
        public string CadMgrLocation
        {
            get
            {
                if (HasValidLocationFromCADMgr)
                    return mCADMgrCommCenterConfiguration.mFeedLocation;
                else
                    return mCadMgrLocation;
            }
            set
            {
                if (!HasValidLocationFromCADMgr)
                    mCadMgrLocation = value;
            }
        }

        /// <summary>
        /// Gets whether can get valid display name from CAD Manager or not.
        /// </summary>
        public bool HasValidDisplayNameFromCADMgr
        {
            get
            {
                return mCADMgrCommCenterConfiguration != null
                    && mCADMgrCommCenterConfiguration.HasValidDisplayName;
            }
        }

        /// <summary>
        /// Gets whether can get valid location from CAD Manager or not.
        /// </summary>
        public bool HasValidLocationFromCADMgr
        {
            get
            {
                return mCADMgrCommCenterConfiguration != null 
                    && mCADMgrCommCenterConfiguration.HasValidFeedLocation;
            }
        }

        /// <summary>
        /// Gets whether CADManager channel is enabled
        /// </summary>
        public bool CadMgrChannelEnabled
        {
            get
            {
                return mCADMgrCommCenterConfiguration != null && mCADMgrCommCenterConfiguration.mEnableCADmgrChannel;
            }
        }

        public override void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }

            try
            {
                // Each value has its own try block, so an unreadable entry leaves only that field
                // at its prior value. Fields are assigned directly, so no PropertyChanged events
                // fire during load.
                mHideOldResults = Convert.ToBoolean(cmr.ReadProperty(SubKey, HideOldResultsKey, mHideOldResults));
            }
            catch
            {
            }

            try
            {
                mOldDays = Convert.ToInt32(cmr.ReadProperty(SubKey, OldDaysKey, mOldDays));
            }
            catch
            {
            }

            try
            {
                mCadMgrLocation = Convert.ToString(cmr.ReadProperty(null, CadMgrLocationKey, mCadMgrLocation));
            }
            catch
            {
            }
            try
            {
                mCadMgrDisplayName = Convert.ToString(cmr.ReadProperty(null, CADMgrDisplayNameKey, mCadMgrDisplayName));
            }
            catch
            {
            }

            // The CAD manager configuration reloads from its own source and does not use cmr.
            if (mCADMgrCommCenterConfiguration != null)
            {
                mCADMgrCommCenterConfiguration.LoadFromRegistry();
            }
            // This class updates these static filter fields only here. A later change through
            // IsHideOldResults or OldDays reaches the filter only after the next load.
            CommCenterResultFilter.mOldDays = OldDays;
            CommCenterResultFilter.mFilt = IsHideOldResults;
        }

        public override void SaveToRegistry(ConfigManager cmr)
        {
            if (cmr == null)
            {
                return;
            }

            cmr.WritePropertyInt32(SubKey, HideOldResultsKey, mHideOldResults);
            cmr.WritePropertyInt32(SubKey, OldDaysKey, mOldDays);
            // Only the local strings are saved; values supplied by the CAD manager are never
            // written back from here.
            cmr.WriteProperty(null, CADMgrDisplayNameKey, mCadMgrDisplayName);
            cmr.WriteProperty(null, CadMgrLocationKey, mCadMgrLocation);
        }
    }
}
