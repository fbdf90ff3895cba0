using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// One row of items of a panel source or a row panel, as split by RibbonRowCollection.
    /// It is a DependencyObject so that the template element generated for it can be found from it.
    /// </summary>
    [PublicApi]
    public class RibbonRow : DependencyObject
    {
        private RibbonItemCollection mItems = new RibbonItemCollection();
        private bool mbIsInSlideoutPanel;

        internal RibbonRow(bool isInSlideoutPanel)
        {
            mbIsInSlideoutPanel = isInSlideoutPanel;
        }

        /// <summary>
        /// True for the rows after a RibbonPanelBreak, which show in the panel's slide-out.
        /// </summary>
        [PublicApi]
        public bool IsInSlideoutPanel
        {
            get { return mbIsInSlideoutPanel; }
        }

        [PublicApi]
        public RibbonItemCollection Items
        {
            get { return mItems; }
        }
    }
}
