/*
 * A list of search results that also keeps its search string, empty by default.
 */
using System.Collections.Generic;

namespace Autodesk.Windows
{
    class SearchResultCollection:List<SearchResult>
    {
        internal string SearchString = "";
        public SearchResultCollection() { }
    }
}
