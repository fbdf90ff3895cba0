/*
 * Draws a popup balloon for one result link, with a heading taken from the category or group, the
 * link title as clickable content, a favorite toggle and a page indicator with previous and next
 * arrows. The constructors wrap the incoming result in a LinkItemNode, and InitializeComponent
 * then picks the favorite icon. Painting runs theme, content and page info in that order, and the
 * Get...Rect helpers place each part from the base TabRect, the margins and the fixed icon sizes.
 * Clicks are hit-tested against those same rectangles, and mouse movement swaps the shared content
 * font and color for a hover effect. MeasureSize computes the window size and stores the content
 * rectangle that painting later relies on.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Private.InfoCenter;
    using Autodesk.InfoCenter;

    internal class InfoBalloon : InfoBalloonBase
    {
        #region Private Data Members

        /// <summary>
        /// These fonts and the content color are static, so every balloon shares them, and a hover
        /// change made by one balloon shows in any other balloon that repaints before it resets.
        /// </summary>
        private static Font mThemeFont = new Font(SystemFonts.MenuFont.Name, 8, FontStyle.Bold);
        private static Font mContentFont = new Font(SystemFonts.MenuFont.Name, 8, FontStyle.Regular);
        private static Font mPageInfoFont = new Font(SystemFonts.MenuFont.Name, 6, FontStyle.Regular);
        private static Color mContentColor = Color.Black;
        /// <summary>
        /// Height of the heading row; content starts one row below the heading, and the favorite
        /// icon is mLineHeight - 2 square (14 px at 16).
        /// </summary>
        private int mLineHeight = 16;
        /// <summary>
        /// Reserves the left icon column in every layout, even when no RSS icon is drawn; each
        /// arrow button is half of it (23 / 2 = 11 px by integer division).
        /// </summary>
        private int RSSIconSize = 23;
        /// <summary>
        /// Only enters the width budget in WidthExceptContent; the favorite icon itself is drawn at
        /// mLineHeight - 2.
        /// </summary>
        private int FavIconSize = 14;
        /// <summary>
        /// Overwritten from the BalloonManager on every paint, so a value set through BalloonCount
        /// lasts only until the next repaint.
        /// </summary>
        private int mBalloonCount = 1;
        /// <summary>
        /// One-based position shown as "idx/count"; 1 disables the left arrow, and a value equal to
        /// the count disables the right one.
        /// </summary>
        private int mBalloonIdx = 1;

        private LinkItemNode mItem = null;
        private Icon mDisplayIcon = null;
        private string mCategory = null;
        private string mGroup = null;
        private Icon mFavIcon = null;
        /// <summary>
        /// Raised with this balloon when the favorite icon is clicked, except for Error items.
        /// </summary>
        public LinkItemTailClickedEventHandler FavoriteButtonClicked;
        /// <summary>
        /// Filled in by MeasureSize; GetContentRect uses only its width and height, so content
        /// painting depends on MeasureSize having run.
        /// </summary>
        private Rectangle ContentRc;
        /// <summary>
        /// Raised from a click on the next arrow; mGoPrevBln is raised the same way for the
        /// previous arrow.
        /// </summary>
        public EventHandler mGoNextBln;
        public EventHandler mGoPrevBln;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the balloon without an item and does not call InitializeComponent, so no favorite
        /// icon is loaded.
        /// </summary>
        private InfoBalloon()
        {
            mItem = null;
        }

        /// <summary>
        /// The favorite icon is released after the base disposal has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (mFavIcon != null)
                mFavIcon.Dispose();
        }

        /// <summary>
        /// A null result leaves the item, category and group null, so Content becomes empty and no
        /// favorite icon is loaded.
        /// </summary>
        public InfoBalloon(ResultItem resultItem)
        {
            if (resultItem != null)
                mItem = new LinkItemNode(resultItem, null);
            else
                mItem = null;
            if (resultItem != null)
            {
                mCategory = resultItem.Category;
                mGroup = resultItem.Group;
            }

            InitializeComponent();
        }

        /// <summary>
        /// Same wrapping as the single-argument constructor, but it also passes the position,
        /// display duration and opacity to the base class.
        /// </summary>
        public InfoBalloon(ResultItem resultItem, int XPos, int YPos, int displayDuration, float opacity)
            : base(XPos, YPos, displayDuration, opacity, true)
        {
            if (resultItem != null)
                mItem = new LinkItemNode(resultItem, null);
            else
                mItem = null;
            if (resultItem != null)
            {
                mCategory = resultItem.Category;
                mGroup = resultItem.Group;
            }
            InitializeComponent();
        }

        /// <summary>
        /// Builds a ResultItem from a bare URL: the title becomes the content, the absolute URI
        /// becomes the tooltip, and file URIs become LocalFile while all others become WebUrl.
        /// targetUrl must not be null, because its AbsoluteUri is read. The group stays null, so
        /// ThemeTitle falls back to the category.
        /// </summary>
        internal InfoBalloon(string category, string title,  Icon icon, Uri targetUrl, int XPos, int YPos, int displayDuration, float opacity)
            : base(XPos, YPos, displayDuration, opacity, true)
        {
            ResultItem ri = new ResultItem();
            mCategory = category;
            mDisplayIcon = icon;
            ri.IsNew = true;
            ri.Title = title;
            ri.TooltipText = targetUrl.AbsoluteUri;
            ri.Uri = targetUrl;
            ri.Type = targetUrl.IsFile ? ResultType.LocalFile : ResultType.WebUrl;
            if (ri != null)
                mItem = new LinkItemNode(ri, null);
            else
                mItem = null;
            InitializeComponent();
        }
        #endregion

        #region Initialize
        /// <summary>
        /// When called from another thread, it re-runs itself on the UI thread through Invoke, then
        /// loads the ON or OFF favorite icon that matches the item's current state.
        /// </summary>
        private void InitializeComponent()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.InitializeComponent));
                return;
            }

            if (mItem != null)
            {
                if (mItem.IsFavorite)
                    mFavIcon = LocalResources.GetObject("Favorite_ON") as Icon;
                else
                    mFavIcon = LocalResources.GetObject("Favorite_OFF") as Icon;
            }
        }
        #endregion

        #region Event Handlers

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DoPaint(e);
        }

        /// <summary>
        /// Hit areas are tested in a fixed order (close, favorite, previous, next), each grown by 5
        /// px on every side, so a 14 px icon accepts clicks in a 24 px square. Close works even
        /// without an item, and a click that matches none of them opens the result.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            Rectangle rc = this.GetCloseIconRect();
            rc.Inflate(5, 5);
            if (rc.Contains(e.X, e.Y))
            {
                this.CloseNow();
                if (ClosedByUser != null)
                    ClosedByUser(this);
                return;
            }

            if (mItem == null)
                return;

            rc = this.GetFavoriteIconRect();
            rc.Inflate(5, 5);
            if (rc.Contains(e.X, e.Y))
            {
                // The handler is expected to change the favorite state; the icon is reloaded
                // afterwards from mItem.IsFavorite, so it shows whatever state the handler left.
                if (mItem.Type != ResultType.Error && FavoriteButtonClicked != null)
                    FavoriteButtonClicked(this);

                if (mFavIcon != null)
                    mFavIcon.Dispose();

                if (mItem.IsFavorite)
                    mFavIcon = LocalResources.GetObject("Favorite_ON") as Icon;
                else
                    mFavIcon = LocalResources.GetObject("Favorite_OFF") as Icon;
                this.Invalidate();
                return;
            }

            // The arrow rectangles stay clickable on the first and last page; PaintPageInfo only
            // changes how the arrows look.
            rc = this.GetPreviousButtonRect();
            rc.Inflate(5, 5);
            if (rc.Contains(e.X, e.Y))
            {
                if (mGoPrevBln != null)
                    mGoPrevBln(this, e);
                return;
            }

            rc = this.GetNextButtonRect();
            rc.Inflate(5, 5);
            if (rc.Contains(e.X, e.Y))
            {
                if (mGoNextBln != null)
                    mGoNextBln(this, e);
                return;
            }

            if (mItem != null && mItem.ResultItem != null)
                mItem.ResultItem.OnResultClicked(new ResultClickEventArgs());
        }

        /// <summary>
        /// Underline and blue are applied only when the pointer is outside the page block, both
        /// arrows and the favorite icon, and below TabRect.Height + mLineHeight. Any other position
        /// resets the content to regular black, and every move recreates the shared font and
        /// repaints.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Rectangle rc = this.GetFavoriteIconRect();
            Rectangle rcPage = GetPageRect();
            if (!rcPage.Contains(e.X, e.Y))
            {
                Rectangle preRc = GetPreviousButtonRect();
                if (!preRc.Contains(e.X, e.Y))
                {
                    Rectangle nextRc = GetNextButtonRect();
                    if (!nextRc.Contains(e.X, e.Y))
                    {
                        if (!rc.Contains(e.X, e.Y) && e.Y > this.TabRect.Height + mLineHeight)
                        {
                            mContentFont.Dispose();
                            mContentFont = new Font(SystemFonts.MenuFont.Name, 8, FontStyle.Underline);
                            mContentColor = Color.Blue;
                            this.Invalidate();
                            return;
                        }
                    }
                }
            }
            mContentFont.Dispose();
            mContentFont = new Font(SystemFonts.MenuFont.Name, 8, FontStyle.Regular);
            mContentColor = Color.Black;
            this.Invalidate();
        }

        /// <summary>
        /// Leaving the balloon always restores the regular black content style.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mContentFont.Dispose();
            mContentFont = new Font(SystemFonts.MenuFont.Name, 8, FontStyle.Regular);
            mContentColor = Color.Black;
           
            this.Invalidate();
        }
        #endregion

        #region Paint

        /// <summary>
        /// Runs after the base painting in OnPaint, so these parts are drawn on top of it.
        /// </summary>
        private void DoPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            PaintTheme(g);
            PaintContent(g);
            PaintPageInfo(g);
        }

        /// <summary>
        /// The RSS icon is loaded for each paint and disposed after drawing. The heading is cut to
        /// one line that fits the theme rectangle, and a colon is appended.
        /// </summary>
        private void PaintTheme(Graphics g)
        {
            if (g == null)
                return;

            // paint icon
            Rectangle rc = GetBeginIconRect();
            if (IsRSS)
            {
                Icon icon = LocalResources.GetObject("ICON_RSS") as Icon;
                if (icon != null)
                {
                    g.DrawIcon(icon, rc);
                    icon.Dispose();
                }
            }

            // paint theme text
            rc = GetThemeRect();
            string txt = WordWrapper.GetStringWithWidth(g, ThemeTitle, mThemeFont, rc.Width, 1);
            txt += ":";
            g.DrawString(txt, mThemeFont, Brushes.Black, rc.Location);
        }

        /// <summary>
        /// The content rectangle comes from ContentRc, and the favorite icon is drawn only when
        /// there is content to show.
        /// </summary>
        private void PaintContent(Graphics g)
        {
            if (g == null || Content == null || Content == "")
                return;

            StringFormat txtFormat = new StringFormat();
            txtFormat.LineAlignment = StringAlignment.Near;

            Rectangle rc = GetContentRect();
            using (SolidBrush contentBrush = new SolidBrush(mContentColor))
                g.DrawString(Content, mContentFont, contentBrush, rc);
            if (mFavIcon != null)
                g.DrawIcon(mFavIcon, GetFavoriteIconRect());
        }

        /// <summary>
        /// The width of the page label grows to the measured text but never drops below
        /// RSSIconSize, so a label like "2/5" that measures under 23 px is centered in 23 px.
        /// </summary>
        private void PaintPageInfo(Graphics g)
        {
            if (g == null)
                return;

            mBalloonCount = Private.InfoCenter.BalloonManager.Manager.InternalBalloonCount;
            string info = mBalloonIdx.ToString() + "/" + mBalloonCount.ToString();

            StringFormat txtFormat = new StringFormat();
            txtFormat.LineAlignment = StringAlignment.Near;
            txtFormat.Alignment = StringAlignment.Center;


            Rectangle rect = GetPageRect();
            rect.Width = Math.Max(RSSIconSize, (int)(g.MeasureString(info, mPageInfoFont).Width + 1));
            g.DrawString(info, mPageInfoFont, Brushes.Black, rect, txtFormat);
            txtFormat.Dispose();

            Icon icon = null;
            // With a single balloon, the index equals the count, so both arrows show their OFF
            // icons.
            if (mBalloonIdx == 1)
                icon = LocalResources.GetObject("LEFT_OFF") as Icon;
            else
                icon = LocalResources.GetObject("Left_ON") as Icon;
            if (icon != null)
            {
                g.DrawIcon(icon, GetPreviousButtonRect());
                icon.Dispose();
            }

            if (mBalloonIdx == mBalloonCount)
                icon = LocalResources.GetObject("RIGHT_OFF") as Icon;
            else
                icon = LocalResources.GetObject("Right_ON") as Icon;
            if (icon != null)
            {
                g.DrawIcon(icon, GetNextButtonRect());
                icon.Dispose();
            }
        }

        /// <summary>
        /// Text is measured with a wrap width of MaxWidth - WidthExceptContent, and
        /// WidthExceptContent + 1 is added back to each width. If either width exceeds MaxWidth the
        /// result is MaxWidth, otherwise the larger one. Example: theme 120 and content 200 with a
        /// WidthExceptContent of 70 give 191 and 271, so a MaxWidth of 300 yields 271.
        /// </summary>
        protected override Size MeasureSize()
        {
            Graphics g = this.CreateGraphics();

            StringFormat txtFormat = new StringFormat();
            txtFormat.LineAlignment = StringAlignment.Near;

            SizeF szThemeString = g.MeasureString(ThemeTitle, mThemeFont, InfoBalloonBase.MaxWidth - WidthExceptContent, txtFormat);
            SizeF szContentString = g.MeasureString(Content, mContentFont, InfoBalloonBase.MaxWidth - WidthExceptContent,
                    txtFormat);
            txtFormat.Dispose();
            g.Dispose();

            int nW = (int)szThemeString.Width + WidthExceptContent + 1;
            int cW = (int)szContentString.Width + WidthExceptContent + 1;
            int fnW = 0;
            if (nW > MaxWidth || cW > MaxWidth)
                fnW = MaxWidth;
            else
                fnW = Math.Max(nW, cW);

            // The width comes from the balloon's width at the moment of the call, not from fnW,
            // while the height is the measured content height.
            ContentRc = new Rectangle(0, 0, this.Width - WidthExceptContent, (int)szContentString.Height);

            int tempHeight;
            tempHeight = TabRect.Height + MarginTop + MarginBottom;
            tempHeight += mLineHeight + (int)szContentString.Height;
            // The height is the larger of the text stack (heading row plus content) and the left
            // column (RSS icon, inner margin, page-info line and one arrow row).
            tempHeight = Math.Max(tempHeight, TabRect.Height + MarginTop + RSSIconSize + MarginInner + mPageInfoFont.Height + RSSIconSize / 2 + MarginBottom);

            return new Size(fnW, tempHeight);
        }

        #endregion

        #region Rectangles' Frames

        /// <summary>
        /// Returns an empty rectangle at the origin when there is no item or the item is an Error;
        /// otherwise the icon sits at the right edge, one heading row plus MarginInner below the
        /// tab.
        /// </summary>
        private Rectangle GetFavoriteIconRect()
        {
            if (mItem == null || mItem.Type == ResultType.Error)
                return new Rectangle(0, 0, 0, 0);

            int nSize = mLineHeight - 2;
            return new Rectangle(this.Width - MarginInner - nSize, this.TabRect.Height + mLineHeight + MarginInner, nSize, nSize);
        }

        /// <summary>
        /// When the balloon is not RSS, the rectangle keeps its top-left corner but has zero size,
        /// so the page label and arrows placed under its Bottom move up by RSSIconSize.
        /// </summary>
        private Rectangle GetBeginIconRect()
        {
            if (mItem == null || IsRSS == false)
                return new Rectangle(MarginInner, this.TabRect.Height + MarginTop, 0, 0);
            else
                return new Rectangle(MarginInner, this.TabRect.Height + MarginTop, RSSIconSize, RSSIconSize);
        }

        /// <summary>
        /// Content and heading both start after the reserved icon column (MarginInner + RSSIconSize
        /// + MarginBottom), whether or not an RSS icon is drawn.
        /// </summary>
        private Rectangle GetContentRect()
        {
            return new Rectangle(MarginInner + RSSIconSize + MarginBottom, TabRect.Height + MarginTop + mLineHeight, ContentRc.Width, ContentRc.Height);
        }

        private Rectangle GetThemeRect()
        {
            return new Rectangle(MarginInner + RSSIconSize + MarginBottom, this.TabRect.Height + MarginTop, ContentWidth, mLineHeight);
        }

        /// <summary>
        /// The arrows sit 12 px below the top of the page label, with previous at the column start
        /// and next directly to its right.
        /// </summary>
        private Rectangle GetPreviousButtonRect()
        {
            Rectangle beginRc = GetBeginIconRect();
            return new Rectangle(MarginInner, beginRc.Bottom + MarginInner + 12, RSSIconSize / 2, RSSIconSize / 2);
        }

        private Rectangle GetNextButtonRect()
        {
            Rectangle beginRc = GetBeginIconRect();
            return new Rectangle(MarginInner + RSSIconSize / 2, beginRc.Bottom + MarginInner + 12, RSSIconSize / 2, RSSIconSize / 2);
        }

        private Rectangle GetPageRect()
        {
            Rectangle beginRc = GetBeginIconRect();
            return new Rectangle(MarginInner, beginRc.Bottom + MarginInner, this.Width, RSSIconSize);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Derived from the title alone; Equals requires equal titles, so equal balloons share a
        /// hash, and a missing item or title gives 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (mItem != null && mItem.Title != null)
                return mItem.Title.GetHashCode();
            return 0;
        }

        /// <summary>
        /// Two balloons without items are equal, and one with an item never equals one without.
        /// Otherwise the title, timestamp, subtitle and result URI must all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            InfoBalloon ifb = obj as InfoBalloon;
            if (ifb == null)
                return false;

            if (ifb.mItem == null || mItem == null)
                return ifb.mItem == mItem;

            if (ifb.mItem.Title == this.mItem.Title && ifb.mItem.TimeStamp == mItem.TimeStamp && ifb.mItem.SubTitle == mItem.SubTitle && ifb.mItem.ResultItem.Uri == mItem.ResultItem.Uri)
                return true;
            else
                return false;
        }

        #endregion

        #region Public Properties

        public string Group
        {
            get
            {
                return mGroup;
            }
        }

        public string Category
        {
            get
            {
                return mCategory;
            }
        }

        /// <summary>
        /// A non-empty category wins; otherwise the group is used, which can be null.
        /// </summary>
        public string ThemeTitle
        {
            get
            {
                if (Category != null && Category != "")
                    return Category;
                else
                    return Group;
            }
        }

        public string Content
        {
            get
            {
                if (mItem != null)
                    return mItem.Title;

                return "";
            }
        }

        /// <summary>
        /// True when the group matches the STR_RSS_FEEDS resource string, so RSS detection follows
        /// that resource's current text.
        /// </summary>
        public bool IsRSS
        {
            get
            {
                return (mGroup == Autodesk.InfoCenter.LocalResources.GetString("STR_RSS_FEEDS"));
            }
        }

        /// <summary>
        /// Horizontal space used by everything except the text: an inner margin on both sides, the
        /// icon column, two bottom margins and the favorite icon width.
        /// </summary>
        int WidthExceptContent
        {
            get
            {
                return MarginInner + RSSIconSize + MarginBottom + MarginBottom + FavIconSize + MarginInner;
            }
        }

        int ContentWidth
        {
            get
            {
                return this.Width - WidthExceptContent;
            }
        }
        /// <summary>
        /// The setter replaces the item only; the favorite icon, category and group keep the values
        /// taken from the previous item.
        /// </summary>
        public Private.InfoCenter.LinkItemNode Item
        {
            get
            {
                return mItem;
            }
            set
            {
                mItem = value;
            }
        }

        public int BalloonCount
        {
            get
            {
                return mBalloonCount;
            }
            set
            {
                mBalloonCount = value;
            }
        }

        public int BalloonIdx
        {
            get
            {
                return mBalloonIdx;
            }
            set
            {
                mBalloonIdx = value;
            }
        }
        #endregion
    }
}
