/*
 * Maps a status value to a colour name for bindings. Only the string "NG" yields "Red"; null and
 * every other value yield "Green". Converting back throws.
 */
using System;
using System.Windows.Data;
using WELRITO.Protocol.AppProtocol;

namespace WELRITO.ParamTemplateBiz.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class StatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = string.Empty;
            if (value == null) return "Green";
            str = value.ToString();
            // The comparison is exact and case-sensitive, so "ng" or " NG" still gives "Green".
            if (str == "NG")
                return "Red";
            return "Green";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
