namespace Autodesk.Internal.Windows
{
    using System;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// RibbonLockModes
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    [System.FlagsAttribute()]
    public enum RibbonLockModes
    {
        
        /// <summary>
        /// None = 0
        /// </summary>
        None = 0,
        
        /// <summary>
        /// LockDockedPanels = 1
        /// </summary>
        LockDockedPanels = 1,
        
        /// <summary>
        /// LockFloatingPanels = 2
        /// </summary>
        LockFloatingPanels = 2,
        
        /// <summary>
        /// LockTabs = 4
        /// </summary>
        LockTabs = 4,
        
        /// <summary>
        /// LockAll = 7
        /// </summary>
        LockAll = 7,
    }
}
