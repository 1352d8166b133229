/*
 * Formats whole-number text for WPF bindings. The multi-value Convert parses values[0] as a uint
 * with the given culture and formats it with the string in values[1]. The single-value Convert
 * passes its value on as a one-element array. ConvertBack returns the text unchanged, and the
 * multi-value ConvertBack wraps that result in a one-element array.
 */
using System;
using System.Windows.Data;

namespace Termostat.Common.Convertors
{
    public class StrUintFormatConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            if (str == "0")
                return "0";
            else
                return str; 
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = values[0] as string;
            uint value = 0;
            // Null, empty or non-string input skips parsing and is formatted as 0.
            if (!string.IsNullOrEmpty(str))
	        {
                try
                {
                    value = uint.Parse(str, culture);
                }

                catch
                {
                    // Text that is not a whole number in the uint range, such as "-1" or
                    // "4294967296", throws in Parse and yields UnsetValue, which makes the binding
                    // use its fallback value.
                    return System.Windows.DependencyProperty.UnsetValue;
                }
            }

            try
            {
                var ret = String.Format((string)values[1], value);
                return ret;
            }
            catch
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The returned array always has one element, whatever the length of targetTypes.
            object[] arrayRet = new object[1];
            arrayRet[0] = ConvertBack(value, targetTypes[0], parameter, culture);
            return arrayRet;
        }
    }
}
