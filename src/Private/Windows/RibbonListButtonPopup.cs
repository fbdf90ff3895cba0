/*
 * Runs the drop-down of a list button, list or gallery. It records the clicked item while the
 * drop-down is open and commits it when the drop-down closes. The static constructor sends clicks
 * and key events to private instance methods, and each class handler filters by the event's
 * original source. Button and check box clicks store the item in mLastSelected. Enter and Space
 * reach the same path through ExecuteListBoxItem. OnClosed copies the stored item to the list
 * button's Current, resets the list box selection and raises the closed event. OnOpened raises the
 * opened event and moves keyboard focus to the current item. KeyboardFocusableElement names the
 * list box that every step works on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Autodesk.Windows;
using MC3DotNetWrapper;

namespace Autodesk.Private.Windows;

/// <summary>
/// Popup for handling and displaying RibbonListButton and RibbonList drop-down menus
/// </summary>
internal class RibbonListButtonPopup : Popup
{
    /// <summary>
    /// Only set by clicks inside the drop-down. OnClosed copies it to the list button and then
    /// clears it, so each opening starts with no pending pick.
    /// </summary>
    Autodesk.Windows.RibbonItem mLastSelected;

    #region Constructor
    static RibbonListButtonPopup()
    {
        // Registered with Inherits, so a value set here also flows down to the pop-up's
        // descendants in the element tree.
        KeyboardFocusableElementProperty = DependencyProperty.Register(
                "KeyboardFocusableElement",
                typeof(UIElement), typeof(RibbonListButtonPopup), new FrameworkPropertyMetadata(
                    (UIElement)null,
                    FrameworkPropertyMetadataOptions.Inherits));

        // Both handlers listen to the same ClickEvent. Each one checks the original source type,
        // so a click reaches only one of the two instance methods.
        EventManager.RegisterClassHandler(typeof(RibbonListButtonPopup), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        EventManager.RegisterClassHandler(typeof(RibbonListButtonPopup), ButtonBase.ClickEvent, new RoutedEventHandler(OnCheckBoxClick));
        // Key events are registered as plain routed handlers, and the instance methods cast the
        // arguments back to KeyEventArgs. These class handlers do not run for events that are
        // already marked handled.
        EventManager.RegisterClassHandler(typeof(RibbonListButtonPopup), UIElement.KeyDownEvent, new RoutedEventHandler(OnKeyDownHandler));
        EventManager.RegisterClassHandler(typeof(RibbonListButtonPopup), UIElement.KeyUpEvent, new RoutedEventHandler(OnKeyUpHandler));
    }

    /// <summary>
    /// Handles click on list item button
    /// </summary>
    private static void OnButtonClick(object e, RoutedEventArgs args)
    {
        // Only clicks whose original source is a ListItemButton are passed on. Clicks on other
        // buttons inside the pop-up are ignored here.
        if (args.OriginalSource as ListItemButton != null)
        {
            RibbonListButtonPopup popup = e as RibbonListButtonPopup;
            if (popup != null)
            {
                popup.OnButtonClick(args);
            }
        }
    }

    /// <summary>
    /// Handles click on list item check box
    /// </summary>
    private static void OnCheckBoxClick(object e, RoutedEventArgs args)
    {
        if (args.OriginalSource as ListItemCheckBox != null)
        {
            RibbonListButtonPopup popup = e as RibbonListButtonPopup;
            if (popup != null)
            {
                popup.OnCheckBoxClick(args);
            }
        }
    }

    /// <summary>
    /// Handles key down for enter key and escape key
    /// </summary>
    private static void OnKeyDownHandler(object e, RoutedEventArgs args)
    {
        // Key events count only when they start on a list box item or on the list box itself, so
        // keys typed in other controls inside the pop-up pass through.
        if (args.OriginalSource as ListBoxItem != null || args.OriginalSource as ListBox != null)
        {
            RibbonListButtonPopup popup = e as RibbonListButtonPopup;
            if (popup != null)
            {
                popup.OnKeyDownHandler(args);
            }
        }
    }

    /// <summary>
    /// Handles key down for space key
    /// </summary>
    private static void OnKeyUpHandler(object e, RoutedEventArgs args)
    {
        if (args.OriginalSource as ListBoxItem != null || args.OriginalSource as ListBox != null)
        {
            RibbonListButtonPopup popup = e as RibbonListButtonPopup;
            if (popup != null)
            {
                popup.OnKeyUpHandler(args);
            }
        }
    }

    protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonUp(e);
        // Marked handled so that the right-button release does not travel past the pop-up.
        e.Handled = true;
    }
    #endregion

    #region Setters/Getters

    /// <summary>
    /// Sets/gets the last selected item in this popup
    /// </summary>
    private Autodesk.Windows.RibbonItem LastSelected
    {
        set
        {
            mLastSelected = value;
        }

        get
        {
            return mLastSelected;
        }
    }
    #endregion

    #region Action Handlers
    private void OnButtonClick(RoutedEventArgs args)
    {
        // A button pick commits a choice, so the drop-down closes and OnClosed then applies the
        // stored item.
        SetLastSelected(args);
        this.IsOpen = false;
    }

    private void OnCheckBoxClick(RoutedEventArgs args)
    {
        // A check box click only records the item and leaves the drop-down open, so several boxes
        // can be toggled in one visit.
        SetLastSelected(args);
    }

    /// <summary>
    /// Invokes a ListItemButton's click when a list box item is clicked
    /// </summary>
    private void InvokeListItemButtonClick(RoutedEventArgs args)
    {
        if (args != null)
        {
            ListBoxItem listBoxItem = args.OriginalSource as ListBoxItem;
            if (listBoxItem != null)
            {
                // Looks for the button inside the focused list box item. A disabled or missing
                // button makes the code try a check box instead.
                ListItemButton button = RibbonUtil.GetDescendantByType(listBoxItem, typeof(ListItemButton)) as ListItemButton;
                if (button != null && button.IsEnabled)
                {
                    button.Focus();
                    RibbonUtil.ActivateButton(button);
                }
                else
                {
                    ListItemCheckBox checkBox = RibbonUtil.GetDescendantByType(listBoxItem, typeof(ListItemCheckBox)) as ListItemCheckBox;
                    if (checkBox != null && checkBox.IsEnabled)
                    {
                        checkBox.Focus();
                        RibbonUtil.ActivateButton(checkBox);
                        // Called directly with the key's arguments, whose original source is the
                        // ListBoxItem, so SetLastSelected reads that item's DataContext.
                        this.OnCheckBoxClick(args);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles escape and enter keys
    /// </summary>
    private void OnKeyDownHandler(RoutedEventArgs args)
    {
        KeyEventArgs keyEventArgs = args as KeyEventArgs;
        if (keyEventArgs != null)
        {
            switch (keyEventArgs.Key)
            {
                // Escape closes the drop-down and marks the key handled. Enter is forwarded but
                // stays unhandled, so it keeps routing.
                case Key.Escape:
                    this.IsOpen = false;
                    keyEventArgs.Handled = true;
                    break;
                case Key.Enter:
                    ExecuteListBoxItem(args);
                    break;
            }
        }
    }

    /// <summary>
    /// Handles space key for popup
    /// </summary>
    private void OnKeyUpHandler(RoutedEventArgs args)
    {
        KeyEventArgs keyEventArgs = args as KeyEventArgs;
        if (keyEventArgs != null)
        {
            switch (keyEventArgs.Key)
            {
                // Space is acted on at key-up, while Enter is acted on at key-down.
                case Key.Space:
                    ExecuteListBoxItem(args);
                    break;
            }
        }
    }
    #endregion
    /// <summary>
    /// If the KeyboardFocusableElement is a list box execute it
    /// </summary>
    /// <param name="args"></param>
    private void ExecuteListBoxItem(RoutedEventArgs args)
    {
        // Enter and Space do nothing unless the focusable element is a ListBox.
        ListBox list = this.KeyboardFocusableElement as ListBox;
        if (list == null)
            return;

        this.InvokeListItemButtonClick(args);
    }

    void SetLastSelected(RoutedEventArgs args)
    {
        FrameworkElement fe = args.OriginalSource as FrameworkElement;
        if (fe == null)
            return;

        RibbonItem ri = fe.DataContext as RibbonItem;

        // An element that only inherits the pop-up's own DataContext, such as the list button
        // itself, is not stored as a pick.
        if (ri != null && ReferenceEquals(this.DataContext, ri) == false)
            this.LastSelected = ri;
    }

    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnIsKeyboardFocusWithinChanged(e);

        //E.g. Use the mouse to move focus outside the popup, or close the
        //application with the popup open
        //If you do this in the Closed event you will get a StackOverflow
        //exception because there's some logic in the Popup that tries to close itself upon loss of focus.

        //However only close the dropdown if already open. Otherwise we may reopen popup after its closed.
        if (this.IsOpen == true && !this.IsKeyboardFocusWithin)
        {
            // Setting IsOpen here, rather than in the Closed event, stops the recursion described
            // above.
            this.IsOpen = false;
        }
    }

    #region Public Methods

    /// <summary>
    /// Called when closed.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosed(EventArgs e)
    {
        // Note that we might as well use the most often used hook (RibbonControl.ClosingPopup),
        // for this... no extra code compared to a RibbonControl extra propertyChange hook
        RibbonControl.ClosingPopup = this;
        // The finally block clears ClosingPopup even if the update or an event handler throws, so
        // the pop-up never stays registered as closing.
        try
        {
            RibbonListButton lb = this.DataContext as RibbonListButton;

            // Update the current item only after the popup closes so that this does not 
            // affect the tests. Once the popup has been closed, update listbutton's 
            // actual selected item
            if (this.mLastSelected != null)
            {
                // Current changes only when the list button is synchronised. The pending pick is
                // cleared in either case.
                if (lb != null && lb.IsSynchronizedWithCurrentItem == true)
                    lb.Current = mLastSelected;

                mLastSelected = null;
            }

            ListBox listbox = this.KeyboardFocusableElement as ListBox;
            if (listbox != null)
            {
                // Resetting the selection to Current discards any highlight the user moved without
                // committing. When the context is not a list button, the selection is cleared.
                if (lb != null)
                    listbox.SelectedItem = lb.Current;
                else
                    listbox.SelectedItem = null;
            }

            // Only one closed event fires. A list button takes priority, and a RibbonList is the
            // fallback.
            if (lb != null)
                lb.FireDropDownClosed();
            else
            {
                RibbonList list = this.DataContext as RibbonList;
                if (list != null)
                    list.FireDropDownClosed();
            }

            base.OnClosed(e);
        }
        finally
        {
            RibbonControl.ClosingPopup = null;
        }
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        RibbonListButton listButton = this.DataContext as RibbonListButton;

        if (listButton != null)
            listButton.FireDropDownOpened();
        else
        {
            RibbonList list = this.DataContext as RibbonList;
            if (list != null)
                list.FireDropDownOpened();
        }

        // The selection is set to Current before focus is chosen, so the container lookup below
        // finds the current item.
        ListBox item = this.KeyboardFocusableElement as ListBox;
        if (item != null)
        {
            if (listButton != null)
                item.SelectedItem = listButton.Current;
        }

        //focus on the selected item
        if (this.KeyboardFocusableElement != null)
        {
            // For a RibbonListButtonListBox the container comes from SelectedItem. A gallery list
            // with a RibbonGallery context replaces it with the container of gallery.Current.
            ListBoxItem selectedItem = null;
            RibbonListButtonListBox listBox = this.KeyboardFocusableElement as RibbonListButtonListBox;
            if (listBox != null)
            {
                selectedItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
            }

            GalleryControlListBox galleryList = this.KeyboardFocusableElement as GalleryControlListBox;
            RibbonGallery gallery = this.DataContext as RibbonGallery;
            if (galleryList != null && gallery != null)
                selectedItem = galleryList.ItemContainerGenerator.ContainerFromItem(gallery.Current) as ListBoxItem;

            // ContainerFromItem returns null when there is no selection or no generated container.
            // In that case, or when the item is disabled, focus goes to the list box itself.
            if (selectedItem != null && selectedItem.IsEnabled)
                Keyboard.Focus(selectedItem);
            else
                Keyboard.Focus(this.KeyboardFocusableElement);
        }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // Key.Next and Key.Prior are Page Down and Page Up. In a gallery with at least one item,
        // they first pull focus to the list box. The key is not marked handled, so the list box
        // then pages.
        if (e.Key == Key.Next || e.Key == Key.Prior)
        {
            if (this.DataContext is RibbonGallery)
            {
                ListBox lb = this.KeyboardFocusableElement as ListBox;
                if (lb != null && lb.Items.Count > 0)
                {
                    Keyboard.Focus(lb);
                }
            }
        }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets/Sets the element that keyboard focus will be set to inside the popup when it first opens.
    /// </summary>
    public UIElement KeyboardFocusableElement
    {
        get { return (UIElement)GetValue(KeyboardFocusableElementProperty); }
        set { SetValue(KeyboardFocusableElementProperty, value); }
    }

    #endregion

    #region Private Data Members

    /// <summary>
    /// Assigned in the static constructor, which runs before any instance uses the property.
    /// </summary>
    internal static readonly DependencyProperty KeyboardFocusableElementProperty;

    #endregion
}
