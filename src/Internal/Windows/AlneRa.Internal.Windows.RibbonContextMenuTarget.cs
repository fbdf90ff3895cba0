namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonContextMenuTarget
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum RibbonContextMenuTarget
    {
        
        /// <summary>
        /// None = 0
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Tab = 1
        /// </summary>
        Tab = 1,
        
        /// <summary>
        /// Panel = 2
        /// </summary>
        Panel = 2,
        
        /// <summary>
        /// PanelFrame = 3
        /// </summary>
        PanelFrame = 3,
        
        /// <summary>
        /// Item = 4
        /// </summary>
        Item = 4,
    }
}
