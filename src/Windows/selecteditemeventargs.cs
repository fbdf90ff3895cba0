/*
 * Routed event arguments that carry one extra payload, the item given at construction, exposed
 * read-only as SelectedItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    public class SelectedItemEventArgs : RoutedEventArgs
    {

        #region Constructors

        //----------------------------------------
        public SelectedItemEventArgs(RoutedEvent routedEvent, object source, object item)
            : base(routedEvent, source)
		//----------------------------------------
        {
            // Stored as given, null included; with no setter, the value stays fixed for the life
            // of the arguments.
            mItem = item;
        }

        #endregion

        #region Properties

        //----------------------------------------
        public object SelectedItem
        //----------------------------------------
        {
            get
            {
                return mItem;
            }
        }

        #endregion

        #region Fields

        private object mItem;

        #endregion
    }
}
