namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// PollingFrequency
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum PollingFrequency
    {
        
        /// <summary>
        /// OnDemand = -1
        /// </summary>
        OnDemand = -1,
        
        /// <summary>
        /// EveryHour = 0
        /// </summary>
        EveryHour = 0,
        
        /// <summary>
        /// EveryFourHours = 1
        /// </summary>
        EveryFourHours = 1,
        
        /// <summary>
        /// Daily = 2
        /// </summary>
        Daily = 2,
        
        /// <summary>
        /// Weekly = 3
        /// </summary>
        Weekly = 3,
        
        /// <summary>
        /// Monthly = 4
        /// </summary>
        Monthly = 4,
        
        /// <summary>
        /// Never = 5
        /// </summary>
        Never = 5,
    }
}
