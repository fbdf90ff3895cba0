using System;
using Autodesk.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Autodesk.Private.Windows.ToolBars
{
    internal class ToolBarCommandHandler : ICommand
    {
        /// <summary>
        /// Timer to notify of Events Raised.
        /// </summary>
        private DispatcherTimer mTimer;

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolBarCommandHandler()
        {
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(this.Timer_Tick);
            mTimer.Interval = new TimeSpan(0, 0, 2);
        }

        #region ICommand Members

        /// <summary>
        /// Check if the handler can execute.
        /// </summary>
        /// <param name="parameter">
        /// </param>
        /// <returns>Boolean</returns>
        public bool CanExecute(object parameter)
        {
            return OnCanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command handler.
        /// </summary>
        /// <param name="parameter">
        /// </param>
        public void Execute(object parameter)
        {
            OnExecute(parameter);
        }

        /// <summary>
        /// Helper function to check if the command handler can execute.
        /// </summary>
        protected virtual bool OnCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Helper function to execute the command handler.
        /// </summary>
        protected virtual void OnExecute(object parameter)
        {
        }

        #endregion

        /// <summary>
        /// Raises a CanExecuteChanged event. 
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }
    }
}
