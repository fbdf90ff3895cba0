/*
 * Ties one toolbar button, found by its index in the toolbar's source items, to an InfoPalette
 * that is created on first use and to the sources whose results fill it. ShowPalette is the entry
 * point. On first use it builds the palette through InitPalette, places it under the toolbar with
 * LocatePalette, refreshes its content through RetrievePaletteResults according to the palette
 * type, and then shows it. Search palettes query again only when the query, group or category
 * differs from the cached values. Communication and subscription palettes refresh only while the
 * palette's UpdateNeeded flag is set, and favorite palettes reload on every show. While the
 * palette is visible, its button is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Autodesk.Windows;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Private.InfoCenter;

namespace Autodesk.Internal.InfoCenter
{
    // Keep paired button and palette with their configuration/sources information
    internal class BtnPalettePair
    {
        /// <summary>
        /// Stays null until the first ShowPalette call runs InitPalette; LocatePalette returns
        /// without doing anything while it is null.
        /// </summary>
        private InfoPalette mPalette = null;
        private PaletteType mPaletteType = PaletteType.Others;
        private InfoToolbar mToolbar = null;
        /// <summary>
        /// Index into mToolbar.Source.Items; it supplies the palette's title and selects the button
        /// whose enabled state follows the palette's visibility.
        /// </summary>
        private int mBtnIndex = -1;
        /// <summary>
        /// Holds SourceBase objects and stays null until AddSources or the setter supplies a list;
        /// RetrievePaletteResults enumerates it, so it must be set before a palette is shown.
        /// </summary>
        private ArrayList mSourceArray = null;
        private FavoritesSource mFavSource = null;
        private Configuration mConfig = null;

        public InfoPalette Palette
        {
            get { return mPalette; }
            set { mPalette = value; }
        }

        public PaletteType paletteType
        {
            get { return mPaletteType; }
            set { mPaletteType = value; }
        }

        public ArrayList SourceArray
        {
            get { return mSourceArray; }
            set { mSourceArray = value; }
        }

        public FavoritesSource Favorites
        {
            get { return mFavSource; }
            set { mFavSource = value; }
        }

        // Caching to minimize the querying that occurs when buttons aren't clicked 
        // (e.g. mouse over and focus)
        string mCachedQueryString = null;
        /// <summary>
        /// All three cached values are compared together; ClearCachedSettings resets them to empty,
        /// so the next search with any non-empty query runs again.
        /// </summary>
        string mCachedGroup = null;
        string mCachedCategory = null;

        public BtnPalettePair(int iBtnIdx, InfoToolbar toolbar, PaletteType type, Configuration config)
        {
            mToolbar = toolbar;
            mBtnIndex = iBtnIdx;
            mConfig = config;
            mPaletteType = type;
        }

        private void InitPalette()
        {
            // Subscription center palettes use the SubscriptionInfoPalette subclass, and every
            // other type uses a plain InfoPalette with its type; both are titled with the button
            // item's name.
            if (PaletteType.SubscriptionCenter == mPaletteType)
                mPalette = new SubscriptionInfoPalette(mToolbar.Source.Items[mBtnIndex].Name);
            else
                mPalette = new InfoPalette(mToolbar.Source.Items[mBtnIndex].Name, mPaletteType);

            // Makes the host application's main window the owner of the WPF palette window.
            WindowInteropHelper helper = new WindowInteropHelper(mPalette);
            helper.Owner = ComponentManager.ApplicationWindow;


            mPalette.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnPaletteVisibilityChanged);
            // Saved palette settings are loaded from the configuration's registry root before
            // UpdatePaletteFromConfiguration applies the configuration to this pair.
            mPalette.LoadFromRegistry(mConfig.RootKey, true);
            mPalette.FavoriteIconCllicked += new LinkItemTailClickedEventHandler(PaletteMgr.mManager.UpdateFavorites);
            PaletteMgr.mManager.UpdatePaletteFromConfiguration(this);
            mPalette.Animate = mConfig.mGeneralConfiguration.AnimateEffect;
            // Starts out stale, so the first show of a communication or subscription palette
            // fetches results.
            mPalette.UpdateNeeded = true;

            // subscribe to the Pin and Close events
            mPalette.PinStateToggled += new EventHandler(PaletteMgr.mManager.OnActivePalettePinToggled);
            mPalette.PaletteClosed += new EventHandler(PaletteMgr.mManager.OnActivePaletteClosed);
        }

        public void LocatePalette()
        {
            if (mPalette == null)
                return;

            // The toolbar's origin is converted to screen coordinates and adjusted for DPI; the
            // palette is placed relative to the whole toolbar, not to an individual button.
            Point btnLocation = new Point(0, 0);
            Point btnToolbarPoint = mToolbar.PointToScreen(btnLocation);
            DPIHelper.AdjustForDPI(ref btnToolbarPoint);

            Point btnLeftBottom = new Point(btnToolbarPoint.X,
                                 btnToolbarPoint.Y + mToolbar.ActualHeight);
            Point btnRightBottom = new Point(btnToolbarPoint.X + mToolbar.ActualWidth,
                                 btnToolbarPoint.Y + mToolbar.ActualHeight);

            Point palRightBottom = new Point(btnLeftBottom.X + mPalette.Width,
                                 btnLeftBottom.Y);

            // test the InfoPalette's right-bottom corner (which is calculated by assuming 
            // the palette and the ribbon button have the same left x) to make sure it is within the current work area,
            // if not, then move the palette to the left, which is making the palette's right-bottom
            // match the button's right-bottom
            Rect palRect = new Rect(btnLeftBottom.X, btnLeftBottom.Y, 
                mPalette.ActualWidth, mPalette.ActualHeight);
            Rect workArea = Autodesk.Windows.NativeMethods.GetCurrentWorkArea(palRect);

            // Example: with the toolbar at x=1800 and 100 wide, a palette 300 wide and the work
            // area's right edge at 1920, the trial corner at 2100 lies outside, so the left edge
            // becomes 1900 - 300 = 1600 and the palette's right edge lines up with the toolbar's
            // right edge.
            if (!workArea.Contains(palRightBottom))
                btnLeftBottom.X = btnRightBottom.X - mPalette.Width;

            mPalette.Location = btnLeftBottom;
            // Caps the content height so the palette fits between the toolbar bottom and the
            // work-area bottom once the top and bottom border heights are subtracted; the cap
            // never drops below 5.
            mPalette.mContentBorder.MaxHeight = Math.Max(5, workArea.Bottom - palRightBottom.Y 
                - (mPalette.mBottomBorder.ActualHeight + mPalette.mTopBorder.ActualHeight));
        }

        public void ShowPalette(bool bVisible, string query, string group, string category)
        {
            if (mPalette == null)
                InitPalette();

            // Hiding only collapses the palette, so the same instance and its content are reused
            // on the next show.
            if (bVisible)
            {
                LocatePalette();

                if (PaletteType.Search == mPaletteType)
                {
                    // note that we cache these string values so that repeated clicking on the palette
                    // does not query again
                    if (query != null && query != string.Empty && 
                        (query != mCachedQueryString || group != mCachedGroup || category != mCachedCategory))
                    {
                        mCachedQueryString = query;
                        mCachedGroup = group;
                        mCachedCategory = category;
                        // Retrieve results
                        RetrievePaletteResults(query, group, category);
                    }
                }
                else if (mPaletteType == PaletteType.CommunicationCenter ||
                    mPaletteType == PaletteType.SubscriptionCenter)
                {
                    if (mPalette.UpdateNeeded)
                    {
                        RetrievePaletteResults(query, group, category);
                    }
                }
                else if (mPaletteType == PaletteType.Favorite)
                {
                    RetrievePaletteResults(query, group, category);
                }

                // Show is called only when the palette is not already visible.
                if (mPalette.Visibility != Visibility.Visible)
                    mPalette.Show();
            }
            else // want to hide palette
            {
                mPalette.Visibility = Visibility.Collapsed;
                return;
            }
        }

        void OnPaletteVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InfoPalette palette = (sender as InfoPalette);
            if (palette == null)
                return;

            // The button is disabled while its palette is visible and enabled again once the
            // palette is hidden; the toolbar then refreshes its focus state.
            RibbonItem btnCurr = mToolbar.Source.Items[mBtnIndex];
            if (btnCurr != null)
                btnCurr.IsEnabled = !palette.IsVisible;

            mToolbar.OnFocusChanged(this, null);
        }

        // Only support one query string for InfoPalette at same time.
        private void RetrievePaletteResults(string query, string group, string category)
        {
            string queryString = query;

            if (mPaletteType == PaletteType.Search)
            {
                if (mPalette != null)
                    mPalette.Clear();

                // Every source receives the query string, but a source is queried only if the
                // group is empty, or it is an Isys source whose group matches and whose category
                // matches (an empty category matches any), or it is a web search source while the
                // localized online group is selected, or it is any other non-null source.
                foreach (SourceBase sb in SourceArray)
                {
                    sb.QueryString = queryString;
                    IsysSource isys = sb as IsysSource;
                    // Only need to add the results when
                    // 1. the category belongs to web results, while it is not isys relavant
                    // 2. the results belongs to default group or selected group
                    if (group == string.Empty || 
                        (isys != null && group != string.Empty && group == isys.Group && 
                        (category == string.Empty || category == isys.Category))
                        || (sb is WebSearchSource && group == Autodesk.InfoCenter.LocalResources.GetString("STR_ADSK_ONLINE")
                        || (isys == null && !(sb is WebSearchSource) && sb != null)
                        ))
                    {
                        ResultItemCollection itr = sb.ExecuteQuery();
                        if (mFavSource != null)
                            mFavSource.CheckFavorites(ref itr);

                        mPalette.AddResultItemCollection(itr, false);
                    }
                }
            }
            else if (mPaletteType == PaletteType.CommunicationCenter ||
                mPaletteType == PaletteType.SubscriptionCenter)
            {
                // Uses the same lock string as CommCenterResultFilter, so clearing the shared
                // full-result set cannot interleave with AddResults or FilterResults.
                lock ("CommCenterResultFilter")
                    CommCenterResultFilter.mFullResults.Clear();
                mPalette.Clear();
                // No new query runs here: each source's existing Results are added to the shared
                // set and checked against favorites, and only the filtered view reaches the
                // palette.
                foreach (SourceBase sb in SourceArray)
                {
                    CommCenterResultFilter.AddResults(sb.Results);
                    ResultItemCollection ric = sb.Results;
                    if (mFavSource != null)
                        mFavSource.CheckFavorites(ref ric);
                }
                mPalette.AddResultItemCollection(CommCenterResultFilter.FilterResults(), false);
                mPalette.UpdateNeeded = false;
            }
            else if (mPaletteType == PaletteType.Favorite)
            {
                // A favorites palette shows only the first source's Results; with no sources, the
                // old content is kept.
                if (SourceArray.Count > 0)
                {
                    // Clear the old data
                    mPalette.Clear();

                    SourceBase sb = SourceArray[0] as SourceBase;
                    if (sb != null)
                    {
                        mPalette.AddResultItemCollection(sb.Results, false);
                    }
                }
            }
        }

        public SourceBase GetSource(int idx)
        {
            // An out-of-range index, negative or too large, returns null instead of throwing.
            if (idx < 0 || idx >= mSourceArray.Count)
                return null;
            return mSourceArray[idx] as SourceBase;
        }

        public void AddSources(SourceBase sb)
        {
            // The source list is created on the first add.
            if (mSourceArray == null)
                mSourceArray = new ArrayList();
            mSourceArray.Add(sb);
        }

        public void RemoveSources(SourceBase sb)
        {
            if (mSourceArray == null)
                return;
            mSourceArray.Remove(sb);
        }

        internal void ClearCachedSettings()
        {
            mCachedQueryString = string.Empty;
            mCachedGroup = string.Empty;
            mCachedCategory = string.Empty;
        }
    }
}
