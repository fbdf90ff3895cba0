/*
 * Supplies the subscription entries for the information-center palette. Initialize starts a
 * background thread that reads the client-info string and service URL from the
 * communication-center connector. That thread asks the web service for coverage status, fills
 * mResults with benefit links and an optional download link, and then raises StatusReady. Later,
 * ExecuteQuery and PollNow request e-learning courses through the same web service object. The
 * first course of a response that has modules clears mResults and adds the benefit and download
 * items back; each such course then appends one item per module in progress order.
 * Initialization and course requests hold the same lock, so a course request waits until
 * initialization has finished, and item clicks go either to the connector's launch method or to
 * the shell.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

using Autodesk.Private.SubAwareService;
using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;


namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Derives from SourceBase, which supplies the inherited mResults collection and OnNewItem used
    /// throughout. The web service object created during initialization is released through
    /// Dispose.
    /// </summary>
    class SubAwareSource : SourceBase, IDisposable
    {

        /// <summary>
        /// Created only in InitSubAwareSource, and only when a well-formed service URL is found;
        /// otherwise it stays null. Both web calls and Dispose go through this one instance.
        /// </summary>
        webservices               ws;
        /// <summary>
        /// Set once in the constructor. It supplies the client-info string, the service URL and the
        /// product root key, and it is the target that launches the pages for clicked items.
        /// </summary>
        ICommunicationCenterConnector  mCommCtrConn;
        /// <summary>
        /// Written by the init thread and by GetSubAwareStatus. Outside callers read it through
        /// Status, which hides it until mbSubAwareStatusReady is set.
        /// </summary>
        private SubAwareStatus    mSubAwareStatus;
        /// <summary>
        /// A null value or kClientInfoDisabled marks the source as disabled. In that state no
        /// request XML is built and no web call is made, both at init and at query time.
        /// </summary>
        private string            mClientInfoString;
        private DateTime          mLastUpdateTime;
        /// <summary>
        /// Set in the finally block of InitSubAwareSource, so it becomes true after the first init
        /// attempt whether that attempt succeeded or failed.
        /// </summary>
        private bool              mbSubAwareStatusReady;
        /// <summary>
        /// Text appended to the active-coverage title. It is stored by SetExpiryAppends and read
        /// each time AddBenefitsCenterItems rebuilds that item.
        /// </summary>
        private string            mExpiryAppendMsg;
        /// <summary>
        /// Target of the active-coverage item. The item becomes a link only when this is non-null
        /// and mExpiryAppendMsg is non-empty.
        /// </summary>
        private Uri               mExpiryAppendURL;
        /// <summary>
        /// Cleared by ParseCoursesResponse and set by ConvertToResultItems, so only the first course
        /// with modules in a response rebuilds mResults and later ones append to it.
        /// </summary>
        private bool              mbCoursesConverted;

        /// <summary>
        /// Registry location read through ConfigManager when the connector does not supply a
        /// well-formed service URL.
        /// </summary>
        private const string      kSubAwareServiceUrlRoot  = @"InfoCenter\CommCenter";
        private const string      kSubAwareServiceUrlKey   = @"SubAwareServiceUrl";

        /// <summary>
        /// Sentinel value of the client-info string that turns the whole source off.
        /// </summary>
        internal const string     kClientInfoDisabled = @"DISABLED";
        
        // SUBwebservice callback response keys
        private const string      kXmlSubAwareStatusResponse = @"SubAwareStatusResponse";
        /// <summary>
        /// The status response is expected as SubAwareStatusResponse holding a Status element with
        /// a Code child, or a Fault element instead of Status.
        /// </summary>
        private const string      kXmlStatus                 = @"Status";
        private const string      kXmlCode                   = @"Code";
        private const string      kXmlDescription            = @"Description";


        // SUBwebservice getELearningCourses callback request and response keys
        private const string      kXmlSubAwareELearningCoursesRequest = @"SubAwareElearningCoursesRequest";     

        /// <summary>
        /// Request layout written by WriteClientInfo: a root element, then Client-Info holding an
        /// optional user element with an id attribute, a product element with five attributes, and
        /// the UPI XML.
        /// </summary>
        private const string      kXmlSubAwareStatusRequest  = @"SubAwareStatusRequest";
        private const string      kXmlClientInfo             = @"Client-Info";
        private const string      kXmlUser                   = @"user";
        private const string      kXmlUserId                 = @"id";        
        private const string      kXmlProduct                = @"product";
        private const string      kXmlLineCode               = @"lineCode";
        private const string      kXmlVersion                = @"version";
        private const string      kXmlLanguage               = @"language";
        private const string      kXmlReleaseType            = @"releaseType";
        private const string      kXmlSerialNumber           = @"serialNum";
       
        // element for UPI response xml
        private const string      kXmlElement                = @"element";
        /// <summary>
        /// Names used to write the fixed upivalue error block when the UPI XML cannot be obtained.
        /// </summary>
        private const string      kXmlUpiValue               = @"upivalue" ;
        private const string      kXmlValue                  = @"value";
        private const string      kXmlErrors                 = @"errors";
        private const string      kXmlError                  = @"error";

        // UPI dll related strings
        private const string      kUpiGetValueFunc           = @"getUPIValue";
        private const string      kUpiConfigFile             = "Upiconfig.xml";
        private const string      kUpiDllName                = "Upi.dll";

        // SUBwebservice getELearningCourses callback response keys
        private const string      kXmlSubAwareElearningCoursesResponse = @"SubAwareElearningCoursesResponse";
        /// <summary>
        /// The course response is read as SubAwareElearningCoursesResponse, then Courses, then
        /// COURSE elements holding NAME, ID, DESC and MODULE children; each MODULE holds NAME, ID,
        /// DESC, PROGRESS and LAST_ACCESS.
        /// </summary>
        private const string      kXmlCourses = @"Courses";
        private const string      kXmlCourse  = @"COURSE";
        private const string      kXmlModule  = @"MODULE";
        private const string      kXmlName    = @"NAME";
        private const string      kXmlId      = @"ID";
        private const string      kXmlDesc    = @"DESC";
        private const string      kXmlProgress = @"PROGRESS";
        private const string      kXmlLastAccess = @"LAST_ACCESS";

        /// <summary>
        /// Child names read from a Fault element by ParseErrorResponse.
        /// </summary>
        private const string      kXmlFault = @"Fault";
        private const string      kXmlFaultCode = @"FaultCode";
        private const string      kXmlFaultString = @"FaultString";
        private const string      kXmlFaultCodeServerSystemError1 = @"Server-System-Error-1";
        private const string      kXmlFaultCodeServerAppError1 = @"Server-App-Error-1";
        private const string      kXmlFaultCodeServerUnderMaint = @"Server-Under-Maint";
        private const string      kXmlFaultCodeClientRequestError1 = @"Client-Request-Error-1";
        private const string      kXmlFaultCodeClientRequestError2 = @"Client-Request-Error-2";
      

        /// <summary>
        /// Fields filled by UpiAndSerialNumHelper.ParseClientInfo from the client-info string.
        /// WriteClientInfo writes them out as request attributes, and UpiDllPath is passed on to
        /// get the UPI XML.
        /// </summary>
        public struct ClientInfo
        {
    	    public string lineCode;
            public string version;
            public string language;
            public string releaseType;
            public string serialNum;
            public string userid;
            public string UpiDllPath;
        }
    	    
    	
        /// <summary>
        /// A course parsed from one COURSE element. Because it is a struct, each ParseCourse call
        /// starts from a fresh value with Modules null.
        /// </summary>
        private struct ELearningCourse
        {
            public string       CourseName;
            public string       Description;
            public string       Id;
            public ArrayList    Modules;
        }

        //users could defer code onto a separate thread 
        //FxCop will throw CA1001 warning and have suggested that we implement IDisposable
        //and close the web service.
        public SubAwareSource(ref ICommunicationCenterConnector commCtrConn)
        {
            // load clientInfo even if the connection is disabled
            // for InfoCtr we only need to show learning resources
            mCommCtrConn = commCtrConn;
            // The string is read once here, and every later disabled check uses this copy rather
            // than asking the connector again.
            mClientInfoString = mCommCtrConn.SubAwareClientInfo;
        }

        /// <summary>
        /// Returns at once; the status lookup and the first item build run on a new thread. Callers
        /// learn that the work is done through StatusReady or by polling Status.
        /// </summary>
        internal void Initialize()
        {
            // set the initial time
            mLastUpdateTime = DateTime.Now;

           // continue on a separate thread
            System.Threading.Thread initThread =
                new System.Threading.Thread(new System.Threading.ThreadStart(InitSubAwareSource));
            initThread.Start();
        }

        private void InitSubAwareSource()
        {
           // Shares the lock with GetELearningCourses, so a course query started meanwhile blocks
           // until the status lookup and the initial items are complete.
           lock ("SUBAWARELOCK")
           {
               try
               {
                   // Runs before any LocalResources lookup on this thread, because a newly created
                   // thread starts with the default culture rather than the starting thread's
                   // culture.
                   Autodesk.Internal.InfoCenter.PaletteMgr.SetThreadCulture();

                   // The connection is disabled on disabled SSO agent
                   if (mClientInfoString != null && mClientInfoString != kClientInfoDisabled)
                   {
                       // The URL comes from the connector first. For example, an empty or
                       // malformed string there leads to the registry read below; a null from the
                       // registry then fails the well-formed check and ends in Disabled.
                       string serviceUrl;
                       // load web service from SSO
                       serviceUrl = mCommCtrConn.SubAwareServiceUrl;

                       // get the service url from Communication Center Connector
                       if (string.IsNullOrEmpty(serviceUrl) || 
                           !Uri.IsWellFormedUriString(serviceUrl, UriKind.RelativeOrAbsolute))
                       {
                           // this should NOT happen
                           InfoLog.AppendMessage("ICommunicationCenterConnector.SubAwareServiceUrl does not contain valid URL.\n Attempting to load from registry");
                           // if it still happens, load from registry as a fallback mechanism
                           string productRootKey = mCommCtrConn.ProductRootKey;
                           
                           ConfigManager cm = new ConfigManager(productRootKey, false);

                           if (productRootKey == null || cm == null)
                           {
                               mSubAwareStatus = SubAwareStatus.Disabled;
                           }
                           // Replaces serviceUrl with the registry value; that value is checked by
                           // the well-formed test that follows.
                           serviceUrl = cm.ReadProperty(kSubAwareServiceUrlRoot, kSubAwareServiceUrlKey, null) as string;
                       }

                       // we have found serviceUrl
                       if (Uri.IsWellFormedUriString(serviceUrl, UriKind.RelativeOrAbsolute))
                       {
                           // initialize the SubAware Service object
                           ws = new webservices(serviceUrl);

                           // get SubAware status from SubAware Web Service
                           this.GetSubAwareStatus();
                           // Benefit and download items are added only for Unknown or Active.
                           // Error, which GetSubAwareStatus sets on any failure, and all other
                           // statuses leave mResults untouched here.
                           if (mSubAwareStatus == SubAwareStatus.Unknown || mSubAwareStatus == SubAwareStatus.Active)
                           {
                               AddBenefitsCenterItems();
                               AddProductDownloadItems();
                           }
                       }
                       else // no service--disable web service
                       {
                           mSubAwareStatus = SubAwareStatus.Disabled;
                       }
                   }
                   else
                   {
                       mSubAwareStatus = SubAwareStatus.Disabled;   
                   }
               } // set status sometime later
               catch (Exception ex)
               {
                   InfoLog.AppendMessage(ex.ToString());
                   // Any exception in the block, including one thrown while items are being built,
                   // ends as Disabled rather than Error.
                   mSubAwareStatus = SubAwareStatus.Disabled;
               }
               finally
               {
                   // in either case trigger callback to inform palette manager
                   mbSubAwareStatusReady = true;
                   // Runs inside finally, so listeners are notified even when initialization
                   // failed.
                   OnStatusReady();
               }
           }
        }

        /// <summary>
        /// Announces only the first result item, then raises StatusReady. Both happen on the init
        /// thread, so handlers run there and not on the thread that called Initialize.
        /// </summary>
        private void OnStatusReady()
        {
            if (mResults != null && mResults.Count > 0)
            {
                OnNewItem(new NewItemEventArgs(mResults[0]));
            }

            if (StatusReady != null)
            {
                // send an async event signal
                StatusReady(this, new EventArgs());
            }
        }


        /// <summary>
        /// Appends to mResults and never clears it, so a rebuild must clear the collection first,
        /// as ConvertToResultItems does. The order is: the active-coverage item (only when Active),
        /// then support request, view requests, edit profile and catalog. SetExpiryAppends relies
        /// on the coverage item sitting at index 0.
        /// </summary>
        private void AddBenefitsCenterItems()
        {
            if (mResults == null)
            {
                mResults = new ResultItemCollection(LocalResources.GetString("STR_SUBCTR"), null);                
            }

            SubAwareResultItem item;
            
            // add the "Registration Expiry" item if coverage is active 
            if (mSubAwareStatus == SubAwareStatus.Active)
            {
                item = new SubAwareResultItem();
                item.Group = LocalResources.GetString("STR_SUBCTR_BENEFITS");

                item.Type = ResultType.Unknown;

                // Concatenating a null mExpiryAppendMsg adds nothing, so the title is just the
                // localized active string until SetExpiryAppends supplies text.
                item.Title = LocalResources.GetString("STR_SUBCTR_STATUS_ACTIVE")+mExpiryAppendMsg;
                item.CustomIconName = "ICON_CHECK";
                // This item gets no ResultClicked handler; its target is carried only by Type,
                // IsLink and Uri.
                if (String.IsNullOrEmpty(mExpiryAppendMsg) || mExpiryAppendURL == null)
                {
                    item.Type = ResultType.Unknown;
                    item.IsLink = false;
                }
                else
                {
                    item.IsLink = true;
                    item.Type = ResultType.WebUrl;
                    item.Uri = mExpiryAppendURL;
                }
                mResults.Add(item);
            }

            // "Submit a Support Request"
            item = new SubAwareResultItem();
            item.Group = LocalResources.GetString("STR_SUBCTR_BENEFITS");
            item.Type = ResultType.Unknown;

            // SubAwareResultClicked reads ResReqId to tell the connector which page to open; the
            // course and module ids stay null for these benefit links.
            item.ResultClicked += new EventHandler<ResultClickEventArgs>(SubAwareResultClicked);
            item.Title = LocalResources.GetString("STR_SUBCTR_SUPPORT_REQUEST");
            item.CustomIconName = "ICON_SUBAWARE2";
            item.ResReqId = (int)SubAwareLinkType.ResourceRequest;
            mResults.Add(item);

            
            // "View Support Requests"
            item = new SubAwareResultItem();
            item.Group = LocalResources.GetString("STR_SUBCTR_BENEFITS");
            item.Type = ResultType.Unknown;
            item.ResultClicked += new EventHandler<ResultClickEventArgs>(SubAwareResultClicked);
            item.CustomIconName = "ICON_SUBAWARE3";

            item.Title = LocalResources.GetString("STR_SUBCTR_VIEW_REQUESTS");
            item.ResReqId = (int)SubAwareLinkType.Tracking;
            mResults.Add(item);


            // "Edit Communication Profile"
            item = new SubAwareResultItem();
            item.Group = LocalResources.GetString("STR_SUBCTR_BENEFITS");
            item.Type = ResultType.Unknown;
            item.ResultClicked += new EventHandler<ResultClickEventArgs>(SubAwareResultClicked);
            item.Title = LocalResources.GetString("STR_SUBCTR_EDIT_PROFILE");
            item.CustomIconName = "ICON_SUBAWARE4";
            item.ResReqId = (int)SubAwareLinkType.ContactProfile;
            mResults.Add(item);

            
            // "View Your Subscription benefits"
            item = new SubAwareResultItem();
            item.Group = LocalResources.GetString("STR_SUBCTR_BENEFITS");
            item.Type = ResultType.Unknown;
            item.ResultClicked += new EventHandler<ResultClickEventArgs>(SubAwareResultClicked);
            item.Title = LocalResources.GetString("STR_SUBCTR_VIEW_CATALOG");
            item.ResReqId = (int)SubAwareLinkType.Catalog;
            item.CustomIconName = "ICON_SUBAWARE1";
            mResults.Add(item);
         }


        //  append item for Product Downloads
        private void AddProductDownloadItems()
        {
            if (mResults == null)
            {
                mResults = new ResultItemCollection(LocalResources.GetString("STR_SUBCTR"), null);
            }

            // Adding this result item only if the sso agent has returned the URL
            // This feature is currently built as an internal secret feature
            // Hence it is not hard coded 
            string PROD_DOWNLOADS_URL = Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareProductDownloadsUrl;

            if (string.IsNullOrEmpty(PROD_DOWNLOADS_URL))
            {
                return;
            }
            if (!Uri.IsWellFormedUriString(PROD_DOWNLOADS_URL, UriKind.RelativeOrAbsolute))
            {
                InfoLog.AppendMessage("Product Downloads does not contain valid URL.\n");
                return;
            }

            // A plain ResultItem, so SubAwareResultClicked would ignore it; its own handler opens
            // the Uri through the shell.
            ResultItem item = new ResultItem();

            item.Group = LocalResources.GetString("STR_PRODUCT_DOWNLOADS");
            item.Type = ResultType.Unknown;
            item.ResultClicked += new EventHandler<ResultClickEventArgs>(ProductDownloadItemClicked);

            item.Title = LocalResources.GetString("STR_DOWNLOAD_CONTENT_EXT_BONUS");
            item.CustomIconName = "ICON_SUBAWARE_VIEW_CONTENT";
            // A relative URL passes the check above and is kept as a relative Uri.
            item.Uri = new Uri(PROD_DOWNLOADS_URL, UriKind.RelativeOrAbsolute);
            
            mResults.Add(item);
         }

        #region public members
  

        /// <summary>
        /// Runs the course request synchronously on the caller's thread, waiting on the shared lock
        /// while initialization is still running. It can return null when no item has ever been
        /// added.
        /// </summary>
        public override ResultItemCollection ExecuteQuery()
        {
            if (mClientInfoString != null && mClientInfoString != kClientInfoDisabled)
            {
                this.GetELearningCourses();
            }
            return mResults;
        }
        /// <summary>
        /// Same course refresh as ExecuteQuery, without returning the items.
        /// </summary>
        public override void PollNow()
         {
             if (mClientInfoString != null && mClientInfoString != kClientInfoDisabled)
             {
                 GetELearningCourses();
             }
         }
        #endregion public members

        #region private members

        /// 
        /// Make web service call to get SubAware status
        /// 
        private void GetSubAwareStatus()
        {
            // Any failure, such as a transport error, unreadable XML, a missing response, a Fault
            // or a missing Status, ends as Error. That lets a service failure be told apart from
            // Disabled, which means no service or no client info.
            try
            {
                // prepare the status request XML
                string queryString = CreateStatusRequest();

                // A synchronous call made on the init thread while the shared lock is held.
                string responseXml = ws.getSubAwareStatus(queryString);

                XmlDocument responseDoc = new XmlDocument();
                // With no resolver, loading the response never fetches external DTDs or entities.
                responseDoc.XmlResolver = null;
                responseDoc.Load(new StringReader(responseXml));

                // look for SubAware response
                XmlNode statusResponseNode = null;
                // Only top-level nodes are checked, and there is no break, so the last matching
                // SubAwareStatusResponse wins.
                foreach (XmlNode node in responseDoc.ChildNodes)
                {
                    // check some fields to ensure it's actually SubAware status
                    if (node.Name == kXmlSubAwareStatusResponse && node.ChildNodes.Count >= 1)
                    {
                        statusResponseNode = node;
                    }
                }

                // invalid response
                if (statusResponseNode == null)
                {
                    // An exception with no message, so only the stack trace reaches the log
                    // through the catch below.
                    throw new Exception();
                }

                // look for Status field
                XmlNode statusNode = null;
                XmlNode faultNode = null;
                // Stops at whichever non-empty Status or Fault child comes first; any later one is
                // ignored.
                foreach (XmlNode node in statusResponseNode.ChildNodes)
                {
                    if (node.Name == kXmlStatus && node.ChildNodes.Count >= 1)
                    {
                        statusNode = node;
                        break;
                    }
                    else if (node.Name == kXmlFault && node.ChildNodes.Count >= 1)
                    {
                        faultNode = node;
                        break;
                    }
                }

                // Logs the fault body together with the request that produced it, then falls to
                // Error.
                if (faultNode != null)
                {
                   // we should log and disable SubAware
                    throw new Exception(faultNode.InnerXml + "\r\n QUERY STRING: " + queryString);                   
                }

                if (statusNode == null)
                {
                   // we should log and disable SubAware
                   throw new Exception("No Status received from SubAware Service\r\n QUERY STRING: " + queryString);
                }

                // we have found status: parse it to our internal enum value
                this.mSubAwareStatus = ParseStatusResponse(statusNode);          
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());

                // Expect Web Service call will fail if account is not on subscription center
                mSubAwareStatus = SubAwareStatus.Error;              
            }
        }


        /// <summary>
        /// Returns the value of the first Code child. For example, "2" becomes the enum value 2,
        /// since the cast does not check that the value is defined; "-1" gives Error, and a
        /// non-numeric code throws FormatException into the caller's catch. A status element with
        /// no Code gives Error.
        /// </summary>
        private SubAwareStatus ParseStatusResponse(XmlNode statusNode)
        {
            // nothing should be null at this stage.
            // we have covered all reason for disabling.
            foreach (XmlNode node in statusNode.ChildNodes)
            {
                if (node.Name == kXmlCode)
                {
                    string s = node.InnerText;

                    int i = Convert.ToInt32(s);
                    if (s != null && i >= 0)
                        return (SubAwareStatus)(Convert.ToInt32(s));
                    else
                        return SubAwareStatus.Error;
                }
            }
            return SubAwareStatus.Error;
        }

        /// <summary>
        /// Returns null when the source is disabled. Otherwise the result is an XML string with the
        /// SubAwareStatusRequest root, holding Client-Info without the user element.
        /// </summary>
        private string CreateStatusRequest()
        {
            if (mClientInfoString == null || mClientInfoString == kClientInfoDisabled)
            {
                return null;
            }

            StringBuilder queryString = new StringBuilder();
            // An XmlWriter over a StringBuilder writes its declaration with a UTF-16 encoding,
            // since the text stays a .NET string.
            XmlWriter writer = XmlWriter.Create(queryString);

            writer.WriteStartDocument();
            writer.WriteStartElement(kXmlSubAwareStatusRequest);
            WriteClientInfo(ref writer, false);
            writer.WriteEndElement();
            writer.WriteEndDocument();

            // Close flushes the writer into the StringBuilder; reading it before this point could
            // miss buffered content.
            writer.Close();
            return queryString.ToString();
        }



        /// <summary>
        /// Same as CreateStatusRequest except for the root name and the added user element. A null
        /// result makes GetELearningCourses return without a call.
        /// </summary>
        private string CreateCourseRequest()
        {
            if (mClientInfoString == null || mClientInfoString == kClientInfoDisabled)
            {
                return null;
            }

            StringBuilder queryString = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(queryString);

            writer.WriteStartDocument();
            writer.WriteStartElement(kXmlSubAwareELearningCoursesRequest);
            WriteClientInfo(ref writer, true);     // "true" to write out UserId
            writer.WriteEndElement();
            writer.WriteEndDocument();

            writer.Close();
            return queryString.ToString();
        }

        /// <summary>
        /// Writes Client-Info in a fixed order: user (optional), then product, then the UPI block.
        /// The client-info string is parsed again on every call.
        /// </summary>
        private void WriteClientInfo(ref XmlWriter writer, bool bWriteUserInfo)
        {
            writer.WriteStartElement(kXmlClientInfo);

            ClientInfo clientInfo = UpiAndSerialNumHelper.ParseClientInfo(mClientInfoString);
            if (bWriteUserInfo)
            {
                writer.WriteStartElement(kXmlUser);
                writer.WriteAttributeString(kXmlUserId, clientInfo.userid);
                writer.WriteEndElement();
            }
            
            writer.WriteStartElement(kXmlProduct);
            writer.WriteAttributeString(kXmlLineCode, clientInfo.lineCode);
            writer.WriteAttributeString(kXmlVersion, clientInfo.version);
            writer.WriteAttributeString(kXmlLanguage, clientInfo.language);
            writer.WriteAttributeString(kXmlReleaseType, clientInfo.releaseType);
            writer.WriteAttributeString(kXmlSerialNumber, clientInfo.serialNum);
            
            writer.WriteEndElement();


            // write UPI info
            WriteUpiInfo(ref writer, clientInfo.UpiDllPath);

            // end client info
            writer.WriteEndElement();


        }



        /// <summary>
        /// WriteRaw inserts the helper's text unescaped, so that text lands in the request exactly
        /// as returned. If the helper throws, a fixed error block is written instead: upivalue,
        /// then errors, then an error element with element, value and id attributes.
        /// </summary>
        private void WriteUpiInfo(ref XmlWriter writer, string UpiDllPath)
        {
            try
            {
                // we assume Upi.dll is not currently in use
                string upiXml = UpiAndSerialNumHelper.GetUpiXml( UpiDllPath);

                writer.WriteRaw(upiXml);
            }
            catch (Exception e) 
            {
                InfoLog.AppendMessage(e.ToString());
                // use the DLLNotFound failure to fake our request for now
                writer.WriteStartElement(kXmlUpiValue);

                writer.WriteStartElement(kXmlErrors);
                writer.WriteStartElement(kXmlError);	

                writer.WriteAttributeString(kXmlElement, kXmlUpiValue);
                writer.WriteAttributeString(kXmlValue, @"Can't find UPI.dll");
                writer.WriteAttributeString(kXmlId, "1");
                
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
           
        }


        /// 
        /// Get ELearning courses from SubAware web service method
        /// 
        private void GetELearningCourses()
        {
            // The same lock as InitSubAwareSource, so a query does not run while status and
            // initial items are still being built.
            lock ("SUBAWARELOCK")
            {
                try
                {
                    string queryString = CreateCourseRequest();
                    // if invalid clientInfo not try
                    if (queryString == null || mSubAwareStatus == SubAwareStatus.Error || mSubAwareStatus == 0)
                    {
                        return;
                    }
               
                    string responseXml = ws.getElearningCourses(queryString);
           
                    XmlNode dataRootNode = null;

                    XmlDocument responseDoc = new XmlDocument();
                    responseDoc.XmlResolver = null;
                    responseDoc.Load(new StringReader(responseXml));

                    // look for SubAware response
                    foreach (XmlNode node in responseDoc.ChildNodes)
                    {
                        // check some fields to ensure it's actually SubAware status
                        if (node.Name == kXmlSubAwareElearningCoursesResponse && node.ChildNodes.Count > 0)
                        {
                            dataRootNode = node;
                            break;
                        }
                    }

                    // invalid response - no node containing coures/error
                    if (dataRootNode == null)
                    {
                        // An unrecognized response leaves the current items unchanged.
                        return;
                    }

                    XmlNode statusNode = null;
                    XmlNode coursesNode = null;
                    XmlNode faultNode = null;

                    // look for Status and Courses fields
                    foreach (XmlNode node in dataRootNode.ChildNodes)
                    {
                        if (node.Name == kXmlFault && node.ChildNodes.Count > 0)
                        {
                            faultNode = node;
                            // no break after error: this is an extremely unlikely scenario
                        }
                        else if (node.Name == kXmlStatus && node.ChildNodes.Count > 0)
                        {
                            statusNode = node;
                        }
                        else if (node.Name == kXmlCourses)
                        {
                            coursesNode = node;
                        }

                    }

                    // means we are ready to display
                    // faultNode overrides expected response fields
                    if (faultNode != null)
                    {
                        // A fault wins over any Status or Courses that came with it, and mResults
                        // is not changed.
                        ParseErrorResponse(faultNode);
                    }
                    else if (statusNode != null && coursesNode != null)
                    {
                        mSubAwareStatus = ParseStatusResponse(statusNode);
                        // even if the number of courses is 0
                        // at least parse it to remove existing courses
                        ParseCoursesResponse(coursesNode);
                    }
                }
                catch (Exception ex)
                {
                    // hide from user
                    InfoLog.AppendMessage(ex.ToString());
                }
            }
        }


        /// <summary>
        /// Hands each non-empty COURSE to ParseCourse in document order. The first course that has
        /// modules rebuilds mResults from scratch, so after several such courses the list holds the
        /// benefit items plus the modules of each of them.
        /// </summary>
        private void ParseCoursesResponse(XmlNode courses)
        {
            mbCoursesConverted = false;
            // for each child node in Courses
            foreach (XmlNode node in courses.ChildNodes)
            {
                if (node.Name == kXmlCourse && node.ChildNodes.Count > 0)
                {
                    ParseCourse(node);
                }
            }
        }


        /// <summary>
        /// Collects the course's fields and modules. It converts them to items only when at least
        /// one MODULE was found, so a course without modules leaves the shown items as they were.
        /// </summary>
        private void ParseCourse(XmlNode course)
        {           
            if (course == null || course.Name == null || course.ChildNodes.Count <= 0)
                return;

            ELearningCourse eLearningCourse = new ELearningCourse();

            // A freshly created struct always has Modules null, so the list is created here before
            // modules are added.
            if (eLearningCourse.Modules == null)
                eLearningCourse.Modules = new ArrayList();
            else
                eLearningCourse.Modules.Clear();
            
            foreach (XmlNode node in course.ChildNodes)
            {
                if (node.Name == kXmlName)
                    eLearningCourse.CourseName = node.InnerText;
                else if (node.Name == kXmlId)
                    eLearningCourse.Id = node.InnerText;
                else if (node.Name == kXmlDesc)
                    eLearningCourse.Description = node.InnerText;
                else if (node.Name == kXmlModule)
                {
                    // Modules are collected in document order here; the sort below decides the
                    // final order.
                    ELearningModule cModule = ParseModule(node);
                    eLearningCourse.Modules.Add(cModule);
                }
            }

            // if there are modules, we need to convert course to result items and sort
            // otherwise leave the previous items intact.
            if (eLearningCourse.Modules.Count > 0)
            {
                // ArrayList.Sort uses ELearningModule.CompareTo. For example, progress values 100,
                // 30, 0 and 75 end up as 75, 30, 0, 100.
                eLearningCourse.Modules.Sort();
                ConvertToResultItems(eLearningCourse);
            }
        }


        /// <summary>
        /// Missing fields keep their defaults: Progress 0, LastAccess DateTime.MinValue and null
        /// strings. With progress 0, such a module sorts among the not-started ones.
        /// </summary>
        private ELearningModule ParseModule(XmlNode module)
        {
            ELearningModule cModule = new ELearningModule();

            foreach (XmlNode node in module.ChildNodes)
            {
                if (node.Name == kXmlName)
                {
                    if (node is XmlCDataSection)
                    {
                        XmlCDataSection cdata = node as XmlCDataSection;
                        cModule.ModuleName = cdata.InnerText;

                    }
                    else
                    {
                        cModule.ModuleName = node.InnerText;
                    }
                }
                else if (node.Name == kXmlId)
                    cModule.Id = node.InnerText;
                else if (node.Name == kXmlDesc)
                    cModule.Description = node.InnerText;
                else if (node.Name == kXmlProgress)
                    cModule.Progress = Convert.ToDouble(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                else if (node.Name == kXmlLastAccess)
                {
                    // Compared against the localized "not accessed" text. A match, or any date
                    // that cannot be parsed, becomes DateTime.MinValue, which sorts after every
                    // real access time among modules of equal progress.
                    if (node.InnerText == LocalResources.GetString("STR_SUBCTR_NOT_ACCESSED"))
                    {
                        cModule.LastAccess = DateTime.MinValue;
                    }
                    else
                    {
                        DateTime lastAccess = DateTime.MinValue;

                        // TryParse uses the current thread culture, so the service's date text
                        // must fit that culture to be read.
                        if (DateTime.TryParse(node.InnerText, out lastAccess))
                        {
                            cModule.LastAccess = lastAccess;
                        }
                        else // bad time string
                        {
                            cModule.LastAccess = DateTime.MinValue;
                        }
                        
                    }
                }
            }

            return cModule;
        }
        
        /// <summary>
        /// Copies FaultCode into ModuleName and FaultString into Description of a local module.
        /// mResults is left exactly as it was.
        /// </summary>
        private void ParseErrorResponse(XmlNode fault)
        {
            ELearningModule cModule = new ELearningModule();

            foreach (XmlNode node in fault.ChildNodes)
            {
                if (node.Name == kXmlFaultCode)
                    cModule.ModuleName = node.InnerText;
                else if (node.Name == kXmlFaultString)
                    cModule.Description = node.InnerText;
            }
        }


       


        /// <summary>
        /// On the first call the collection is created with the lessons title and holds only module
        /// items. On later responses the first course clears it and fills it again with the benefit
        /// and download items (added without the Unknown/Active check made at init); each course
        /// then appends its modules.
        /// </summary>
        private void ConvertToResultItems(ELearningCourse eLearnCourse)
        {
            // initialize mResults if first time
            if (mResults == null)
            {
                mResults = new ResultItemCollection(LocalResources.GetString("STR_SUBCTR_ELEARN_LESSONS"), null);
            }
            else if (!mbCoursesConverted)
            {
                // clear old items
                mResults.Clear();

                // add default SubAware items for eLearning
                AddBenefitsCenterItems();
                AddProductDownloadItems();
            }
            mbCoursesConverted = true;

            SubAwareResultItem item;
           
            // for each module
            foreach (ELearningModule module in eLearnCourse.Modules)
            {
                item = new SubAwareResultItem();

                item.Title = module.ModuleName;
                item.Timestamp = module.LastAccess;
                item.TooltipText = module.Description;
                item.Type = ResultType.WebUrl;
                // Marks only partly done modules. For example, 45.0 is new, while 0.0 (not
                // started) and 100.0 (complete) are not.
                item.IsNew = (module.Progress > 0.0 && module.Progress < 100.0);
                item.Category = eLearnCourse.CourseName;
                item.Group = LocalResources.GetString("STR_SUBCTR_ELEARN_LESSONS");

                // these string values are passed to COMCourseManager.dll so
                // that Communications Center can track the progress 
                item.ModuleId = module.Id;
                // Carried into SubAwareResultClicked, which refuses to launch a lesson unless both
                // the course id and the module id are present.
                item.CourseId = eLearnCourse.Id;

                // Tells InfoCenter to make PETShopService call instead of general SubAware call
                item.ResReqId = (int)SubAwareLinkType.LmsLaunch; 
                // The same handler as the benefit links; the LmsLaunch ResReqId tells it to check
                // the ids before launching.
                item.ResultClicked += new EventHandler<ResultClickEventArgs>(SubAwareResultClicked);

                item.Progress = module.Progress;

                mResults.Add(item);
            }

        }


        //when the item is clicked, this should happen  if it is one of our SubAware result items.
        /// <summary>
        /// Handles the SubAwareResult Item being clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SubAwareResultClicked(object sender, ResultClickEventArgs e)
        {
            // The product-download item is a plain ResultItem, so the cast yields null and the
            // click is ignored here.
            SubAwareResultItem item = sender as SubAwareResultItem;

            if (item == null || item.ResReqId == (int)SubAwareLinkType.Unknown)
            {
                return;
            }
            // Lesson items need both ids; benefit links go on with null ids.
            if (item.ResReqId == (int)SubAwareLinkType.LmsLaunch)
            {
                if (item.CourseId == null || item.ModuleId == null)
                {
                    return;
                } 
            }

            // Without a connector, a click does nothing, not even the log event.
            if (mCommCtrConn != null)
            {
                IcLaunchEventArgs eLog = new IcLaunchEventArgs();
                eLog.mIcType = (int)IcType.kSubAware;
                eLog.mGroup = item.Group;
                eLog.mCategory = item.Category;
                eLog.mTitle = item.Title;
                // for eLearning url property is the courseId and moduleId separated by '||'
                eLog.mUrl = item.CourseId + "||" + item.ModuleId;
                // The launch event is raised before the connector opens the page, so it is logged
                // even if the launch itself fails afterwards.
                PaletteMgr.OnIcLaunch(this, eLog);

                // pass to CommCtr to launch appropriate sub aware window
                mCommCtrConn.LaunchSubAwareModule(item.ResReqId, item.CourseId, item.ModuleId);
            }
        }

        /// <summary>
        /// Process.Start with a URL string hands it to the shell, which opens it with the default
        /// handler. A failure to start is logged and not shown to the user.
        /// </summary>
        public void ProductDownloadItemClicked(object sender, ResultClickEventArgs e)
        {
            ResultItem item = sender as ResultItem;
           
            if (item == null || item.Uri == null)
            {
                return;
            }

            try
            {
                Process.Start(item.Uri.ToString());
            }
            catch (Exception ex)
            {
               InfoLog.AppendMessage(ex.ToString());
           }
        }


        #endregion private members


        #region internal members
        /// 
        /// Return SubAware Status. Call back for status should be registered declaring StatusReady
        /// 
        internal SubAwareStatus Status
        {
            // Reports Unavailable until the first init attempt has finished, even when
            // mSubAwareStatus already holds a value.
            get
            {
                // return ture only when mStatus is ready
                if (mbSubAwareStatusReady)
                {
                    return mSubAwareStatus;
                }
                else{
                    return SubAwareStatus.Unavailable;
                }
            }
        }

        /// <summary>
        /// Stores the message and URL for future rebuilds, and also updates the coverage item
        /// already listed. For example, with the base text "Coverage active" and the message " -
        /// renew", the title becomes "Coverage active - renew"; it links to the URL only when that
        /// URL was accepted.
        /// </summary>
        internal void SetExpiryAppends(string msg, string url)
        {
            try
            {
                mExpiryAppendMsg = msg;
                if (Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
                {
                    mExpiryAppendURL = new Uri(url, UriKind.RelativeOrAbsolute);
                }
                else
                {
                   mExpiryAppendURL = null;
                   InfoLog.AppendMessage("SubStatus: ExpiryURL bad format - " + (url == null ? "NULL" : url));
                }
                // also engange these two in the first item
                if (mResults.Count > 0 && mSubAwareStatus == SubAwareStatus.Active &&
                   mResults[0].Title.Contains(LocalResources.GetString("STR_SUBCTR_STATUS_ACTIVE")))
                {
                    // The title is rebuilt from the base string rather than appended to, so
                    // repeated calls do not stack up suffixes.
                    mResults[0].Title = (LocalResources.GetString("STR_SUBCTR_STATUS_ACTIVE") + mExpiryAppendMsg);
                    if (String.IsNullOrEmpty(mExpiryAppendMsg) || mExpiryAppendURL == null)
                    {
                        mResults[0].Type = ResultType.Unknown;
                        mResults[0].IsLink = false;
                    }
                    else
                    {
                        mResults[0].IsLink = true;
                        mResults[0].Type = ResultType.WebUrl;
                        mResults[0].Uri = mExpiryAppendURL;
                    }

                }
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage("SubStatus: ExpiryAppends failed - " + ex.Message);
            }
        }
        #endregion internal members

        #region events

        /// <summary>
        /// Raised once, from the init thread, after the first status attempt ends, whatever its
        /// outcome.
        /// </summary>
        internal event EventHandler StatusReady;

        #endregion events

        #region IDisposable Members
        // Dispose of webservice resources associated with this source
        public void Dispose()
        {
            // Disposes the web service object, then suppresses finalization for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the web service object is released, and only when disposing is true; a failure
        /// during disposal is logged rather than thrown.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    if (ws != null)
                        ws.Dispose();
                }
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
            }
        }
        #endregion IDisposable Members

        /// <summary>
        /// A module parsed from one MODULE element, ordered for display by CompareTo.
        /// </summary>
        private class ELearningModule : IComparable
        {
            public string   ModuleName;
            public double   Progress;
            public string   Description;
            public DateTime LastAccess;
            public string   Id;

            // make it easy to sort modules by Progress - LastAccessed order
            public int CompareTo(object obj)
            {
                // Anything that is not an ELearningModule compares as equal.
                ELearningModule m = obj as ELearningModule;

                if (m == null)
                {
                    return 0;
                }

                if (this.Progress == m.Progress)
                {
                    // Equal progress puts the more recently accessed module first. For example,
                    // 30% accessed yesterday comes before 30% accessed last week, and
                    // never-accessed modules (MinValue) come last.
                    return m.LastAccess.CompareTo(this.LastAccess);
                }
                else if (this.Progress == 100.0)
                {
                    // complete should come near end
                    return 1;
                }
                else if (m.Progress == 100.0)
                {
                    // complete should come near end
                    return -1;
                }
                else
                {
                    // Otherwise higher progress comes first, except that 100% always goes after
                    // every other value. For example, 75 comes before 30, and 30 comes before 100.
                    return m.Progress.CompareTo(this.Progress);
                }
            }
        }
    }
}
