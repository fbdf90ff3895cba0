using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Split button item
    /// </summary>
    [PublicApi]
    public class RibbonSplitButton : RibbonListButton
    {
        #region Private member variables

        private RibbonSplitButtonListStyle mnListStyle = RibbonSplitButtonListStyle.List;
        private RibbonImageSize mnListImageSize = RibbonImageSize.Large;
        private bool mbAllowVerticalOrientationInStandardSize;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates RibbonSplitButton instance
        /// </summary>
        public RibbonSplitButton()
            : base()
        {
            ListButtonStyle = RibbonListButtonStyle.SplitButton;
            IsSynchronizedWithCurrentItem = true;
            IsSplit = true;
            this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Style for list items
        /// </summary>
        [PublicApi]
        [DefaultValue(RibbonSplitButtonListStyle.List)]
        public RibbonSplitButtonListStyle ListStyle
        {
            get => mnListStyle;
            set
            {
                if (mnListStyle == value)
                {
                    return;
                }
                mnListStyle = value;
                NotifyPropertyChanged("ListStyle");
            }
        }

        /// <summary>
        /// Size of the list items
        /// </summary>
        [DefaultValue(RibbonImageSize.Large)]
        [PublicApi]
        public RibbonImageSize ListImageSize
        {
            get => mnListImageSize;
            set
            {
                if (mnListImageSize == value)
                {
                    return;
                }
                mnListImageSize = value;
                NotifyPropertyChanged("ListImageSize");
            }
        }

        /// <summary>
        /// Indicates whether split button can use vertical orientation in standard size
        /// </summary>
        [PrivateUseOnly]
        public bool AllowVerticalOrientationInStandardSize
        {
            get => mbAllowVerticalOrientationInStandardSize;
            internal set
            {
                if (mbAllowVerticalOrientationInStandardSize == value)
                {
                    return;
                }
                mbAllowVerticalOrientationInStandardSize = value;
                NotifyPropertyChanged("AllowVerticalOrientationInStandardSize");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Copies properties from a sourece instance
        /// This method is meant to help in data binding cases, when instance provided to a bound collection
        /// can not be reused and directly added to a live visual tree.
        /// </summary>
        /// <param name="source">Source instance to copy the properties of the RibbonSplitButton from</param>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonSplitButton splitButton = source as RibbonSplitButton;
            if (splitButton == null)
            {
                return;
            }
            this.ListStyle = splitButton.ListStyle;
            this.ListImageSize = splitButton.ListImageSize;
        }

        #endregion

        #region Events

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }

            foreach (RibbonItem item in e.NewItems)
            {

                if (!(item is RibbonCommandItem) && !(item is RibbonSeparator))
                {
                    throw new InvalidOperationException("Attempting to add invalid object in RibbonSplitButton.Items collection. Valid objects are RibbonCommandItem and RibbonSeparator.");
                }

            }
        }

        #endregion

    }
}
