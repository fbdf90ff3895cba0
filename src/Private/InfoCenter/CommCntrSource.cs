using System;
using System.Collections.ObjectModel;

using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    #region CommCntrSource ---------------------------------------------------------------

    internal class CommCntrSource : SourceBase, IDisposable
    {
        #region Fields
        private ICommunicationCenterConnector   mConnector;
        private CommunicationCenter             mCommCntr;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for CommCntrSource
        /// </summary>
        public CommCntrSource(ICommunicationCenterConnector connector)
        {
            mConnector = connector;
            InitCommunicationCenter();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes CommunicationCenter
        /// </summary>
        private void InitCommunicationCenter()
        {
            if (mConnector != null)
            {
                mCommCntr = new CommunicationCenter(mConnector.GetProductProfile());
                mCommCntr.GetContents(out mResults);
                mCommCntr.NewData += new EventHandler<CommunicationCenter.NewDataEventArgs>(OnCommCenterNewData);
            }
        }

        /// <summary>
        /// Gets called when the CommunicationCenter polls for new data
        /// </summary>
        private void OnCommCenterNewData(object sender, CommunicationCenter.NewDataEventArgs e)
        {
            ResultItemCollection newResults;
            mCommCntr.GetContents(out newResults);

            OnNewItem(new NewItemEventArgs(null));

            if ((mResults != null) && (newResults != null) )
            {
                lock ("CommCenterResultFilter")
                    CommCenterResultFilter.mFullResults.Clear();
                CommCenterResultFilter.AddResults(newResults);

                if (CommCenterResultFilter.FilterResults() == null)
                    return;
                //add new items append their IsNew flags appropriately.
                foreach (ResultItem r in CommCenterResultFilter.FilterResults())
                {
                    if(r.Type != ResultType.Error)
                    { 
                        if (mResults.Contains(r) == false)
                            r.IsNew = true;

                        if (r.IsNew)
                            OnNewItem(new NewItemEventArgs(r));
                    }
                }

                mResults = newResults;
            }
        }

        /// <summary>
        /// Polls the communication center for more items.
        /// </summary>
        public override void PollNow()
        {
            if (mCommCntr == null)
                return;

            // update the communication center
            mCommCntr.PollNow();

            // Update the error message when states are no longer equal
            // - Initially communications center will say we are not connected but will poll for results,
            //   eventually results will come.
            // - Offline: Initially communications center will say we are connected, then do not get
            //   results until polling later.
            try
            {               
                if (NetworkConnection.HasConnectedStatusChanged && // Only do this if we absolutley have to
                    (this.mResults != null) &&
                    (this.mResults.Count == 1) &&
                    (this.mResults[0].Type == ResultType.Error) &&
                    (this.mResults[0].Group == LocalResources.GetString("STR_PANEL_AUTODESK_CHANNEL")))
                {
                    mCommCntr.UpdateErrorMsg(this.mResults[0]);
                }
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.Message);
            }
        }

        /// <summary>
        /// Gets or sets the CountryCode
        /// </summary>
        public string CountryCode
        {
            get
            {
                return mCommCntr == null ? null : mCommCntr.CountryCode;
            }
            set
            {
                if (mCommCntr != null)
                    mCommCntr.CountryCode = value;
            }
        }

        /// <summary>
        /// Gets the last time the CommunicationCenter was polled
        /// </summary>
        public DateTime LastUpdateTime
        {
            get
            {
                return mCommCntr.LastUpdateTime;
            }
        }

        /// <summary>
        /// Gets a list of channels
        /// </summary>
        /// <param name="channelCollection">The collection of channels</param>
        /// <returns>True or False depending on success</returns>
        public bool GetChannels(out ConfigurationUnitCollection channelCollection)
        {
            channelCollection = null;
            return mCommCntr != null && mCommCntr.GetChannels(out channelCollection);
        }

        /// <summary>
        /// Signs up a channel
        /// </summary>
        /// <param name="channelCollection">The collection of channels</param>
        /// <returns>True or False depending on success</returns>
        public bool SignUpChannels(ConfigurationUnitCollection channelCollection)
        {
            return mCommCntr.SignUpChannels(channelCollection);
        }

        /// <summary>
        /// Handles the click of a liveupdate item sent from CommunicationCenter
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">Event arguments</param>
        public void LiveUpdateClicked(object sender, ResultClickEventArgs args)
        {
            if (mCommCntr == null)
                return;

            mCommCntr.ClickLiveUpdate(sender, args);
        }

        /// <summary>
        /// Polls the communication center for results
        /// </summary>
        /// <returns>Result Item Collection</returns>
        public override ResultItemCollection ExecuteQuery()
        {
            if (mCommCntr != null)
                mCommCntr.GetContents(out mResults);
            AddZeroResultsMsg();

            return mResults;
        }
        #endregion  // Methods

        #region Dispose Methods

        /// <summary>
        /// Disposes the CommunicationCenter when disposed
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (mCommCntr != null)
                mCommCntr.Dispose();
        }
        #endregion
    }

    #endregion // CommCntrSource
}
