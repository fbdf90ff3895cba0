/*
 * A borderless Windows Forms balloon whose shape is a body rectangle with a tab rectangle on top.
 * ReSetAttribute takes the toolbar's geometry, sizes the window through the virtual MeasureSize
 * and places the tab. ShowMe sizes the window again, resets the opacity, shows the balloon and
 * starts the display timer. When that timer ticks, the balloon either hides at once or hands over
 * to the fade timer, which lowers Opacity step by step, then hides it and raises ClosedByTimer. A
 * click on the close glyph hides it and raises ClosedByUser.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// A borderless pop-up hanging under the InfoCenter toolbar: a tab over the comm-center
    /// button joined to the body below it. It shows without taking the focus, hides itself after
    /// DisplayDuration seconds (fading out first when fading is on) and has a close glyph at the
    /// top right of the body. CloseNow only hides it, so the balloon manager can show it again;
    /// Close disposes it.
    /// </summary>
    internal abstract class InfoBalloonBase : Form
    {
        /// <summary>
        /// Static, so every balloon starts with the same width. Derived classes can read it through
        /// MaxWidth.
        /// </summary>
        private static int mMaxWidth = 320;
        private const int CloseIconSize = 10;
        private int mDisplayDuration = 10;
        private float mOpacity = 1.0f;
        private bool mEnableFading;
        /// <summary>
        /// Empty until ReSetAttribute runs, so the window shape is at first the body alone.
        /// </summary>
        private Rectangle mTabRect = Rectangle.Empty;
        private Timer mDisplayTimer = new Timer();
        private Timer mFadeTimer = new Timer();

        public event EventHandler ClosedByTimer;
        public BalloonClickedCloseEventHandler ClosedByUser;

        protected InfoBalloonBase()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            BackColor = Color.FromArgb(255, 255, 225);
            DoubleBuffered = true;
            Size = new Size(mMaxWidth, 80);
            mDisplayTimer.Tick += new EventHandler(OnDisplayTimerTick);
            mFadeTimer.Interval = 50;
            mFadeTimer.Tick += new EventHandler(OnFadeTimerTick);
        }

        protected InfoBalloonBase(int displayDuration, float opacity, bool enableFading)
            : this()
        {
            mDisplayDuration = displayDuration;
            mOpacity = opacity;
            mEnableFading = enableFading;
        }

        protected InfoBalloonBase(int x, int y, int displayDuration, float opacity, bool enableFading)
            : this(displayDuration, opacity, enableFading)
        {
            Location = new Point(x, y);
        }

        public static int MaxWidth
        {
            get { return mMaxWidth; }
        }

        /// <summary>Seconds the balloon stays; PaletteMgr.DisplayDurationMaxValue keeps it until closed.</summary>
        public int DisplayDuration
        {
            get { return mDisplayDuration; }
        }

        public bool IsFadingEnabled
        {
            get { return mEnableFading; }
        }

        protected Rectangle TabRect
        {
            get { return mTabRect; }
        }

        protected int MarginTop
        {
            get { return 6; }
        }

        protected int MarginBottom
        {
            get { return 8; }
        }

        protected int MarginInner
        {
            get { return 6; }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>Shows the balloon without activating it and starts its display timer.</summary>
        public void ShowMe()
        {
            mFadeTimer.Stop();
            AutoResizeWindow();
            Opacity = mOpacity;
            Show();
            mDisplayTimer.Stop();
            // A duration of zero or less still gives a one-second interval, because a Windows
            // Forms timer will not take an interval of zero or less. A duration of 10 gives 10000
            // ms.
            mDisplayTimer.Interval = Math.Max(1, mDisplayDuration) * 1000;
            mDisplayTimer.Start();
        }

        /// <summary>
        /// Stops both timers so that a pending tick cannot fade or hide the balloon later. It does
        /// not dispose the form.
        /// </summary>
        public void CloseNow()
        {
            mDisplayTimer.Stop();
            mFadeTimer.Stop();
            Hide();
        }

        /// <summary>
        /// Places the tab over the comm-center button of a toolbar whose right edge the balloon
        /// shares, and sizes the body below the toolbar's height. All values are device pixels.
        /// </summary>
        public void ReSetAttribute(int toolbarWidth, int commCenterButtonLeft, int commCenterButtonWidth, int toolbarHeight)
        {
            // The tab's height is set before MeasureSize runs, so an override sees the new height.
            // The tab's X waits until the new Width is known.
            mTabRect = new Rectangle(0, 0, commCenterButtonWidth, toolbarHeight);
            Size = MeasureSize();
            // The balloon's right edge lines up with the toolbar's, so a toolbar x maps to
            // toolbarX - (toolbarWidth - Width). With a toolbar 400 wide, a balloon 320 wide and a
            // button at 300 that is 24 wide, X = 220. X is then clamped to 0..296 so the tab stays
            // inside the window.
            mTabRect.X = Math.Max(0, Math.Min(Width - commCenterButtonWidth, commCenterButtonLeft - (toolbarWidth - Width)));
            UpdateRegion();
            Invalidate();
        }

        protected virtual Size MeasureSize()
        {
            return Size;
        }

        protected Rectangle GetCloseIconRect()
        {
            // The glyph sits just below the tab, at the body's top right. With Width 320 and a tab
            // 24 high it is (304, 30, 10, 10).
            return new Rectangle(Width - MarginInner - CloseIconSize, mTabRect.Height + MarginInner, CloseIconSize, CloseIconSize);
        }

        protected void AutoResizeWindow()
        {
            Size = MeasureSize();
            UpdateRegion();
            Invalidate();
        }

        private GraphicsPath GetOutline()
        {
            GraphicsPath path = new GraphicsPath();
            // The outline is one pixel smaller than the window, so the gray border is drawn inside
            // the clipped region built from the full size in UpdateRegion.
            path.AddRectangle(new Rectangle(0, mTabRect.Height, Width - 1, Height - mTabRect.Height - 1));
            // A tab with no width or height is left out, which gives a plain rectangle before
            // ReSetAttribute runs.
            if (mTabRect.Height > 0 && mTabRect.Width > 0)
                path.AddRectangle(new Rectangle(mTabRect.X, 0, mTabRect.Width - 1, mTabRect.Height));
            return path;
        }

        private void UpdateRegion()
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddRectangle(new Rectangle(0, mTabRect.Height, Width, Height - mTabRect.Height));
                if (mTabRect.Height > 0 && mTabRect.Width > 0)
                    path.AddRectangle(new Rectangle(mTabRect.X, 0, mTabRect.Width, mTabRect.Height + 1));
                Region = new Region(path);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (GraphicsPath path = GetOutline())
            using (Pen border = new Pen(Color.Gray))
            {
                g.DrawPath(border, path);
            }
            Rectangle rc = GetCloseIconRect();
            using (Pen pen = new Pen(Color.DimGray, 2))
            {
                g.DrawLine(pen, rc.Left, rc.Top, rc.Right, rc.Bottom);
                g.DrawLine(pen, rc.Left, rc.Bottom, rc.Right, rc.Top);
            }
        }

        /// <summary>A click on the close glyph hides the balloon and tells ClosedByUser.</summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Clicks outside the glyph do nothing.
            if (!GetCloseIconRect().Contains(e.X, e.Y))
                return;
            CloseNow();
            if (ClosedByUser != null)
                ClosedByUser(this);
        }

        private void OnDisplayTimerTick(object sender, EventArgs e)
        {
            mDisplayTimer.Stop();
            if (mEnableFading)
                mFadeTimer.Start();
            else
                CloseNow();
        }

        private void OnFadeTimerTick(object sender, EventArgs e)
        {
            // Each 50 ms tick takes 0.05 off the opacity. From 1.0 the balloon reaches 0.05 or
            // less after about 19 ticks, roughly one second, and then hides.
            if (Opacity > 0.05)
            {
                Opacity -= 0.05;
                return;
            }
            CloseNow();
            if (ClosedByTimer != null)
                ClosedByTimer(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // The timers are disposed only on an explicit Dispose, not from the finalizer.
            if (disposing)
            {
                mDisplayTimer.Dispose();
                mFadeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
