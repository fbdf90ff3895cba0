using System;

using System.Drawing;//for color etc.
using System.Drawing.Drawing2D;// for GraphicsPath

using System.Runtime.InteropServices;//for dll functions

using System.Windows.Interop;
using System.Windows;

namespace Autodesk.Private.InfoCenter
{
    class RegionWorker
    {
        #region private member
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRoundRectRgn(
           int nLeftRect,     // x-coordinate of upper-left corner
           int nTopRect,      // y-coordinate of upper-left corner
           int nRightRect,    // x-coordinate of lower-right corner
           int nBottomRect,   // y-coordinate of lower-right corner
           int nWidthEllipse, // width of ellipse
           int nHeightEllipse // height of ellipse
        );

        [DllImport("gdi32.dll")]
        public static extern int CombineRgn(
          IntPtr hrgnDest,   // handle to destination region
          IntPtr hrgnSrc1,   // handle to source region
          IntPtr hrgnSrc2,   // handle to source region
          int fnCombineMode  // region combining mode
        );
        // Combine modes
        public static int RgnAnd = 1;
        public static int RgnOr = 2;
        public static int RgnXor = 3;
        public static int RgnDiff = 4;
        public static int RgnCopy = 5;

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("User32.dll")]
        public static extern Int32 SendMessage(
          IntPtr hwnd,     // handle to destination window 
          int msg,         // message
          IntPtr wParam,   // first message parameter
          IntPtr lParam    // second message parameter
        ); 
        #endregion
        #region member method
        //
        // input: rect and iCornerRadius
        // return: round corner region
        // Please don't forget to call Dispose() on the returned region.
        //
        public static System.Drawing.Region GetRoundedRectRgn(System.Drawing.Rectangle rect,int iCornerRadius)
        {
            IntPtr hRgn = CreateRoundRectRgn(
                                     rect.Left,
                                     rect.Top,
                                     rect.Right,
                                     rect.Bottom,
                                     iCornerRadius * 2,
                                     iCornerRadius * 2
                                   );

            System.Drawing.Region rRegion = System.Drawing.Region.FromHrgn(hRgn);

            // Don't forget to call DeleteObject to delete this region.

            DeleteObject(hRgn);

            return rRegion;
        }
        //
        // input: rect and iCornerRadius
        // return: round corner path
        // Please don't forget to call Dipose() to dispose the path.
        //
        public static System.Drawing.Drawing2D.GraphicsPath GetRoundedRectPath(System.Drawing.Rectangle rect, int iCornerRadius)
        {
            int iDiameter = iCornerRadius * 2;

            Rectangle rArc = new Rectangle(rect.Location, new System.Drawing.Size(iDiameter, iDiameter));

            GraphicsPath gPath = new GraphicsPath();

            // 1) Top left corner

            gPath.AddArc(rArc, 180, 90);

            // 2) Top right corner

            rArc.X = rect.Right - iDiameter;

            gPath.AddArc(rArc, 270, 90);

            // 3) Bottom right corner

            rArc.Y = rect.Bottom - iDiameter;

            gPath.AddArc(rArc, 0, 90);

            // 4) Bottom left corner

            rArc.X = rect.Left;

            gPath.AddArc(rArc, 90, 90);

            // 5) Join all together

            gPath.CloseFigure();

            return gPath;
        }
        #endregion
    }
}
