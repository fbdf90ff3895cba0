using System;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Private.Windows;
using Autodesk.Private.Windows.ToolBars;

namespace Autodesk.Windows.ToolBars
{
    internal class StatusBarHwndSource : HwndSource
    {
        #region Constructors
        public StatusBarHwndSource(HwndSourceParameters srcParams)
            : base(srcParams)
        {
            this.AddHook(HwndHook);
        }
        #endregion

        #region Private Methods
        private static System.IntPtr HwndHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            RibbonUtil.UnreferencedParameter(hwnd);
            RibbonUtil.UnreferencedParameter(wParam);
            RibbonUtil.UnreferencedParameter(lParam);

            if (135 == msg)
            {
                handled = true;
                return new System.IntPtr(4);
            }
            return System.IntPtr.Zero;
        }
        #endregion
    }

    /// <summary>
    /// <para type="public">
    /// Represents a toolbar tray source for a Status Bar.
    /// Note: Users are only allowed to create ToolBarTraySource of the 'StatusBarTray' type.
    /// </para>
    /// </summary> 
    [PublicApi]
    public class StatusBarTraySource : ToolBarTraySource
    {
        #region Constructors
        /// <summary>
        /// <para type="public">
        /// Default .ctor
        /// </para>
        /// <para type="public">
        /// Creates Tray source for status bar.
        /// </para>
        /// </summary> 
        [PublicApi]
        public StatusBarTraySource()
            : base(ToolBarTrayType.StatusBarTray, ToolBarTrayRowType.SingleRow)
        {
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// <para type="public">
        /// Needed to create the correct tool bar tray control.
        /// </para>
        /// </summary>
        /// <returns>object which needs to be hosted in ObjectHost for status bar
        /// </returns> 
        [InternalUseOnly]
        static public object CreateControl()
        {
            return new ToolBarTrayControl();
        }

        /// <summary>
        /// <para type="public">
        /// To assign the source to the control
        /// </para>
        /// </summary>
        /// <param name="control">Tool bar tray control</param>
        /// <param name="source">source to apply</param>
        [InternalUseOnly]
        static public void ApplySource(object control, StatusBarTraySource source)
        {
            if (null == control)
                throw new System.ArgumentNullException("control");

            if (null == source)
                throw new System.ArgumentNullException("source");

            ToolBarTrayControl traycontrol = control as ToolBarTrayControl;
            if (null == traycontrol)
                throw new System.ArgumentException("control is not a valid toolbar tray control");

            traycontrol.Source = source;
        }

        /// <summary>
        /// <para type="public">
        /// Called by status bar to create a child hwnd without border
        /// under the host application window
        /// </para>
        /// </summary>
        /// <param name="parentHwnd">the hwnd of the host application window</param>
        /// <param name="name">name for diagnostic</param>
        [InternalUseOnly]
        static public HwndSource CreateHwndSource(System.IntPtr parentHwnd, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new System.ArgumentNullException("name");

            HwndSourceParameters hwndSourceParams = new HwndSourceParameters(name);
            hwndSourceParams.PositionX = 0;
            hwndSourceParams.PositionY = 0;
            hwndSourceParams.Height = 0;
            hwndSourceParams.Width = 0;
            hwndSourceParams.ParentWindow = parentHwnd;
            hwndSourceParams.WindowStyle = (int)(WS.WS_VISIBLE | WS.WS_CHILD);
            hwndSourceParams.ExtendedWindowStyle = 8;

            StatusBarHwndSource source = new StatusBarHwndSource(hwndSourceParams);

            return source;
        }

        /// <summary>
        /// <para type="public">
        /// Called by status bar to place the tooltray control under
        /// the hwnd source without border
        /// </para>
        /// </summary>
        /// <param name="source">hwnd source</param>
        /// <param name="control">toolbartraycontrol</param>
        [InternalUseOnly]
        static public void ApplyRootVisual(HwndSource source, object control)
        {
            if (null == source)
                throw new System.ArgumentNullException("source");

            if (null == control)
                throw new System.ArgumentNullException("control");

            ToolBarTrayControl traycontrol = control as ToolBarTrayControl;
            if (null == traycontrol)
                throw new System.ArgumentException("control is not a valid toolbar tray control");

            source.RootVisual = traycontrol as Visual;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// <para type="public">
        /// Called when the client wants to insert an item in the collection.
        /// </para>
        /// </summary>
        /// <param name="sender">ToolBarSourceCollection</param>
        /// <param name="e">The object containing the validation results.
        /// it also contains the item being validated</param>
        [InternalUseOnly]
        protected override void OnCanInsertItem(object sender, ValidateItemEventArgs e)
        {
            base.OnCanInsertItem(sender, e);
            e.ThrowException();
            if (e.IsValid)
                ValidateSource(e);
        }

        /// <summary>
        /// <para type="public">
        /// Called when the client want to replace an item in the collection.
        /// </para>
        /// </summary>
        /// <param name="sender">ToolBarSourceCollection</param>
        /// <param name="e">The object containing the validation results.
        /// it also contains the item being validated</param>
        [InternalUseOnly]
        protected override void OnCanSetItem(object sender, ValidateItemEventArgs e)
        {
            base.OnCanSetItem(sender, e);
            e.ThrowException();
            if (e.IsValid)
                ValidateSource(e);
        }

        //check if the item is of the correct type & doesnt already exist
        private void ValidateSource(ValidateItemEventArgs e)
        {
            StatusBarSource item = e.Item as StatusBarSource;

            if (item == null)
                throw new System.ArgumentException("The toolbar tray source is not a StatusBarSource object!");

            if (this.Items.Find(item.Id) != null)
                throw new System.ArgumentException(string.Format("A toolbar tray source with the Id[{0}] already exists in the collection!", item.Id));
        }
        #endregion
    }
}
