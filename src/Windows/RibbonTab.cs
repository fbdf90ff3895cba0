/*
 * A tab of the ribbon: a title over an ordered collection of panels. The tab keeps each panel's
 * Tab in step with Panels and keeps a second list, the docked panels, that the tab's panel bar
 * shows: its own visible panels that do not float, then, while it is the active tab, the visible
 * panels of the merged contextual tabs. Panel drags reorder that list, and the tab copies the new
 * order back into Panels. Contextual flags, visibility and activation are forwarded to the
 * ribbon, which filters its tab views on them. The tab is also the persistent object source of
 * its panels and items: their cookies name the nodes under the tab's node in the saved layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    [ContentProperty("Panels")]
    [PublicApi]
    public class RibbonTab : INotifyPropertyChanged, IPersistentObjectSource, IRibbonContentUid
    {
        private string mId;
        private string msUid;
        private string mName;
        private string mTitle;
        private string mKeyTip;
        private TabTheme mTheme;
        private RibbonControl mRibbonControl;
        private RibbonPanelCollection mPanels;
        private RibbonPanelDraggableCollection mDockedPanels;
        private bool mbIsActive;
        private bool mbIsVisible = true;
        private bool mbIsContextualTab;
        private bool mbIsMergedContextualTab;
        private bool mbIsHighlightedForDrop;
        private int mnSuspendPanelOrganizationUpdate;
        private bool mbUpdatingDockedPanels;

        [PublicApi]
        public event PropertyChangedEventHandler PropertyChanged;

        [PublicApi]
        public RibbonTab()
        {
            mPanels = new RibbonPanelCollection(this);
            mPanels.CollectionChanged += new NotifyCollectionChangedEventHandler(Panels_CollectionChanged);
            mDockedPanels = new RibbonPanelDraggableCollection();
            mDockedPanels.Tab = this;
            mDockedPanels.CollectionChanged += new NotifyCollectionChangedEventHandler(DockedPanels_CollectionChanged);
        }

        #region Properties

        string IRibbonContentUid.UID
        {
            get { return msUid; }
            set { msUid = value; }
        }

        [PublicApi]
        public string Id
        {
            get { return mId; }
            set
            {
                if (string.CompareOrdinal(mId, value) == 0)
                    return;

                mId = value;
                NotifyPropertyChanged("Id");
            }
        }

        [PublicApi]
        public string Name
        {
            get { return mName; }
            set
            {
                if (string.CompareOrdinal(mName, value) == 0)
                    return;

                mName = value;
                NotifyPropertyChanged("Name");
            }
        }

        [PublicApi]
        public string Title
        {
            get { return mTitle; }
            set
            {
                if (string.CompareOrdinal(mTitle, value) == 0)
                    return;

                mTitle = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The key tip shown on the tab's button while key tips are at Tab level.
        /// </summary>
        [PublicApi]
        public string KeyTip
        {
            get { return mKeyTip; }
            set
            {
                if (string.CompareOrdinal(mKeyTip, value) == 0)
                    return;

                mKeyTip = value;
                NotifyPropertyChanged("KeyTip");
            }
        }

        /// <summary>
        /// Names the tab's node in the saved layout; a tab without an Id has none and is not saved.
        /// </summary>
        [PrivateUseOnly]
        public string Cookie
        {
            get { return string.IsNullOrEmpty(mId) ? null : "Tab_" + mId; }
        }

        [PublicApi]
        public RibbonPanelCollection Panels
        {
            get { return mPanels; }
        }

        /// <summary>
        /// The panels the tab's panel bar shows (see the file header). Panel drags work on this
        /// list; UpdateDockedPanels rebuilds it.
        /// </summary>
        [PrivateUseOnly]
        public RibbonPanelCollection DockedPanels
        {
            get { return mDockedPanels; }
        }

        /// <summary>
        /// The ribbon whose Tabs holds this tab; the ribbon sets it when the tab is added.
        /// </summary>
        [PublicApi]
        public RibbonControl RibbonControl
        {
            get { return mRibbonControl; }
            internal set
            {
                if (object.ReferenceEquals(mRibbonControl, value))
                    return;

                if (mRibbonControl != null)
                    mRibbonControl.MergedContextualPanels.CollectionChanged -= new NotifyCollectionChangedEventHandler(MergedContextualPanels_CollectionChanged);

                mRibbonControl = value;
                if (mRibbonControl != null)
                    mRibbonControl.MergedContextualPanels.CollectionChanged += new NotifyCollectionChangedEventHandler(MergedContextualPanels_CollectionChanged);

                NotifyPropertyChanged("RibbonControl");
            }
        }

        /// <summary>
        /// The colours of a contextual tab; the ribbon picks a free one when the tab is shown
        /// without one.
        /// </summary>
        [PublicApi]
        [DefaultValue(null)]
        public TabTheme Theme
        {
            get { return mTheme; }
            set
            {
                if (object.ReferenceEquals(mTheme, value))
                    return;

                mTheme = value;
                NotifyPropertyChanged("Theme");
            }
        }

        /// <summary>
        /// Setting true makes a tab that can be activated the ribbon's active tab; setting false on
        /// the active tab lets the ribbon choose another one. Outside a ribbon only the flag is
        /// kept, and the ribbon starts with the first active visible tab.
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsActive
        {
            get { return mbIsActive; }
            set
            {
                if (mRibbonControl == null)
                {
                    IsActiveInternal = value;
                    return;
                }

                if (value && CanActivate)
                    mRibbonControl.ActiveTab = this;
                else if (!value && object.ReferenceEquals(mRibbonControl.ActiveTab, this))
                    mRibbonControl.ActiveTab = null;
            }
        }

        /// <summary>
        /// Sets the flag alone; the ribbon uses it when it changes the active tab.
        /// </summary>
        internal bool IsActiveInternal
        {
            set
            {
                if (mbIsActive == value)
                    return;

                mbIsActive = value;
                NotifyPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Hiding the active tab hands the activation to a neighbour.
        /// </summary>
        [PublicApi]
        [DefaultValue(true)]
        public bool IsVisible
        {
            get { return mbIsVisible; }
            set
            {
                if (mbIsVisible == value)
                    return;

                mbIsVisible = value;
                NotifyPropertyChanged("IsVisible");
                if (mRibbonControl == null)
                    return;

                if (mbIsContextualTab)
                    PrepareTabAsMainOrContextualTab();

                if (!value && mbIsActive)
                    IsActive = false;
            }
        }

        [PublicApi]
        [DefaultValue(false)]
        public bool IsContextualTab
        {
            get { return mbIsContextualTab; }
            set
            {
                if (mbIsContextualTab == value)
                    return;

                mbIsContextualTab = value;
                NotifyPropertyChanged("IsContextualTab");
                PrepareTabAsMainOrContextualTab();
            }
        }

        /// <summary>
        /// A merged contextual tab has no tab of its own: its panels show after the active tab's.
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsMergedContextualTab
        {
            get { return mbIsMergedContextualTab; }
            set
            {
                if (mbIsMergedContextualTab == value)
                    return;

                mbIsMergedContextualTab = value;
                NotifyPropertyChanged("IsMergedContextualTab");
                PrepareTabAsMainOrContextualTab();
            }
        }

        /// <summary>
        /// A visible tab can be activated unless it is merged into the others.
        /// </summary>
        internal bool CanActivate
        {
            get { return mbIsVisible && !(mbIsContextualTab && mbIsMergedContextualTab); }
        }

        /// <summary>
        /// Set while panels dragged from another tab are over this tab's button.
        /// </summary>
        [PrivateUseOnly]
        public bool IsHighlightedForDrop
        {
            get { return mbIsHighlightedForDrop; }
            set
            {
                if (mbIsHighlightedForDrop == value)
                    return;

                mbIsHighlightedForDrop = value;
                NotifyPropertyChanged("IsHighlightedForDrop");
            }
        }

        #endregion

        #region Find

        /// <summary>
        /// Returns the first panel, in Panels order, whose source has the Id (ordinal comparison).
        /// </summary>
        [InternalUseOnly]
        public RibbonPanel FindPanel(string id)
        {
            foreach (RibbonPanel panel in mPanels)
            {
                if (panel.Source != null && string.CompareOrdinal(panel.Source.Id, id) == 0)
                    return panel;
            }

            return null;
        }

        /// <summary>
        /// Returns the first item with the Id in the panels' items and their nested groups;
        /// parentPanel is the panel holding it, null when nothing is found.
        /// </summary>
        [InternalUseOnly]
        public RibbonItem FindItem(string id, out RibbonPanel parentPanel)
        {
            parentPanel = null;
            foreach (RibbonPanel panel in mPanels)
            {
                if (panel.Source == null)
                    continue;

                foreach (RibbonItem item in panel.Source.ItemsRecursive)
                {
                    if (string.CompareOrdinal(item.Id, id) == 0)
                    {
                        parentPanel = panel;
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the panel that holds this very item, or null.
        /// </summary>
        [InternalUseOnly]
        public RibbonPanel FindParent(RibbonItem item)
        {
            foreach (RibbonPanel panel in mPanels)
            {
                if (panel.Source == null)
                    continue;

                foreach (RibbonItem panelItem in panel.Source.ItemsRecursive)
                {
                    if (object.ReferenceEquals(panelItem, item))
                        return panel;
                }
            }

            return null;
        }

        #endregion

        #region Cookies and state

        /// <summary>
        /// Null (or the tab itself) gives the tab's cookie; a panel of the tab gives "Panel_"
        /// and its source Id; an item of the tab gives its own cookie; anything else gives null.
        /// </summary>
        [PrivateUseOnly]
        public string GetCookieForObject(object obj)
        {
            if (obj == null || object.ReferenceEquals(obj, this))
                return Cookie;

            RibbonPanel panel = obj as RibbonPanel;
            if (panel != null)
                return mPanels.Contains(panel) ? GetPanelCookie(panel) : null;

            RibbonItem item = obj as RibbonItem;
            if (item != null && FindParent(item) != null)
                return item.Cookie;

            return null;
        }

        [PrivateUseOnly]
        public object GetObjectFromCookie(string cookie)
        {
            if (string.IsNullOrEmpty(cookie))
                return null;

            if (string.CompareOrdinal(cookie, Cookie) == 0)
                return this;

            foreach (RibbonPanel panel in mPanels)
            {
                if (string.CompareOrdinal(cookie, GetPanelCookie(panel)) == 0)
                    return panel;
            }

            foreach (RibbonPanel panel in mPanels)
            {
                if (panel.Source == null)
                    continue;

                foreach (RibbonItem item in panel.Source.ItemsRecursive)
                {
                    if (string.CompareOrdinal(cookie, item.Cookie) == 0)
                        return item;
                }
            }

            return null;
        }

        static string GetPanelCookie(RibbonPanel panel)
        {
            if (panel.Source == null || string.IsNullOrEmpty(panel.Source.Id))
                return null;

            return "Panel_" + panel.Source.Id;
        }

        /// <summary>
        /// Writes into the filer's current node (the tab's node): the tab's visibility and
        /// activation, then one Panel node per panel with a cookie, in Panels order. A contextual
        /// tab's visibility and activation belong to the host, so they are not written.
        /// </summary>
        internal void CaptureState(XmlFiler filer)
        {
            if (!mbIsContextualTab)
            {
                filer.WriteBoolean("IsVisible", mbIsVisible);
                filer.WriteBoolean("IsActive", mbIsActive);
            }

            Collection<XmlNode> nodeOrder = new Collection<XmlNode>();
            foreach (RibbonPanel panel in mPanels)
            {
                string cookie = GetPanelCookie(panel);
                if (cookie == null)
                    continue;

                filer.PushCurrentNode();
                filer.CreateNode("Panel", cookie);
                filer.WriteBoolean("IsVisible", panel.IsVisible);
                filer.WriteBoolean("IsFloating", panel.IsFloating);
                filer.WriteInt("FloatingGroup", panel.FloatingGroup);
                filer.WriteInt("FloatingOrder", panel.FloatingOrder);
                filer.WriteEnum("FloatingOrientation", typeof(Orientation), panel.FloatingOrientation);
                filer.WriteDouble("FloatingLocationX", panel.InitialFloatingLocation.X);
                filer.WriteDouble("FloatingLocationY", panel.InitialFloatingLocation.Y);
                nodeOrder.Add(filer.CurrentNode);
                filer.PopCurrentNode();
            }

            if (nodeOrder.Count > 0)
                filer.SetNodeOrder(nodeOrder);
        }

        /// <summary>
        /// Reads what CaptureState wrote, from the filer's current node, which it leaves current.
        /// Saved panels take the saved order among the places they hold in Panels; panels the
        /// layout does not know stay where they are. Docked and floating panels are rebuilt once.
        /// </summary>
        internal void ApplyState(XmlFiler filer)
        {
            bool value = false;
            if (!mbIsContextualTab)
            {
                if (filer.ReadBoolean("IsVisible", ref value))
                    IsVisible = value;
                if (filer.ReadBoolean("IsActive", ref value) && value)
                    IsActive = true;
            }

            filer.PushCurrentNode();
            if (filer.MoveToFirstChild())
            {
                SuspendPanelOrganizationUpdate();
                List<RibbonPanel> order = new List<RibbonPanel>();
                do
                {
                    RibbonPanel panel = GetObjectFromCookie(filer.CurrentNodeCookie) as RibbonPanel;
                    if (panel == null)
                        continue;

                    int number = 0;
                    double x = 0, y = 0;
                    object orientation = null;
                    if (filer.ReadBoolean("IsVisible", ref value))
                        panel.IsVisible = value;
                    if (filer.ReadBoolean("IsFloating", ref value))
                        panel.IsFloating = value;
                    if (filer.ReadInt("FloatingGroup", ref number))
                        panel.FloatingGroup = number;
                    if (filer.ReadInt("FloatingOrder", ref number))
                        panel.FloatingOrder = number;
                    if (filer.ReadEnum("FloatingOrientation", typeof(Orientation), ref orientation))
                        panel.FloatingOrientation = (Orientation)orientation;
                    if (filer.ReadDouble("FloatingLocationX", ref x) && filer.ReadDouble("FloatingLocationY", ref y))
                        panel.InitialFloatingLocation = new System.Windows.Point(x, y);

                    order.Add(panel);
                }
                while (filer.MoveToNextSibling());

                ReorderPanels(order);
                ResumePanelOrganizationUpdate(true);
            }

            filer.PopCurrentNode();
        }

        #endregion

        #region Panel organization

        /// <summary>
        /// Gives the panels in order the places in Panels that they hold between them, in that
        /// order. Example: Panels [A, H, B, C] and order [C, A, B] give [C, H, A, B].
        /// </summary>
        void ReorderPanels(IList<RibbonPanel> order)
        {
            List<int> places = new List<int>();
            foreach (RibbonPanel panel in order)
                places.Add(mPanels.IndexOf(panel));
            places.Sort();

            List<RibbonPanel> newOrder = new List<RibbonPanel>(mPanels);
            for (int i = 0; i < order.Count; i++)
                newOrder[places[i]] = order[i];

            for (int i = 0; i < newOrder.Count; i++)
            {
                int index = mPanels.IndexOf(newOrder[i]);
                if (index != i)
                    mPanels.Move(index, i);
            }
        }

        /// <summary>
        /// Suspend and resume calls nest; while suspended, panel changes do not rebuild the docked
        /// panels or the ribbon's floating frames, and ResumePanelOrganizationUpdate(true) rebuilds
        /// them once the last suspend is resumed.
        /// </summary>
        internal void SuspendPanelOrganizationUpdate()
        {
            ++mnSuspendPanelOrganizationUpdate;
        }

        internal void ResumePanelOrganizationUpdate(bool bUpdateNow)
        {
            --mnSuspendPanelOrganizationUpdate;
            if (bUpdateNow)
                OrganizePanels();
        }

        /// <summary>
        /// Called when the tab's panels change, or a panel's visibility or floating state does.
        /// </summary>
        internal void OrganizePanels()
        {
            if (mnSuspendPanelOrganizationUpdate > 0)
                return;

            UpdateDockedPanels();
            if (mRibbonControl == null)
                return;

            if (mbIsContextualTab && mbIsMergedContextualTab)
                mRibbonControl.UpdateMergedContextualPanels();

            mRibbonControl.UpdateFloatingPanels();
        }

        /// <summary>
        /// Brings DockedPanels to the visible panels that do not float, followed, while this is
        /// the active tab, by the visible merged contextual panels. Panels already in the list are
        /// moved rather than removed and added again, and drop indicators keep their places.
        /// </summary>
        internal void UpdateDockedPanels()
        {
            List<RibbonPanel> docked = new List<RibbonPanel>();
            foreach (RibbonPanel panel in mPanels)
            {
                if (panel.IsVisible && !panel.IsFloating)
                    docked.Add(panel);
            }

            if (mRibbonControl != null && object.ReferenceEquals(mRibbonControl.ActiveTab, this))
            {
                foreach (RibbonPanel panel in mRibbonControl.MergedContextualPanels)
                {
                    if (panel.IsVisible && !panel.IsFloating)
                        docked.Add(panel);
                }
            }

            mbUpdatingDockedPanels = true;
            for (int i = mDockedPanels.Count - 1; i >= 0; i--)
            {
                if (!mDockedPanels[i].IsDropIndicator && !docked.Contains(mDockedPanels[i]))
                    mDockedPanels.RemoveAt(i);
            }

            int at = 0;
            foreach (RibbonPanel panel in docked)
            {
                while (at < mDockedPanels.Count && mDockedPanels[at].IsDropIndicator)
                    at++;

                int index = mDockedPanels.IndexOf(panel);
                if (index < 0)
                    mDockedPanels.Insert(at, panel);
                else if (index != at)
                    mDockedPanels.Move(index, at);

                at++;
            }

            mbUpdatingDockedPanels = false;
        }

        void Panels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries the removed panels in the ribbon's own event args.
            IList oldItems = e.OldItems;
            RibbonNotifyCollectionChangedEventArgs rbe = e as RibbonNotifyCollectionChangedEventArgs;
            if (oldItems == null && rbe != null)
                oldItems = rbe.ResetItems;

            if (oldItems != null)
            {
                foreach (RibbonPanel panel in oldItems)
                {
                    if (object.ReferenceEquals(panel.Tab, this) && !mPanels.Contains(panel))
                        panel.Tab = null;
                }
            }

            if (e.NewItems != null)
            {
                foreach (RibbonPanel panel in e.NewItems)
                {
                    panel.Tab = this;
                    panel.IsContextualPanel = mbIsContextualTab;
                    panel.IsMergedContextualPanel = mbIsContextualTab && mbIsMergedContextualTab;
                }
            }

            OrganizePanels();
        }

        /// <summary>
        /// A drop inside the docked panels (not one made by UpdateDockedPanels) sets their order;
        /// the tab's own panels take that order in Panels.
        /// </summary>
        void DockedPanels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (mbUpdatingDockedPanels || e.NewItems == null)
                return;

            List<RibbonPanel> order = new List<RibbonPanel>();
            foreach (RibbonPanel panel in mDockedPanels)
            {
                if (object.ReferenceEquals(panel.Tab, this) && mPanels.Contains(panel))
                    order.Add(panel);
            }

            SuspendPanelOrganizationUpdate();
            ReorderPanels(order);
            ResumePanelOrganizationUpdate(false);
        }

        void MergedContextualPanels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (mRibbonControl != null && object.ReferenceEquals(mRibbonControl.ActiveTab, this))
                UpdateDockedPanels();
        }

        /// <summary>
        /// Marks the panels with the tab's contextual flags and, in a ribbon, gives a contextual
        /// tab a theme and refilters the ribbon's main and merged tab views, which filter on
        /// these flags.
        /// </summary>
        internal void PrepareTabAsMainOrContextualTab()
        {
            foreach (RibbonPanel panel in mPanels)
            {
                panel.IsContextualPanel = mbIsContextualTab;
                panel.IsMergedContextualPanel = mbIsContextualTab && mbIsMergedContextualTab;
            }

            if (mRibbonControl == null)
                return;

            if (mbIsContextualTab)
                mRibbonControl.SetContextualTabTheme(this);

            mRibbonControl.MainTabs.Refresh();
            mRibbonControl.MergedContextualTabs.Refresh();
        }

        /// <summary>
        /// The smallest positive floating group number no panel uses: the ribbon's count over all
        /// its tabs, or this tab's alone outside a ribbon.
        /// </summary>
        internal int GetNewFloatingGroup()
        {
            if (mRibbonControl != null)
                return mRibbonControl.GetNewFloatingGroup();

            for (int group = 1; group < int.MaxValue; group++)
            {
                bool isUsed = false;
                foreach (RibbonPanel panel in mPanels)
                {
                    if (panel.FloatingGroup == group)
                    {
                        isUsed = true;
                        break;
                    }
                }

                if (!isUsed)
                    return group;
            }

            return 0;
        }

        #endregion

        #region Activation

        /// <summary>
        /// Called by the ribbon once this is the active tab: the merged contextual panels join the
        /// docked panels.
        /// </summary>
        internal void Activate()
        {
            UpdateDockedPanels();
        }

        /// <summary>
        /// Called by the ribbon when another tab becomes active: slide-outs close and the merged
        /// contextual panels leave the docked panels.
        /// </summary>
        internal void Deactivate()
        {
            UnpinAndCloseSlideOut();
            UpdateDockedPanels();
        }

        internal void UnpinAndCloseSlideOut()
        {
            foreach (RibbonPanel panel in mPanels)
                panel.UnpinAndCloseSlideOut();
        }

        /// <summary>
        /// Reports a tab click as a usage waypoint with the titles of the tab left and the tab
        /// clicked and the time, when the reporting wrapper is initialized and active.
        /// </summary>
        internal void MC3InstrumentTabClick(string oldTabTitle)
        {
            if (!MC3DotNetWrapper.mgMLStaticUtil.IsMC3Initialized()
                || !MC3DotNetWrapper.mgMLFacade.IsMC3Active())
                return;

            MC3DotNetWrapper.mgMLWaypoint waypoint = new MC3DotNetWrapper.mgMLWaypoint("COMMON.ADW.RIBBON_TAB_CLICK");
            MC3DotNetWrapper.mgMLState state = new MC3DotNetWrapper.mgMLState("COMMON.ADW.RIBBON_TAB");
            state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute("COMMON.ADW.RIBBON_TAB_FROM", oldTabTitle));
            state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute("COMMON.ADW.RIBBON_TAB_TO", Title));
            state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute("COMMON.ADW.RIBBON_TAB_TIMESTAMP", string.Format("{0:F}", DateTime.Now)));
            waypoint.AddState(state);
            MC3DotNetWrapper.mgMLFacade.WaypointReached(waypoint);
        }

        #endregion

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
