using System.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Implemented by the RibbonItem behind a SliderControl to be told when the thumb drag starts and stops.
    /// </summary>
    [InternalUseOnly]
    public interface ISliderControl
    {
        /// <summary>
        /// Called after the DragStart event has been raised, with the same args.
        /// </summary>
        void OnDragStart(RoutedEventArgs e);

        /// <summary>
        /// Called after the DragStop event has been raised, with the same args.
        /// </summary>
        void OnDragStop(RoutedEventArgs e);
    }
}
