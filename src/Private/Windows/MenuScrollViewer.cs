/*
 * Scroll viewer that recomputes two flags after every scroll change, telling whether the content
 * can still move up or down. Both are dependency properties, so templates and bindings can react
 * to them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    internal class MenuScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Both flags start false and are set only in OnScrollChanged. The metadata makes a change
        /// re-arrange this viewer and re-measure and re-arrange its parent.
        /// </summary>
        public static readonly DependencyProperty CanScrollUpProperty =
            DependencyProperty.Register("CanScrollUp", typeof(bool), typeof(MenuScrollViewer),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static readonly DependencyProperty CanScrollDownProperty =
            DependencyProperty.Register("CanScrollDown", typeof(bool), typeof(MenuScrollViewer),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public bool CanScrollUp
        {
            get
            {
                return (bool)GetValue(CanScrollUpProperty);
            }
            set
            {
                SetValue(CanScrollUpProperty, value);
            }
        }

        public bool CanScrollDown
        {
            get
            {
                return (bool)GetValue(CanScrollDownProperty);
            }
            set
            {
                SetValue(CanScrollDownProperty, value);
            }
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            // Example: with ScrollableHeight 120, offset 0 gives up false and down true, while
            // offset 120 gives up true and down false. Content that fits has ScrollableHeight 0,
            // so both are false.
            CanScrollUp = this.VerticalOffset > 0;
            CanScrollDown = this.VerticalOffset < this.ScrollableHeight;
        }
    }
}
