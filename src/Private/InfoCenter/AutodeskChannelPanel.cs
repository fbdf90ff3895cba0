/*
 * A settings panel that lists communication-center channels in a grid with a checkbox, name,
 * description, result count and a hidden URL column. The two-argument constructor stores the
 * configuration and source, then Init builds the controls and calls ConfigControl, which fills the
 * rows from the source's channel list. SaveToConfiguration reads the grid back in row order into
 * channel units and passes them to the source's SignUpChannels. A right-click menu selects or
 * deselects every channel and marks the palette for update, and validation limits the result count
 * to 1 through 20.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Autodesk.Internal.Windows;
using System.Resources;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    internal class AutodeskChannelPanel : SettingsPanel
    {
        private Autodesk.Internal.InfoCenter.AutodeskChannelPanelConfiguration mConfiguration;

        private static readonly string NameColumnHeader = Autodesk.InfoCenter.LocalResources.GetString("STR_NAME");
        private static readonly string DescriptionColumnHeader = Autodesk.InfoCenter.LocalResources.GetString("STR_DESCRIPTION");
        public static readonly string RSSFeedsName = Autodesk.InfoCenter.LocalResources.GetString("STR_RSS_FEEDS");
        private Label mSelectedChannelLabel;
        private ICDataGridView mChannelGridView;
        private DataGridViewCheckBoxColumn mBlankHeader;
        private DataGridViewTextBoxColumn mNameHeader;
        private DataGridViewTextBoxColumn mDescriptionHeader;
        private DataGridViewTextBoxColumn mUrlHeader;
        private DataGridViewTextBoxColumn mNumberOfResultsHeader;
        private CommCntrSource mCommCntrSource;
        /// <summary>
        /// These column indices must match the order of the columns in the AddRange call in
        /// InitializeComponent: checkbox, name, description, result count, URL.
        /// </summary>
        private static readonly int GvColumnCheckBoxIdx = 0;
        private static readonly int GvColumnGropuIdx = 1;
        private static readonly int GvColumnDescriptionIdx = 2;
        private static readonly int GvColumnDisplayNumIdx = 3;
        private static readonly int GvColumnUrlIdx = 4;

        private IContainer mComponents;
        private ControlToolTip mTooltip;
        
        public ContextMenu mContextMenu;

        /// <summary>
        /// This constructor does not call Init, so it builds no controls or rows.
        /// </summary>
        public AutodeskChannelPanel()
        {
        }

        public AutodeskChannelPanel(Autodesk.Internal.InfoCenter.AutodeskChannelPanelConfiguration configuration, CommCntrSource ccSrc)
        {
            mConfiguration = configuration;
            mCommCntrSource = ccSrc;

            Init();
        }

        public override void ConfigControl()
        {
            // since this is called by constructor --> initialize(), so we check
            // those member varibles before we use them
            ConfigurationUnitCollection tmpUnitColl;
            if (mConfiguration != null && mCommCntrSource != null && mCommCntrSource.GetChannels(out tmpUnitColl))
            {
                mChannelGridView.Rows.Clear();
                
                foreach (Autodesk.Internal.InfoCenter.ConfigurationUnit config in tmpUnitColl)
                {
                    // this data gridview model does not support a group of col name. Remove
                    // the group tag and don't show it
                    if (config != null && config.Group != "")
                    {
                        // The new row object is replaced at once by the row that Rows.Add created,
                        // so only the row that is actually in the grid is filled.
                        DataGridViewRow tmpRow = new DataGridViewRow();
                        int rIdx = mChannelGridView.Rows.Add();
                        tmpRow = mChannelGridView.Rows[rIdx];
                        tmpRow.Resizable = DataGridViewTriState.False;

                        tmpRow.Cells[GvColumnCheckBoxIdx].Value = config.Checked;
                        tmpRow.Cells[GvColumnGropuIdx].Value = config.Group;
                        tmpRow.Cells[GvColumnDescriptionIdx].Value = config.Description;
                        tmpRow.Cells[GvColumnUrlIdx].Value = config.Url;

                        // Cell Default Value to int
                        tmpRow.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
                        // ValueType is set to int before the value is assigned, which
                        // SaveToConfiguration relies on when it casts the cell value to int.
                        tmpRow.Cells[GvColumnDisplayNumIdx].Value = config.DisplayNum;

                        // if we don't set them to readonly, we can see
                        // the editable text box when we clicked on each
                        // rows, it is confusing...
                        tmpRow.Cells[GvColumnGropuIdx].ReadOnly = true;
                        tmpRow.Cells[GvColumnDescriptionIdx].ReadOnly = true;
                        tmpRow.Cells[GvColumnUrlIdx].ReadOnly = true;
                        tmpRow.Cells[GvColumnDisplayNumIdx].ReadOnly = true;
                    }
                }
            }

            // Loading the rows does not count as a change, so the flag is reset afterwards.
            mNeedToUpdatePalette = false;
        }

        public override void SaveToConfiguration()
        {
            ConfigurationUnitCollection tmpUnitColl;
            if (mCommCntrSource != null && mCommCntrSource.GetChannels(out tmpUnitColl))
            {
                bool IsChanged = false;
                // The configuration's channel list is cleared and given the source's channels;
                // tmpUnitColl is then emptied and refilled from the grid, pairing rows with
                // configuration entries by index and stopping at the shorter of the two.
                mConfiguration.mAutodeskChannelUnitCollection.Clear();
                mConfiguration.mAutodeskChannelUnitCollection.Add(tmpUnitColl);

                tmpUnitColl.Clear();
                for (int rowIdx = 0; rowIdx < mChannelGridView.Rows.Count &&
                    rowIdx < mConfiguration.mAutodeskChannelUnitCollection.Count; rowIdx++)
                {
                    DataGridViewRow tmpRow = mChannelGridView.Rows[rowIdx];
                    if (tmpRow != null && mConfiguration.mAutodeskChannelUnitCollection[rowIdx] != null)
                    {
                        // The Name column's text is passed for both of the first two text
                        // arguments, followed by the URL, the description, an empty string, the
                        // result count and the checked state.
                        Autodesk.Internal.InfoCenter.ConfigurationUnit tmpConfigUnit = new
                            Autodesk.Internal.InfoCenter.ConfigurationUnit(tmpUnitColl.SubKey,
                                tmpRow.Cells[GvColumnGropuIdx].Value.ToString(),
                                tmpRow.Cells[GvColumnGropuIdx].Value.ToString(),
                                tmpRow.Cells[GvColumnUrlIdx].Value.ToString(),
                                tmpRow.Cells[GvColumnDescriptionIdx].Value.ToString(),
                                "",
                                (int)tmpRow.Cells[GvColumnDisplayNumIdx].Value,
                                (bool)tmpRow.Cells[GvColumnCheckBoxIdx].Value);

                        tmpUnitColl.Add(tmpConfigUnit);
                        IsChanged = true;
                    }
                }

                if (mCommCntrSource != null)
                {
                    // SignUpChannels runs only when at least one row produced a unit.
                    if (IsChanged)
                    {
                        mCommCntrSource.SignUpChannels(tmpUnitColl);
                    }
                }
            }
        }

        void mChannelGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Without menu items, or while a cell editor is open, no menu appears; otherwise
                // any edit is committed and the panel's own menu is shown at the click point.
                if (mContextMenu.MenuItems.Count > 0)
                {
                    if (mChannelGridView.IsCurrentCellInEditMode && mChannelGridView.EditingControl != null)
                    {
                        return;
                    }

                    mChannelGridView.EndEdit();
                    // show our own context menu instead of the default context menu of the datagridview control.
                    mChannelGridView.ContextMenu.Show(mChannelGridView, new Point(e.X, e.Y), LeftRightAlignment.Right);
                }

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mComponents != null)
            {
                mComponents.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once from Init; it builds the grid, columns, context menu and tooltip, and the
        /// column order here defines the Gv index constants.
        /// </summary>
        protected override void InitializeComponent()
        {
            mComponents = new Container();
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof(AutodeskChannelPanel));
            this.mChannelGridView = new ICDataGridView();
            this.mBlankHeader = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.mNameHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mDescriptionHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mNumberOfResultsHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mUrlHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mSelectedChannelLabel = new System.Windows.Forms.Label();
            this.mTooltip = new ControlToolTip();

            this.SuspendLayout();
            // 
            // mBlankHeader
            //
                        
            resources.ApplyResources(mBlankHeader, "mBlankHeader");
            resources.ApplyResources(mNameHeader, "mNameHeader");
            resources.ApplyResources(mDescriptionHeader, "mDescriptionHeader");
            resources.ApplyResources(mUrlHeader, "mUrlHeader");
            resources.ApplyResources(mNumberOfResultsHeader, "mNumberOfResultsHeader");
            
            mBlankHeader.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mBlankHeader.Resizable = DataGridViewTriState.False;
            mUrlHeader.Visible = false;            

            MenuItem miSelectAll = new MenuItem();
            MenuItem miDeSelectAll = new MenuItem();

            miSelectAll.Text = Autodesk.InfoCenter.LocalResources.GetString("STR_SEL_ALL");
            miSelectAll.Click += new EventHandler(SelectAll);
            miDeSelectAll.Text = Autodesk.InfoCenter.LocalResources.GetString("STR_DESEL_ALL");
            miDeSelectAll.Click += new EventHandler(DeselectAll);
            mContextMenu = new ContextMenu();
            mContextMenu.MenuItems.AddRange(new MenuItem[] {miSelectAll,
                miDeSelectAll});
            
            // 
            // mChannelGridView
            resources.ApplyResources(mChannelGridView, "mChannelListView");
            this.mChannelGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.mBlankHeader,
                this.mNameHeader,
                this.mDescriptionHeader,
                this.mNumberOfResultsHeader,
                this.mUrlHeader});
            this.mChannelGridView.Name = "mChannelListView";
            this.mChannelGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mChannelGridView_MouseUp);
            this.mChannelGridView.ContextMenu = mContextMenu;
            this.mChannelGridView.CellValidating += new DataGridViewCellValidatingEventHandler(mChannelGridView_CellValidating);
            
            // 
            // mSelectedChannelLabel
            // 
            resources.ApplyResources(this.mSelectedChannelLabel, "mSelectedChannelLabel");
            this.mSelectedChannelLabel.Name = "mSelectedChannelLabel";
            // 
            // AutodeskChannelPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mChannelGridView);
            this.Controls.Add(this.mSelectedChannelLabel);
            this.Name = "AutodeskChannelPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
            mTooltip.SetToolTipForChildItems(mChannelGridView);
        }

        void mChannelGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == GvColumnDisplayNumIdx)
            {
                int rowNum = 0;
                // Example: "5" is accepted, while "0", "21" or "abc" cancels validation and keeps
                // the cell in edit mode until a value from 1 to 20 is entered.
                if (!Int32.TryParse(e.FormattedValue.ToString(), out rowNum)
                    || rowNum > 20 || rowNum <= 0)
                {
                    e.Cancel = true;
                }
            }
        }

        private void SelectAll(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in mChannelGridView.Rows)
            {
                row.Cells[GvColumnCheckBoxIdx].Value = true;
            }

            // Changing every checkbox marks the palette as needing an update.
            IsNeedToUpdatePalette = true;
        }

        private void DeselectAll(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in mChannelGridView.Rows)
            {
                row.Cells[GvColumnCheckBoxIdx].Value = false;
            }

            IsNeedToUpdatePalette = true;
        }

        /// <summary>
        /// Once the channel tab has loaded, all the column header will be AutoSize to fit their contents
        /// </summary>
        /// <param name="e">The event data.</param>

        protected override void OnLoad(EventArgs e)
        {
            // When the panel loads, each column is sized to fit its header text.
            mChannelGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
            base.OnLoad(e);
        }
    }
}
