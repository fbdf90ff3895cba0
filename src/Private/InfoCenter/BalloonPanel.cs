/*
 * Settings panel that edits a BalloonPanelConfiguration. ConfigControl copies the configuration,
 * or fixed defaults when there is none, into check boxes, two numeric text boxes, a track bar and
 * two radio buttons. SaveToConfiguration writes them back only when some value differs, and sets
 * mNeedToUpdatePalette when it does. The check box handlers cascade: the enable check box enables
 * or disables the per-source check boxes, and the Did You Know radio buttons follow the state of
 * their own check box. The seconds and transparency boxes are clamped on Validating through
 * ValidateTextBox, and the transparency box and track bar are kept in step in both directions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    internal class BalloonPanel : SettingsPanel
    {
        #region Data
        private System.ComponentModel.IContainer mComponents;   // Required designer variable.
        private BalloonPanelConfiguration mConfiguration;
        private CheckBox mEnableBalloonCheckBox;
        private CheckBox mNewUpdatesCheckBox;
        private CheckBox mProductSupportCheckBox;
        private CheckBox mCADMgrChannelCheckBox;
        private CheckBox mRSSFeedsCheckBox;
        private CheckBox mDidYouKnowMessageCheckBox;
        private InfoNumTextBox mBalloonSecondsTextBox;
        private InfoNumTextBox mBalloonTransparencyTextBox;
        private Label mBalloonSecondsLabel;
        private Label mBalloonTransparencyLabel;
        private TrackBar mTransparencyTrackBar;
        private Label mSolidLabel;
        private RadioButton mUseBalloonTimeForDYKRadioBtn;
        private RadioButton mDisplayDYKUntilClosedRadioBtn;
        private Panel mDidYouKnowPanel;
        private Panel mTimeAndOpacityPanel;
        private Label mClearLabel;
        #endregion

        #region Constructor
        public BalloonPanel()
        { 
        }

        /// <summary>
        /// Stores the configuration that ConfigControl reads and SaveToConfiguration writes. The
        /// parameterless constructor leaves it null, so ConfigControl loads defaults and
        /// SaveToConfiguration returns without writing anything.
        /// </summary>
        public BalloonPanel(BalloonPanelConfiguration config)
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
                mEnableBalloonCheckBox.Checked = mConfiguration.IsEnableBalloon;
                mCADMgrChannelCheckBox.Checked = mConfiguration.IsBalloonForCADManChannel;
                mNewUpdatesCheckBox.Checked = mConfiguration.IsBalloonForNewSoftwareUpdates;
                mProductSupportCheckBox.Checked = mConfiguration.IsBalloonForProductSupport;
                mRSSFeedsCheckBox.Checked = mConfiguration.IsBalloonForRSSFeeds;
                // The box shows checked only when the feature is enabled and the user preference
                // is set, so a disabled feature always appears unchecked.
                mDidYouKnowMessageCheckBox.Checked = mConfiguration.IsEnabledDidYouKnowBalloons && mConfiguration.IsBalloonForDidYouKnowMessage;
                mBalloonSecondsTextBox.Text = Convert.ToString(mConfiguration.DisplaySecond);
                mBalloonTransparencyTextBox.Text = Convert.ToString(mConfiguration.Transparency);
                // The value must fall within the track bar range of 0 to 80 set in
                // InitializeComponent, because TrackBar throws ArgumentOutOfRangeException for
                // values outside Minimum..Maximum.
                mTransparencyTrackBar.Value = mConfiguration.Transparency;
                mUseBalloonTimeForDYKRadioBtn.Checked = mConfiguration.IsDidYouKnowMessageUseBalloonTime;
                mDisplayDYKUntilClosedRadioBtn.Checked = !mConfiguration.IsDidYouKnowMessageUseBalloonTime;
                // Only the configured branch adjusts visibility; the default branch leaves the Did
                // You Know controls as the designer laid them out.
                ToggleDidYouKnowPanelVisibility(mConfiguration.IsEnabledDidYouKnowBalloons);
            }
            else
            {
                // for default
                mEnableBalloonCheckBox.Checked = true;
                mNewUpdatesCheckBox.Checked = true;
                mProductSupportCheckBox.Checked = true;
                mCADMgrChannelCheckBox.Checked = true;
                mRSSFeedsCheckBox.Checked = true;
                mDidYouKnowMessageCheckBox.Checked = true;
                mBalloonSecondsTextBox.Text = "2";
                mBalloonTransparencyTextBox.Text = "20";
                mTransparencyTrackBar.Value = 20;
                mUseBalloonTimeForDYKRadioBtn.Checked = true;
                mDisplayDYKUntilClosedRadioBtn.Checked = false;
            }
            // Runs the enable handler directly so the Enabled states match the values just loaded.
            // CheckedChanged fires only when a value actually changes, so it may not have run. The
            // handler ignores its null arguments.
            EnableBalloonChecked(null, null);
        }

        /// <summary>
        /// Determines whether the Did You Know message balloons related controls are going to be visible.
        /// </summary>
        /// <param name="isDidYouKnowPanelVisible"><c>true</c> if controls are about to become visible, <c>false</c> otherwise.</param>
        private void ToggleDidYouKnowPanelVisibility(bool isDidYouKnowPanelVisible)
        {
            mDidYouKnowMessageCheckBox.Visible = isDidYouKnowPanelVisible;
            mDisplayDYKUntilClosedRadioBtn.Visible = isDidYouKnowPanelVisible;
            mUseBalloonTimeForDYKRadioBtn.Visible = isDidYouKnowPanelVisible;
            mDidYouKnowPanel.Visible = isDidYouKnowPanelVisible;

            // When the Did You Know panel is hidden, the time and opacity panel moves up to its
            // Top to close the gap. When it is shown, that panel sits directly below the Did You
            // Know panel's Bottom.
            if (!isDidYouKnowPanelVisible)
                mTimeAndOpacityPanel.Top = mDidYouKnowPanel.Top;
            else
                mTimeAndOpacityPanel.Top = mDidYouKnowPanel.Bottom;
        }

        /// <summary>
        /// Does nothing without a configuration. The comparison covers every edited value, so an
        /// unchanged panel leaves mNeedToUpdatePalette untouched.
        /// </summary>
        public override void SaveToConfiguration()
        {
            if (mConfiguration == null)
            { return; }

            // Store old values before updating
            int oldDisplaySecond = mConfiguration.DisplaySecond;
            // Both start as the stored values, so a failed parse keeps them. If the seconds text
            // fails to parse, the transparency text is never read and keeps its stored value as
            // well.
            int oldTransparency = mConfiguration.Transparency;

            try
            {
                // After a successful parse these "old" variables hold the new values from the text
                // boxes.
                oldDisplaySecond = Convert.ToInt32(mBalloonSecondsTextBox.Text);
                oldTransparency = Convert.ToInt32(mBalloonTransparencyTextBox.Text);
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
            }

            // Check for changes
            if (mConfiguration.IsEnableBalloon != mEnableBalloonCheckBox.Checked ||
                mConfiguration.IsBalloonForCADManChannel != mCADMgrChannelCheckBox.Checked ||
                mConfiguration.IsBalloonForNewSoftwareUpdates != mNewUpdatesCheckBox.Checked ||
                mConfiguration.IsBalloonForProductSupport != mProductSupportCheckBox.Checked ||
                mConfiguration.IsBalloonForRSSFeeds != mRSSFeedsCheckBox.Checked ||
                mConfiguration.IsBalloonForDidYouKnowMessage != mDidYouKnowMessageCheckBox.Checked ||
                mConfiguration.IsDidYouKnowMessageUseBalloonTime != mUseBalloonTimeForDYKRadioBtn.Checked ||
                mConfiguration.Transparency != oldTransparency ||
                mConfiguration.DisplaySecond != oldDisplaySecond)
            {
                mNeedToUpdatePalette = true;

                mConfiguration.IsEnableBalloon = mEnableBalloonCheckBox.Checked;
                mConfiguration.IsBalloonForCADManChannel = mCADMgrChannelCheckBox.Checked;
                mConfiguration.IsBalloonForNewSoftwareUpdates = mNewUpdatesCheckBox.Checked;
                mConfiguration.IsBalloonForProductSupport = mProductSupportCheckBox.Checked;
                mConfiguration.IsBalloonForRSSFeeds = mRSSFeedsCheckBox.Checked;
                // The preference is written only when the feature is enabled. Otherwise
                // ConfigControl forced the box unchecked, and copying it back would clear the
                // stored preference.
                if (mConfiguration.IsEnabledDidYouKnowBalloons)
                {
                    mConfiguration.IsBalloonForDidYouKnowMessage = mDidYouKnowMessageCheckBox.Checked;
                }
                mConfiguration.Transparency = oldTransparency;
                mConfiguration.DisplaySecond = oldDisplaySecond;
                mConfiguration.IsDidYouKnowMessageUseBalloonTime = mUseBalloonTimeForDYKRadioBtn.Checked;
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Copies the track bar value into the text box; ValidateTransparency carries changes the
        /// other way, from text to track bar.
        /// </summary>
        private void TransparencyScroll(object sender, EventArgs e)
        {
            String strTransparent = mTransparencyTrackBar.Value.ToString();
            mBalloonTransparencyTextBox.Text = strTransparent;
        }

        /// <summary>
        /// Each source check box is enabled only while the master check box is checked. Their
        /// Checked values are kept, so the user's choices survive a toggle off and on.
        /// </summary>
        private void EnableBalloonChecked(object sender, EventArgs e)
        {
            if (mEnableBalloonCheckBox.Checked)
            {
                mCADMgrChannelCheckBox.Enabled = true;
                mNewUpdatesCheckBox.Enabled = true;
                mProductSupportCheckBox.Enabled = true;
                mRSSFeedsCheckBox.Enabled = true;
                mDidYouKnowMessageCheckBox.Enabled = true;
            }
            else
            {
                mCADMgrChannelCheckBox.Enabled = false;
                mNewUpdatesCheckBox.Enabled = false;
                mProductSupportCheckBox.Enabled = false;
                mRSSFeedsCheckBox.Enabled = false;
                mDidYouKnowMessageCheckBox.Enabled = false;
            }
            // Chains to the Did You Know handler, because the radio buttons depend on that check
            // box's Enabled state, which has just changed.
            EnableDidYouKnowMessageChanged(null, null);
        }

        /// <summary>
        /// Respond to toggling the "Display did you know messages" checkbox.
        /// </summary>
        private void EnableDidYouKnowMessageChanged(object sender, EventArgs e)
        {
            // Both conditions are needed. A checked box that is disabled because balloons are off
            // must still lock the two radio buttons.
            bool canToggleDYKOptions = mDidYouKnowMessageCheckBox.Enabled && mDidYouKnowMessageCheckBox.Checked;

            mDisplayDYKUntilClosedRadioBtn.Enabled = canToggleDYKOptions;
            mUseBalloonTimeForDYKRadioBtn.Enabled = canToggleDYKOptions;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, then lets the base class
            // release the rest.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BalloonPanel));
            this.mEnableBalloonCheckBox = new System.Windows.Forms.CheckBox();
            this.mNewUpdatesCheckBox = new System.Windows.Forms.CheckBox();
            this.mProductSupportCheckBox = new System.Windows.Forms.CheckBox();
            this.mCADMgrChannelCheckBox = new System.Windows.Forms.CheckBox();
            this.mRSSFeedsCheckBox = new System.Windows.Forms.CheckBox();
            this.mDidYouKnowMessageCheckBox = new System.Windows.Forms.CheckBox();
            this.mBalloonSecondsTextBox = new Autodesk.Private.InfoCenter.InfoNumTextBox();
            this.mBalloonTransparencyTextBox = new Autodesk.Private.InfoCenter.InfoNumTextBox();
            this.mBalloonSecondsLabel = new System.Windows.Forms.Label();
            this.mBalloonTransparencyLabel = new System.Windows.Forms.Label();
            this.mTransparencyTrackBar = new System.Windows.Forms.TrackBar();
            this.mSolidLabel = new System.Windows.Forms.Label();
            this.mClearLabel = new System.Windows.Forms.Label();
            this.mUseBalloonTimeForDYKRadioBtn = new System.Windows.Forms.RadioButton();
            this.mDisplayDYKUntilClosedRadioBtn = new System.Windows.Forms.RadioButton();
            this.mDidYouKnowPanel = new System.Windows.Forms.Panel();
            this.mTimeAndOpacityPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.mTransparencyTrackBar)).BeginInit();
            this.mDidYouKnowPanel.SuspendLayout();
            this.mTimeAndOpacityPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mEnableBalloonCheckBox
            // 
            resources.ApplyResources(this.mEnableBalloonCheckBox, "mEnableBalloonCheckBox");
            this.mEnableBalloonCheckBox.Name = "mEnableBalloonCheckBox";
            this.mEnableBalloonCheckBox.CheckedChanged += new System.EventHandler(this.EnableBalloonChecked);
            // 
            // mNewUpdatesCheckBox
            // 
            resources.ApplyResources(this.mNewUpdatesCheckBox, "mNewUpdatesCheckBox");
            this.mNewUpdatesCheckBox.Name = "mNewUpdatesCheckBox";
            // 
            // mProductSupportCheckBox
            // 
            resources.ApplyResources(this.mProductSupportCheckBox, "mProductSupportCheckBox");
            this.mProductSupportCheckBox.Name = "mProductSupportCheckBox";
            // 
            // mCADMgrChannelCheckBox
            // 
            resources.ApplyResources(this.mCADMgrChannelCheckBox, "mCADMgrChannelCheckBox");
            this.mCADMgrChannelCheckBox.Name = "mCADMgrChannelCheckBox";
            // 
            // mRSSFeedsCheckBox
            // 
            resources.ApplyResources(this.mRSSFeedsCheckBox, "mRSSFeedsCheckBox");
            this.mRSSFeedsCheckBox.Name = "mRSSFeedsCheckBox";
            // 
            // mDidYouKnowMessageCheckBox
            // 
            resources.ApplyResources(this.mDidYouKnowMessageCheckBox, "mDidYouKnowMessageCheckBox");
            this.mDidYouKnowMessageCheckBox.Name = "mDidYouKnowMessageCheckBox";
            this.mDidYouKnowMessageCheckBox.CheckedChanged += new System.EventHandler(this.EnableDidYouKnowMessageChanged);
            // 
            // mBalloonSecondsTextBox
            // 
            resources.ApplyResources(this.mBalloonSecondsTextBox, "mBalloonSecondsTextBox");
            this.mBalloonSecondsTextBox.Name = "mBalloonSecondsTextBox";
            this.mBalloonSecondsTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            // 
            // mBalloonTransparencyTextBox
            // 
            resources.ApplyResources(this.mBalloonTransparencyTextBox, "mBalloonTransparencyTextBox");
            this.mBalloonTransparencyTextBox.Name = "mBalloonTransparencyTextBox";
            this.mBalloonTransparencyTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.TextBox_Validating);
            // 
            // mBalloonSecondsLabel
            // 
            resources.ApplyResources(this.mBalloonSecondsLabel, "mBalloonSecondsLabel");
            this.mBalloonSecondsLabel.Name = "mBalloonSecondsLabel";
            // 
            // mBalloonTransparencyLabel
            // 
            resources.ApplyResources(this.mBalloonTransparencyLabel, "mBalloonTransparencyLabel");
            this.mBalloonTransparencyLabel.Name = "mBalloonTransparencyLabel";
            // 
            // mTransparencyTrackBar
            // 
            resources.ApplyResources(this.mTransparencyTrackBar, "mTransparencyTrackBar");
            this.mTransparencyTrackBar.Maximum = 80;
            this.mTransparencyTrackBar.Name = "mTransparencyTrackBar";
            this.mTransparencyTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.mTransparencyTrackBar.Scroll += new System.EventHandler(this.TransparencyScroll);
            // 
            // mSolidLabel
            // 
            resources.ApplyResources(this.mSolidLabel, "mSolidLabel");
            this.mSolidLabel.Name = "mSolidLabel";
            // 
            // mClearLabel
            // 
            resources.ApplyResources(this.mClearLabel, "mClearLabel");
            this.mClearLabel.Name = "mClearLabel";
            // 
            // mUseBalloonTimeForDYKRadioBtn
            // 
            resources.ApplyResources(this.mUseBalloonTimeForDYKRadioBtn, "mUseBalloonTimeForDYKRadioBtn");
            this.mUseBalloonTimeForDYKRadioBtn.Checked = true;
            this.mUseBalloonTimeForDYKRadioBtn.Name = "mUseBalloonTimeForDYKRadioBtn";
            this.mUseBalloonTimeForDYKRadioBtn.TabStop = true;
            this.mUseBalloonTimeForDYKRadioBtn.UseVisualStyleBackColor = true;
            // 
            // mDisplayDYKUntilClosedRadioBtn
            // 
            resources.ApplyResources(this.mDisplayDYKUntilClosedRadioBtn, "mDisplayDYKUntilClosedRadioBtn");
            this.mDisplayDYKUntilClosedRadioBtn.Name = "mDisplayDYKUntilClosedRadioBtn";
            this.mDisplayDYKUntilClosedRadioBtn.UseVisualStyleBackColor = true;
            // 
            // mDidYouKnowPanel
            // 
            resources.ApplyResources(this.mDidYouKnowPanel, "mDidYouKnowPanel");
            this.mDidYouKnowPanel.Controls.Add(this.mDidYouKnowMessageCheckBox);
            this.mDidYouKnowPanel.Controls.Add(this.mDisplayDYKUntilClosedRadioBtn);
            this.mDidYouKnowPanel.Controls.Add(this.mUseBalloonTimeForDYKRadioBtn);
            this.mDidYouKnowPanel.Name = "mDidYouKnowPanel";
            // 
            // mTimeAndOpacityPanel
            // 
            resources.ApplyResources(this.mTimeAndOpacityPanel, "mTimeAndOpacityPanel");
            this.mTimeAndOpacityPanel.Controls.Add(this.mBalloonSecondsTextBox);
            this.mTimeAndOpacityPanel.Controls.Add(this.mBalloonTransparencyTextBox);
            this.mTimeAndOpacityPanel.Controls.Add(this.mBalloonSecondsLabel);
            this.mTimeAndOpacityPanel.Controls.Add(this.mBalloonTransparencyLabel);
            this.mTimeAndOpacityPanel.Controls.Add(this.mTransparencyTrackBar);
            this.mTimeAndOpacityPanel.Controls.Add(this.mSolidLabel);
            this.mTimeAndOpacityPanel.Controls.Add(this.mClearLabel);
            this.mTimeAndOpacityPanel.Name = "mTimeAndOpacityPanel";
            // 
            // BalloonPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mTimeAndOpacityPanel);
            this.Controls.Add(this.mDidYouKnowPanel);
            this.Controls.Add(this.mNewUpdatesCheckBox);
            this.Controls.Add(this.mProductSupportCheckBox);
            this.Controls.Add(this.mCADMgrChannelCheckBox);
            this.Controls.Add(this.mRSSFeedsCheckBox);
            this.Controls.Add(this.mEnableBalloonCheckBox);
            this.Name = "BalloonPanel";
            ((System.ComponentModel.ISupportInitialize)(this.mTransparencyTrackBar)).EndInit();
            this.mDidYouKnowPanel.ResumeLayout(false);
            this.mDidYouKnowPanel.PerformLayout();
            this.mTimeAndOpacityPanel.ResumeLayout(false);
            this.mTimeAndOpacityPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            mInitialized = true;
        }

        /// <summary>
        /// Validate the balloon seconds textbox.
        /// Sender must be a text box.
        /// </summary>
        private void ValidateSecond(object sender, EventArgs e)
        {
            // Skips validation when the sender is not a control or is disabled.
            if (!(sender is System.Windows.Forms.Control) || !((System.Windows.Forms.Control)sender).Enabled)
                return;

            int seconds;
            try
            {
                // Unparsable text resets the box to "2" and stops. Parsed values are clamped to
                // 1..10 in the text only; for example "0" becomes "1" and "25" becomes "10".
                seconds = Convert.ToInt32(mBalloonSecondsTextBox.Text);
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
                mBalloonSecondsTextBox.Text = "2";
                return;
            }

            if (seconds <= 0)
                mBalloonSecondsTextBox.Text = "1";

            if (seconds > 10)
                mBalloonSecondsTextBox.Text = "10";
        }

        /// <summary>
        /// Validate the balloon transparency textbox.
        /// Sender must be a text box.
        /// </summary>
        private void ValidateTransparency(object sender, EventArgs e)
        {
            if (!(sender is System.Windows.Forms.Control) || !((System.Windows.Forms.Control)sender).Enabled)
                return;

            // Starts at 20 so that a failed parse still flows through the clamp and puts the track
            // bar at 20, matching the reset text.
            int transparency = 20;
            try
            {
                transparency = Convert.ToInt32(mBalloonTransparencyTextBox.Text);
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
                mBalloonTransparencyTextBox.Text = "20";
            }

            // Clamps to the track bar range 0..80 in both the local value and the text. For
            // example, "95" becomes 80 and "-5" becomes 0.
            if (transparency <= 0)
            {
                transparency = 0;
                mBalloonTransparencyTextBox.Text = "0";
            }

            if (transparency > 80)
            {
                transparency = 80;
                mBalloonTransparencyTextBox.Text = "80";
            }

            // The value is set only after clamping, so it always lies within the track bar's
            // Minimum..Maximum.
            mTransparencyTrackBar.Value = transparency;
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
            // Routes to the matching validator by reference. Any other text box is ignored.
            if (tb == mBalloonTransparencyTextBox)
                ValidateTransparency(tb, null);
            else if (tb == mBalloonSecondsTextBox)
                ValidateSecond(tb, null);
        }
        #endregion

        #region Protected Methods

        private void TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Forwards Validating for both numeric boxes. e.Cancel is never set, so focus can
            // always leave a box after it has been corrected.
            if (sender is System.Windows.Forms.TextBox) 
                ValidateTextBox(sender as System.Windows.Forms.TextBox);
        }
        #endregion
    }
}
