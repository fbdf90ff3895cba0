namespace Autodesk.Internal.InfoCenter
{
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
    /// ShowBalloonDelegate
    /// </summary>
    internal delegate void ShowBalloonDelegate(InfoBalloonBase bln);
}
