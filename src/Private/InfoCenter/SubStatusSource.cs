/*
 * Asks a web service for the user's subscription status and acts on the answer. The service
 * address is read from the product's settings on a background thread. PollNow sends a request
 * built from the client info and passes the reply to the completion handler. The handler decides,
 * from the message type and display count saved in settings, whether to show a balloon, then
 * updates the saved values. It also hands expiry text and downloads to the subscription panel,
 * either now or when that panel reports ready.
 */
using System;
using System.Text;
using System.Security;
using System.Threading;

using Autodesk.Private.InfoCenter;
using Autodesk.Internal.InfoCenter;

using Autodesk.Private.SubStatusService;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Disposable because it owns the service proxy mSS, which is released in Dispose(bool).
    /// </summary>
    class SubStatusSource : SourceBase, IDisposable
    {
        #region Constants
        /// <summary>
        /// Settings root under which the service URL, the last notified message type and its
        /// display count are all kept.
        /// </summary>
        private const String kSubStatusServiceUrlRoot = @"InfoCenter\CommCenter";
        private const String kSubStatusServiceUrlKey = @"SubStatusServiceUrl";
        /// <summary>
        /// Holds the messageType of the last balloon shown; compared with each new response to
        /// decide whether the count restarts.
        /// </summary>
        private const String kSubStatusServiceNotified = @"SubStatusNotified";
        /// <summary>
        /// Stored as a string and parsed with int.Parse, so a value that is not a number aborts
        /// response handling.
        /// </summary>
        private const String kSubStatusServiceTimes = @"SubStatusDisplayedTimes";
        #endregion

        #region Members

        /// <summary>
        /// Created lazily on the first PollNow from whatever mUrl holds then, and reused for later
        /// polls.
        /// </summary>
        private Autodesk.Private.SubStatusService.subscriptionservice mSS;
        /// <summary>
        /// Last server reply; shared by the completion handler, UpdateSubAware and the
        /// SubAwareStatusReady handler.
        /// </summary>
        private Autodesk.Private.SubStatusService.subscriptionResponse mResponse;

        private ICommunicationCenterConnector mCommCtrConn;
        private String mClientInfoString;
        private String mUrl;
        #endregion

        #region Constructor

        /// <summary>
        /// Any failure is only logged, so mCommCtrConn or mClientInfoString can stay unset and
        /// later calls must cope with that.
        /// </summary>
        public SubStatusSource(ref ICommunicationCenterConnector commCtrConn)
        {
            try
            {
                mCommCtrConn = commCtrConn;
                mClientInfoString = mCommCtrConn.SubAwareClientInfo;
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.Message);
            }
        }
        #endregion

        #region public method: Initialize
        public void Initialize()
        {
            // The settings lookup runs off the caller's thread, so mUrl is filled asynchronously
            // and the constructor and caller never block on it.
            Thread t = new Thread(InitSubStatusSource);
            t.Start();
        }

        private void InitSubStatusSource()
        {
            PaletteMgr.SetThreadCulture();
            // Get Stand-alone service url from ProductRootKey.
            ConfigManager cfg = null;
            if (!string.IsNullOrEmpty(mCommCtrConn.ProductRootKey))
            {
                cfg = new ConfigManager(mCommCtrConn.ProductRootKey, false);

            }
            // No config manager is available.
            if (cfg == null)
            {
                InfoLog.AppendMessage("SubStatus: Unable to initialize ConfigManager");
                return;   // If there is no ConfigManager, we stop right here.
            }
            // Returns null when the key is missing, and the empty check below then logs and leaves
            // mUrl unset.
            mUrl = cfg.ReadProperty(kSubStatusServiceUrlRoot, kSubStatusServiceUrlKey, null) as String;

            if (string.IsNullOrEmpty(mUrl))
            {
                InfoLog.AppendMessage("SubStatus: No URL defined.");
                return;
            }
            
        }
        #endregion

        #region Subscription Service Completed Handler

        /// <summary>
        /// Runs synchronously from PollNow with the service result. Each null check stops before
        /// any settings are written or UI is touched.
        /// </summary>
        void ss_getsubscriptionenddateCompleted(getsubscriptionenddateResponse e)
        {
            if (e == null)
            {
                InfoLog.AppendMessage("SubStatus: No response event argument.");
                return;   // If there is no response, we stop right here.
            }
            mResponse = e.subscriptionresponse;
            if (mResponse == null)
            {
                InfoLog.AppendMessage("SubStatus: No server response.");
                return;   // If there is no real response, we stop right here.
            }
            
            #region 1. Determine if we need to show the pop-up.
            ConfigManager cfg = new ConfigManager(mCommCtrConn.ProductRootKey, false);
            if (cfg == null)
            {
                String msg = "SubStatus: Unable to initialize ConfigManager for Response";
                InfoLog.AppendMessage(msg);
                return;   // If there is no ConfigManager, we stop right here.
            }


            String lastMessageType = cfg.ReadProperty(kSubStatusServiceUrlRoot,
                                                      kSubStatusServiceNotified,
                                                      null) as String;

            String appendingTimeString = cfg.ReadProperty(kSubStatusServiceUrlRoot,
                                                      kSubStatusServiceTimes,
                                                      null) as String;


            // A missing count reads as zero; together with a missing message type this counts as a
            // first display.
            int displayTimesCount = 0;
            if (appendingTimeString != null)
            {
                try
                {
                    displayTimesCount = int.Parse(appendingTimeString);
                }
                catch (Exception ex)
                {
                    InfoLog.AppendMessage("SubStatus: " + ex.Message);
                    return;
                }

            }
            #region Determine balloon experience and show balloon
            // Index 0 means show the balloon and index 1 means restart the count. For example,
            // with displayTimes 3 and the same type stored with count 2, 3 > 2 shows it and the
            // count is written as 3. The next identical reply gives 3 > 3 false, so no balloon is
            // shown.
            bool[] decision = GetDisplayCondition(mResponse, lastMessageType, displayTimesCount);
            if (decision[0])
            {
                try
                {
                    // Settings are written before the balloon is shown, so a failure to show still
                    // counts as a display.
                    cfg.WriteProperty(kSubStatusServiceUrlRoot, kSubStatusServiceNotified, mResponse.messageType);
                    if (decision[1])
                    {
                        // Write down times = 1 here
                        cfg.WriteProperty(kSubStatusServiceUrlRoot, kSubStatusServiceTimes, 1.ToString());
                    }
                    else
                    {
                        // Increase times
                        cfg.WriteProperty(kSubStatusServiceUrlRoot, kSubStatusServiceTimes, (++displayTimesCount).ToString());
                    }

                }
                catch (Exception ex)
                {
                    InfoLog.AppendMessage(ex.Message);
                }
                // Popup balloon here
                try
                {

                    ResultItem balloonItem = new ResultItem();
                    balloonItem.Title = mResponse.message;
                    balloonItem.Group = mResponse.messageType;
                    // An invalid URL is logged, but the balloon is still shown, without a link.
                    if (Uri.IsWellFormedUriString(mResponse.url, UriKind.Absolute))
                        balloonItem.Uri = new Uri(mResponse.url);
                    else
                        InfoLog.AppendMessage("SubStatus: Response URL bad format - " + (mResponse.url == null ? "NULL" : mResponse.url));

                    Autodesk.Internal.InfoCenter.PaletteMgr.mManager.ShowBalloon(balloonItem);
                }
                catch (Exception ex)
                {
                    InfoLog.AppendMessage(String.Format("SubStatus: {0} (Title: {1} URI: {2})", ex.Message, (mResponse.message == null ? "NULL" : mResponse.message), (mResponse.url == null ? "NULL" : mResponse.url)));
                }

            }
            #endregion

            #endregion

            #region 2. Pass info to SubAware if more about it later (after SA client is ready)
            // If Response adds something, wait for SubAware server to be ready.
            Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareStatusReady -= new EventHandler(mManager_SubAwareStatusReady);
            Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareStatusReady += new EventHandler(mManager_SubAwareStatusReady);
            // The handler is attached before this check so a panel that becomes ready later still
            // gets the data. When the panel is disabled or in error, the handler is detached and
            // nothing is passed on.
            if (Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareStatus == Autodesk.Internal.InfoCenter.SubAwareStatus.Disabled ||
            Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareStatus == Autodesk.Internal.InfoCenter.SubAwareStatus.Error)
            {
                InfoLog.AppendMessage("SubStatus: SubAware disabled or have errors.");

                // Removing a new delegate works because delegates for the same method and target
                // compare equal.
                Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareStatusReady -= new EventHandler(mManager_SubAwareStatusReady);
                return;
            }

            // Also called right away for the case where the panel is already ready.
            UpdateSubAware();
            #endregion

        }

        /// <summary>
        /// This method is to determine if we need to show the balloon to user so as to tell them the status of the subscription link.
        /// </summary>
        private bool[] GetDisplayCondition(subscriptionResponse response, String lastMessage, int displayTimesCount)
        {
            // new bool[2] yields {false, false}: no balloon and no count reset.
            if (response == null)
                return new bool[2];

            // First: Check if activated.
            bool activated = response.notificationEnabled;

            bool clearCount = false;
            // Second: Check if this message is still showed too frequently.
            // if currently this message is not displayed before -> Show anyway.
            if (activated)
            {
                
                // No stored type means nothing was shown before, so the balloon is shown and
                // counting starts at 1.
                if (lastMessage == null)
                {
                    activated = true;
                    // Need to start count.
                    clearCount = true;
                }
                else if (lastMessage.Equals(response.messageType))
                {
                    // Check display times is it greater than configured numbers ...
                    if (response.displayTimes > displayTimesCount)
                    {
                        activated = true;
                    }
                    else
                        activated = false;

                    clearCount = false;


                }
                else // !lastMessage.Equals(response.messageType)
                {
                    // A different message type replaces the old one, so it is shown and its count
                    // restarts at 1.
                    activated = true;
                    clearCount = true;
                }
            }
            // When notificationEnabled is false, both flags stay false whatever was stored.
            return new bool[] { activated, clearCount };
        }


        #endregion

        #region Update SubAware Card
        /// <summary>
        /// Reached from the completion handler and from the ready event, so it can run more than
        /// once for the same mResponse. Clearing and refilling mResults keeps repeated runs from
        /// duplicating items.
        /// </summary>
        private void UpdateSubAware()
        {
            if (mResponse == null)
            {
                InfoLog.AppendMessage("SubStatus: No Response set for update");
                return;
            }
            // Now mResponse has something, fire event to give SubAware the data to display.
            if (mResponse.userOnSubscription && !String.IsNullOrEmpty(mResponse.appendMessage))
            {
                Autodesk.Internal.InfoCenter.PaletteMgr.mManager.SubAwareSrc.SetExpiryAppends(mResponse.appendMessage, mResponse.appendMessageURL);
            }

            // The collection is created once with a localized title and then reused, so existing
            // references to it see each refill.
            if (mResults == null)
            {
                mResults = new ResultItemCollection(Autodesk.InfoCenter.LocalResources.GetString("STR_SUBCTR"), null);
            }
            else
            {
                mResults.Clear();
            }

            if (mResponse.category != null)
            {
                // Fill in subscription center downloads
                if (mResponse.category.downloads != null)
                {
                    foreach (download dl in mResponse.category.downloads)
                    {
                        // Each download is guarded on its own, so one bad entry is logged and
                        // skipped without dropping the rest.
                        try
                        {
                            ResultItem downloadItem = new ResultItem();
                            downloadItem.Title = dl.summary;
                            downloadItem.Group = mResponse.category.title;
                            downloadItem.Type = ResultType.WebUrl;
                            downloadItem.CustomIconName = @"DataDownloads";


                            // Items with a malformed link are still added, just without a Uri.
                            if (Uri.IsWellFormedUriString(dl.link, UriKind.Absolute))
                                downloadItem.Uri = new Uri(dl.link);
                            else
                            {
                                InfoLog.AppendMessage("SubStatus: Downloads URL bad format - " + (dl.link == null ? "NULL" : dl.link));
                            }
                            
                            mResults.Add(downloadItem);

                        }
                        catch (Exception ex)
                        {
                            InfoLog.AppendMessage(String.Format("SubStatus: (DL) {0} (Title: {1} URI: {2})",
                                                                ex.Message,
                                                                dl.summary == null ? "NULL" : dl.summary,
                                                                dl.link == null ? "NULL" : dl.link));

                        }

                    }
                }
            }

            // Only the first item is announced as new, even when several downloads were added.
            if (mResults.Count > 0)
                OnNewItem(new NewItemEventArgs(mResults[0]));
        }
        #endregion


        /// <summary>
        /// Failures are logged here because an exception would otherwise reach the code that raises
        /// the event.
        /// </summary>
        void mManager_SubAwareStatusReady(object sender, EventArgs e)
        {
            try
            {
                UpdateSubAware();
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage("SubStatus: Error at EventHandler - " + ex.Message);
            }
        }

        #region public method: PollNow
        //==========================================
        // PollNow:
        //
        public override void PollNow()
        {
            try
            {
                if (string.IsNullOrEmpty(mUrl))
                {
                    InfoLog.AppendMessage("SubStatus: No URL defined.");
                    return;
                }
                if (mSS == null)
                    mSS = new subscriptionservice(mUrl);

                getsubscriptionenddate endDateQuery = new getsubscriptionenddate();
                endDateQuery.requestor = new subscriptionRequest();

                // Language, serial number and the path used for the UPI XML all come from the
                // client info string read in the constructor.
                SubAwareSource.ClientInfo clientInfo = UpiAndSerialNumHelper.ParseClientInfo(mClientInfoString);

                // Make Request
                endDateQuery.requestor.language = clientInfo.language;
                endDateQuery.requestor.serialNumber = clientInfo.serialNum;
                // Wrapped in a CDATA section so the XML text is sent as one literal value in the
                // request.
                endDateQuery.requestor.upi = string.Format("<![CDATA[{0}]]>", UpiAndSerialNumHelper.GetUpiXml(clientInfo.UpiDllPath));

                // A blocking call, so all result handling, including any balloon, runs on the
                // polling thread.
                ss_getsubscriptionenddateCompleted(mSS.getsubscriptionenddate(endDateQuery));
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage("SubStatus: " + ex.Message);
                return;
            }
        }
        #endregion

        /// <summary>
        /// Polls synchronously, then returns mResults as left by the last successful
        /// UpdateSubAware. A failed poll returns the earlier list unchanged.
        /// </summary>
        public override ResultItemCollection ExecuteQuery()
        {
            PollNow();
            return mResults;
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The proxy is disposed only on an explicit Dispose, not during finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing && mSS != null)
                {
                    mSS.Dispose();
                }
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
            }
        }

        #endregion
    }
}
