using System;
using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    ///  this class implements the checkable button element within a ribbon panel.
    /// </summary>
    [PublicApi]
    public class RibbonToggleButton : RibbonButton
    {
        #region Public/Internal Event

        // The event to be raised when the value of IsChecked
        // property has changed
        [PublicApi]
        public event EventHandler CheckStateChanged;

        #endregion

        public RibbonToggleButton()
        {
            IsCheckable = true;
        }

        #region Private/Internal Methods

        [PrivateUseOnly]
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsChecked")
            {
                OnCheckStateChanged();
                if (CheckStateChanged != null)
                    CheckStateChanged(this, new EventArgs());
            }
        }

        protected virtual void OnCheckStateChanged()
        {
        }

        #endregion
    }
}
