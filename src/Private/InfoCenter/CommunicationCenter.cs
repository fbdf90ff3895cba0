/*
 * Wraps a per-process COM communication-center manager. Construction creates the controller, gets
 * the manager for the current process id, hooks its three events and pushes the product profile.
 * If the setup wizard has not reached step 1, it tries to finish setup from the user's Windows
 * nation code, then starts the polling thread. The manager's NewDataState event feeds the NewData
 * event, after which callers pull channels and contents and turn them into result items; patch and
 * extension items open through ClickLiveUpdate, which writes two local HTML pages and launches the
 * browser. Shared state is the manager reference, the polling flags and the last-update baseline
 * that decides which items are new, and Dispose must run to stop polling, unhook the events and
 * release the COM objects.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Wrapper for the WSCommCntrLib.CommCntrManager COM object
    /// </summary>
    internal class CommunicationCenter : IDisposable
    {
        /// <summary>
        /// Creates the per-process manager and destroys it again; Dispose releases it last, after
        /// DestroyCommCntrManager.
        /// </summary>
        private Autodesk.Private.WsCommCntrLib.CommCntrController mCCController;
        /// <summary>
        /// Null when creation failed or after Dispose; nearly every member checks it before
        /// touching the COM object.
        /// </summary>
        private Autodesk.Private.WsCommCntrLib.CommCntrManager mCCManager;
        /// <summary>
        /// Stays null when the instance is built through the parameterless constructor.
        /// </summary>
        private Autodesk.Internal.InfoCenter.ProductProfile mProductProfile;
        /// <summary>
        /// Ensures StartDataPollingThread is called at most once per instance; nothing ever resets
        /// it, Dispose included.
        /// </summary>
        private bool mPollingThreadStarted = false;
        /// <summary>
        /// Written only by InitCommCenter and the CountryCode setter.
        /// </summary>
        private bool mSetupCompleted = false;
        /// <summary>
        /// Baseline for IsNew on messages and patches and for the restart-time check in
        /// CheckLiveUpdate; set to DateTime.Now on every NewDataState event.
        /// </summary>
        private DateTime mLastUpdateTime;
        /// <summary>
        /// True from a PollDataNow request until the next NewDataState event; it blocks overlapping
        /// poll requests, and while it is set Dispose skips StopDataPollingThread.
        /// </summary>
        private bool mPollingNow = false;

        /// <summary>
        /// Bit flags as delivered by NewDataState: the low four bits mark content kinds, higher
        /// bits report wizard and error conditions, and one value may combine several.
        /// </summary>
        [Flags]
        public enum WSNewDataType
        {
            WS_NewData_None = 0x0000,
            WS_NewData_Patch = 0x0001,
            WS_NewData_Extension = 0x0002,
            WS_NewData_Channel = 0x0004,
            WS_NewData_Message = 0x0008,
            WS_NewData_Wizard = 0x0010,
            /// <summary>
            /// Error bits; a value holding only these raises no NewData event in
            /// OnCommCenterManagerNewData.
            /// </summary>
            WS_NewData_NetworkError = 0x0020,
            WS_NewData_ServerError = 0x0040,
            WS_NewData_UnknownError = 0x0080,
            WS_NewData_UnknownProdLoc = 0x0100,
            WS_NewData_UnknownCountry = 0x0200
        }
        /// <summary>
        /// Carries the raw flag integer from the manager to NewData subscribers; the parameterless
        /// form reports no data.
        /// </summary>
        public class NewDataEventArgs : EventArgs
        {
            private int mNewDataType;
            public NewDataEventArgs()
            {
                mNewDataType = (int)CommunicationCenter.WSNewDataType.WS_NewData_None;
            }
            public NewDataEventArgs(int type)
            {
                mNewDataType = type;
            }

            /// <summary>
            /// Casts back to the flags enum, so a combined value such as 0x000C reads as Channel |
            /// Message.
            /// </summary>
            public CommunicationCenter.WSNewDataType NewDataType
            {
                get
                {
                    return (CommunicationCenter.WSNewDataType)mNewDataType;
                }
            }
        }
        /// <summary>
        /// Standard COM HRESULTs; they are cast to int where compared, to match the signed
        /// COMException.ErrorCode.
        /// </summary>
        private static long E_FAIL = 0x80004005;
        private static long E_NOTIMPL = 0x80004001;

        /// <summary>
        /// Passed straight to GetUserGeoID and GetGeoInfo; only NATION and ISO2 are used.
        /// </summary>
        private enum GEOCLASS
        {
            NATION = 16,
            REGION = 14
        };

        private enum GEOTYPE
        {
            ISO2 = 4,
            FRIENDLYNAME = 8
        }

        /// <summary>
        /// Win32 location calls, used only while the wizard is unfinished, to take the user's
        /// nation as the default country.
        /// </summary>
        [DllImport("kernel32.dll",
        ExactSpelling = true,
        SetLastError = true,
        CallingConvention = CallingConvention.StdCall)]
        private static extern int GetUserGeoID(GEOCLASS GeoClass);

        [DllImport("kernel32.dll")]
        private static extern int GetGeoInfo(int GeoID, GEOTYPE GeoType,
            [Out] System.Text.StringBuilder GeoData, int chData, int LangID);

        #region Constructor
        public CommunicationCenter(Autodesk.Internal.InfoCenter.ProductProfile prodProfile)
        {
            // Stored before InitCommCenter because SetProductProfile reads it.
            mProductProfile = prodProfile;
            InitCommCenter();
        }

        public CommunicationCenter()
        {
            InitCommCenter();
        }

        /// <summary>
        /// Runs the setup sequence in a fixed order: the manager must exist before the profile is
        /// set, and the wizard step must be settled before polling starts. Any exception disposes
        /// the instance, leaving mCCManager null so later calls fall through their null checks.
        /// </summary>
        private void InitCommCenter()
        {
            try
            {
                mCCController = new Autodesk.Private.WsCommCntrLib.CommCntrController();
                if (mCCController != null)
                {
                    if (GetCommCntrManager() == true)
                    {
                        SetProductProfile();

                        // Below step 1 the setup wizard has not been run, so setup is attempted
                        // silently from the Windows user location.
                        if (mCCManager.WizardCompletedStep < (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
                        {
                            try
                            {
                                // The user's two-letter nation code is written into the
                                // 256-character buffer; if the call fails the buffer stays empty
                                // and the country loop below is skipped.
                                int nationID = GetUserGeoID(GEOCLASS.NATION);
                                StringBuilder nation = new StringBuilder(256);
                                GetGeoInfo(nationID, GEOTYPE.ISO2, nation, nation.Capacity, 0);
                                if (nation != null && nation.ToString() != string.Empty)
                                {
                                    // The code is accepted only if it appears as a value in
                                    // CountryHash.Countries; a code missing from that table leaves
                                    // the wizard unfinished, and GetContents later offers the
                                    // setup item.
                                    foreach (KeyValuePair<string, string> kv in Autodesk.InfoCenter.CountryHash.Countries)
                                    {
                                        if (nation.ToString() == kv.Value)
                                        {
                                            mCCManager.CountryCode = nation.ToString();
                                            // Writes the country, a polling frequency of -1 and
                                            // the step-3 wizard state straight to the manager.
                                            mCCManager.PollingFrequency = -1;
                                            mCCManager.WizardCompletedStep = (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step3;
                                            mSetupCompleted = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                InfoLog.AppendMessage(ex.ToString());
                                mSetupCompleted = false;
                            }
                        }

                        // Reads the step again, since the block above may have just advanced it.
                        if (mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
                        {
                            StartPolling();
                            mSetupCompleted = true;
                            // Seeds the IsNew baseline from the manager's stored update time, so
                            // items dated before the last update are not flagged as new.
                            mLastUpdateTime = LastUpdateTime;
                        }
                        else
                        {
                            mSetupCompleted = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                this.Dispose();
            }
        }

        /// <summary>
        /// Gets the manager keyed by the current process id, the same id Dispose later destroys,
        /// and subscribes the three handlers. A COMException of any code is logged and yields
        /// false; other exceptions reach the catch in InitCommCenter.
        /// </summary>
        private bool GetCommCntrManager()
        {
            int pid = 0;
            try
            {
                pid = Process.GetCurrentProcess().Id;
                mCCManager = mCCController.GetCommCntrManager(pid);
                mCCManager.NewDataState += new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_NewDataStateEventHandler(OnCommCenterManagerNewData);
                mCCManager.OnState += new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_OnStateEventHandler(OnCommCenterManagerStateChange);
                mCCManager.OnDemandState += new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_OnDemandStateEventHandler(OnCommCenterManagerOnDemandState);

                return true;
            }
            catch (COMException e)
            {
                InfoLog.AppendMessage(e.ToString());
                if (e.ErrorCode == (int)E_FAIL)
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Both this and the state-change handler only request a poll, which PollNow ignores while
        /// a request is outstanding.
        /// </summary>
        private void OnCommCenterManagerOnDemandState()
        {
            PollNow();
        }

        /// <summary>
        /// Polls Data to check for updates when the Wizard is done 
        /// </summary>
        private void OnCommCenterManagerStateChange()
        {
            PollNow();
        }

        /// <summary>
        /// Runs when the manager reports a finished poll. It clears mPollingNow first so the next
        /// PollNow goes through, raises NewData only if a patch, extension, channel or message bit
        /// is set, then moves mLastUpdateTime to now. Example: 0x0020 (network error) masks to 0
        /// and raises nothing, while 0x0024 raises NewData with both bits intact.
        /// </summary>
        private void OnCommCenterManagerNewData(int typeOfNewData)
        {
            mPollingNow = false;
            if (((typeOfNewData & (int)Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Patch)
                | (typeOfNewData & (int)Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Extension)
                | (typeOfNewData & (int)Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Channel)
                | (typeOfNewData & (int)Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Message)) > 0)
            {
                Autodesk.Private.InfoCenter.CommunicationCenter.NewDataEventArgs e = new Autodesk.Private.InfoCenter.CommunicationCenter.NewDataEventArgs(typeOfNewData);
                if (NewData != null)
                    NewData(this, e);
            }
            // Updated after NewData has run, so handlers that read contents inside the event still
            // compare item dates against the previous update time.
            mLastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Sets the ProductProfile object values for the ICommCntrManager
        /// </summary>
        private void SetProductProfile()
        {
            try
            {
                if (mCCManager == null)
                    return;

                IWSProductProfile prodProfile = mCCManager.ProductProfileInterface as IWSProductProfile;
                prodProfile.HKCUPath = mProductProfile.ProductHKCUPath;
                prodProfile.HKLMPath = mProductProfile.ProductHKLMPath;
                prodProfile.UserDataFilePath = mProductProfile.UserDataFilePath;
                prodProfile.ProductNameVersion = mProductProfile.ProductNameVersion;
                prodProfile.Locale = mProductProfile.Locale;
                prodProfile.ProductMsiGUID = mProductProfile.ProductMsiGuid;
                prodProfile.ProductPath = mProductProfile.ProductPath;
                // The CIP user id is looked up only when ComponentManager reports it enabled, and
                // SetCIPUserId also requires the opt-in.
                if (Autodesk.Windows.ComponentManager.IsCIPEnabled)
                {
                    SetCIPUserId(ref prodProfile);
                }
                prodProfile.SubscriptionMacID = mProductProfile.SubscriptionMacID;
                // Releases the wrapper for the interface obtained above; prodProfile must not be
                // used after this line.
                Marshal.ReleaseComObject(prodProfile);
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
            }
        }

        /// <summary>
        /// Gets the CIP user id if the CIP library exists and the user has opted-in
        /// </summary>
        private void SetCIPUserId(ref IWSProductProfile prodProfile)
        {
            try
            {
                if (MC3DotNetWrapper.mgMLStaticUtil.IsOptedIn(false))
                {
                    prodProfile.SubscriptionID = MC3DotNetWrapper.mgMLStaticUtil.GetCIPUserID();
                }
            }
            catch { } // Ignore if someone does not have the CIP library
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts the manager's polling thread once, and only after the wizard reaches step 1; the
        /// argument 10 goes to the manager as is. The flag is set only after the call returns, so
        /// after a COMException it stays false and a later call retries.
        /// </summary>
        public void StartPolling()
        {
            try
            {
                if (mCCManager != null
                    && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1
                    && mPollingThreadStarted == false)
                {
                    mCCManager.StartDataPollingThread(10);
                    mPollingThreadStarted = true;
                }
            }
            catch (COMException e)
            {
                InfoLog.AppendMessage(e.ToString());
                if (e.ErrorCode == (int)E_FAIL)
                    return;
            }
        }

        /// <summary>
        /// Requests an immediate poll, starting the polling thread first if needed. No second
        /// request is sent while mPollingNow is true, and only OnCommCenterManagerNewData clears
        /// it. Before step 1 it does nothing.
        /// </summary>
        public void PollNow()
        {
            try
            {
                if (mCCManager != null
                    && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
                {
                    if (mPollingThreadStarted == false)
                        StartPolling();
                    if (mPollingNow == false)
                    {
                        mPollingNow = true;
                        mCCManager.PollDataNow();
                    }
                }
            }
            catch (COMException e)
            {
                InfoLog.AppendMessage(e.ToString());
                if (e.ErrorCode == (int)E_FAIL)
                    return;
            }
        }

        /// <summary>
        /// The getter returns the manager's country once step 1 is reached, otherwise an empty
        /// string, also on a COMException. The setter skips the wizard check, marks setup as done
        /// and requests a poll under the same mPollingNow guard as PollNow, logging any exception.
        /// </summary>
        public string CountryCode
        {
            get
            {
                try
                {
                    if (mCCManager != null
                        && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
                    {
                        return mCCManager.CountryCode;
                    }
                    return string.Empty;
                }
                catch (COMException e)
                {
                    InfoLog.AppendMessage(e.ToString());
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    if (mCCManager == null)
                        return;

                    mCCManager.CountryCode = value;
                    if (mSetupCompleted == false)
                        mSetupCompleted = true;
                    if (mPollingNow == false)
                    {
                        mPollingNow = true;
                        mCCManager.PollDataNow();
                    }
                }
                catch (Exception e)
                {
                    InfoLog.AppendMessage(e.ToString());
                }
            }
        }

        /// <summary>
        /// The manager reports seconds since the Unix epoch in UTC; for example, 3600 becomes 01:00
        /// on the epoch day and is then shifted to local time, since ToLocalTime treats the
        /// Unspecified kind as UTC. With no manager, or on any failure, the result is today's
        /// midnight.
        /// </summary>
        public DateTime LastUpdateTime
        {
            get
            {
                DateTime ret;
                try
                {
                    if (mCCManager != null)
                    {
                        // The returned LastUpdateTime is a UTC time - need to convert it to local time
                        ret = (new DateTime(1970, 1, 1)).AddSeconds(mCCManager.LastUpdateTime).ToLocalTime();
                    }
                    else
                    {
                        ret = DateTime.Today;
                    }
                }
                catch (Exception)
                {
                    ret = DateTime.Today;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the channel list for settings. It starts polling if needed, then requires wizard
        /// step 2, and turns each channel into a ConfigurationUnit whose ID is the channel id and
        /// whose checked state is UserSignedUp. On a false result channelCollection is null, except
        /// after a COMException thrown inside the loop, which leaves a partly filled collection.
        /// </summary>
        public bool GetChannels(out Autodesk.Internal.InfoCenter.ConfigurationUnitCollection channelCollection)
        {
            channelCollection = null;
            if (mCCManager == null)
                return false;
            try
            {
                if (mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1
                    && mPollingThreadStarted == false)
                {
                    StartPolling();
                }
                if (mCCManager != null
                    && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step2)
                {
                    // GetContents asks for the same list with both flags true and reads
                    // ContentCollection from it; here both are false.
                    Autodesk.Private.WsCommCntrLib.ICommCntrChannelCollection listOfChannels = mCCManager.GetChannelsAndContents(false, false) as Autodesk.Private.WsCommCntrLib.ICommCntrChannelCollection;
                    if (listOfChannels == null)
                        return false;

                    channelCollection = new Autodesk.Internal.InfoCenter.ConfigurationUnitCollection();
                    Autodesk.Private.WsCommCntrLib.ICommCntrChannel channel;
                    for (int i = 0; i < listOfChannels.Count; ++i)
                    {
                        channel = listOfChannels[(uint)i] as Autodesk.Private.WsCommCntrLib.ICommCntrChannel;
                        if (channel != null)
                        {
                            Autodesk.Internal.InfoCenter.ConfigurationUnit channelUnit = new Autodesk.Internal.InfoCenter.ConfigurationUnit(
                                channelCollection.SubKey, channel.DisplayString, channel.ChannelID, channel.Description, "", (int)Autodesk.Internal.InfoCenter.ConfigurationUnit.ConfigurationUnitType.Channel, channel.UserSignedUp);
                            channelUnit.ID = channel.ChannelID;
                            channelCollection.Add(channelUnit);
                        }
                        Marshal.ReleaseComObject(channel);
                    }
                    Marshal.ReleaseComObject(listOfChannels);
                    return true;
                }
                return false;
            }
            catch (COMException e)
            {
                InfoLog.AppendMessage(e.ToString());
                if (e.ErrorCode == (int)E_FAIL || e.ErrorCode == (int)E_NOTIMPL)
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Sends the checked state of every unit to the manager in one call, as a URL array and a
        /// flag array in the same order. It then simulates a channel-and-message NewDataState so
        /// subscribers rebuild their lists, which also clears mPollingNow and resets
        /// mLastUpdateTime. Needs step 2 and a non-null collection, and catches only COMException.
        /// </summary>
        public bool SignUpChannels(Autodesk.Internal.InfoCenter.ConfigurationUnitCollection channelCollection)
        {
            try
            {
                if (mCCManager != null
                   && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step2)
                {
                    Autodesk.Internal.InfoCenter.ConfigurationUnit channelUnit;
                    object[] arrayUrl = new string[channelCollection.Count];
                    short[] arraySignUp = new short[channelCollection.Count];
                    for (int i = 0; i < channelCollection.Count; ++i)
                    {
                        channelUnit = channelCollection[i];
                        arrayUrl[i] = channelUnit.Url;
                        // -1 and 0 are the COM VARIANT_BOOL values for true and false; units
                        // checked and unchecked give {-1, 0}.
                        arraySignUp[i] = channelUnit.Checked == true ? (short)-1 : (short)0;
                    }
                    // An empty collection skips the COM call but still raises the refresh and
                    // returns true.
                    if (channelCollection.Count > 0)
                        mCCManager.SignupChannels(arrayUrl, arraySignUp);
                    OnCommCenterManagerNewData((int)(Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Channel
                        | Autodesk.Private.InfoCenter.CommunicationCenter.WSNewDataType.WS_NewData_Message));
                    return true;
                }
            }
            catch (COMException e)
            {
                InfoLog.AppendMessage(e.ToString());
                if (e.ErrorCode == (int)E_FAIL || e.ErrorCode == (int)E_NOTIMPL)
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Builds the channel panel's result list, with lock(this) serializing concurrent callers.
        /// Real contents need step 2 and at least one completed update (LastUpdateTime above 0);
        /// otherwise one placeholder item explains why. A COMException returns the items gathered
        /// so far.
        /// </summary>
        public void GetContents(out ResultItemCollection channelContents)
        {
            lock (this)
            {
                channelContents = new ResultItemCollection(LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL"), null);
                if (mCCManager != null
                    && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step2
                    && mCCManager.LastUpdateTime > 0)
                {
                    try
                    {
                        Autodesk.Private.WsCommCntrLib.ICommCntrChannelCollection channels = mCCManager.GetChannelsAndContents(true, true) as Autodesk.Private.WsCommCntrLib.ICommCntrChannelCollection;
                        if (channels != null)
                        {
                            uint channelCount = channels.Count;
                            for (uint i = 0; i < channelCount; i++)
                            {
                                Autodesk.Private.WsCommCntrLib.ICommCntrChannel channel = channels[i] as Autodesk.Private.WsCommCntrLib.ICommCntrChannel;
                                int type = channel.ChannelType;
                                if (channel.ContentCollection != null)
                                {
                                    Autodesk.Private.WsCommCntrLib.ICommCntrContentCollection contents = channel.ContentCollection as Autodesk.Private.WsCommCntrLib.ICommCntrContentCollection;
                                    // Only channels with at least one content item go to
                                    // PopulateContents, which reads the collection again itself.
                                    if (contents.Count > 0)
                                    {
                                        PopulateContents(ref channelContents, channel);
                                    }
                                }
                                // Each channel wrapper is released once its contents have been
                                // copied.
                                Marshal.ReleaseComObject(channel);
                            }
                            Marshal.ReleaseComObject(channels);
                        }
                    }
                    catch (COMException e)
                    {
                        InfoLog.AppendMessage(e.ToString());
                        return;
                    }
                }
                else
                {

                    // Placeholders are chosen in this order: no internet, then "no results" once
                    // step 1 is reached, else a setup prompt; UpdateErrorMsg uses the same order
                    // on an existing item.
                    if (!NetworkConnection.IsConnectedToInternet)
                    {
                        Autodesk.Internal.InfoCenter.ResultItem itemNoNetwork = new Autodesk.Internal.InfoCenter.ResultItem();
                        itemNoNetwork.Title = LocalResources.GetString("STR_NO_CONNECTION_FOUND");
                        itemNoNetwork.TooltipText = "";
                        itemNoNetwork.Type = Autodesk.Internal.InfoCenter.ResultType.Error;
                        itemNoNetwork.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        channelContents.Add(itemNoNetwork);
                    }
                    else if (mCCManager != null && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
                    {
                        Autodesk.Internal.InfoCenter.ResultItem itemUnknownError = new Autodesk.Internal.InfoCenter.ResultItem();
                        itemUnknownError.Title = LocalResources.GetString("STR_NO_RESULTS");
                        itemUnknownError.TooltipText = "";
                        itemUnknownError.Type = Autodesk.Internal.InfoCenter.ResultType.Error;
                        itemUnknownError.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        channelContents.Add(itemUnknownError);
                    }
                    else
                    {
                        Autodesk.Internal.InfoCenter.ResultItem itemSetupIncomplete = new Autodesk.Internal.InfoCenter.ResultItem();
                        itemSetupIncomplete.Title = LocalResources.GetString("STR_COMMCNTR_SETUP");
                        itemSetupIncomplete.TooltipText = LocalResources.GetString("STR_COMMCNTR_SETUP_TT");
                        itemSetupIncomplete.Type = Autodesk.Internal.InfoCenter.ResultType.Unknown;
                        itemSetupIncomplete.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        // Only the setup prompt is clickable, and clicking it opens the settings
                        // dialog.
                        itemSetupIncomplete.ResultClicked += new EventHandler<Autodesk.Internal.InfoCenter.ResultClickEventArgs>(SetupIncompleteResultItemClicked);
                        channelContents.Add(itemSetupIncomplete);
                    }
                }
            }
        }

        /// <summary>
        /// Handle the setup incomplete click by showing the settings dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetupIncompleteResultItemClicked(object sender, Autodesk.Internal.InfoCenter.ResultClickEventArgs e)
        {
            // The dialog is initialised before GetInstance and ChangeToPanel are used, and shown
            // last.
            Autodesk.Internal.InfoCenter.PaletteMgr.InitSettingsDlg();
            InfoCenterSettingsDlg.GetInstance().ChangeToPanel(InfoCenterSettingsDlg.PanelGeneralName);
            Autodesk.Internal.InfoCenter.PaletteMgr.ShowSettingsDlg(this, new EventArgs());
        }

        /// <summary>
        /// Turns one channel's contents into result items by content type: messages link to their
        /// target URL, while patches and extensions link to the channel landing page and open
        /// through ClickLiveUpdate. Other content types add nothing. Each content wrapper is
        /// released after use, and the collection at the end.
        /// </summary>
        private void PopulateContents(ref ResultItemCollection contentCollection, Autodesk.Private.WsCommCntrLib.ICommCntrChannel channel)
        {
            Autodesk.Private.WsCommCntrLib.ICommCntrContentCollection contents = channel.ContentCollection as Autodesk.Private.WsCommCntrLib.ICommCntrContentCollection;
            if (contents != null)
            {
                uint contentTypeCount = contents.Count;
                for (uint j = 0; j < contentTypeCount; j++)
                {
                    Autodesk.Private.WsCommCntrLib.ICommCntrContent content = contents[j] as Autodesk.Private.WsCommCntrLib.ICommCntrContent;
                    Autodesk.Private.WsCommCntrLib.WSContentType type = content.ContentType;
                    if (type == Autodesk.Private.WsCommCntrLib.WSContentType.WS_Content_Message)
                    {
                        Autodesk.Internal.InfoCenter.ResultItem resultItem = new Autodesk.Internal.InfoCenter.ResultItem();
                        resultItem.Category = channel.DisplayString;
                        resultItem.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        resultItem.Timestamp = new DateTime((long)content.LaunchDate);
                        resultItem.Title = content.Name;
                        // no message content is desired, use description or url instead
                        if (content.Description != null)
                        {
                            resultItem.TooltipText = content.Description;
                        }
                        else
                        {
                            resultItem.TooltipText = content.TargetURL;
                        }
                        resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.WebUrl;
                        // TargetURL must be an absolute URI, or the Uri constructor throws.
                        resultItem.Uri = new Uri(content.TargetURL);
                        // LaunchDate is in seconds since the Unix epoch, so 86400 gives midnight
                        // one day after it. A value of zero or less means no date, and
                        // DateTime.MinValue keeps the message from passing any real update time.
                        if (content.LaunchDate > 0)
                        {
                            resultItem.Timestamp = (new DateTime(1970, 1, 1)).AddSeconds(content.LaunchDate);
                        }
                        else
                        {
                            resultItem.Timestamp = DateTime.MinValue;
                        }
                        // An item is new if it was launched after the last update seen here; a
                        // launch an hour after mLastUpdateTime is flagged, one an hour before is
                        // not.
                        resultItem.IsNew = mLastUpdateTime < resultItem.Timestamp.ToLocalTime();
                        contentCollection.Add(resultItem);
                    }
                    else if (type == Autodesk.Private.WsCommCntrLib.WSContentType.WS_Content_Patch)
                    {
                        Autodesk.Internal.InfoCenter.ResultItem resultItem = new Autodesk.Internal.InfoCenter.ResultItem();
                        // Clicking a patch builds the local update pages rather than following Uri
                        // directly.
                        resultItem.ResultClicked += new EventHandler<Autodesk.Internal.InfoCenter.ResultClickEventArgs>(ClickLiveUpdate);
                        resultItem.Category = channel.DisplayString;
                        resultItem.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        resultItem.TooltipText = content.Description;
                        resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.WebUrl;
                        resultItem.Uri = new Uri(channel.LandingPageURL);
                        // Title and icon follow the checked status. Available shows the
                        // product-available text; up to date shows a check icon as a non-link item
                        // of type Error; unknown error and any other status show error text.
                        switch (CheckLiveUpdate(content))
                        {
                            case Autodesk.Private.WsCommCntrLib.WSLUCheckStatus.wsLuPatchAvailable:
                                resultItem.Title = LocalResources.GetString("STR_COMMCNTR_PROD_AVAIL");
                                resultItem.CustomIconName = "PROD_UPTODATE";
                                break;
                            case Autodesk.Private.WsCommCntrLib.WSLUCheckStatus.wsLuUnknownError:
                                resultItem.Title = LocalResources.GetString("STR_COMMCNTR_ERR_UNK");
                                resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.Error;
                                break;
                            case Autodesk.Private.WsCommCntrLib.WSLUCheckStatus.wsLuPatchNone:
                                resultItem.Title = LocalResources.GetString("STR_COMMCNTR_PROD_UPTODATE");
                                resultItem.CustomIconName = "ICON_CHECK";
                                resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.Error;
                                resultItem.IsLink = false;
                                break;
                            default:
                                resultItem.Title = LocalResources.GetString("STR_COMMCNTR_ERR_PATCH");
                                resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.Error;
                                break;
                        }
                        if (content.LaunchDate > 0)
                        {
                            resultItem.Timestamp = (new DateTime(1970, 1, 1)).AddSeconds(content.LaunchDate);
                        }
                        else
                        {
                            // An undated patch counts as today, so it is new only when
                            // mLastUpdateTime is before today's midnight.
                            resultItem.Timestamp = DateTime.Today;
                        }
                        resultItem.IsNew = mLastUpdateTime < resultItem.Timestamp.ToLocalTime();
                        // The item is listed only when the manager returns 1 for this content
                        // type.
                        if (mCCManager.MsiCanInstall((int)type, null) == 1)
                        {
                            contentCollection.Add(resultItem);
                        }
                    }
                    else if (type == Autodesk.Private.WsCommCntrLib.WSContentType.WS_Content_Extension)
                    {
                        Autodesk.Internal.InfoCenter.ResultItem resultItem = new Autodesk.Internal.InfoCenter.ResultItem();
                        resultItem.ResultClicked += new EventHandler<Autodesk.Internal.InfoCenter.ResultClickEventArgs>(ClickLiveUpdate);
                        resultItem.Title = content.Name;
                        resultItem.TooltipText = content.Description;
                        resultItem.Uri = new Uri(channel.LandingPageURL);
                        resultItem.Type = Autodesk.Internal.InfoCenter.ResultType.WebUrl;
                        if (content.LaunchDate > 0)
                        {
                            resultItem.Timestamp = (new DateTime(1970, 1, 1)).AddSeconds((long)content.LaunchDate);
                        }
                        else
                        {
                            resultItem.Timestamp = DateTime.Today;
                        }
                        // Extensions use another rule: an item is new only when StatusCode is 0
                        // and its launch time is after the manager's LastUpdateTime, read again
                        // for each item.
                        if (content.StatusCode == 0 && resultItem.Timestamp.ToLocalTime() > LastUpdateTime)
                        { resultItem.IsNew = true; }
                        resultItem.Category = channel.DisplayString;
                        resultItem.Group = LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL");
                        if (mCCManager.MsiCanInstall((int)type, null) == 1)
                        {
                            contentCollection.Add(resultItem);
                        }
                    }
                    Marshal.ReleaseComObject(content);
                }
                Marshal.ReleaseComObject(contents);
            }
        }

        /// <summary>
        /// Public method to check for patch
        /// </summary>
        public void ClickLiveUpdate(object sender, Autodesk.Internal.InfoCenter.ResultClickEventArgs e)
        {
            Autodesk.Internal.InfoCenter.ResultItem clickedResultItem = sender as Autodesk.Internal.InfoCenter.ResultItem;
            if (clickedResultItem == null)
            {
                return;
            }

            // mProductProfile is read before the try block. Regex.Escape doubles every backslash,
            // so the path survives inside the double-quoted JavaScript string below; C:\P becomes
            // C:\\P, which the script reads back as C:\P.
            string strLUPath = System.IO.Path.Combine(mProductProfile.ProductPath, @"WebServices\WSLiveUpdate.xsl");
            strLUPath = Regex.Escape(strLUPath);

            string CommCntrDataFilePath = System.IO.Path.Combine(mProductProfile.UserDataFilePath, @"WebServices\WSCommCntrData.xml");
            CommCntrDataFilePath = Regex.Escape(CommCntrDataFilePath);

            try
            {
                // Encoding.Unicode writes UTF-16 with a byte order mark, and false overwrites the
                // copy left by an earlier click.
                StreamWriter swLiveUpdate = new StreamWriter(Application.LocalUserAppDataPath + @"\LiveUpdate.htm", false, Encoding.Unicode);
                swLiveUpdate.WriteLine("<html>");
                swLiveUpdate.WriteLine("<head>");
                swLiveUpdate.WriteLine("<script language=\"JavaScript1.2\" type=\"text/javascript\">");
                swLiveUpdate.WriteLine("function channelCollectionObj()");
                swLiveUpdate.WriteLine("{");
                swLiveUpdate.WriteLine("this.getChannelLandingPageFormatter = getChannelLandingPageFormatter;");
                swLiveUpdate.WriteLine("}");
                swLiveUpdate.WriteLine("function getChannelLandingPageFormatter(a, b)");
                swLiveUpdate.WriteLine("{");
                // Returns the escaped XSL path to any page that calls the formatter, whatever its
                // arguments.
                swLiveUpdate.WriteLine("return \"" + strLUPath + "\";");
                swLiveUpdate.WriteLine("}");
                swLiveUpdate.WriteLine("var channelCollection = new channelCollectionObj();");
                swLiveUpdate.WriteLine("var CommCntrDataFilePath=\"file://" + CommCntrDataFilePath + "\";");
                swLiveUpdate.WriteLine("var nLUErrType = 1;");
                swLiveUpdate.WriteLine("var nLULicenseErrType = 2;");
                swLiveUpdate.WriteLine("var nExtLicenseErrType = 3;");
                swLiveUpdate.WriteLine("var nRefreshErrType = 4;");
                // -1 means no error recorded; setErrorType stores an error code in the slot chosen
                // by document error type 1 to 4.
                swLiveUpdate.WriteLine("var WSDocErrorType = -1;");
                swLiveUpdate.WriteLine("var WSLUErrorType = -1;");
                swLiveUpdate.WriteLine("var WSLUInstallErrType = -1;");
                swLiveUpdate.WriteLine("var WSExtInstallErrType = -1;");
                swLiveUpdate.WriteLine("var WSRefreshErrType = -1;");
                swLiveUpdate.WriteLine("function setErrorType( docErrType, errorCode )");
                swLiveUpdate.WriteLine("{");
                swLiveUpdate.WriteLine("WSDocErrorType = docErrType;");
                swLiveUpdate.WriteLine("switch (docErrType)");
                swLiveUpdate.WriteLine("{");
                swLiveUpdate.WriteLine("case nLUErrType:");
                swLiveUpdate.WriteLine("WSLUErrorType = errorCode;break;");
                swLiveUpdate.WriteLine("case nLULicenseErrType:");
                swLiveUpdate.WriteLine("WSLUInstallErrType = errorCode;break;");
                swLiveUpdate.WriteLine("case nExtLicenseErrType:");
                swLiveUpdate.WriteLine("WSExtInstallErrType = errorCode;break;");
                swLiveUpdate.WriteLine("case nRefreshErrType:");
                swLiveUpdate.WriteLine("WSRefreshErrType = errorCode;break;");
                swLiveUpdate.WriteLine("}");
                swLiveUpdate.WriteLine("}");
                // Creates the patch object through ActiveX and returns its ApplyPatch code. If
                // ApplyPatch throws before a code is set the result is 32, and if the object
                // cannot be created it is 128.
                swLiveUpdate.WriteLine("function doApplyPatch(prodCode, patchLoc) {");
                swLiveUpdate.WriteLine("var retCode=0; var LiveUpdateObj = null;");
                swLiveUpdate.WriteLine("try{");
                swLiveUpdate.WriteLine("LiveUpdateObj = new ActiveXObject(\"CommCntrMaintenancePatch.CommCntrMaintenancePatch2\");");
                swLiveUpdate.WriteLine("if(LiveUpdateObj!=null) {");
                swLiveUpdate.WriteLine("try { retCode=LiveUpdateObj.ApplyPatch(prodCode,patchLoc);}");
                swLiveUpdate.WriteLine("catch(e2){if (retCode==0)retCode=32;}");
                swLiveUpdate.WriteLine("} else {");
                swLiveUpdate.WriteLine("retCode=128;");
                swLiveUpdate.WriteLine("}");
                swLiveUpdate.WriteLine("}catch(e1){retCode=128;}");
                swLiveUpdate.WriteLine("return retCode;");
                swLiveUpdate.WriteLine("}");


                swLiveUpdate.WriteLine("</script>");
                swLiveUpdate.WriteLine("<script language=\"JavaScript1.2\" type=\"text/javascript\">");
                swLiveUpdate.WriteLine("function redirect() {");
                // Makes this hidden page the opener of the visible frame and then navigates that
                // frame, so the page loaded there can reach this script through window.opener.
                swLiveUpdate.WriteLine("parent.WSLiveUpdate.opener = this.self;");
                swLiveUpdate.WriteLine("parent.WSLiveUpdate.location = '" + EncodeJavaScriptString(clickedResultItem.Uri.ToString()) + "';");
                swLiveUpdate.WriteLine("}");
                swLiveUpdate.WriteLine("</script>");


                swLiveUpdate.WriteLine("</head>");
                swLiveUpdate.WriteLine("<body onload=\"redirect();\">");
                swLiveUpdate.WriteLine("</body>");
                swLiveUpdate.WriteLine("</html>");
                // Closed before the frameset is written and opened, so the browser reads a
                // complete file.
                swLiveUpdate.Close();

                StreamWriter swLiveUpdateHTM = new StreamWriter(Application.LocalUserAppDataPath + @"\LiveUpdateFrame.htm", false, Encoding.Unicode);
                swLiveUpdateHTM.WriteLine("<html>");
                swLiveUpdateHTM.WriteLine("<HEAD>");
                swLiveUpdateHTM.WriteLine("</HEAD>");
                // Two rows: the named frame takes the full height and the frame loading
                // LiveUpdate.htm gets none, so its script runs unseen.
                swLiveUpdateHTM.WriteLine("<Frameset Rows='100%,0%'>");
                swLiveUpdateHTM.WriteLine("<frame name = 'WSLiveUpdate'>");
                // The src is relative and resolves against the folder of LiveUpdateFrame.htm, so
                // both files must be in the same directory.
                swLiveUpdateHTM.WriteLine("<frame src = 'LiveUpdate.htm' name = 'LiveUpdate'>");
                swLiveUpdateHTM.WriteLine("</Frameset>");
                swLiveUpdateHTM.WriteLine("<Body>");
                swLiveUpdateHTM.WriteLine("</Body>");
                swLiveUpdateHTM.WriteLine("</HTML>");
                swLiveUpdateHTM.Close();

                // A local file path is passed as the browser's argument.
                LaunchIEUrl(Application.LocalUserAppDataPath + @"\LiveUpdateFrame.htm");
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Encodes a value for use inside a quoted JavaScript string literal
        /// </summary>
        private static string EncodeJavaScriptString(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                    || ":/.?=&-_%#~+,;@!*()[]$".IndexOf(c) >= 0)
                {
                    sb.Append(c);
                }
                else
                {
                    // x4 gives the UTF-16 code unit as four lowercase hex digits; a surrogate pair
                    // becomes two escapes, which JavaScript joins again.
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Launches the InternetExplorer with the specified URL
        /// </summary>
        /// <param name="url">the path of the file as a URL</param>
        private void LaunchIEUrl(string url)
        {
            string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string filename = "iexplore.exe";
            string dirname = Path.Combine(filepath, @"Internet Explorer");
            string fullfilepath = System.IO.Path.Combine(dirname, filename);
            if (!File.Exists(fullfilepath))
            {
                fullfilepath = filename;
            }
            Process.Start(fullfilepath, url);
        }

        /// <summary>
        /// Checks for whether there is a Live Update pending or not
        /// </summary>
        /// <param name="content">the main patch content</param>
        /// <returns>WSLUCheckStatus</returns>
        private Autodesk.Private.WsCommCntrLib.WSLUCheckStatus CheckLiveUpdate(Autodesk.Private.WsCommCntrLib.ICommCntrContent content)
        {
            Autodesk.Private.WsCommCntrLib.WSLUCheckStatus wsStatus = (Autodesk.Private.WsCommCntrLib.WSLUCheckStatus)content.StatusCode;

            if (wsStatus == Autodesk.Private.WsCommCntrLib.WSLUCheckStatus.wsLuPatchAvailable)
            {
                RegistryKey componentRegKey = null;
                RegistryKey productRegKey = null;
                try
                {
                    componentRegKey = Registry.LocalMachine.OpenSubKey(mProductProfile.ProductHKLMPath + "\\CadManagerControl\\InfoCenter");
                    if (componentRegKey != null)
                    {
                        // The value is cast to int, so it must be stored as a DWORD; anything else
                        // throws into the catch below, which logs it and returns the status
                        // unchanged.
                        int productLUID = (int)componentRegKey.GetValue("LiveUpdateID", (object)0);
                        if (productLUID > 0)
                        {
                            // Opened writable because the restart time and the ID are written back
                            // below.
                            productRegKey = Registry.CurrentUser.OpenSubKey(mProductProfile.ProductHKCUPath + "\\InfoCenter", true);
                            if (productRegKey == null)
                            {
                                return wsStatus;
                            }
                            int productLUID_HKCU = (int)productRegKey.GetValue("LiveUpdateID", (object)0);
                            if (productLUID_HKCU <= productLUID)
                            {
                                string strGivenTime = (string)productRegKey.GetValue("LiveUpdateRestartTime", (object)null);
                                if (strGivenTime != null)
                                {
                                    // The value is a string of file-time ticks, written in the
                                    // same form a few lines below.
                                    DateTime time = DateTime.FromFileTime(System.Convert.ToInt64(strGivenTime));
                                    if (time < mLastUpdateTime)
                                    {
                                        return wsStatus;
                                    }
                                }
                                wsStatus = Autodesk.Private.WsCommCntrLib.WSLUCheckStatus.wsLuPatchNone;
                                productRegKey.SetValue("LiveUpdateRestartTime", DateTime.Now.ToFileTime().ToString());
                                productRegKey.SetValue("LiveUpdateID", productLUID);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    InfoLog.AppendMessage(e.ToString());
                }
                finally
                {
                    // The keys are closed in finally, so they are released on every return path,
                    // the early returns above included.
                    if (componentRegKey != null)
                    {
                        componentRegKey.Close();
                    }
                    if (productRegKey != null)
                    {
                        productRegKey.Close();
                    }
                }
            }
            return wsStatus;
        }

        /// <summary>
        /// Raised by OnCommCenterManagerNewData, both for real polls and after SignUpChannels.
        /// </summary>
        public event EventHandler<NewDataEventArgs> NewData;

        /// <summary>
        /// Rewrites only the title of an existing error item, with the same three-way choice as the
        /// placeholders in GetContents.
        /// </summary>
        public void UpdateErrorMsg(Autodesk.Internal.InfoCenter.ResultItem errorItem)
        {
            if (!NetworkConnection.IsConnectedToInternet)
            {
                errorItem.Title = LocalResources.GetString("STR_NO_CONNECTION_FOUND");
            }
            else if (mCCManager != null && mCCManager.WizardCompletedStep >= (int)Autodesk.Private.WsCommCntrLib.WSWizardState.WS_Wizard_Completed_Step1)
            {
                errorItem.Title = LocalResources.GetString("STR_NO_RESULTS");
            }
            else
            {
                errorItem.Title = LocalResources.GetString("STR_COMMCNTR_SETUP");
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the COM objects now; SuppressFinalize keeps the finalizer from repeating the
        /// work.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose both the managed and unmanaged ressources
        /// </summary>
        /// <param name="disposing">true to release managed ressources as well as unmanaged ones</param>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if ((mCCManager != null) && (mCCController != null))
                {
                    if (disposing)
                    {
                        // Skipped while a poll request is outstanding.
                        if (mPollingNow == false)
                            mCCManager.StopDataPollingThread();

                        // Remove event handler hooks added in the constructor code
                        mCCManager.NewDataState -= new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_NewDataStateEventHandler(OnCommCenterManagerNewData);
                        mCCManager.OnState -= new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_OnStateEventHandler(OnCommCenterManagerStateChange);
                        mCCManager.OnDemandState -= new Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_OnDemandStateEventHandler(OnCommCenterManagerOnDemandState);
                    }
                    Marshal.ReleaseComObject(mCCManager);

                    // Uses the same process id the manager was obtained with in
                    // GetCommCntrManager.
                    mCCController.DestroyCommCntrManager(Process.GetCurrentProcess().Id);
                    Marshal.ReleaseComObject(mCCController);
                }
            }
            catch (Exception)
            {
                // Don't do anything. Not throwing is the desired behavior.
            }
            finally
            {
                mCCManager = null;
                mCCController = null;
            }
        }

        /// <summary>
        /// Ensure that resources can be freed up before this instance is garbage collected.
        /// </summary>
        ~CommunicationCenter()
        {
            Dispose(false);
        }

        #endregion
    }
}
