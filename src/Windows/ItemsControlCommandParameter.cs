using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents the command parameter which is passed to the command implementation
    /// when an <see cref="System.Windows.Controls.ItemsControl"/> wants to execute the command associated
    /// with one of its items.
    /// </summary>
    public class ItemsControlCommandParameter
    {
        #region Constructors and Destructors (Public)

        internal ItemsControlCommandParameter(
            DependencyObject control,
            DependencyProperty currentProperty,
            object item)
        {
            this.Control = control;
            this.CurrentProperty = currentProperty;
            this.Item = item;
        }

        #endregion Constructors and Destructors (Public)



        #region Properties (Public)

        /// <summary>
        /// Gets the control which runs the command of the specified item as the item has been activated.
        /// </summary>
        /// <value>A <see cref="DependencyObject" /> object.</value>
        public DependencyObject Control { get; private set; }

        /// <summary>
        /// Gets the property of the control containing the specified item which wants to execute its command.
        /// </summary>
        /// <value>A <see cref="DependencyProperty" /> object.</value>
        public DependencyProperty CurrentProperty { get; private set; }

        /// <summary>
        /// Gets the item of the control which wants to execute its command.
        /// </summary>
        /// <value>An object.</value>
        public object Item { get; private set; }

        #endregion Properties (Public)
    }
}
