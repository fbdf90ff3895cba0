namespace Autodesk.Windows
{
    internal enum TaskDialogFlags
    {
        Enable_Hyperlinks = 0x0001,
        Use_Hicon_Main = 0x0002,
        Use_Hicon_Footer = 0x0004,
        Allow_Dialog_Cancellation = 0x0008,
        Use_Command_Links = 0x0010,
        Use_Command_Links_No_Icon = 0x0020,
        Expand_Footer_Area = 0x0040,
        Expanded_By_Default = 0x0080,
        Verification_Flag_Checked = 0x0100,
        Show_Progress_Bar = 0x0200,
        Show_Marquee_Progress_Bar = 0x0400,
        Callback_Timer = 0x0800,
        Position_Relative_To_Window = 0x1000,
        Rtl_Layout = 0x2000,
        No_Default_Radio_Button = 0x4000,
        Can_Be_Minimized = 0x8000,
    }

    /// <summary>
    /// Represents the result of the TaskDialog.
    /// </summary>
    [PublicApi]
    public enum TaskDialogResult
    {
        /// <summary>
        /// TaskDialog was cancelled by and Esc key, close button click or other cancel button.
        /// </summary>
        Cancel = 2,
        /// <summary>
        /// Close button was clicked.
        /// </summary>
        Close = 8,
        /// <summary>
        /// Reserved.
        /// </summary>
        CommandButton = 16,
        /// <summary>
        /// No button was clicked.
        /// </summary>
        No = 7,
        /// <summary>
        /// No result.
        /// </summary>
        None = 0,
        /// <summary>
        /// OK button was clicked.
        /// </summary>
        Ok = 1,
        /// <summary>
        /// Reserved.
        /// </summary>
        Radio = 32,
        /// <summary>
        /// Retry button was clicked.
        /// </summary>
        Retry = 4,
        /// <summary>
        /// Yes button was clicked.
        /// </summary>
        Yes = 6,
        /// <summary>
        /// Timeout occurred.
        /// </summary>
        Timeout = -1,
    }

    /// <summary>
    /// Specifies the icon of the task dialog.
    /// </summary>
    [PublicApi]
    public enum TaskDialogStandardIcon
    {
        /// <summary>
        /// No icon.
        /// </summary>
        None = 0,
        /// <summary>
        /// Warning shield (with yellow background in Vista).
        /// </summary>
        Information = -3,
        /// <summary>
        /// Information icon.
        /// </summary>
        SecuritySuccess = -5,
        /// <summary>
        /// Exclamation icon.
        /// </summary>
        SecurityError = -4,
        /// <summary>
        /// Security success (shield with blue background in Vista).
        /// </summary>
        SecurityWarning = -6,
        /// <summary>
        /// Error icon.
        ErrorWithShield = -7,
        /// <summary>
        /// Error with Security Icon.
        Error = MC_MessageIcons.Error,
        /// <summary>
        /// Security error (shield with red background in Vista).
        /// </summary>
        Warning = MC_MessageIcons.Warning,
    }

    /// <summary>
    /// Provides information about the state of a task dialog.
    /// </summary>
    [PublicApi]
    public enum TaskDialogNotification
    {
        /// <summary>
        /// The task dialog has been created but not yet displayed.
        /// </summary>
        NewDialog = 0,
        /// <summary>
        /// The task dialog displayed.
        /// </summary>
        Created = 1,
        /// <summary>
        /// A button was clicked. ButtonID will be set in notification callback.
        /// </summary>
        ButtonClicked = 2,
        /// <summary>
        /// A radio button was selected. ButtonID of the selected button will be set in notification callback.
        /// </summary>
        RadioButtonSelected = 3,
        /// <summary>
        /// The verifcation checkbox was clicked. Hyperlink ID will be set in notification callback.
        /// </summary>
        HyperlinkClicked = 4,
        /// <summary>
        /// The implementer should update any progress indicators.
        /// </summary>
        Timer = 5,
        /// <summary>
        /// The task dialog is closing. At this point the Show() method hasn't actually closed yet.
        /// </summary>
        Destroyed = 6,
        /// <summary>
        /// The dialog has expanded (or collapsed) to show (or hide) additional content.
        /// </summary>
        ExpandChanged = 7,
    }

#if false // TaskDialogButton is the struct in TaskDialog.cs; for button results see TaskDialogResult
    /// <summary>
    /// Provides information about which buttons to show and their ID to return to the caller.
    /// </summary>
    [PublicApi]
    public enum TaskDialogButton
    {
        /// <summary>
        /// No button has been specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// Yes button.
        /// </summary>
        Yes = 6,
        /// <summary>
        /// No button.
        /// </summary>
        No = 7,
        /// <summary>
        /// Ok button.
        /// </summary>
        Ok = 1,
        /// <summary>
        /// Cancel button.
        /// </summary>
        Cancel = 2,
        /// <summary>
        /// Close button.
        /// </summary>
        Close = 8,
        /// <summary>
        /// Retry button.
        /// </summary>
        Retry = 4,
    }
#endif
}
