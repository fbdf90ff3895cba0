/*
 * Keeps a combo box's text and selection in step with the RibbonCombo or RibbonList in its
 * DataContext. Editable text goes to the model on Return or Tab, or on the selection change that
 * follows a click made while the dropdown is open. It comes back from the model's EditableText
 * through a one-way binding when the text box loses focus or the dropdown closes, so text the
 * model rejects is replaced. For a non-editable combo, the selection is pushed to the model's
 * Current and bound one way back from it. Template parts feed the focus, scrolling and keyboard
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Render for a combo box
    /// </summary>
    #region Internal Editable combo box
    public class ComboBoxControl : ComboBox
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComboBoxControl()
        {
            // Selection is not tied to the items view's current item; OnSelectionChanged
            // reconciles it with the model instead.
            IsSynchronizedWithCurrentItem = false;
            Loaded += new RoutedEventHandler(ComboBoxControl_Loaded);
            this.DropDownOpened += new EventHandler(ComboBoxControl_DropDownOpened);
            this.DropDownClosed += new EventHandler(ComboBoxControl_DropDownClosed);
        }

        #region Public Properties
        /// <summary>
        /// Gets or sets the width of the drop-down portion of the combo box.
        /// <remarks> 
        /// Note: DropDownWidth defaults to double.NaN meaning the dropdown portion will use the width 
        /// of the combo box itself when DropDownWidth is NaN.
        /// </remarks>
        /// </summary>
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            // A change marks both this control and its parent for a new arrange pass.
            set { SetValue(DropDownWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets the items source for the drop-down portion of the combo box.
        /// </summary>
        public System.Collections.IEnumerable MenuItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(MenuItemsSourceProperty); }
            // Null by default; a change triggers a new arrange pass.
            set { SetValue(MenuItemsSourceProperty, value); }
        }
        /// <summary>
        /// Gets or sets the editable text of the ribbon combo.
        /// </summary>
        public string EditableText
        {
            get { return (string)GetValue(EditableTextProperty); }
            // Holds the last text pushed by UpdateSourceText. It is registered without metadata,
            // so it starts as null.
            set { SetValue(EditableTextProperty, value); }
        }
        #endregion//#region Public Properties
        #region Public Dependency Property Members
        /// <summary>
        /// Identifies the DropDownWidth dependency property. 
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty =
            DependencyProperty.Register(
            "DropDownWidth",
            typeof(double),
            typeof(ComboBoxControl),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));
        /// <summary>
        /// Identifies the MenuItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty MenuItemsSourceProperty =
            DependencyProperty.Register(
            "MenuItemsSource",
            typeof(System.Collections.IEnumerable),
            typeof(ComboBoxControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange));
        #endregion//#region Public Dependency Property Members
        #region Internal Dependency Property Members

        internal static readonly DependencyProperty EditableTextProperty =
            DependencyProperty.Register(
            "EditableText",
            typeof(String),
            typeof(ComboBoxControl));
        #endregion
        #region Public/Internal Section
        /// <summary>
        /// Looks up the parts of the applied template
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Template != null)
            {
                // The text box is looked up only for editable combos. Otherwise mTextBox stays
                // null, and every step that needs it is skipped.
                if (IsEditable)
                {
                    mTextBox = this.Template.FindName("PART_EditableTextBox", this) as TextBox;
                    if (mTextBox != null)
                    {
                        // Losing focus pulls the model's text back, so text the model rejected is
                        // replaced once the user leaves the box.
                        mTextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(TextBox_LostKeyboardFocus);
                    }
                }
                // Each lookup that returns null turns off the behaviour that uses that part.
                mMenuItemsListBox = this.Template.FindName("mComboMenuListBox", this) as RibbonListButtonListBox;
                mScrollViewer = this.Template.FindName("mScrollViewer", this) as ScrollViewer;
                // Allow the mouse scroll even though this control is not focused
                if( mScrollViewer != null )
                    mScrollViewer.PreviewMouseMove += new MouseEventHandler(mScrollViewer_PreviewMouseMove);
            }
        }
        /// <summary>
        /// For mouse scrolling.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mScrollViewer_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Focus moves only for editable combos that have a text box, and only when focus is
            // not already inside the scroll viewer, so moving the mouse does not keep refocusing.
            if( mScrollViewer != null &&
                !mScrollViewer.IsKeyboardFocusWithin && // Don't refocus when it already has it
                IsEditable && mTextBox != null ) // Important for non-editable ComboBox control!
                Keyboard.Focus(mTextBox);
        }

        /// <summary>
        /// If the context menu of the text is clicked this prevents the 
        /// standard combobox contextmenu from bringing up when dropdown is open.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            //while the dropdown is open do not raise the underlying combobox context menu
            if (this.IsDropDownOpen)
            {
                // Marking the event handled after the base call stops it from travelling further
                // while the dropdown is open.
                e.Handled = true;
            }
        }
        /// <summary>
        /// This method is invoked when the SelectionChanged event is raised. 
        /// <para>Note: this is overridden.. otherwise the SelectionChanged event would be raised multiple times
        /// due to the binding on the Selector.SelectedItemProperty</para>
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The base call raises SelectionChanged before the model is touched.
            base.OnSelectionChanged(e);
            RibbonCombo ribCombo = this.DataContext as RibbonCombo;
            if (ribCombo != null)
            {
                if (IsEditable)
                {
                    // One selection change consumes the click flag, so later changes push no text
                    // until the next click made with the dropdown open.
                    if (mbAcceptSelectionChange)
                    {
                        UpdateSourceText();
                        mbAcceptSelectionChange = false;
                    }
                }
                //if the ribCombo binding is a bounded list... then don't set the selecteditem
                else if (!Autodesk.Internal.Windows.RibbonListBindings.HasCurrentBinding(ribCombo))
                {
                    // Example: the user picks B while Current is A, and Current is set to B. If
                    // the model refuses and keeps A, SelectedItem is set back to A, which
                    // re-enters this method with both values equal.
                    if (!object.ReferenceEquals(ribCombo.Current, this.SelectedItem))
                    {
                        // For the menu type, unbind the Current and SelectedItem
                        if (this.SelectedItem is RibbonMenuItem)
                        {
                            // A RibbonMenuItem selection is reverted to Current, so picking one
                            // never changes Current here.
                            this.SelectedItem = ribCombo.Current;
                        }
                        else
                        {
                            // For the user control combo box, two way binding 
                            // between selecteditem and Current
                            ribCombo.Current = this.SelectedItem;
                            // Selection can be rejected in the cui file
                            if (!object.ReferenceEquals(ribCombo.Current, this.SelectedItem))
                            {
                                this.SelectedItem = ribCombo.Current;
                            }
                        }
                    }

                    // Assigning SelectedItem directly, as above, replaces a one-way binding, so
                    // the binding from Current is re-created whenever it is missing. From then on,
                    // model changes to Current move the selection.
                    BindingExpression be = BindingOperations.GetBindingExpression(this, SelectedItemProperty);
                    if (be == null)
                    {
                        Binding b = new Binding("Current");
                        b.Source = ribCombo;
                        b.Mode = BindingMode.OneWay;
                        BindingOperations.SetBinding(this, SelectedItemProperty, b);
                    }

                }
            }

        }
        #region Private
        // Disable the scrolling when WITH keyboard while dropdown is openning
        private void SetScrollViewerNavigationMode(KeyEventArgs e, bool beforeBaseActionInvoked)
        {
            // Only PageUp and PageDown change the mode: Contained while the base handler runs,
            // then Cycle afterwards. Other keys leave the scroll viewer's navigation untouched.
            switch (e.Key)
            {
                case Key.PageDown:
                case Key.PageUp:
                    if (mScrollViewer != null)
                    {
                        if (beforeBaseActionInvoked) // Before?
                            KeyboardNavigation.SetDirectionalNavigation(mScrollViewer, KeyboardNavigationMode.Contained);
                        else
                            KeyboardNavigation.SetDirectionalNavigation(mScrollViewer, KeyboardNavigationMode.Cycle);
                    }
                    break;
                default:
                    break;
            }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The mode is set around the base call so that it applies only while the base key
            // handling runs.
            SetScrollViewerNavigationMode(e, true);
            base.OnPreviewKeyDown(e);
            SetScrollViewerNavigationMode(e, false);
            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    {
                        // Up and Down open the dropdown after base handling, without marking the
                        // event handled.
                        this.IsDropDownOpen = true;                        
                        return;
                    }
                case Key.Return:
                case Key.Tab:
                    {
                        if (IsEditable)
                        {
                            // Return and Tab commit the typed text to the model; for a
                            // non-editable combo they do nothing more.
                            UpdateSourceText();
                        }
                        return;
                    }
                case Key.Right:
                    {
                        return;
                    }
                case Key.Escape:
                    {
                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Uses the same bracketing as OnPreviewKeyDown, here for the bubbling key event.
            SetScrollViewerNavigationMode(e, true);
            base.OnKeyDown(e);
            SetScrollViewerNavigationMode(e, false);
        }

        /// <summary>
        /// Marks the selection change to be accepted when the control is clicked while the dropdown is open.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            //if control (not the dropdown) is clicked then update the source text to the EditableText.
            if (this.IsDropDownOpen && IsEditable)
            {
                // Sets the flag that the next OnSelectionChanged reads. Clicks made while the
                // dropdown is closed leave the flag as it is.
                mbAcceptSelectionChange = true;
            }


        }

        /// <summary>
        /// Handles the ComboBoxControl's Loaded event.  
        /// Stops Panel grouping if it is not needed.  This is a performance tweak.
        /// <para>Note: if no items grouing is used to null the groupstyle.</para>
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the evendargs</param>
        private void ComboBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            RibbonCombo ribCombo = this.DataContext as RibbonCombo;


            if (ribCombo != null)
            {
                // Runs on each Loaded event; group styles are removed only when the model reports
                // no grouping.
                if (!ribCombo.IsGrouping)
                {
                    this.GroupStyle.Clear();
                }
            }


        }
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            // check to see if the new focus is the context menu, if true do not disable the dropdown.
            if( e.Device != null && e.Device.Target is ContextMenu &&
                object.ReferenceEquals(((ContextMenu)e.Device.Target).PlacementTarget, mTextBox))
                return;

            // Don't sync when another keyboard event comes from the Up/Down key while the dropdown is openning
            if (mMenuItemsListBox != null && mMenuItemsListBox.IsKeyboardFocusWithin)
                return;

            // Otherwise the text is refreshed from the model, which replaces anything the model
            // did not accept.
            SyncTextWithEditableText();
        }
        private void ComboBoxControl_DropDownOpened(object sender, EventArgs e)
        {
            // Any RibbonList in the DataContext is notified, not just a RibbonCombo.
            RibbonList ribList = this.DataContext as RibbonList;
            if (ribList != null)
            {
                ribList.FireDropDownOpened();
            }
        }

        private void ComboBoxControl_DropDownClosed(Object sender, EventArgs e)
        {
            // The text is pulled from the model before the closed notification is fired.
            SyncTextWithEditableText();
            RibbonList ribList = this.DataContext as RibbonList;
            if (ribList != null)
            {
                ribList.FireDropDownClosed();
            }
        }
        /// <summary>
        /// Returns at once for non-editable combos. Text is copied into this control's EditableText
        /// and, when a RibbonCombo is the DataContext, into the model. All text is then selected so
        /// that typing replaces it.
        /// </summary>
        private void UpdateSourceText()
        {
            if (!IsEditable)
                return;

            if (IsEditable)
                EditableText = Text;

            RibbonCombo ribCombo = this.DataContext as RibbonCombo;
            if (ribCombo != null && IsEditable)
            {
                ribCombo.EditableText = Text;
                //select all the text
                if (mTextBox != null)
                    mTextBox.SelectAll();
            }
        }
        /// <summary>
        /// Pulls text from the model rather than pushing it; it runs after focus loss and when the
        /// dropdown closes.
        /// </summary>
        private void SyncTextWithEditableText()
        {
            if (!IsEditable)
                return;

            RibbonCombo ribCombo = this.DataContext as RibbonCombo;
            if (ribCombo != null && IsEditable)
            {
                // Measurement for moving the cursor to the beginning try.
                // 1. EditableText != Text
                // 2. * Number. It doesn't work * for limiting the final value using a data valid method. 
                // Case1. User types a value which is not a real number value. (example 1.222)
                // Then press Enter, the text value is reject and replace with the current real
                // number value. (example 1.2)
                // Case2. A value is typed but rejected by a filter.(Value : * at Areas combobox)
                bool beginning = (Text != ribCombo.EditableText);
                // beginning is taken before the refresh. Example: the user types 1.222 and the
                // model keeps 1.2. Because Text and the model differ, the caret is placed after
                // the last character of 1.2 once the text is refreshed.
                BindingExpression be = BindingOperations.GetBindingExpression(this, TextProperty);
                // The first call binds Text one way to the model's EditableText; later calls only
                // refresh the existing binding's target.
                if (be == null)
                {
                    Binding b = new Binding("EditableText");
                    b.Source = ribCombo;
                    b.Mode = BindingMode.OneWay;
                    BindingOperations.SetBinding(this, TextProperty, b);
                }
                else
                    be.UpdateTarget();
                if (beginning && mTextBox != null)
                    mTextBox.SelectionStart = mTextBox.Text.Length;
            }
        }
        /// <summary>
        /// Set by a click made while the dropdown is open, and cleared by the selection change that
        /// uses it.
        /// </summary>
        private bool mbAcceptSelectionChange;
        /// <summary>
        /// Template parts, each null when the template lacks it; mTextBox is only looked up for
        /// editable combos.
        /// </summary>
        private RibbonListButtonListBox mMenuItemsListBox;
        private TextBox mTextBox;
        private ScrollViewer mScrollViewer;
        #endregion//#Private
        #endregion//#region Public/Internal Section
    }
    #endregion//Internal Editable combo box
}
