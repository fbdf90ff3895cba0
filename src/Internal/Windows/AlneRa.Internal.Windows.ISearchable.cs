namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ISearchable
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public interface ISearchable
    {
        
        /// <summary>
        /// Search(string searchText, ISearchResults results)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        void Search(string searchText, ISearchResults results);
    }
}
