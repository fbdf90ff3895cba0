/*
 * Ribbon list button whose drop-down works as a checklist. The constructor fixes the style and
 * turns off both split mode and current-item synchronization. The Items handler admits only
 * command items and separators and makes non-menu command items checkable. OnCurrentChanging keeps
 * a menu item from becoming Current.
 */
using System;
using System.Collections.Specialized;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Checklist Button item
    /// </summary>
    [PublicApi]
    public class RibbonChecklistButton : RibbonListButton
    {
        #region Constructor

        /// <summary>
        /// Creates RibbonChecklistButton instance
        /// </summary>
        public RibbonChecklistButton()
            : base()
        {
            ListButtonStyle = RibbonListButtonStyle.ChecklistButton;
            IsSynchronizedWithCurrentItem = false;
            IsSplit = false;
            // From this point on, every addition to Items is validated by Items_CollectionChanged.
            this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs the base handler first, then overrides its outcome: if a RibbonMenuItem was
        /// proposed as the new Current, NewValue is reset to the existing Current, so picking a
        /// menu entry leaves Current unchanged.
        /// </summary>
        [PrivateUseOnly]
        protected override void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
        {
            base.OnCurrentChanging(args);
            if (args.NewValue is RibbonMenuItem)
            {
                args.NewValue = this.Current;
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset notifications carry no NewItems, so there is nothing to validate.
            if (e.NewItems == null)
            {
                return;
            }

            foreach (RibbonItem item in e.NewItems)
            {
                RibbonCommandItem commandItem = item as RibbonCommandItem;
                // A command item passes, and RibbonSeparator is the only other type allowed;
                // anything else throws.
                if (commandItem == null && !(item is RibbonSeparator))
                {
                    throw new InvalidOperationException("Attempting to add invalid object in RibbonChecklistButton.Items collection. Valid objects are RibbonCommandItem and RibbonSeparator.");
                }
                // A RibbonMenuItem is left as it is; every other command item is made checkable so
                // it can show a check state in the list.
                if (commandItem != null && !(commandItem is RibbonMenuItem))
                {
                    commandItem.IsCheckable = true;
                }
            }
        }

        #endregion

    }
}
