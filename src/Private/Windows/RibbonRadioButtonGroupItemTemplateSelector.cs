/*
 * Gives every non-separator RibbonItem in a radio button group the shared group item template,
 * fetched by resource key from ComponentManager.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Windows;
    using System.Windows;
    using System.Windows.Controls;

    internal class RibbonRadioButtonGroupItemTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            System.Windows.DataTemplate template = null;
            // Separators are excluded explicitly, so they reach the base selector even if they are
            // also RibbonItems.
            if (!(item is RibbonSeparator) && (item is RibbonItem))
            {
                template = (System.Windows.DataTemplate) ComponentManager.GetGenericResourceStrict("RadioButtonGroupItemTemplate");
                return template;
            }
            // The base selector returns null, leaving WPF's default template lookup.
            template = base.SelectTemplate(item, container);
            return template;
        }
    }
}
