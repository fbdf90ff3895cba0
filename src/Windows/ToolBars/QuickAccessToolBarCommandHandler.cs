using System;
using Autodesk.Private.Windows.ToolBars;
using Autodesk.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows.ToolBars
{
    internal class QuickAccessToolBarCommandHandler : ToolBarCommandHandler
    {
        /// <summary>
        /// Helper function to check if the command handler can execute.
        /// </summary>
        protected override bool OnCanExecute(object parameter)
        {
            RibbonMenuItem item = parameter as RibbonMenuItem;

            Boolean commandForMove = (item != null && item.Id != null && item.Id.Equals(QuickAccessToolBarSource.PositionQuickAccessToolBarCommandId));

            Boolean ribbonOnTop = ComponentManager.Ribbon == null ||
                                  (ComponentManager.Ribbon != null &&
                                   (!ComponentManager.Ribbon.IsVisible || ComponentManager.Ribbon.RibbonOrientation == Orientation.Vertical));

            if (commandForMove == true && ribbonOnTop == true)
            {
                return false;
            }

            return base.OnCanExecute(parameter);
        }

        /// <summary>
        /// Helper function to execute the command handler
        /// </summary>
        protected override void OnExecute(object parameter)
        {
            // Call the base method
            base.OnExecute(parameter);

            RibbonMenuItem item = parameter as RibbonMenuItem;

            // Get the quick access toolbar
            QuickAccessToolBarSource quickAccessToolBarSource = ComponentManager.QuickAccessToolBar;
            if (quickAccessToolBarSource != null)
            {
                if (item != null && item.Id != null)
                {
                    if (item.Id.Equals(QuickAccessToolBarSource.PositionQuickAccessToolBarCommandId))
                    {
                        // Position menu item, toggle the quick access toolbar location on/off
                        QuickAccessToolBarSource.ToggleQuickAccessToolBarLocation();
                    }
                    else if (item.Id.Equals(QuickAccessToolBarSource.ShowMenuBarCommandId))
                    {
                        // Customize menu pick, show or hide menubar
                        quickAccessToolBarSource.ShowMenuBar(item, !quickAccessToolBarSource.IsMenuBarVisible);
                    }
                    else if (item.Id.Equals(QuickAccessToolBarSource.RemoveFromQATMenuPickId))
                    {
                        // Remove a control from the quick access toolbar
                        quickAccessToolBarSource.RemoveTargetItemFromQAT();
                    }
                    else if (item.Id.Equals(QuickAccessToolBarSource.AddSeparatorMenuPickId))
                    {
                        // Add a separator after the target item
                        quickAccessToolBarSource.AddSeparatorAfterTargetItem();
                    }
                }
            }
        }
    }
}
