using System;
using System.Windows.Data;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// This converter provides the ability to bind an enum that can have only two possible 
    /// settings to a checkable control, such as a check box or a toggle button. 
    /// It compares whether the binding source enum is equal to its converter parameter value 
    /// and sets the IsChecked property to the result. In set scenario, if the IsChecked property
    /// is true, convert the converter parameter to the corresponding enum setting, otherwise 
    /// null is returned.
    /// </summary>
    class EnumToBooleanConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Enum) || targetType != typeof(bool?))
            {
                throw (new InvalidOperationException("EnumToBooleanConverter can only used to convert between enum and bool."));
            }
            string parameterString = parameter as string;
            if (string.IsNullOrEmpty(parameterString))
            {
                throw (new InvalidOperationException("ConverterParameter should be set to a valid enum value (as string)."));
            }
            return (string.Compare(value.ToString(), parameterString, StringComparison.Ordinal) == 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool?) || !targetType.IsSubclassOf(typeof(Enum)))
            {
                throw (new InvalidOperationException("EnumToBooleanConverter can only used to convert between enum and bool."));
            }
            string parameterString = parameter as string;
            if (string.IsNullOrEmpty(parameterString))
            {
                throw (new InvalidOperationException("ConverterParameter for EnumToBooleanConverter should be set to a valid enum value (as string)."));
            }
            return ((bool)value ? (Enum.Parse(targetType, parameterString)) : (null));
        }
    }
}
