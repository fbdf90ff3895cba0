/*
 * Cancels a progress bar passed as the command parameter: enabled only for a ProgressBarSource
 * with a cancel button, it resets that source's value to its minimum, clears its operation text,
 * then raises CancelButtonPressed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    internal class ProgressBarCancelCommandHandler: ICommand
    {
        public event EventHandler CancelButtonPressed;

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            ProgressBarSource progressBarSource = parameter as ProgressBarSource;
            if (progressBarSource != null && progressBarSource.HasCancelButton)
            {
                return true;
            }
                
            return false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ProgressBarSource progressBarSource = parameter as ProgressBarSource;
            // Repeats the CanExecute test since Execute may be invoked without it; any other
            // parameter does nothing and raises no event.
            if (progressBarSource == null || !(progressBarSource.HasCancelButton))
            {
                return;
            }
            
            progressBarSource.CurrentValue = progressBarSource.MinimumValue;
            progressBarSource.CurrentOperation = String.Empty;

            // Raised after the reset, so handlers already see the source at its minimum with empty
            // operation text.
            if (CancelButtonPressed != null)
            {
                CancelButtonPressed(this, EventArgs.Empty);
            }
        }

        #endregion

        private void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }
    }
}
