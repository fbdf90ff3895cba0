/*
 * A modal dialog that asks for an RSS feed location and checks it before accepting. Clicking Add
 * reads the text box, asks an RssSource to validate the feed, and on success closes with OK so the
 * caller can read RSSLocation, RSSName and RSSDescription. On failure a task dialog names the
 * location and the dialog stays open. The Add button is enabled only while the text box holds
 * text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// A dialog that helps the user add a RSS feed.
    /// </summary>
    internal partial class AddRSSSubscriptionDlg : Form
    {
        private string mLocation = "";
        private string mName = "";
        private string mDescription = "";

        public AddRSSSubscriptionDlg()
        {
            InitializeComponent();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            Autodesk.Internal.InfoCenter.PaletteMgr.InvokeHelp(null, "SpecifyInfoCenterSettings");
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            mLocation = txtRssLocation.Text;
            // The current mName is passed as the feed name, then ValidateFeed's out parameters
            // overwrite mName and mDescription whether it returns true or false.
            RssSource source = new RssSource(mName, mLocation);
            if (source.ValidateFeed(out mName, out mDescription))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                //If we could not load it..
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("RssFeedURL", mLocation);
                // The RssFeedURL entry hands the failed location to the task dialog; nothing
                // closes, so the user can correct the text and try again.
                Autodesk.InfoCenter.TaskDialogs.ShowTaskDialog("InfoCenter.RSSFeedNotFound", dict, this.Handle);
            }
        }
        
        public string RSSLocation
        {
            get { return mLocation; }
            set { mLocation = value; }
        }

        public string RSSName
        {
            get { return mName; }
            set { mName = value; }
        }

        public string RSSDescription
        {
            get { return mDescription; }
            set { mDescription = value; }
        }



        private void txtRssLocation_TextChanged(object sender, EventArgs e)
        {
            // An empty box disables Add, so btnAdd_Click never runs with an empty location through
            // the button.
            if (txtRssLocation.Text != null && txtRssLocation.Text != "")
            {
                btnAdd.Enabled = true;
            }
            else
            {
                btnAdd.Enabled = false;
            }
        }
    }
}
