namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ResultType
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum ResultType
    {
        
        /// <summary>
        /// LocalFile = 0
        /// </summary>
        LocalFile = 0,
        
        /// <summary>
        /// ChmFile = 1
        /// </summary>
        ChmFile = 1,
        
        /// <summary>
        /// WebUrl = 2
        /// </summary>
        WebUrl = 2,
        
        /// <summary>
        /// Error = 3
        /// </summary>
        Error = 3,
        
        /// <summary>
        /// Unknown = 4
        /// </summary>
        Unknown = 4,
    }
}
