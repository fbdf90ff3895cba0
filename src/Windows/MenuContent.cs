/*
 * Holds the three lists the menu shows: general items, recent documents and open documents. It
 * limits what each list may contain. Each list reports changes to a handler that checks every
 * newly added entry and throws InvalidOperationException for a disallowed type. Items is the XAML
 * content property, so child elements declared inside a MenuContent go into Items.
 */
using System.Collections.Specialized;
using System.Windows.Markup;

namespace Autodesk.Windows
{
    /// <summary>
    /// A MenuContent defines the content for the menu
    /// </summary>
    [ContentProperty("Items")]
    [PublicApi]
    public class MenuContent
    {
        /// <summary>
        /// Initializes a new MenuContent object.
        /// </summary>
        public MenuContent()
        {
            // The collections are created and hooked only here, and nothing else assigns them, so
            // the checking handlers stay attached for the object's life.
            Items = new RibbonItemCollection();
            Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
            RecentDocuments = new RibbonItemCollection();
            RecentDocuments.CollectionChanged += new NotifyCollectionChangedEventHandler(RecentDocuments_CollectionChanged);
            OpenDocuments = new RibbonItemCollection();
            OpenDocuments.CollectionChanged += new NotifyCollectionChangedEventHandler(OpenDocuments_CollectionChanged);
        }

        /// <summary>
        /// Gets the list of items in the Items list
        /// </summary>
        [PublicApi]
        public Autodesk.Windows.RibbonItemCollection Items
        {
            get { return this.mItems; }
            private set { this.mItems = value; }
        }

        /// <summary>
        /// Gets the list of recent documents
        /// </summary>
        [InternalUseOnly]
        public Autodesk.Windows.RibbonItemCollection RecentDocuments
        {
            get { return this.mRecentDocuments; }
            private set { this.mRecentDocuments = value; }
        }

        /// <summary>
        /// Gets the list of open documents
        /// </summary>
        [InternalUseOnly]
        public Autodesk.Windows.RibbonItemCollection OpenDocuments
        {
            get { return this.mOpenDocuments; }
            private set { this.mOpenDocuments = value; }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that carry no new items, such as Remove or Reset, pass without a check.
            if (e.NewItems != null)
            {
                // The foreach casts each entry to RibbonItem, so an entry of another type raises
                // InvalidCastException before the type test.
                foreach (RibbonItem item in e.NewItems)
                {
                    // Derived types of ApplicationMenuItem or RibbonSeparator pass, since is
                    // matches subclasses. A null entry fails both tests and so throws.
                    if (item is ApplicationMenuItem == false
                        && item is RibbonSeparator == false)
                    {
                        throw new System.InvalidOperationException("Attempting to add invalid object in MenuContent.Items collection. Valid objects are ApplicationMenuItem and RibbonSeparator.");
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as for Items, except that DocumentItem takes the place of ApplicationMenuItem.
        /// </summary>
        private void RecentDocuments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RibbonItem item in e.NewItems)
                {
                    if (item is DocumentItem == false
                        && item is RibbonSeparator == false)
                    {
                        throw new System.InvalidOperationException("Attempting to add invalid object in MenuContent.RecentDocuments collection. Valid objects are DocumentItem and RibbonSeparator.");
                    }
                }
            }
        }

        /// <summary>
        /// Same check as for RecentDocuments, kept in a separate handler so that the message names
        /// OpenDocuments.
        /// </summary>
        private void OpenDocuments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RibbonItem item in e.NewItems)
                {
                    if (item is DocumentItem == false
                        && item is RibbonSeparator == false)
                    {
                        throw new System.InvalidOperationException("Attempting to add invalid object in MenuContent.OpenDocuments collection. Valid objects are DocumentItem and RibbonSeparator.");
                    }
                }
            }
        }

        /// <summary>
        /// Backing fields, assigned once in the constructor through the private setters.
        /// </summary>
        private RibbonItemCollection mItems;
        private RibbonItemCollection mRecentDocuments;
        private RibbonItemCollection mOpenDocuments;
    }
}
