/*
 * Holds an application theme as a Freezable with two dependency properties, the color type and the
 * application frame theme. This lets it be declared in XAML resources and copied or frozen like
 * other WPF freezables.
 */
using System.Windows;
using System.ComponentModel;
using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// An application theme (see ComponentManager.CurrentTheme); the standard ones are loaded from
    /// the ThemeDictionary resource (see Themes).
    /// </summary>
    [InternalUseOnly]
    public class Theme : Freezable
    {
        /// <summary>
        /// Freezable copies such as Clone and CloneCurrentValue start from the instance made here,
        /// so returning a Theme keeps a copy of a Theme a Theme.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Theme();
        }

        [InternalUseOnly]
        public static readonly DependencyProperty ColorTypeProperty = DependencyProperty.Register("ColorType",
                                                                                        typeof(ThemeColorType), typeof(Theme),
                                                                                        new FrameworkPropertyMetadata(ThemeColorType.Dark));
        /// <summary>
        /// Matches the metadata default of Dark, so an unset theme reads as dark. Once the theme is
        /// frozen, setting this throws, as for any frozen Freezable.
        /// </summary>
        [DefaultValue(ThemeColorType.Dark)][InternalUseOnly]
        public ThemeColorType ColorType
        {
            get
            {
                return (ThemeColorType)GetValue(ColorTypeProperty);
            }
            set
            {
                SetValue(ColorTypeProperty, value);
            }
        }

        [InternalUseOnly]
        public static readonly DependencyProperty ApplicationFrameProperty = DependencyProperty.Register("ApplicationFrame",
                                                                                        typeof(ApplicationFrameTheme), typeof(Theme),
                                                                                        new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Null unless a frame theme is assigned, so code that reads it must allow for a theme
        /// without one.
        /// </summary>
        [DefaultValue(null)][InternalUseOnly]
        public ApplicationFrameTheme ApplicationFrame
        {
            get
            {
                return (ApplicationFrameTheme)GetValue(ApplicationFrameProperty);
            }
            set
            {
                SetValue(ApplicationFrameProperty, value);
            }
        }
    }
}
