/*
 * WPF converter that maps a month number to an enabled flag: any value above zero gives true, and
 * zero or a negative value gives false.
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
    public class MonthToEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int _currMonth = (int)value;
            if (_currMonth > 0)
                return true;
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every edited value maps back to 1, whatever the input.
            return 1;
        }
    }
}
