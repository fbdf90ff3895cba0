/*
 * A settings panel that lets the user choose a region, how often to check for updates, and whether
 * to animate, using two combo boxes and a check box. ConfigControl loads the controls from the
 * configuration object and the source. SaveToConfiguration reads the user's choices back into
 * them. Two flags record whether the polling frequency changed on the last save and whether the
 * animate box was toggled after loading. Callers read these flags through the two properties. The
 * controls are created in InitializeComponent, so they must exist before either method runs.
 */
namespace Autodesk.Private.InfoCenter
{
    internal class GeneralPanel : SettingsPanel
    {
        private Autodesk.Internal.InfoCenter.GeneralPanelConfiguration mConfiguration;
        private System.Windows.Forms.Label mRegionLabel;
        private System.Windows.Forms.ComboBox mRegionComboBox;
        private System.Windows.Forms.Label mCheckTimeLabel;
        private System.Windows.Forms.ComboBox mCheckTimeComboBox;
        /// <summary>
        /// The source's CountryCode takes priority over the configuration's country when loading.
        /// When this field is null, both ConfigControl and SaveToConfiguration return without
        /// touching anything.
        /// </summary>
        private Autodesk.Private.InfoCenter.CommCntrSource mCommCntrSource;
        private System.Windows.Forms.CheckBox mAnimateCheckBox;
        private System.ComponentModel.IContainer mComponents;
        /// <summary>
        /// Set only by SaveToConfiguration when the frequency actually changes, and cleared at the
        /// start of ConfigControl.
        /// </summary>
        private bool mNeedToUpdatePollTimer;
        private bool mNeedToChangeAnimate;

        /// <summary>
        /// Leaves the configuration and source null, so ConfigControl returns early.
        /// </summary>
        public GeneralPanel()
        {
        }

        public GeneralPanel(Autodesk.Internal.InfoCenter.GeneralPanelConfiguration config, Autodesk.Private.InfoCenter.CommCntrSource ccSrc)
        {
            this.mConfiguration = config;
            this.mCommCntrSource = ccSrc;
            this.Init();
        }

        override public void ConfigControl()
        {
            // Cleared before the null check, so the flag is reset even when nothing is loaded.
            this.mNeedToUpdatePollTimer = false;
            
            if (mCommCntrSource == null)
            {
                return;
            }
            
            mRegionComboBox.Items.Clear();
            // Countries maps display names (keys) to country codes (values). Only the names are
            // shown, and the combo box sorts them.
            System.Collections.Generic.Dictionary<string, string>.KeyCollection col = Autodesk.InfoCenter.CountryHash.Countries.Keys;
            foreach (string country in col)
            {
                mRegionComboBox.Items.Add(country);
            }

            // If the source's CountryCode is null or "", the configuration's Country is used
            // instead.
            string _country = string.IsNullOrEmpty(this.mCommCntrSource.CountryCode) ? this.mConfiguration.Country : this.mCommCntrSource.CountryCode;
            if (_country != null)
            {
                // Reverse lookup from code to display name; the first matching entry wins. If no
                // entry matches, nothing is selected, because the items were just cleared.
                foreach (System.Collections.Generic.KeyValuePair<string, string> iterator in Autodesk.InfoCenter.CountryHash.Countries)
                {
                    if (_country == iterator.Value)
                    {
                        mRegionComboBox.SelectedItem = iterator.Key;
                        break;
                    }
                }
            }
            
            // Replaces the design-time items from InitializeComponent with the six localized
            // choices. SaveToConfiguration compares against these same strings.
            mCheckTimeComboBox.Items.Clear();
            mCheckTimeComboBox.Items.AddRange(new object[] { 
                Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_1HOUR"), 
                Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_4HOUR"), 
                Autodesk.InfoCenter.LocalResources.GetString("STR_DAILY"), 
                Autodesk.InfoCenter.LocalResources.GetString("STR_WEEKLY"), 
                Autodesk.InfoCenter.LocalResources.GetString("STR_MONTHLY"), 
                Autodesk.InfoCenter.LocalResources.GetString("STR_NEVER"), });
            switch (mConfiguration.PollingFrequency)
            {
                case Internal.InfoCenter.PollingFrequency.EveryHour:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_1HOUR");
                    break;
                case Internal.InfoCenter.PollingFrequency.EveryFourHours:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_4HOUR");
                    break;
                case Internal.InfoCenter.PollingFrequency.Daily:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_DAILY");
                    break;
                case Internal.InfoCenter.PollingFrequency.Weekly:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_WEEKLY");
                    break;
                case Internal.InfoCenter.PollingFrequency.Monthly:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_MONTHLY");
                    break;
                case Internal.InfoCenter.PollingFrequency.Never:
                    mCheckTimeComboBox.SelectedItem = Autodesk.InfoCenter.LocalResources.GetString("STR_NEVER");
                    break;
                // An unrecognized frequency leaves the box with no selection.
                default:
                    mCheckTimeComboBox.SelectedIndex = -1;
                    break;
            }
            
            mAnimateCheckBox.Checked = mConfiguration.AnimateEffect;
            // Setting Checked above can raise CheckedChanged and set the flag. Resetting it here
            // makes only a user toggle count as a change.
            this.mNeedToChangeAnimate = false;
        }

        override public void SaveToConfiguration()
        {
            if (mConfiguration == null || mCommCntrSource == null)
            {
                return;
            }

            // With no region selected, the country is left unchanged. The lookup cannot miss,
            // because every item came from the Countries keys.
            if (mRegionComboBox.SelectedItem != null)
            {
                mConfiguration.Country = Autodesk.InfoCenter.CountryHash.Countries[mRegionComboBox.SelectedItem as string];
                mCommCntrSource.CountryCode = mConfiguration.Country;
            }

            // Used when nothing is selected or the text matches none of the choices.
            Internal.InfoCenter.PollingFrequency poll = Internal.InfoCenter.PollingFrequency.EveryFourHours;
            if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_1HOUR"))
            {
                poll = Internal.InfoCenter.PollingFrequency.EveryHour;
            }
            else if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_EVERY_4HOUR"))
            {
                poll = Internal.InfoCenter.PollingFrequency.EveryFourHours;
            }
            else if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_DAILY"))
            {
                poll = Internal.InfoCenter.PollingFrequency.Daily;
            }
            else if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_WEEKLY"))
            {
                poll = Internal.InfoCenter.PollingFrequency.Weekly;
            }
            else if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_MONTHLY"))
            {
                poll = Internal.InfoCenter.PollingFrequency.Monthly;
            }
            else if ((string)mCheckTimeComboBox.SelectedItem == Autodesk.InfoCenter.LocalResources.GetString("STR_NEVER"))
            {
                poll = Internal.InfoCenter.PollingFrequency.Never;
            }
            
            // The flag is raised only on a real change and is not cleared here. It stays true
            // until the next ConfigControl.
            if (poll != mConfiguration.PollingFrequency)
            {
                mConfiguration.PollingFrequency = poll;
                mNeedToUpdatePollTimer = true;
            }

            // Written on every save, whether or not the box was toggled.
            mConfiguration.AnimateEffect = mAnimateCheckBox.Checked;
        }

        override protected void Dispose(bool disposing)
        {
            if (disposing && (mComponents != null))
            {
                mComponents.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds each control and applies its localized text and layout from the resources. Layout
        /// is suspended while controls are added. The CheckedChanged handler is wired here, so
        /// later Checked assignments reach AnimateCheckChange.
        /// </summary>
        override protected void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPanel));
            this.SuspendLayout();
            
            this.mRegionLabel = new System.Windows.Forms.Label();
            resources.ApplyResources(this.mRegionLabel, "mRegionLabel");
            this.mRegionLabel.Name = "mRegionLabel";
            this.Controls.Add(this.mRegionLabel);

            this.mRegionComboBox = new System.Windows.Forms.ComboBox();
            this.mRegionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mRegionComboBox.FormattingEnabled = true;
            this.mRegionComboBox.Sorted = true;
            resources.ApplyResources(this.mRegionComboBox, "mRegionComboBox");
            this.mRegionComboBox.Name = "mRegionComboBox";
            this.Controls.Add(this.mRegionComboBox);

            this.mCheckTimeLabel = new System.Windows.Forms.Label();
            resources.ApplyResources(this.mCheckTimeLabel, "mCheckTimeLabel");
            this.mCheckTimeLabel.Name = "mCheckTimeLabel";
            this.Controls.Add(this.mCheckTimeLabel);

            this.mCheckTimeComboBox = new System.Windows.Forms.ComboBox();
            this.mCheckTimeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mCheckTimeComboBox.FormattingEnabled = true;
            this.mCheckTimeComboBox.Items.AddRange(new object[] { resources.GetString("mCheckTimeComboBox.Items"), resources.GetString("mCheckTimeComboBox.Items1"), resources.GetString("mCheckTimeComboBox.Items2") });
            resources.ApplyResources(this.mCheckTimeComboBox, "mCheckTimeComboBox");
            this.mCheckTimeComboBox.Name = "mCheckTimeComboBox";
            this.Controls.Add(this.mCheckTimeComboBox);

            this.mAnimateCheckBox = new System.Windows.Forms.CheckBox();
            resources.ApplyResources(this.mAnimateCheckBox, "mAnimateCheckBox");
            this.Controls.Add(this.mAnimateCheckBox);
            mAnimateCheckBox.CheckedChanged += new System.EventHandler(this.AnimateCheckChange);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GeneralPanel";
            
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on any change to the check box, whether made by the user or by code.
        /// </summary>
        public void AnimateCheckChange(object sender, System.EventArgs e)
        {
            this.mNeedToChangeAnimate = true;
        }

        /// <summary>
        /// True after a save that changed the polling frequency.
        /// </summary>
        public bool IsNeedToUpdatePollTimer
        {
            get
            {
                return this.mNeedToUpdatePollTimer;
            }
        }

        /// <summary>
        /// True if the animate box changed after the last ConfigControl.
        /// </summary>
        public bool IsNeedToChangeanimate
        {
            get
            {
                return this.mNeedToChangeAnimate;
            }
        }
    }
}
