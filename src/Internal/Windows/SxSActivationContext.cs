using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Autodesk.Internal.Windows
{
	/// <summary>
	/// Activates the manifest embedded in this assembly for the lifetime of an instance.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
    internal class SxSActivationContext : IDisposable
    {
        /// <summary>
        /// [Definition] from winbase.h.
        /// </summary>
        private const int ACTCTX_FLAG_RESOURCE_NAME_VALID = 0x008;

        /// <summary>
        /// [Definition] from activation context Win32 API [link] http://msdn.microsoft.com/en-us/library/aa375197.aspx
        /// </summary>
        private struct ACTCTX
        {
            // size of the structure
            public int cbSize;
            // dwFlags
            public uint dwFlags;
            // lpSource string
            public string lpSource;
            // processor architecture
            public UInt16 wProcessorArchitecture;
            // langId
            public UInt16 wLangId;
            // assembly directory
            public string lpAssemblyDirectory;
            // pointer to the resource name
            public IntPtr lpResourceName;
            // application name string
            public string lpApplicationName;
            // HMODULE
            public IntPtr hModule;
        }

        /// <summary>
        /// [link]http://msdn.microsoft.com/en-us/library/aa375196.aspx
        /// </summary>
        /// <param name="actctx"></param>
        /// <returns></returns>
        /// <remarks>
        /// <list type="table">
        /// <listheader>
        /// <term>Return Value</term>
        /// <description>Action</description>
        /// </listheader>
        /// <item>
        /// <term>Type: HANDLE</term>
        /// <description>If the function succeeds, it returns a handle to an activation context object.</description>
        /// </item>
        /// <item>
        /// <description> If the function fails, it returns INVALID_HANDLE_VALUE (-1). To get extended error information, call GetLastError.</description>
        /// </item>
        /// </list>
        /// </remarks>
        [DllImport("Kernel32.dll")]
        private static extern IntPtr CreateActCtx(ref ACTCTX actctx);

        private static IntPtr mhActCtx = IntPtr.Zero;
        private static bool mbContextCreationSucceeded = false;

        UIntPtr mCookie = UIntPtr.Zero;

		/// <summary>
		/// Deactivates the activation context if it was activated.
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
        {
            if (disposing && mCookie != UIntPtr.Zero)
            {
                if (DeactivateActCtx(0, mCookie))
                {
                    // deactivation succeeded...
                    mCookie = UIntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// [link]http://msdn.microsoft.com/en-us/library/aa375201.aspx
        /// </summary>
        /// <param name="hActCtx">Return value of CreateActCtx (valid handle to an activation context object) </param>
        /// <param name="lpCookie">Identifying cookie.</param>
        /// <returns>
        /// <list type="table">
        /// <listheader>
        /// <term>Return Value</term>
        /// <description>Action</description>
        /// </listheader>
        /// <item>
        /// <term>If the function succeeds, the return value is nonzero.</term>
        /// </item>
        /// <item>
        /// <term>If the function fails, the return value is zero. To get extended error information, call GetLastError. </term>
        /// </item>
        /// </list>
        /// </returns>
        [DllImport("Kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ActivateActCtx(
                IntPtr hActCtx,
                out UIntPtr lpCookie);

        /// <summary>
        /// [link]http://msdn.microsoft.com/en-us/library/aa375215.aspx
        /// </summary>
        /// <param name="dwFlags"> none are defined</param>
        /// <param name="lpCookie">Return value from <seealso cref="ActivateActCtx"/> </param>
        /// <returns>
        /// <list type="table">
        /// <listheader>
        /// <term>Return Value</term>
        /// <description>Action</description>
        /// </listheader>
        /// <item>
        /// <term>If the function succeeds, the return value is nonzero.</term>
        /// </item>
        /// <item>
        /// <term>If the function fails, the return value is zero. To get extended error information, call GetLastError. </term>
        /// </item>
        /// </list>
        /// </returns>
        [DllImport("Kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeactivateActCtx(
                uint dwFlags,
                UIntPtr lpCookie);

		/// <summary>
		/// Creates (once) and activates the activation context.
		/// </summary>
		public SxSActivationContext()
		{
			// Find out what the activation context (manifest) of the calling assembly is all 
			// about - do not create new context handle for every instance.
			if (
					EnsureActivateContextCreated()	// Create the native API activation context handle
					&& !ActivateActCtx(mhActCtx, out mCookie)	// Then activate the native API context handle
				)
			{
				// activation failed...
				mCookie = UIntPtr.Zero; // ensures that the Dispose() method won't corrupt anything
			}
		}

		/// <summary>
		/// Dtor
		/// </summary>
		~SxSActivationContext()
		{
			Dispose(false);
		}

		void IDisposable.Dispose()
		{
			Dispose(true);
		}

        /// <summary>
        /// Creates the activation context from the manifest resource of the executing assembly, once per process.
        /// </summary>
        /// <returns></returns>
        private bool EnsureActivateContextCreated()
        {
			lock (typeof(SxSActivationContext))
			{
				if (!mbContextCreationSucceeded)
				{
					// Note: Context creation success does not mean that the related manifest could be parsed, nor does it mean
					// that the manifest processing can actually result in activation success.

					// First populate the activation context creation structure
					mActctx = new ACTCTX();
					mActctx.cbSize = Marshal.SizeOf(typeof(ACTCTX));
					mActctx.lpResourceName = (IntPtr)2; // The value must be WINAPI::CREATEPROCESS_MANIFEST_RESOURCE_ID
					mActctx.lpSource = System.Reflection.Assembly.GetExecutingAssembly().Location; // path to the module that contains the manifest
					mActctx.dwFlags = SxSActivationContext.ACTCTX_FLAG_RESOURCE_NAME_VALID;

					// Now create the activation context handle.
					mhActCtx = CreateActCtx(ref mActctx);
					mbContextCreationSucceeded = (mhActCtx != new IntPtr(-1));
				}

				return mbContextCreationSucceeded;
			}
        }

        private static ACTCTX mActctx;
    }
}
