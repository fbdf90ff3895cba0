/*
 * Holds the settings read by the RollOverToolTip class: four on/off switches, a shortcut display
 * switch, three millisecond timings and a list of content URIs. Every setter compares the incoming
 * value with the stored field and returns early when they match. As a result, PropertyChanged
 * fires only on real changes, and always after the field has been updated. The timing setters
 * reject out-of-range values with ArgumentOutOfRangeException before storing anything, so each
 * field keeps its last valid value. The content source list is a live collection rather than a
 * settable property, and editing it raises no notification.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// This module encapsulates configuration information for the RollOverToolTip class.
    /// </summary>
    /// <threadsafe>false</threadsafe>
    [InternalUseOnly]
    public class ToolTipSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Fires when a ToolTipSettings property changed.
        /// </summary>
        [PrivateUseOnly]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All switches start on. The DefaultValue attributes on the matching properties repeat
        /// these start values, so a change here needs the attribute changed too.
        /// </summary>
        private bool mbIsEnabled = true;
        private bool mbIsProgressiveDisplayEnabled = true;
        private bool mbShowOnDisabled = true;
        private bool mbIsHelpEnabled = true;
        /// <summary>
        /// Taken from the system hover time once, when the instance is created; later changes to
        /// the system setting are not picked up.
        /// </summary>
        private int mnInitialShowDelay = (int)SystemParameters.MouseHoverTime.TotalMilliseconds;
        private int mnProgressiveDisplayDelay = 2000;
        /// <summary>
        /// This start value is positive, so it already satisfies the rule that the ShowDuration
        /// setter enforces.
        /// </summary>
        private int mnShowDuration = int.MaxValue - 1;
        private bool mbShowShortcut = true;
        /// <summary>
        /// Created once and never replaced, because ContentSources has no setter. Holders of the
        /// reference therefore always see the current list. Adding or removing URIs raises no
        /// PropertyChanged, and Collection&lt;Uri&gt; itself sends no change notification.
        /// </summary>
        private Collection<Uri> mContentSources = new Collection<Uri>();

        /// <summary>
        /// Only code in this assembly can create instances; other callers work with instances
        /// handed to them.
        /// </summary>
        internal ToolTipSettings()
        {
        }

        /// <summary>
        /// Controls whether the extended tool tip will be displayed.
        /// </summary>
        /// <value>True to enable extended tool tips, false otherwise.</value>
        /// <remarks>Enabled by default.</remarks>
        [DefaultValue(true)]
        [InternalUseOnly]
        public bool IsEnabled
        {
            get { return mbIsEnabled; }
            set
            {
                // The early return keeps assignment of an unchanged value silent. Bound views are
                // not refreshed, and listeners that write the same value back cannot start
                // repeated notifications. Every other setter follows this pattern.
                if (mbIsEnabled == value)
                {
                    return;
                }
                mbIsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Controls whether progressive display will be enabled.
        /// </summary>
        /// <value>True to enable progressive display, false otherwise.</value>
        /// <remarks>The extended tool tip object is displayed progressively by default.</remarks>
        [DefaultValue(true)]
        [InternalUseOnly]
        public bool IsProgressiveDisplayEnabled
        {
            get { return mbIsProgressiveDisplayEnabled; }
            set
            {
                if (mbIsProgressiveDisplayEnabled == value)
                {
                    return;
                }
                mbIsProgressiveDisplayEnabled = value;
                NotifyPropertyChanged("IsProgressiveDisplayEnabled");
            }
        }

        /// <summary>
        /// Controls whether the tool tip will be displayed on disabled controls.
        /// </summary>
        /// <value>True to display tool tips on disabled controls, false otherwise.</value>
        /// <remarks>Tool tips are displayed on disabled controls by default.</remarks>
        [InternalUseOnly]
        [DefaultValue(true)]
        public bool ShowOnDisabled
        {
            get { return mbShowOnDisabled; }
            set
            {
                if (mbShowOnDisabled == value)
                {
                    return;
                }
                mbShowOnDisabled = value;
                NotifyPropertyChanged("ShowOnDisabled");
            }
        }
        
        /// <summary>
        /// Controls if the help icon will be displayed.
        /// </summary>
        /// <value>True to display the help icon, false otherwise.</value>
        /// <remarks>The help icon is displayed by default.</remarks>
        [InternalUseOnly]
        [DefaultValue(true)]
        public bool IsHelpEnabled
        {
            get { return mbIsHelpEnabled; }
            set
            {
                if (mbIsHelpEnabled == value)
                {
                    return;
                }
                mbIsHelpEnabled = value;
                NotifyPropertyChanged("IsHelpEnabled");
            }
        }

        /// <summary>
        /// Initial time to wait before showing a tool tip (in ms).
        /// </summary>
        /// <value>After hovering a control for at least this amount of time a tool tip will be displayed.</value>
        [InternalUseOnly]
        public int InitialShowDelay
        {
            get { return mnInitialShowDelay; }
            set
            {
                // Zero is allowed; for example -1 throws, while 0 is stored and announced. The
                // check runs before anything is stored, so a rejected value leaves the old delay
                // in place and sends no notification.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "InitialShowDelay needs to be a positive number greater than or equal to zero");
                }
                if (mnInitialShowDelay == value)
                {
                    return;
                }
                mnInitialShowDelay = value;
                NotifyPropertyChanged("InitialShowDelay");
            }
        }

        /// <summary>
        /// The amount of time it takes for the first part of the ToolTip to be progressively
        /// displayed
        /// </summary>
        [InternalUseOnly]
        [DefaultValue(2000)]
        public int ProgressiveDisplayDelay
        {
            get 
            { 
                return mnProgressiveDisplayDelay; 
            }
            set 
            {
                // Same range as InitialShowDelay: 0 is accepted and any negative value throws,
                // leaving the stored delay unchanged.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "ProgressiveDisplayDelay needs to be a positive number greater than or equal to zero");
                }
                if (mnProgressiveDisplayDelay == value)
                {
                    return;
                }
                mnProgressiveDisplayDelay = value;
                NotifyPropertyChanged("ProgressiveDisplayDelay");
            }
        }

        /// <summary>
        /// The amount of time a tool tip will be displayed for (in ms).
        /// </summary>
        /// <value>After a tool tip is displayed it will be displayed for this amount of time.</value>
        [InternalUseOnly]
        public int ShowDuration
        {
            get { return mnShowDuration; }
            set
            {
                // Stricter than the two delays, since zero is rejected too: 0 throws and 1 is the
                // smallest accepted duration.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "ShowDuration needs to be a positive number greater than zero");
                }
                if (mnShowDuration == value)
                {
                    return;
                }
                mnShowDuration = value;
                NotifyPropertyChanged("ShowDuration");
            }
        }

        /// <summary>
        /// Control whether to show shortcut key.
        /// </summary>
        [InternalUseOnly]
        [DefaultValue(true)]
        public bool ShowShortcut
        {
            get { return mbShowShortcut; }
            set
            {
                if (mbShowShortcut == value)
                {
                    return;
                }
                mbShowShortcut = value;
                NotifyPropertyChanged("ShowShortcut");
            }
        }

        /// <summary>
        /// The XML sources for tooltips.
        /// </summary>
        /// <value>A collection of XML Uris.</value>
        /// <remarks>Always returns a non-null value.</remarks>
        [InternalUseOnly]
        public Collection<Uri> ContentSources
        {
            // Returns the same instance on every call, so callers fill or clear it in place.
            get { return mContentSources; }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke. Apart from this, the class is not
            // thread-safe.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is this instance and the argument carries the property name as a
                // string. That string must match the property's name exactly for bindings to
                // refresh, otherwise updates stop without any error.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
