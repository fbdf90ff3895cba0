namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonPanelAnimationMode
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum RibbonPanelAnimationMode
    {
        
        /// <summary>
        /// None = 0
        /// </summary>
        None = 0,
        
        /// <summary>
        /// RedFade = 1
        /// </summary>
        RedFade = 1,
        
        /// <summary>
        /// GreenFade = 2
        /// </summary>
        GreenFade = 2,
    }
}
