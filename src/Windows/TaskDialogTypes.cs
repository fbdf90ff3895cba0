using System;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using Autodesk.Internal.InteropServices;
using System.Resources;

namespace Autodesk.Windows
{
    /// <summary>
    /// Specifies the image ID's for pre-definined TaskDialog icons.
    /// </summary>
    [PublicApi]
    public enum TaskDialogIcon
    {
        None = 0x00000000,
       
        /// <summary>
        /// Use the image id for a warning image.
        /// </summary>
        Warning = 0xffff,
        /// <summary>
        /// Use the image id for an error image.
        /// </summary>
        Error = 0xfffe,
        /// <summary>
        /// Use the image id for an information image.
        /// </summary>
        Information = 0xfffd,
        /// <summary>
        /// Use the image id for a waring shield image.
        /// </summary>
        Shield = 0xfffc,
    }

    /// <summary>
    /// Specifies common buttons for TaskDialog class which is a modal dialog box.
    /// </summary>
    [PublicApi]
    [Flags]
    public enum TaskDialogCommonButtons
    {
        /// <summary>
        /// No buttons.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Ok Button.
        /// </summary>
        Ok = 0x01,        
        /// <summary>
        /// Yes button.
        /// </summary>
        Yes = 0x02,
        /// <summary>
        /// No button.
        /// </summary>
        No = 0x04,
        /// <summary>
        /// Cancel button.
        /// </summary>
        Cancel = 0x08,
        /// <summary>
        /// Retry button.
        /// </summary>
        Retry = 0x10,
        /// <summary>
        /// Close button.
        /// </summary>
        Close = 0x20
    }

    /// <summary>
    /// Specifies the user defined callback method names for a TaskDialog class.
    /// </summary>
    [PublicApi]
    public delegate bool TaskDialogCallback(
            ActiveTaskDialog taskDialog,
            TaskDialogCallbackArgs args,
            object  mpCallbackData);
}
