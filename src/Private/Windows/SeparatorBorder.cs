using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// The border that draws a separator in the templates. PanelView suppresses the separators
    /// that lead or trail a row; a suppressed separator is collapsed, so it takes no space.
    /// </summary>
    internal class SeparatorBorder : Border
    {
        public static readonly DependencyProperty IsSeparatorSuppressedProperty = DependencyProperty.Register("IsSeparatorSuppressed",
                                                                                        typeof(bool), typeof(SeparatorBorder),
                                                                                        new FrameworkPropertyMetadata(false, OnIsSeparatorSuppressedChanged));

        static SeparatorBorder()
        {
            VisibilityProperty.OverrideMetadata(typeof(SeparatorBorder), new FrameworkPropertyMetadata(Visibility.Visible, null, CoerceVisibility));
        }

        public bool IsSeparatorSuppressed
        {
            get { return (bool)GetValue(IsSeparatorSuppressedProperty); }
            set { SetValue(IsSeparatorSuppressedProperty, value); }
        }

        private static void OnIsSeparatorSuppressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(VisibilityProperty);
        }

        private static object CoerceVisibility(DependencyObject d, object value)
        {
            return ((SeparatorBorder)d).IsSeparatorSuppressed ? Visibility.Collapsed : value;
        }
    }
}
