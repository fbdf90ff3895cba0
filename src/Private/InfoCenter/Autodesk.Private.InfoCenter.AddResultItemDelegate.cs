namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// AddResultItemDelegate
    /// </summary>
    internal delegate void AddResultItemDelegate(ResultItemCollection ric);
}
