/*
 * Hosts a native window, created by the templated RibbonHwnd item, inside WPF layout.
 * BuildWindowCore asks the item to build the window and sets the host's height from it. It also
 * cancels WPF keyboard input while the host has keyboard focus, and registers presentation-source
 * handlers on the host and on a lifetime controller. When either source is lost in the checked
 * ways, Destroy removes both handlers and disposes the host, and WPF then calls DestroyWindowCore,
 * which hands the window back to the item.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;


namespace Autodesk.Windows
{
    /// <summary>
    /// WPF host of a windows handle
    /// </summary>
    internal class RibbonHwndHost : HwndHost
    {
        #region Public methods

        public RibbonHwndHost()
            : base()
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Follows VisualTreeHelper parents upward until one has no parent and returns that topmost
        /// visual; a host with no parent returns itself.
        /// </summary>
        private Visual GetRootVisual()
        {
            Visual parent = this;
            Visual topAncestor = parent;

            while ((parent = (Visual)System.Windows.Media.VisualTreeHelper.GetParent(topAncestor)) != null)
            {
                topAncestor = parent;
            }

            return topAncestor;
        }

        void OnSourceChanged(object sender, SourceChangedEventArgs e)
        {
            if (e.NewSource == null)
            {
                if (sender == this && e.OldSource != null && e.OldSource.RootVisual != null)
                {
                    // The host lost its own source, but its current visual root differs from the
                    // removed source's root, so the host was moved out of that tree and its window
                    // is torn down.
                    if (e.OldSource.RootVisual != GetRootVisual())
                    {
                        Destroy();
                    }
                }

                // Whenever the lifetime controller loses its source, the hosted window ends,
                // whatever happened to the host's own source.
                if (sender == m_lifeTimeController)
                {
                    Destroy();
                }
            }
        }

        /// <summary>
        /// Undoes the handler registrations made in BuildWindowCore. The separate handler on the
        /// host is removed only when the controller is some other element, matching how it was
        /// added.
        /// </summary>
        void Destroy()
        {
            if (this != m_lifeTimeController)
            {
                PresentationSource.RemoveSourceChangedHandler(this, OnSourceChanged);
            }      
            
            PresentationSource.RemoveSourceChangedHandler(m_lifeTimeController, OnSourceChanged);
            m_lifeTimeController = null;
            Dispose();
        }

        void PreProcessInput(object sender, PreProcessInputEventArgs e)
        {
            if (e.InputManager.PrimaryKeyboardDevice.Target == this)
            {
                // If the hosted window has keyboard focus, WPF does not process the keyboard input.
                e.Cancel();
            }
        }

        /// <summary>
        /// Takes the item from the template: the content of a ContentPresenter that templated this
        /// host, or else the templated parent itself; anything else gives null.
        /// </summary>
        private RibbonHwnd GetRibbonItem()
        {
            ContentPresenter presenter = this.TemplatedParent as ContentPresenter;

            if (presenter != null)
            {
                return presenter.Content as RibbonHwnd;
            }

            return this.TemplatedParent as RibbonHwnd;
        }

        #endregion

        #region Overridden methods

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            RibbonHwnd ribbonWin = GetRibbonItem();

            if (ribbonWin == null)
            {
                return new HandleRef();
            }

            HandleRef hwnd = ribbonWin.BuildWindowCore(hwndParent);
            this.Focusable = true;

            // Set the controls so we render the correct size.
            System.Windows.Size rectCanvas = ribbonWin.GetWindowSize(hwnd);
            this.Height = rectCanvas.Height;

            InputManager.Current.PreProcessInput += new PreProcessInputEventHandler(PreProcessInput);

            // The controller defaults to the host. When the root visual is itself nested in
            // another element, that parent becomes the controller, so the window lives as long as
            // the outer element keeps a source.
            m_lifeTimeController = this;

            FrameworkElement rootVisual = PresentationSource.FromVisual(this).RootVisual as FrameworkElement;
            if (rootVisual != null && rootVisual.Parent != null)
            {
                m_lifeTimeController = (FrameworkElement)rootVisual.Parent;
            }

            if (this != m_lifeTimeController)
            {
                PresentationSource.AddSourceChangedHandler(this, OnSourceChanged);
            }

            PresentationSource.AddSourceChangedHandler(m_lifeTimeController, OnSourceChanged);

            return hwnd;
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Unsubscribing with a new delegate works because delegates compare by target and
            // method; it runs before the handle check, so a zero handle still unhooks.
            InputManager.Current.PreProcessInput -= new PreProcessInputEventHandler(PreProcessInput);

            if (hwnd.Handle == IntPtr.Zero)
                return;

            RibbonHwnd ribbonWin = GetRibbonItem();

            if (ribbonWin == null)
            {
                return;
            }

            ribbonWin.DestroyWindowCore(hwnd);
        }

        #endregion

        private FrameworkElement m_lifeTimeController = null;
    }
}
