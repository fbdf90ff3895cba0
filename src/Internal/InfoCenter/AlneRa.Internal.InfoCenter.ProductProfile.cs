namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ProductProfile
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public struct ProductProfile
    {
        
        /// <summary>
        /// ProductHKCUPath
        /// </summary>
        public string ProductHKCUPath;
        
        /// <summary>
        /// ProductHKLMPath
        /// </summary>
        public string ProductHKLMPath;
        
        /// <summary>
        /// UserDataFilePath
        /// </summary>
        public string UserDataFilePath;
        
        /// <summary>
        /// ProductNameVersion
        /// </summary>
        public string ProductNameVersion;
        
        /// <summary>
        /// Locale
        /// </summary>
        public string Locale;
        
        /// <summary>
        /// SerialNumber
        /// </summary>
        public string SerialNumber;
        
        /// <summary>
        /// ProductMsiGuid
        /// </summary>
        public string ProductMsiGuid;
        
        /// <summary>
        /// ProductPath
        /// </summary>
        public string ProductPath;
        
        /// <summary>
        /// SubscriptionID
        /// </summary>
        public string SubscriptionID;
        
        /// <summary>
        /// SubscriptionMacID
        /// </summary>
        public string SubscriptionMacID;
        
        /// <summary>
        /// ProductName
        /// </summary>
        public string ProductName;
    }
}
