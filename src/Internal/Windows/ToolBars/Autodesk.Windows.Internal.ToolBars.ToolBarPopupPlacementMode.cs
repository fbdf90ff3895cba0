namespace Autodesk.Internal.Windows.ToolBars
{
    /// <summary>
    /// ToolBarPopupPlacementMode
    /// </summary>
    public enum ToolBarPopupPlacementMode
    {
        
        /// <summary>
        /// Bottom = 0
        /// </summary>
        Bottom = 0,
        
        /// <summary>
        /// Top = 1
        /// </summary>
        Top = 1,
    }
}
