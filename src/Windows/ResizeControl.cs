/*
 * Lets a content control resize itself while the mouse is dragged, using three routed commands
 * whose handlers are registered once for the class. StartResize stores its parameter element, the
 * mouse position in screen coordinates and the control's current actual size. UpdateSize sets
 * Width and Height to that stored size plus the mouse's offset from the stored point. EndResize
 * clears the stored element. The calls must come in that order, because the stored element is the
 * only sign that a drag is running. InteriorHeight adds up the height taken by the two template
 * parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;


namespace Autodesk.Windows
{
    [TemplatePart(Name = "PART_ResizeBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RectStrip", Type = typeof(Rectangle))]
    public class ResizeControl : ContentControl
    {
        /// <summary>
        /// Set by StartResize and cleared by EndResize; while it is non-null UpdateSize resizes the
        /// control, otherwise UpdateSize changes nothing.
        /// </summary>
        FrameworkElement mFrameworkElement = null;
        Point mResizeOrigin;
        double mOriginalWidth = 0;
        double mOriginalHeight = 0;

        Border mBorder;
        Rectangle mRectStrip;

        // Used to start resizing
        static RoutedCommand StartResizeCommand;

        // Updating the size during resize.
        static RoutedCommand UpdateSizeCommand;

        // Ending the resize
        static RoutedCommand EndResizeCommand;

        /// <summary>
        /// Class bindings make every ResizeControl handle these commands as they route up from a
        /// target inside it, with the sender being that control.
        /// </summary>
        static ResizeControl()
        {
            // Start
            StartResizeCommand = new RoutedCommand("StartResize", typeof(ResizeControl));
            CommandManager.RegisterClassCommandBinding(typeof(ResizeControl), new CommandBinding(StartResizeCommand, OnStartResize));

            // Update
            UpdateSizeCommand = new RoutedCommand("UpdateSize", typeof(ResizeControl));
            CommandManager.RegisterClassCommandBinding(typeof(ResizeControl), new CommandBinding(UpdateSizeCommand, OnUpdateSize));

            // End
            EndResizeCommand = new RoutedCommand("EndResize", typeof(ResizeControl));
            CommandManager.RegisterClassCommandBinding(typeof(ResizeControl), new CommandBinding(EndResizeCommand, OnEndResize));
        }

        // Events
        public static RoutedCommand StartResize
        {
            get { return StartResizeCommand; }
        }
        public static RoutedCommand UpdateSize
        {
            get { return UpdateSizeCommand; }
        }
        public static RoutedCommand EndResize
        {
            get { return EndResizeCommand; }
        }



        #region Event Handlers

        // Handle Start
        private static void OnStartResize(object sender, ExecutedRoutedEventArgs args)
        {
            ResizeControl control = sender as ResizeControl;

            // Throws when the command parameter is not a FrameworkElement; the stored element is
            // also the one whose mouse position is read on each update.
            control.mFrameworkElement = args.Parameter as FrameworkElement;
            if (control.mFrameworkElement == null)
            {
                throw new ArgumentException("Parameter must be a Framework Element");
            }
            // Get the origin point of the drag
            control.mResizeOrigin = control.mFrameworkElement.PointToScreen(Mouse.GetPosition(control.mFrameworkElement));

            // Store the original size of ourselves.
            control.mOriginalWidth = control.ActualWidth;
            control.mOriginalHeight = control.ActualHeight;

            // Marking the command handled stops it from routing on to an outer ResizeControl.
            args.Handled = true;
        }

        // Handle Update
        private static void OnUpdateSize(object sender, ExecutedRoutedEventArgs args)
        {
            ResizeControl control = sender as ResizeControl;

            if (control.mFrameworkElement != null)
            {
                // Get point of origin for following computation
                Point curPoint = control.mFrameworkElement.PointToScreen(Mouse.GetPosition(control.mFrameworkElement));
                double dx = 0.0;
                double dy = 0.0;

                // Compute the offset from the origin of the drag.
                dx = curPoint.X - control.mResizeOrigin.X;
                // Example: the origin is (500, 300), the mouse is now at (530, 290) and the
                // starting size is 200 by 100, so dx is 30 and dy is -10, giving 230 by 90.
                dy = curPoint.Y - control.mResizeOrigin.Y;


                // Resize ourselves(Controls do not accept margins).  Client is responsible
                // for possibly wrapping us in a margin enabled panel.
                control.Width = Math.Max(0, control.mOriginalWidth + dx);
                // Clamping holds the size at zero when the drag goes back past the starting edge,
                // since WPF rejects a negative Width or Height.
                control.Height = Math.Max(0, control.mOriginalHeight + dy);

             }

            // Signal that the application's handler does not need to see this message
            // again.
            args.Handled = true;
        }

        // Handle End
        private static void OnEndResize(object sender, ExecutedRoutedEventArgs args)
        {
            ResizeControl control = sender as ResizeControl;
            if (control.mFrameworkElement != null)
            {
                control.mFrameworkElement = null;
            }
            args.Handled = true;
        }


        #endregion

        public ResizeControl() : base()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mBorder = Template.FindName("PART_ResizeBorder", this) as Border;
            mRectStrip = Template.FindName("PART_RectStrip", this) as Rectangle;
        }

        /// <summary>
        /// The sum of the border's top and bottom thickness and the strip's rendered height, e.g. 1
        /// + 1 + 6 = 8; a part the template lacks counts as zero.
        /// </summary>
        internal double InteriorHeight
        {
            get
            {
                double value = 0.0;

                if (mBorder != null)
                {
                    value += mBorder.BorderThickness.Top;
                    value += mBorder.BorderThickness.Bottom;
                }

                if (mRectStrip != null)
                {
                    value += mRectStrip.ActualHeight;
                }

                return value;
            }
        }
    }
}
