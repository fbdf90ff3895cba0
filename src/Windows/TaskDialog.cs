/*
 * Defines a custom task dialog button as an integer id and a label. The layout is sequential with
 * one-byte packing and the label is marshaled as a wide-string pointer, so the field layout is
 * fixed for marshaling. Two buttons are equal when both the id and the label match exactly, and
 * the equality operators forward to that comparison. A collection type holds these buttons and
 * adds an AddRange helper that appends a batch in order. The TaskDialog class below marshals its
 * texts, icon and buttons to the system task dialog and reads definitions from XAML dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Autodesk.Internal;
using Autodesk.Internal.InteropServices;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Defines an OBNOREN TaskDialog
    /// <para> Supported in: 2014, 2015, 2016, 2017, 2018 </para>
    /// </summary>
    [PublicApi]
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct TaskDialogButton
    {
        /// <summary>
        /// With the sequential layout, field order is the marshaled order: the id comes first, then
        /// the label pointer.
        /// </summary>
        int mnButtonId;
        [MarshalAs(UnmanagedType.LPWStr)]
        string msButtonText;

        /// <summary>
        /// Creates a new TaskDialogButton object
        /// <para>Supported in: 2014, 2015, 2016, 2017, 2018 </para>
        /// </summary>
        /// <param name="id">integer id</param>
        /// <param name="text">text to show in the button</param>
        [PublicApi]
        public TaskDialogButton ( int id, string text )
        {
            // Both values are stored as given with no checks, so a null label or a repeated id is
            // accepted.
            mnButtonId = id;
            msButtonText = text;
        }

        /// <summary>
        /// Id used to identify the custom button
        /// <para>Supported in: 2014, 2015, 2016, 2017, 2018 </para>
        /// </summary>
        [PublicApi]
        public int ButtonId
        {
            get { return mnButtonId; }
            set { mnButtonId = value; }
        }

        /// <summary>
        /// Text to show on the custom button
        /// <para>Supported in: 2014, 2015, 2016, 2017, 2018 </para>
        /// </summary>
        [PublicApi]
        public string ButtonText
        {
            get { return msButtonText; }
            set { msButtonText = value; }
        }

        /// <summary>
        /// Text to show on the custom button with shortcut convertion applied
        /// <para>Supported in: 2014, 2015, 2016, 2017, 2018 </para>
        /// </summary>
        internal string ButtonTextWithShortcut
        {
            // The conversion runs on every read from the stored text, and the stored ButtonText
            // itself is never changed.
            get { return RibbonUtil.ConvertShortcut( msButtonText ); }
        }

        /// <summary>
        /// Equals operator override, this #may be difficult to implement depending on new
        /// properties making it into the future releases
        ///  <b>!!! #DO NOT USE !!!  </b>
        /// </summary>
        /// <param name="obj">object to compare</param>
        [PrivateUseOnly]
        public override bool Equals ( object obj )
        {
            // Null and boxed values of any other type are unequal.
            if (!(obj is TaskDialogButton))
            {
                return false;
            }

            var button = (TaskDialogButton)obj;

            if (!mnButtonId.Equals( button.mnButtonId ))
            {
                return false;
            }

            // The labels are compared ordinally and case-sensitively, so "OK" and "Ok" differ,
            // while two null labels are equal.
            if (!string.Equals( msButtonText, button.msButtonText ))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the hash code for this instance
        /// </summary>
        [PrivateUseOnly]
        public override int GetHashCode ()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="button1">First TaskDialogButton</param>
        /// <param name="button2">Second TaskDialogButton</param>
        [PrivateUseOnly]
        public static bool operator == ( TaskDialogButton button1, TaskDialogButton button2 )
        {
            // Both operands are value-type copies, so neither can be null here.
            return button1.Equals( button2 );
        }

        /// <summary>
        /// Uniquality operator
        /// </summary>
        /// <param name="button1">First TaskDialogButton</param>
        /// <param name="button2">Second TaskDialogButton</param>
        [PrivateUseOnly]
        public static bool operator != ( TaskDialogButton button1, TaskDialogButton button2 )
        {
            return !button1.Equals( button2 );
        }
    }

    /// <summary>
    /// Defines an OBNOREN TaskDialogButtonCollection
    /// <para> Supported in: 2014, 2015, 2016, 2017, 2018 </para>
    /// </summary>
    [PublicApi]
    public class TaskDialogButtonCollection : System.Collections.ObjectModel.Collection<TaskDialogButton>
    {
        /// <summary>
        /// Adds a range of TaskDialogButtons to the collection
        /// <para> Supported in: 2014, 2015, 2016, 2017, 2018 </para>
        /// </summary>
        /// <param name="buttons">Collection of TaskDialogButtons</param>
        [PrivateUseOnly]
        public void AddRange ( ICollection<TaskDialogButton> buttons )
        {
            // Buttons are appended through Add in enumeration order, so duplicates are kept; a
            // null argument throws as soon as enumeration starts.
            foreach (var button in buttons)
            {
                Add( button );
            }
        }
    }

    /// <summary>
    /// A task dialog: a modal message box with a main instruction, content, an icon, common and custom
    /// buttons and an optional verification check box, shown by the system task dialog. A definition
    /// can be read by key from a XAML resource dictionary; %Name% in its texts is replaced by the value
    /// of variable Name. A dialog with an Id can be hidden: when the user checks the verification box,
    /// the button pressed is stored under the Id, and later Show calls return it without showing.
    /// </summary>
    [PublicApi]
    public class TaskDialog
    {
        [PublicApi]
        public string WindowTitle { get; set; }

        [PublicApi]
        public string MainInstruction { get; set; }

        [PublicApi]
        public string ContentText { get; set; }

        [PublicApi]
        public TaskDialogIcon MainIcon { get; set; }

        [PublicApi]
        public TaskDialogCommonButtons CommonButtons { get; set; }

        [PublicApi]
        public TaskDialogButtonCollection Buttons
        {
            get { return mButtons; }
        }

        /// <summary>
        /// Id of the button that has the focus when the dialog opens.
        /// </summary>
        [PublicApi]
        public int DefaultButton { get; set; }

        /// <summary>
        /// Lets Esc, Alt+F4 and the close box cancel the dialog even without a Cancel button.
        /// </summary>
        [PublicApi]
        public bool AllowDialogCancellation { get; set; }

        /// <summary>
        /// Text of the verification check box; no check box is shown when it is empty.
        /// </summary>
        [PublicApi]
        public string VerificationText { get; set; }

        /// <summary>
        /// Whether the verification check box is checked: its state when the dialog opens, and after
        /// Show its state when the dialog closed.
        /// </summary>
        [PublicApi]
        public bool VerificationFlagChecked { get; set; }

        [PublicApi]
        public TaskDialogCallback Callback { get; set; }

        [PublicApi]
        public object CallbackData { get; set; }

        /// <summary>
        /// Id under which the user's choice to hide this dialog is stored; a dialog without one is
        /// always shown.
        /// </summary>
        [PublicApi]
        public string Id { get; set; }

        /// <summary>
        /// The resource dictionary this dialog was, or is to be, loaded from.
        /// </summary>
        [PublicApi]
        public Uri Source { get; set; }

        /// <summary>
        /// The key of this dialog's definition in Source.
        /// </summary>
        [PublicApi]
        public string Key { get; set; }

        /// <summary>
        /// The icon of the host program, for the windows the library opens.
        /// </summary>
        internal static System.Drawing.Icon DefaultWindowIcon
        {
            get
            {
                if (mDefaultWindowIcon == null)
                {
                    mDefaultWindowIcon = System.Drawing.Icon.ExtractAssociatedIcon(
                        System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                }
                return mDefaultWindowIcon;
            }
        }

        internal static Autodesk.Internal.Windows.HideableDialogSettingsDictionary HideableDialogSettingsDictionary
        {
            get { return mHideableDialogSettings; }
        }

        /// <summary>
        /// Reads this dialog's definition again from Source by Key.
        /// </summary>
        [PublicApi]
        public void Load(Dictionary<string, string> variables)
        {
            Load(Source, Key, variables);
        }

        /// <summary>
        /// Reads the definition stored under key in the resource dictionary at source, and fills
        /// its %variables%. An unknown key throws an ArgumentException.
        /// </summary>
        [PublicApi]
        public void Load(Uri source, string key, Dictionary<string, string> variables)
        {
            if (!TryLoad(source, key, variables))
            {
                throw new ArgumentException("No task dialog is defined under this key.", "key");
            }
        }

        /// <summary>
        /// A new dialog from the definition stored under key at source, or null when there is none.
        /// </summary>
        [PublicApi]
        public static TaskDialog CreateFromFile(Uri source, string key, Dictionary<string, string> variables)
        {
            TaskDialog dialog = new TaskDialog();
            return dialog.TryLoad(source, key, variables) ? dialog : null;
        }

        bool TryLoad(Uri source, string key, Dictionary<string, string> variables)
        {
            ResourceDictionary dictionary = Application.LoadComponent(source) as ResourceDictionary;
            TaskDialog definition = dictionary != null ? dictionary[key] as TaskDialog : null;
            if (definition == null)
            {
                return false;
            }

            Source = source;
            Key = key;
            Id = definition.Id;
            WindowTitle = Fill(definition.WindowTitle, variables);
            MainInstruction = Fill(definition.MainInstruction, variables);
            ContentText = Fill(definition.ContentText, variables);
            VerificationText = Fill(definition.VerificationText, variables);
            VerificationFlagChecked = definition.VerificationFlagChecked;
            MainIcon = definition.MainIcon;
            CommonButtons = definition.CommonButtons;
            DefaultButton = definition.DefaultButton;
            AllowDialogCancellation = definition.AllowDialogCancellation;
            mButtons.Clear();
            foreach (TaskDialogButton button in definition.Buttons)
            {
                mButtons.Add(new TaskDialogButton(button.ButtonId, Fill(button.ButtonText, variables)));
            }
            return true;
        }

        static string Fill(string text, Dictionary<string, string> variables)
        {
            if (text != null && variables != null)
            {
                foreach (KeyValuePair<string, string> variable in variables)
                {
                    text = text.Replace("%" + variable.Key + "%", variable.Value);
                }
            }
            return text;
        }

        /// <summary>
        /// Shows the dialog modally over owner and returns the id of the button pressed (see
        /// TaskDialogResult for the common buttons). A hidden dialog is not shown: its stored result
        /// is returned.
        /// </summary>
        [PublicApi]
        public int Show(IntPtr owner)
        {
            int hiddenResult = Id != null ? HideableDialogSettingsDictionary.GetResult(Id) : 0;
            if (hiddenResult != 0)
            {
                return hiddenResult;
            }

            TASKDIALOGCONFIG config = new TASKDIALOGCONFIG();
            config.cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG));
            config.hwndParent = owner;
            config.dwFlags = (AllowDialogCancellation ? TaskDialogFlags.Allow_Dialog_Cancellation : 0)
                | (VerificationFlagChecked ? TaskDialogFlags.Verification_Flag_Checked : 0);
            config.dwCommonButtons = CommonButtons;
            config.pszWindowTitle = WindowTitle;
            // MAKEINTRESOURCE keeps the low 16 bits only: -1 becomes 0xFFFF, not a sign-extended pointer.
            config.hMainIcon = new IntPtr((ushort)MainIcon);
            config.pszMainInstruction = MainInstruction;
            config.pszContent = ContentText;
            config.nDefaultButton = DefaultButton;
            config.pszVerificationText = VerificationText;
            TaskDialogCallbackProc callback = OnNotification;
            if (Callback != null)
            {
                config.pfCallback = callback;
            }

            int size = Marshal.SizeOf(typeof(TaskDialogButton));
            config.cButtons = (uint)mButtons.Count;
            config.pButtons = Marshal.AllocHGlobal(size * mButtons.Count);
            int result, radioButton, hr;
            bool verificationFlagChecked;
            try
            {
                for (int i = 0; i < mButtons.Count; i++)
                {
                    Marshal.StructureToPtr(new TaskDialogButton(mButtons[i].ButtonId, mButtons[i].ButtonTextWithShortcut),
                        config.pButtons + i * size, false);
                }
                using (new SxSActivationContext())
                {
                    hr = TaskDialogIndirect(ref config, out result, out radioButton, out verificationFlagChecked);
                }
            }
            finally
            {
                for (int i = 0; i < mButtons.Count; i++)
                {
                    Marshal.DestroyStructure(config.pButtons + i * size, typeof(TaskDialogButton));
                }
                Marshal.FreeHGlobal(config.pButtons);
                GC.KeepAlive(callback);
            }
            Marshal.ThrowExceptionForHR(hr);

            VerificationFlagChecked = verificationFlagChecked;
            if (verificationFlagChecked && Id != null)
            {
                HideableDialogSettingsDictionary.SetResult(Id, result);
            }
            return result;
        }

        // Passes the system dialog's notifications on to Callback; a true return from Callback
        // answers S_FALSE, which keeps the dialog open after a button click.
        int OnNotification(IntPtr hwnd, int notification, IntPtr wParam, IntPtr lParam, IntPtr refData)
        {
            TaskDialogCallbackArgs args = new TaskDialogCallbackArgs();
            switch (notification)
            {
                case TDN_DIALOG_CONSTRUCTED:
                    args.Notification = TaskDialogNotification.NewDialog;
                    break;
                case TDN_CREATED:
                    args.Notification = TaskDialogNotification.Created;
                    break;
                case TDN_BUTTON_CLICKED:
                    args.Notification = TaskDialogNotification.ButtonClicked;
                    args.ButtonId = wParam.ToInt32();
                    break;
                case TDN_RADIO_BUTTON_CLICKED:
                    args.Notification = TaskDialogNotification.RadioButtonSelected;
                    args.ButtonId = wParam.ToInt32();
                    break;
                case TDN_HYPERLINK_CLICKED:
                    args.Notification = TaskDialogNotification.HyperlinkClicked;
                    args.Hyperlink = Marshal.PtrToStringUni(lParam);
                    break;
                case TDN_TIMER:
                    args.Notification = TaskDialogNotification.Timer;
                    args.TimerTickCount = (uint)wParam.ToInt64();
                    break;
                case TDN_DESTROYED:
                    args.Notification = TaskDialogNotification.Destroyed;
                    break;
                case TDN_EXPANDO_BUTTON_CLICKED:
                    args.Notification = TaskDialogNotification.ExpandChanged;
                    args.Expanded = wParam != IntPtr.Zero;
                    break;
                case TDN_VERIFICATION_CLICKED:
                    VerificationFlagChecked = wParam != IntPtr.Zero;
                    return 0;
                default:
                    return 0;
            }
            args.VerificationFlagChecked = VerificationFlagChecked;
            return Callback(new ActiveTaskDialog(hwnd), args, CallbackData) ? 1 : 0;
        }

        const int TDN_CREATED = 0;
        const int TDN_BUTTON_CLICKED = 2;
        const int TDN_HYPERLINK_CLICKED = 3;
        const int TDN_TIMER = 4;
        const int TDN_DESTROYED = 5;
        const int TDN_RADIO_BUTTON_CLICKED = 6;
        const int TDN_DIALOG_CONSTRUCTED = 7;
        const int TDN_VERIFICATION_CLICKED = 8;
        const int TDN_EXPANDO_BUTTON_CLICKED = 10;

        delegate int TaskDialogCallbackProc(IntPtr hwnd, int notification, IntPtr wParam, IntPtr lParam, IntPtr refData);

        // The system's TASKDIALOGCONFIG, packed to one byte like TaskDialogButton.
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        struct TASKDIALOGCONFIG
        {
            public uint cbSize;
            public IntPtr hwndParent;
            public IntPtr hInstance;
            public TaskDialogFlags dwFlags;
            public TaskDialogCommonButtons dwCommonButtons;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszWindowTitle;
            public IntPtr hMainIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszMainInstruction;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszContent;
            public uint cButtons;
            public IntPtr pButtons;
            public int nDefaultButton;
            public uint cRadioButtons;
            public IntPtr pRadioButtons;
            public int nDefaultRadioButton;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszVerificationText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedInformation;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszExpandedControlText;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszCollapsedControlText;
            public IntPtr hFooterIcon;
            [MarshalAs(UnmanagedType.LPWStr)] public string pszFooter;
            public TaskDialogCallbackProc pfCallback;
            public IntPtr lpCallbackData;
            public uint cxWidth;
        }

        [DllImport("comctl32.dll", CharSet = CharSet.Unicode)]
        static extern int TaskDialogIndirect(ref TASKDIALOGCONFIG config, out int button, out int radioButton,
            [MarshalAs(UnmanagedType.Bool)] out bool verificationFlagChecked);

        TaskDialogButtonCollection mButtons = new TaskDialogButtonCollection();
        static System.Drawing.Icon mDefaultWindowIcon;
        static Autodesk.Internal.Windows.HideableDialogSettingsDictionary mHideableDialogSettings =
            new Autodesk.Internal.Windows.HideableDialogSettingsDictionary();
    }

    /// <summary>
    /// Message box icon ids as the system numbers them (a resource id as a signed 16-bit value).
    /// </summary>
    internal enum MC_MessageIcons
    {
        Warning = -1,
        Error = -2,
    }
}
