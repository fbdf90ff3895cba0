namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ThemeColorType
    /// </summary>
    [Autodesk.Windows.PrivateUseOnlyAttribute()]
    public enum ThemeColorType
    {
        
        /// <summary>
        /// Dark = 0
        /// </summary>
        Dark = 0,
        
        /// <summary>
        /// Light = 1
        /// </summary>
        Light = 1,
    }
}
