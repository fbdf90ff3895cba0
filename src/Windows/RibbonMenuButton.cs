/*
 * Ribbon list button used as a plain menu. The constructor fixes the menu style with no split part
 * and no current-item synchronization. The Items handler throws for any added item that is not a
 * RibbonMenuItem or a RibbonSeparator.
 */
using System;
using System.Collections.Specialized;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Menu Button item
    /// </summary>
    [PublicApi]
    public class RibbonMenuButton : RibbonListButton
    {
        #region Constructor

        /// <summary>
        /// Creates RibbonMenuButton instance
        /// </summary>
        public RibbonMenuButton()
            : base()
        {
            ListButtonStyle = RibbonListButtonStyle.MenuButton;
            IsSynchronizedWithCurrentItem = false;
            IsSplit = false;
            this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }
        #endregion


        #region Events

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                // Removals and resets have no NewItems, so only additions are checked.
                return;
            }

            foreach (RibbonItem item in e.NewItems)
            {
                // Stricter than the checklist and split buttons, which accept any
                // RibbonCommandItem; here a general command item is refused.
                if (!(item is RibbonMenuItem) && !(item is RibbonSeparator))
                {
                    throw new InvalidOperationException("Attempting to add invalid object in RibbonMenuButton.Items collection. Valid objects are RibbonMenuItem and RibbonSeparator.");
                }
            }
        }

        #endregion

    }
}
