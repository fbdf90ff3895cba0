using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a RibbonItem that is used to indicate separation between items in a Ribbon Panel.
    /// </summary>
    [PublicApi]
    public class RibbonSeparator : RibbonItem
    {
        private RibbonSeparatorStyle mnSeparatorStyle;

        /// <summary>
        /// Instantiates a RibbonSeparator object
        /// </summary>
        public RibbonSeparator()
        {
            this.ResizeStyle = RibbonItemResizeStyles.NoResize;
            this.MinWidth = 0;
            this.Width = double.NaN;
        }

        /// <summary>
        /// This property determines if the separator is going to be shown as a Line or Empty Space.
        /// </summary>
        [System.ComponentModel.DefaultValue(RibbonSeparatorStyle.Line)]
        [PublicApi]
        public RibbonSeparatorStyle SeparatorStyle
        {
            get
            {
                return mnSeparatorStyle;
            }
            set
            {
                if (mnSeparatorStyle == value) return;

                this.mnSeparatorStyle = value;
                this.NotifyPropertyChanged("SeparatorStyle");
            }
        }

        /// <summary>
        /// Copies data from a source RibbonItem into this instance.
        /// </summary>
        /// <param name="source">Data source.</param>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonSeparator rs = source as RibbonSeparator;

            if (rs == null) return;

            this.SeparatorStyle = rs.SeparatorStyle;
        }
    }
}
