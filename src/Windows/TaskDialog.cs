/*
 * Defines a custom task dialog button as an integer id and a label. The layout is sequential with
 * one-byte packing and the label is marshaled as a wide-string pointer, so the field layout is
 * fixed for marshaling. Two buttons are equal when both the id and the label match exactly, and
 * the equality operators forward to that comparison. A collection type holds these buttons and
 * adds an AddRange helper that appends a batch in order.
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
}
