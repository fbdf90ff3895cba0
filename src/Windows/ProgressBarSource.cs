/*
 * Holds the state of a progress bar shown in a ribbon: a value range, the current value, a
 * fraction derived from them, the operation text and whether a cancel button is shown. Each setter
 * ignores a value equal to the stored one and raises a change notification only on a real change,
 * so bound UI refreshes only when needed. The cancel command handler built in the constructor
 * forwards presses to CancelButtonPressed, and listeners receive this object as the sender.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

namespace Autodesk.Windows
{
    #region Progress Bar Tab

    /// <summary>
    /// Data Model for building progress bar tab on UI
    /// </summary>
    [PublicApi]
    public class ProgressBarSource : RibbonCommandItem
    {
        private bool mbHasCancelButton;
        private double mdMinimumValue;
        private double mdCurrentValue;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressBarSource()
        {
            // The constructors chain so this body runs first. The current value takes the minimum
            // as it stands here; the three-argument constructor later resets it to the minimum it
            // is given.
            this.mdCurrentValue = this.mdMinimumValue;

            // The "as" cast gives null when a resource entry is missing or is not a string.
            Text = ComponentManager.Resources["ProgressBar_CancelButton"] as string;
            Description = ComponentManager.Resources["ProgressBar_CancelButtonDescription"] as string;

            // Setup our command handler
            ProgressBarCancelCommandHandler prgHandler = new ProgressBarCancelCommandHandler();
            this.CommandHandler = prgHandler;

            // Presses reach listeners only through this subscription and OnCancelButtonPressed.
            prgHandler.CancelButtonPressed += OnCancelButtonPressed;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressBarSource(bool bHasCancelButton)
            : this()
        {
            this.mbHasCancelButton = bHasCancelButton;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressBarSource(bool bHasCancelButton, double dMinimumValue, double dMaximumValue)
            : this(bHasCancelButton)
        {
            // These assignments write the fields directly, so no change notifications are raised
            // during construction.
            this.mdMinimumValue = dMinimumValue;
            this.mdMaximumValue = dMaximumValue;
            this.mdCurrentValue = dMinimumValue;
        }
        #endregion

        #region Public Events

        public event EventHandler<EventArgs> CancelButtonPressed;

        #endregion

        #region Public Properties

        private string mstrCurrentOperation = string.Empty;
        /// <summary>
        /// Gets or sets the CMD string to show current operation.
        /// </summary>
        public string CurrentOperation
        {
            get
            {
                return mstrCurrentOperation;
            }
            set
            {
                // Ordinal comparison treats two nulls as equal, so null can be stored and repeated
                // nulls raise no notification.
                if (string.CompareOrdinal(mstrCurrentOperation, value) == 0)
                    return;
                mstrCurrentOperation = value;
                NotifyPropertyChanged("CurrentOperation");
            }
        }

        [DefaultValue(false)]
        public bool HasCancelButton
        {
            get
            {
                return mbHasCancelButton;
            }
            set
            {
                if (mbHasCancelButton == value)
                {
                    return;
                }
                mbHasCancelButton = value;
                this.NotifyPropertyChanged("HasCancelButton");
            }
        }

        private double mdMaximumValue = 100;
        [DefaultValue(100.0)]
        public double MaximumValue
        {
            get 
            {
                // The stored maximum is never reported below the minimum. For example, with
                // minimum 50 and stored maximum 20, this returns 50.
                return Math.Max(mdMaximumValue, this.MinimumValue);
            }
            set
            {
                if (mdMaximumValue == value)
                {
                    return;
                }
                mdMaximumValue = value;
                this.NotifyPropertyChanged("MaximumValue");
                this.NotifyPropertyChanged("DisplayValue");
            }
        }

        [DefaultValue(0.0)]
        public double MinimumValue
        {
            get { return this.mdMinimumValue; }
            set
            {
                if (mdMinimumValue == value)
                {
                    return;
                }
                mdMinimumValue = value;
                this.NotifyPropertyChanged("MinimumValue");
                this.NotifyPropertyChanged("DisplayValue");
            }
        }

        [DefaultValue(0.0)]
        public double CurrentValue
        {
            get { return this.mdCurrentValue; }
            set
            {
                // The equality check runs before the range check, so assigning the current value
                // again never throws.
                if (mdCurrentValue == value)
                {
                    return;
                }
                // Both bounds are inclusive. With a range of 0 to 100, the value 100 is accepted
                // and 100.5 throws.
                if (value < this.MinimumValue || value > this.MaximumValue)
                {
                    throw new ArgumentException(
                        string.Format("The current value can't be out of the range of minimum value [{0}] and maximum value [{1}]",
                            this.MinimumValue, this.MaximumValue));
                }
                this.mdCurrentValue = value;
                this.NotifyPropertyChanged("CurrentValue");
                // Since DisplayValue depends on CurrentValue, notify DisplayValue has changed
                this.NotifyPropertyChanged("DisplayValue");
            }
        }

        [PrivateUseOnly]
        public double DisplayValue
        {
            get
            {
                // Maps the current value to a fraction from 0 to 1. For example, current 30,
                // minimum 10 and maximum 60 give 20 / 50 = 0.4. When the maximum equals the
                // minimum, double division gives NaN.
                return (this.CurrentValue - this.MinimumValue) / (this.MaximumValue - this.MinimumValue);
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the CancelButtonPressed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnCancelButtonPressed(object sender, EventArgs e)
        {
            // The event is raised with this object as the sender, not the command handler. Because
            // the method is virtual, a derived class can change how presses are passed on.
            if(CancelButtonPressed != null)
                CancelButtonPressed(this, e);
        }

        #endregion
    }
    #endregion
}
