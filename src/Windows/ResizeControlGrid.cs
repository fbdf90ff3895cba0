/*
 * Turns left-button and move input on elements inside the grid into ResizeControl commands, each
 * targeted at the element that raised the input so it routes up to the enclosing ResizeControl. A
 * single press captures the mouse on that element and starts a resize, moves update the size, and
 * releasing a captured element ends the resize and frees the capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    internal class ResizeControlGrid : Grid
    {
        public ResizeControlGrid() : base()
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A double click reports a ClickCount of 2 and does not start a new resize.
            if (e.ClickCount == 1)
            {
                FrameworkElement fe = e.Source as FrameworkElement;
                if (fe != null)
                {
                    fe.CaptureMouse();
                    ResizeControl.StartResize.Execute(fe, fe);
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Release mouse
            FrameworkElement fe = e.Source as FrameworkElement;
            if (fe != null && fe.IsMouseCaptured)
            {
                ResizeControl.EndResize.Execute(null, fe);
                fe.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            FrameworkElement fe = e.Source as FrameworkElement;
            if (fe != null)
            {
                ResizeControl.UpdateSize.Execute(null, fe);
                e.Handled = true;
            }
        }
    }
}
