namespace Autodesk.Internal.Windows
{
    using System;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonHostEventTargets
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    [System.FlagsAttribute()]
    public enum RibbonHostEventTargets
    {
        
        /// <summary>
        /// Visited = 1
        /// </summary>
        Visited = 1,
        
        /// <summary>
        /// Active = 2
        /// </summary>
        Active = 2,
        
        /// <summary>
        /// Visible = 4
        /// </summary>
        Visible = 4,
    }
}
