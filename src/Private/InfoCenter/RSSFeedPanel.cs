/*
 * Lists RSS subscriptions in a grid and lets the user add, remove, check and uncheck them, then
 * copies the user's rows back into an RSSPanelConfiguration. Each row's Tag records where it came
 * from: CADMgr rows are gray, italic and read-only, and the user can't remove them;
 * settings-dialog rows are editable. ConfigControl rebuilds the grid from the configuration, and
 * SaveToConfiguration writes the settings-dialog rows back. While the grid changes,
 * ChangeSelectedRSS keeps the Remove button and the Remove menu item in step with the selection
 * and with EnableCustomRssFeeds. Editing, adding, removing or bulk checking sets the
 * palette-update flag inherited from SettingsPanel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.InfoCenter;
using Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;

namespace Autodesk.Private.InfoCenter
{
    internal class RSSFeedPanel : SettingsPanel
    {
        private static readonly string    SubscriptionNameColumnHeader = LocalResources.GetString("STR_SUBSCRIPTION_NAME");
        private static readonly string    LastTimeColumnHeader = LocalResources.GetString("STR_LAST_UPDATE_TIME");

        /// <summary>
        /// Each index must match the order of the columns passed to Columns.AddRange in
        /// InitializeComponent: checkbox, name, time, description, result count, URL.
        /// </summary>
        private static readonly int GvColumnCheckBoxIdx = 0;
        private static readonly int GvColumnNameIdx = 1;
        private static readonly int GvColumnTimeIdx = 2;
        private static readonly int GvColumnDescriptionIdx = 3;
        private static readonly int GvColumnDisplayNumIdx = 4;
        private static readonly int GvColumnUrlIdx = 5;
 
        /// <summary>
        /// When this is null, ConfigControl disables the add and remove controls and
        /// ChangeSelectedRSS returns without changing anything.
        /// </summary>
        private RSSPanelConfiguration   mConfiguration = null;

        private Label                   mRSSSubscriptionLabel;
        private Button                  mNewButton;
        private Button                  mRemoveButton;
        private ICDataGridView          mRSSSubscriptionGridView;
        private DataGridViewCheckBoxColumn mBlankHeader;
        private DataGridViewTextBoxColumn mSubscriptionHeader;
        private DataGridViewTextBoxColumn mUpdateTimeHeader;
        private DataGridViewTextBoxColumn mDescriptionHeader;
        private DataGridViewTextBoxColumn mNumberOfResultsHeader;
        private DataGridViewTextBoxColumn mUrlHeader;
        private ContextMenu mContextMenu;
        private System.ComponentModel.IContainer mComponents;

        private ControlToolTip mTooltip;
        /// <summary>
        /// Leaves mConfiguration null and does not call Init.
        /// </summary>
        public RSSFeedPanel()
        {
        }

        public RSSFeedPanel(RSSPanelConfiguration config)
        {
            mConfiguration = config;
            Init();
        }

        /// <summary>
        /// The SelectionChanged handler is detached first so that adding rows doesn't run
        /// ChangeSelectedRSS once per row. It is attached again only at the end, after one explicit
        /// call. When EnableRSS is false, the existing rows are left in place and only the buttons
        /// are disabled.
        /// </summary>
        public override void ConfigControl()
        {
            mRSSSubscriptionGridView.SelectionChanged -= new EventHandler(ChangeSelectedRSS);

            bool customRssFeedsEnabled = false;

            if (mConfiguration != null && mConfiguration.EnableRSS) 
            {
                customRssFeedsEnabled = mConfiguration.EnableCustomRssFeeds;
                mRSSSubscriptionGridView.Rows.Clear();
                if (mConfiguration.CADMgrRSSUnitCollection != null)
                {
                    ConfigurationUnitCollection  cadMgrUnitCollection = mConfiguration.CADMgrRSSUnitCollection;

                    for(int i=0; i < cadMgrUnitCollection.Count; i++)
                    {
                        ConfigurationUnit subscriptionConfig = cadMgrUnitCollection[i];
                        // Units that are null or have an empty name are skipped, so the grid can
                        // have fewer rows than the collection.
                        if( subscriptionConfig != null && subscriptionConfig.Name != "")
                        {
                            DataGridViewRow row = new DataGridViewRow();
                            // Rows.Add(1) appends one row and returns its index, and that index is
                            // used to fetch the live row for filling.
                            int rowIndex = mRSSSubscriptionGridView.Rows.Add(1);
                            row = mRSSSubscriptionGridView.Rows[rowIndex];
                            row.Resizable = DataGridViewTriState.False;
                            row.DefaultCellStyle.ForeColor = Color.Gray;
                            row.DefaultCellStyle.Font = new Font(row.InheritedStyle.Font, FontStyle.Italic);
                            // SaveToConfiguration, ChangeSelectedRSS and RemoveRSS compare this
                            // Tag to decide whether a row may be saved or removed.
                            row.Tag = SettingsPanel.FromCADMgrName;
                            row.Cells[GvColumnCheckBoxIdx].Value = subscriptionConfig.Checked;
                            row.Cells[GvColumnNameIdx].Value = subscriptionConfig.Name;
                            row.Cells[GvColumnTimeIdx].Value = subscriptionConfig.TimeStamp;
                            row.Cells[GvColumnDescriptionIdx].Value = subscriptionConfig.Description;
                            // Typing the cell as int makes edited text parse to an int, which the
                            // (int) cast in SaveToConfiguration depends on.
                            row.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
                            row.Cells[GvColumnDisplayNumIdx].Value = subscriptionConfig.DisplayNum;
                            row.Cells[GvColumnUrlIdx].Value = subscriptionConfig.Url;
                            row.ReadOnly = true;
                        
                        }
                    }
      
                    
                }

                if (mConfiguration.RSSUnitCollection != null)
                {
                    ConfigurationUnitCollection feedConfigCollection = mConfiguration.RSSUnitCollection;
                    for(int i=0; i < feedConfigCollection.Count; i++)
                    {
                        ConfigurationUnit feedConfig = feedConfigCollection[i];
                        if( feedConfig != null && feedConfig.Name != "")
                        {
                            DataGridViewRow row = new DataGridViewRow();
                            int rowIndex = mRSSSubscriptionGridView.Rows.Add(1);
                            row = mRSSSubscriptionGridView.Rows[rowIndex];
                            row.Resizable = DataGridViewTriState.False;
                            row.Tag = SettingsPanel.FromSettingsDlgName;
                            row.Cells[GvColumnCheckBoxIdx].Value = feedConfig.Checked;
                            row.Cells[GvColumnNameIdx].Value = feedConfig.Name;
                            row.Cells[GvColumnTimeIdx].Value = feedConfig.TimeStamp;
                            row.Cells[GvColumnDescriptionIdx].Value = feedConfig.Description;
                            row.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
                            row.Cells[GvColumnDisplayNumIdx].Value = feedConfig.DisplayNum;
                            row.Cells[GvColumnUrlIdx].Value = feedConfig.Url;
                            // Only the URL and time cells are locked, so the checkbox, name and
                            // result count stay editable for user rows.
                            row.Cells[GvColumnUrlIdx].ReadOnly = true;
                            row.Cells[GvColumnTimeIdx].ReadOnly = true;
                        
                        }
                    }
                }

            }

            // Menu item 0 is Add and item 1 is Remove, following the order in which
            // InitializeComponent adds them.
            if (!customRssFeedsEnabled)
            {
                // Policy is set
                mNewButton.Enabled = false;
                mRemoveButton.Enabled = false;
                mContextMenu.MenuItems[0].Enabled = false;
                mContextMenu.MenuItems[1].Enabled = false;
            }
            else
            {
                // Policy not set - restore default behavior
                mNewButton.Enabled = true;
                mRemoveButton.Enabled = true;
                mContextMenu.MenuItems[0].Enabled = true;
                // Remove starts disabled even when the policy allows it, because ChangeSelectedRSS
                // just below enables it only if the selection holds a removable row.
                mContextMenu.MenuItems[1].Enabled = false;
            }

            ChangeSelectedRSS(this, null);

            // A reload from the configuration is not a user change, so no palette update is
            // pending afterwards.
            mNeedToUpdatePalette = false;

            mRSSSubscriptionGridView.SelectionChanged += new EventHandler(ChangeSelectedRSS);
        }

        /// <summary>
        /// Runs only when custom feeds are enabled and the grid has rows; otherwise the update flag
        /// is left as it was. Settings-dialog rows are matched to configuration units by URL. For a
        /// matched unit, the name, checked state and result count are overwritten. For an unmatched
        /// row, a new unit is appended with the current time as its timestamp. CADMgr rows are
        /// never written back.
        /// </summary>
        public override void SaveToConfiguration()
        {
            if( mConfiguration != null && mConfiguration.EnableCustomRssFeeds)
            {
                ConfigurationUnitCollection feedConfigCollection = mConfiguration.RSSUnitCollection;
                if (mRSSSubscriptionGridView.Rows.Count == 0)
                    return;
                foreach (DataGridViewRow row in mRSSSubscriptionGridView.Rows)
                {
                    if(row.Tag.ToString() == SettingsPanel.FromSettingsDlgName)
                    {
                        // The collection is indexed by URL here, and a null result sends the row
                        // to the add branch below.
                        ConfigurationUnit ExistConfig = feedConfigCollection[row.Cells[GvColumnUrlIdx].Value.ToString()];
                        if(ExistConfig != null)
                        {
                            ExistConfig.Name = row.Cells[GvColumnNameIdx].Value.ToString();
                            ExistConfig.Checked = (bool)row.Cells[GvColumnCheckBoxIdx].Value;
                            ExistConfig.DisplayNum = (int)row.Cells[GvColumnDisplayNumIdx].Value;
                        }
                    
                        else
                        {
                            // A row added through NewRSS has no description, so its name is used
                            // as the description.
                            if (row.Cells[GvColumnDescriptionIdx].Value == null) 
                                row.Cells[GvColumnDescriptionIdx].Value = row.Cells[GvColumnNameIdx].Value ;
                            feedConfigCollection.Add(new ConfigurationUnit("test", row.Cells[GvColumnNameIdx].Value.ToString(), LocalResources.GetString("STR_RSS_FEEDS"), row.Cells[GvColumnUrlIdx].Value.ToString(), row.Cells[GvColumnDescriptionIdx].Value.ToString(), DateTime.Now.ToString(), Convert.ToInt32(row.Cells[GvColumnDisplayNumIdx].Value), (bool)row.Cells[GvColumnCheckBoxIdx].Value ));
  
                        }
                    }
                }
                
                IsNeedToUpdatePalette = true ;
            }
 
        }

        /// <summary>
        /// A right click shows the context menu at the mouse position. If a cell is open in an
        /// editor, the menu is not shown and the editor keeps the click. EndEdit commits any
        /// pending edit before the menu appears.
        /// </summary>
        private void mRSSSubscriptionGridView_MouseUp ( object sender, MouseEventArgs e )
        {
            if ( e.Button == MouseButtons.Right && mContextMenu.MenuItems.Count > 0 )
			{
                if (mRSSSubscriptionGridView.IsCurrentCellInEditMode && mRSSSubscriptionGridView.EditingControl != null)
                    return;

                mRSSSubscriptionGridView.EndEdit();
    	        mRSSSubscriptionGridView.ContextMenu.Show(mRSSSubscriptionGridView, new Point(e.X,e.Y),LeftRightAlignment.Right);
			}
        }

        /// <summary>
        /// With one selected row, Remove is enabled only for a settings-dialog row, and only when
        /// the policy allows custom feeds. With several rows, Remove is enabled per the policy
        /// unless every selected row is from CADMgr. For example, one CADMgr row plus one user row
        /// gives isFromCadMgr = true &amp;&amp; false = false, so Remove follows the policy. With
        /// no selection, Remove is disabled.
        /// </summary>
        private void ChangeSelectedRSS(object sender, EventArgs e)
        {
            if (mConfiguration == null)
                return;

            if(mRSSSubscriptionGridView.SelectedRows.Count == 1)
            {
                DataGridViewRow row = new DataGridViewRow();
                row = mRSSSubscriptionGridView.SelectedRows[0];
                row.Resizable = DataGridViewTriState.False;
                if (row.Tag.ToString() == SettingsPanel.FromCADMgrName)
                {
                    mRemoveButton.Enabled = false;
                    mContextMenu.MenuItems[1].Enabled = false;
                }

                if (row.Tag.ToString() == SettingsPanel.FromSettingsDlgName)
                {
                    mRemoveButton.Enabled = mConfiguration.EnableCustomRssFeeds;
                    mContextMenu.MenuItems[1].Enabled = mConfiguration.EnableCustomRssFeeds;
                }
                
            }
            else
            {
   
                if (mRSSSubscriptionGridView.SelectedRows.Count > 1)
                {
                    // Starts true and ANDs in each row, so it stays true only if all selected rows
                    // are CADMgr rows.
                    bool isFromCadMgr = true;
                    foreach (DataGridViewRow selectedRow in mRSSSubscriptionGridView.SelectedRows)
                    {
                        isFromCadMgr &= selectedRow.Tag.ToString() == SettingsPanel.FromCADMgrName;
                    }

                    mRemoveButton.Enabled = mConfiguration.EnableCustomRssFeeds;
                    mContextMenu.MenuItems[1].Enabled = mConfiguration.EnableCustomRssFeeds;
                    if (isFromCadMgr)
                    {
                        mRemoveButton.Enabled = false;
                        mContextMenu.MenuItems[1].Enabled = false;
                    }
                }
                else
                {
                    mRemoveButton.Enabled = false;
                    mContextMenu.MenuItems[1].Enabled = false;
                }

            }

            // Repaints the button at once so the new enabled state shows without waiting for the
            // next paint.
            mRemoveButton.Refresh();
        }
        protected override void Dispose( bool disposing )
        {
            if (disposing && mComponents != null )
            {
                mComponents.Dispose();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the grid, the buttons and the context menu. The menu order Add, Remove,
        /// separator, Select All, Deselect All fixes the item indices 0 and 1 used elsewhere. The
        /// description column is added but hidden, so its values travel with the row without being
        /// shown.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.mComponents = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RSSFeedPanel));
            this.mRSSSubscriptionGridView = new ICDataGridView();
            this.mBlankHeader = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.mSubscriptionHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mUpdateTimeHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mDescriptionHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mNumberOfResultsHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mUrlHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mRSSSubscriptionLabel = new System.Windows.Forms.Label();
            this.mNewButton = new System.Windows.Forms.Button();
            this.mRemoveButton = new System.Windows.Forms.Button();
            this.mTooltip = new ControlToolTip();

            this.mNewButton.FlatAppearance.BorderSize = 0;
            this.mNewButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.mNewButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.mNewButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
                     
            this.mNewButton.Click += new System.EventHandler(NewRSS);
            this.mRemoveButton.FlatAppearance.BorderSize = 0;
            this.mRemoveButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.mRemoveButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.mRemoveButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;

            this.mRemoveButton.Click += new System.EventHandler(RemoveRSS);
            this.SuspendLayout();
 
            //the container of the menu item list
            MenuItem subItem = new MenuItem();
            MenuItem remSubItem = new MenuItem();
            MenuItem selAllItem = new MenuItem();
            MenuItem deselAllItem = new MenuItem();
            mContextMenu = new ContextMenu();
            subItem.Text = LocalResources.GetString("STR_ADD") + "...";
            subItem.Click += new EventHandler(NewRSS);
            mContextMenu.MenuItems.Add(subItem);
            remSubItem.Text = LocalResources.GetString("STR_REMOVE");
            remSubItem.Click += new EventHandler(RemoveRSS);
            mContextMenu.MenuItems.Add(remSubItem);
            mContextMenu.MenuItems.Add("-");
            selAllItem.Text = LocalResources.GetString("STR_SEL_ALL");
            selAllItem.Click += new EventHandler(SelectAll);
            mContextMenu.MenuItems.Add(selAllItem);
            deselAllItem.Text = LocalResources.GetString("STR_DESEL_ALL");
            deselAllItem.Click += new EventHandler(DeSelectAll);
            mContextMenu.MenuItems.Add(deselAllItem);
            // 
            // mRSSSubscriptionGridView
            // 
            this.mRSSSubscriptionGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.mBlankHeader,
            this.mSubscriptionHeader,
            this.mUpdateTimeHeader,
            this.mDescriptionHeader,
            this.mNumberOfResultsHeader,
            this.mUrlHeader});
            mDescriptionHeader.Visible = false;
            resources.ApplyResources(this.mRSSSubscriptionGridView, "mRSSSubscriptionListView");
            this.mRSSSubscriptionGridView.Name = "mRSSSubscriptionListView";
            this.mRSSSubscriptionGridView.SelectionChanged += new EventHandler(ChangeSelectedRSS);
            this.mRSSSubscriptionGridView.MouseUp += new MouseEventHandler(mRSSSubscriptionGridView_MouseUp);
            this.mRSSSubscriptionGridView.ContextMenu = mContextMenu;
            this.mRSSSubscriptionGridView.CellValidating += new DataGridViewCellValidatingEventHandler(mRSSSubscriptionGridView_CellValidating);
            this.mRSSSubscriptionGridView.KeyDown += new KeyEventHandler(mRSSSubscriptionGridView_KeyDown);

            resources.ApplyResources(this.mSubscriptionHeader, "mSubscriptionHeader");
            resources.ApplyResources(this.mBlankHeader, "mBlankHeader");

            resources.ApplyResources(this.mNumberOfResultsHeader, "mNumberOfResultsHeader");
            resources.ApplyResources(this.mUpdateTimeHeader, "mUpdateTimeHeader");
            resources.ApplyResources(this.mRSSSubscriptionLabel, "mRSSSubscriptionLabel");
            resources.ApplyResources(this.mUrlHeader, "mUrlHeader");

            this.mRSSSubscriptionLabel.Name = "mRSSSubscriptionLabel";
            this.mBlankHeader.Width = 5;
            this.mBlankHeader.Resizable = DataGridViewTriState.False;

            Icon icon = null;

            this.mNewButton.BackColor = this.BackColor;
            resources.ApplyResources(this.mNewButton, "mNewButton");
            icon = LocalResources.GetObject("IC_new_rss") as Icon;
            if (icon != null)
                mNewButton.Image = icon.ToBitmap();

            
            this.mNewButton.Name = "mNewButton";
            this.mNewButton.UseVisualStyleBackColor = false;


            this.mRemoveButton.BackColor = this.BackColor;
            resources.ApplyResources(this.mRemoveButton, "mRemoveButton");
            icon = LocalResources.GetObject("IC_remove_rss") as Icon;
            if (icon != null)
                mRemoveButton.Image = icon.ToBitmap();
            this.mRemoveButton.Name = "mRemoveButton";
            this.mRemoveButton.UseVisualStyleBackColor = false;

            mTooltip.SetToolTip(mNewButton, LocalResources.GetString("STR_ADD_RSS_TIP"));
            mTooltip.SetToolTip(mRemoveButton, LocalResources.GetString("STR_REMOVE_RSS_TIP"));
            mTooltip.SetToolTipForChildItems(mRSSSubscriptionGridView);   
            // 
            // RSSFeedPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mRSSSubscriptionLabel);
            this.Controls.Add(this.mNewButton);
            this.Controls.Add(this.mRemoveButton);
            this.Controls.Add(this.mRSSSubscriptionGridView);       
            this.Name = "RSSFeedPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Delete removes the selected rows only when custom feeds are allowed. SuppressKeyPress
        /// stops the grid from also acting on the key.
        /// </summary>
        private void mRSSSubscriptionGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Delete && mConfiguration != null && mConfiguration.EnableCustomRssFeeds)
            {
                RemoveRSS();
                e.SuppressKeyPress = true ;
            }
        }

        /// <summary>
        /// The result count is held to the range 1..20. For example, typing 25 resets the cell to
        /// 20 and typing -3 resets it to 1. RefreshEdit then reloads the editor from the cell. An
        /// empty name cancels validation, so focus stays in the cell until a name is entered.
        /// </summary>
        private void mRSSSubscriptionGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if(e.ColumnIndex == GvColumnDisplayNumIdx)
            {
                int value;
                if (!int.TryParse(e.FormattedValue.ToString(),out value)  || value > 20 || value <= 0)
                {
                    if (value < 0)
                    {
                        mRSSSubscriptionGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 1;
                    }
                    if (value > 20)
                    {
                        mRSSSubscriptionGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 20;
                    }
                  
                    mRSSSubscriptionGridView.RefreshEdit();
                }
            }
            if ((e.ColumnIndex == GvColumnNameIdx) && (e.FormattedValue.ToString() == string.Empty))
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Checks every row, CADMgr rows included, and flags a palette update without writing to
        /// the configuration.
        /// </summary>
        private void SelectAll(Object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in mRSSSubscriptionGridView.Rows)
            {
                row.Cells[GvColumnCheckBoxIdx].Value = true;
            }
            
            IsNeedToUpdatePalette = true;
        }

        private void DeSelectAll(Object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in mRSSSubscriptionGridView.Rows)
            {
                row.Cells[GvColumnCheckBoxIdx].Value = false;
            }

            IsNeedToUpdatePalette = true;
        }

        /// <summary>
        /// Sends focus back to the grid after the button or menu action, so keyboard use such as
        /// Delete continues there.
        /// </summary>
        private void NewRSS(object sender, EventArgs e)
        {
            NewRSS();
            mRSSSubscriptionGridView.Focus();
        }

        private void RemoveRSS(object sender, EventArgs e)
    
        {
            RemoveRSS();
            mRSSSubscriptionGridView.Focus();
        }
        
        /// <summary>
        /// Opens the add dialog and, on OK, rejects a URL already present in any row. Otherwise it
        /// appends a checked settings-dialog row with 5 results and a current-culture "g"
        /// timestamp, for example a short date plus a short time. The row reaches the configuration
        /// only when SaveToConfiguration runs.
        /// </summary>
        public void NewRSS()
        {
            AddRSSSubscriptionDlg dlg = new AddRSSSubscriptionDlg();

            if (PaletteMgr.ShowDialog(this, dlg, true) == DialogResult.OK)
            {
                string subsciptionName = dlg.RSSName;
                string subscriptionLocation = dlg.RSSLocation;
                string timestamp = DateTime.Now.ToString("g",System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);

                if (isLocationAdded(subscriptionLocation))
                {
                    TaskDialogs.ShowTaskDialog("InfoCenter.RSSFeedExists", null, this.Handle);
                    return;
                }

                // Detached so that adding the row doesn't fire ChangeSelectedRSS before the row's
                // cells and Tag are set.
                mRSSSubscriptionGridView.SelectionChanged -= new EventHandler(ChangeSelectedRSS);

                DataGridViewRow row = new DataGridViewRow();
                int rowIndex = mRSSSubscriptionGridView.Rows.Add(1);
                row = mRSSSubscriptionGridView.Rows[rowIndex];
                row.Resizable = DataGridViewTriState.False;
                row.Tag = SettingsPanel.FromSettingsDlgName; 
                row.Cells[GvColumnCheckBoxIdx].Value = true ;
                row.Cells[GvColumnNameIdx].Value = subsciptionName;
                row.Cells[GvColumnUrlIdx].Value = subscriptionLocation;
                row.Cells[GvColumnDisplayNumIdx].Value = 5;
                row.Cells[GvColumnTimeIdx].Value = timestamp;
                string strTitle = LocalResources.GetString("STR_RSS_CONFIRMATION");
                string strMessage = LocalResources.GetString("STR_SUCCESS_ADD_RSS");

                System.Collections.Generic.Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("RssFeedName", subsciptionName);
                dictionary.Add("RssFeedURL", subscriptionLocation);
                TaskDialogs.ShowTaskDialog("InfoCenter.RSSFeedConfirmation", dictionary, this.Handle);

                mNeedToUpdatePalette = true;
 

                ChangeSelectedRSS(this, null);
                mRSSSubscriptionGridView.SelectionChanged += new EventHandler(ChangeSelectedRSS);

            }
        }
        bool isLocationAdded(string location)
        {
            for (int i = 0; i < mRSSSubscriptionGridView.RowCount; i++)
            {
                DataGridViewRow row = mRSSSubscriptionGridView.Rows[i];
                if (row.Cells[GvColumnUrlIdx].Value != null)
                    if (String.Compare(row.Cells[GvColumnUrlIdx].Value.ToString(), location, true) == 0)
                        return true;
             }
            return false;

        }
        /// <summary>
        /// Asks for confirmation first and returns false unless the answer is Yes. Selected rows
        /// are walked from the last to the first because removing a row shrinks SelectedRows.
        /// CADMgr rows are skipped. Each removed row is also removed from RSSUnitCollection by its
        /// name, and the row object is still readable after it leaves the grid.
        /// </summary>
        public  bool RemoveRSS()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("InfoCenterListItems",  InfoCenterSettingsDlg.PanelRSSFeedsName);
            if (TaskDialogs.ShowTaskDialog("InfoCenter.RemoveListItem", dictionary, this.Handle) != (int)Autodesk.Windows.TaskDialogResult.Yes)
                    return false;
          
            for (int i = mRSSSubscriptionGridView.SelectedRows.Count-1 ; i >= 0; i--)
            {
                DataGridViewRow row = mRSSSubscriptionGridView.SelectedRows[i];
                if(row.Tag.ToString() != SettingsPanel.FromCADMgrName)
                {
                    mRSSSubscriptionGridView.Rows.Remove(row);
                    mConfiguration.RSSUnitCollection.Remove(row.Cells[GvColumnNameIdx].Value.ToString());  
                    mNeedToUpdatePalette = true;
                }
            }
            return true;
        }
        protected override void OnLoad(EventArgs e)
        {
            // Sizes the columns to fit their header text once the panel loads.
            mRSSSubscriptionGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);  

            base.OnLoad(e);
        }
 
        /// <summary>
        /// True only when both Add and Remove are enabled, so having no removable selection makes
        /// it false.
        /// </summary>
        public bool IsButtonEnabled
        {
            get 
            {
                return (mNewButton.Enabled && mRemoveButton.Enabled);
            }
        }
    }
}
