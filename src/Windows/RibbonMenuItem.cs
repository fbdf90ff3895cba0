using System;
using System.Windows.Markup;
using System.Collections.Specialized;

namespace Autodesk.Windows
{
    /// <summary>
    /// A <see cref="RibbonMenuItem"/> object represents a menu item containing sub-menu items.
    /// </summary>
    /// <remarks>
    /// <newpara><b>New in 2010</b></newpara>
    /// </remarks>
    [PublicApi]
    [ContentProperty("Items")]
    public class RibbonMenuItem : RibbonCommandItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonMenuItem"/> class.
        /// </summary>
        public RibbonMenuItem()
        {
            mItems = new RibbonItemCollection();
            mItems.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Gets the collection of <see cref="RibbonItem"/> objects associated with this <see cref="RibbonMenuItem"/>.
        /// </summary>
        [PublicApi]
        public RibbonItemCollection Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// Determines if this <see cref="RibbonMenuItem"/> has any sub-items.
        /// </summary>
        [PrivateUseOnly]
        public bool HasItems
        {
            get { return Items.Count > 0; }
        }

        /// <summary>
        /// Copies the state of the source object to this object.
        /// </summary>
        /// <param name="source">The source object</param>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonMenuItem menuItemSource = source as RibbonMenuItem;
            if ( menuItemSource == null )
                return;

            Items.Clear();

            foreach (RibbonItem item in menuItemSource.Items)
                Items.Add(item);
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ( e.NewItems != null )
            {
                foreach (object obj in e.NewItems)
                {
                    var item = obj as RibbonMenuItem;
                    if (item == null && !(obj is RibbonSeparator))
                        throw new InvalidOperationException("Attempting to add invalid object in RibbonMenuItem.Items collection. Valid objects are RibbonMenuItem and RibbonSeparator.");
                }
            }

            NotifyPropertyChanged("HasItems");
        }

        RibbonItemCollection mItems;
    }
}
