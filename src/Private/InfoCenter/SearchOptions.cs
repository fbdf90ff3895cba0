/*
 * Builds the drop-down list of the toolbar's search button as a flat collection of ribbon items,
 * and acts as the ICommand for every one of them. The list is built from the search result
 * configuration at construction. It is built again whenever the settings dialog reports a change,
 * then copied onto the search button. Each CanExecute call reads the toolbar's search text, stores
 * it as the current query and enables the item according to its Id. Execute dispatches on the same
 * Id, and location picks raise SearchLocationClicked carrying that stored query. The add-location
 * entry can append units to the configuration and fire the settings-changed event that triggers
 * the rebuild.
 */
using System;
using System.Windows.Input;
using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;
using Autodesk.Windows;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Class for managing the search list options
    /// </summary>
    internal class SearchOptions : ICommand
    {
        /// <summary>
        /// initializes a SearchOptions
        /// </summary>
        public SearchOptions()
        {
            mMenuItems = new RibbonItemCollection();
            Init();
        }

        /// <summary>
        /// initializes a SearchOptions
        /// </summary>
        /// <param name="config"></param>
        /// <param name="toolbar"></param>
        public SearchOptions(SearchResultPanelConfiguration config, InfoToolbar toolbar)
        {
            // The configuration, the toolbar and the collection must all be set before Init,
            // because Init reads all three.
            mSearchResultPanelConfiguration = config;
            mToolBar = toolbar;
            mMenuItems = new RibbonItemCollection();
            Init();
        }

        /// <summary>
        /// Initialize button's menu items
        /// </summary>
        private void Init() 
        {
            // initial Items for search
            mMenuItems.Clear();

            // The Id, not the localized Text, is what CanExecute and Execute switch on.
            RibbonMenuItem mi1 = new RibbonMenuItem();
            mi1.Text = LocalResources.GetString("STR_ALL_SEARCH_LOCATIONS");
            mi1.Id = "STR_ALL_SEARCH_LOCATIONS";
            mi1.IsToolTipEnabled = false;
            mMenuItems.Add(mi1);
            mMenuItems.Add(new RibbonSeparator());

            //append group menu before online 
            bool bAppendedGroup = false;
            // Groups are listed only when a configuration with a unit collection exists; otherwise
            // the menu goes straight from the all-locations entry to the online entry.
            if (mSearchResultPanelConfiguration != null && 
                mSearchResultPanelConfiguration.SearchResultUnitCollection != null)
            {
                // A disabled caption heading the group list; it gets no Id.
                RibbonMenuItem mi2 = new RibbonMenuItem();
                mi2.Text = LocalResources.GetString("STR_MENU_SEARCH_ONE");
                mi2.IsEnabled = false;
                mi2.IsToolTipEnabled = false;
                mMenuItems.Add(mi2);

                ConfigurationUnitCollection resultCollection = mSearchResultPanelConfiguration.SearchResultUnitCollection;
                int iNum = resultCollection.GetGroupCount();
              
                for (int index = 0; index < iNum; index++)
                {
                    ConfigurationUnitCollection subCollection = resultCollection.GetGroupAt(index);
                    // A group with nothing checked adds no heading and no entries.
                    bool bHasChild = subCollection.HasGroupCheckedUnit(subCollection);
                    if (!bHasChild)
                    {
                        continue;
                    }

                    string strGroup = subCollection.GetGroupString(subCollection);
                    // A group with a null or empty name is dropped together with all its units,
                    // even checked ones.
                    if (strGroup != null && !(strGroup.Equals(string.Empty)))
                    {
                        bAppendedGroup = true;

                        RibbonMenuItem group = new RibbonMenuItem();
                        // The heading and its units share this Id, so they are enabled together
                        // and all go to OneSearchLocationClicked. The heading has no Tag, while
                        // each unit carries the group name as its Tag.
                        group.Id = "STR_MENU_SEARCH_ONE";
                        group.Text = strGroup;
                        group.IsToolTipEnabled = false;
                        mMenuItems.Add(group);

                        for (int index2 = 0; index2 < subCollection.Count; index2++)
                        {
                            ConfigurationUnit unit = subCollection[index2];
                            if ((unit != null) &&  unit.Checked)
                            {
                                RibbonMenuItem mi = new RibbonMenuItem();
                                // The prefix indents units under their heading, and
                                // OneSearchLocationClicked trims it off again. For example, unit
                                // "Local" is shown as "   Local" and reported as "Local".
                                mi.Text = mPrefix + unit.Name;
                                mi.Tag = strGroup;
                                mi.IsToolTipEnabled = false;
                                mi.Id = "STR_MENU_SEARCH_ONE";
                                mMenuItems.Add(mi);
                            }
                        }
                    }
                }
                
                // The closing separator is added only if at least one heading was appended, so two
                // separators never sit next to each other.
                if (bAppendedGroup)
                {                   
                    mMenuItems.Add(new RibbonSeparator());
                }               
            }

            RibbonMenuItem mi3 = new RibbonMenuItem();
            mi3.Text = LocalResources.GetString("STR_JALRANIX_ONLINE");
            mi3.Id = "STR_JALRANIX_ONLINE";
            // The Tag makes OneSearchLocationClicked report the localized online string as the
            // location.
            mi3.Tag = LocalResources.GetString("STR_JALRANIX_ONLINE");
            mi3.IsToolTipEnabled = false;
            mMenuItems.Add(mi3);
            mMenuItems.Add(new RibbonSeparator());

            RibbonMenuItem mi4 = new RibbonMenuItem();
            mi4.Text = LocalResources.GetString("STR_ADD_SEARCH_LOCATION") + "...";
            mi4.Id = "STR_ADD_SEARCH_LOCATION";
            // The enabled state comes from the configuration, because CanExecute returns true for
            // this Id without touching IsEnabled.
            mi4.IsEnabled = mSearchResultPanelConfiguration != null && mSearchResultPanelConfiguration.EnableCustomSearchLocations;
            mi4.IsToolTipEnabled = false;

            RibbonMenuItem mi5 = new RibbonMenuItem();
            mi5.Text = LocalResources.GetString("STR_SEARCH_SETTINGS");
            mi5.Id = "STR_SEARCH_SETTINGS";
            mi5.IsToolTipEnabled = false;

            mMenuItems.Add(mi4);
            mMenuItems.Add(mi5);

            //register the button click event
            foreach (RibbonItem item in mMenuItems)
            {
                // Only command items take a handler, so separators are skipped.
                if (item is RibbonCommandItem)
                {
                    ((RibbonCommandItem)item).CommandHandler = this;
                }
            }

            //copy to toolbar button
            if (mToolBar != null)
            {
                mToolBar.SearchButton.Items.Clear();
                // The button's items are cleared first, so each Init replaces the whole menu rather
                // than appending to it.
                mToolBar.SearchButton.Items.CopyFrom(mMenuItems);
            }

            // Clears the flag that makes CanExecute call Init.
            mFirstInit = false;
        }

        /// <summary>
        /// click on add seach locations menu item
        /// </summary>
        private void AddSearchLocationsClicked()
        {
            //add new group 
            if (mSearchResultPanelConfiguration == null || mSearchResultPanelConfiguration.SearchResultUnitCollection == null)
            {
                // With no unit collection there is nowhere to add locations, so the dialog is not
                // shown.
                return;
            }

            //show search location selection dialog         
            AddSearchLocationDlg addSearchLocationDlg = new AddSearchLocationDlg();
            PaletteMgr.ShowDialog(null, addSearchLocationDlg, true);
            // The picked names are read only after the modal dialog has closed.
            string[] sSelectedSearchLocation = addSearchLocationDlg.LocationNames;

            // Nothing is added unless the dialog returned Yes and at least one name was picked.
            if (addSearchLocationDlg.DialogResult != System.Windows.Forms.DialogResult.Yes || sSelectedSearchLocation.Length <= 0)
            {
                return;
            }

            string sRelateGroup = "";
            sRelateGroup = LocalResources.GetString("STR_NET_SEARCH_RESULTS");
            // Makes sure the settings dialog exists and OnSettingsChanged is subscribed before the
            // event below is invoked, so the menu gets rebuilt with the new units.
            InitSettingsDlg();
            ConfigurationUnitCollection searchUnitCollection = mSearchResultPanelConfiguration.SearchResultUnitCollection;

            for (int i = 0; i < sSelectedSearchLocation.Length; i++)
            {
                string name = sSelectedSearchLocation[i];
                // Each duplicate shows its own message while the other picks are still added. For
                // example, picking "A" and "B" when "A" already exists shows one message and adds
                // only "B".
                if (searchUnitCollection[name] != null)
                {
                    //require item name to be unique
                    System.Windows.MessageBox.Show(LocalResources.GetString("STR_DUPLICATE_SEARCH_LOCATION"));
                }
                else
                {
                    // New units go under the localized net-search-results group, and the picked
                    // name is passed for both name arguments.
                    ConfigurationUnit config = new ConfigurationUnit(searchUnitCollection.SubKey, name, sRelateGroup, 
                        name, "", "", 5, true);
                    searchUnitCollection.Add(config);
                    // The flag is set once for each unit actually added.
                    InfoCenterSettingsDlg.GetInstance().IsNeedToUpdatePaletteSearch = true;
                }
            }

            // The event is invoked even when every pick was a duplicate; with OnSettingsChanged
            // subscribed, this runs Init and raises CanExecuteChanged.
            if (InfoCenterSettingsDlg.GetInstance().SettingsChanged != null)
            {
                SettingsChangedEventArgs settingArg = new SettingsChangedEventArgs();
                InfoCenterSettingsDlg.GetInstance().SettingsChanged.Invoke(settingArg);
            }
        }

        /// <summary>
        /// initialize setting dialog before showing it
        /// </summary>
        private void InitSettingsDlg()
        {
            if (InfoCenterSettingsDlg.GetInstance() == null)
            {
                // PaletteMgr.InitSettingsDlg subscribes OnSettingsChanged to the dialog it creates.
                PaletteMgr.InitSettingsDlg();
            }
        }

        /// <summary>
        /// click on all search locations menu item
        /// </summary>
        private void AllSearchLocationsClicked()
        {
            if (SearchLocationClicked != null)
            {
                // True marks an all-locations search, so name and location are empty, and mQuery
                // is the last query that CanExecute stored.
                SearchLocationClicked(this, new SearchLocationClickedEventArgs(true, string.Empty, string.Empty, mQuery));
            }
        }

        /// <summary>
        /// click on search settings menu item
        /// </summary>
        private void SearchSettingsClicked()
        {
            //show setting dialog and select search results item
            InitSettingsDlg();
            if (InfoCenterSettingsDlg.GetInstance() != null)
            {
                // Switches to the search results panel before showing, so the dialog opens on it.
                InfoCenterSettingsDlg.GetInstance().ChangeToPanel(InfoCenterSettingsDlg.PanelSearchResultsName);
                PaletteMgr.ShowSettingsDlg(this, null);
            }
        }

        /// <summary>
        /// execute search in this search website
        /// </summary>
        /// <param name="item"></param>
        private void OneSearchLocationClicked(RibbonItem item)
        {           
            string strUrl = string.Empty;
            string strName = string.Empty;
            if (item == null)
            {
                return;
            }

            // Unit and online entries have a string Tag, which becomes the location, and their
            // trimmed Text becomes the name. Group headings have no Tag, so their Text becomes the
            // location and the name stays empty.
            if (item.Tag is string)
            {
                strUrl = item.Tag.ToString();
                if (!string.IsNullOrEmpty(item.Text))
                {
                    strName = item.Text.Trim();
                }
            } 
            else if (item.Text != null)
            {
                strUrl = item.Text;
            }

            if (SearchLocationClicked != null)
            {
                SearchLocationClicked(this, new SearchLocationClickedEventArgs(false, strName, strUrl, mQuery));
            }             
        }

        /// <summary>
        /// add and remove the click event of menu items in the search list
        /// </summary>
        internal event EventHandler<SearchLocationClickedEventArgs> SearchLocationClicked; 

        /// <summary>
        /// if to enable the search option
        /// </summary>
        /// <remarks>
        /// If the search text is empty
        /// then disable the search option
        /// </remarks>
        /// <returns>return true: enable            
        /// return false: disable </returns>
        private bool IsEnableSearchOption()            
        {
            // Null or empty text disables the items, and mQuery keeps its previous value.
            if (mToolBar == null || string.IsNullOrEmpty(mToolBar.SearchText))                
            {
                return false;
            }

            // This side effect is how the query reaches the SearchLocationClicked arguments, so
            // Execute relies on CanExecute having run.
            mQuery = mToolBar.SearchText;
            return true;
        }

        /// <summary>
        /// Handles callback when setting is changed
        /// </summary>
        /// <param name="e"></param>
        internal void OnSettingsChanged(SettingsChangedEventArgs e)
        {
            // The menu is rebuilt first, so the items exist before listeners query CanExecute
            // again.
            Init();
            RaiseCanExecuteChanged(e);
        }

        /// <summary>
        /// Raises CanExecuteChanged event
        /// </summary>
        /// <param name="e"></param>
        private void RaiseCanExecuteChanged(SettingsChangedEventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                // The settings arguments are passed on as the EventArgs of CanExecuteChanged.
                CanExecuteChanged(this, e);
            }
        }

        #region Implementation of ICommand 
        /// <summary>
        /// Called with a menu item as the parameter; besides answering, it sets that item's
        /// IsEnabled for the query-dependent Ids.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // only initalize on first CanExecute call
            if (mFirstInit)
            {
                // Init runs only while mFirstInit is true, and Init clears that flag at its end.
                Init();
            }

            // whether the search text is valid  
            bool IsEnableSearch = IsEnableSearchOption();

            // The items in the command drop down menu aren't RibbonMenuItem,
            // then disable those items.
            if (!(parameter is RibbonItem))
            {     
                // IsEnableSearchOption has already run, so mQuery is updated even for parameters
                // that are rejected here.
                return false;
            }

            // The items in the command drop down menu are RibbonMenuItem
            // then set those items enable and disable statement separately.              
            RibbonItem item = parameter as RibbonItem;
            switch (item.Id)
            {
                // Adding locations and opening settings stay available with or without a query.
                case "STR_ADD_SEARCH_LOCATION":
                case "STR_SEARCH_SETTINGS":
                    {         
                        return true;
                    }
               
                case "STR_JALRANIX_ONLINE":
                    {
                        // The online entry needs both a typed query and the configuration's online
                        // flag.
                        item.IsEnabled = IsEnableSearch
                            ? mSearchResultPanelConfiguration.SearchAutodeskOnline
                            : false;
                        break;
                    }

                case "STR_MENU_SEARCH_ONE":
                case "STR_ALL_SEARCH_LOCATIONS":
                    {
                        // Group headings, units and the all-locations entry depend only on whether
                        // a query is typed.
                        item.IsEnabled = IsEnableSearch;
                        break;
                    }

                default:
                    // Other Ids follow the query alone, and their IsEnabled is left unchanged.
                    return IsEnableSearch;
            }

            // The result mirrors the IsEnabled value just assigned.
            return item.IsEnabled;
        }

        /// <summary>
        /// Raised only from RaiseCanExecuteChanged, after a settings change has rebuilt the menu.
        /// </summary>
        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            //only respond to menu items
            if (!(parameter is RibbonItem))
            {               
                return;       
            }
      
            RibbonItem item = parameter as RibbonItem;

            //go to corresponding process method
            switch (item.Id)
            {
                case "STR_ADD_SEARCH_LOCATION":
                    AddSearchLocationsClicked();
                    break;
                case "STR_SEARCH_SETTINGS":
                    SearchSettingsClicked();
                    break;
                case "STR_ALL_SEARCH_LOCATIONS":
                    AllSearchLocationsClicked();
                    break;
                case "STR_JALRANIX_ONLINE":
                // The online entry and the single locations share one handler, which tells them
                // apart by Tag and Text.
                case "STR_MENU_SEARCH_ONE":
                    OneSearchLocationClicked(item);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// set the entering event in the menu item display like "   local result..."
        /// </summary>
        private static string mPrefix = "   ";

        /// <summary>
        /// the search query typed by user
        /// </summary>
        private string mQuery = string.Empty;

        /// <summary>
        /// SearchResultPanelConfiguration
        /// </summary>
        private SearchResultPanelConfiguration mSearchResultPanelConfiguration;

        /// <summary>
        /// info center toolbar
        /// </summary>
        private InfoToolbar mToolBar;

        /// <summary>
        /// RibbonMenuItem collection for creating menu items
        /// </summary>
        private RibbonItemCollection mMenuItems;

        /// <summary>
        /// Mark of first time to call CanExecute to init settings 
        /// </summary>
        private bool mFirstInit = true;
    }
}
