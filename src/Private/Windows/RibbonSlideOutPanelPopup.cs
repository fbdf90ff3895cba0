/*
 * Opens a ribbon panel's slide-out pop-up and closes it when the panel raises property-change
 * notifications, and reports a waypoint through mgMLFacade when it closes. OnOpened subscribes
 * Panel_PropertyChanged to the panel once. That handler sets IsOpen or calls Close when
 * SlideOutMustOpenNow or SlideOutMustCloseNow turns true. OnClosed decides whether the close is
 * reported, and MC3InstrumentSlideOutPanelHides builds and sends the waypoint.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Autodesk.Windows;
using MC3DotNetWrapper;

namespace Autodesk.Private.Windows;

/// <summary>
/// A Popup that handles the RibbonPanel Slideout.
///
/// Although this looks simple, quite a bit of work is done to make sure
/// focus moves as expected.
/// 
/// I tried removing anything that would not be absolutely needed to get
/// it to work... if you find something to remove, test it well.
/// Also, test it thoroughly if you modify, since it might cause focus issues.
/// </summary>

internal class RibbonSlideOutPanelPopup : RibbonPopup
{
    /// <summary>
    /// Set after the first open so that later opens do not subscribe Panel_PropertyChanged again,
    /// which would make it run twice per change. It is never reset.
    /// </summary>
    private bool mbPropertyChangedEventHandlerAdded;

    #region Protected Methods

    /// <summary>
    /// Wire up event handlers
    /// </summary>
    /// <param name="e"></param>
    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        HwndSource hsPanel = PresentationSource.FromVisual(this.Child) as HwndSource;
        IntPtr hPanel = hsPanel.Handle;

        if (mbPropertyChangedEventHandlerAdded == false)
        {
            var rp = RibbonPanel;
            if (rp != null)
            {
                rp.PropertyChanged += this.Panel_PropertyChanged;
            }

            mbPropertyChangedEventHandlerAdded = true;
        }
    }

    /// <summary>
    /// Define handling of Close
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        // Nothing is reported while KeepOpen is true or when no panel is attached.
        if (this.KeepOpen == false && this.RibbonPanel != null)
        {
            // Any exception from these checks or from the reporting is caught and discarded, so
            // OnClosed still returns normally.
            try
            {
                //Do not further close the panel if a RibbonPaneHolder is being hidden
                if (this.RibbonPanel.RibbonControl is not null &&
                    this.RibbonPanel.RibbonControl.AutoHideMode is Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanel)
                {
                    return;
                }

                // Reporting happens only when ComponentManager.IsCIPEnabled is true, and
                // MC3InstrumentSlideOutPanelHides adds its own checks after this one.
                if (ComponentManager.IsCIPEnabled)
                    MC3InstrumentSlideOutPanelHides(RibbonPanel);
            }
            catch (Exception)
            {
            }
        }
    }

    #endregion //Protected Methods

    #region Private Methods

    /// <summary>
    /// Listen to Slideout flags, show if indicated
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void Panel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        RibbonPanel panel = RibbonPanel;
        if (panel != null)
        {
            // Each branch needs the right open state, the matching property name and the flag's
            // current value. For example, if SlideOutMustOpenNow changes to false, or changes
            // while the pop-up is already open, nothing happens.
            if (this.IsOpen == false && e.PropertyName == "SlideOutMustOpenNow")
            {
                if (panel.SlideOutMustOpenNow)
                {
                    this.IsOpen = true;
                }
            }
            else if (this.IsOpen == true && e.PropertyName == "SlideOutMustCloseNow")
            {
                if (panel.SlideOutMustCloseNow)
                    this.Close();
            }
        }
    }

    /// <summary>
    /// Instrument Slideout when it closes
    /// </summary>
    /// <param name="ribbonPanel"></param>
    void MC3InstrumentSlideOutPanelHides(RibbonPanel ribbonPanel)
    {
        // Both the initialisation check and the active check must pass, otherwise no waypoint is
        // built or sent.
        if (mgMLStaticUtil.IsMC3Initialized() == false ||
            mgMLFacade.IsMC3Active() == false)
            return;

        // Hash Slideout shown info

        if (ribbonPanel != null &&
            ribbonPanel.Source != null)
        {
            mgMLWaypoint wp = null;
            mgMLState st = null;
            mgMLAttribute ada = null;
            mgMLAttribute adb = null;

            wp = new mgMLWaypoint("COMMON.ADW.RIBBON_SLIDEOUTPANEL_HIDDEN");
            st = new mgMLState("COMMON.ADW.RIBBON_SLIDEOUTPANEL");
            ada = new mgMLAttribute("COMMON.ADW.RIBBON_SLIDEOUTPANEL_NAME", ribbonPanel.Source.Title);
            // The F format gives the full date and long time in the current culture, so this text
            // depends on the machine's locale.
            string timestamp = string.Format("{0:F}", DateTime.Now);
            adb = new mgMLAttribute("COMMON.ADW.RIBBON_SLIDEOUTPANEL_TIMESTAMP", timestamp);

            // The state gets both attributes and the waypoint gets the state before
            // WaypointReached, so one report carries the panel title and the close time together.
            st.AddAttribute(ada);
            st.AddAttribute(adb);
            wp.AddState(st);

            mgMLFacade.WaypointReached(wp);
        }
    }

    #endregion //Private Methods
}
