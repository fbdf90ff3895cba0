using System;

using System.Runtime.InteropServices;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a ribbon item that hosts a native Win32 child window.
    /// </summary>
    [InternalUseOnly]
    public class RibbonHwnd : RibbonItem
    {
        /// <summary>
        /// Builds, or creates, the child window.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        /// <returns>A pointer to the new child window.</returns>
        /// <remarks>This method is not meant to be called from within your application code. It exists
        /// as a virtual method meant to be overriden by other classes.</remarks>
        [InternalUseOnly]
        protected internal virtual HandleRef BuildWindowCore(HandleRef parent)
        {
            return new HandleRef();
        }

        /// <summary>
        /// Destroys the child window.
        /// </summary>
        /// <param name="window">A handle to the window to destroy.</param>
        /// <remarks>This method is not meant to be called from within your application code. It exists 
        /// as a virtual method meant to be overriden by other classes.</remarks>
        [InternalUseOnly]
        protected internal virtual void DestroyWindowCore(HandleRef window)
        {
            // No-op
        }

        /// <summary>
        /// Gets the size of the specified child window.
        /// </summary>
        /// <param name="window">The child window whose size is to be returned.</param>
        /// <returns>The size of the child window.</returns>
        [Obsolete]
        [InternalUseOnly]
        protected internal virtual System.Windows.Size GetWindowSize(HandleRef window)
        {
            // No-op
            return new System.Windows.Size(0,0);
        }
    }
}
