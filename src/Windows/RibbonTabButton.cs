using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.Windows
{
    /// <summary>
    /// Creates a clickable button used to activate a Ribbon tab.
    /// </summary>
    internal class RibbonTabButton : Button
    {
        #region Public Properties
        #endregion // Public Properties
        #region Public Methods
        public RibbonTabButton()
            : base()
        {
            Click += new RoutedEventHandler(RibbonTabButton_Click);
            MouseDoubleClick += new MouseButtonEventHandler(RibbonTabButton_MouseDoubleClick);
    }
        #endregion // Public Methods
        #region Protected Properties
        #endregion // Protected Properties
        #region Protected Methods
        #endregion // Protected Methods
        #region Private Properties
        #endregion // Private Properties
        #region Private Methods

        /// <summary>
        /// Event triggered when the button is clicked.
        /// </summary>
        /// <param name="sender">RibbonTabButton.</param>
        /// <param name="e">EventArgs</param>
        private void RibbonTabButton_Click(object sender, RoutedEventArgs e)
        {
            RibbonTab ribbonTab = this.DataContext as RibbonTab;

            if (ribbonTab != null)
            {
                ribbonTab.IsActive = true;
            }
        }

        /// <summary>
        /// Event triggered when the button is double-clicked.
        /// </summary>
        /// <param name="sender">RibbonTabButton.</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void RibbonTabButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RibbonTab ribbonTab = this.DataContext as RibbonTab;

            if ((ribbonTab != null) && (ribbonTab.RibbonControl != null))
            {
                ribbonTab.RibbonControl.SwitchToNextAutoHideMode();
            }
        }
       #endregion // Private Methods
        #region Private Fields
            #endregion // Private Fields
    }
}
