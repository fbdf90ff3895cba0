/*
 * Reports the host operating system family and two Windows generations by reading
 * Environment.OSVersion on each call, with nothing cached. The generation checks require the
 * Win32NT platform and compare only the major version, so a host reporting 6.1 counts as Vista and
 * 5.2 as XP.
 */
using System;
namespace Autodesk.Windows.Common.Utilities
{
  public static class OSUtilities
  {
    private static int VistaMajorVersion = 6;
    private static int XPMajorVersion = 5;

    public static bool isWindows()
    {
      switch (Environment.OSVersion.Platform)
      {
        // Win32S, Win32Windows, Win32NT and WinCE all count as Windows; Unix and every other
        // PlatformID value fall through to false.
        case PlatformID.Win32S:
        case PlatformID.Win32Windows:
        case PlatformID.Win32NT:
        case PlatformID.WinCE:
          return true;
        default:
          return false;
      }
    }

    public static bool isUnix()
    {
      if (Environment.OSVersion.Platform == PlatformID.Unix)
        return true;
      return false;
    }

    public static bool isWindowsVista()
    {
      if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == OSUtilities.VistaMajorVersion)
        return true;
      return false;
    }

    public static bool isWindowsXP()
    {
      if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == OSUtilities.XPMajorVersion)
        return true;
      return false;
    }
  }
}
