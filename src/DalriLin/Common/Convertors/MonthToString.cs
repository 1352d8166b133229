/*
 * WPF converter that shows a month number as text, blank for zero or less, and parses text back to
 * an int.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DalriLin.ViewModel.Sections;
using Unversal.Interfaces;
using Termostat.units;

namespace DalriLin.Common.Convertors
{
    public class MonthToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int _currMonth = (int)value;
            if (_currMonth > 0)
                return _currMonth.ToString();
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string Strtemp = (string)value;
            int temp = -1;
            // TryParse writes 0 on failure, overwriting the -1, so "" or "abc" give 0 while "7"
            // gives 7.
            int.TryParse(Strtemp, out temp);
            return temp;
        }
    }
}
