namespace Autodesk.Windows
{
    /// <summary>
    /// Arguments of the ComponentManager.ToolTipOpened and ToolTipClosed events when the tooltip
    /// belongs to a ribbon item.
    /// </summary>
    [PublicApi]
    public class RibbonItemToolTipEventArgs : RibbonItemEventArgs
    {
        internal RibbonItemToolTipEventArgs(RibbonItem item)
            : base(item)
        {
        }
    }
}
