namespace Autodesk.Internal.Windows
{
    using System;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// IRibbonControlHostWindow
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public interface IRibbonControlHostWindow
    {
        
        /// <summary>
        /// Moved
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        event System.EventHandler Moved;
        
        /// <summary>
        /// HostSizeChanged
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        event System.EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;
    }
}
