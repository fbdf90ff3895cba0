/*
 * Win32 functions, structures and constants used by the ribbon, key tips, floating frames, tooltips
 * and the InfoCenter (user32, gdi32, kernel32 and dwmapi). The older Win32 class holds only what the
 * older files need beyond this class.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Every handle and pointer-sized value is declared as IntPtr, so one set of declarations
    /// serves both 32-bit and 64-bit processes; the message and key values follow the Win32
    /// headers.
    /// </summary>
    internal static class NativeMethods
    {
        internal const int WM_DESTROY = 0x0002;
        internal const int WM_ACTIVATE = 0x0006;
        internal const int WM_NCLBUTTONDOWN = 0x00A1;
        internal const int WM_NCRBUTTONDOWN = 0x00A4;
        internal const int WM_NCMBUTTONDOWN = 0x00A7;
        internal const int WM_CHAR = 0x0102;
        internal const int WM_SYSKEYDOWN = 0x0104;
        internal const int WM_SYSKEYUP = 0x0105;
        internal const int WM_SYSCHAR = 0x0106;
        internal const int WM_LBUTTONDOWN = 0x0201;
        internal const int WM_RBUTTONDOWN = 0x0204;
        internal const int WM_MBUTTONDOWN = 0x0207;
        internal const int VK_ESCAPE = 0x1B;
        internal const int VK_MENU = 0x12;
        internal const int VK_F10 = 0x79;
        /// <summary>
        /// The code a WH_CBT hook procedure receives when a window is about to be activated.
        /// </summary>
        internal const int HCBT_ACTIVATE = 5;
        /// <summary>
        /// An index for GetWindowLongPtr and SetWindowLongPtr below that selects the extended
        /// style; WS_EX_TRANSPARENT is one bit within that style.
        /// </summary>
        internal const int GWLP_EXSTYLE = -20;
        internal const int WS_EX_TRANSPARENT = 0x00000020;

        /// <summary>
        /// The values must equal the Win32 hook ids, because the enum is passed straight to
        /// SetWindowsHookEx.
        /// </summary>
        internal enum HookType
        {
            WH_CALLWNDPROC = 4,
            WH_CBT = 5,
            WH_MOUSE = 7,
        }

        /// <summary>
        /// While the hook is installed, the caller must keep the delegate referenced, or the
        /// collector may free it and leave native code holding a dead function pointer.
        /// </summary>
        internal delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sequential layout and this field order mirror the native struct that a WH_CALLWNDPROC
        /// hook's lParam points to; reordering the fields would read the wrong values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CWPSTRUCT
        {
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        /// <summary>
        /// The native POINT is flattened into two ints, which keeps the same memory layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MOUSEHOOKSTRUCT
        {
            public int ptX;
            public int ptY;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowsHookEx(HookType code, HookProc func, IntPtr instance, int threadId);

        [DllImport("user32.dll")]
        internal static extern int UnhookWindowsHookEx(IntPtr hook);

        [DllImport("user32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The id is passed to SetWindowsHookEx so that the hook watches only the calling thread.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern int GetCurrentThreadId();

        /// <summary>
        /// These entry points stay private so that callers go through the size-checking wrappers
        /// below.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern int GetWindowLong32(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong32(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int index, IntPtr value);

        // 32-bit user32 exports only the Long forms; the Ptr forms exist in 64-bit user32 alone.
        internal static IntPtr GetWindowLongPtr(IntPtr hWnd, int index)
        {
            // In a 32-bit process IntPtr.Size is 4, so the int from GetWindowLong is widened to an
            // IntPtr.
            return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, index) : new IntPtr(GetWindowLong32(hWnd, index));
        }

        internal static IntPtr SetWindowLongPtr(IntPtr hWnd, int index, IntPtr value)
        {
            // ToInt32 loses no bits here, because a 4-byte IntPtr already fits in an int.
            return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, index, value) : new IntPtr(SetWindowLong32(hWnd, index, value.ToInt32()));
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetCapture();

        [DllImport("user32.dll")]
        internal static extern IntPtr GetFocus();

        [DllImport("user32.dll")]
        internal static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnableWindow(IntPtr hWnd, int enable);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// Unicode marshals the strings as UTF-16 for CreateDCW, and each DC created here must be
        /// released with DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CreateDC(string driver, string device, string output, IntPtr initData);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>
        /// The native call returns an HRESULT, where 0 means success.
        /// </summary>
        [DllImport("dwmapi.dll")]
        static extern int DwmIsCompositionEnabled([MarshalAs(UnmanagedType.Bool)] out bool enabled);

        // Desktop composition counts as on only when the call succeeds and reports it on.
        internal static bool DwmIsCompositionEnabled()
        {
            bool enabled;
            return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
        }

        internal static int HiWord(IntPtr value)
        {
            // Casting to int keeps the low 32 bits even in a 64-bit process, and the mask removes
            // the sign bits left by the arithmetic shift; for example, 0x00050003 gives 5, and
            // 0xFFFF0000 shifts to -1, which masks to 65535.
            return (unchecked((int)value.ToInt64()) >> 16) & 0xFFFF;
        }

        // Screen pixels per logical pixel (1.0 at 96 dpi).
        internal static double GetDpiScale()
        {
            // A Graphics for the null window measures the screen and is disposed by the using
            // block; a 144 dpi screen gives 144 / 96 = 1.5.
            using (System.Drawing.Graphics screen = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return screen.DpiX / 96.0;
            }
        }

        // The work area of the monitor that holds the largest part of the rectangle (screen pixels).
        internal static Rect GetCurrentWorkArea(Rect rect)
        {
            // The int casts truncate fractions, so an X of 10.7 becomes 10 before the monitor is
            // chosen.
            System.Drawing.Rectangle area = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(
                (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height)).WorkingArea;
            // No DPI scaling is applied here, so callers that work in WPF units must convert the
            // result themselves.
            return new Rect(area.X, area.Y, area.Width, area.Height);
        }
    }
}
