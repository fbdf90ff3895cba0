using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    /// <summary>
    /// Chooses the template of an entry in a RibbonDropDownButton's list: command items of a
    /// CheckList list get the check list template, every other entry the default one.
    /// </summary>
    [InternalUseOnly]
    public class RibbonDropDownButtonItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the button whose list this selector serves.
        /// </summary>
        public RibbonDropDownButton RibbonDropDownButton { get; set; }

        /// <summary>
        /// Returns the template for the item.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (RibbonDropDownButton != null && RibbonDropDownButton.ListStyle == RibbonDropDownListStyle.CheckList && item is RibbonCommandItem)
                return (DataTemplate)ComponentManager.GetGenericResourceStrict("ListButtonItemTemplate_ChecklistView");
            return base.SelectTemplate(item, container);
        }
    }
}
