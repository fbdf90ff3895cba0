/*
 * Queues info balloons for the toolbar in three lists and shows them one by one by priority.
 * Newest fixed-duration WpfInfoBalloon comes first, then InfoBalloon entries in order by
 * mIndexOfCurrentBalloon, then all indefinite WpfInfoBalloons together. Add files a balloon and
 * calls ShowBalloons. Timer, visibility and user-close events come back through OnBalloonDisappear
 * or OnUserCloseBalloon, which drop or advance entries and call ShowBalloons again. CreateManager
 * must run before Manager returns anything but null. Placement is computed from the toolbar's
 * screen position in GetBalloonLocation and redone when the toolbar moves.
 */
using System;
using System.Collections.Generic;

using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;
using System.Collections;
using System.Drawing;
using Autodesk.Windows;

namespace Autodesk.Private.InfoCenter
{
	/// <summary>
	/// A singleton class that manages how/when info balloons are shown.
	/// </summary>
	class BalloonManager
	{
        // the static instance
        private static BalloonManager mOneManager;

#region //Manage the singleton instance
		/// <summary>
		/// Accessor to the singleton instance of this class
		/// </summary>
		internal static BalloonManager Manager
		{
            get {
                // Stays null until CreateManager has run once.
                return mOneManager;
            }
		}

        /// <summary>
        /// Creates the singleton instance of this class
        /// </summary>
        /// <param name="tb">Toolbar where the singleton instance is manifesting</param>
        /// <returns>singleton instance</returns>
        internal static BalloonManager CreateManager(InfoToolbar tb)
        {
            // Only the first call's toolbar is kept; later calls return the existing instance and
            // ignore tb.
            if (mOneManager == null)
            {
                mOneManager = new BalloonManager(tb);
            }
            return mOneManager;
        }
#endregion

        /// <summary>
        /// InfoBalloon entries in arrival order, shown one at a time at mIndexOfCurrentBalloon.
        /// </summary>
        private ArrayList mInternalBalloons = new ArrayList();
        /// <summary>
        /// WpfInfoBalloon entries whose DisplayDuration equals PaletteMgr.DisplayDurationMaxValue;
        /// they have no disappear handlers and leave only by user close or CleanUp(true).
        /// </summary>
        private ArrayList mDYKBalloonsIndefiniteDuration = new ArrayList();
        /// <summary>
        /// Other WpfInfoBalloon entries; the last one added is shown first.
        /// </summary>
        private ArrayList mDYKBalloonsFixedDuration = new ArrayList();
        private bool mUserClosedBalloon = false;
        private InfoToolbar mToolbar;
        /// <summary>
        /// Zero-based position in mInternalBalloons; balloons display it plus one.
        /// </summary>
        private int mIndexOfCurrentBalloon;
        private InfoBalloonBase mCurrentBln;
        
        /// <summary>Singleton constructor, private to disallow any previously created instance</summary>
        private BalloonManager(InfoToolbar tb) 
        {
            mToolbar = tb;
            // Lets visible balloons be moved to follow the toolbar.
            mToolbar.LocationChanged += OnToolbarLocationChanged; 
        }

        /// <summary>
        /// Add a InfoBalloonBase derived class to this manager. The balloons will be invoked 
        /// automatically one by one, after a certain duration. 
        /// </summary>
        /// <param name="bln">Balloon to add</param>
        public void Add(InfoBalloonBase bln)
        {
            // WpfInfoBalloon is tested first. Any other type throws before anything is stored.
            if (bln is WpfInfoBalloon)
                AddDidYouKnowBalloon(bln);
            else if (bln is InfoBalloon)
                AddInternalBalloon(bln);
            else 
                throw new Exception("Unsupported balloon class");

            // Runs after every add, so a new fixed-duration balloon can replace a visible internal
            // one at once.
            ShowBalloons();
        }

        private void AddInternalBalloon(InfoBalloonBase bln)
        {
            // sanity check
            if (bln == null)
                return;
            if (!mInternalBalloons.Contains(bln))
                mInternalBalloons.Add(bln);
        }

        private void AddDidYouKnowBalloon(InfoBalloonBase bln)
        {
            // sanity check
            if (bln == null)
                return;

            // A balloon whose DisplayDuration equals the maximum counts as indefinite; any other
            // value, such as a shorter one, is fixed-duration.
            if (bln.DisplayDuration == PaletteMgr.DisplayDurationMaxValue) 
                AddToIndefiniteDuration(bln);
            else 
                AddToFixedDuration(bln);
        }

        private void AddToFixedDuration(InfoBalloonBase bln)
        {
            // add this balloon to the fixed-duration group
            if (!mDYKBalloonsFixedDuration.Contains(bln)) // do not add the duplicate balloon
                mDYKBalloonsFixedDuration.Add(bln);
        }

        private void AddToIndefiniteDuration(InfoBalloonBase bln)
        {
            // add this balloon to the DykBalloon group
            if (!mDYKBalloonsIndefiniteDuration.Contains(bln))
                mDYKBalloonsIndefiniteDuration.Add(bln);
        }

        /// <summary>
        /// Invoke all valid info balloons one at a time.
        /// </summary>
        private void ShowBalloons()
        {
            // With the toolbar hidden nothing is shown, but the queued balloons stay for a later
            // call.
            if (mToolbar == null || !mToolbar.IsVisible)
                return;

            // Fixed-duration balloons win over internal ones, which win over indefinite ones.
            if (mDYKBalloonsFixedDuration.Count > 0){
                // The visible internal balloon is closed without moving the index, so it comes
                // back after the fixed queue is empty.
                if (mCurrentBln != null && mCurrentBln.Visible && mInternalBalloons.Contains(mCurrentBln))
                    mCurrentBln.CloseNow();
                mCurrentBln = mDYKBalloonsFixedDuration[mDYKBalloonsFixedDuration.Count - 1] as InfoBalloonBase;
            }
            else if (mIndexOfCurrentBalloon < mInternalBalloons.Count && mIndexOfCurrentBalloon >= 0)
            {
                // Indefinite balloons make way for internal ones: all visible ones are closed
                // first.
                if (mCurrentBln != null && mDYKBalloonsIndefiniteDuration.Contains(mCurrentBln))
                {
                    mCurrentBln.CloseNow();
                    foreach (InfoBalloonBase b in mDYKBalloonsIndefiniteDuration)
                    {
                        if (b.Visible)
                            b.CloseNow();
                    }
                }
                else if (mUserClosedBalloon || (mCurrentBln != null && mCurrentBln.Visible))
                    return;
                // The preceding else-if returns if the user closed an internal balloon or the
                // current one is still visible, so a shown balloon is not replaced.
                mCurrentBln = mInternalBalloons[mIndexOfCurrentBalloon] as InfoBalloonBase;
                
            }
            else if (mDYKBalloonsIndefiniteDuration.Count > 0)
            {
                // All indefinite balloons are shown together; mCurrentBln ends as the last of
                // them.
                foreach (InfoBalloonBase b in mDYKBalloonsIndefiniteDuration)
                {
                    ShowBalloon(b);
                    mCurrentBln = b;
                }
                return;
            }

            if (mCurrentBln != null)
                ShowBalloon(mCurrentBln);
        }

        private void ShowBalloon(InfoBalloonBase balloon)
        {
            // if this balloon is shown, no need to progress
            if (balloon.Visible)
                return;

            //compute and set balloon location before showing
            balloon.Location = GetBalloonLocation(balloon);

            // for internal balloons, let's prepare for event handling
            if (balloon is InfoBalloon)
            {
                InfoBalloon bln = balloon as InfoBalloon;
                // Removing before adding keeps repeated shows from subscribing the same handler
                // twice.
                bln.mGoNextBln -= new EventHandler(OnGoNext);
                bln.mGoNextBln += new EventHandler(OnGoNext);
                bln.mGoPrevBln -= new EventHandler(OnGoPrevious);
                bln.mGoPrevBln += new EventHandler(OnGoPrevious);
                // One-based position for display, e.g. index 0 of 3 shows as 1 of 3.
                bln.BalloonIdx = mIndexOfCurrentBalloon + 1;
                bln.BalloonCount = mInternalBalloons.Count;
                if (PaletteMgr.mManager != null)
                {
                    bln.FavoriteButtonClicked -= PaletteMgr.mManager.UpdateFavorites;
                    bln.FavoriteButtonClicked += PaletteMgr.mManager.UpdateFavorites;
                }
            }
            // Every balloon type reports user closes through OnUserCloseBalloon.
            balloon.ClosedByUser -= new BalloonClickedCloseEventHandler(OnUserCloseBalloon);
            balloon.ClosedByUser += new BalloonClickedCloseEventHandler(OnUserCloseBalloon);

            //show the balloon and listen to the close event only for those fixed-duration balloons
            balloon.ShowMe();
            // Only non-indefinite balloons get a disappear handler, so only they advance the queue
            // on their own.
            if (!mDYKBalloonsIndefiniteDuration.Contains(balloon))
            {
                balloon.ClosedByTimer -= new EventHandler(OnBalloonDisappear);
                balloon.VisibleChanged -= new EventHandler(OnBalloonDisappear);
                // Fading balloons report the end through ClosedByTimer, others through
                // VisibleChanged; both old handlers are removed first so only one is ever
                // attached.
                if (balloon.IsFadingEnabled)
                    balloon.ClosedByTimer += new EventHandler(OnBalloonDisappear);
                else
                    balloon.VisibleChanged += new EventHandler(OnBalloonDisappear);
            }
        }

        private void OnUserCloseBalloon(InfoBalloonBase ballooon)
        {
            // Closing any internal balloon drops the whole internal and fixed-duration queues.
            if (mInternalBalloons.Contains(ballooon))
            {
                mUserClosedBalloon = true;
                ClearInternalBalloons();
            }
            else if (mDYKBalloonsIndefiniteDuration.Contains(ballooon))
            {
                // An indefinite balloon the user closes is dropped for good and no longer counts
                // as current.
                mDYKBalloonsIndefiniteDuration.Remove(ballooon);
                mCurrentBln = null;
            }
            else if (mDYKBalloonsFixedDuration.Contains(ballooon))
                OnBalloonDisappear(ballooon, EventArgs.Empty);
        }

        /// <summary>
        /// Closes and empties the internal and fixed-duration lists and resets the index to 0;
        /// indefinite balloons are left as they are.
        /// </summary>
        internal void ClearInternalBalloons()
        {
            if (mCurrentBln != null && mCurrentBln.Visible && !mDYKBalloonsIndefiniteDuration.Contains(mCurrentBln))
            {
                mCurrentBln.CloseNow();
                mCurrentBln = null;
            }

            mIndexOfCurrentBalloon = 0;
            foreach (InfoBalloonBase b in mInternalBalloons)
                b.Close();
            foreach (InfoBalloonBase b in mDYKBalloonsFixedDuration)
                b.Close();
            mInternalBalloons.Clear();
            mDYKBalloonsFixedDuration.Clear();
            mUserClosedBalloon = false;
        }

        /// <summary>
        /// Pass true to also close and drop the indefinite balloons.
        /// </summary>
        internal void CleanUp(bool cleanIndefiniteDYKBalloons)
        {
            ClearInternalBalloons();
            if (cleanIndefiniteDYKBalloons)
            {
                foreach (InfoBalloonBase b in mDYKBalloonsIndefiniteDuration)
                    b.Close();
                mDYKBalloonsIndefiniteDuration.Clear();
            }
        }

        private void OnBalloonDisappear(object sender, EventArgs e)
        {
            // The event sender is the balloon that went away.
            InfoBalloonBase bln = sender as InfoBalloonBase;
            if (bln == null)
                return;

            // A fixed-duration balloon is removed from its queue; an internal one moves the index
            // to the next entry.
            if (bln is WpfInfoBalloon && mDYKBalloonsFixedDuration.Contains(bln))
            {
                mDYKBalloonsFixedDuration.Remove(bln);
                bln.Close();
                mCurrentBln = null;
            }
            else 
                mIndexOfCurrentBalloon++;

            // E.g. with 3 internal balloons the index reaches 3 after the last one, so the queue
            // is cleared.
            if (mInternalBalloons.Count > 0 && mIndexOfCurrentBalloon >= mInternalBalloons.Count)
                ClearInternalBalloons();

            // Only restarts showing while some list still holds a balloon.
            if (mInternalBalloons.Count > 0 || mDYKBalloonsFixedDuration.Count > 0 || mDYKBalloonsIndefiniteDuration.Count > 0)
                ShowBalloons();
        }

        /// <summary>
        /// When toolbar location changes, visible current balloons must reset their locations
        /// </summary>
        /// <param name="sender">The toolbar</param>
        /// <param name="e">nothing</param>
        void OnToolbarLocationChanged(object sender, EventArgs e)
        {
            // Nothing to move while no balloon is shown.
            if (mCurrentBln == null || !mCurrentBln.Visible)
                return;
            if (mCurrentBln is WpfInfoBalloon)
            {
                // Moves the whole group the current WPF balloon belongs to, since indefinite
                // balloons can be visible together.
                if (mDYKBalloonsFixedDuration.Contains(mCurrentBln))
                {
                    foreach (InfoBalloonBase b in mDYKBalloonsFixedDuration)
                    {
                        if (b.Visible)
                            b.Location = GetBalloonLocation(b);
                    }
                }
                else
                {
                    foreach (InfoBalloonBase b in mDYKBalloonsIndefiniteDuration)
                    {
                        if (b.Visible)
                            b.Location = GetBalloonLocation(b);

                    }
                }
            }
            else
                mCurrentBln.Location = GetBalloonLocation(mCurrentBln);
        }

        /// <summary>
        /// Closes the sender even on the last balloon; the index only moves if a next entry exists.
        /// </summary>
        private void OnGoNext(object sender, EventArgs e)
        {
            InfoBalloon bln = sender as InfoBalloon;
            if (bln == null)
                return;

            bln.CloseNow();
            if (mIndexOfCurrentBalloon < mInternalBalloons.Count - 1)
            {
                mIndexOfCurrentBalloon++;
                ShowBalloons();
            }
        }

        private void OnGoPrevious(object sender, EventArgs e)
        {
            InfoBalloon bln = sender as InfoBalloon;
            if (bln == null)
                return;

            bln.CloseNow();
            // At index 0 the balloon is closed and nothing earlier is shown.
            if (mIndexOfCurrentBalloon > 0)
            {
                mIndexOfCurrentBalloon--;
                ShowBalloons();
            }
        }

        /// <summary>
        /// Aligns the balloon's right edge with the toolbar's right edge at the toolbar's top. E.g.
        /// ActualWidth 200 with scale 1.5 gives width 300; toolbar origin on screen (1000, 50) and
        /// balloon.Width 250 give (1050, 50).
        /// </summary>
        private System.Drawing.Point GetBalloonLocation(InfoBalloonBase balloon)
        {
            // Without a toolbar the balloon keeps its current location.
            if (mToolbar == null)
                return balloon.Location;
            if (balloon == null)
                return new Point(0,0);

            // Toolbar sizes are multiplied by this scale factor before they are combined with the
            // balloon's Drawing-based width and location.
            double dpiScaling = NativeMethods.GetDpiScale();
            double width = mToolbar.ActualWidth * dpiScaling;
            double height = mToolbar.ActualHeight * dpiScaling;
            int leftMargin = (int)(mToolbar.CommCenterButtonLeft * dpiScaling);
            int commCenterButtonWidth = (int)(mToolbar.CommCenterButtonWidth * dpiScaling);

            // Runs before balloon.Width is read below, so the width used is the one after this
            // call.
            balloon.ReSetAttribute((int)width, leftMargin, commCenterButtonWidth, (int)height);

            System.Windows.Point pt = new System.Windows.Point(0, 0);
            System.Windows.Point pt1 = mToolbar.PointToScreen(pt);
            System.Windows.Point pt2 = new System.Windows.Point(pt1.X + width - balloon.Width, pt1.Y);

            return new System.Drawing.Point((int)pt2.X, (int)pt2.Y);
        }

        /// <summary>
        /// Count of queued InfoBalloon entries only; WPF balloons are not included.
        /// </summary>
        internal int InternalBalloonCount
        {
            get { return mInternalBalloons.Count; }
        }
	}
}
