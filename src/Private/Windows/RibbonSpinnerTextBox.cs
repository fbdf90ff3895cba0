/*
 * A text box that drives the RibbonSpinner in its DataContext. The mouse wheel and the Up and Down
 * keys step the value, and Enter pushes the typed text into the spinner.
 */
using System.Windows;
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    internal class RibbonSpinnerTextBox : TextBoxWithImage
    {
        /// <summary>
        /// One standard wheel notch reports a Delta of 120.
        /// </summary>
        const int mnMouseWheelRate = 120;

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            RibbonSpinner ribbonSpinner = this.DataContext as RibbonSpinner;
            if (ribbonSpinner != null)
            {
                if (e.Delta > 0)
                {
                    // Integer division turns Delta into whole notches: 240 gives two steps up,
                    // while a partial 60 gives none.
                    for (int i = 0; i < e.Delta / mnMouseWheelRate; i++)
                        ribbonSpinner.Spin(true);
                }
                else if (e.Delta < 0)
                {
                    // The counter runs down to the negative quotient, so -240 / 120 = -2 gives two
                    // steps down.
                    for (int i = 0; i > e.Delta / mnMouseWheelRate; i--)
                        ribbonSpinner.Spin(false);
                }

                if (IsKeyboardFocused)
                    SelectAll();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            RibbonSpinner ribbonSpinner = this.DataContext as RibbonSpinner;

            if (ribbonSpinner != null)
            {
                if (e.Key == Key.Up)
                {
                    ribbonSpinner.Spin(true);
                    SelectAll();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down)
                {
                    ribbonSpinner.Spin(false);
                    SelectAll();
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {
				    UpdateSourceValue();
			    }
            }
        }

		/// <summary>
		/// Writes the text into spinner.TextValue and reads it back, so the box shows whatever
		/// value the spinner kept. It returns true even when there is no spinner.
		/// </summary>
		protected override bool UpdateSourceValue()
		{
			RibbonSpinner spinner = DataContext as RibbonSpinner;

			if (null != spinner)
			{
                spinner.TextValue = Text;
				this.Text = spinner.TextValue;
			}
			return true;
		}
    }
}
