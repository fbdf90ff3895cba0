using System.ComponentModel;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    // Autodesk.Windows.RibbonButton
    /// <summary>
    /// A button that can be placed in either a pulldown or a <see cref="RibbonPanel"/>
    /// </summary>
    [PublicApi]
    public class RibbonButton : RibbonCommandItem
    {
        private Orientation mnOrientation;

        /// <summary>
        /// Constructs a <see cref="RibbonButton"/>
        /// </summary>
        public RibbonButton()
        {
            ResizeStyle = RibbonItemResizeStyles.HideText;
            SupportedHostControls = RibbonItemHostControls.All;
            MinWidth = 0.0;
            Width = double.NaN;
        }

        /// <summary>
        /// Gets/Sets the <see cref="Orientation"/> of the <see cref="RibbonButton"/>
        /// </summary>
        /// <see cref="System.Windows.Controls.Orientation"/>
        [DefaultValue(Orientation.Horizontal)]
        [PublicApi]
        public Orientation Orientation
        {
            get
            {
                return mnOrientation;
            }
            set
            {
                if (mnOrientation != value)
                {
                    mnOrientation = value;
                    NotifyPropertyChanged("Orientation");
                }
            }
        }


        /// <summary>
        /// Copy the data from the specified <see cref="RibbonItem"/>
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is null</exception>
        /// <exception cref="System.InvalidOperationException">Attempting to copy to a <see cref="RibbonItem"/> that contained in another or has an owner</exception>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            var rb = source as RibbonButton;
            if (rb == null)
            {
                return;
            }

            Orientation = rb.Orientation;
        }
    }
}
