/*
 * Builds a search URL from a template by filling in its site and search-term placeholders, fetches
 * that URL through the feed reading it inherits from RssSource, and turns the entries into results
 * grouped under the web results label with the site title as category. With no template
 * ExecuteQuery returns null, and if the URL cannot be built one error item is added instead.
 */
using System;
using System.Text;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Extension of RssSource which uses the OpenSearch specification for querying web sites.
    /// see: http://opensearch.a9.com/spec/1.1/querysyntax/core/
    /// </summary>
    internal class OpenSearchSource: RssSource
    {
        /// <summary>
        /// Appended to the query text when the template has no site placeholder.
        /// </summary>
        private static string STR_OPENSEARCH_SITE = " site:";
        /// <summary>
        /// Placeholder in the template that takes the site to search.
        /// </summary>
        private static string STR_OPENSEARCH_SEARCHSITE = "{searchSite}";
        private static string STR_OPENSEARCH_SEARCHTERMS = "{searchTerms}";

        private string mTemplateUrl;
        private string mSiteToSearch;
        private string mSiteTitle;

       
        /// <summary>
        /// This constructor leaves mTemplateUrl null, so ExecuteQuery returns null for any instance
        /// built through it.
        /// </summary>
        public OpenSearchSource( string query )
            : base(LocalResources.GetString("STR_WEB_RESULTS"), query)
        {
     
        }

        public OpenSearchSource(string query, string templateUrl,string siteToSearch, string siteTitle)
            : base(LocalResources.GetString("STR_WEB_RESULTS"), query)
        {
            mTemplateUrl = templateUrl;
            mSiteToSearch = siteToSearch;
            mSiteTitle = siteTitle;
        }

        /// <summary>
        /// Polls for results
        /// </summary>
        /// <returns>Rss Results</returns>
        public override ResultItemCollection ExecuteQuery()
        {
            if (mTemplateUrl != null)
            {
                // BuildQueryUrl returns null on any exception, and that null is turned into a
                // search-error item below.
                Uri url = BuildQueryUrl();
                if (url == null)
                {
                    ResultItem ri = new ResultItem();
                    ri.Title = LocalResources.GetString("STR_WEB_SEARCH_ERROR");
                    ri.Type = ResultType.Error;
                    ri.Uri = null;

                    mResults.Add(ri);
                }
                else
                {
                    // Passing false asks Retrieve for the entries as well as the channel header.
                    RssFeed feed = Retrieve(url.AbsoluteUri, false);

                    ConvertToResultItems(feed, LocalResources.GetString("STR_WEB_RESULTS"));
                    mResults.Group = LocalResources.GetString("STR_WEB_RESULTS");
                    mResults.Category = mSiteTitle;
                }

                AddZeroResultsMsg();
                return mResults;
            }

            return null;
        }

        private Uri BuildQueryUrl()
        {
            try
            {
                string url = mTemplateUrl;
                if (url.Contains(STR_OPENSEARCH_SEARCHSITE))
                {
                    url = url.Replace(STR_OPENSEARCH_SEARCHSITE, mSiteToSearch);
                }
                else // Assume that searchSite is part of the query string
                {
                    // Example: query "fillet" and site "example.com" become "fillet
                    // site:example.com", and that combined text is then escaped into the
                    // search-terms placeholder.
                    mQueryString = mQueryString + STR_OPENSEARCH_SITE + mSiteToSearch;
                }

                // Escaping keeps spaces and reserved characters in the query from breaking the
                // URL, so a space becomes %20.
                url = url.Replace(STR_OPENSEARCH_SEARCHTERMS, Uri.EscapeDataString(mQueryString));
                return new Uri(url);
            }
            catch
            {
                return null;
            }
        }
    }
}
