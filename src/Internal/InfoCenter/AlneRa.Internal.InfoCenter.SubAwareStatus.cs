namespace Autodesk.Internal.InfoCenter
{
    using System;
    using Autodesk.Windows;
    
    
    /// <summary>
    /// SubAwareStatus
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    [System.FlagsAttribute()]
    public enum SubAwareStatus
    {
        
        /// <summary>
        /// Disabled = 0
        /// </summary>
        Disabled = 0,
        
        /// <summary>
        /// Unknown = 1
        /// </summary>
        Unknown = 1,
        
        /// <summary>
        /// Active = 2
        /// </summary>
        Active = 2,
        
        /// <summary>
        /// Error = 4
        /// </summary>
        Error = 4,
        
        /// <summary>
        /// Unavailable = 8
        /// </summary>
        Unavailable = 8,
    }
}
