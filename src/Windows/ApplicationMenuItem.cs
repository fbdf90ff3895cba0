using System.ComponentModel;

namespace Autodesk.Windows
{
    /// <summary>
    /// Defines the content of the ApplicationMenuItem
    /// </summary>
    [PublicApi]
    public class ApplicationMenuItem : RibbonMenuItem
    {
        /// <summary>
        /// Gets or sets the value indicating if item is split
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsSplit
        {
            get { return this.mbIsSplit; }
            set
            {
                if (this.mbIsSplit == value) return;

                this.mbIsSplit = value;
                NotifyPropertyChanged("IsSplit");
            }
        }

        [PublicApi]
        [DefaultValue((string)null)]
        public string SplitKeyTip
        {
            get { return this.msSplitKeyTip; }
            set
            {
                // NOTE: If the key tip value is more than 3
                // characters it will be truncated.
                string s = value;
                if (s != null && s.Length > 3)
                {
                    s = s.Substring(0, 3);
                }

                if (this.msSplitKeyTip == s) return;

                this.msSplitKeyTip = s;
                NotifyPropertyChanged("SplitKeyTip");
            }
        }

        /// <summary>
        /// Gets or sets the command shortcut information
        /// </summary>
        [PrivateUseOnly]
        [DefaultValue((string)null)]
        public string Shortcut
        {
            get { return this.msShortcut; }
            set
            {
                if (this.msShortcut == value) return;
                this.msShortcut = value;
                NotifyPropertyChanged("Shortcut");
            }
        }

        private string msShortcut;
        private bool mbIsSplit;
        private string msSplitKeyTip;
    }
}
