/*
 * Chooses container styles for a list button's drop-down entries, fetching each Style by resource
 * key from ComponentManager's generic resources.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Windows;
    using System.Windows;
    using System.Windows.Controls;

    internal class RibbonListButtonItemStyleSelector : StyleSelector
    {
        public override System.Windows.Style SelectStyle(object item, DependencyObject container)
        {
            System.Windows.Style style = null;
            // Separators get the shared drop-down separator style; every other item, null
            // included, gets the list button's base item style.
            if (item is RibbonSeparator)
            {
                style = (System.Windows.Style) ComponentManager.GetGenericResourceStrict("DropDownListItemSeparatorStyle");
            }
            else
            {
                style = (System.Windows.Style) ComponentManager.GetGenericResourceStrict("RibbonListButtonListItemStyleBase");
            }
            return style;
        }
    }
}
