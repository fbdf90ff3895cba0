namespace Autodesk.Internal.InfoCenter
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.ComponentModel.Design;
    using System.Xml.Serialization;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// HwndHook
    /// </summary>
    internal delegate System.IntPtr HwndHook(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled);
}
