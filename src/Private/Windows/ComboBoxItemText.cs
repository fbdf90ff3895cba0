/*
 * Binds the text of a combo box item template to the RibbonList's item text binding. On Loaded it
 * finds the owning list once, then applies a per-item copy of that binding, sourced from this
 * element's own data item, to TextBlock.Text.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using System.Windows.Media;
using System.Windows.Data;
using Autodesk.Private.Windows;

namespace Autodesk.Private.Windows
{
    internal class ComboBoxItemText : TextBlock
    {
        private RibbonList mRibbonList = null;

        public ComboBoxItemText()
        {
            Loaded += new RoutedEventHandler(ComboBoxItemText_Loaded);
        }

        private void ComboBoxItemText_Loaded(object sender, RoutedEventArgs e)
        {
            // Once a list is found it is cached. If the first ancestor with a different
            // DataContext is not a RibbonList, the field stays null and the walk repeats on the
            // next Loaded.
            if (mRibbonList == null)
            {
                FrameworkElement parent = this.TemplatedParent as FrameworkElement;

                while (parent != null)
                {
                    // Ancestors within the item share its DataContext, so the walk stops at the
                    // first one whose DataContext differs.
                    if (!object.ReferenceEquals(parent.DataContext, this.DataContext))
                    {
                        mRibbonList = parent.DataContext as RibbonList;
                        break;
                    }

                    parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                }
            }

            if (mRibbonList != null && mRibbonList.ItemTemplateTextBinding != null)
            {
                Binding oldBinding = mRibbonList.ItemTemplateTextBinding as Binding;
                BindingBase newBinding = null;

                // A Binding is copied so the list's shared binding is left unchanged while each
                // item gets its own Source. Any other BindingBase kind is applied as is.
                if (oldBinding != null)
                {
                    Binding bnd = new Binding();
                    RibbonUtil.CopyBinding(oldBinding, bnd);
                    bnd.Source = this.DataContext;
                    newBinding = bnd;
                }
                else
                {
                    newBinding = mRibbonList.ItemTemplateTextBinding;
                }

                SetBinding(TextBlock.TextProperty, newBinding);
            }
        }
    }
}
