using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a collection of <see cref="RibbonRow"/> objects.
    /// </summary>
    [PublicApi]
    public class RibbonRowCollection : RibbonObservableCollection<RibbonRow>
    {
        [PublicApi]
        public RibbonRowCollection()
        {
        }

        /// <summary>
        /// Splits items into rows: a RibbonRowBreak starts a new row and a RibbonPanelBreak starts
        /// the slide-out, whose rows are marked IsInSlideoutPanel; the breaks themselves go in no
        /// row. Example: [A, RowBreak, B, PanelBreak, C] gives [A], [B] and the slide-out row [C].
        /// </summary>
        internal RibbonRowCollection(RibbonItemCollection items)
        {
            RibbonRow row = new RibbonRow(false);
            Add(row);
            foreach (RibbonItem item in items)
            {
                if (item is RibbonPanelBreak || item is RibbonRowBreak)
                {
                    row = new RibbonRow(row.IsInSlideoutPanel || item is RibbonPanelBreak);
                    Add(row);
                }
                else
                {
                    row.Items.Add(item);
                }
            }
        }
    }
}
