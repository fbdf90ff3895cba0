using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /*
    Summary:
        The Autodesk.Windows.RibbonCombo class represents a ComboBox element in the AlneRa ribbon.
        AlneRa combo items can be Windows controls, ribbon items, or data items.
        No visuals are used by default to visualize data items. However, developers can add resources that provide the mapping between specific types and visuals.
        Applications can customize the text visualization through SelectionBoxItemTemplate. By default, AlneRa will use the Text property of each combo item to get
        its displayed string. Developers can use TextPath to customize the property used to get the displayed string.
        Combos can also allow users to enter arbitrary text via IsEditable.
        Combos can also have specific items in the drop-down menu via MenuItems.
        AlneRa will use the Description property of each menu item to get the displayed string.
        Applications can customize delegate handling these menu items via CommandHandler.
    Remarks:
        The following example shows defining a ComboBox, adding two integer items, and handling the CurrentChanged event of the combo.
        private void _BuildComboBox()
        {
            Autodesk.Windows.RibbonCombo _Combo = new Autodesk.Windows.RibbonCombo();
            _Combo.Id = "ID_Sample_Combo";
            _Combo.Items.Add(100);
            _Combo.Items.Add(200);
            _Combo.CurrentChanged += myCombo_CurrentChanged;
        }
        private void myCombo_CurrentChanged(object sender, RibbonPropertyChangedEventArgs args)
        {
            object item = args.NewValue;

        }
    */
    [PublicApi]
    public class RibbonCombo : RibbonList
    {
        private RibbonCommandItemCollection mMenuItems;
        private bool mbIsEditable = false;
        private bool mbIsTextSearchEnabled = true;
        private string msEditableText = null;
        private string msTextPath = "Text";
        private System.Windows.Input.ICommand mCommandHandler;
        private System.Windows.DataTemplate mSelectionBoxItemTemplate;

        public RibbonCombo()
            : base()
        {
            SupportedHostControls = RibbonItemHostControls.All;
            this.mMenuItems = new RibbonCommandItemCollection();

            // Cache default value of MaxDropDownHeight from WPF.
            if (Double.IsNaN(RibbonCombo.mfDefaultMaxDropDownHeight))
            {
                ComboBox comboBox = new ComboBox();
                RibbonCombo.mfDefaultMaxDropDownHeight = comboBox.MaxDropDownHeight;
            }
            MaxDropDownHeight = RibbonCombo.mfDefaultMaxDropDownHeight;
        }

        internal override RibbonItemBindings CreateBindingsOverride()
        {
            return new RibbonComboBindings();
        }

        // Internal use Only

        /// <summary>
        /// Gets or sets the template for the selected item and submitted text area of the RibbonCombo.
        /// Remarks:
        ///     This property is only intended for internal use.
        /// </summary>
        [DefaultValue(null)]
        [InternalUseOnly]
        public DataTemplate SelectionBoxItemTemplate
        {
            get { return this.mSelectionBoxItemTemplate; }
            set
            {
                if (ReferenceEquals(this.mSelectionBoxItemTemplate, value))
                    return;

                this.mSelectionBoxItemTemplate = value;
                NotifyPropertyChanged("SelectionBoxItemTemplate");
            }
        }

        /// <summary>
        /// Gets or sets the property use to get the displayed string of the currently selected combo item.
        /// Remarks:
        ///     This property is only intended for internal use.
        /// </summary>
        [DefaultValue("Text")]
        [InternalUseOnly]
        public string TextPath
        {
            get { return this.msTextPath; }
            set
            {
                if (this.msTextPath == value)
                    return;

                this.msTextPath = value;
                NotifyPropertyChanged("TextPath");
            }
        }

        // Properties

        /// <summary>
        /// Gets or sets whether the user is allowed to edit the current text.
        /// Remarks:
        ///     If this property is true, the RibbonCombo is always expanded and users are allowed to edit the text.
        ///     If this property is false, the text area is read-only and users are only allowed to select from the drop-down items.
        /// </summary>
        [DefaultValue(false)]
        [PublicApi]
        public bool IsEditable
        {
            get { return this.mbIsEditable; }
            set
            {
                if (this.mbIsEditable == value)
                    return;

                this.mbIsEditable = value;
                NotifyPropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Gets or sets the current text of the combo.
        /// Remarks:
        ///     If this property is set, the new value is Trimmed and saved in the combo.
        ///     If the editable text of the combo matches an item's displayed string, Current is also set to that item.
        ///     If the editable text of the combo does not match any items, Current is set to null.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public string EditableText
        {
            get { return this.msEditableText; }
            set
            {
                if (this.msEditableText == value)
                    return;

                RibbonPropertyChangingEventArgs args = new RibbonPropertyChangingEventArgs(value);
                string oldEditableText = this.msEditableText;

                OnEditableTextChanging(args);

                this.msEditableText = (string) args.NewValue;

                OnEditableTextChanged(new RibbonPropertyChangedEventArgs(oldEditableText, this.msEditableText));
                NotifyPropertyChanged("EditableText");
            }
        }

        /// <summary>
        /// Gets or sets the BindingBase for the EditableText property.
        /// Remarks:
        ///     This property is only intended for internal use.
        /// </summary>
        /// <seealso cref="Autodesk.Windows.RibbonCombo.EditableText"/>
        [InternalUseOnly]
        public BindingBase EditableTextBinding
        {
            get { return RibbonComboBindings.GetEditableTextBinding(this); }
            set { RibbonComboBindings.SetEditableTextBinding(this, value); }
        }

        /// <summary>
        /// Gets or sets whether the text search in the RibbonCombo is enabled (default value is true).       
        /// Remarks:
        ///     This property is only intended for internal use.
        /// </summary>
        [InternalUseOnly]
        [DefaultValue(true)]
        public bool IsTextSearchEnabled
        {
            get { return this.mbIsTextSearchEnabled; }
            set
            {
                if (this.mbIsTextSearchEnabled == value)
                    return;

                this.mbIsTextSearchEnabled = value;
                NotifyPropertyChanged("IsTextSearchEnabled");
            }
        }

        /// <summary>
        /// The collection of special off-list commands.
        /// Remarks:
        ///     When an item is selected in the Menu Items portion, AlneRa will use the Id portion to handling the commands.
        /// </summary>
        [PublicApi]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonCommandItemCollection MenuItems
        {
            get { return this.mMenuItems; }
        }

        /// <summary>
        /// Gets or sets The handler that AlneRa will use when the drop-down items in the RibbonCombo are selected.
        /// Remarks:
        ///     The RibbonCombo will use its CommandManager.ExecutedRouted. To use the RibbonCommandHandler, it is required that combo's item must 
        ///     be a kind of RibbonCommandItem, and will use Id to distinguish various command calls, DataContext to get bound information.
        /// </summary>
        [DefaultValue(null)]
        [PublicApi]
        public ICommand CommandHandler
        {
            get { return this.mCommandHandler; }
            set
            {
                if (ReferenceEquals(this.mCommandHandler, value))
                    return;

                this.mCommandHandler = value;
                NotifyPropertyChanged("CommandHandler");
            }
        }

        // Methods

        /// <summary>
        /// Copies the properties of another item.
        /// Arguments:
        ///     source: The item to be copied.
        /// Exceptions:
        ///     System.ArgumentNullException: if source is null.
        /// Remarks:
        ///     Duplicated Id is allowed at this step, however commands invoked would not react to the "source" properties.
        /// </summary>
        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonCombo combo = source as RibbonCombo;
            if (combo == null)
                return;

            this.SelectionBoxItemTemplate = combo.SelectionBoxItemTemplate;
            this.TextPath = combo.TextPath;
            this.IsEditable = combo.IsEditable;

            if (!RibbonComboBindings.HasEditableTextBinding(this))
                this.EditableText = combo.EditableText;

            this.IsTextSearchEnabled = combo.IsTextSearchEnabled;

            this.MenuItems.Clear();
            foreach (RibbonCommandItem item in combo.MenuItems)
            {
                this.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// Occurs before EditableText changes.
        /// </summary>
        [PublicApi]
        public event EventHandler<RibbonPropertyChangingEventArgs> EditableTextChanging;
        protected virtual void OnEditableTextChanging(RibbonPropertyChangingEventArgs args)
        {
            var temp = EditableTextChanging;
            if (temp != null)
            {
                temp(this, args);
            }
        }

        /// <summary>
        /// Occurs after EditableText has changed.
        /// </summary>
        [PublicApi]
        public event EventHandler<RibbonPropertyChangedEventArgs> EditableTextChanged;
        protected virtual void OnEditableTextChanged(RibbonPropertyChangedEventArgs args)
        {
            var temp = EditableTextChanged;
            if (temp != null)
            {
                temp(this, args);
            }
        }
        
        protected override void OnCurrentChanged(RibbonPropertyChangedEventArgs args)
        {
            if (this.IsEditable && Current != null && !String.IsNullOrEmpty(TextPath))
            {
                Type type = Current.GetType();
                if (type.GetProperty(TextPath) != null)
                    this.EditableText = type.InvokeMember(TextPath, System.Reflection.BindingFlags.GetProperty, null, Current, null) as string;
            }
        }

        // Static fields

        private static double mfDefaultMaxDropDownHeight = double.NaN;
    }
}
