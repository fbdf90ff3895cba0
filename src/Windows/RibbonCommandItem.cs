/*
 * Represents a ribbon item that carries an ICommand, a command parameter, and checkable, checked
 * and active states, raising a property-change notification whenever a stored value changes. Some
 * values live in fields here; others come from bindings held by the RibbonCommandItemBindings
 * helper. The checked and checkable override properties follow ItemOverride when it is another
 * RibbonCommandItem, so a chain of overrides resolves to its last command item.
 * CommandHandlerInternal returns the direct handler if one is set; otherwise it resolves the
 * handler through the binding.
 */
using System.ComponentModel;
using System.Windows.Data;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;
using System.Windows.Input;

namespace Autodesk.Windows
{
    /// <summary>
    /// An item implementing <see cref="ICommand"/> that displayed in a Ribbon control.
    /// </summary>
    [PublicApi]
    public class RibbonCommandItem : RibbonItem
    {
        private bool mbIsCheckable;
        private bool mbIsChecked;
        private bool mbIsActive;
        private ICommand mCommandHandler;
        /// <summary>
        /// Created the first time CommandHandlerInternal needs to resolve the binding, then kept
        /// and reused by later reads.
        /// </summary>
        private Autodesk.Private.Windows.CommandHandlerBindingTarget mCommandHandlerBindingTarget;
        private object mCommandParameter;

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> that associated with the object that inherits from <see cref="RibbonCommandItem"/>.
        /// </summary>
        /// <value>An <see cref="ICommand"/> that provides the delegate method for command handling.</value>
        [InternalUseOnly]
        [DefaultValue(null)]
        public ICommand CommandHandler
        {
            get
            {
                return mCommandHandler;
            }
            set
            {
                // Reference equality means a different instance is always stored and announced,
                // even if it compares equal by value.
                if (object.ReferenceEquals(mCommandHandler, value)) { return; }

                mCommandHandler = value;

                NotifyPropertyChanged("CommandHandler");
            }
        }

        /// <summary>
        /// Gets or sets the binding that associated with the object that inherits from <see cref="RibbonCommandItem"/>.
        /// </summary>
        /// <value>A binding for <see cref="CommandHandler"/>.</value>
        [InternalUseOnly]
        [DefaultValue(null)]
        public BindingBase CommandHandlerBinding
        {
            get
            {
                // The binding is kept by the bindings helper rather than in a field here, so reads
                // and writes always go through it.
                return RibbonCommandItemBindings.GetCommandHandlerBinding(this);
            }
            set
            {
                RibbonCommandItemBindings.SetCommandHandlerBinding(this, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter associated with the object that inherits from <see cref="RibbonCommandItem"/>.
        /// This is an InternalUseOnly property. The signature is subjected to change at any time.
        /// </summary>
        /// <value>An object that can contain data to received by the delegate method.</value>
        [DefaultValue(null)]
        [InternalUseOnly]
        public object CommandParameter
        {
            get
            {
                return mCommandParameter;
            }
            set
            {
                // Because the comparison is by reference, assigning a value type re-boxes it, so
                // setting the same number twice still raises a notification.
                if (object.ReferenceEquals(mCommandParameter, value)) { return; }

                mCommandParameter = value;

                NotifyPropertyChanged("CommandParameter");
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a button can be checked.
        /// </summary>
        /// <value>Returns <c>true</c> if the button can be checked; otherwise <c>false</c>.</value>
        [DefaultValue(false)]
        [PublicApi]
        public bool IsCheckable
        {
            get
            {
                return mbIsCheckable;
            }
            set
            {
                if (mbIsCheckable == value) { return; }

                mbIsCheckable = value;

                NotifyPropertyChanged("IsCheckable");
            }
        }

        /// <summary>
        /// This is an internal implementation detail and is subject to change without notice.
        /// Gets or sets a value that indicates whether a button can be checked with a permission.
        /// </summary>
        /// <value>Returns <c>true</c> if the button can be checked; otherwise <c>false</c>.</value>
        [PrivateUseOnly]
        public virtual bool IsCheckableOverride
        {
            get
            {
                // Recurses through the override chain. For example, if A's override is B and B has
                // none, A reports B's IsCheckable.
                if (ItemOverride != null && ItemOverride is RibbonCommandItem)
                {
                    return ((RibbonCommandItem)ItemOverride).IsCheckableOverride;
                }

                return IsCheckable;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a button is checked.
        /// </summary>
        /// <value>Returns <c>true</c> if the check mark is set; otherwise <c>false</c>.</value>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsChecked
        {
            get
            {
                bool flag;

                // A value supplied by the IsChecked binding takes precedence over the stored
                // field.
                if (RibbonCommandItemBindings.TryGetIsChecked(this, out flag))
                    return flag;

                return mbIsChecked;
            }
            set
            {
                // When the binding takes the value, the field is left unchanged and nothing is
                // raised here; OnBindingsChanged reports the change instead.
                if (RibbonCommandItemBindings.TrySetIsChecked(this, value))
                    return;

                if (mbIsChecked == value) { return; }

                mbIsChecked = value;

                NotifyPropertyChanged("IsChecked");
                // IsCheckedOverride reads IsChecked when there is no override, so both names are
                // announced.
                NotifyPropertyChanged("IsCheckedOverride");
            }
        }

        /// <summary>
        /// Gets or sets the is checked binding.
        /// </summary>
        /// <value>The is checked binding.</value>
        [InternalUseOnly]
        public BindingBase IsCheckedBinding
        {
            get
            {
                return RibbonCommandItemBindings.GetIsCheckedBinding(this);
            }
            set
            {
                RibbonCommandItemBindings.SetIsCheckedBinding(this, value);
            }
        }

        /// <summary>
        /// Supplies the command-specific bindings type so that the IsChecked and CommandHandler
        /// binding helpers have a holder to work with.
        /// </summary>
        internal override RibbonItemBindings CreateBindingsOverride()
        {
            return new RibbonCommandItemBindings();
        }

        internal override bool OnBindingsChanged(DependencyPropertyChangedEventManager.PropertyChangedEventArgs e)
        {
            // Returning true marks the change as handled; changes to any other bound property go
            // to the base class.
            if (ReferenceEquals(e.Property, RibbonCommandItemBindings.IsCheckedProperty))
            {
                NotifyPropertyChanged("IsChecked");
                return true;
            }

            return base.OnBindingsChanged(e);
        }

        /// <summary>
        /// This is an internal implementation detail and is subject to change without notice.
        /// Gets or sets the is checked override.
        /// </summary>
        /// <value>The is checked override.</value>
        [PrivateUseOnly]
        public virtual bool IsCheckedOverride
        {
            get
            {
                if (ItemOverride != null && ItemOverride is RibbonCommandItem)
                    return ((RibbonCommandItem)ItemOverride).IsCheckedOverride;

                return IsChecked;
            }
            set
            {
                // Writes go to the same item that the getter reads from, so a value that is set
                // through an override chain is also what gets read back.
                if (ItemOverride != null && ItemOverride is RibbonCommandItem)
                {
                    ((RibbonCommandItem)ItemOverride).IsCheckedOverride = value;
                    return;
                }

                IsChecked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a button is checked.
        /// </summary>
        /// <value>Returns <c>true</c> if the check mark is set; otherwise <c>false</c>.</value>
        [DefaultValue(false)]
        [InternalUseOnly]
        public bool IsActive
        {
            get
            {
                // The setter writes only this item's field. While an override of this type is
                // present, the getter returns the override's value instead.
                RibbonCommandItem ribbonCommandItemOverride = ItemOverride as RibbonCommandItem;
                if (ribbonCommandItemOverride != null)
                    return ribbonCommandItemOverride.IsActive;

                return mbIsActive;
            }
            set
            {
                // A notification is raised only when this item's own field changes, not when an
                // override's value changes.
                if (mbIsActive == value) { return; }

                mbIsActive = value;

                NotifyPropertyChanged("IsActive");
            }
        }

        [PublicApi]
        public override void CopyFrom(RibbonItem source)
        {
            // The base copy runs first. A source that is not a command item contributes nothing
            // further.
            base.CopyFrom(source);

            RibbonCommandItem sourceItem = source as RibbonCommandItem;
            if (sourceItem == null) { return; }

            CommandHandler = sourceItem.CommandHandler;
            // Copies the binding object into this item's bindings helper, so both items refer to
            // the same binding instance.
            CommandHandlerBinding = sourceItem.CommandHandlerBinding;
            CommandParameter = sourceItem.CommandParameter;
            IsCheckable = sourceItem.IsCheckable;
            // Assigns the field directly, so the source's stored value is copied rather than any
            // bound value, and no IsChecked change is announced.
            mbIsChecked = sourceItem.mbIsChecked;
        }

        [InternalUseOnly]
        public ICommand CommandHandlerInternal
        {
            get
            {
                // A directly assigned handler always wins over the binding.
                ICommand commandHandler = CommandHandler;
                if (commandHandler != null)
                    return commandHandler;

                if (CommandHandlerBinding != null)
                {
                    if (this.mCommandHandlerBindingTarget == null)
                    {
                        this.mCommandHandlerBindingTarget = new Autodesk.Private.Windows.CommandHandlerBindingTarget();
                    }

                    // The binding is applied again on every read, so the handler reflects whatever
                    // CommandHandlerBinding currently holds. When no handler and no binding are
                    // set, null is returned.
                    BindingOperations.SetBinding(this.mCommandHandlerBindingTarget, Autodesk.Private.Windows.CommandHandlerBindingTarget.CommandHandlerProperty, CommandHandlerBinding);
                    commandHandler = this.mCommandHandlerBindingTarget.CommandHandler;
                }

                return commandHandler;
            }
        }
    }
}
