/*
 * Wraps the host application's native window handle in a WinForms IWin32Window, exposing it
 * through Handle.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.Private.InfoCenter
{
    class HostApplicationWindow : IWin32Window
    {
        IntPtr mHwnd ;
 
        private HostApplicationWindow (IntPtr HWND) {
            mHwnd = HWND;
        }        

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return mHwnd; }
        }

        #endregion
        
        private static HostApplicationWindow mApplicationHostWin32Window;
        public static HostApplicationWindow Window
        {
            get
            {
                // Each read builds a new wrapper from the current application window handle; the
                // static field only holds the most recent one.
                mApplicationHostWin32Window = new HostApplicationWindow(Autodesk.Windows.ComponentManager.ApplicationWindow);
                return mApplicationHostWin32Window;
            }             
        }
    }
}
