/*
 * Hosts a collection of ribbon panels whose layout follows a WPF Orientation property. Each
 * orientation value is pushed onto the tray through RibbonPanelControl's panel orientation and
 * title-bar dock setters, both at construction and whenever Orientation changes. After the
 * template is applied, the named context menu's open and close events are forwarded to the
 * enclosing RibbonControl.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.Private.Windows
{
	[PrivateUseOnly]
    public class RibbonPanelTray : Control
    {
		internal static readonly DependencyProperty PanelsProperty;
		internal static readonly DependencyProperty OrientationProperty;
        
		[PrivateUseOnly]
        public RibbonPanelTray()
        {
            // Each tray gets its own collection here because the registered default for Panels is
            // null.
            Panels = new RibbonPanelDraggableCollection();
            RibbonItemStyle.Apply(this, "RibbonItemStyle");
            // The changed callback does not run for the default Vertical value, so the orientation
            // and dock are applied once by hand here.
            RibbonPanelControl.SetPanelOrientation(this, Orientation);
			UpdatePanelTitleBarDock();
        }

		[PrivateUseOnly]
        public System.Windows.Controls.Orientation Orientation
        {
            get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
		
		[PrivateUseOnly]
        public RibbonControl RibbonControl
        {
            // Looked up on every access rather than cached, so it is null while the tray is
            // outside a ribbon.
            get { return Autodesk.Windows.RibbonControl.GetParentRibbonControl(this); }
        }

		internal RibbonPanelDraggableCollection Panels
		{
			get { return (RibbonPanelDraggableCollection)GetValue(PanelsProperty); }
			private set { SetValue(PanelsProperty, value); }
		}

		static RibbonPanelTray()
        {
			// AffectsMeasure makes replacing the collection trigger a new layout pass.
			PanelsProperty = DependencyProperty.Register("Panels", typeof(RibbonPanelDraggableCollection), typeof(RibbonPanelTray),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

            // AffectsParentMeasure also remeasures the container, since switching orientation
            // changes the tray's own size.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(System.Windows.Controls.Orientation), typeof(RibbonPanelTray),
                new FrameworkPropertyMetadata(System.Windows.Controls.Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                    new PropertyChangedCallback(OnOrientationChanged)));
            
            // Makes WPF resolve the theme style keyed by this type instead of the base Control
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelTray), new FrameworkPropertyMetadata(typeof(RibbonPanelTray)));
        }

        private static void OnOrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RibbonPanelTray rpt = obj as RibbonPanelTray;
            if (rpt == null)
            {
                return;
            }
            rpt.OnOrientationChanged(args);
        }

        private void OnOrientationChanged(DependencyPropertyChangedEventArgs args)
        {
            // The new value is read back from Orientation, so args is not needed.
            RibbonUtil.UnreferencedParameter(args);
            RibbonPanelControl.SetPanelOrientation(this, Orientation);
			UpdatePanelTitleBarDock();
        }

		/// <summary>
		/// For example, Vertical docks the title bar at Top and Horizontal docks it at Left.
		/// </summary>
		private void UpdatePanelTitleBarDock()
		{
			// A Vertical panel tray requires a horizontal header, and vice versa.
			RibbonPanelControl.SetPanelTitleBarDock(this, 
				System.Windows.Controls.Orientation.Vertical == Orientation ? PanelTitleBarDock.Top : PanelTitleBarDock.Left);
		}

		#region Control Overrides

		[PrivateUseOnly]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ControlTemplate template = this.Template;

            if (template == null)
                return;

            // If the template has no part with this name, ContextMenu becomes null and no events
            // are forwarded.
            ContextMenu = template.FindName("PART_RibbonPanelFrameContextMenu", this) as ContextMenu;

			if (ContextMenu != null)
			{
				ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
				ContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
			}
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;

            // Events are dropped when the sender is not a ContextMenu or the tray has no parent
            // ribbon.
            if (menu != null && RibbonControl != null)
            {
                // The target is reported as PanelFrame, with no item or panel details.
                RibbonControl.FireContextMenuOpened(this, menu, RibbonContextMenuTarget.PanelFrame, null, null, null);
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;

            if (menu != null && RibbonControl != null)
            {
                RibbonControl.FireContextMenuClosed(this, menu);
            }
        }

		#endregion
    }
}
