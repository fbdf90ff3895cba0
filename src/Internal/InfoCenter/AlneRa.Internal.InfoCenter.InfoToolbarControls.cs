namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// InfoToolbarControls
    /// </summary>
    internal enum InfoToolbarControls
    {
        
        /// <summary>
        /// ShowSearchText = 0
        /// </summary>
        ShowSearchText = 0,
        
        /// <summary>
        /// HideSearchText = 1
        /// </summary>
        HideSearchText = 1,
        
        /// <summary>
        /// SearchText = 2
        /// </summary>
        SearchText = 2,
        
        /// <summary>
        /// SearchButton = 3
        /// </summary>
        SearchButton = 3,
        
        /// <summary>
        /// SubscriptionButton = 4
        /// </summary>
        SubscriptionButton = 4,
        
        /// <summary>
        /// CommCenterButton = 5
        /// </summary>
        CommCenterButton = 5,
        
        /// <summary>
        /// FavoritesButton = 6
        /// </summary>
        FavoritesButton = 6,
        
        /// <summary>
        /// HelpButton = 7
        /// </summary>
        HelpButton = 7,
        
        /// <summary>
        /// SearchTextUserVisibility = 8
        /// </summary>
        SearchTextUserVisibility = 8,
    }
}
