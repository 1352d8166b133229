/*
 * Formats numeric text for WPF bindings. The multi-value Convert parses values[0] as a float and
 * applies the format string in values[1]. The single-value Convert wraps its argument in a
 * one-element array and passes it on. ConvertBack returns a string with dots turned into commas,
 * not a number.
 */
using System;
using System.Windows.Data;

namespace Termostat.Common.Convertors
{
    public class StrFloatFormatConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            str = str.Replace(".", ",");
            // Only an exact "0" is widened to "0,0". Other text comes back with its dots replaced,
            // e.g. "2.5" gives "2,5".
            if (str == "0")
                return "0,0";
            else
                return str; 
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = values[0] as string;
            float value = 0;
            // A null, empty or non-string values[0] leaves value at 0, so the format is still
            // applied to zero.
            if (!string.IsNullOrEmpty(str))
	        {
                // Dots become commas before parsing, so "1.5" is read as "1,5". Whether that
                // parses as one and a half depends on the culture passed in.
                str=str.Replace(".", ",");
                try
                {
                    value = float.Parse(str, culture);
                }

                catch
                {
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
            object[] arrayRet = new object[1];
            arrayRet[0] = ConvertBack(value, targetTypes[0], parameter, culture);
            return arrayRet;
        }
    }
}
