/*
 * A check box placed in a list box item that carries the ribbon item it represents and makes the
 * surrounding ListBoxItem follow its enabled state. The ancestor is found when the template is
 * applied. Each later IsEnabled change turns the item's hit testing on or off and clears its
 * selection when the check box is disabled.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// List Item CheckBox
    /// </summary>
    #region Internal ListItemCheckBox
    internal class ListItemCheckBox : CheckBox
    {
        public RibbonItem ContainerItem
        {
            get { return (RibbonItem)GetValue(ContainerItemProperty); }
            set { SetValue(ContainerItemProperty, value); }
        }
        public static readonly DependencyProperty ContainerItemProperty;
        static ListItemCheckBox()
        {
            ContainerItemProperty =
                DependencyProperty.Register("ContainerItem", typeof(RibbonItem), typeof(ListItemCheckBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
            // Registering as an owner of IsEnabled attaches OnIsEnabledChanged for this type while
            // keeping true as the default.
            IsEnabledProperty.AddOwner(typeof(ListItemCheckBox), new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(OnIsEnabledChanged)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mListBoxItem = RibbonUtil.GetAncestor(this, typeof(ListBoxItem)) as ListBoxItem;
        }

        private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ListItemCheckBox listItemCheckBox = obj as ListItemCheckBox;
            listItemCheckBox.OnIsEnabledChanged(args);
        }

        private void OnIsEnabledChanged(DependencyPropertyChangedEventArgs args)
        {
            if (mListBoxItem != null)
            {
                // Until the template is applied, mListBoxItem is null and the change is ignored.
                // Re-enabling restores hit testing but does not reselect the item.
                mListBoxItem.IsHitTestVisible = (bool)args.NewValue;
                if ((bool)args.NewValue == false)
                {
                    if (mListBoxItem.IsSelected)
                        mListBoxItem.IsSelected = false;
                }
            }
        }
        private ListBoxItem mListBoxItem;
    }
    #endregion //ListItemCheckBox
}
