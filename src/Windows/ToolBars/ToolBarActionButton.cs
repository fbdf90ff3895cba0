/*
 * Declares a ribbon button subclass for toolbar actions that adds no members of its own.
 */
using System.Windows.Automation.Peers;
using Autodesk.Internal;

namespace Autodesk.Windows.ToolBars
{
    [InternalUseOnly]
    public class ToolBarActionButton : Autodesk.Windows.RibbonButton
    {
        /// <summary>
        /// Everything comes from RibbonButton.
        /// </summary>
        public ToolBarActionButton()
        {
        }
    }
}
