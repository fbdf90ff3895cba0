using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Implements a custom ribbon ScrollButton control.
    /// </summary>
    internal class MenuScrollButton : RepeatButton
    {
        #region Public_Properties
        /// <summary>
        /// Defines the PressCommand dependency property.
        /// </summary>
        public static readonly DependencyProperty PressCommandProperty =
                    DependencyProperty.Register("PressCommand", typeof(ICommand), typeof(MenuScrollButton), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the PressCommand.
        /// </summary>
        public ICommand PressCommand
        {
            get { return (ICommand)GetValue(PressCommandProperty); }
            set { SetValue(PressCommandProperty, value); }
        }
        #endregion

        public MenuScrollButton()
        {
            this.ClickMode = ClickMode.Hover;
        }

        /// <summary>
        /// Raises when mouse key up.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (PressCommand != null)
                PressCommand.Execute(e.Source);
        }
    }
}
