using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /*
    Summary:
        Gallery controls in AlneRa take up horizontal space and extend two rows high.
        Gallery controls do not displayed their text under each item, by default.
        They are ideal for displaying images that users can browse through and select from.
        They can only be used in the Ribbon control.
        When the ribbon is horizontally oriented, the window display mode has a horizontal scroll bar and 
        displays a fixed number of rows, while the panel display mode displays all items their natural height and width.
    */
    [PublicApi]
    public class RibbonGallery : RibbonCombo
    {
        public RibbonGallery()
            : base()
        {
            ResizeStyle = RibbonItemResizeStyles.ResizeWidth | RibbonItemResizeStyles.Collapse;
            Items.CollectionChanged += Items_CollectionChanged;

            SupportedHostControls = RibbonItemHostControls.Ribbon;
            DropDownWidth = Private.Windows.GalleryControl.DefaultDropDownWidth;
            MaxDropDownHeight = Private.Windows.GalleryControl.DefaultMaxDropDownHeight;
        }

        // Properties

        // Display mode for Gallery
        [PublicApi]
        [DefaultValue(GalleryDisplayMode.Window)]
        public GalleryDisplayMode DisplayMode
        {
            get { return mnDisplayMode; }
            set
            {
                if( mnDisplayMode == value )
                    return;

                mnDisplayMode = value;
                NotifyPropertyChanged( "DisplayMode" );
            }
        }

        /// <summary>
        /// Number of rows in window mode (only used in horizontal ribbon)
        /// </summary>
        [PrivateUseOnly]
        public int RowsInWindowMode
        {
            get { return mnRowsInWindowMode; }
            set
            {
                if (mnRowsInWindowMode == value)
                    return;

                mnRowsInWindowMode = value;
                NotifyPropertyChanged("RowsInWindowMode");
            }
        }

        [InternalUseOnly]
        public BindingBase CommandHandlerBinding
        {
            get { return RibbonListBindings.GetCommandHandlerBinding(this); }
            set { RibbonListBindings.SetCommandHandlerBinding(this, value); }
        }

        private bool IsItemTextVisible
        {
            get { return mbIsItemTextVisible; }
            set
            {
                if (mbIsItemTextVisible == value)
                    return;

                mbIsItemTextVisible = value;
                NotifyPropertyChanged("IsItemTextVisible");
            }
        }

        /// <summary>
        /// Copies the properties of another RibbonGallery
        /// </summary>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonGallery galleryItem = source as RibbonGallery;
            if (galleryItem == null)
                return;

            this.DisplayMode = galleryItem.DisplayMode;
            this.IsItemTextVisible = galleryItem.IsItemTextVisible;
            this.RowsInWindowMode = galleryItem.RowsInWindowMode;
            this.CommandHandler = galleryItem.CommandHandler;
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    if (item is RibbonSeparator)
                    {
                        throw new System.InvalidOperationException("RibbonSeparator is not supported in Gallery control");
                    }
                }
            }
        }

        // Class Fields

        private GalleryDisplayMode mnDisplayMode;
        private bool mbIsItemTextVisible;
        private int mnRowsInWindowMode = 1;
    }
}
