/*
 * Installs and removes Win32 hooks that are scoped to the calling thread. The base class stores
 * the hook type and the returned handle, and Uninstall and Dispose release it. CallWindowProcHook
 * and MouseProcHook each declare their own typed SetWindowsHookEx and CallNextHookEx imports to
 * match their callback struct. By default their callback is CoreHookProc, which raises HookInvoked
 * and then passes the call down the hook chain. Install only hooks the calling thread's messages,
 * and it does nothing while a handle is held.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    #region WindowProcHook

    /// <summary>
    /// The base class for installing and uninstalling Win32 hooks
    /// </summary>
    internal class WindowProcHook : IDisposable
    {
        #region public methods

        /// <summary>
        /// The base version installs nothing, so m_hhook stays zero unless a subclass override sets
        /// it.
        /// </summary>
        public virtual void Install()
        {
        }

        /// <summary>
        /// The zero check makes repeated calls no-ops, and resetting the handle lets Install hook
        /// again afterwards.
        /// </summary>
        public void Uninstall()
        {
            if (m_hhook != IntPtr.Zero)
            {
                NativeMethods.UnhookWindowsHookEx(m_hhook);
                m_hhook = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Unhooks just like Uninstall. Because the handle returns to zero, the object could still
        /// be installed again after Dispose.
        /// </summary>
        public void Dispose()
        {
            Uninstall();
            GC.SuppressFinalize(this);
        }

        #endregion

        #region constructor

        public WindowProcHook(NativeMethods.HookType type)
        {
            m_hookType = type;
        }

        #endregion

        #region fields

        protected readonly NativeMethods.HookType m_hookType;

        /// <summary>
        /// Zero means not installed. Install and Uninstall both test this value to decide whether
        /// to act.
        /// </summary>
        protected IntPtr m_hhook = IntPtr.Zero;

        #endregion
    }

    #endregion

    #region CallWindowProcHook

    /// <summary>
    /// Install or uninstall a WH_CALLWNDPROC hook
    /// </summary>
    internal class CallWindowProcHook : WindowProcHook
    {
        #region the Win32 hook delegate

        /// <summary>
        /// Matches the WH_CALLWNDPROC callback: the message data arrives as a CWPSTRUCT passed by
        /// reference.
        /// </summary>
        internal delegate int CallWindowHookProc(int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);

        #endregion

        /// <summary>
        /// Passing a zero module handle together with the current thread id installs a hook limited
        /// to that thread.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr SetWindowsHookEx(NativeMethods.HookType code, CallWindowHookProc func, IntPtr instance, int threadID);

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(IntPtr hook, int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);

        #region HookInvoked

        internal delegate void CallWindowProcHookEventHandler(object sender, int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct);

        public event CallWindowProcHookEventHandler HookInvoked;

        #endregion

        #region public methods

        public CallWindowProcHook()
            : base(NativeMethods.HookType.WH_CALLWNDPROC)
        {
            // Routing through CoreHookProc is what makes HookInvoked fire. Without it, subscribers
            // are never called.
            m_filterFunc = new CallWindowHookProc(CoreHookProc);
        }

        /// <summary>
        /// A caller-supplied callback replaces CoreHookProc, so HookInvoked is not raised unless
        /// that callback raises it itself.
        /// </summary>
        public CallWindowProcHook(CallWindowHookProc func)
            : base(NativeMethods.HookType.WH_CALLWNDPROC)
        {
            m_filterFunc = func;
        }

        public override void Install()
        {
            if (m_hhook != IntPtr.Zero) { return; }

            int threadId = NativeMethods.GetCurrentThreadId();
            // The delegate is kept in a field so native code never calls into a collected
            // delegate. If the call fails it returns zero, which leaves Install free to retry.
            m_hhook = SetWindowsHookEx(m_hookType, m_filterFunc, IntPtr.Zero, threadId);
        }

        #endregion

        #region hook internals

        protected int CoreHookProc(int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct)
        {
            // Under the Win32 hook contract, a negative code must be passed on without processing.
            if (code < 0) { return CallNextHookEx(m_hhook, code, wParam, ref cwpStruct); }

            // Let clients peek at the code
            OnHookInvoked(code, wParam, ref cwpStruct);

            return CallNextHookEx(m_hhook, code, wParam, ref cwpStruct);
        }

        /// <summary>
        /// The struct goes by reference, so a handler sees the same data that is then forwarded to
        /// CallNextHookEx.
        /// </summary>
        protected void OnHookInvoked(int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct)
        {
            if (HookInvoked != null)
            {
                HookInvoked(this, code, wParam, ref cwpStruct);
            }
        }

        #endregion

        #region fields

        /// <summary>
        /// Holds the callback for as long as the hook object lives.
        /// </summary>
        protected CallWindowHookProc m_filterFunc;

        #endregion
    }

    #endregion

    #region MouseProcHook

    /// <summary>
    /// Install or uninstall a WH_MOUSE hook
    /// </summary>
    internal class MouseProcHook : WindowProcHook
    {
        #region the Win32 hook delegate

        /// <summary>
        /// Matches the WH_MOUSE callback: the mouse data arrives as a MOUSEHOOKSTRUCT passed by
        /// reference.
        /// </summary>
        internal delegate int MouseHookProc(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

        #endregion

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr SetWindowsHookEx(NativeMethods.HookType code, MouseHookProc func, IntPtr instance, int threadID);

        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(IntPtr hook, int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

        #region HookInvoked

        internal delegate void MouseHookEventHandler(object sender, int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct);

        public event MouseHookEventHandler HookInvoked;

        #endregion

        #region public methods

        public MouseProcHook() : base(NativeMethods.HookType.WH_MOUSE)
        {
            // Binds CoreHookProc so subscribers to HookInvoked see each mouse message.
            m_filterFunc = new MouseHookProc(CoreHookProc);
        }

        /// <summary>
        /// Bypasses CoreHookProc, so HookInvoked does not fire unless the supplied callback raises
        /// it.
        /// </summary>
        public MouseProcHook(MouseHookProc func) : base(NativeMethods.HookType.WH_MOUSE)
        {
            m_filterFunc = func;
        }

        public override void Install()
        {
            if (m_hhook != IntPtr.Zero) { return; }

            int threadId = NativeMethods.GetCurrentThreadId();
            // The delegate stays referenced through m_filterFunc while installed. A zero result
            // means the hook failed and leaves Install able to retry.
            m_hhook = SetWindowsHookEx(m_hookType, m_filterFunc, IntPtr.Zero, threadId);
        }

        #endregion

        #region hook internals

        /// <summary>
        /// Negative codes skip the handlers and go straight down the chain. Every other call
        /// notifies subscribers first and then forwards.
        /// </summary>
        protected int CoreHookProc(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
        {
            if (code < 0)
            {
                return CallNextHookEx(m_hhook, code, wParam, ref mouseStruct);
            }

            // Let clients peek at the code
            OnHookInvoked(code, wParam, ref mouseStruct);

            return CallNextHookEx(m_hhook, code, wParam, ref mouseStruct);
        }

        protected void OnHookInvoked(int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
        {
            if (HookInvoked != null)
            {
                HookInvoked(this, code, wParam, ref mouseStruct);
            }
        }

        #endregion

        #region fields

        protected MouseHookProc m_filterFunc;

        #endregion
    }

    #endregion
}
