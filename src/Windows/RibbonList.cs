using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a ribbon list of ribbon items in a ribbon panel.
    /// </summary>
    [ContentProperty("Items")]
    [PublicApi]
    public abstract class RibbonList : RibbonItem
    {
        #region Events

        /// <summary>
        /// Fires before the selected item changes inside a <see cref="RibbonGallery"/> or <see cref="RibbonCombo"/>.
        /// </summary>
        [PublicApi]
        public event EventHandler<RibbonPropertyChangingEventArgs> CurrentChanging;

        /// <summary>
        /// Fires after the selected item changes inside a <see cref="RibbonGallery"/> or <see cref="RibbonCombo"/>.
        /// </summary>
        [PublicApi]
        public event EventHandler<RibbonPropertyChangedEventArgs> CurrentChanged;

        /// <summary>
        /// Notifies after drop down for <see cref="RibbonGallery"/> is opened.
        /// </summary>
        [InternalUseOnly]
        public event EventHandler<EventArgs> DropDownOpened;

        /// <summary>
        /// Notifies after the drop down for <see cref="RibbonGallery"/> is closed.
        /// </summary>
        [InternalUseOnly]
        public event EventHandler<EventArgs> DropDownClosed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonList"/> class.
        /// </summary>
        protected RibbonList()
        {
            ShowImage = false;
            mItems = new ObservableCollection<object>();
            mItems.CollectionChanged += Items_CollectionChanged;
            mItemsView = new ListCollectionView(Items);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the collection of ribbon items in this <see cref="RibbonList"/>.
        /// </summary>
        [PublicApi]
        public ObservableCollection<object> Items
        {
            get { return mItems; }
        }

        #endregion

        #region RibbonItemItemsBinding
        internal override Autodesk.Internal.Windows.RibbonItemBindings CreateBindingsOverride()
        {
            return new Autodesk.Internal.Windows.RibbonListBindings();
        }
        #endregion

        #region Properties

        // Warning: Do not confuse this property with ItemsSource.
        /// <summary>
        /// Gets or sets the source collection which is used to fill the <see cref="Items"/> collection.
        /// </summary>
        [InternalUseOnly]
        public BindingBase ItemsSourceBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemsSourceBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemsSourceBinding(this, value);
            }
        }

        // Warning: Do not confuse this property with SelectedItem.
        /// <summary>
        /// Gets or sets the currently selected item for a ribbon list.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public object Current
        {
            get
            {
                object obj;
                if (Autodesk.Internal.Windows.RibbonListBindings.TryGetCurrent(this, out obj))
                {
                    return obj;
                }

                return mCurrent;
            }
            set
            {
                // Use the helper if we have bindings.
                if (Autodesk.Internal.Windows.RibbonListBindings.TrySetCurrent(this, value))
                {
                    return;
                }

                if (object.ReferenceEquals(mCurrent, value))
                {
                    return;
                }

                // Fire and forget the “changing” event.  Can't cancel changes.
                if (IsInitialized)
                {
                    RibbonPropertyChangingEventArgs changingArgs = new RibbonPropertyChangingEventArgs(value);
                    OnCurrentChanging(changingArgs);
                    if (CurrentChanging != null)
                    {
                        CurrentChanging(this, changingArgs);
                    }
                }

                // Actually change the value.
                object old = mCurrent;
                mCurrent = value;

                // Fire and forget the “changed” event.
                if (IsInitialized)
                {
                    RibbonPropertyChangedEventArgs changedArgs = new RibbonPropertyChangedEventArgs(old, value);
                    OnCurrentChanged(changedArgs);
                    if (CurrentChanged != null)
                    {
                        CurrentChanged(this, changedArgs);
                    }
                }

                NotifyPropertyChanged("Current");
            }
        }

        [DefaultValue(null)]
        [InternalUseOnly]
        public BindingBase CurrentBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetCurrentBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetCurrentBinding(this, value);
            }
        }

        [DefaultValue(null)]
        [InternalUseOnly]
        public BindingBase ItemTemplateTextBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateTextBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateTextBinding(this, value);
            }
        }

        [DefaultValue(null)]
        [InternalUseOnly]
        public BindingBase ItemTemplateIdBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateIdBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateIdBinding(this, value);
            }
        }

        [InternalUseOnly]
        public BindingBase ItemTemplateIsEnabledBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateIsEnabledBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateIsEnabledBinding(this, value);
            }
        }

        [InternalUseOnly]
        public BindingBase ItemTemplateToolTipBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateToolTipBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateToolTipBinding(this, value);
            }
        }

        [InternalUseOnly]
        public BindingBase ItemTemplateImageBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateImageBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateImageBinding(this, value);
            }
        }

        [InternalUseOnly]
        public BindingBase ItemTemplateShowOverlayImageBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateShowOverlayImageBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateShowOverlayImageBinding(this, value);
            }
        }

        [InternalUseOnly]
        public BindingBase ItemTemplateOverlayImageBinding
        {
            get
            {
                return Autodesk.Internal.Windows.RibbonListBindings.GetItemTemplateOverlayImageBinding(this);
            }
            set
            {
                Autodesk.Internal.Windows.RibbonListBindings.SetItemTemplateOverlayImageBinding(this, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the item template of a list box which lists all ribbon items in a ribbon list.
        /// </summary>
        /// <value>A <see cref="DataTemplate"/> object.</value>
        [DefaultValue(null)]
        [PublicApi]
        public DataTemplate ItemTemplate
        {
            get
            {
                return mItemTemplate;
            }
            set
            {
                if (object.ReferenceEquals(mItemTemplate, value))
                {
                    return;
                }

                mItemTemplate = value;

                NotifyPropertyChanged("ItemTemplate");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the specific ribbon list supports grouping.
        /// </summary>
        /// <value>
        /// When <c>true</c>, ribbon items in this ribbon list are grouped in two layers;
        /// otherwise, the ribbon items are in one layer.
        /// </value>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsGrouping
        {
            get
            {
                return mbIsGrouping;
            }
            set
            {
                if (mbIsGrouping == value)
                {
                    return;
                }

                mbIsGrouping = value;
                ItemsView.GroupDescriptions.Clear();
                if (mbIsGrouping)
                {
                    ItemsView.GroupDescriptions.Add(
                        new PropertyGroupDescription("GroupName"));
                }

                NotifyPropertyChanged("IsGrouping");
            }
        }

        /// <summary>
        /// Gets or sets the drop-down width.
        /// </summary>
        /// <value>The drop-down width.</value>
        [PublicApi]
        [DefaultValue(double.NaN)]
        public double DropDownWidth
        {
            get
            {
                return mfDropDownWidth;
            }
            set
            {
                if (mfDropDownWidth == value)
                {
                    return;
                }

                mfDropDownWidth = value;

                NotifyPropertyChanged("DropDownWidth");
            }
        }

        /// <summary>
        /// Gets or sets the maximum height of the drop-down.
        /// </summary>
        /// <value>The maximum height of the drop-down.</value>
        [PublicApi]
        [DefaultValue(double.NaN)]
        public double MaxDropDownHeight
        {
            get
            {
                return mfMaxDropDownHeight;
            }
            set
            {
                if (mfMaxDropDownHeight == value)
                {
                    return;
                }

                mfMaxDropDownHeight = value;

                NotifyPropertyChanged("MaxDropDownHeight");
            }
        }

        /// <summary>
        /// Gets the ListCollectionView.
        /// </summary>
        [PrivateUseOnly]
        public ListCollectionView ItemsView
        {
            get 
            {
                return this.mItemsView;
            }
        } 


        #endregion Properties

        #region Methods

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonList sourceList = source as RibbonList;
            if (sourceList == null)
            {
                return;
            }

            if (!Autodesk.Internal.Windows.RibbonListBindings.HasItemsSourceBinding(this))
            {
                Items.Clear();
                // Copy by reference.
                foreach (object item in sourceList.Items)
                {
                    Items.Add(item);
                }
            }

            if (!Autodesk.Internal.Windows.RibbonListBindings.HasCurrentBinding(this))
            {
                Current = sourceList.Current;
            }

            ItemTemplate = sourceList.ItemTemplate;

            DropDownWidth = sourceList.DropDownWidth;

            MaxDropDownHeight = sourceList.MaxDropDownHeight;
        }

        /// <summary>
        /// Fires the <see cref="OnInitialized"/> event.
        /// </summary>
        /// <param name="sender">The source object of the event.</param>
        /// <param name="e">The event argument.</param>
        [PrivateUseOnly]
        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);

            InitializeCurrentIfNull();
        }

        internal void FireDropDownOpened()
        {
            EventHandler<EventArgs> dropdownOpenedHandler = DropDownOpened;
            if (dropdownOpenedHandler != null)
            {
                dropdownOpenedHandler(this, new EventArgs());
            }
        }

        internal void FireDropDownClosed()
        {
            EventHandler<EventArgs> dropdownClosedHandler = DropDownClosed;
            if (dropdownClosedHandler != null)
            {
                dropdownClosedHandler(this, new EventArgs());
            }
        }

        private void InitializeCurrentIfNull()
        {
            if (Autodesk.Internal.Windows.RibbonListBindings.HasItemsSourceBinding(this))
            {
                if (!Autodesk.Internal.Windows.RibbonListBindings.HasCurrentBinding(this))
                {
                    throw new ArgumentNullException(
                        "CurrentBinding must be set when ItemsSourceBinding is set.");
                }
            }
            else if (Current == null)
            {
                foreach (object o in Items)
                {
                    RibbonItem item = o as RibbonItem;
                    if (item == null)
                    {
                        Current = o;
                        break;
                    }
                    if (item.IsVisible && item.IsEnabled && !(item is RibbonSeparator))
                    {
                        Current = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Delegate for setting the current item.
        /// </summary>
        /// <param name="obj">The object to set as the current item.</param>
        private delegate void SetCurrentDelegate(object obj);

        /// <summary>
        /// Handles the <see cref="INotifyCollectionChanged.CollectionChanged"/>
        /// events of the underlying collection <see cref="Items"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Items_CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (Autodesk.Internal.Windows.RibbonListBindings.HasItemsSourceBinding(this))
            {
                throw new InvalidOperationException("RibbonList.Items collection cannot be modified when RibbonList.ItemsBinding is non-null.");
            }
        }

        /// <summary>
        /// Fires the <see cref="CurrentChanging"/> event.
        /// </summary>
        /// <param name="args">Provides data for the <see cref="CurrentChanging"/> event.</param>
        protected virtual void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
        {
        }

        /// <summary>
        /// Fires the <see cref="CurrentChanged"/> event.
        /// </summary>
        /// <param name="args">Provides data for the <see cref="CurrentChanged"/> event.</param>
        protected virtual void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
        }

        #endregion
        #region Privates

        private ObservableCollection<object> mItems = new ObservableCollection<object>();
        private DataTemplate mItemTemplate;
        private object mCurrent;
        private bool mbIsGrouping;
        private double mfDropDownWidth = double.NaN;
        private double mfMaxDropDownHeight = double.NaN;
        private ListCollectionView mItemsView;

        #endregion
    }
}
