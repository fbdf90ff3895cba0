using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a collection of <see cref="RibbonPanel"/> objects. RibbonTab.Panels is one, and
    /// a collection made for a tab keeps that tab (and, once set, the ribbon that hosts it) so
    /// that subclasses can fill themselves from it. A plain collection is also the payload of a
    /// panel drag-and-drop.
    /// </summary>
    [PublicApi]
    public class RibbonPanelCollection : RibbonObservableCollection<RibbonPanel>
    {
        private RibbonTab mTab;
        private RibbonControl mRibbon;

        [PublicApi]
        public RibbonPanelCollection()
        {
        }

        internal RibbonPanelCollection(RibbonTab tab)
        {
            mTab = tab;
        }

        internal RibbonTab Tab
        {
            get { return mTab; }
            set { mTab = value; }
        }

        internal RibbonControl Ribbon
        {
            get { return mRibbon; }
            set { mRibbon = value; }
        }

        /// <summary>
        /// Fills the collection from its source: the base takes every panel of the tab, a subclass
        /// picks the panels it shows. Not called from the constructor, because a subclass sets
        /// Ribbon only after the base constructor has run.
        /// </summary>
        protected virtual void InitializeHelper()
        {
            if (mTab == null || object.ReferenceEquals(mTab.Panels, this))
                return;

            foreach (RibbonPanel panel in mTab.Panels)
                Add(panel);
        }
    }
}
