/*
 * An EventArgs subclass that adds no data; its only member is an empty constructor.
 */
using System;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// ResultClickEventArgs
    /// </summary>
    [Autodesk.Windows.InternalUseOnly]
    public class ResultClickEventArgs : EventArgs
    {
        public ResultClickEventArgs()
        {
        }
    }
}
