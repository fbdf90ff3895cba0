/*
 * Holds a query string and the result collection it produced, as a base for sources that override
 * ExecuteQuery and PollNow. Results stays null until a derived class assigns mResults, and
 * ResetSource returns the source to that state. AddZeroResultsMsg turns an empty, non-null
 * collection into one holding a single placeholder entry. OnNewItem raises NewItemEvent to
 * subscribers.
 */
using System;
using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    [Autodesk.Windows.PrivateUseOnly]
    public abstract class SourceBase
    {
        protected ResultItemCollection
            mResults;      // The current set of results being held by this source
        protected string
            mQueryString;  // XML document containing the query that this source is executing
        protected string
            mRegistryRoot; // The root key in the registry where configuration settings for the source
        // are stored (note that the registry key for each source will differ).

        public SourceBase()
        {
            mResults = null;
        }

        public SourceBase(string query)
        {
            mQueryString = query;
        }

        public ResultItemCollection Results
        {
            get
            {
                return mResults;
            }
        }

        public string QueryString
        {
            get
            {
                return mQueryString;
            }

            set
            {
                mQueryString = value;
            }
        }

        /// <summary>
        /// The base version runs nothing and returns whatever collection is held, which may be
        /// null.
        /// </summary>
        public virtual ResultItemCollection ExecuteQuery()
        {
            return mResults;
        }

        public void ResetSource()
        {
            mResults = null;
            mQueryString = null;
        }

        public virtual void PollNow() { }

        public virtual void AddZeroResultsMsg()
        {
            // A null collection or one that already has items is left unchanged, so repeated calls
            // add at most one placeholder.
            if (null == mResults || mResults.Count > 0)
                return;
            var item = new ResultItem();
            if (this is Autodesk.Private.InfoCenter.FavoritesSource)
            {
                item.Title = Autodesk.InfoCenter.LocalResources.GetString("STR_NO_FAVOR_MSG");
                item.Group = Autodesk.InfoCenter.LocalResources.GetString("STR_NO_FAVOR");
                item.Category = string.Empty;
                item.CustomIconName = "IC_favorites_inactive";
            }
            else
            {
                item.Title = Autodesk.InfoCenter.LocalResources.GetString("STR_NO_RESULTS"); ;
                item.Group = mResults.Group;
                item.Category = mResults.Category;
            }
            // The placeholder has no Uri and is typed Error.
            item.Uri = null;
            item.Type = ResultType.Error;
            mResults.Add(item);
        }
        
        // Source event args
        public event EventHandler<NewItemEventArgs> NewItemEvent;
        protected virtual void OnNewItem(NewItemEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches between them.
            EventHandler<NewItemEventArgs> handler = this.NewItemEvent;
            if (handler != null)
                handler(this, e);
        }
    }
}
