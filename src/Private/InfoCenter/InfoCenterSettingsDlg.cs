/*
 * A single settings dialog that shows one SettingsPanel at a time beside a tree of panel titles.
 * The constructor builds every panel from its own section of a Configuration, registers each under
 * its localized title in a dictionary and as a tree node, and shows the General panel. Selecting a
 * node swaps the matching panel into the container. OK makes every panel write back into the
 * Configuration, persists it to the registry and then raises the SettingsChanged callback; the
 * IsNeedTo properties let the caller ask afterwards which parts need refreshing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter {
    #region InfoCenterSettingsDlg

    partial class InfoCenterSettingsDlg : Form {
        // The singleton instance of this class
        static InfoCenterSettingsDlg mInstance = null;
        /// <summary>
        /// True only while SaveSettings runs; exposed through Saving.
        /// </summary>
        bool mSaving;
        Configuration mConfiguration;
        TriangleTreeView mTreeView;
        /// <summary>
        /// Each localized title is at once a dictionary key, a tree node key and the node's text,
        /// which lets ChangePanel map a selected node back to its panel; two equal titles would
        /// make AddPanel throw on the duplicate key.
        /// </summary>
        public readonly static string PanelGeneralName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_GENERAL");
        public readonly static string PanelSearchResultsName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_SEARCH_RESULTS");
        public readonly static string PanelCommCenterName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_COMM_CENTER");
        public readonly static string PanelAutodeskChannelName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
        public readonly static string PanelBalloonNotifyName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_BALLOON_NOTIFY");
        public readonly static string PanelRSSFeedsName = Autodesk.InfoCenter.LocalResources.GetString("STR_PANEL_RSS_FEEDS");

        SettingsChangedEventHandler mSettingsChanged;

        Button mOkButton;
        Button mCancelButton;
        Button mHelpButton;
        FlowLayoutPanel mContainerPanel;
        FlowLayoutPanel mBtnContainer;

        Dictionary<string, SettingsPanel> mSettingsPanelDict;
        /// <summary>
        /// The panel currently inside mContainerPanel; null until the first ChangePanel.
        /// </summary>
        SettingsPanel mActivePanel;
        CommCntrSource mCommCntrSource;

        #region public Methods

        /// <summary>
        /// InitializeComponent must run first because it creates mTreeView and mContainerPanel,
        /// which InitializePanels fills and ChangePanel uses; with nothing selected yet,
        /// ChangePanel shows General.
        /// </summary>
        private InfoCenterSettingsDlg(Configuration config, CommCntrSource ccSrc) {
            mConfiguration = config;
            mCommCntrSource = ccSrc;
            InitializeComponent();
            InitializePanels();
            ChangePanel();
        }

        /// <summary>
        /// Returns the single instance of the dialog, creating it if needed.<br/>
        /// The instance is set to null when the dialog is disposed,
        /// so it will be recreated the next time.
        /// </summary>
        public static InfoCenterSettingsDlg GetInstance(Configuration config, CommCntrSource ccSrc) {
            // Later calls return the existing dialog and ignore their arguments, so a different
            // config passed while a dialog exists is not used.
            if (mInstance == null) {
                mInstance = new InfoCenterSettingsDlg(config, ccSrc);
            }
            return mInstance;
        }

        public static InfoCenterSettingsDlg GetInstance() {
            // Null before the first creation and again after disposal.
            return mInstance;
        }

        public void ReloadSettings() {
            foreach (SettingsPanel x in mSettingsPanelDict.Values) {
                if (x != null) {
                    // Every registered panel has ConfigControl called; null entries are skipped.
                    x.ConfigControl();
                }
            }

            foreach (TreeNode x in mTreeView.Nodes) {
                if (x.Nodes.Count > 0) {
                    // Only top-level nodes with children are expanded, which among the panels
                    // added here is the Comm Center node.
                    x.Expand();
                }
            }

        }

        /// <summary>
        /// Creates all of the panels that will be inside the the settings dialog.
        /// </summary>
        private void InitializePanels() {
            mSettingsPanelDict = new Dictionary<string, SettingsPanel>();
            AddPanel(PanelGeneralName, new GeneralPanel(mConfiguration.mGeneralConfiguration, mCommCntrSource));
            AddPanel(PanelSearchResultsName, new SearchResultPanel(mConfiguration.mSearchConfiguration));
            // the following panels will all be placed in the PanelCommCenter sub-tree
            AddPanel(PanelCommCenterName, new CommCenterPanel(mConfiguration.mCommCenterConfiguration));
            // The Comm Center node must already exist, because the child overload looks the parent
            // up among top-level nodes and, if it is missing, returns false without registering
            // the panel.
            AddPanel(PanelAutodeskChannelName, new AutodeskChannelPanel(mConfiguration.mAutodeskChannelConfiguration, mCommCntrSource), PanelCommCenterName);
            AddPanel(PanelBalloonNotifyName, new BalloonPanel(mConfiguration.mBalloonConfiguration), PanelCommCenterName);
            AddPanel(PanelRSSFeedsName, new RSSFeedPanel(mConfiguration.mRSSConfiguration), PanelCommCenterName);
        }

        /// <summary>
        /// Adds a panel to the nodes present
        /// </summary>
        public bool AddPanel(string title, SettingsPanel pbase) {
            mTreeView.SuspendLayout();
            mSettingsPanelDict.Add(title, pbase);
            // Using the title as both key and text keeps key lookups (Nodes[parentPanel], Find)
            // and the Text lookup in ChangePanel in agreement.
            mTreeView.Nodes.Add(title, title);
            mTreeView.ResumeLayout();
            return true;
        }

        /// <summary>
        /// Adds a panel as the child of a given node
        /// </summary>
        /// <param name="parentPanel">node to add child node to</param>
        public bool AddPanel(string title, SettingsPanel pbase, string parentPanel) {
            // The string indexer looks only at top-level nodes of this collection, so a parent
            // must itself be top-level; otherwise tn is null.
            TreeNode tn = mTreeView.Nodes[parentPanel];
            if (tn != null) {
                mTreeView.SuspendLayout();
                mSettingsPanelDict.Add(title, pbase);
                tn.Nodes.Add(title, title);
                mTreeView.ResumeLayout();
                return true;
            }
            return false;
        }

        public void ChangeToPanel(string nodeName) {
            // Passing true makes Find search nested nodes, e.g. the RSS feeds title under Comm
            // Center; the first node whose text matches exactly is selected, and with no match the
            // selection stays as it was.
            foreach (TreeNode x in mTreeView.Nodes.Find(nodeName, true)) {
                if (x.Text == nodeName) {
                    mTreeView.SelectedNode = x;
                    break;
                }
            }
            // ChangePanel is called directly so the shown panel matches the selection even when no
            // selection change occurred.
            ChangePanel();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Displays the panel of the selected node in mContainerPanel;
        /// if no node is selected, the general panel is selected and displayed.
        /// </summary>
        private void ChangePanel() {
            // At construction nothing is selected, so the key stays the General title and that
            // node is selected; a selected node whose text is not a registered title would make
            // the dictionary lookup below throw.
            string key = PanelGeneralName;
            if (mTreeView.SelectedNode != null) {
                key = mTreeView.SelectedNode.Text;
            }
            else {
                mTreeView.SelectedNode = mTreeView.Nodes[key];
            }
            mContainerPanel.SuspendLayout();
            // Removing the old panel before adding the new one keeps exactly one panel in the
            // container.
            mContainerPanel.Controls.Remove(mActivePanel);
            mActivePanel = mSettingsPanelDict[key];

            // this is the only methode to have the  following call update things as it should
            bool hasNewSettings = mActivePanel.IsNeedToUpdatePalette;
            mContainerPanel.Controls.Add(mActivePanel);
            mContainerPanel.ResumeLayout(true);
            mContainerPanel.PerformLayout();
            // The flag read before adding and laying out the panel is written back, so the switch
            // itself never changes the panel's IsNeedToUpdatePalette.
            mActivePanel.IsNeedToUpdatePalette = hasNewSettings;
        }

        /// <summary>
        /// calls ChangePanel with current selection
        /// </summary>
        private void ChangeSelectedTreeItem(object sender, TreeViewEventArgs e) {
            // Wired to AfterSelect in InitializeComponent.
            ChangePanel();
        }

        /// <summary>
        /// <para>store current settings in registry.</para>
        /// we iterate through the dictionary and tell every Panel to store its presets, atleast the one we have created.
        /// </summary>
        private void SaveSettings() {
            mSaving = true;
            foreach (SettingsPanel x in mSettingsPanelDict.Values) {
                if (x != null) {
                    // Panels write their edits into mConfiguration before it is persisted; the
                    // reverse order would store the values from before the edits.
                    x.SaveToConfiguration();
                }
            }
            //save all presets
            if (mConfiguration != null) {
                mConfiguration.SaveToRegistry();
            }
            mSaving = false;
        }

        internal bool Saving {
            // Lets other code tell whether a save is in progress.
            get {return mSaving;}
        }

        #endregion Private Methods

        #region events and eventhandlers

        private void ButtonOkClicked(object sender, EventArgs e) {
            // Saving first means SettingsChanged handlers receive a configuration that already
            // holds the edits and has been written to the registry.
            SaveSettings();
            if (mSettingsChanged != null) {
                SettingsChangedEventArgs args = new SettingsChangedEventArgs(mConfiguration);
                mSettingsChanged(args);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonCancelClicked(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ButtonHelpClicked(object sender, EventArgs e) {
            Autodesk.Internal.InfoCenter.PaletteMgr.InvokeHelp(null, "SpecifyInfoCenterSettings");
        }

        private void InfoCenterSettingsDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent) {
            Autodesk.Internal.InfoCenter.PaletteMgr.InvokeHelp(null, "SpecifyInfoCenterSettings");
        }

        #endregion events and eventhandlers

        #region public properties

        /// <summary>
        /// Each of these properties reads the panel registered under a fixed title, so they work
        /// only after InitializePanels has run.
        /// </summary>
        public bool IsNeedToUpdateBalloon {
            get { return mSettingsPanelDict[PanelBalloonNotifyName].IsNeedToUpdatePalette; }
        }

        public bool IsNeedToUpdatePaletteSearch {
            get { return mSettingsPanelDict[PanelSearchResultsName].IsNeedToUpdatePalette; }
            set { mSettingsPanelDict[PanelSearchResultsName].IsNeedToUpdatePalette = value; }
        }

        public bool IsNeedToUpdatePaletteCommCenter {
            // True when any of the four Comm Center panels, the parent or its three children, has
            // a pending change.
            get { return mSettingsPanelDict[PanelRSSFeedsName].IsNeedToUpdatePalette || mSettingsPanelDict[PanelBalloonNotifyName].IsNeedToUpdatePalette || mSettingsPanelDict[PanelAutodeskChannelName].IsNeedToUpdatePalette || mSettingsPanelDict[PanelCommCenterName].IsNeedToUpdatePalette; }
        }


        public bool IsNeedToUpdatePollTimer {
            // The cast depends on the General title holding the GeneralPanel created in
            // InitializePanels; any other type there throws InvalidCastException.
            get { return ((GeneralPanel)mSettingsPanelDict[PanelGeneralName]).IsNeedToUpdatePollTimer;  }
        }

        public bool IsNeedToUpdateFilter {
            get { return ((CommCenterPanel)mSettingsPanelDict[PanelCommCenterName]).mIsNeedToUpdateFilter; }
        }

        public bool IsNeedToChangeAnimate {
            get { return ((GeneralPanel)mSettingsPanelDict[PanelGeneralName]).IsNeedToChangeanimate; }
        }

        public SettingsChangedEventHandler SettingsChanged {
            // Both accessors go through the singleton rather than this object: the getter returns
            // null and the setter does nothing when no instance exists, and assignment replaces
            // any handler held before.
            get { if (GetInstance() == null) return null;  return GetInstance().mSettingsChanged; }
            set { if (GetInstance() != null) GetInstance().mSettingsChanged = value; }
        }
        #endregion public properties
    }
    #endregion
}

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// EventArgs class for SettingsChanged EventHandler
    /// </summary>
    internal class SettingsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ButtonOkClicked fills this with the dialog's own configuration after it has been saved.
        /// </summary>
        Configuration mConfiguration;

        public SettingsChangedEventArgs() : base() { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="config"></param>
        public SettingsChangedEventArgs(Configuration config) : base() { mConfiguration = config; }

        /// <summary>
        /// get the Configuration Object
        /// </summary>
        public Configuration Configuration { get { return mConfiguration; } set { mConfiguration = value; } }
    }
}
//======================================================================================================
namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// Used by SearchLocationClickedHandler signature
    /// </summary>
    [Autodesk.Windows.InternalUseOnly]
    public class SearchLocationClickedEventArgs : EventArgs
    {
        /// <summary>
        /// All four values are set once by the constructor and exposed through getters only.
        /// </summary>
        private string mCategory;
        private string mGroup;
        private string mQuery;
        bool mSearchAll;

        [Autodesk.Windows.InternalUseOnly]
        public SearchLocationClickedEventArgs(bool searchAll, string category, string group, string query)
        {
            // Arguments are stored as given, with no null checks.
            mCategory = category;
            mGroup = group;
            mQuery = query;
            mSearchAll = searchAll;
        }

        [Autodesk.Windows.InternalUseOnly]
        public string SearchCategory { get { return mCategory; } }

        [Autodesk.Windows.InternalUseOnly]
        public string SearchGroup { get { return mGroup; } }

        [Autodesk.Windows.InternalUseOnly]
        public string QueryText { get { return mQuery; } }

        [Autodesk.Windows.InternalUseOnly]
        public bool SearchAll { get { return mSearchAll; } }
    }
}
