/*
 * Collects the output of ISearchable.Search: the searcher calls Add for each SearchResult it finds
 * and reads IsSearchCanceled to decide when to stop.
 */
namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ISearchResults
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public interface ISearchResults
    {
        
        /// <summary>
        /// IsSearchCanceled
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        bool IsSearchCanceled {
            // Only a getter is declared, so a searcher can poll for cancellation but cannot
            // request it through this interface.
            get;
        }
        
        /// <summary>
        /// Add(SearchResult result)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        void Add(SearchResult result);
    }
}
