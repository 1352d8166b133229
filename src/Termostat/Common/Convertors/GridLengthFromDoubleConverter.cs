/*
 * Turns a bound double into a pixel-unit GridLength and unwraps a GridLength back to its numeric
 * Value; an input of any other boxed type throws InvalidCastException.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Termostat.Common.Convertors
{
    public class GridLengthFromDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {         
            double d = (double)value;
            return new GridLength(d);

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            return ((GridLength)value).Value;
        }

    }

 


}
