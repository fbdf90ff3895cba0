/*
 * The older files' Win32 declarations: only those that NativeMethods does not already hold, and the
 * window-long, extended-style, message and activation values the older RibbonPopup casts to int.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Windows
{
    internal static class Win32
    {
        internal const int GWL_EXSTYLE = -20;
        internal const int WS_EX_LAYERED = 0x00080000;
        internal const int HWND_NOTOPMOST = -2;
        const int GW_ENABLEDPOPUP = 6;

        [Flags]
        internal enum SWP_FLAGS
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOACTIVATE = 0x0010,
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP_FLAGS flags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        internal static extern short GetKeyState(int virtualKey);

        [DllImport("user32.dll")]
        static extern IntPtr GetWindow(IntPtr hWnd, int command);

        // The enabled popup owned by the window, or the window itself when it owns none.
        internal static IntPtr GetEnabledPopup(IntPtr hWnd)
        {
            return GetWindow(hWnd, GW_ENABLEDPOPUP);
        }
    }

    internal enum WindowLongParam
    {
        EXTENDEDSTYLE = -20,
    }

    [Flags]
    internal enum WindowsExStyles
    {
        NOACTIVATE = 0x08000000,
    }

    internal enum WindowMessage
    {
        WM_ACTIVATE = 0x0006,
        WM_KILLFOCUS = 0x0008,
        WM_ACTIVATEAPP = 0x001C,
        WM_WINDOWPOSCHANGED = 0x0047,
    }

    internal enum WindowActivationState
    {
        WA_INACTIVE = 0,
    }
}
