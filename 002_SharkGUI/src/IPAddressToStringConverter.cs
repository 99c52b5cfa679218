/*
 * Converts between IPAddress values and text for WPF bindings. ConvertBack returns a parsed
 * address when the text is valid and otherwise returns the input unchanged.
 */
using System;
using System.Windows.Data;
using System.Net;

namespace SharkGUI
{
    [ValueConversion(typeof(IPAddress), typeof(string))]
    public class IPAddressToStringConverter : IValueConverter
    {
        public object Convert(
            object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // Casts directly, so a null or non-IPAddress value throws.
            return ((IPAddress)value).ToString();
        }
        public object ConvertBack(
            object value, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            string input = value.ToString();
            IPAddress result;
            if (IPAddress.TryParse(input, out result))
            {
                return result;
            }
            else
            {
                return value;
            }
        }
    }
}
