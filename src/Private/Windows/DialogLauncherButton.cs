/*
 * Records a usage event when a dialog launcher button is clicked. After the normal click handling,
 * the button takes the RibbonCommandItem from DataContext. Only when ComponentManager.IsCIPEnabled
 * does it report a waypoint through the MC3 wrapper, carrying the item's Id and a click timestamp.
 */
using System;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Controls;
using MC3DotNetWrapper;

namespace Autodesk.Private.Windows
{
    internal class DialogLauncherButton: Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            // Any exception from the logging is swallowed, so a reporting failure never disturbs
            // the click that base.OnClick has already handled.
            try
            {
                RibbonCommandItem item = this.DataContext as RibbonCommandItem;
                if (item != null)
                {
                    if (ComponentManager.IsCIPEnabled)
                    {
                        DialogBoxLauncherBtnClickedImp(item);
                    }
                }
            }
            catch (Exception)
            {
                // Its a no-op. No need to raise MsgBox or alert as this is an internal logging.
            }
        }

        private void DialogBoxLauncherBtnClickedImp(RibbonCommandItem item)
        {
            if (item == null)
            {
                return;
            }

            // Both checks must pass before any waypoint objects are built; otherwise the click
            // goes unrecorded.
            if (mgMLStaticUtil.IsMC3Initialized() &&
                mgMLFacade.IsMC3Active())
            {
                mgMLWaypoint wgtDialogBoxLauncherBtnClickEvent = new mgMLWaypoint("COMMON.ADW.DIALOG_LAUNCHER_CLICK");
                mgMLState sgtDialogBoxLauncherBtnClickState = new mgMLState("COMMON.ADW.DIALOG_BOX_LAUNCHER_CLICK_STATE");

                mgMLAttribute agtDialogBoxLauncherBtnName = new mgMLAttribute("COMMON.ADW.DIALOG_LAUNCHER_NAME", item.Id);
                // The F format gives the full date and long time in the current culture.
                string timeStamp = string.Format("{0:F}", DateTime.Now);
                mgMLAttribute agtDialogBoxLauncherBtnClickTS = new mgMLAttribute("COMMON.ADW.DIALOG_LAUNCHER_CLICK_TIMESTAMP", timeStamp);

                sgtDialogBoxLauncherBtnClickState.AddAttribute(agtDialogBoxLauncherBtnName);
                sgtDialogBoxLauncherBtnClickState.AddAttribute(agtDialogBoxLauncherBtnClickTS);
                // Both attributes are attached to the state, and the state to the waypoint, before
                // the waypoint is passed to WaypointReached.
                wgtDialogBoxLauncherBtnClickEvent.AddState(sgtDialogBoxLauncherBtnClickState);
                mgMLFacade.WaypointReached(wgtDialogBoxLauncherBtnClickEvent);
            }
        }
    }
}
