/*
 * Tracks whether the machine has an internet connection using the WinInet
 * InternetGetConnectedState call. The static constructor records an initial state, and each
 * DetectConnectedToInternet call queries again. HasConnectedStatusChanged is set only when the new
 * state differs from the stored one.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    //
    // Check status of Network connection
    //
    class NetworkConnection
    {
        static NetworkConnection()
        {
            try
            {
                // A zero flags pointer asks only for the yes/no answer; if the call throws, the
                // state keeps its default of false.
                IsConnectedToInternet = NetworkConnection.InternetGetConnectedState(new IntPtr(0), 0);
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
            }
        }

        public static bool IsConnectedToInternet;   // current connectiong status
        public static bool HasConnectedStatusChanged;  // has the connection status changed since last check

        public static bool DetectConnectedToInternet()
        {
            bool currentConnectionStatus = false;
            try
            {
                currentConnectionStatus = NetworkConnection.InternetGetConnectedState(new IntPtr(0), 0);
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
            }

            // The flag describes only the latest check, and a failed query counts as disconnected:
            // a stored true followed by an exception gives false with the change flag set.
            HasConnectedStatusChanged = false;   // assume no change at first

            // compare connection status, reset internal class values if change occurred.
            if (NetworkConnection.IsConnectedToInternet != currentConnectionStatus)
            {
                NetworkConnection.IsConnectedToInternet = currentConnectionStatus;
                HasConnectedStatusChanged = true;
            }
            return NetworkConnection.IsConnectedToInternet;
        }

        [DllImport("WinInet.dll")]
        private static extern bool InternetGetConnectedState(IntPtr lpdwFlags, int dwReserved);
    }
}
