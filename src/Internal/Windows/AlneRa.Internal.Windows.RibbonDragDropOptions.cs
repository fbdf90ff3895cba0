namespace Autodesk.Internal.Windows
{
    using System;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonDragDropOptions
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    [System.FlagsAttribute()]
    public enum RibbonDragDropOptions
    {
        
        /// <summary>
        /// None = 0
        /// </summary>
        None = 0,
        
        /// <summary>
        /// DisallowPanelDropInTab = 1
        /// </summary>
        DisallowPanelDropInTab = 1,
    }
}
