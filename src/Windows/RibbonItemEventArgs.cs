using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Arguments for MouseHover, GotKeyboardFocus, LostKeyboardFocus, PreviewKeyDown, and PreviewKeyUp 
    /// events
    /// </summary>
    [PublicApi]
    public class RibbonItemEventArgs : EventArgs
    {
        private RibbonItem mRibbonItem;
        internal RibbonItemEventArgs(RibbonItem item)
        {
            mRibbonItem = item;
        }
        /// <summary>
        /// The associated ribbon item the event was raised on.
        /// </summary>
        [PublicApi]
        public RibbonItem Item
        {
            get { return mRibbonItem; }
            set { mRibbonItem = value; }
        }
    }
}
