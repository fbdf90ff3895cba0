/*
 * Flyout popup that closes itself once the cursor has left. On open it hooks the popup window's
 * message procedure, clears the no-activate extended style, drops the topmost z-order once and
 * starts the close timer. Leaving the popup or losing focus or activation starts the timer, and
 * entering stops it. A tick closes the popup only when the cursor is outside both the popup and
 * its placement target, no mouse capture is held and no PopupClosing listener cancels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Popup that doesn't derive from Window. Used to show flyouts and context menus in the ribbon.
    /// </summary>
    internal class RibbonPopup : System.Windows.Controls.Primitives.Popup
    {
        #region Protected methods

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Arms the one-time z-order change that WndProc makes on the next WM_WINDOWPOSCHANGED.
            mbSetzorder = true;
            RibbonPopupServices.FirePopupOpenedEvent(this);
            HwndSource source = PresentationSource.FromVisual(Child) as HwndSource;

            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WndProc));
                IntPtr hwnd = source.Handle;
                // remove the no-activate style
                int exStyle = Win32.GetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE);
                Win32.SetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE, exStyle & ~(int)WindowsExStyles.NOACTIVATE);
            }

            // The timer starts at once, so the popup closes at the first tick that finds the
            // cursor outside it and its placement target.
            this.BeginClose();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            mbSetzorder = false;

            if (this.mCloseTimer != null && this.mCloseTimer.IsEnabled)
            {
                this.mCloseTimer.Stop();
            }

            RibbonPopupServices.FirePopupClosedEvent(this);
        }

        /// <summary>
        /// Entering stops a pending close; OnMouseLeave starts one again.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (this.IsClosing)
            {
                this.AbortClose();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.BeginClose();
        }

        #endregion

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)WindowMessage.WM_WINDOWPOSCHANGED)
            {
                if (mbSetzorder && this.IsOpen)
                {
                    // drop the topmost z-order once after opening
                    Win32.SetWindowPos(hwnd, new IntPtr(Win32.HWND_NOTOPMOST), 0, 0, 0, 0, Win32.SWP_FLAGS.NOACTIVATE | Win32.SWP_FLAGS.NOMOVE | Win32.SWP_FLAGS.NOSIZE);
                    mbSetzorder = false;
                }
            }
            else if (msg == (int)WindowMessage.WM_KILLFOCUS || msg == (int)WindowMessage.WM_ACTIVATE || msg == (int)WindowMessage.WM_ACTIVATEAPP)
            {
                bool closeTimer = true;

                // With StaysOpen false the timer is not used here; with StaysOpen true it is used
                // unless the DataContext panel cannot collapse.
                if (!this.StaysOpen)
                {
                    closeTimer = false;
                }
                else
                {
                    RibbonPanel panel = this.RibbonPanel;

                    if (panel != null)
                    {
                        closeTimer = panel.CanCollapse;
                    }
                }

                if (closeTimer)
                {
                    // Losing focus or becoming inactive starts closing only when the enabled popup
                    // found for this window is the window itself, so focus moving into a popup
                    // above it keeps this one open; leaving the application starts closing
                    // directly.
                    if (msg == (int)WindowMessage.WM_KILLFOCUS
                        || (msg == (int)WindowMessage.WM_ACTIVATE && RibbonUtil.Loword(wParam.ToInt32()) == (int)WindowActivationState.WA_INACTIVE))
                    {
                        IntPtr popup = Win32.GetEnabledPopup(hwnd); // get popup on top of it

                        if (popup == hwnd)
                        {
                            this.BeginClose();
                        }
                    }
                    else if (msg == (int)WindowMessage.WM_ACTIVATEAPP)
                    {
                        this.BeginClose();
                    }
                }
            }

            // Returns zero without setting handled, so each message still gets its normal
            // processing.
            return IntPtr.Zero;
        }

        #region Private members

        protected RibbonPanel RibbonPanel
        {
            get
            {
                return this.DataContext as RibbonPanel;
            }
        }

        private void BeginClose()
        {
            // No close starts while the mouse is captured, nor for a panel that cannot collapse.
            if (NativeMethods.GetCapture() != IntPtr.Zero)
                return;

            RibbonPanel panel = this.RibbonPanel;

            if (panel != null)
            {
                if (!panel.CanCollapse)
                {
                    return;
                }
            }

            if (this.mCloseTimer == null)
            {
                this.mCloseTimer = new DispatcherTimer();
                this.mCloseTimer.Interval = new TimeSpan(0, 0, 0, 0, this.CloseDelay);
                this.mCloseTimer.Tick += new EventHandler(this.CloseTimer_Tick);
            }

            // The interval is reread from CloseDelay on each start, so a changed delay applies to
            // the next close, while a running timer keeps its schedule; CloseDelay 500 gives 500
            // ms.
            if (!this.mCloseTimer.IsEnabled)
            {
                this.mCloseTimer.Interval = new TimeSpan(0, 0, 0, 0, this.CloseDelay);
                this.mCloseTimer.Start();
            }
        }

        private bool IsClosing
        {
            get
            {
                if (this.mCloseTimer != null)
                {
                    return this.mCloseTimer.IsEnabled;
                }

                return false;
            }
        }

        private void AbortClose()
        {
            if (this.mCloseTimer != null)
            {
                this.mCloseTimer.Stop();
            }
        }

        internal void Close()
        {
            this.IsOpen = false;

            if (this.mCloseTimer != null)
            {
                this.mCloseTimer.Stop();
            }
        }

        /// <summary>
        /// The timer is not stopped when the cursor is inside or a listener cancels, so the check
        /// repeats every interval until the popup closes.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            if (!this.IsCursorInside())
            {
                if (NativeMethods.GetCapture() == IntPtr.Zero)
                {
                    bool cancel = false;
                    RibbonPopupServices.FirePopupClosingEvent(this, out cancel);

                    if (cancel)
                    {
                        return;
                    }

                    this.Close();
                }
            }
        }

        /// <summary>
        /// Compares the screen cursor position with the popup window's rectangle, edges included;
        /// without an HwndSource the result is false.
        /// </summary>
        private bool IsCursorInside()
        {
            Point mousePos = RibbonUtil.GetCursorPosition();

            NativeMethods.RECT rect;
            bool bInRect = false;
            
            HwndSource hwndSrc = PresentationSource.FromVisual(Child) as HwndSource;

            if (hwndSrc != null)
            {
                NativeMethods.GetWindowRect(hwndSrc.Handle, out rect);
                bInRect = (mousePos.X >= rect.Left && mousePos.X <= rect.Right && mousePos.Y >= rect.Top && mousePos.Y <= rect.Bottom);

                // keep it opened if the mouse is above the PlacementTarget, so that
                // when it's time to show a submenu when hovering on the menu item,
                // the drop down window doesn't disappear before MouseEnter get called
                if (!bInRect)
                {
                    FrameworkElement elem = this.PlacementTarget as FrameworkElement;

                    if (elem != null)
                    {
                        Point p = elem.PointFromScreen(mousePos);
                        bInRect = (p.X >= 0 && p.X <= elem.ActualWidth && p.Y >= 0 && p.Y <= elem.ActualHeight);
                    }
                }
            }

            return bInRect;
        }

        #endregion

        #region Public properties

        public static readonly DependencyProperty CloseDelayProperty;

        public int CloseDelay
        {
            get
            {
                return (int)this.GetValue(CloseDelayProperty);
            }
            set
            {
                this.SetValue(CloseDelayProperty, value);
            }
        }

        /// <summary>
        /// While true, a derived popup does not report its close (see RibbonSlideOutPanelPopup).
        /// </summary>
        public bool KeepOpen
        {
            get { return mbKeepOpen; }
            set { mbKeepOpen = value; }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// A popup for a pinned panel reports that it cannot close; any other popup can.
        /// </summary>
        internal bool CanClose()
        {
            if (this.RibbonPanel != null && this.RibbonPanel.IsPinned)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Set on open, cleared after the first z-order change or on close.
        /// </summary>
        private bool mbSetzorder = false;
        private bool mbKeepOpen = false;
        private DispatcherTimer mCloseTimer = null;

        #endregion

        static RibbonPopup()
        {
            // CloseDelay is in milliseconds, defaults to 500 and inherits to descendants.
            CloseDelayProperty = DependencyProperty.Register("CloseDelay", typeof(int), typeof(RibbonPopup),
                new FrameworkPropertyMetadata((int)500, FrameworkPropertyMetadataOptions.Inherits));
        }
    }
}
