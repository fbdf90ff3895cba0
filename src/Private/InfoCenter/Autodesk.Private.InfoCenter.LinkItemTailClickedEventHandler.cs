namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// LinkItemTailClickedEventHandler: the favorite star at the tail of a link was clicked; the
    /// sender is the balloon or link control that shows the result.
    /// </summary>
    public delegate void LinkItemTailClickedEventHandler(object sender);
}
