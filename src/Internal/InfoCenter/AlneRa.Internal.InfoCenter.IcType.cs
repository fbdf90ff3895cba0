namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// IcType
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum IcType
    {
        
        /// <summary>
        /// kChm = 0
        /// </summary>
        kChm = 0,
        
        /// <summary>
        /// kWeb = 1
        /// </summary>
        kWeb = 1,
        
        /// <summary>
        /// kLocal = 2
        /// </summary>
        kLocal = 2,
        
        /// <summary>
        /// kLiveUpdate = 3
        /// </summary>
        kLiveUpdate = 3,
        
        /// <summary>
        /// kSubAware = 4
        /// </summary>
        kSubAware = 4,
    }
}
