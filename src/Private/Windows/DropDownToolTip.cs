/*
 * A tooltip that uses the base ToolTip style and keeps itself open only while the pointer stays on
 * its placement target. When its template is applied, it turns off the animation of its hosting
 * popup, closes at once if the pointer has already left, and subscribes to the target so that
 * leaving closes it and a new opening is cancelled unless the pointer is over the target.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    [PrivateUseOnly]
    class DropDownToolTip : Autodesk.Internal.Windows.ToolTip
    {
        static DropDownToolTip()
        {
            // Points the default style key at the base ToolTip type, so both share one theme
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownToolTip), 
                new FrameworkPropertyMetadata(typeof(Autodesk.Internal.Windows.ToolTip)));
        }

        private static readonly DependencyProperty SubscribedToolTipProperty =
            DependencyProperty.RegisterAttached("SubscribedToolTip", typeof(DropDownToolTip), typeof(DropDownToolTip));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement placementTarget = PlacementTarget as FrameworkElement;
            if (placementTarget == null)
                return;

            Popup popup = RibbonUtil.GetAncestor(this, typeof(Popup), true) as Popup;
            if (popup != null)
            {
                popup.PopupAnimation = PopupAnimation.None;
            }

            // The template may be applied after the pointer has already moved away, so the tooltip
            // closes at once.
            if (placementTarget.IsMouseOver == false)
                Close(true);

            // These subscriptions run each time the template is applied; any left on the target by an
            // earlier application are removed first.
            DropDownToolTip previous = placementTarget.GetValue(SubscribedToolTipProperty) as DropDownToolTip;
            if (previous != null)
            {
                placementTarget.ToolTipOpening -= new ToolTipEventHandler(previous.FrameworkElement_ToolTipOpening);
                placementTarget.MouseLeave -= new System.Windows.Input.MouseEventHandler(previous.FrameworkElement_MouseLeave);
            }
            placementTarget.ToolTipOpening += new ToolTipEventHandler(FrameworkElement_ToolTipOpening);
            placementTarget.MouseLeave += new System.Windows.Input.MouseEventHandler(FrameworkElement_MouseLeave);
            placementTarget.SetValue(SubscribedToolTipProperty, this);
        }

        void FrameworkElement_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Close(true);
        }

        void FrameworkElement_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            FrameworkElement placementTarget = sender as FrameworkElement;
            // Marking ToolTipOpening as handled cancels the opening, so a tooltip cannot appear
            // while the pointer is off the target.
            if (placementTarget.IsMouseOver == false)
            {
                e.Handled = true;
            }
        }    
    }
}
