/*
 * Settings panel that edits a CommCenterPanelConfiguration: the option to hide old results with
 * its day count, and a read-only channel location and display name. ConfigControl loads these
 * values, or defaults when there is no configuration. When the channel is enabled, it also checks
 * the location as an RSS feed and shows a check or unavailable icon, with a tooltip, beside the
 * location box. SaveToConfiguration writes the values back and sets mIsNeedToUpdateFilter when the
 * hide option or day count changes. The day box is clamped to 1..365 when it loses focus or
 * through ValidateTextBox.
 */
using System;
using System.Windows.Forms;
using Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;

namespace Autodesk.Private.InfoCenter
{
    using System.Drawing;

    internal class CommCenterPanel : SettingsPanel
    {
        #region Data

        private CheckBox mHideResultsCheckBox;
        private InfoNumTextBox mDaysTextBox;
        private Label mDaysOldLabel;
        private GroupBox mSeperatorGroupBox1;
        private CommCenterPanelConfiguration mConfiguration;
        private Label mCADMgrChannelLabel;
        private TextBox mCADMgrChannelTextBox;
        private Label mDisplayNameLabel;
        private TextBox mDisplayNameTextBox;
        private FlowLayoutPanel mHideResultsContainer;
        private Label m_Label_MgrChannelOK;

        /// <summary>
        /// These hold the feed location and the name and description returned by the last
        /// ValidateFeed call. mName is passed into RssSource before ValidateFeed overwrites it.
        /// </summary>
        private string mRSS = "";
        private string mName = "";
        private string mDescription = "";
        /// <summary>
        /// Set by SaveToConfiguration when the hide option or day count changes; nothing in this
        /// class resets it.
        /// </summary>
        public bool mIsNeedToUpdateFilter;

        /// <summary>
        /// Holds the tooltip that reports the channel status on the status label.
        /// </summary>
        private ControlToolTip mTooltip;    //validation status
        
        #endregion

        #region Constructor
        public CommCenterPanel()
        { }

        public CommCenterPanel(CommCenterPanelConfiguration config)
        {
            mConfiguration = config;
            Init();
        }
        #endregion

        #region SettingsPanel methods
        public override void ConfigControl()
        {
            if (null != mConfiguration)
            {
                this.mHideResultsCheckBox.Checked = mConfiguration.IsHideOldResults;
                mDaysTextBox.Text = Convert.ToString(mConfiguration.OldDays);
                mCADMgrChannelTextBox.Text = mConfiguration.CadMgrLocation;
                mDisplayNameTextBox.Text = mConfiguration.CadMgrDisplayName;
            }
            else
            {
                this.mHideResultsCheckBox.Checked = true;
                mDaysTextBox.Text = "14";
                mCADMgrChannelTextBox.Text = "";
                mDisplayNameTextBox.Text = "";
            }

            // The feed check runs only with a configuration whose channel is enabled, and it
            // repeats on every ConfigControl call.
            if (null != mConfiguration && mConfiguration.CadMgrChannelEnabled)
            {
                this.mRSS = mCADMgrChannelTextBox.Text;

                bool isOnline = false;
                // An empty location counts as unavailable without attempting any feed check.
                if (String.IsNullOrEmpty(this.mRSS))
                {
                    isOnline = false;
                }
                else
                {
                    RssSource source = new RssSource(mName, mRSS);
                    // The availability result comes from ValidateFeed, which also writes the
                    // feed's name and description into mName and mDescription.
                    isOnline = source.ValidateFeed(out mName, out mDescription);
                }

                if (isOnline)
                {
                    SetLabelAvailImage(true);
                }
                else
                {
                    SetLabelAvailImage(false);
                }
            }
            else
            {
                // With no enabled channel, the status label shows no image and no tooltip.
                this.m_Label_MgrChannelOK.Image = null;
                this.mTooltip.SetToolTip(this.m_Label_MgrChannelOK, null);  //don't show tooltip when grayed out
            }
        }

        public override void SaveToConfiguration()
        {
            if (mConfiguration == null)
            { return; }

            // Flags a filter update only when the value actually changes, then stores it either
            // way.
            if (mConfiguration.IsHideOldResults != mHideResultsCheckBox.Checked)
            {
                this.mIsNeedToUpdateFilter = true;
            }
            mConfiguration.IsHideOldResults = mHideResultsCheckBox.Checked;

            try
            {
                // If the text does not parse, 14 days is stored instead, and the flag is set only
                // if the stored value was not already 14.
                int days = System.Convert.ToInt32(mDaysTextBox.Text);
                if (mConfiguration.OldDays != days)
                {
                    mIsNeedToUpdateFilter = true;
                }
                mConfiguration.OldDays = days;
            }
            catch (System.Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
                if (mConfiguration.OldDays != 14)
                {
                    mIsNeedToUpdateFilter = true;
                }
                mConfiguration.OldDays = 14;
            }

            // Both values are copied unconditionally. Their boxes are read-only, so they normally
            // still hold the values ConfigControl loaded.
            mConfiguration.CadMgrDisplayName = this.mDisplayNameTextBox.Text;
            mConfiguration.CadMgrLocation = this.mCADMgrChannelTextBox.Text;
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer mComponents;   // Required designer variable.

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal before deferring to the
            // base class.
            if (disposing && mComponents != null)
            {
                mComponents.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommCenterPanel));
            this.mHideResultsContainer = new System.Windows.Forms.FlowLayoutPanel();
            this.mHideResultsCheckBox = new System.Windows.Forms.CheckBox();
            this.mDaysTextBox = new Autodesk.Private.InfoCenter.InfoNumTextBox();
            this.mDaysOldLabel = new System.Windows.Forms.Label();
            this.mSeperatorGroupBox1 = new System.Windows.Forms.GroupBox();
            this.mCADMgrChannelLabel = new System.Windows.Forms.Label();
            this.mCADMgrChannelTextBox = new System.Windows.Forms.TextBox();
            this.mDisplayNameLabel = new System.Windows.Forms.Label();
            this.mDisplayNameTextBox = new System.Windows.Forms.TextBox();
            this.m_Label_MgrChannelOK = new System.Windows.Forms.Label();
            this.mHideResultsContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mHideResultsCheckBox
            // 
            resources.ApplyResources(this.mHideResultsCheckBox, "mHideResultsCheckBox");
            this.mHideResultsCheckBox.Name = "mHideResultsCheckBox";
            this.mHideResultsCheckBox.Dock = DockStyle.Top;
            // 
            // mDaysTextBox
            // 
            resources.ApplyResources(this.mDaysTextBox, "mDaysTextBox");
            this.mDaysTextBox.Name = "mDaysTextBox";
            this.mDaysTextBox.MaxLength = 3;
            this.mDaysTextBox.LostFocus += new EventHandler(this.ValidateDays);
            this.mDaysTextBox.Dock = DockStyle.Top;
            // 
            // mDaysOldLabel
            // 
            resources.ApplyResources(this.mDaysOldLabel, "mDaysOldLabel");
            this.mDaysOldLabel.Name = "mDaysOldLabel";
            this.mDaysOldLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.mDaysOldLabel.Dock = DockStyle.Top;
            // 
            // mHideResultsContainer
            // 
            resources.ApplyResources(this.mHideResultsContainer, "mHideResultsContainer");
            this.mHideResultsContainer.FlowDirection = FlowDirection.LeftToRight;
            this.mHideResultsContainer.Controls.Add(this.mHideResultsCheckBox);
            this.mHideResultsContainer.Controls.Add(this.mDaysTextBox);
            this.mHideResultsContainer.Controls.Add(this.mDaysOldLabel);
            // 
            // mSeperatorGroupBox1
            // 
            resources.ApplyResources(this.mSeperatorGroupBox1, "mSeperatorGroupBox1");
            this.mSeperatorGroupBox1.Name = "mSeperatorGroupBox1";
            this.mSeperatorGroupBox1.TabStop = false;
            // 
            // mCADMgrChannelLabel
            // 
            resources.ApplyResources(this.mCADMgrChannelLabel, "mCADMgrChannelLabel");
            this.mCADMgrChannelLabel.Name = "mCADMgrChannelLabel";
            // 
            // mCADMgrChannelTextBox
            // 
            resources.ApplyResources(this.mCADMgrChannelTextBox, "mCADMgrChannelTextBox");
            this.mCADMgrChannelTextBox.Name = "mCADMgrChannelTextBox";
            this.mCADMgrChannelTextBox.ReadOnly = true;
            // 
            // mDisplayNameLabel
            // 
            resources.ApplyResources(this.mDisplayNameLabel, "mDisplayNameLabel");
            this.mDisplayNameLabel.Name = "mDisplayNameLabel";
            // 
            // mDisplayNameTextBox
            // 
            resources.ApplyResources(this.mDisplayNameTextBox, "mDisplayNameTextBox");
            this.mDisplayNameTextBox.Name = "mDisplayNameTextBox";
            this.mDisplayNameTextBox.ReadOnly = true;
            this.mDisplayNameTextBox.MaxLength = 256;
            // 
            // CommCenterPanel
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mHideResultsContainer);
            this.Controls.Add(this.mSeperatorGroupBox1);
            this.Controls.Add(this.mCADMgrChannelLabel);
            this.Controls.Add(this.mCADMgrChannelTextBox);
            this.Controls.Add(this.mDisplayNameLabel);
            this.Controls.Add(this.mDisplayNameTextBox);
            this.Controls.Add(this.m_Label_MgrChannelOK);

            this.mTooltip = new ControlToolTip();

            //set up the status button that will be on the right end of the CAD Mgr Channel box
            int cbH = this.mCADMgrChannelTextBox.Height;
            m_Label_MgrChannelOK.Size = new Size(cbH, cbH);
            Point p;
            Point savePt = this.mCADMgrChannelTextBox.Location;
            p = new Point(savePt.X, this.mCADMgrChannelTextBox.Location.Y);
            p.X += this.mCADMgrChannelTextBox.Width + 3;
            m_Label_MgrChannelOK.Location = p;
            SetLabelAvailImage(true);  // set default
            
            this.Name = "CommCenterPanel";
            this.mHideResultsContainer.ResumeLayout(false);
            this.mHideResultsContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Validate the days old textbox.
        /// Sender must be a text box.
        /// </summary>
        private void ValidateDays(object sender, EventArgs e)
        {
            // Skips validation when the sender is not a control or is disabled.
            if (!(sender is System.Windows.Forms.Control) || !((System.Windows.Forms.Control)sender).Enabled)
                return;

            int days = 14;
            try
            {
                days = System.Convert.ToInt32(mDaysTextBox.Text);
            }
            catch (System.Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
                // Unparsable text resets the box to "5" and stops here without clamping.
                mDaysTextBox.Text = "5";
                return;
            }

            // Clamps in the text only; MaxLength 3 limits input to at most three characters. For
            // example, "0" becomes "1" and "400" becomes "365".
            if (days <= 0) 
                mDaysTextBox.Text = "1";

            if (days > 365) 
                mDaysTextBox.Text = "365";
        }
        #endregion

        #region Methods

        /// <summary>
        /// Validate a text box.  Ignores unknown text boxes.
        /// Exists so that we won't accidentally miss a text box by validating without the sender.
        /// </summary>
        /// <param name="tb">The text box to validate</param>
        public override void ValidateTextBox(TextBox tb)
        {
            // Only the day box has a rule. The channel and name boxes, and any unknown box, return
            // without change.
            if (tb == mDaysTextBox)
                ValidateDays(tb, null);
            else if (tb == mCADMgrChannelTextBox)
                 return;
            else if (tb == mDisplayNameTextBox)
                 return; //Nothing to validate
            return;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shows a check or unavailable icon, scaled to a square the height of the location text
        /// box, and sets the matching tooltip. The previous image is disposed only after the new
        /// one is assigned, so the label never holds a disposed image.
        /// </summary>
        private void SetLabelAvailImage(bool IsAvail)
        {

            int cbH = this.mCADMgrChannelTextBox.Height;
            Image oldImage = m_Label_MgrChannelOK.Image;
            if (IsAvail)
            {
                Icon imageStatus = (Icon)Autodesk.InfoCenter.LocalResources.GetObject("ICON_CHECK");
                // The intermediate bitmap is disposed at once; the label keeps only the resized
                // copy.
                using (Bitmap temp = imageStatus.ToBitmap())
                {
                    m_Label_MgrChannelOK.Image = new Bitmap(temp, new Size(cbH, cbH));
                }
                this.mTooltip.SetToolTip(this.m_Label_MgrChannelOK, Autodesk.InfoCenter.LocalResources.GetString("STR_CHANNEL_AVAIL"));
            }
            else
            {
                Icon imageX = (Icon)Autodesk.InfoCenter.LocalResources.GetObject("ICON_UNAVAIL");
                using (Bitmap temp = imageX.ToBitmap())
                {
                    m_Label_MgrChannelOK.Image = new Bitmap(temp, new Size(cbH, cbH));
                }
                this.mTooltip.SetToolTip(this.m_Label_MgrChannelOK, Autodesk.InfoCenter.LocalResources.GetString("STR_CHANNEL_UNAVAIL"));
            }
            if (oldImage != null)
            {
                oldImage.Dispose();
            }
        }
        #endregion

    }
}
