/*
 * Holds one feed subscription entry whose string values are compared case-insensitively, so
 * setters raise PropertyChanged only when a value differs by more than letter case. The Url and
 * DisplayNum setters reject bad input with exceptions, while the full constructor forces the count
 * into 1 to 20 instead. SaveToRegistry and LoadFromRegistry write and read each value under the
 * entry's SubKey, with a key name made of a fixed prefix plus an index, so both calls must use the
 * same index for one entry. Equals matches entries by address alone, ignoring case.
 */
using System;

using System.ComponentModel;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    [Autodesk.Windows.InternalUseOnly]
    public class ConfigurationUnit : INotifyPropertyChanged
    {
        /// <summary>
        /// Kinds of unit, given as the display number of units that have none of their own.
        /// </summary>
        public enum ConfigurationUnitType
        {
            Channel = 1,
        }

        private string mName = "";
        public string Name
        {
            get
            {
                // Name is the only getter that maps a null field to an empty string; the other
                // getters pass their field straight to string.Copy.
                if (mName == null)
                    return string.Empty;
                // string.Copy returns a new string instance rather than the field itself.
                return string.Copy(mName);
            }
            set
            {
                // The comparison ignores case: changing "News" to "NEWS" keeps the old value and
                // raises no event.
                if (string.Compare(mName, value, true) == 0)
                    return;
                mName = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string mGroup = "";
        public string Group
        {
            get
            {
                return string.Copy(mGroup);
            }
            set
            {
                if (string.Compare(mGroup, value, true) == 0)
                    return;
                mGroup = value;
                NotifyPropertyChanged("Group");
            }
        }

        private string mUrl = "";
        public string Url
        {
            get
            {
                return string.Copy(mUrl);
            }
            set
            {
                // This check runs before the equality test, so an ill-formed value throws even if
                // it matches the current address apart from case.
                if (!Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
                {
                    throw new UriFormatException("Url string must be a valid Uri");
                }

                if (string.Compare(mUrl, value, true) == 0)
                    return;
                mUrl = value;
                NotifyPropertyChanged("Url");
            }
        }

        private string mDescription = "";
        public string Description
        {
            get
            {
                return string.Copy(mDescription);
            }
            set
            {
                if (string.Compare(mDescription, value, true) == 0)
                    return;
                mDescription = value;
                NotifyPropertyChanged("Description");
            }
        }

        private string mTimeStamp = "";
        public string TimeStamp
        {
            get
            {
                return string.Copy(mTimeStamp);
            }
            set
            {
                // TimeStamp, SubKey, ID and WWL_ID store the value without comparing or notifying,
                // so bound views are not told of these changes.
                mTimeStamp = value;
            }
        }

        private bool mChecked = true;
        public bool Checked
        {
            get
            {
                return mChecked;
            }
            set
            {
                if (mChecked == value)
                    return;
                mChecked = value;
                NotifyPropertyChanged("Checked");
            }
        }

        private string mSubKey;
        internal string SubKey
        {
            get
            {
                return string.Copy(mSubKey);
            }
            set
            {
                mSubKey = value;
            }
        }

        private string mID = "";
        internal string ID
        {
            get
            {
                return string.Copy(mID);
            }
            set
            {
                mID = value;
            }
        }

        private int mDisplayNum = 5;
        public int DisplayNum
        {
            get
            {
                return mDisplayNum;
            }
            set
            {
                // The range is inclusive: 1 and 20 are accepted, while 0 or 21 throw before any
                // state changes.
                if (value < 1 || value > 20)
                {
                    throw new ArgumentOutOfRangeException("DisplayNum", "Value must be between 1-20");
                }
                if (this.DisplayNum == value)
                    return;
                mDisplayNum = value;
                NotifyPropertyChanged("DisplayNum");
            }
        }

        private long mWwlID = 0;
        internal long WWL_ID
        {
            get
            {
                return mWwlID;
            }
            set
            {
                mWwlID = value;
            }
        }

        /// <summary>
        /// These are key prefixes with the index appended, so entry 3 stores its address under
        /// "Url3".
        /// </summary>
        private static readonly string NameKey = "Name";
        private static readonly string GroupKey = "Group";
        private static readonly string UrlKey = "Url";
        private static readonly string DescriptionKey = "Description";
        private static readonly string TimeStampKey = "TimeStamp";
        private static readonly string CheckedKey = "Checked";
        private static readonly string DisplayNumKey = "DisplayNum";

        public ConfigurationUnit() { }
        /// <summary>
        /// Sets only the storage sub key, and every value keeps its default (empty strings, Checked
        /// true, DisplayNum 5) until LoadFromRegistry fills it.
        /// </summary>
        public ConfigurationUnit(string strSubKey)
        {
            mSubKey = strSubKey;
        }
        /// <summary>
        /// This constructor clamps the count instead of throwing: 25 becomes 20, and 0 or -4
        /// becomes 1. Values go straight to the fields, so no PropertyChanged is raised and the
        /// address is not checked for form.
        /// </summary>
        public ConfigurationUnit(string strName, string strGroup, string strUrl, string strDes, string strTime, int displayNum, bool bChecked)
        {
            mName = strName;
            mGroup = strGroup;
            mUrl = strUrl;
            mDescription = strDes;
            mTimeStamp = strTime;
            mChecked = bChecked;
            mDisplayNum = displayNum;
            if (mDisplayNum > 20)
                mDisplayNum = 20;
            if (mDisplayNum <= 0)
                mDisplayNum = 1;
        }

        /// <summary>
        /// Sets the sub key after the chained constructor has run, because SaveToRegistry and
        /// LoadFromRegistry use it as the storage location.
        /// </summary>
        internal ConfigurationUnit(string strSubKey, string strName, string strGroup, string strUrl, string strDes, string strTime, int displayNum, bool bChecked)
            : this(strName, strGroup, strUrl, strDes, strTime, displayNum, bChecked)
        {
            mSubKey = strSubKey;
        }

        /// <summary>
        /// Keeps the given number in WWL_ID and leaves the sub key null.
        /// </summary>
        internal ConfigurationUnit(string strName, string strGroup, string strUrl, string strDes, string strTime, int displayNum, bool bChecked, long uid)
            : this(strName, strGroup, strUrl, strDes, strTime, displayNum, bChecked)
        {
            mWwlID = uid;
        }

        /// <summary>
        /// A null manager makes the call do nothing. Checked is written with WritePropertyInt32,
        /// while the other values use WriteProperty.
        /// </summary>
        internal void SaveToRegistry(ConfigManager cmr, int idx)
        {
            if (cmr == null)
                return;

            cmr.WriteProperty(mSubKey, NameKey + idx.ToString(), mName);
            cmr.WriteProperty(mSubKey, GroupKey + idx.ToString(), mGroup);
            cmr.WriteProperty(mSubKey, UrlKey + idx.ToString(), mUrl);
            cmr.WriteProperty(mSubKey, DescriptionKey + idx.ToString(), mDescription);
            cmr.WriteProperty(mSubKey, TimeStampKey + idx.ToString(), mTimeStamp);
            cmr.WritePropertyInt32(mSubKey, CheckedKey + idx.ToString(), mChecked);
            cmr.WriteProperty(mSubKey, DisplayNumKey + idx.ToString(), mDisplayNum);
        }

        /// <summary>
        /// Each value is read with its current field as the default and in its own try block. A
        /// failed read or conversion leaves only that field unchanged, and the rest still load.
        /// Fields are set directly, so no events fire and DisplayNum is not range-checked.
        /// </summary>
        internal void LoadFromRegistry(ConfigManager cmr, int idx)
        {
            if (cmr == null)
                return;

            try { mName = Convert.ToString(cmr.ReadProperty(mSubKey, NameKey + idx.ToString(), mName)); }
            catch { }
            try { mGroup = Convert.ToString(cmr.ReadProperty(mSubKey, GroupKey + idx.ToString(), mGroup)); }
            catch { }
            try { mUrl = Convert.ToString(cmr.ReadProperty(mSubKey, UrlKey + idx.ToString(), mUrl)); }
            catch { }
            try { mDescription = Convert.ToString(cmr.ReadProperty(mSubKey, DescriptionKey + idx.ToString(), mDescription)); }
            catch { }
            try { mTimeStamp = Convert.ToString(cmr.ReadProperty(mSubKey, TimeStampKey + idx.ToString(), mTimeStamp)); }
            catch { }
            try { mChecked = Convert.ToBoolean(cmr.ReadProperty(mSubKey, CheckedKey + idx.ToString(), mChecked)); }
            catch { }
            try { mDisplayNum = Convert.ToInt32(cmr.ReadProperty(mSubKey, DisplayNumKey + idx.ToString(), mDisplayNum)); }
            catch { }

        }

        public override bool Equals(object o)
        {
            ConfigurationUnit cu = o as ConfigurationUnit;
            if (cu == null)
                return false;
            if (String.Compare(this.Url, cu.Url, true) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a hash derived from Url, ignoring case, to match Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(mUrl ?? string.Empty);
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name when at least one handler is
        /// attached, and does nothing when none is.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
