using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Windows
{
    /// <summary>
    /// Enumerates the items of a collection; a RibbonRowPanel is followed by its own
    /// items, to any depth.
    /// </summary>
    [InternalUseOnly]
    public class RibbonItemEnumerator : IEnumerable<RibbonItem>
    {
        private readonly RibbonItemCollection mItems;

        /// <summary>
        /// Initializes an enumerator over the given items.
        /// </summary>
        public RibbonItemEnumerator(RibbonItemCollection items)
        {
            mItems = items;
        }

        /// <summary>
        /// Returns the items in order.
        /// </summary>
        public IEnumerator<RibbonItem> GetEnumerator()
        {
            if (mItems == null) yield break;
            foreach (RibbonItem item in mItems)
            {
                yield return item;
                RibbonRowPanel rowPanel = item as RibbonRowPanel;
                if (rowPanel != null)
                {
                    foreach (RibbonItem child in rowPanel.GetItemEnumerator())
                        yield return child;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
