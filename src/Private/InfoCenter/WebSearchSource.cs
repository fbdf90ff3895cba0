/*
 * Runs online searches asynchronously and turns each service response into result items in the
 * shared results collection. The constructor starts a background thread that finds the service
 * URL, from the connector or else from a registry-backed config, and sets the status. ExecuteQuery
 * then either returns a single status message item, or clears the results, starts an asynchronous
 * request and returns the collection while it is still empty. When a request completes,
 * SearchRequestCompleted checks that it is still the latest one, fills the collection through
 * ParseSearchResponse and raises the new-item event. The status, the results, the in-progress flag
 * and the cached async handle are shared across threads, and most access to them goes through a
 * lock on one string literal.
 */
using System;
using System.Threading;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;
using Autodesk.Private.WebSearchService;


namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Implements SearchSource for the WebSearchService.
    /// This class wraps the SearchService class and converts the
    /// response received from the WebSearchService in to ResultItems 
    /// and adds the result to the Results collection.
    /// </summary>
    internal class WebSearchSource : SourceBase, IDisposable
    {
        /// <summary>
        /// The service's numeric content code is cast straight to this enum, and the members take
        /// the implicit values 0 to 4 in declaration order, so a contentCode of 3 becomes Blogs.
        /// </summary>
        [Flags]
        enum ContentTypes: int
        {
            ProductSupportSolutions,
            Forums,
            DataDownloads,
            Blogs,
            Learning
        }

        /// <summary>
        /// The status starts as Unknown until the init thread finishes, then becomes Disabled,
        /// Active or Error; ExecuteQuery sends requests only while it is Active.
        /// </summary>
        [Flags]
        enum SearchServiceStatus: int
        {         
            Disabled = 0,
            Unknown = 1, 
            Active  = 2,
            Error   = 4,
        }
    
        /// <summary>
        /// Registry path and value name read for a fallback URL when the connector's URL is empty
        /// or not well-formed.
        /// </summary>
        private const string kSearchServiceUrlRoot = @"InfoCenter\CommCenter";    
        private const string kSearchServiceUrlKey = @"SearchServiceUrl";
        /// <summary>
        /// AssignCustomIcon appends this to, or uses it in place of, the icon name for subscription
        /// content.
        /// </summary>
        private const string kPremiumContentIcon = "Premium";

        /// <summary>
        /// Number of results requested from the service on each request.
        /// </summary>
        private static readonly int kMaxNoOfResults=40;
        private SearchServiceStatus mStatus = SearchServiceStatus.Unknown;
        
        private SearchService mSearchService;
        private ICommunicationCenterConnector mCommCtrConn;
        private bool mSearchInProgress;
        /// <summary>
        /// Set only after the service object is created; ExecuteQuery treats a non-null value as
        /// proof that init succeeded, so an Error status can be retried.
        /// </summary>
        private AsyncCallback mSearchRequestCallback;
        /// <summary>
        /// Async handle of the most recent request; completions with any other handle are ignored
        /// as stale.
        /// </summary>
        private IAsyncResult mCachedResult;
        private bool mSearchAllLanguages;

        private string mCacheUpiValueXml = string.Empty;
       
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commCtrConn">Comm Ctr connector object</param>
        /// <param name="searchAllLanguages">Search all regions</param>
        public WebSearchSource(ref ICommunicationCenterConnector commCtrConn, bool searchAllLanguages)
        {
            mCommCtrConn = commCtrConn;
            mSearchAllLanguages = searchAllLanguages;
            // Created before the init thread starts, so mResults and its Group are usable by
            // ExecuteQuery and HandleStatus while init is still running.
            mResults = new ResultItemCollection(LocalResources.GetString("STR_JALRANIX_ONLINE"), string.Empty, 5);
            
            // Setup reads configuration and may fail slowly, so it runs on its own thread; until
            // it finishes, mStatus stays Unknown and queries return the unknown-error item.
            Thread wssInitThread = new Thread(new ThreadStart(InitSearchService));
            wssInitThread.Start();
        }

        /// <summary>
        /// Initialize a new instance of an associated service.
        /// </summary>
        private void InitSearchService()
        {
            PaletteMgr.SetThreadCulture();

            string url = string.Empty;
            try
            {
                // Only the exact value "1" disables online search; any other value is ignored.
                if(System.Environment.GetEnvironmentVariable("IC_DISABLE_ONLINESEARCH")=="1")
                {
                    mStatus = SearchServiceStatus.Disabled;
                    InfoLog.AppendMessage("SearchService disabled via Environment variable IC_DISABLE_ONLINESEARCH.");
                    return;
                }
                
                url = mCommCtrConn.SearchServiceUrl;
                // Relative URIs also pass this check, so only empty or malformed strings fall back
                // to the registry.
                if(string.IsNullOrEmpty(url) || (!Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute)))
                {
                    InfoLog.AppendMessage("ICommunicationCenterConnector.SearchServiceUrl  does not contain valid URL.\n Attempting to load from registry");
                    
                    string rootKey = mCommCtrConn.ProductRootKey;
                    Autodesk.Private.InfoCenter.ConfigManager mgr = new Autodesk.Private.InfoCenter.ConfigManager(rootKey, false);
                    // Without a product root key the status becomes Error with no callback set, so
                    // every later query reports the online error item.
                    if((rootKey == null)||(mgr == null))
                    {
                        mStatus = SearchServiceStatus.Error;
                        InfoLog.AppendMessage("Unable to Init registry for WebSearchService");
                        return;
                    }
                    
                    // A missing value or a non-string gives a null URL; IsWellFormedUriString
                    // returns false for null, so nothing below runs and the status stays Unknown.
                    url = mgr.ReadProperty(kSearchServiceUrlRoot, kSearchServiceUrlKey, null) as string;
                }

                // A URL that is still malformed sets nothing, leaving mStatus at Unknown, which
                // HandleStatus reports as an unknown error.
                if (Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
                {
                    mSearchService = new SearchService(url);
                    // The callback and the Active status are published together under the lock, so
                    // ExecuteQuery never sees Active without a callback to pass.
                    lock("WEBSEARCHSOURCE")
                    {
                        if (mSearchService != null)
                        {
                            mSearchRequestCallback = new AsyncCallback(SearchRequestCompleted);
                            mStatus = SearchServiceStatus.Active;
                        }
                        else
                        {
                            mStatus = SearchServiceStatus.Error;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including one from the SearchService constructor, leaves Error
                // with no callback set, so ExecuteQuery will not retry it.
                mStatus = SearchServiceStatus.Error;
                InfoLog.AppendMessage("Unable to Init SearchService.");
                InfoLog.AppendMessage("Check SearchServiceUrl: " + url);  
                InfoLog.AppendMessage(e.InnerException != null ? e.InnerException.Message : e.Message);  
            }
        }

        /// <summary>
        /// Create a request for the service.
        /// </summary>
        private searchContent CreateSearchRequest()
        {
            // Built from the current mQueryString, so it must be called after the query string for
            // this search is set.
            searchContent searchContent = new searchContent();
            request Request = new request();
            
            Request.allLanguages = mSearchAllLanguages;
            Request.noOfResults = kMaxNoOfResults;
            Request.searchText = mQueryString;
            
            string subAwareClientInfo = mCommCtrConn.SubAwareClientInfo;
			// Subscription details are attached only when the client info is non-empty and not
			// exactly "DISABLED"; String.Compare here is case-sensitive.
			if (!String.IsNullOrEmpty(subAwareClientInfo)&& 0!=String.Compare(subAwareClientInfo, "DISABLED"))
			{
				SubAwareSource.ClientInfo clientInfo;
				clientInfo = UpiAndSerialNumHelper.ParseClientInfo(subAwareClientInfo);
								
				Request.serialNumber = clientInfo.serialNum;
				Request.upiXML = UpiAndSerialNumHelper.GetUpiXml(clientInfo.UpiDllPath);				
			}
			
            searchContent.SearchRequest = Request;
            
            return searchContent;
        }

        /// <summary>
        /// Executes the specified query on the Web search service.
        /// WARNING: Async call, so the caller need to wait for the 
        ///         resultavailable event
        /// </summary>
        public override ResultItemCollection ExecuteQuery()
        {
            // Clearing first means callers never see results from an earlier query, even if this
            // query ends in a status message.
            lock("WEBSEARCHSOURCE")
            {
                mResults.Clear();
            }
        
            lock("WEBSEARCHSOURCE")
            {
                // A failed request leaves Error behind; a service that was set up tries again.
                if(mStatus == SearchServiceStatus.Error && mSearchRequestCallback != null)
                {
                    mStatus = SearchServiceStatus.Active;
                }
                // Disabled, Unknown, or an Error left by a failed init end here with a single
                // message item instead of a request.
                if(mStatus != SearchServiceStatus.Active)
                {
                    return HandleStatus();
                }    
            }
            
            try
            {
                lock("WEBSEARCHSOURCE")
                {
                mResults.Clear();
                // A new query cancels the outstanding call; if that call still completes, its
                // handle no longer matches mCachedResult and the completion is ignored.
                if (mSearchInProgress && (mCachedResult != null))
                {
                    mSearchService.CancelAsync(mSearchService);
                }
                
                searchContent searchContent = CreateSearchRequest();
                // The handle is stored under the same lock that SearchRequestCompleted takes,
                // which is what lets it recognise the latest request.
                mCachedResult = mSearchService.BeginsearchContent(searchContent, mSearchRequestCallback, mSearchService);
                mSearchInProgress = true;
                }
            
                // Returned empty; the results arrive later through the new-item event once the
                // request completes.
                return mResults;
            }
            catch (System.Exception e)
            {
                InfoLog.AppendMessage("Error executing Online Search request");
                InfoLog.AppendMessage(e.Message);
                // Because the callback exists, the next ExecuteQuery resets this Error to Active
                // and tries again.
                mStatus = SearchServiceStatus.Error;                
                
                return HandleStatus();
            }
        }

        /// <summary>
        /// Called when a search service request is completed.
        /// </summary>
        private void SearchRequestCompleted(IAsyncResult result)
        {
            try
            {
                PaletteMgr.SetThreadCulture();
                searchContentResponse searchContentResponse;
                // Ending the call runs outside the lock; if it throws, for example for a cancelled
                // call, the catch sets Error, which the next query resets because the callback is
                // set.
                searchContentResponse = mSearchService.EndsearchContent(result);
                ResultItem firstItem;
                lock("WEBSEARCHSOURCE")
                {
                // Completions of superseded requests return here without touching the results.
                if (result != mCachedResult)
                {
                    return;
                }
                mSearchInProgress = false;
                mResults.Clear();
                
                ParseSearchResponse(searchContentResponse.SearchResponse);
                // The first item is read while still holding the lock, so a concurrent Clear from
                // ExecuteQuery cannot change which item is reported.
                firstItem = mResults[0];
                }
                                
                // The event is raised after the lock is released, so handlers run without holding
                // it.
                OnNewItem(new NewItemEventArgs(firstItem));
            }
            catch (System.Exception e)
            {
                InfoLog.AppendMessage("Error completing Online Search request");
                InfoLog.AppendMessage(e.Message);
                mStatus = SearchServiceStatus.Error;
            }
        }
         
        /// <summary>
        /// Parse a response from the Service.
        /// Extract ResultItems and add them to the results collection.
        /// </summary>
        /// <param name="scResponse">Handle to the IAR response object</param>
        private void ParseSearchResponse(response scResponse)
        {
            // A service error adds its message item but does not stop parsing; the results branch
            // below still runs.
            if (scResponse.error != null)
            {
                ParseErrorResponse(scResponse.error);
            }
                        
            // A null or empty result array is treated the same way.
            if (scResponse.searchResults == null || scResponse.searchResults.Length == 0)
            {
                AddZeroResultsMsg();
            }
            else
            {
                foreach (searchResult RawResultItem in scResponse.searchResults)
                {
                    // Each entry is built in its own try, so one bad entry is logged and skipped
                    // while the others are still added.
                    try
                    {
                        ResultItem contentResultItem = new ResultItem();
                        contentResultItem.Category = RawResultItem.contentType;
                        // The timestamp is set only when the service marks the date as present.
                        if (RawResultItem.publishedDateSpecified)
                        {
                            contentResultItem.Timestamp = RawResultItem.publishedDate;
                        }
                        contentResultItem.Title = HtmlTranslator.TranslateText(RawResultItem.resultTitle);
                        // Relative or malformed URLs leave Uri unset, but the item is still added.
                        if (Uri.IsWellFormedUriString(RawResultItem.url, UriKind.Absolute))
                        {
                            contentResultItem.Uri = new Uri(RawResultItem.url);
                        }
                        contentResultItem.Keyword = mQueryString;
                        contentResultItem.Type = ResultType.WebUrl;
                        contentResultItem.TooltipText = HtmlTranslator.TranslateText(RawResultItem.resultText);
                        contentResultItem.Group = mResults.Group;
                        // For example, contentCode 1 without subscription content gives the icon
                        // "Forums".
                        contentResultItem.CustomIconName = AssignCustomIcon((ContentTypes)RawResultItem.contentCode, RawResultItem.subscriptionContent);

                        mResults.Add(contentResultItem);
                    }
                    catch (System.Exception e)
                    {
                        InfoLog.AppendMessage("Error Creating ResultItem from WebSearchService response");
                        InfoLog.AppendMessage(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Assign custom icon.
        /// </summary>
        /// <param name="type">MIT (Main Content Type) of the content</param>
        private string AssignCustomIcon(ContentTypes type, bool isPremiumContent)
        {
            // A code outside 0 to 4 matches no case and keeps an empty name, unless the premium
            // branch below replaces it.
            string customIconName = string.Empty;

            switch(type)
            {
                case ContentTypes.ProductSupportSolutions:
                    customIconName = "ProductSupportSolutions";
                    break;
                case ContentTypes.Blogs:
                    customIconName = "Blogs";
                    break;
                case ContentTypes.DataDownloads:
                    customIconName = "DataDownloads";
                    break;
                case ContentTypes.Learning:
                    customIconName = "Learning";
                    break;
                case ContentTypes.Forums:
                    customIconName = "Forums";
                    break;
            }

            //
            //As of Jan-2007, Online service doesn't seperate Premium Content type from the main content types and 
            // it flags it as subscriptionContent.  
            //
            if (isPremiumContent)
            {
                // Support solutions and learning keep their base name plus the suffix, e.g.
                // Learning becomes "LearningPremium"; every other type, unknown codes included,
                // becomes "Premium" alone.
                if (type == ContentTypes.ProductSupportSolutions || type == ContentTypes.Learning)
                {
                    // For Knowledge Base links
                    customIconName = customIconName + kPremiumContentIcon; 
                }
                else
                {
                    // For Web links
                    customIconName = kPremiumContentIcon;
                }
            }

            return customIconName;
        }

        /// <summary>
        /// Parse the response in case of a search error by the WebSearchService.
        /// </summary>
        /// <param name="error">Error code sent by the service</param>
        private void ParseErrorResponse(searchError error)
        {
            ResultItem errorItem = new ResultItem();
            errorItem.Type = ResultType.Error;
            errorItem.Group = mResults.Group;
            
            // Only codes 101 and 103 set a title; any other code leaves it empty and nothing is
            // added.
            switch(error.errorCode)
            {
                case 101: //UPI not found or ID hub unavailable
                    errorItem.Title = LocalResources.GetString("STR_JALRANIX_ONLINE_UNAVAILABLE");
                    break;
                case 103: //unknown error
                    errorItem.Title = LocalResources.GetString("STR_COMMCNTR_ERR_UNK");
                    break;
            }
            
            if(!string.IsNullOrEmpty(errorItem.Title))
            {
                // A recognised error replaces anything already in the collection with this single
                // item.
                mResults.Clear();
                mResults.Add(errorItem);    
            }        
        }      
        
        /// <summary>
        /// Handle all error/disabled to the WebSearchService status.
        /// Returns a single result item with an appropriate meesage.
        /// </summary>
        private ResultItemCollection HandleStatus()
        {
            ResultItem errorItem = new ResultItem();
            errorItem.Type = ResultType.Error;
            errorItem.Group = mResults.Group;
            errorItem.Category = string.Empty;

            // Every status other than Disabled and Error, combined flag values included, falls
            // through to the generic unknown-error message.
            switch(mStatus)
            {
                case SearchServiceStatus.Disabled:
                    errorItem.Title = LocalResources.GetString("STR_JALRANIX_ONLINE_DISABLED");
                    break;
                case SearchServiceStatus.Error:
                    errorItem.Title = LocalResources.GetString("STR_JALRANIX_ONLINE_ERROR");
                    break;
                case SearchServiceStatus.Unknown:
                case SearchServiceStatus.Unknown | SearchServiceStatus.Active:
                default:
                    errorItem.Title = LocalResources.GetString("STR_COMMCNTR_ERR_UNK");
                    break;
            }
            
            // The shared collection is emptied, holds only this message item, and is itself
            // returned to the caller.
            mResults.Clear();
            mResults.Add(errorItem);
                        
            return mResults;    
        }
    
    
        #region IDisposable Members
        /// <summary>
        /// SuppressFinalize skips finalization for this object once Dispose has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                // Cleanup runs only when disposing is true; with false, nothing is released.
                if(disposing)
                {
                    // Any pending request is cancelled before the service is disposed; exceptions
                    // during cleanup are logged rather than thrown from Dispose.
                    if (mSearchService != null)
                    {
                        if (mSearchInProgress)
                        {   
                            mSearchService.CancelAsync(mSearchService);
                        }
                        mSearchService.CancelAsync(mSearchService);
                        mSearchService.Dispose();
                    }                
                }
            }
            catch(System.Exception inner)
            {
                InfoLog.AppendMessage(inner.ToString());
            }
        }
        #endregion
    }
}
