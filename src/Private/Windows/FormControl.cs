/*
 * Shows a Windows Forms control produced by a RibbonForm as WPF content. The control is created on
 * the first Loaded event that finds a RibbonForm in DataContext and empty Content. It is then
 * wrapped in a WindowsFormsHost and kept, and Dispose releases that host.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace Autodesk.Private.Windows
{
    internal class FormControl : ContentControl, IDisposable
    {
        private WindowsFormsHost mHost = null;

        public FormControl()
        {
            // Note that WindowsFormsHost will only host one winform control.
            Loaded += new System.Windows.RoutedEventHandler(FormControl_Loaded);
        }

        public void Dispose()
        {
            if (mHost != null)
                mHost.Dispose();
            GC.SuppressFinalize(this);
        }

        private void FormControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Autodesk.Windows.RibbonForm ribbonForm = this.DataContext as Autodesk.Windows.RibbonForm;

            // May happen when there is an xaml binding errors
            if (ribbonForm == null)
                return;

            // Loaded can fire more than once, so Content is checked to avoid creating a second
            // control.
            if (this.Content == null)
            {
                object wrapped_control = ribbonForm.CreateControl();

                // A null result leaves Content empty, so creation is tried again on the next
                // Loaded.
                if (wrapped_control == null)
                {
                    return;
                }

                System.Windows.Forms.Control control = wrapped_control as System.Windows.Forms.Control;
                if (control == null)
                {
                    throw new System.InvalidOperationException("Invalid object type returned by RibbonForm.CreateControl(). Object must be of type System.Windows.Forms.Control.");
                }

                // The host is created once and reused as the holder of the single child control.
                if (mHost == null)
                    mHost = new System.Windows.Forms.Integration.WindowsFormsHost();

                mHost.Child = control;
                this.Content = mHost;
            }
        }
    }
}
