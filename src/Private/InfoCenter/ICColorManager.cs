using System.Windows.Media;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// The four colors of the palette's background gradient, top to bottom.
    /// </summary>
    internal struct InfoPaletteColors
    {
        public Color TopColor;
        public Color TopMidColor;
        public Color BottomMidColor;
        public Color BottomColor;
    }

    /// <summary>
    /// Supplies the palette colors: SetICColors fills them, GetColors returns them.
    /// </summary>
    internal interface ICColorManager
    {
        void SetICColors();

        InfoPaletteColors GetColors { get; }
    }
}
