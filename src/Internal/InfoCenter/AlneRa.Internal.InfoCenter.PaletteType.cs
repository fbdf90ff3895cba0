namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// PaletteType
    /// </summary>
    internal enum PaletteType
    {
        
        /// <summary>
        /// Search = 0
        /// </summary>
        Search = 0,
        
        /// <summary>
        /// Favorite = 1
        /// </summary>
        Favorite = 1,
        
        /// <summary>
        /// CommunicationCenter = 2
        /// </summary>
        CommunicationCenter = 2,
        
        /// <summary>
        /// SubscriptionCenter = 3
        /// </summary>
        SubscriptionCenter = 3,
        
        /// <summary>
        /// Others = 4
        /// </summary>
        Others = 4,
    }
}
