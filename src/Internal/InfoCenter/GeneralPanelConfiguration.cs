/*
 * Holds the general panel settings: polling frequency, country, open search URL, animation flag
 * and last update time. Setters raise PropertyChanged only when the value actually changes.
 * LoadFromRegistry reads every value inside one try block, so a failure stops the remaining reads,
 * keeps the values already assigned, and logs a single message. SaveToRegistry writes each value
 * under the "General" sub key.
 */
using Autodesk.Private.InfoCenter;
using System;
using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;

namespace Autodesk.Internal.InfoCenter
{
    internal class GeneralPanelConfiguration : PanelConfiguration
    {
        private static string SubKey = "General";
        private static string OnlineIndexKey = "IndexCheckOnlineTime";
        private static string CountryIndexKey = "IndexCountry";
        private static string OpenSearchUrlKey = "OpenSearchUrl";
        private static string AnimateEffectKey = "AnimateEffect";
        private static string LastUpdateTimeKey = "LastUpdateTime";
        /// <summary>
        /// Starts as null, and nothing is written for it while it stays null.
        /// </summary>
        private string mOpenSearchUrl;
        private string mCountry = String.Empty;
        private PollingFrequency mPollingFrequency = PollingFrequency.EveryFourHours;
        /// <summary>
        /// The default is the local date at midnight on the day the object is created.
        /// </summary>
        private DateTime mLastUpdateTime = DateTime.Today;
        private bool mAnimateEffect = true;

        /// <summary>
        /// Overloaded constructor for Global Panel Settings.
        /// </summary>
        public GeneralPanelConfiguration()
        {
        }

        /// <summary>
        /// Gets/Sets the Country that the feed pertains to, values are filtered based 
        /// off of the feed country of the news (also settable in the product).
        /// </summary>
        public string Country
        {
            get { return mCountry; }
            set
            {
                // Null or empty input is ignored without an event; setting "" keeps the previous
                // country.
                if (((mCountry != value) && (!String.IsNullOrEmpty(value))))
                {
                    mCountry = value;
                    NotifyPropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the PollingFrequency for updating the LastUpdateTime.
        /// </summary>
        public PollingFrequency PollingFrequency
        {
            get { return mPollingFrequency; }
            set
            {
                if (mPollingFrequency != value)
                {
                    mPollingFrequency = value;
                    NotifyPropertyChanged("PollingFrequency");
                }
            }
        }

        /// <summary>
        /// Gets the time this was last updated from the Web. this is stored in the 
        /// local machine registry and is checked periodically for 4hr intervals or 
        /// 1day such that we are updated on the latest news information.
        /// </summary>
        public DateTime LastUpdateTime
        {
            // Configuration exposes only the getter, so this setter is reached only from inside
            // the library.
            set
            {
                if (mLastUpdateTime != value)
                {
                    mLastUpdateTime = value;
                    NotifyPropertyChanged("LastUpdateTime");
                }
            }
            get { return mLastUpdateTime; }
        }

        public string OpenSearchUrl
        {
            get { return mOpenSearchUrl; }
            // This setter has no change check and raises no notification, unlike the other
            // properties.
            set { mOpenSearchUrl = value; }
        }

        public bool AnimateEffect
        {
            get { return mAnimateEffect; }
            set
            {
                if (mAnimateEffect != value)
                {
                    mAnimateEffect = value;
                    // The event uses the Configuration property name, not "AnimateEffect".
                    NotifyPropertyChanged("IsEnabledAnimatedTransitionForPanels");
                }
            }
        }

        public override void LoadFromRegistry( ConfigManager cmr ) 
        {
            if( cmr == null )
            {
                return;
            }

            // Reads run in order, so if the country read throws, PollingFrequency has already
            // changed while the URL, animation flag and time keep their prior values.
            try 
            {
                // The stored integer is cast to the enum, and an integer that matches no enum
                // member still casts without error.
                mPollingFrequency = (PollingFrequency)Convert.ToInt32( cmr.ReadProperty( SubKey, OnlineIndexKey, mPollingFrequency));
                mCountry = Convert.ToString( cmr.ReadProperty( SubKey, CountryIndexKey, mCountry));
                mOpenSearchUrl = Convert.ToString(cmr.ReadProperty(SubKey, OpenSearchUrlKey, mOpenSearchUrl));
                mAnimateEffect = Convert.ToBoolean( cmr.ReadProperty(SubKey, AnimateEffectKey, mAnimateEffect));
                mLastUpdateTime = cmr.ReadPropertyDateTime( SubKey, LastUpdateTimeKey, mLastUpdateTime);
            } 
            catch 
            {
                InfoLog.AppendMessage( "Failure reading General Settings " +
                    "(Polling Frequency,Country, AnimationEffect)" );
            }
        }

        public override void SaveToRegistry( ConfigManager cmr ) 
        {
            if( cmr == null )
            {
                return;
            }

            // The enum is written through the Int32 writer, which matches the Convert.ToInt32 read
            // in LoadFromRegistry.
            cmr.WritePropertyInt32( SubKey, OnlineIndexKey, mPollingFrequency );
            cmr.WriteProperty( SubKey, CountryIndexKey, mCountry );
            cmr.WritePropertyDateTime( SubKey, LastUpdateTimeKey, mLastUpdateTime);

            if (mOpenSearchUrl != null)
                cmr.WriteProperty(SubKey, OpenSearchUrlKey, mOpenSearchUrl);

            // The flag is written with WriteProperty, not the Int32 writer, and is read back with
            // Convert.ToBoolean.
            cmr.WriteProperty(SubKey, AnimateEffectKey, mAnimateEffect);
        }

    }
}
