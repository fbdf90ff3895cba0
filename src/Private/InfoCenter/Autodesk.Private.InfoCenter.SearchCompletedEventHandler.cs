namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// SearchCompletedEventHandler
    /// </summary>
    internal delegate void SearchCompletedEventHandler(object sender, SearchCompletedEventArgs e);
}
