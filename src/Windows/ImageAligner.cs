using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Windows
{
    public class ImageAligner : ContentControl
    {
        #region Constructor

        public ImageAligner()
        {
            Focusable = false;
            LayoutUpdated += ImageAligner_LayoutUpdated;
        }

        #endregion

        #region Event Handlers

        private void ImageAligner_LayoutUpdated(object sender, EventArgs e)
        {
            // At this point, we're intended solely as a way to align pixels. We want to only support Image controls
            if (HasContent && Content is Image)
            {
                Point alignTo = TranslatePoint(new Point(), null);
                double cx = Math.Round(alignTo.X) - alignTo.X;
                double cy = Math.Round(alignTo.Y) - alignTo.Y;
                Point imgOffset = new Point(cx, cy);
                Image img = (Image)Content;
                img.Arrange(new Rect(imgOffset, img.DesiredSize));
            }
        }

        #endregion
    }
}
