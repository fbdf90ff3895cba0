/*
 * Makes a button whose DataContext is a ribbon tab act as that tab's header. A click on an
 * inactive tab activates it, and a double-click on the tab that was already active switches the
 * ribbon to its next auto-hide mode. The click handler sets a flag that the double-click handler
 * reads, so the two handlers depend on the order in which the button raises them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using Autodesk.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Ribbon tab button
    /// </summary>
    #region Internal RibbonTabButton
    internal class RibbonTabButton : Button
    {
        #region Public Section
        /// <summary>
        /// Ribbon tab button
        /// </summary>
        public RibbonTabButton()
        {
            Click += new RoutedEventHandler(RibbonTabButton_Click);
            MouseDoubleClick += new MouseButtonEventHandler(RibbonTabButton_MouseDoubleClick);
            Loaded += new RoutedEventHandler(RibbonTabButton_Loaded);
        }
        #endregion

        #region Protected/Internal/Private Section
        #region Event Callbacks
        private void RibbonTabButton_Loaded(object sender, RoutedEventArgs e)
        {
            RibbonTab tab = DataContext as RibbonTab;
            if (tab == null)
                return;
            if (tab.RibbonControl == null)
                return;

            bool active = tab.IsVisible;
        }

        private void RibbonTabButton_Click(object sender, RoutedEventArgs e)
        {
            RibbonTab tab = DataContext as RibbonTab;
            if (tab != null && tab.IsActive == false)
            {
                //Instrument the CUI tab click
                RibbonTab oldTab = tab.RibbonControl.ActiveTab;
                // The empty catch lets the tab become active below even if the instrumentation
                // call fails.
                try
                {
                    if (Autodesk.Windows.ComponentManager.IsCIPEnabled)
                    {
                        tab.MC3InstrumentTabClick(oldTab.Title);
                    }
                }
                catch (Exception) { }
                tab.IsActive = true;
                mIsMouseClickOnActiveTab = false;
            }
            else
            {
                mIsMouseClickOnActiveTab = true;
            }
        }

        private void RibbonTabButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RibbonTab tab = DataContext as RibbonTab;
            // Example: double-clicking an inactive tab raises Click on the first release. That
            // click activates the tab and clears the flag, so the double-click that follows leaves
            // the auto-hide mode alone.
            if (tab != null && tab.RibbonControl != null && mIsMouseClickOnActiveTab)
            {
                tab.RibbonControl.SwitchToNextAutoHideMode();
                tab.RibbonControl.MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_DOUBLE_CLICK_TAB_BAR_STATE");
            }
        }
        #endregion
        #endregion
        #region Private Section

        /// <summary>
        /// True when the latest click hit the tab that was already active; false until the first
        /// click.
        /// </summary>
        private bool mIsMouseClickOnActiveTab;
        #endregion

    }
    #endregion //Internal RibbonTabButton
}
