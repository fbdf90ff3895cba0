using System;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    public class SearchCompletedEventArgs : EventArgs
    {
        #region Fields

        private ResultItemCollection mResultItemCollection;
        private bool mStopThread;

        #endregion

        #region Properties

        /// <summary>
        /// This is a collection of results that was returned by searching
        /// the community site
        /// </summary>
        public ResultItemCollection ResultItemCollection
        {
            get { return mResultItemCollection; }
            set { mResultItemCollection = value; }
        }

        public bool IsNeedToStopThread
        {
            get { return mStopThread; }
            set { mStopThread = value; }
        }


        #endregion
    }
}
