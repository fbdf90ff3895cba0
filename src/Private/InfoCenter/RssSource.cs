/*
 * Reads an RSS 2.0, RDF or Atom feed from the URL or file path held in the query string, parses
 * the channel header and entries into the RssFeed and RssItem structs, then turns them into
 * ResultItems in the inherited mResults collection. Load and parse failures are logged and become
 * a feed holding one error item, built by HandleError, which also makes IsAvailable false until
 * the next fetch. PollNow reruns the query and raises a new-item event for each result dated after
 * the previous fetch time. The RDF and Atom flags are set while parsing and stay set for later
 * fetches on the same instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;


namespace Autodesk.Private.InfoCenter
{
    #region RssSource --------------------------------------------------------------------

    internal class RssSource : SourceBase
    {
        #region Fields

        /// <summary>
        /// Used as the Category of every result, as the title of an error feed and as Name.
        /// </summary>
        private string      mCategory   = "";
        /// <summary>
        /// Set when the document root is rdf:RDF, whose items are read from the root as well as
        /// from the channel.
        /// </summary>
        private bool        mRdfMode;
        /// <summary>
        /// Set for an Atom root; it makes the root act as the channel and links be read from their
        /// href attribute.
        /// </summary>
        private bool        mAtomFeed;
        /// <summary>
        /// ExecuteQuery falls back to the localized feeds group while this is null or empty.
        /// </summary>
        private string      mGroup;
        /// <summary>
        /// Results whose date is later than this are flagged IsNew.
        /// </summary>
        private DateTime    mLastUpdateTime;
        /// <summary>
        /// Set to true at the start of every Retrieve and to false by HandleError, so it reflects
        /// only the latest fetch.
        /// </summary>
        private bool        mIsLastSucess = true;
        #endregion // Fields

        #region Structures

        /// <summary>
        /// IsError marks that Items holds only the single message item from HandleError.
        /// </summary>
        protected struct RssFeed
        {
            public string       Title;
            public string       Description;
            public Uri          Uri;
            public string       Language;
            public DateTime     PubDate;
            public Collection<RssItem> Items;
            public bool         IsError;
        }

        protected struct RssItem
        {
            public string   Title;
            public string   Description;
            public Uri      Uri;
            public DateTime PubDate;
        }
        #endregion  // Structures

        #region Constructors

        /// <summary>
        /// Constructor for RssSource class.
        /// </summary>
        /// <param name="category">The category of the feed</param>
        /// <param name="query">Query String</param>
        public RssSource(string category, string query) :
            base(query)
        {
            // Starting from construction time means the first fetch flags only entries dated after
            // the source was created.
            mLastUpdateTime = DateTime.Now;
            mCategory = category;
            mGroup = string.Empty;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Validates whether the url is an RSS Feed or not
        /// </summary>
        /// <param name="title">The title of the feed</param>
        /// <param name="description">The description of the feed</param>
        /// <returns>True or False</returns>
        public bool ValidateFeed(out string title, out string description)
        {
            title = null;
            description = null;
            
            try
            {
                // The query must be an absolute URI; anything else throws and is logged below,
                // giving false.
                Uri uri = new Uri(mQueryString);
                if (uri != null)
                {
                    // true limits Retrieve to the channel header, so no entries are parsed just to
                    // validate.
                    RssFeed feed = Retrieve(uri.AbsoluteUri, true);
                    
                    if (feed.IsError)
                        return false;
                    title = feed.Title;
                    description = feed.Description;
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Polls for results
        /// </summary>
        /// <returns>Rss Results</returns>
        public override ResultItemCollection ExecuteQuery()
        {
            try
            {
                Uri url = null;

                // A null or empty query skips URI parsing and takes the error-item path.
                if(mQueryString != null && mQueryString != "")
                    url = new Uri(mQueryString);

                if (url == null)
                {
                    ResultItem ri   = new ResultItem();
                    ri.Title        = LocalResources.GetString("STR_CANNOT_CONNECT_FEED");
                    ri.Type         = ResultType.Error;
                    ri.Uri          = null;
                    
                    // Before the first successful conversion mResults may still be null, and then
                    // the error item is not stored.
                    if (mResults != null)
                        mResults.Add(ri);
                }
                else
                {
                    RssFeed feed = Retrieve(url.AbsoluteUri, false);

                    string group = LocalResources.GetString("STR_RSS_FEEDS");
                    if(mGroup != null && mGroup != "")
                        group = mGroup;

                    ConvertToResultItems(feed, group);
                    // Updated only after conversion, so IsNew compares entry dates with the
                    // previous fetch: last fetch 10:00 and an entry dated 10:05 gives IsNew true,
                    // while the next fetch at 10:10 clears it.
                    mLastUpdateTime = DateTime.Now;
                }
                
                AddZeroResultsMsg();
                return mResults;
            }
            catch (UriFormatException)
            {
                // A malformed query URI gives null rather than a collection.
                return null;
            }
        }

        public override void PollNow()
        {
            // The returned collection is ignored; the loop reads mResults, which ExecuteQuery has
            // just filled.
            ExecuteQuery();
            
            if (mResults != null)
            {
                foreach (ResultItem ri in mResults)
                {
                    if (ri != null && ri.IsNew)
                        OnNewItem(new NewItemEventArgs(ri));
                }
            }
        }

        /// <summary>
        /// Retrieves the Rss Feeds
        /// </summary>
        /// <param name="Url">The argument</param>
        /// <returns>An Rss Feed</returns>
        protected RssFeed Retrieve(string Url, bool onlyHeader)
        {
            RssFeed feed = new RssFeed();
            feed.Items = new Collection<RssItem>();
            mIsLastSucess = true;

            // With a null XmlResolver, external DTDs and entities in the feed are not fetched.
            XmlTextReader reader = new XmlTextReader(Url);
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
           
            try
            {
                try
                {
                    Uri res = new Uri(Url);
                    // File URIs are checked for existence first; any %20 left in the local path is
                    // turned back into a space before the check.
                    if (res.IsFile && !File.Exists(res.LocalPath.ToString().Replace("%20", " ")))
                    {
                        HandleError("STR_CANNOT_CONNECT_FEED", ref feed);
                        return feed;
                    }
                    else
                        doc.Load(reader);
                }
                catch (Exception e)
                {
                    // Any load failure, network or malformed XML alike, is logged and reported as
                    // the cannot-connect message rather than thrown.
                    InfoLog.AppendMessage(e.ToString());
                    if (e.Message != null)
                    {
                        HandleError("STR_CANNOT_CONNECT_FEED", ref feed);
                        return feed;
                    }

                    return feed;
                }

                XmlNode rootNode = null;

                // rss and feed roots end the search at once, but rdf:RDF does not, so a later rss
                // or feed node among the document's children would replace it.
                foreach (XmlNode node in doc.ChildNodes)
                {
                    if ((node.Name == "rss") && (node.ChildNodes.Count > 0))
                    {
                        rootNode = node;
                        break;
                    }
                    else if ((node.Name == "rdf:RDF") && (node.ChildNodes.Count > 0))
                    {
                        mRdfMode = true;
                        rootNode = node;
                    }
                    else if ((node.Name == "feed") && (node.ChildNodes.Count > 0))
                    {
                        // atom feeds.
                        rootNode = node;
                        mAtomFeed = true;
                        break;
                    }
                }

                if (rootNode == null)
                {
                    HandleError("STR_CANNOT_CONNECT_FEED", ref feed);
                    return feed;
                }

                XmlNode channelNode = null;

                if (!mAtomFeed)
                {
                    // If several non-empty channel elements exist, the last one is used.
                    foreach (XmlNode node in rootNode.ChildNodes)
                    {
                        if ((node.Name == "channel") && (node.ChildNodes.Count > 0))
                            channelNode = node;
                    }
                }
                else
                {
                    // Atom entries and header elements sit directly under the feed element, which
                    // therefore serves as the channel.
                    channelNode = rootNode;
                }

                if (channelNode == null)
                {
                    HandleError("STR_RSS_OTHER_ERROR", ref feed);
                    return feed;
                }

                foreach (XmlNode node in channelNode.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "title":
                            feed.Title = node.InnerText;
                            break;
                        case "description":
                            feed.Description = node.InnerText;
                            break;
                        case "link":
                            // RSS links come from element text and empty ones are skipped; Atom
                            // links always take the href attribute.
                            if (mAtomFeed || (node.InnerText != "" && node.InnerText != null))
                            {
                                if (!mAtomFeed)
                                {
                                    feed.Uri = new Uri(node.InnerText);
                                    break;
                                }
                                else
                                {
                                    feed.Uri = new Uri(node.Attributes["href"].InnerText);
                                    break;
                                }
                            }
                            break;
                        case "language":
                            feed.Language = node.InnerText;
                            break;
                        // TryParse leaves PubDate at DateTime.MinValue when the text is not a date
                        // it can read.
                        case "pubDate":
                            DateTime.TryParse(node.InnerText, out feed.PubDate);
                            break;
                        case "modified":
                        case "updated":
                            DateTime.TryParse(node.InnerText, out feed.PubDate);
                            break;
                        case "entry":
                        case "item":
                            // Entries are collected only for a full fetch; a header-only fetch
                            // returns Title, Description, Uri, Language and PubDate.
                            if (!onlyHeader)
                            {
                                feed.Items.Add(GetRssItem(node));
                            }
                            break;
                    }
                }

                // RDF places its items beside the channel under the root, so they are gathered
                // here after the channel loop.
                if (mRdfMode && !onlyHeader)
                {
                    foreach (XmlNode node in rootNode)
                    {
                        if (node.Name == "item")
                        {
                            feed.Items.Add(GetRssItem(node));
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // XML errors raised after the load are logged and mapped to the other-error
                // message; other exception types leave this method.
                InfoLog.AppendMessage(e.ToString());
                if (e.Message != null)
                {
                    HandleError("STR_RSS_OTHER_ERROR", ref feed);
                    return feed;
                }
                return feed;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the reader is always closed.
                reader.Close();
            }

            return feed;
        }

        /// <summary>
        /// Converts the xmlNode to an RSS feed item
        /// </summary>
        /// <param name="itemNode">The xmlnode</param>
        /// <returns>An Rss Item</returns>
        protected RssItem GetRssItem(XmlNode itemNode)
        {
            // Unrecognized child elements are ignored, so missing fields keep their defaults: null
            // text and URI, DateTime.MinValue date.
            RssItem item = new RssItem();

            foreach (XmlNode node in itemNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "title":
                        item.Title = node.InnerText;
                        break;
                    case "summary":
                    case "description":
                        item.Description = node.InnerText;
                        break;
                    case "link":
                        // For Atom, a link with no rel or with rel "alternate" sets the URI; links
                        // with other rel values are skipped, and the last qualifying link wins.
                        if (mAtomFeed)
                        {
                            XmlNode n = node.Attributes.GetNamedItem("rel");
                            if (n == null)
                                item.Uri = new Uri(node.Attributes["href"].InnerText);
                            else if (n.InnerText == "alternate")
                                item.Uri = new Uri(node.Attributes["href"].InnerText);
                        }
                        else
                            item.Uri = new Uri(node.InnerText);
                        break;
                    case "updated":
                    case "modified":
                    case "pubDate":
                        // An unreadable date stays DateTime.MinValue, which is never later than
                        // mLastUpdateTime, so such items are never flagged new.
                        DateTime.TryParse(node.InnerText, out item.PubDate);
                        break;
                }
            }

            return item;
        }

        /// <summary>
        /// Converts the Rss feed into ResultItems
        /// </summary>
        /// <param name="feed">The rss feed</param>
        protected void ConvertToResultItems(RssFeed feed, string group)
        {
            // A reused collection is cleared and relabelled, so each fetch replaces rather than
            // appends to the previous results.
            if (mResults == null)
                mResults = new ResultItemCollection(group, feed.Title);
            else
            {
                mResults.Clear();
                mResults.Category = feed.Title;
                mResults.Group = group;
            }

            foreach (RssItem item in feed.Items)
            {
                ResultItem result = new ResultItem();
                result.Title = item.Title;
                result.Timestamp = item.PubDate;
                // Tooltip order: translated description, else the link text, else left unset.
                if (!string.IsNullOrEmpty(item.Description))
                {
                    result.TooltipText = HtmlTranslator.TranslateText(item.Description);
                }
                else if (item.Uri != null)
                {
                    result.TooltipText = item.Uri.ToString();
                }
                // Items of an error feed become Error results, which is how the message from
                // HandleError reaches the panel.
                if (feed.IsError)
                {
                    result.Type = ResultType.Error;
                }
                else
                {
                    result.Type = ResultType.WebUrl;
                }
                result.Uri = item.Uri;
                result.IsNew = (mLastUpdateTime < item.PubDate);
                result.Category = mCategory;
                result.Group = group;

                mResults.Add(result);
            }
        }

        /// <summary>
        /// Replaces the feed content with one message item titled with the no-connection text when
        /// offline, otherwise with the localized text for the given key, and marks the feed and
        /// source as failed.
        /// </summary>
        protected void HandleError(string error, ref RssFeed feed)
        {
            feed.Title = mCategory;
            
            RssItem item = new RssItem();
            if (!NetworkConnection.IsConnectedToInternet)
            {
                item.Title = LocalResources.GetString("STR_NO_CONNECTION_FOUND");
            }
            else
            {
                item.Title = LocalResources.GetString(error);
            }
            // DateTime.Today is midnight, earlier than the construction-time mLastUpdateTime on
            // any later day or hour, so the error item is normally not flagged new.
            item.PubDate = DateTime.Today;
            item.Uri = null;
            
            feed.Items.Add(item);
            feed.IsError = true;
            mIsLastSucess  = false;
        }
        #endregion

        #region Accessors

        public string Name
        {
            get
            {
                return mCategory;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return mIsLastSucess;
            }
        }
        #endregion
    }

    #endregion // RssSource

}
