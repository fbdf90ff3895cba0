/*
 * Edits the list of search locations in a five-column grid (check box, name, group, number of
 * results, URL). ConfigControl loads the grid from a SearchResultPanelConfiguration, and
 * SaveToConfiguration writes it back. Rows come from three sources: units supplied by the CAD
 * manager (gray italic, read-only), units the user adds through AddSearchLocationDlg, and one
 * Autodesk Online row appended last. Each row's Tag records its source, which decides whether
 * removal is offered and how saving treats the row. Removal changes the configuration at once,
 * while edits reach it only on save; the palette-update flag is cleared on load and set by adds,
 * removals and saved changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Autodesk.InfoCenter;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
namespace Autodesk.Private.InfoCenter
{
	internal class SearchResultPanel : SettingsPanel
	{
		/// <summary>
		/// Localized header texts, read once when the type is first used.
		/// </summary>
		private static readonly String LocationColumnHeader = LocalResources.GetString("STR_SEARCH_LOCATIONS");
		private static readonly String GroupColumnHeader = LocalResources.GetString("STR_GROUP");

		//order of this index and columns in gridview must matched.
        private static readonly int GvColumnCheckBoxIdx = 0;
		private static readonly int GvColumnNameIdx = 1;
		private static readonly int GvColumnGroupIdx = 2;
		private static readonly int GvColumnDisplayNumIdx = 3;
		/// <summary>
		/// The URL column is the key: SaveToConfiguration looks units up by its text, and
		/// isLocationAdded compares against it to reject duplicates; the Autodesk Online row leaves
		/// it null.
		/// </summary>
		private static readonly int GvColumnUrlIdx = 4;

		//Context menu items
		private System.Windows.Forms.MenuItem newSearch;
		/// <summary>
		/// ConfigControl and ChangeSelectedSearch reach these items by position, with newSearch at
		/// MenuItems index 0 and removeSearch at index 1, so their order in InitializeComponent
		/// must stay as it is.
		/// </summary>
		private System.Windows.Forms.MenuItem removeSearch;
		private System.Windows.Forms.MenuItem selectAll;
		private System.Windows.Forms.MenuItem deSelectAll;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.ComponentModel.IContainer mComponents;

		/// <summary>
		/// Shared by every method: read by ConfigControl, changed by SaveToConfiguration and
		/// immediately by RemoveSearch; ChangeSelectedSearch dereferences it whenever rows are
		/// selected.
		/// </summary>
		private Autodesk.Internal.InfoCenter.SearchResultPanelConfiguration mConfiguration;
		private Label mSearchLocationLabel;
		private Button mNewButton;
		private Button mRemoveButton;
		private ICDataGridView mSearchLocationGridView;
		private DataGridViewCheckBoxColumn mBlankHeader;
		private DataGridViewTextBoxColumn mLocationHeader;
		private DataGridViewTextBoxColumn mGroupHeader;
		private DataGridViewTextBoxColumn mNumberofResultsHeader;
		private DataGridViewTextBoxColumn mUrlHeader;
		private ContextMenu mContextMenu;
		private CheckBox mSearchAllLangCheckBox;

		/// <summary>
		/// Leaves mConfiguration null and does not call Init, so ConfigControl on this instance
		/// only disables the add and remove commands.
		/// </summary>
		public SearchResultPanel()
		{
		}

		public SearchResultPanel(Autodesk.Internal.InfoCenter.SearchResultPanelConfiguration config)
		{
			mConfiguration = config;
			// The configuration is stored before Init runs.
			Init();
		}

        //Fill the config information into the controls
		public override void ConfigControl()
		{
		    // Stays false when there is no configuration, so both buttons and both menu items end
		    // up disabled.
		    bool isEnable = false;
            if (mConfiguration != null)
            {
                isEnable = mConfiguration.EnableCustomSearchLocations;

			// Detached so the many Rows.Add calls below don't run ChangeSelectedSearch mid-fill;
			// the handler is called once by hand and reattached at the end.
			mSearchLocationGridView.SelectionChanged -= new EventHandler(ChangeSelectedSearch);


			mSearchAllLangCheckBox.Checked = mConfiguration.SearchAllLanguages;

			// Clearing first makes repeated calls rebuild the grid rather than append duplicates.
			mSearchLocationGridView.Rows.Clear();
			if (mConfiguration.CADMgrSearchResultUnitCollection != null)
			{
				Autodesk.Internal.InfoCenter.ConfigurationUnitCollection cadMgrUnitCollections = mConfiguration.CADMgrSearchResultUnitCollection;
				for (int i = 0; i < cadMgrUnitCollections.Count; i++)
				{
					Autodesk.Internal.InfoCenter.ConfigurationUnit configUnit = cadMgrUnitCollections[i];
					// A null or unnamed unit ends the loop, so no later unit in the collection is
					// shown.
					if (configUnit == null || configUnit.Name == "")
						break;

					DataGridViewRow row = new DataGridViewRow();
					// Rows.Add(1) appends one empty row from the column templates and returns its
					// index; the row is then fetched and filled in place.
					int rowIndex = mSearchLocationGridView.Rows.Add(1);
					row = mSearchLocationGridView.Rows[rowIndex];
					row.Resizable = DataGridViewTriState.False;
					//Gridview row background color setting
					row.DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
					row.DefaultCellStyle.Font = new System.Drawing.Font(row.InheritedStyle.Font, System.Drawing.FontStyle.Italic);

					row.Cells[GvColumnCheckBoxIdx].Value = configUnit.Checked;
					row.Cells[GvColumnNameIdx].Value = configUnit.Name;
					row.Cells[GvColumnGroupIdx].Value = configUnit.Group;
					row.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
					row.Cells[GvColumnDisplayNumIdx].Value = configUnit.DisplayNum;
					row.Cells[GvColumnUrlIdx].Value = configUnit.Url;
					// The CAD manager tag plus a read-only row means these units can be neither
					// edited nor removed.
					row.Tag = FromCADMgrName;
					row.ReadOnly = true;
				}
			}

			if (mConfiguration.SearchResultUnitCollection != null)
			{
				Autodesk.Internal.InfoCenter.ConfigurationUnitCollection mConfigurationUnitCollections = mConfiguration.SearchResultUnitCollection;
				for (int i = 0; i < mConfigurationUnitCollections.Count; i++)
				{
					Autodesk.Internal.InfoCenter.ConfigurationUnit mConfigUnit = mConfigurationUnitCollections[i];
					if (mConfigUnit == null || mConfigUnit.Name == "")
						break;

					DataGridViewRow row = new DataGridViewRow();
					int rowIndex = mSearchLocationGridView.Rows.Add(1);
					row = mSearchLocationGridView.Rows[rowIndex];
					row.Resizable = DataGridViewTriState.False;

					// Marks the row as user-owned, which makes it removable and lets
					// SaveToConfiguration write it back.
					row.Tag = FromSettingsDlgName;

					row.Cells[GvColumnCheckBoxIdx].Value = mConfigUnit.Checked;
					row.Cells[GvColumnNameIdx].Value = mConfigUnit.Name;
					row.Cells[GvColumnGroupIdx].Value = mConfigUnit.Group;
					row.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
					row.Cells[GvColumnDisplayNumIdx].Value = mConfigUnit.DisplayNum;
					row.Cells[GvColumnUrlIdx].Value = mConfigUnit.Url;
					// Only the URL is locked, because saving finds the matching unit by it; name,
					// group, check box and count stay editable.
					row.Cells[GvColumnUrlIdx].ReadOnly = true;
				}
			}


			//add Autodesk Online to the gridview
			DataGridViewRow autodeskOnlinerow = new DataGridViewRow();
			int autodeskOnlineRowIndex = mSearchLocationGridView.Rows.Add(1);
			autodeskOnlinerow = mSearchLocationGridView.Rows[autodeskOnlineRowIndex];
			autodeskOnlinerow.Resizable = DataGridViewTriState.False;
			// Tagged like a CAD manager row so it can't be removed, yet its check box and count
			// stay editable; saving recognizes it by its group text.
			autodeskOnlinerow.Tag = FromCADMgrName;

			autodeskOnlinerow.Cells[GvColumnCheckBoxIdx].Value = mConfiguration.SearchAutodeskOnline;
			//This is to make sure the Autodesk Online display in english only, to keep consistency with the portal
			autodeskOnlinerow.Cells[GvColumnNameIdx].Value = LocalResources.GetString("STR_ADSK_ONLINE_NG");
			autodeskOnlinerow.Cells[GvColumnGroupIdx].Value = LocalResources.GetString("STR_ADSK_ONLINE");
			autodeskOnlinerow.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
			autodeskOnlinerow.Cells[GvColumnDisplayNumIdx].Value = mConfiguration.SearchAutodeskOnlineNumResults;
			autodeskOnlinerow.Cells[GvColumnUrlIdx].Value = null;
			autodeskOnlinerow.Cells[GvColumnNameIdx].ReadOnly = true;
            autodeskOnlinerow.Cells[GvColumnGroupIdx].ReadOnly = true;
            }

			if (!isEnable)
			{
				mNewButton.Enabled = false;
				mRemoveButton.Enabled = false;
				mContextMenu.MenuItems[0].Enabled = false;
				mContextMenu.MenuItems[1].Enabled = false;
			}
			else
			{
				mNewButton.Enabled = true;
				// Remove starts disabled even when enabled overall; the ChangeSelectedSearch call
				// below sets it from the current selection.
				mRemoveButton.Enabled = false;
				mContextMenu.MenuItems[0].Enabled = true;
				mContextMenu.MenuItems[1].Enabled = false;
			}
			ChangeSelectedSearch(this, null);
			mNeedToUpdatePalette = false;
			mSearchLocationGridView.SelectionChanged += new EventHandler(ChangeSelectedSearch);
		}

		public override void SaveToConfiguration()
		{
			// Nothing is saved, not even the Autodesk Online row, when custom locations are
			// disabled.
			if (mConfiguration != null && mConfiguration.EnableCustomSearchLocations)
			{
				mConfiguration.SearchAllLanguages = mSearchAllLangCheckBox.Checked;

				Autodesk.Internal.InfoCenter.ConfigurationUnitCollection mConfigurationUnitCollections = mConfiguration.SearchResultUnitCollection;
				// The language setting is stored before this early return, so it survives an empty
				// grid.
				if (mSearchLocationGridView.Rows.Count == 0)
				{
					return;
				}
				foreach (DataGridViewRow row in mSearchLocationGridView.Rows)
				{
					//set the row of settings dialog
					if (row.Tag.ToString() == FromSettingsDlgName)
					{
						// Looks the unit up by the URL cell's text; a miss means the row was added
						// this session and becomes a new unit below.
						ConfigurationUnit mConfigUnit = mConfigurationUnitCollections[row.Cells[4].Value.ToString()];
						if (mConfigUnit != null)
						{
							// The flag is raised only when a visible field differs; the URL is
							// never rewritten since it is the lookup key.
							if (mConfigUnit.Name != row.Cells[GvColumnNameIdx].Value.ToString()
								|| mConfigUnit.Checked != (bool)row.Cells[GvColumnCheckBoxIdx].Value
								|| mConfigUnit.DisplayNum != Convert.ToInt32(row.Cells[GvColumnDisplayNumIdx].Value)
								|| mConfigUnit.Group != row.Cells[GvColumnGroupIdx].Value.ToString())
							{
								mNeedToUpdatePalette = true;
							}

							mConfigUnit.Name = row.Cells[GvColumnNameIdx].Value.ToString();
							mConfigUnit.Checked = (bool)row.Cells[GvColumnCheckBoxIdx].Value;
							mConfigUnit.DisplayNum = (int)row.Cells[GvColumnDisplayNumIdx].Value;
							mConfigUnit.Group = row.Cells[GvColumnGroupIdx].Value.ToString();
						}
						else
						{
							// Builds the unit from the row's cells, passing empty strings for the
							// two fields the grid has no columns for.
							mConfigurationUnitCollections.Add(new ConfigurationUnit(mConfigurationUnitCollections.SubKey,
									row.Cells[GvColumnNameIdx].Value.ToString(),
									row.Cells[GvColumnGroupIdx].Value.ToString(),
									row.Cells[GvColumnUrlIdx].Value.ToString(),
									"",
									"",
									(int)row.Cells[GvColumnDisplayNumIdx].Value,
									(bool)row.Cells[GvColumnCheckBoxIdx].Value));
						}
					}

					//set the row of Autodesk Online
					else if (row.Cells[GvColumnGroupIdx].Value.ToString() == LocalResources.GetString("STR_ADSK_ONLINE"))
					{
						// The flag is set for this row on every save, whether or not its values
						// changed.
						mConfiguration.SearchAutodeskOnline = (bool)row.Cells[GvColumnCheckBoxIdx].Value;
						mConfiguration.SearchAutodeskOnlineNumResults = Convert.ToInt32(row.Cells[GvColumnDisplayNumIdx].Value);
						mNeedToUpdatePalette = true;
					}
				}
			}
		}
		private void mSearchLocationGridView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Leaves the cell editor's own right-click behavior alone while a cell is being
				// edited; otherwise it commits any pending edit before showing the menu.
				if (mSearchLocationGridView.IsCurrentCellInEditMode && mSearchLocationGridView.EditingControl != null)
				{
					return;
				}
				mSearchLocationGridView.EndEdit();
				mSearchLocationGridView.ContextMenu.Show(mSearchLocationGridView, new Point(e.X, e.Y), LeftRightAlignment.Right);
			}
		}
		private void ChangeSelectedSearch(Object sender, System.EventArgs e)
		{
			// With one selected row, Remove is offered only for a user-added row and only if
			// custom locations are enabled.
			if (mSearchLocationGridView.SelectedRows.Count == 1)
			{
				DataGridViewRow importedRow = mSearchLocationGridView.SelectedRows[0];
				mRemoveButton.Enabled = mConfiguration.EnableCustomSearchLocations;
				mContextMenu.MenuItems[1].Enabled = mConfiguration.EnableCustomSearchLocations;
				if (importedRow.Tag.ToString() == SettingsPanel.FromCADMgrName)
				{
					mRemoveButton.Enabled = false;
					mContextMenu.MenuItems[1].Enabled = false;
				}
				if (importedRow.Tag.ToString() == SettingsPanel.FromSettingsDlgName)
				{
					mRemoveButton.Enabled = mConfiguration.EnableCustomSearchLocations;
					mContextMenu.MenuItems[1].Enabled = mConfiguration.EnableCustomSearchLocations;
				}
			}
			else if (mSearchLocationGridView.SelectedRows.Count > 1)
			{

				bool isTagFromCad = true;
				foreach (DataGridViewRow importedRow in mSearchLocationGridView.SelectedRows)
				{
					// Stays true only if every selected row came from the CAD manager; one
					// user-added row in the selection enables Remove, and RemoveSearch then skips
					// the CAD manager rows.
					isTagFromCad &= (importedRow.Tag.ToString() == SettingsPanel.FromCADMgrName);
				}

				mRemoveButton.Enabled = mConfiguration.EnableCustomSearchLocations;
				mContextMenu.MenuItems[1].Enabled = mConfiguration.EnableCustomSearchLocations;
				if (isTagFromCad)
				{
					mRemoveButton.Enabled = false;
					mContextMenu.MenuItems[1].Enabled = false;
				}
			}
			else if (mSearchLocationGridView.SelectedRows.Count == 0)
			{
				mRemoveButton.Enabled = false;
				mContextMenu.MenuItems[1].Enabled = false;
			}
			mRemoveButton.Refresh();
		}

		/// <summary>
		/// handle new search event forwarded by the new button or context menu new event.
		/// </summary>
        public void NewSearch()
		{
			AddSearchLocationDlg object_dialog = new AddSearchLocationDlg();

            if (DialogResult.Yes == PaletteMgr.ShowDialog(this, object_dialog,  true))
			{
				// Detached while rows are added, then restored after one explicit refresh of the
				// button states.
				mSearchLocationGridView.SelectionChanged -= new EventHandler(ChangeSelectedSearch);
				String[] locationsNames = object_dialog.LocationNames;
				String group = "";
				group = LocalResources.GetString("STR_NET_SEARCH_RESULTS");
				for (int i = 0; i < locationsNames.Length; i++)
				{
					String name = locationsNames[i];
					// Each duplicate shows its own message and is skipped, while the other names
					// are still added.
					if (isLocationAdded(name))
					{
						TaskDialogs.ShowTaskDialog("InfoCenter.SearchLocationExists", null, this.Handle);
					}
					else
					{
						DataGridViewRow row = new DataGridViewRow();
						int rowIndex = mSearchLocationGridView.Rows.Add(1);
						row = mSearchLocationGridView.Rows[rowIndex];
						row.Resizable = DataGridViewTriState.False;
						row.Tag = FromSettingsDlgName;

						row.Cells[GvColumnCheckBoxIdx].Value = true;
						row.Cells[GvColumnNameIdx].Value = name;
						row.Cells[GvColumnGroupIdx].Value = group;
						row.Cells[GvColumnDisplayNumIdx].ValueType = typeof(int);
						row.Cells[GvColumnDisplayNumIdx].Value = 5; //default value
						// The entered string is stored as both name and URL, with the check box
						// set and a count of 5.
						row.Cells[GvColumnUrlIdx].Value = name;

					}
				}
				// Set whenever the dialog is confirmed, even if every name was a duplicate.
				IsNeedToUpdatePalette = true;
				ChangeSelectedSearch(this, null);
				mSearchLocationGridView.SelectionChanged += new EventHandler(ChangeSelectedSearch);
			}
		}
		private bool isLocationAdded(String location)
		{
			for (int i = 0; i < mSearchLocationGridView.RowCount; i++)
			{
				DataGridViewRow aRow = mSearchLocationGridView.Rows[i];
				// The Autodesk Online row's null URL is skipped, so it never counts as a match.
				if (aRow.Cells[GvColumnUrlIdx].Value != null)
				{
					// The comparison ignores case, so two locations that differ only in letter
					// case count as the same.
					if (String.Compare(aRow.Cells[GvColumnUrlIdx].Value.ToString(), location, true) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// handle remove search event forwarded by button or context menu.
		/// </summary>
		public bool RemoveSearch()
		{
			String name = "";
			Dictionary<string, string> argumentStrings = new Dictionary<string, string>();
			argumentStrings.Add("InfoCenterListItems", InfoCenterSettingsDlg.PanelSearchResultsName);
			// Returns false without removing anything unless the confirmation dialog returns 6.
			if (6 != TaskDialogs.ShowTaskDialog("InfoCenter.RemoveListItem", argumentStrings, this.Handle))
			{
				return false;
			}
			// Walks backward because each removal shrinks SelectedRows; going forward would skip
			// the row that moves into the freed index.
			for (int i = mSearchLocationGridView.SelectedRows.Count - 1; i >= 0; i--)
			{
				DataGridViewRow row = mSearchLocationGridView.SelectedRows[i];
				if (row.Tag.ToString() == FromCADMgrName)
				{
					continue;
				}
				mSearchLocationGridView.Rows.Remove(mSearchLocationGridView.SelectedRows[i]);
				name = row.Cells[GvColumnNameIdx].Value.ToString();
				// The unit leaves the configuration here, before any save, keyed by the row's name
				// rather than its URL.
				mConfiguration.SearchResultUnitCollection.Remove(row.Cells[GvColumnNameIdx].Value.ToString());
                if (Autodesk.Internal.InfoCenter.PaletteMgr.IsysUtility != null)
					Autodesk.Internal.InfoCenter.PaletteMgr.IsysUtility.RemoveFileFromIndex(name);
				IsNeedToUpdatePalette = true;
			}
			return true;
		}

		#region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, then lets the base release the rest.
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
		override protected void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchResultPanel));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.mBlankHeader = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.mLocationHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.mGroupHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.mNumberofResultsHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.mUrlHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.mSearchAllLangCheckBox = new System.Windows.Forms.CheckBox();
			this.mSearchLocationGridView = new Autodesk.Private.InfoCenter.ICDataGridView();
			this.mContextMenu = new System.Windows.Forms.ContextMenu();
			this.newSearch = new System.Windows.Forms.MenuItem();
			this.removeSearch = new System.Windows.Forms.MenuItem();
			this.selectAll = new System.Windows.Forms.MenuItem();
			this.deSelectAll = new System.Windows.Forms.MenuItem();
			this.mNewButton = new System.Windows.Forms.Button();
			this.mRemoveButton = new System.Windows.Forms.Button();
			this.mSearchLocationLabel = new System.Windows.Forms.Label();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.mSearchLocationGridView)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mBlankHeader
			// 
			this.mBlankHeader.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.mBlankHeader, "mBlankHeader");
			this.mBlankHeader.Name = "mBlankHeader";
			this.mBlankHeader.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// mLocationHeader
			// 
			resources.ApplyResources(this.mLocationHeader, "mLocationHeader");
			this.mLocationHeader.Name = "mLocationHeader";
			// 
			// mGroupHeader
			// 
			resources.ApplyResources(this.mGroupHeader, "mGroupHeader");
			this.mGroupHeader.Name = "mGroupHeader";
			// 
			// mNumberofResultsHeader
			// 
			resources.ApplyResources(this.mNumberofResultsHeader, "mNumberofResultsHeader");
			this.mNumberofResultsHeader.Name = "mNumberofResultsHeader";
			// 
			// mUrlHeader
			// 
			resources.ApplyResources(this.mUrlHeader, "mUrlHeader");
			this.mUrlHeader.Name = "mUrlHeader";
			// 
			// mSearchAllLangCheckBox
			// 
			resources.ApplyResources(this.mSearchAllLangCheckBox, "mSearchAllLangCheckBox");
			this.mSearchAllLangCheckBox.Name = "mSearchAllLangCheckBox";
			// 
			// mSearchLocationGridView
			// 
			this.mSearchLocationGridView.AllowUserToAddRows = false;
			this.mSearchLocationGridView.AllowUserToOrderColumns = true;
			resources.ApplyResources(this.mSearchLocationGridView, "mSearchLocationGridView");
			this.mSearchLocationGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.mSearchLocationGridView.BackgroundColor = System.Drawing.Color.White;
			this.mSearchLocationGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.mSearchLocationGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.mSearchLocationGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.mSearchLocationGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mSearchLocationGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.mBlankHeader,
            this.mLocationHeader,
            this.mGroupHeader,
            this.mNumberofResultsHeader,
            this.mUrlHeader});
			this.mSearchLocationGridView.ContextMenu = this.mContextMenu;
			this.mSearchLocationGridView.Name = "mSearchLocationGridView";
			this.mSearchLocationGridView.RowHeadersVisible = false;
			this.mSearchLocationGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.mSearchLocationGridView.ShowCellToolTips = false;
			this.mSearchLocationGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.mSearchLocationGridView_CellValidating);
			this.mSearchLocationGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mSearchLocationGridView_MouseUp);
			this.mSearchLocationGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mSearchLocationGridView_KeyDown);
			this.mSearchLocationGridView.SelectionChanged += new System.EventHandler(this.ChangeSelectedSearch);
			// 
			// mContextMenu
			// 
			this.mContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newSearch,
            this.removeSearch,
            this.selectAll,
            this.deSelectAll});
			// 
			// newSearch
			// 
			this.newSearch.Index = 0;
			resources.ApplyResources(this.newSearch, "newSearch");
			this.newSearch.Click += new System.EventHandler(this.NewSearch);
			// 
			// removeSearch
			// 
			this.removeSearch.Index = 1;
			resources.ApplyResources(this.removeSearch, "removeSearch");
			this.removeSearch.Click += new System.EventHandler(this.RemoveSearch);
			// 
			// selectAll
			// 
			this.selectAll.Index = 2;
			resources.ApplyResources(this.selectAll, "selectAll");
			this.selectAll.Click += new System.EventHandler(this.SelectAll);
			// 
			// deSelectAll
			// 
			this.deSelectAll.Index = 3;
			resources.ApplyResources(this.deSelectAll, "deSelectAll");
			this.deSelectAll.Click += new System.EventHandler(this.DeSelectAll);
			// 
			// mNewButton
			// 
			resources.ApplyResources(this.mNewButton, "mNewButton");
			this.mNewButton.AutoEllipsis = true;
			this.mNewButton.BackColor = this.BackColor;
			this.mNewButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
			this.mNewButton.FlatAppearance.BorderSize = 0;
			this.mNewButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.mNewButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.mNewButton.Name = "mNewButton";
			this.mNewButton.UseVisualStyleBackColor = false;
			this.mNewButton.Click += new System.EventHandler(this.NewSearch);
			// 
			// mRemoveButton
			// 
			resources.ApplyResources(this.mRemoveButton, "mRemoveButton");
			this.mRemoveButton.BackColor = this.BackColor;
			this.mRemoveButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
			this.mRemoveButton.FlatAppearance.BorderSize = 0;
			this.mRemoveButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
			this.mRemoveButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
			this.mRemoveButton.Name = "mRemoveButton";
			this.mRemoveButton.UseVisualStyleBackColor = false;
			this.mRemoveButton.Click += new System.EventHandler(this.RemoveSearch);
			// 
			// mSearchLocationLabel
			// 
			resources.ApplyResources(this.mSearchLocationLabel, "mSearchLocationLabel");
			this.mSearchLocationLabel.Name = "mSearchLocationLabel";
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.mSearchLocationLabel);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.flowLayoutPanel1);
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.TabStop = false;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.mNewButton);
			this.flowLayoutPanel1.Controls.Add(this.mRemoveButton);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// SearchResultPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.mSearchLocationGridView);
			this.Controls.Add(this.mSearchAllLangCheckBox);
			this.Name = "SearchResultPanel";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.mSearchLocationGridView)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		void mSearchLocationGridView_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes only when custom locations are enabled; suppressing the key keeps the
			// grid from handling it too.
			if (e.KeyCode == Keys.Delete && mConfiguration != null && mConfiguration.EnableCustomSearchLocations)
			{
				RemoveSearch();
				e.SuppressKeyPress = true;
			}
		}

		void OnSearchAllLangCheckBoxChecked(object sender, EventArgs e)
		{
			mNeedToUpdatePalette = true;
		}
		/// <summary>
		/// validate the number of Search results to display between 1-20.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void mSearchLocationGridView_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
		{

			if (e.ColumnIndex == GvColumnDisplayNumIdx)//number of search results to display
			{
				int value;
				// Values from 1 to 20 pass. Typing 25 stores 20 and -3 stores 1. For 0 or
				// non-numeric text, TryParse leaves value at 0, neither branch runs, and only
				// RefreshEdit is called.
				if (!int.TryParse(e.FormattedValue.ToString(), out value)
					|| value > 20 || value <= 0)
				{
					if (value < 0)
					{
						mSearchLocationGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 1;
					}
					if (value > 20)
					{
						mSearchLocationGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 20;
					}
					mSearchLocationGridView.RefreshEdit();
				}
			}

			// Cancelling keeps the user in the cell until the name or group is not empty.
			if (e.ColumnIndex == GvColumnNameIdx || e.ColumnIndex == GvColumnGroupIdx)
			{
				if (e.FormattedValue.ToString() == string.Empty)
					e.Cancel = true;
			}
		}
		void SelectAll(Object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in mSearchLocationGridView.Rows)
			{
				// Check box changes here set no flag; SaveToConfiguration notices them when it
				// compares each user-added row with its unit.
				row.Cells[GvColumnCheckBoxIdx].Value = true;
				this.Update();
			}
		}
		void DeSelectAll(Object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in mSearchLocationGridView.Rows)
			{
				row.Cells[GvColumnCheckBoxIdx].Value = false;
			}
		}
		void NewSearch(Object sender, EventArgs e)
		{
			// Wraps the parameterless method for the button and menu Click events and returns
			// focus to the grid.
			NewSearch();
			mSearchLocationGridView.Focus();
		}
		void RemoveSearch(Object sender, EventArgs e)
		{
			RemoveSearch();
			mSearchLocationGridView.Focus();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Fits columns to their header text before the base load runs.
			mSearchLocationGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);
			base.OnLoad(e);
		}
		internal bool IsButtonEnabled
		{
			get
			{
				// True only when adding is allowed and the current selection holds a removable
				// row.
				return mNewButton.Enabled && mRemoveButton.Enabled;
			}
		}
	}
	//Summary: Argument passing from InfoCenterSearchResultConfigurationPanel to AddSearchLocationDlg 
	[PrivateUseOnly]
	public class NewItemEventArgs : EventArgs
	{
		Autodesk.Internal.InfoCenter.ResultItem mNewItem;
		/// <summary>
		/// Keeps the given item unchanged for the NewItem property.
		/// </summary>
		public NewItemEventArgs(Autodesk.Internal.InfoCenter.ResultItem newItem)
		{
			mNewItem = newItem;
		}
		public Autodesk.Internal.InfoCenter.ResultItem NewItem { get { return mNewItem; } }
	}
}
