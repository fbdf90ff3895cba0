using System.Windows.Media;

namespace Autodesk.Windows
{
    /// <summary>
    /// An entry of a drop-down list that is not a ribbon item: a title, images and a tooltip.
    /// </summary>
    [PublicApi]
    public interface IRibbonListItem
    {
        /// <summary>
        /// Gets the small image.
        /// </summary>
        ImageSource Image { get; }
        /// <summary>
        /// Gets the large image.
        /// </summary>
        ImageSource LargeImage { get; }
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Gets the tooltip.
        /// </summary>
        object ToolTip { get; }
    }

    /// <summary>
    /// A plain drop-down list entry.
    /// </summary>
    [PublicApi]
    public class RibbonListItem : IRibbonListItem
    {
        /// <summary>
        /// Gets or sets the small image.
        /// </summary>
        public ImageSource Image { get; set; }
        /// <summary>
        /// Gets or sets the large image.
        /// </summary>
        public ImageSource LargeImage { get; set; }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        public object ToolTip { get; set; }
    }
}
