/*
 * Chooses the checklist-view DataTemplate for a list button's entries by item type, fetching each
 * template by resource key from ComponentManager.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Windows;
    using System.Windows;
    using System.Windows.Controls;

    internal class RibbonListButtonItemTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            System.Windows.DataTemplate template = null;
            // The menu-item check runs first, so an item matching both types gets the menu-item
            // template.
            if (item is RibbonMenuItem)
            {
                template = (System.Windows.DataTemplate) ComponentManager.GetGenericResourceStrict("ListButtonItemTemplate_ChecklistView_MenuItem");
                return template;
            }
            if (item is RibbonCommandItem)
            {
                template = (System.Windows.DataTemplate) ComponentManager.GetGenericResourceStrict("ListButtonItemTemplate_ChecklistView");
                return template;
            }
            // Anything else goes to the base DataTemplateSelector, which returns null and leaves
            // WPF's default template lookup in effect.
            template = base.SelectTemplate(item, container);
            return template;
        }
    }
}
