using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Encapsulates a callback in the TaskDialog.
    /// </summary>
    [PublicApi]
    public class TaskDialogCallbackArgs
    {
        /// <summary>
        /// Type of notification that has occurred.
        /// </summary>
        TaskDialogNotification notification;
        /// <summary>
        /// The ID of the button pressed or radio button selected.
        /// </summary>
        int buttonId;
        /// <summary>
        /// The Hyperlink which has been clicked.
        /// </summary>
        string hyperlink;
        /// <summary>
        /// When Timer notifications are being generated, this field contains the milliseconds since the dialog has been created or timeout counter reset.
        /// </summary>
        uint timerTickCount;
        /// <summary>
        /// True if the verification flag has been set.
        /// </summary>
        bool verificationFlagChecked;
        /// <summary>
        /// True if the dialog has been expanded.
        /// </summary>
        bool expanded;

        /// <summary>
        /// Creates a new instance of the TaskDialogCallbackArgs class.
        /// </summary>
        internal TaskDialogCallbackArgs() { }

        /// <summary>
        /// Specifies the notification type.
        /// </summary>
        [PublicApi]
        public TaskDialogNotification Notification
        {
            get { return notification; }
            internal set { notification = value; }
        }

        /// <summary>
        /// Got the button ID or radio button ID.
        /// </summary>
        [PublicApi]
        public int ButtonId
        {
            get { return buttonId; }
            internal set { buttonId = value; }
        }

        /// <summary>
        /// Gets the Hyperlink.
        /// </summary>
        [PublicApi]
        public string Hyperlink
        {
            get { return hyperlink; }
            internal set { hyperlink = value; }
        }

        /// <summary>
        /// Current tick count in milliseconds since the dialog has been created or the timeout counter has been reset.
        /// This is valid only in Timer notifications.
        /// </summary>
        [PublicApi]
        public uint TimerTickCount
        {
            get { return timerTickCount; }
            internal set { timerTickCount = value; }
        }

        /// <summary>
        /// Indicates whether native TaskDialog verification checkbox is checked (true) or not (false).
        /// Flag is valid only for HyperlinkClicked notifications, it doesn't carry correct information in all other cases.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
                System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool VerificationFlagChecked
        {
            get { return verificationFlagChecked; }
            internal set { verificationFlagChecked = value; }
        }

        /// <summary>
        /// Indicates whether native TaskDialog ExpandedInfo area is open (true) or not (false).
        /// Flag is valid only for ExpandChanged notifications, it doesn't carry correct information in all other cases.
        /// </summary>
        [PublicApi]
        public bool Expanded
        {
            get { return expanded; }
            internal set { expanded = value; }
        }
    }

}
