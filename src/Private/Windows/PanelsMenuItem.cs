using Autodesk.Windows;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    // The MenuItem flyout menu for the Ribbon Panels menu, to override the default MenuItem,
    // so that we can control the enabling/disalbing state of the Ribbon Panels button.
    internal class PanelsMenuItem: MenuItem
    {
        internal PanelsMenuItem()
        {
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(PanelsMenuItem_IsVisibleChanged);
        }

        private void PanelsMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // When the user hovers mouse on the ribbon panels, we check whether any Ribbon
                // Panels are present in the control, 
                bool isAnyPanelToRestore = true;

                if (this.Items != null && this.Items.Count > 0)
                {
                    isAnyPanelToRestore = false;
                    foreach (object o in this.Items)
                    {
                        RibbonPanel panel = o as RibbonPanel;
                        if (panel == null || (!panel.IsFloating && !panel.IsAnonymous))
                        {
                            isAnyPanelToRestore = true;
                            break;
                        }
                    }
                }
                this.IsEnabled = isAnyPanelToRestore;
            }
        }
    }
}
