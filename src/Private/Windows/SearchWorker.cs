/*
 * Runs a search text over a list of ISearchable sources, each of which reports matches back
 * through ISearchResults.Add into SearchResults. IsSearching raises PropertyChanged while a search
 * runs. CancelSearch sets a flag that Search checks after each source returns, so cancelling stops
 * before the next source, not inside the current one.
 */
namespace Autodesk.Private.Windows
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Collections.ObjectModel;
	using Autodesk.Internal.Windows;
	using Autodesk.Windows;

	

	

	internal class SearchWorker : ISearchResults, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing delegate for PropertyChanged; NotifyPropertyChanged copies it to a local before
		/// invoking it.
		/// </summary>
		private PropertyChangedEventHandler PropertyChangedEvent;

		private string       msSearchText;
		private bool         mbIsSearching      = false;
		private bool         mbIsSearchCanceled = false;
		private SearchResultCollection      mSearchResults     = null;
		private Collection<ISearchable> mSearchableContents;


		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEvent += value;
			}
			remove
			{
				PropertyChangedEvent -= value;
			}
		}


		public SearchWorker()
			: base()
		{
			SearchableContents = new Collection<ISearchable>();
			SearchResults      = new SearchResultCollection();
		}


		public Collection<ISearchable> SearchableContents
		{
			get { return this.mSearchableContents; }
			internal set { this.mSearchableContents = value; }
		}


		public string SearchText
		{
			get { return this.msSearchText; }
			set                           { this.msSearchText = value; }
		}


		public SearchResultCollection SearchResults
		{
			get { return this.mSearchResults; }
			set { this.mSearchResults = value; }
		}


		public bool IsSearching
		{
			get { return this.mbIsSearching; }

			private set
			{
				// Equal values return early, so listeners see only real changes.
				if (this.mbIsSearching == value)
				{
					return;
				}

				this.mbIsSearching = value;
				NotifyPropertyChanged("IsSearching");
			}
		}


		public void CancelSearch()
		{
			this.IsSearchCanceled = true;
		}


		public bool IsSearchCanceled
		{
			get { return this.mbIsSearchCanceled; }

			internal set
			{ this.mbIsSearchCanceled = value; }
		}


		void ISearchResults.Add(Autodesk.Internal.Windows.SearchResult result)
		{
			// Results can be added only while a collection is assigned; setting SearchResults to
			// null makes Add throw.
			if (this.SearchResults == null)
			{
				throw new InvalidOperationException(
				    "Cannot add search result when search is not in progress.");
			}

			this.SearchResults.Add(result);
		}


		protected internal void NotifyPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChangedEvent;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}


		public void Search()
		{
			// With no sources, the method returns at once, and earlier results and flags stay as
			// they were.
			if (this.SearchableContents.Count < 1)
			{
				return ;
			}

			this.IsSearchCanceled = false;
			this.IsSearching = true;
			try
			{
			this.SearchResults.Clear();

			foreach (ISearchable searchableContent in this.SearchableContents)
			{
				searchableContent.Search(this.SearchText, this);
				if (this.IsSearchCanceled)
				{
					break;
				}
			}
			}
			finally
			{
			// Reset in finally so IsSearching returns to false even if a source throws.
			this.IsSearching = false;
			}
		}
	}
}
