namespace Autodesk.Windows
{
    /// <summary>
    /// Gives content (e.g. tooltip content) that is resolved on demand, for example loaded from a URI.
    /// </summary>
    [InternalUseOnly]
    public interface IContentResolver
    {
        /// <summary>
        /// The resolved content.
        /// </summary>
        object ResolvedContent { get; }
    }
}
