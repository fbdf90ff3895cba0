/*
 * A ribbon button that presents a list of ribbon items and can track one of them as the current
 * choice. Items is wrapped by ItemsView, a ListCollectionView whose grouping on GroupName
 * IsGrouping switches on and off. Current is read and written through RibbonListButtonBindings
 * first when a binding applies; otherwise it is kept in mCurrent. Every accepted change goes
 * through SetCurrentInternal, which resolves the value to a member of Items, sets ItemOverride and
 * raises CurrentChanged. Explicit sets are ignored unless IsSynchronizedWithCurrentItem is true,
 * and on initialization the button picks a default item if Current is still null.
 */
using System;
using System.ComponentModel;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    [ContentProperty("Items")]
    [PublicApi]
    public abstract class RibbonListButton : RibbonButton
    {
        [PublicApi]
        public event EventHandler<RibbonPropertyChangedEventArgs> CurrentChanged;
        [InternalUseOnly]
        public event EventHandler<EventArgs> DropDownOpened;
        [InternalUseOnly]
        public event EventHandler<EventArgs> DropDownClosed;

        // Maintenence: Do not add public constructors to API
        protected RibbonListButton()
        {
            // Items must exist before the view is built, since the view wraps this same
            // collection.
            mItems = new RibbonItemCollection();
            ItemsView = new ListCollectionView(Items);
        }

        /// <summary>
        /// Gets the items that this RibbonListButton has.
        /// </summary>
        [PublicApi]
        public RibbonItemCollection Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// Gets or sets an ICollectionView of Items.  This ICollectionView can be customized
        /// to include sorting, grouping and filtering.
        /// </summary>
        [PrivateUseOnly]
        public ListCollectionView ItemsView
        {
            get { return mItemsView; }
            set
            {
                // Reference comparison, so assigning the same view again raises no ItemsView
                // notification.
                if (ReferenceEquals(mItemsView, value))
                {
                    return;
                }
                mItemsView = value;
                NotifyPropertyChanged("ItemsView");
            }
        }

        /// <summary>
        /// Gets or sets the current RibbonItem (which must belong to Items collection)
        /// </summary>
        [PublicApi]
        [System.ComponentModel.DefaultValue((string)null)]
        public RibbonItem Current
        {
            get
            {
                object boundValue;
                // A binding on Current takes priority: its value is mapped back to the first item
                // in Items that equals it, and a value with no match yields null even when
                // mCurrent is set.
                if (RibbonListButtonBindings.TryGetCurrent(this, out boundValue))
                {
                    return FindItem(boundValue);
                }
                return mCurrent;
            }
            set
            {
                // When the bindings accept the value, this setter stops and none of the checks or
                // events below run.
                if (RibbonListButtonBindings.TrySetCurrent(this, value))
                {
                    return;
                }

                if (ReferenceEquals(mCurrent, value))
                {
                    return;
                }

                // Unsynchronized buttons ignore explicit sets, so IsSynchronizedWithCurrentItem
                // must be true before Current is assigned.
                if (!IsSynchronizedWithCurrentItem)
                {
                    return;
                }

                // Separators are never accepted as Current through this setter.
                if (value is RibbonSeparator)
                {
                    return;
                }

                RibbonItem newValue = value;

                // Fire RibbonPropertyChanging
                if (IsInitialized)
                {
                    // CurrentChanging is raised only after initialization; a handler may replace
                    // NewValue with another RibbonItem or with null, and any other type throws
                    // before mCurrent changes.
                    RibbonPropertyChangingEventArgs args = new RibbonPropertyChangingEventArgs(value);
                    OnCurrentChanging(args);
                    newValue = args.NewValue as RibbonItem;
                    if (newValue == null && args.NewValue != null)
                        throw new InvalidOperationException("RibbonPropertyChangingEventArgs.NewValue set in CurrentChanging event must be of type RibbonItem");
                }

                // Set corresponding fields
                RibbonItem oldValue = mCurrent;
                SetCurrentInternal(oldValue, newValue);
            }
        }

        internal override bool OnBindingsChanged(DependencyPropertyChangedEventManager.PropertyChangedEventArgs e)
        {
            // Binding changes go straight to SetCurrentInternal, skipping the synchronization,
            // separator and CurrentChanging checks of the Current setter.
            if (e.Property == RibbonListButtonBindings.CurrentProperty)
            {
                SetCurrentInternal((RibbonItem)e.OldValue, e.NewValue);
                return true;
            }
            return base.OnBindingsChanged(e);
        }

        /// <summary>
        /// Linear search that calls each item's Equals with the value and returns the first match,
        /// or null when nothing matches, including when Items is empty.
        /// </summary>
        private RibbonItem FindItem(object value)
        {
            foreach (RibbonItem item in Items)
            {
                if (item.Equals(value))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the matching member of Items, not the value itself: assigning an item that is not
        /// in Items sets mCurrent and ItemOverride to null, while CurrentChanged reports the
        /// requested value as the new value. PropertyChanged for Current is raised even before
        /// initialization, but CurrentChanged is not.
        /// </summary>
        private void SetCurrentInternal(RibbonItem oldValue, object newValue)
        {
            mCurrent = FindItem(newValue);
            ItemOverride = mCurrent;
            if (IsInitialized)
            {
                OnCurrentChanged(new RibbonPropertyChangedEventArgs(oldValue, newValue));
            }
            NotifyPropertyChanged("Current");
        }

        internal override RibbonItemBindings CreateBindingsOverride()
        {
            return new RibbonListButtonBindings();
        }

        /// <summary>
        /// Optional binding for Current property, if set, any explicit setting of Current proterty will be overwritten by the binding.
        /// </summary>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue((string)null)]
        public BindingBase CurrentBinding
        {
            // Stored through RibbonListButtonBindings; while it is set, the Current getter reads
            // from it instead of mCurrent.
            get { return RibbonListButtonBindings.GetCurrentBinding(this); }
            set { RibbonListButtonBindings.SetCurrentBinding(this, value); }
        }

        /// <summary>
        /// Gets or sets whether this RibbonListButton is split; if split, the user may open the DropDown.  Defaults to true.
        /// This is the same as RibbonButton.IsSplit.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [PublicApi]
        public bool IsSplit
        {
            get { return mbIsSplit; }
            set
            {
                if (mbIsSplit == value)
                {
                    return;
                }
                mbIsSplit = value;
                NotifyPropertyChanged("IsSplit");
            }
        }

        /// <summary>
        /// Gets or sets whether this RibbonListButton listens to Current changed notifications.  Defaults to false.
        /// If false, this RibbonListButton has no item-specific behavior. 
        /// </summary>
        [PublicApi]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsSynchronizedWithCurrentItem
        {
            get
            {
                return mbIsSynchronizedWithCurrentItem;
            }
            set
            {
                if (mbIsSynchronizedWithCurrentItem == value)
                {
                    return;
                }
                mbIsSynchronizedWithCurrentItem = value;
                // Whichever way the flag flips, ItemOverride is reset to the value Current returns
                // at that moment.
                ItemOverride = Current;
                NotifyPropertyChanged("IsSynchronizedWithCurrentItem");
            }
        }

        /// <summary>
        /// Gets or sets whether this RibbonListButton groups items by .GroupName.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [PublicApi]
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
                // Change ItemsView
                ItemsView.GroupDescriptions.Clear();
                if (mbIsGrouping)
                {
                    ItemsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                }
                NotifyPropertyChanged("IsGrouping");
            }
        }

        /// <summary>
        /// Copies properties from another item.
        /// </summary>
        /// <param name="source"></param>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonListButton src = source as RibbonListButton;
            if (src == null) return;

            Items.Clear();
            foreach (RibbonItem child in src.Items)
            {
                Items.Add(child);
            }

            ItemsView = new ListCollectionView(Items);
            if (mbIsGrouping)
            {
                ItemsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            }

            IsSynchronizedWithCurrentItem = src.IsSynchronizedWithCurrentItem;
            // Current value could be either specified by CurrentBinding or Current property itself.
            if (!RibbonListButtonBindings.HasCurrentBinding(this))
            {
                Current = src.Current;
            }
            IsSplit = src.IsSplit;
            IsGrouping = src.IsGrouping;
            ListButtonStyle = src.ListButtonStyle;
        }

        [PrivateUseOnly]
        public RibbonListButtonStyle ListButtonStyle
        {
            get { return mnButtonStyle; }
            set
            {
                if (mnButtonStyle == value)
                {
                    return;
                }
                mnButtonStyle = value;
                NotifyPropertyChanged("ListButtonStyle");
            }
        }

        /// <summary>
        /// This protected virtual void that is called when Current changes
        /// Calls to the base implementation are optional
        /// </summary>
        /// <param name="args"></param>
        [InternalUseOnly]
        protected virtual void OnCurrentChanging(RibbonPropertyChangingEventArgs args)
        {

        }

        /// <summary>
        /// This protected virtual void that is called when Current changes
        /// Calls to the base implementation are optional.
        /// If overriding Current in a derived class, you should call to this OnCurrentChanged within the set.
        /// </summary>
        /// <param name="args"></param>
        [InternalUseOnly]
        protected virtual void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
            // Overrides that skip this base call suppress the CurrentChanged event for all
            // subscribers.
            if (CurrentChanged != null)
            {
                CurrentChanged(this, args);
            }
        }

        [PrivateUseOnly]
        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            // Runs after base initialization, so a button left without Current gets a default
            // choice.
            InitializeCurrentIfNull();
        }

        internal void FireDropDownOpened()
        {
            if (DropDownOpened != null)
            {
                DropDownOpened(this, new EventArgs());
            }
        }
        internal void FireDropDownClosed()
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(this, new EventArgs());
            }
        }

        internal void SetIsChecked(bool isChecked)
        {
            // When synchronized and the current item is a RibbonCommandItem, the check state goes
            // to that item; a synchronized button whose Current is another item type changes
            // nothing, and an unsynchronized button or one with no Current checks itself.
            if ((IsSynchronizedWithCurrentItem) && (Current != null))
            {
                RibbonCommandItem currentCommandItem = Current as RibbonCommandItem;

                if (currentCommandItem != null)
                {
                    currentCommandItem.IsChecked = isChecked;
                }
            }
            else
            {
                IsChecked = isChecked;
            }
        }

        private void InitializeCurrentIfNull()
        {
            // Leaves an existing Current alone, including one supplied by a binding.
            if (Current != null) return;

            // Items are tried in order until an assignment sticks: with Items holding a separator,
            // a hidden item, A and B, the result is A. If the setter ignores every assignment, as
            // it does while unsynchronized, Current stays null.
            foreach(RibbonItem item in Items)
                if (item.IsVisible && item.IsEnabled && !(item is RibbonSeparator))
                {
                    Current = item;
                    if (Current != null) break;
                }
        }

        RibbonItemCollection mItems;
        ListCollectionView mItemsView;
        /// <summary>
        /// Last value resolved by SetCurrentInternal, either null or a member of Items at that
        /// moment; it is not read while a Current binding applies.
        /// </summary>
        RibbonItem mCurrent;
        /// <summary>
        /// IsSplit defaults to true, matching its DefaultValue attribute, while the other flags
        /// default to false.
        /// </summary>
        bool mbIsSplit = true;
        bool mbIsSynchronizedWithCurrentItem;
        bool mbIsGrouping;
        RibbonListButtonStyle mnButtonStyle;
    }
}
