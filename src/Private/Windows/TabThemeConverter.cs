/*
 * Converts a theme name into a TabTheme from the standard or custom theme registries and throws on
 * unknown names.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Autodesk.Internal.Windows;
using Autodesk.Windows;

#endregion // Using Directives

namespace Autodesk.Private.Windows
{
    class TabThemeConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Non-string values become null here and are also returned unchanged.
            string str = value as string;

            if (string.IsNullOrEmpty(str))
            {
                // Null or empty input is passed through without conversion.
                return value;
            }

            TabTheme theme;

            // Standard themes are searched first, so a custom theme with the same name is never
            // reached.
            if (TabThemes.StandardThemes.TryGetValue(str, out theme))
            {
                return theme;
            }

            // Look in CustomThemes
            if (TabThemes.CustomThemes.TryGetValue(str, out theme))
            {
                return theme;
            }

            // If we can't find the ThemeType specified, bomb out.
            throw new InvalidOperationException(
                string.Format("Tab theme '{0}' is not found in TabThemes.Themes collection. Please note theme names are case sensitive.", str));
        }

    }
}
