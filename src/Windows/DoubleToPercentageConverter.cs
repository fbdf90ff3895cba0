using System;
using System.Windows.Data;
using System.Globalization;

namespace Autodesk.Windows
{
    /// <summary>
    /// One-way converter that formats a double as a whole-number percentage in the given culture.
    /// </summary>
    [ValueConversion(typeof(double), typeof(String))]
    public class DoubleToPercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // "p0" multiplies by 100 and rounds to no decimals, so 0.256 becomes 26 with the
            // culture's percent sign.
            return string.Format(culture, "{0:p0}", (double)value);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
