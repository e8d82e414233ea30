/*
 * Formats a DateTime as a 24-hour "yyyy-MM-dd HH:mm:ss" string for one-way bindings; converting
 * back throws.
 */
using System;
using System.Windows.Data;

namespace WELRITO.ParamTemplateBiz.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for null or for any value that isn't a boxed DateTime; the binding's
            // culture argument is not used.
            return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
