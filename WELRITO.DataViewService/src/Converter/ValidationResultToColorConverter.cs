using System;
using System.Windows.Data;
using System.Windows.Media;
using WELRITO.DataViewService.Models;

namespace WELRITO.DataViewService.Converter
{
    /// <summary>
    ///  验证结果转颜色
    /// </summary>
    [ValueConversion(typeof(ValidationResult), typeof(Brush))]
    public class ValidationResultToColorConverter : IValueConverter
    {
        /// <summary>
        /// Passes on a value that is not a ValidationResult as null, which draws no colour;
        /// bind this only to a ValidationResult.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as ValidationResult;
            if (val == null || val.Result)
            {
                // A passed result draws no colour, so only failures show, in red.
                return new SolidColorBrush(Colors.Transparent);
            }
            return new SolidColorBrush(Colors.Red);
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
