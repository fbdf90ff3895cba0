using System;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// Carries a toolbar click: the query text, the palette the button opens (0 search,
    /// 1 subscription, 2 comm center, 3 favorites; -1 for buttons without one) and whether the
    /// palette rolls out only for the moment.
    /// </summary>
    [Autodesk.Windows.InternalUseOnly]
    public class InfoToolbarItemClickedEventArgs : EventArgs
    {
        public InfoToolbarItemClickedEventArgs(string queryText, bool temporaryRollout)
        {
            QueryText = queryText;
            TemporaryRollout = temporaryRollout;
            PaletteIndex = -1;
        }

        public string QueryText { get; set; }

        public int PaletteIndex { get; set; }

        public bool TemporaryRollout { get; set; }
    }
}
