/*
 * Returns invariant-culture date and time formatting, so output ignores the user's locale.
 */
using System.Globalization;

namespace Autodesk.Private.InfoCenter
{
    class TimeFormatter
    {
        //
        // time format
        //
        public static DateTimeFormatInfo GeneralFormat()
        {
            return DateTimeFormatInfo.InvariantInfo;
        }
    }
}
