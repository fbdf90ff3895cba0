/*
 * Chooses the DataTemplate for a ribbon combo's items by trying sources in order: the owning
 * RibbonCombo's selection-box template, then templates chosen by whether the item's type comes
 * from this assembly. If none yields a template, it falls back to the shared combo item template.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Windows;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    internal class RibbonComboItemTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object obj, DependencyObject container)
        {
            System.Windows.DataTemplate dataTemplateLocal = null;
            Autodesk.Windows.RibbonCombo user = null;
            System.Windows.Controls.ComboBox comboBox = null;
            // Only a ContentPresenter whose templated parent is a ComboBox leads to the
            // RibbonCombo data context; other containers go straight to the item checks.
            if (container is System.Windows.Controls.ContentPresenter)
            {
                comboBox = ((System.Windows.Controls.ContentPresenter) container).TemplatedParent as System.Windows.Controls.ComboBox;
            }
            if (comboBox != null)
            {
                user = comboBox.DataContext as Autodesk.Windows.RibbonCombo;
            }
            // A SelectionBoxItemTemplate set on the RibbonCombo overrides every other choice.
            if ((user != null) && (user.SelectionBoxItemTemplate != null))
            {
                dataTemplateLocal = user.SelectionBoxItemTemplate;
                return dataTemplateLocal;
            }
            Autodesk.Windows.RibbonItem item = obj as Autodesk.Windows.RibbonItem;
            // The assembly comparison separates ribbon item types declared in this assembly from
            // types declared elsewhere.
            if ((item != null) && (obj.GetType().Assembly == Assembly.GetExecutingAssembly()))
            {
                dataTemplateLocal = (System.Windows.DataTemplate) Autodesk.Windows.ComponentManager.GetGenericResourceStrict("RibbonComboItemTemplate");
            }
            if (dataTemplateLocal != null)
            {
                return dataTemplateLocal;
            }
            // Types from other assemblies, RibbonItem or not, first try the ItemTemplate of the
            // nearest RibbonList data context, then a template looked up by the item's type and
            // assembly.
            if (obj.GetType().Assembly != Assembly.GetExecutingAssembly())
            {
                Autodesk.Windows.RibbonList list = RibbonUtil.FindDataContext(container as FrameworkElement, typeof(Autodesk.Windows.RibbonList)) as Autodesk.Windows.RibbonList;
                if ((list != null) && (list.ItemTemplate != null))
                {
                    dataTemplateLocal = list.ItemTemplate;
                }
                else
                {
                    dataTemplateLocal = RibbonUtil.FindDataTemplate(obj.GetType(), obj.GetType().Assembly);
                }
                if (dataTemplateLocal != null)
                {
                    return dataTemplateLocal;
                }
            }
            // If those lookups return nothing, ribbon items and any other objects alike get the
            // shared combo item template.
            if (item != null)
            {
                dataTemplateLocal = (System.Windows.DataTemplate) Autodesk.Windows.ComponentManager.GetGenericResourceStrict("RibbonComboItemTemplate");
                return dataTemplateLocal;
            }
            dataTemplateLocal = (System.Windows.DataTemplate) Autodesk.Windows.ComponentManager.GetGenericResourceStrict("RibbonComboItemTemplate");
            return dataTemplateLocal;
        }
    }
}
