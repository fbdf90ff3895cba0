/*
 * Observable list of SearchResult, so bound views track added and cleared results.
 */
namespace Autodesk.Private.Windows
{
	using System.Collections.ObjectModel;
	using Autodesk.Internal.Windows;


	internal class SearchResultCollection : ObservableCollection<SearchResult>
	{
	}
}
