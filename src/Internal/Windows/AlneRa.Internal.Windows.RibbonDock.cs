namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonDock
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum RibbonDock
    {
        
        /// <summary>
        /// Top = 0
        /// </summary>
        Top = 0,
        
        /// <summary>
        /// Left = 1
        /// </summary>
        Left = 1,
        
        /// <summary>
        /// Right = 2
        /// </summary>
        Right = 2,
        
        /// <summary>
        /// Bottom = 3
        /// </summary>
        Bottom = 3,
        
        /// <summary>
        /// Floating = 4
        /// </summary>
        Floating = 4,
    }
}
