namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonAutoHideMode
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum RibbonAutoHideMode
    {
        
        /// <summary>
        /// None = 0
        /// </summary>
        None = 0,
        
        /// <summary>
        /// HidePanelBar = 1
        /// </summary>
        HidePanelBar = 1,
        
        /// <summary>
        /// HidePanel = 2
        /// </summary>
        HidePanel = 2,
    }
}
