/*
 * Holds the balloon notification settings: a master on/off switch, per-source switches, display
 * time, transparency and the "did you know" options. Each field starts at a default and can be
 * overwritten from the "Balloon" registry subkey through a ConfigManager. Each property setter
 * raises a change notification only when the stored value actually changes. The numeric setters
 * range-check their input, but loading assigns the fields directly, so loaded values skip those
 * checks and raise no notifications.
 */
using System;
using Autodesk.Private.InfoCenter;


namespace Autodesk.Internal.InfoCenter
{
    internal class BalloonPanelConfiguration : PanelConfiguration
    {

           #region Constructor
        public BalloonPanelConfiguration()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Registry value names, all read and written under this subkey; changing any of them
        /// orphans values already stored under the old name.
        /// </summary>
        static string SubKey                              = "Balloon";
        static string EnableBalloonKey                    = "IsEnableBalloon";
        static string BalloonForNewSwUpdatesKey           = "IsBalloonForNewSoftwareUpdates";
        static string BalloonForProductSupportKey         = "IsBalloonForProductSupport";
        static string BalloonForCADMgrChannelKey          = "IsBalloonForCADManChannel";
        static string BalloonForRSSFeedsKey               = "IsBalloonForRSSFeeds";
        static string BalloonForDidYouKnowMessageKey      = "IsBallloonForDidYouKnowMessage";
        static string DisplaySecondKey                    = "DisplaySecond";
        static string TransparencyKey                     = "Transparency";
        static string IsEnabledDidYouKnowBalloonsKey      = "IsEnabledDidYouKnowBalloons";
        static string IsDidYouKnowMessageUseBalloonTimeKey = "IsDidYouKnowMessageUseBalloonTime";

        /// <summary>
        /// Defaults used until LoadFromRegistry runs, and kept for any value the registry does not
        /// supply, because each read passes the current field as its fallback.
        /// </summary>
        bool mEnableBalloon                             = true;
        bool mBalloonForNewSoftwareUpdates              = true;
        bool mBalloonForProductSupport                  = true;
        bool mBalloonForCADManChannel                   = true;
        bool mBalloonForRSSFeeds                        = true;
        bool mBalloonForDidYouKnowMessage               = true;
        int  mDisplaySecond                             = 5;
        int  mTransparency                              = 20;
        bool mIsEnabledDidYouKnowBalloons               = true;
        bool mIsDidYouKnowMessageUseBalloonTime         = true;
        /// <summary>
        /// Setters compare before assigning, so writing the same value twice raises no change
        /// notification. The notified name is the string given here, not the property name, so
        /// listeners must match that string.
        /// </summary>
        public bool IsEnableBalloon
        {
            get
            {
                return mEnableBalloon;
            }
            set
            {
                if (mEnableBalloon != value)
                {
                    mEnableBalloon = value;
                    NotifyPropertyChanged("IsEnabledBalloon");
                }
            }
        }
        public bool IsBalloonForNewSoftwareUpdates
        {
            get
            {
                return mBalloonForNewSoftwareUpdates;
            }
            set
            {
                if (mBalloonForNewSoftwareUpdates != value)
                {
                    mBalloonForNewSoftwareUpdates = value;
                    NotifyPropertyChanged("IsEnabledBalloonForLiveUpdate");
                }
            }
        }
        public bool IsBalloonForProductSupport
        {
            get
            {
                return mBalloonForProductSupport;
            }
            set
            {
                if (mBalloonForProductSupport != value)
                {
                    mBalloonForProductSupport = value;
                    NotifyPropertyChanged("IsEnabledBalloonForProductSupport");
                }
            }
        }
        public bool IsBalloonForCADManChannel
        {
            get
            {
                return mBalloonForCADManChannel;
            }
            set
            {
                if (mBalloonForCADManChannel != value)
                {
                    mBalloonForCADManChannel = value;
                    NotifyPropertyChanged("IsEnabledBalloonForCADManagerFeed");
                }
            }
        }
        public bool IsBalloonForRSSFeeds
        {
            get
            {
                return mBalloonForRSSFeeds;
            }
            set
            {
                if (mBalloonForRSSFeeds != value)
                {
                    mBalloonForRSSFeeds = value;
                    NotifyPropertyChanged("IsEnabledBalloonForRSSFeeds");
                }
            }
        }

        public bool IsBalloonForDidYouKnowMessage
        {
            get
            {
                return mBalloonForDidYouKnowMessage;
            }
            set
            {
                if (mBalloonForDidYouKnowMessage != value)
                {
                    mBalloonForDidYouKnowMessage = value;
                    NotifyPropertyChanged("IsEnabledBalloonForDYKMessages");
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 10 inclusive; for example, 0 or 11 throws before the field is touched, and
        /// the parameter name given in the exception is the notification name, not the property
        /// name.
        /// </summary>
        public int DisplaySecond
        {
            get
            {
                return mDisplaySecond;
            }
            set
            {
                if (value < 1 || value > 10)
                {
                    throw new ArgumentOutOfRangeException("BalloonDisplayPeriod","Value must be between 1-10");
                }
                if (mDisplaySecond != value)
                {
                    mDisplaySecond = value;
                    NotifyPropertyChanged("BalloonDisplayPeriod");
                }
            }
        }
        /// <summary>
        /// Accepts 0 to 80 inclusive, so the opacity derived from it never drops below 0.2.
        /// </summary>
        public int Transparency
        {
            get
            {
                return mTransparency;
            }
            set
            {
                if (value < 0 || value > 80)
                {
                    throw new ArgumentOutOfRangeException("BalloonTransparency", "Value must be between 0-80");
                }
                if (mTransparency != value)
                {
                    mTransparency = value;
                    NotifyPropertyChanged("BalloonTransparency");
                }
            }
        }

        /// <summary>
        /// Derived from Transparency and never stored. For example, Transparency 20 gives 100 - 20
        /// = 80, which becomes 0.8. The clamp keeps the percentage within 0 to 100 even if a loaded
        /// value lies outside the setter's range. No change notification is raised for this
        /// property itself.
        /// </summary>
        public float BalloonOpacity
        {
            get
            {
                float percent = Math.Max(0, Math.Min(100, 100 - mTransparency ));
                return percent / 100f;
            }
        }

        public bool IsEnabledDidYouKnowBalloons
        {
            get
            {
                return mIsEnabledDidYouKnowBalloons;
            }
            set
            {
                if (mIsEnabledDidYouKnowBalloons != value)
                {
                    mIsEnabledDidYouKnowBalloons = value;
                    NotifyPropertyChanged("IsEnabledDidYouKnowBalloons");
                }
            }
        }

        public bool IsDidYouKnowMessageUseBalloonTime
        {
            get
            {
                return mIsDidYouKnowMessageUseBalloonTime;
            }
            set
            {
                if (mIsDidYouKnowMessageUseBalloonTime != value)
                {
                    mIsDidYouKnowMessageUseBalloonTime = value;
                    NotifyPropertyChanged("IsDidYouKnowMessageUseBalloonTime");
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Reads each value with the current field as its fallback, then converts it with Convert.
        /// A null manager leaves every field unchanged. If a read or conversion throws, the empty
        /// catch stops the sequence. Fields assigned before the failure keep their new values, and
        /// every later field keeps its previous value.
        /// </summary>
        public override void LoadFromRegistry(ConfigManager cmr)
        {
            if (cmr == null) return;

            try
            {
                this.mBalloonForCADManChannel = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, BalloonForCADMgrChannelKey, this.mBalloonForCADManChannel));
                this.mBalloonForNewSoftwareUpdates = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, BalloonForNewSwUpdatesKey, this.mBalloonForNewSoftwareUpdates));
                this.mBalloonForProductSupport = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, BalloonForProductSupportKey, this.mBalloonForProductSupport));
                this.mBalloonForRSSFeeds = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, BalloonForRSSFeedsKey, this.mBalloonForRSSFeeds));
                this.mBalloonForDidYouKnowMessage = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, BalloonForDidYouKnowMessageKey, mBalloonForDidYouKnowMessage));
                this.mEnableBalloon = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, EnableBalloonKey, this.mEnableBalloon));
                this.mDisplaySecond = System.Convert.ToInt32(cmr.ReadProperty(SubKey, DisplaySecondKey, this.mDisplaySecond));
                this.mTransparency = System.Convert.ToInt32(cmr.ReadProperty(SubKey, TransparencyKey, this.mTransparency));
                this.mIsEnabledDidYouKnowBalloons = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, IsEnabledDidYouKnowBalloonsKey, this.mIsEnabledDidYouKnowBalloons));
                this.mIsDidYouKnowMessageUseBalloonTime = System.Convert.ToBoolean(cmr.ReadProperty(SubKey, IsDidYouKnowMessageUseBalloonTimeKey, this.mIsDidYouKnowMessageUseBalloonTime));
            }
            catch{}
        }

        /// <summary>
        /// Writes all ten values through WritePropertyInt32, including the booleans. Unlike
        /// loading, there is no try/catch here, so a failed write propagates to the caller and
        /// leaves any remaining values unwritten.
        /// </summary>
        public override void SaveToRegistry(ConfigManager cmr)
        {
            if (cmr == null) return;

            cmr.WritePropertyInt32(SubKey, BalloonForCADMgrChannelKey, this.mBalloonForCADManChannel);
            cmr.WritePropertyInt32(SubKey, BalloonForNewSwUpdatesKey, this.mBalloonForNewSoftwareUpdates);
            cmr.WritePropertyInt32(SubKey, BalloonForProductSupportKey, this.mBalloonForProductSupport);
            cmr.WritePropertyInt32(SubKey, BalloonForRSSFeedsKey, this.mBalloonForRSSFeeds);
            cmr.WritePropertyInt32(SubKey, BalloonForDidYouKnowMessageKey, this.mBalloonForDidYouKnowMessage);
            cmr.WritePropertyInt32(SubKey, EnableBalloonKey, this.mEnableBalloon);
            cmr.WritePropertyInt32(SubKey, DisplaySecondKey,this.mDisplaySecond);
            cmr.WritePropertyInt32(SubKey, TransparencyKey, this.mTransparency);
            cmr.WritePropertyInt32(SubKey, IsEnabledDidYouKnowBalloonsKey, this.mIsEnabledDidYouKnowBalloons);
            cmr.WritePropertyInt32(SubKey, IsDidYouKnowMessageUseBalloonTimeKey, this.mIsDidYouKnowMessageUseBalloonTime);

        }
        #endregion
    }

}
