using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.InfoCenter;
using Autodesk.Internal.InfoCenter;
using System.IO;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Adds a location to be searched and takes care of browsing for and validating the location.
    /// </summary>
    internal partial class AddSearchLocationDlg : Form
    {
        public string mLocation = "";
        public AddSearchLocationDlg()
        {
            InitializeComponent();
            mBrowseDlg.Filter = LocalResources.GetString("STR_FILE_FILTER");
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            mLocation = txtLocation.Text;
            if (File.Exists(mLocation))
            {
                DialogResult = DialogResult.Yes;
                FileInfo info = new FileInfo(mLocation);
                if (info == null || ((info != null) && (info.Length >= 5242880L)))
                {
                    int result = Autodesk.InfoCenter.TaskDialogs.ShowTaskDialog("InfoCenter.SearchIndex", null, this.Handle);
                    if (result != 1001)
                        DialogResult = DialogResult.No;
                    Close();
                    return;
                }
            }
            else
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("FileName", mLocation);
                Autodesk.InfoCenter.TaskDialogs.ShowTaskDialog("InfoCenter.CanNotFindFile", dict, this.Handle);
            }
        }

        /// <summary>
        /// Returns an array of location names. If more than one file was selected, an array 
        /// containing each selected file is returned. If a single file was selected, the file
        /// is returned as the only file in an array.
        /// </summary>
        internal string[] LocationNames
        {
            get
            {
                if (mBrowseDlg != null && mBrowseDlg.FileNames.Length > 0 && txtLocation.Text == mBrowseDlg.FileName)
                {
                    return mBrowseDlg.FileNames;
                }
                else if(!String.IsNullOrEmpty(txtLocation.Text))
                {
                    return new string[] { txtLocation.Text };
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// brings up help window from corresponding location
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            Autodesk.Internal.InfoCenter.PaletteMgr.InvokeHelp(null, "SpecifyInfoCenterSettings");
        }

        /// <summary>
        /// Brings up a browse for file dialog box.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (txtLocation.Text != String.Empty)
            {
                //Set the path and file name if possible..
                if (File.Exists(txtLocation.Text) || Directory.Exists(txtLocation.Text))
                {
                    mBrowseDlg.InitialDirectory = txtLocation.Text;
                }
            }
            if (mBrowseDlg.ShowDialog() == DialogResult.OK)
            {
                txtLocation.Text = mBrowseDlg.FileName;
            }
        }

        private void txtLocation_TextChanged(object sender, EventArgs e)
        {
            if (txtLocation.Text != null && txtLocation.Text != String.Empty)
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
