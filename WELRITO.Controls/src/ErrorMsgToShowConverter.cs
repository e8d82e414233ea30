/*
 * Turns a bound value into a Boolean that is true only for a non-empty string, so an error message
 * can drive a show or hide binding. Non-string values give false, and converting back always
 * returns null.
 */
using System;
using System.Windows.Data;

namespace WELRITO.Controls
{
    [ValueConversion(typeof(String), typeof(Boolean))]
    public class ErrorMsgToShowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null && !(value is String))
                return false;
            string errorMsg = value as String;
            if (String.IsNullOrEmpty(errorMsg))
                return false;
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


}
