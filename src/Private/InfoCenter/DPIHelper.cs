using System.Windows;

namespace Autodesk.Private.InfoCenter
{
    //
    // provide support for higher DPI resolution monitors
    //
    class DPIHelper
    {
        /// <summary>
        /// Adjust for display resolution greater than 96 DPI based upon DPI scalefactor
        /// </summary>
        internal static void AdjustForDPI(ref Point pt)
        {
            double scalefactor = Autodesk.Windows.NativeMethods.GetDpiScale();
            pt.X *= (1.0 / scalefactor);
            pt.Y *= (1.0 / scalefactor);
        }
    }
}
