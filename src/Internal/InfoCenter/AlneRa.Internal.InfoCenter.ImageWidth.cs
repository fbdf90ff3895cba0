namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// ImageWidth
    /// </summary>
    internal enum ImageWidth
    {
        
        /// <summary>
        /// Button = 16
        /// </summary>
        Button = 16,
        
        /// <summary>
        /// ToolBarActionButton = 4
        /// </summary>
        ToolBarActionButton = 4,
    }
}
