using System.Media;
using System.Windows.Media;

using Autodesk.Private.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    class ICcolorManagerImplementation : ICColorManager
    {

        InfoPaletteColors mICColors;

        /// <summary>
        /// Sets the InfoPalette Color. 
        /// </summary>
        public void SetICColors()
        {
             mICColors.BottomColor =  Color.FromRgb(0x5B,0x5B,0x5B);
             mICColors.BottomMidColor = Color.FromRgb(0x37,0x37,0x37);
             mICColors.TopMidColor = Color.FromRgb(0x4B,0x4B,0x4B);
             mICColors.TopColor = Color.FromRgb(0xAA,0xAA,0xAA);
        }



        /// <summary>
        /// InfoPalette color getter.
        /// Depends on the "SetICColors()" to be called first. 
        /// </summary>
        public InfoPaletteColors GetColors
        {
            get
            {
                return mICColors;
            }
        }



    }
}
