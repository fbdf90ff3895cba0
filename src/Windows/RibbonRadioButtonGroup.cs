/*
 * Ribbon list button that tries to keep exactly one RibbonToggleButton checked and to mirror that
 * button in Current. Items_CollectionChanged hooks CheckStateChanged on added toggle buttons and
 * unhooks removed ones. The hooked handler calls EnsureOneCheckedItem, which unchecks the other
 * buttons and moves Current, or, when a button is cleared, checks a fallback. OnInitialized copies
 * display settings to the items, reconciles check states and picks a Current, and only then sets
 * mbRadioButtonInitialized. Until that flag is set, OnCurrentChanged ignores every change.
 */
using System;
using System.Collections.Specialized;
using Autodesk.Private.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Radio button group
    /// </summary>
    [PublicApi]
    public class RibbonRadioButtonGroup : RibbonListButton
    {
        #region Private member variables

        // when set to true, indicates that all the radiobuttons have been registered
        // for radiobuttongroup
        private bool mbRadioButtonInitialized;
        /// <summary>
        /// True while EnsureOneCheckedItem unchecks the other buttons and moves Current, so any
        /// check-state handling triggered by its own changes returns at once instead of recursing.
        /// </summary>
        private bool mbIgnoreCheckStateChanged;

        // keeps track of the item that was current before the currently selected item
        private RibbonItem mLastCurrent;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Creates RibbonRadioButtonGroup instance
        /// </summary>
        public RibbonRadioButtonGroup()
            : base()
        {
            ListButtonStyle = RibbonListButtonStyle.RadioButtonGroup;
            // Current follows the checked item here, unlike the checklist and menu buttons, which
            // turn synchronization off.
            IsSynchronizedWithCurrentItem = true;
            IsSplit = false;
            Width = Double.NaN;
            this.Items.CollectionChanged +=new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        #endregion

        #region Events

        [PrivateUseOnly]
        protected override void OnInitialized(object sender, System.EventArgs e)
        {
            // Setup runs in this order: inherited properties first, then check-state validation,
            // then the choice of Current, then the initialized flag.
            base.OnInitialized(sender, e);

            // apply the inherited properties
            ApplyInheritedProperties();

            // validate check states of the items
            ValidateCheckStates();

            // determine if we need to set any current item
            if (this.Current == null && this.Items.Count > 0)
            {
                // Falls back to the first item. OnCurrentChanged ignores this assignment, because
                // mbRadioButtonInitialized is set only at the end of this method.
                this.Current = this.Items[0];
            }
            else if (this.Current != null)
            {
                // make sure the current item is checked
                CheckCurrentItem();
            }
            // From now on, OnCurrentChanged reacts to changes of Current.
            mbRadioButtonInitialized = true;
        }

        #endregion

        #region Private methods

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            System.Collections.IList oldItems = e.OldItems;
            RibbonNotifyCollectionChangedEventArgs rbe = e as RibbonNotifyCollectionChangedEventArgs;
            // A Reset carries no OldItems, so the cleared items are taken from
            // RibbonNotifyCollectionChangedEventArgs.ResetItems, and their handlers can still be
            // detached.
            if (oldItems == null && rbe != null)
                oldItems = rbe.ResetItems;
            if (oldItems != null)
            {
                foreach (RibbonItem oldItem in oldItems)
                {
                    RibbonToggleButton oldTb = oldItem as RibbonToggleButton;
                    if (oldTb != null)
                    {
                        // Detached so that a removed button no longer drives this group's check
                        // logic.
                        oldTb.CheckStateChanged -= new EventHandler(ToggleButton_CheckStateChanged);
                    }
                }
            }
            if (e.NewItems == null)
            {
                return;
            }
            foreach (RibbonItem rbi in e.NewItems)
            {
                Type type = rbi.GetType();
                // Exact type match: a subclass of RibbonToggleButton is refused, while separators
                // are tested with "is" and may be subclasses.
                if (type != typeof(RibbonToggleButton) && !(rbi is RibbonSeparator))
                {
                    throw new InvalidOperationException("Attempting to add invalid object in RibbonRadioButtonGroup.Items collection. Valid objects are RibbonToggleButton and RibbonSeparator.");
                }

                RibbonToggleButton tb = rbi as RibbonToggleButton;
                if (tb != null)
                {
                    tb.CheckStateChanged += new EventHandler(ToggleButton_CheckStateChanged);
                }
            }

            // Runs once per add notification, with the whole Items list, and only after every new
            // item has passed the check.
            RibbonItem.UpdateGroupLocation(this.Items);
        }

        private void ValidateCheckStates()
        {
            // Only the first checked toggle button is kept. Example: with A, B and C where B and C
            // are checked, B stays checked, C is cleared and Current becomes B, unless B's
            // IsChecked is bound.
            foreach (RibbonItem item in this.Items)
            {
                RibbonToggleButton tglBtn = item as RibbonToggleButton;
                if (tglBtn != null && tglBtn.IsChecked)
                {
                    EnsureOneCheckedItem(tglBtn);
                    break;
                }
            }
        }

        [PrivateUseOnly]
        // needs to be overridden because RadioButtonGroup has it's own methods for determining
        // whether a new current item is acceptable or not
        protected override void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
            // Until OnInitialized finishes, changes are dropped entirely, base handling included,
            // so assignments made during setup touch neither ItemOverride nor check states.
            if (!mbRadioButtonInitialized)
            {
                return;
            }
            base.OnCurrentChanged(args);

            // Cleared on every accepted change of Current.
            ItemOverride = null;

            // make sure the current item is also the checked item
            CheckCurrentItem();
        }

        // make sure that current item is checked
        private void CheckCurrentItem()
        {
            if (Current == null)
            {
                return;
            }

            // if the current item is part of the radio button group, must check it
            if (this.Items.IndexOf(this.Current) >= 0)
            {
                RibbonToggleButton currentTglBtn = this.Current as RibbonToggleButton;

                // Only writes IsChecked when it is false, and only for a toggle button that is
                // actually in Items.
                if (currentTglBtn != null && currentTglBtn.IsChecked == false)
                    currentTglBtn.IsChecked = true;
            }
        }

        private void ToggleButton_CheckStateChanged(object sender, EventArgs e)
        {
            RibbonToggleButton btn = sender as RibbonToggleButton;
            // Senders that are not toggle buttons are ignored.
            if (btn == null)
            {
                return;
            }
            EnsureOneCheckedItem(btn);
        }

        // WPF doesn't provide a way of ensuring that one and only one radio button in a given radio button group
        // is checked. So we do it "manually" here
        private void EnsureOneCheckedItem(RibbonToggleButton btn)
        {
            // A button whose IsChecked is bound is left alone, so group logic never writes
            // IsChecked over the binding.
            if (Autodesk.Internal.Windows.RibbonCommandItemBindings.HasIsCheckedBinding(btn))
            {
                return;
            }
            // Skips calls that arrive while this method is itself changing check states.
            if (mbIgnoreCheckStateChanged)
            {
                return;
            }


            // The button was just unchecked. The replacement is the previous Current if it is
            // visible and enabled, otherwise the first other visible, enabled toggle button in
            // list order. Example: with A, B and C, B cleared, mLastCurrent null and A disabled, C
            // is chosen. With fewer than two items and no usable mLastCurrent, nothing is
            // rechecked.
            if (!btn.IsChecked)
            {
                RibbonItem newItem = this.mLastCurrent != null &&
                    this.mLastCurrent.IsVisible && this.mLastCurrent.IsEnabled
                    ? this.mLastCurrent : null;
                if (newItem == null && this.Items.Count >= 2)
                {
                    for (int i = 0; i < this.Items.Count; ++i)
                    {
                        RibbonItem item = this.Items[i];
                        if (!object.ReferenceEquals(btn, item))
                        {
                            if (item is RibbonToggleButton && item.IsEnabled && item.IsVisible)
                            {
                                newItem = item;
                                break;
                            }
                        }
                    }
                }
                var toggleButton = newItem as RibbonToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.IsChecked = true;
                }
                return;
            }

            // Set before unchecking the others, so the state changes this loop causes do not
            // re-enter the method.
            mbIgnoreCheckStateChanged = true;

            foreach (var item in this.Items)
            {
                var toggleButton = item as RibbonToggleButton;
                if (toggleButton != null && !object.ReferenceEquals(btn, toggleButton))
                {
                    toggleButton.IsChecked = false;
                }
            }

            // mLastCurrent is updated only when Current really changes, so rechecking the current
            // button does not replace the fallback with itself.
            if (!object.ReferenceEquals(this.Current, btn))
            {
                this.mLastCurrent = this.Current;
            }
            // OnCurrentChanged then calls CheckCurrentItem, which finds btn already checked and
            // changes nothing.
            this.Current = btn;

            mbIgnoreCheckStateChanged = false;
        }

        private void ApplyInheritedProperties()
        {
            if (this.Items == null)
            {
                return;
            }

            foreach (RibbonItem item in this.Items)
            {
                ApplyInheritedProperties(item);
            }
        }

        private void ApplyInheritedProperties(RibbonItem item)
        {
            // The group's settings overwrite each item's own values, and only RibbonButton items
            // also take Orientation. This runs only from OnInitialized, so items added later do
            // not receive these values.
            item.ShowText = this.ShowText;
            item.ShowImage = this.ShowImage;
            item.Size = this.Size;
            RibbonButton button = item as RibbonButton;
            if (button != null)
            {
                button.Orientation = this.Orientation;
            }
        }
    
        #endregion
    }
}
