/*
 * Two binding converters for Node2 items. One yields the Value of the node's Prev read as a
 * Device, and the other yields the node's own Value. Neither supports converting back; both
 * ConvertBack methods return false.
 */
using System;
using System.Windows.Data;
using Termostat.Tree;

namespace Termostat.Convertors
{
    public class getNodeParentcode: IValueConverter
    {
        

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            Node2 n = (Node2)value;
            // The cast of value sits outside the try, so -1 comes only from a Prev that is null or
            // not a Device.
            try
            {
               
                return ((Device)(n.Prev as object)).Value;
            }
            catch
            {
                return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }

    public class toNode2code : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // There is no guard here, so a value that is not a Node2 throws instead of producing a
            // fallback.
            Node2 n = (Node2)value;
            return n.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
