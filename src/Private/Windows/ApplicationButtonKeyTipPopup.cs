/*
 * A popup for the application button's key tip that uses its own default style and, when
 * left-clicked, opens the application menu through ComponentManager.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Autodesk.Private.Windows
{
    class ApplicationButtonKeyTipPopup : Popup
    {
        static ApplicationButtonKeyTipPopup()
        {
            // Keys the default style to this type rather than to the base Popup style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ApplicationButtonKeyTipPopup),
                new FrameworkPropertyMetadata(typeof(ApplicationButtonKeyTipPopup)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Runs after the base click handling.
            Autodesk.Windows.ComponentManager.ApplicationMenu.IsOpen = true;
        }
    }
}
