using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    internal class RibbonHwndHost : HwndHost
    {
        private FrameworkElement mLifeTimeController = null;
        private IntPtr mHwnd = IntPtr.Zero;

        public RibbonHwndHost()
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsEnabledProperty)
                UpdateEnableState();
        }

        private Visual GetRootVisual()
        {
            Visual root = this;
            Visual parent = root;

            while ((parent = VisualTreeHelper.GetParent(root) as Visual) != null)
                root = parent;

            return root;
        }

        void OnSourceChanged(object sender, SourceChangedEventArgs e)
        {
            // When a source is set, we do nothing.
            // When a source is removed, we might need to do some work with it.
            if (e.NewSource == null)
            {
                if (sender == this
                 && e.OldSource != null
                 && e.OldSource.RootVisual != null
                 && e.OldSource.RootVisual != GetRootVisual())
                {
                    Destroy();
                }

                if (sender == mLifeTimeController)
                {
                    Destroy();
                }
            }
        }

        void Destroy()
        {
            if (this != mLifeTimeController)
                PresentationSource.RemoveSourceChangedHandler(this, OnSourceChanged);
            if (mLifeTimeController != null)
                PresentationSource.RemoveSourceChangedHandler(mLifeTimeController, OnSourceChanged);

            mLifeTimeController = null;
            Dispose();
        }

        private void PreProcessInput(object sender, PreProcessInputEventArgs e)
        {
            if (e.InputManager.PrimaryKeyboardDevice.Target == this)
            {
                // this is for the particular scenario where a single
                // line text ribbon item is in edit mode, and the
                // focus is on the keyboard.  Then some popup window 
                // occurs.  When the popup window is dismissed, without
                // this trick, the focus will be set back to the single line
                // text ribbon item, 
                // this is wrong, since the popup window has the focus
                // that is what we expected.  but the focus target gets
                // forcely set back somehow.  
                // so here we are trying to detect every focus set to
                // the single line text, and if it happens, we ignore them all.
                // this seems to be very hacky, but we did not find a better solution.
                e.Cancel();
            }
        }

        #region Virtual Methods

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            RibbonHwnd hwndItem = this.DataContext as RibbonHwnd;
            if (hwndItem == null)
                return new HandleRef();

            mHwnd = IntPtr.Zero;
            HandleRef handleRef = hwndItem.BuildWindowCore(hwndParent);
            if (handleRef.Handle == IntPtr.Zero)
            {
                return handleRef;
            }

            mHwnd = handleRef.Handle;

            Focusable = true;

            // get the actual height of the window first and sync it
            // with the RibbonHwndHost object, it is needed because
            // when we embed an external control in a RibbonPanel,
            // we does'nt know the actual height of it initially.
            // when the height of RibbonHwndHost is set as NaN, the
            // visual is somehow not showing up correctly.
            // so we ask the win32 window itself what is its actual
            // height here and resync the host on the fly for sure.
            // [Ribbon-312].
            // but we might change this later if we start to support 
            // more than one rows of ribbon panel items.
            NativeMethods.RECT rect;
            NativeMethods.GetWindowRect(handleRef.Handle, out rect);
            Height = Math.Abs(rect.Bottom - rect.Top);

            InputManager.Current.PreProcessInput += PreProcessInput;

            // Get the life time controller for the RibbonHwndHost.
            // if this.Parent is `ribbonpanelitemtemplate`, then we use `ribbonpanelitemtemplate`
            // otherwise we simply use this instance.
            // the life time controller is used to detect where its source is changed to null.
            // so that we can sync this class's life time with its underlying HWND or ManagedWindow.
            // this logic does more sense in cad since in ribbon.dll "ControlDockingSite.xaml"
            // nobody is using this RibbonHwndHost class.

            // Initially we are using this.Parent as the life time controller.
            // this is not a good approach since the visual tree changes depending on 
            // where you put the control, and its container target.
            mLifeTimeController = this;

            // VisualRoot may not be the immediate Root Visual sometime
            // development choice
            // VisualRoot.RootVisual = PresentationSource.RootVisual  
            // That is why we look up for the VisualRoot.Root
            FrameworkElement root = PresentationSource.FromVisual(this).RootVisual as FrameworkElement;

            if (root != null && root.Parent != null)
            {

                // currently we consider there are only two usage
                // 1. RibbonPanelItemTemplate
                // 2. Embed in Xaml

                mLifeTimeController = (FrameworkElement)root.Parent;
            }

            if (this != mLifeTimeController)
                PresentationSource.AddSourceChangedHandler(this, OnSourceChanged);

            PresentationSource.AddSourceChangedHandler(mLifeTimeController, OnSourceChanged);

            UpdateEnableState();

            return handleRef;
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // free the preprocessinput event reference
            InputManager.Current.PreProcessInput -= PreProcessInput;

            // to reduce the double destroying.
            if (hwnd.Handle == IntPtr.Zero)
                return;

            RibbonHwnd hwndItem = this.DataContext as RibbonHwnd;

            if (hwndItem == null)
                return;

            hwndItem.DestroyWindowCore(hwnd);
            mHwnd = IntPtr.Zero;
        }

		private void UpdateEnableState()
		{
			if (mHwnd != IntPtr.Zero)
			{
				NativeMethods.EnableWindow(mHwnd, IsEnabled ? 1 : 0);
			}
		}

        #endregion
    } // End Class
}
