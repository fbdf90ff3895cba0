/*
 * Holds one row of panel content: a mutable collection of ItemElement entries, created with the
 * instance and never replaced, plus a settable height that nothing here ties to those entries.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    class PanelRow
    {
        public Collection<ItemElement> Items
        {
            get
            {
                return mElements;
            }
        }

        public double Height
        {
            get
            {
                return mfHeight;
            }
            set
            {
                mfHeight = value;
            }
        }

        private double mfHeight;
        private Collection<ItemElement> mElements = new Collection<ItemElement>();

    }
}
