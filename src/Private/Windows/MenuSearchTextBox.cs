using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.Windows;
using System.Windows.Input;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Implements a text field for the search pane in the application menu
    /// </summary>
    internal class MenuSearchTextBox : TextBox
    {
        #region Member_Variables
        private DispatcherTimer mTimer;
        #endregion

        #region Public_Events
        /// <summary>
        /// Occurs when the string has been changed and the 
        /// required time period has elasped without a change.
        /// </summary>
        public event EventHandler<EventArgs> TextChangedAndPaused;
        #endregion

        /// <summary>
        /// Ctor.
        /// </summary>
        public MenuSearchTextBox()
        {
            mTimer = new DispatcherTimer();
            mTimer.Stop();
            mTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            mTimer.Tick += new EventHandler(Timer_Tick);

            this.Loaded += new RoutedEventHandler(MenuSearchTextBox_Loaded);
        }

        private void MenuSearchTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensure the TextBox gets the focus, i.e. to get the blue rectangle
            Keyboard.Focus(this);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            mTimer.Stop();
            EventHandler<EventArgs> tempCompleteEventHandler = TextChangedAndPaused; 
            if (tempCompleteEventHandler != null)
            {
                tempCompleteEventHandler(this, new EventArgs());
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Base class call
            base.OnTextChanged(e);

            // If we are observing the timer, stop it and resume
            if (mTimer.IsEnabled)
            {
                mTimer.Stop();
            }

            // Start the timer
            mTimer.Start();
        }
    }
}
