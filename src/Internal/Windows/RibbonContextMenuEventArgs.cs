using System;
using System.Windows.Controls;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// Event args for the contextmenuopening event
    /// </summary>
    [InternalUseOnly]
    public class RibbonContextMenuEventArgs : EventArgs
    {
        private System.Windows.Controls.ContextMenu mContextMenu;
        private RibbonContextMenuTarget mnTarget;
        private Autodesk.Windows.RibbonTab mTab;
        private Autodesk.Windows.RibbonPanel mRibbonPanel;
        private Autodesk.Windows.RibbonItem mRibbonItem;
        internal RibbonContextMenuEventArgs(System.Windows.Controls.ContextMenu menu,
            RibbonContextMenuTarget target, 
            Autodesk.Windows.RibbonTab tab, 
            Autodesk.Windows.RibbonPanel panel, 
            Autodesk.Windows.RibbonItem item)
        {
            mContextMenu = menu;
            mnTarget = target;
            mTab = tab;
            mRibbonPanel = panel;
            mRibbonItem = item;
        }
        /// <summary>
        /// Context menu to be displayed to the user.
        /// </summary>
        [InternalUseOnly]
        public System.Windows.Controls.ContextMenu ContextMenu
        {
            get { return mContextMenu; }
            private set{mContextMenu = value;}
        }
        /// <summary>
        /// The area on the ribbon where the context was opened.
        /// </summary>
        [InternalUseOnly]
        public RibbonContextMenuTarget Target
        {
            get { return mnTarget; }
            private set { mnTarget = value; }
        }
        /// <summary>
        /// The tab window in which the context menu was opened, or null if the
        /// context menu was opened on the application button or the quick access toolbar.
        /// </summary>
        [InternalUseOnly]
        public Autodesk.Windows.RibbonTab Tab
        {
            get { return mTab; }
            private set { mTab = value; }
        }
        /// <summary>
        /// The panel on the ribbon in which the context menu was opened, or null if
        /// the context menu was opened on the Application Menu, the Quick Access Toolbar
        /// or the tab item
        /// </summary>
        [InternalUseOnly]
        public Autodesk.Windows.RibbonPanel Panel
        {
            get { return mRibbonPanel; }
            private set { mRibbonPanel = value; }
        }
        /// <summary>
        /// The ribbon item on which the context menu was opened, or null if the
        /// target is not a ribbon item, or is an empty area of the ribbon
        /// </summary>
        [InternalUseOnly]
        public Autodesk.Windows.RibbonItem Item
        {
            get { return mRibbonItem; }
            private set { mRibbonItem = value; }
        }
    }
}
