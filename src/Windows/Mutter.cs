/*
 * A static tracing helper with one method, TraceMessage, whose body is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Autodesk.Windows
{
    /// <summary>
    /// Tracing utils
    /// </summary>
    static class Mutter
    {
        internal static void TraceMessage(string sMsg)
        {
        }
    }
}
