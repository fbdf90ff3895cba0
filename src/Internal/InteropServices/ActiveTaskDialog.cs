/*
 * The task dialog that is on screen while a TaskDialogCallback runs: the callback gets it to reach the
 * native dialog window.
 */
using System;
using Autodesk.Windows;

namespace Autodesk.Internal.InteropServices
{
    /// <summary>
    /// The window of a task dialog that is being shown.
    /// </summary>
    [PublicApi]
    public class ActiveTaskDialog
    {
        internal ActiveTaskDialog(IntPtr handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// The native window handle of the dialog.
        /// </summary>
        [PublicApi]
        public IntPtr Handle { get; private set; }
    }
}
