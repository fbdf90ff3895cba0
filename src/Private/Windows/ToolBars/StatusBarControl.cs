/*
 * Toolbar control that applies the style named "StatusBarItemStyle" through RibbonItemStyle as
 * soon as it is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Private.Windows.ToolBars
{
    [PrivateUseOnly]
    public class StatusBarControl : ToolBarControl
    {
        public StatusBarControl()
        {
            RibbonItemStyle.Apply(this, "StatusBarItemStyle");
        }
    }
}
