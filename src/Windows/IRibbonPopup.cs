using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Implemented by items that own a popup; the popup tells its item when it opens and closes.
    /// </summary>
    [InternalUseOnly]
    public interface IRibbonPopup
    {
        /// <summary>
        /// Called when the popup of the item has opened.
        /// </summary>
        void OnOpened(EventArgs e);

        /// <summary>
        /// Called when the popup of the item has closed.
        /// </summary>
        void OnClosed(EventArgs e);
    }
}
