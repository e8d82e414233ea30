/*
 * Shortens text for display. If the string is longer than the integer limit passed as the
 * converter parameter, it keeps the first limit-1 characters and appends "...".
 */
using System;
using System.Windows.Data;

namespace WELRITO.ParamTemplateBiz.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToLimitLengthConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = string.Empty;
            try
            {
                if (value == null) return str;

                str = value.ToString();
                int limitLength = System.Convert.ToInt32(parameter);
                // With a limit of 10 and a 15-character string, 9 characters plus "..." give 12
                // characters. A null or zero parameter converts to 0, which makes Substring throw;
                // that, and a non-numeric parameter, are swallowed and the full string is
                // returned.
                if (str.Length > limitLength)
                    str = str.Substring(0, limitLength - 1) + "...";
            }
            catch { }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
