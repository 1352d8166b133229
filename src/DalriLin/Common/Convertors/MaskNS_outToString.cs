/*
 * WPF value converter that shows a uint as a 10-character binary string and parses such text back
 * to a uint.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DalriLin.Common;

namespace DalriLin.Common.Convertors
{
    public class MaskNS_outToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // GetbitList emits bits 9 down to 0, most significant first, so 5 gives "0000000101";
            // higher bits are dropped.
            return BConverter.GetbitList((uint)value, 10);

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringvalue = (string)value;
            uint temp = 0;
            // The text is parsed as binary digits; text that does not parse gives 0.
            foreach (char c in stringvalue ?? string.Empty)
            {
                if (c != '0' && c != '1') { temp = 0; break; }
                temp = (temp << 1) | (uint)(c - '0');
            }
            return temp;
        }
    }
}
