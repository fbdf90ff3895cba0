namespace Autodesk.Windows
{
    /// <summary>
    /// Ribbon content that carries a unique id, filled in by UidGenerator.
    /// </summary>
    [InternalUseOnly]
    public interface IRibbonContentUid
    {
        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        string UID { get; set; }
    }

    /// <summary>
    /// Ribbon content that carries a version, kept by RibbonContentVersionManager.
    /// </summary>
    [InternalUseOnly]
    public interface IRibbonContentVersion
    {
        /// <summary>
        /// Gets or sets the host's major version the content was last changed in.
        /// </summary>
        int MajorVersion { get; set; }
        /// <summary>
        /// Gets or sets the host's minor version the content was last changed in.
        /// </summary>
        int MinorVersion { get; set; }
        /// <summary>
        /// Gets or sets the user version: 1 once the user changed the content.
        /// </summary>
        int UserVersion { get; set; }
    }

    /// <summary>
    /// A version of ribbon content.
    /// </summary>
    [InternalUseOnly]
    public class RibbonContentVersion : IRibbonContentVersion
    {
        /// <summary>
        /// Gets or sets the major version.
        /// </summary>
        public int MajorVersion { get; set; }
        /// <summary>
        /// Gets or sets the minor version.
        /// </summary>
        public int MinorVersion { get; set; }
        /// <summary>
        /// Gets or sets the user version.
        /// </summary>
        public int UserVersion { get; set; }
    }
}
