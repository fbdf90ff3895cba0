namespace Autodesk.Private.Windows
{
    /// <summary>
    /// This is an internal class. Don't use it.
    /// </summary>
    internal class EmptyRibbonBanner
    {
    }
}
