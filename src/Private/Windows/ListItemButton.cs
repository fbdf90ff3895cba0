/*
 * A button inside a list box item that carries the ribbon item it stands for and makes the
 * surrounding ListBoxItem follow its own enabled state. It finds that ancestor when its template
 * is applied. After that, disabling the button makes the list item ignore the mouse and drop any
 * selection, and enabling it restores hit testing.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// List item button
    /// </summary>
    #region Internal ListItemButton
    internal class ListItemButton : Button
    {
        #region Public Section
        public ListItemButton()
        {
        }
        #endregion
        #region Protected/Internal/Private Section
        public static readonly DependencyProperty ContainerItemProperty;

        static ListItemButton()
        {
            ContainerItemProperty =
                DependencyProperty.Register("ContainerItem", typeof(RibbonItem), typeof(ListItemButton),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
            // Registering as an owner of IsEnabled keeps true as the default and hooks the change
            // callback below.
            IsEnabledProperty.AddOwner(typeof(ListItemButton), new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsRender,
                new PropertyChangedCallback(OnIsEnabledChanged)));
        }

        public RibbonItem ContainerItem
        {
            get { return (RibbonItem)GetValue(ContainerItemProperty); }
            set { SetValue(ContainerItemProperty, value); }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The ancestor is captured only here, so IsEnabled changes made before the template is
            // applied do not reach the list item.
            mListBoxItem = RibbonUtil.GetAncestor(this, typeof(ListBoxItem)) as ListBoxItem;
        }

        private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ListItemButton listItemButton = obj as ListItemButton;
            listItemButton.OnIsEnabledChanged(args);
        }

        private void OnIsEnabledChanged(DependencyPropertyChangedEventArgs args)
        {
            if (mListBoxItem != null)
            {
                // Example: when IsEnabled goes false on a selected item, IsHitTestVisible and
                // IsSelected both become false. When it goes true again, hit testing is restored
                // but the selection is not.
                mListBoxItem.IsHitTestVisible = (bool)args.NewValue;
                if ((bool)args.NewValue == false)
                {
                    if (mListBoxItem.IsSelected)
                        mListBoxItem.IsSelected = false;
                }
            }
        }
        private ListBoxItem mListBoxItem;
        #endregion
    }
    #endregion //Internal ListItemButton
}
