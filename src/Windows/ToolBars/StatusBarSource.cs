/*
 * A toolbar source for the status bar whose overflow popup and customize menu always open upward;
 * its constructor fixes the customize item positions, turns off the customize command and sets a
 * height of 24.
 */
using System.ComponentModel;

using Autodesk.Internal;
using Autodesk.Internal.Windows.ToolBars;

namespace Autodesk.Windows.ToolBars
{
    [PublicApi]
    public class StatusBarSource : ToolBarSource
    {
        #region ctors
        [PublicApi]
        public StatusBarSource(): base()
        {
            AreCustomizeVisiblityItemPositionsFixed = true;
            HasCustomizeCommand = false;
            Height = 24;
        }
        #endregion

        #region properties
        [PublicApi]
        [DefaultValue(ToolBarPopupPlacementMode.Top)]
        public override ToolBarPopupPlacementMode OverflowPopupPlacement
        {
            // Only a getter is overridden, so this always returns Top.
            get{return ToolBarPopupPlacementMode.Top;}
        }

        [PublicApi]
        [DefaultValue(ToolBarPopupPlacementMode.Top)]
        public override ToolBarPopupPlacementMode CustomizeMenuPlacement
        {
            get { return ToolBarPopupPlacementMode.Top; }
        }
        #endregion

    }
}
