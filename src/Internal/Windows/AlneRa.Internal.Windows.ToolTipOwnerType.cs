namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ToolTipOwnerType
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public enum ToolTipOwnerType
    {
        
        /// <summary>
        /// CommonControl = 0
        /// </summary>
        CommonControl = 0,
        
        /// <summary>
        /// TreeView = 1
        /// </summary>
        TreeView = 1,
        
        /// <summary>
        /// ListView = 2
        /// </summary>
        ListView = 2,
        
        /// <summary>
        /// ListBox = 3
        /// </summary>
        ListBox = 3,
        
        /// <summary>
        /// ToolBar = 4
        /// </summary>
        ToolBar = 4,
        
        /// <summary>
        /// DataGridView = 5
        /// </summary>
        DataGridView = 5,
    }
}
