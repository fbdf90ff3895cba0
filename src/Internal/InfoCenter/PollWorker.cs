/*
 * A BackgroundWorker that polls the one SourceBase passed as the RunWorkerAsync argument on a
 * worker thread. Each new item the source raises is reported through ProgressChanged with progress
 * 10 and the item as user state. When polling finishes, the source itself becomes the result; a
 * missing or wrong-typed argument cancels the work instead.
 */
using System;
using System.ComponentModel;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    [DesignerCategory("code")]
    internal class PollWorker : BackgroundWorker
    {

        public PollWorker()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The thread culture is set before any source work runs on this pool thread.
            PaletteMgr.SetThreadCulture();
            SourceBase sb = e.Argument as SourceBase;
            if (sb == null)
            {
                //Should not go here...
                e.Cancel = true;
                return;
            }

            sb.NewItemEvent += new EventHandler<NewItemEventArgs>(sb_NewItemEvent);
            try
            {
                sb.PollNow();
            }
            finally
            {
                // The handler is removed in finally, so the source stops reporting to this worker
                // even if PollNow throws.
                sb.NewItemEvent -= new EventHandler<NewItemEventArgs>(sb_NewItemEvent);
            }
            e.Result = sb;
            return;
        }

        void sb_NewItemEvent(object sender, NewItemEventArgs e)
        {
            if (e != null && e.NewItem != null)
                ReportProgress(10, e.NewItem);
        }
    }
}
