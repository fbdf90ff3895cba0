using System;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// Event args for the <see cref="RibbonHostWindow.SizeChanged"/> event
    /// </summary>
    [InternalUseOnly]
    public class RibbonHostWindowSizeEventArgs : EventArgs
    {
        private System.Windows.Size mSize;
        [InternalUseOnly]
        public RibbonHostWindowSizeEventArgs(System.Windows.Size size)
            : base()
        {
            mSize = size;
        }
        /// <summary>
        /// Gets or sets the new size of the window.
        /// </summary>
        [InternalUseOnly]
        public System.Windows.Size Size
        {
            get { return mSize; }
            set { mSize = value; }
        }
    }
}
