/*
 * Turns an error-message value into a brush for binding. A null value, or one whose ToString is
 * empty, gives a brush of the fixed colour #8DA68F, and any other text gives red. A new brush is
 * built on each call.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WELRITO.DataViewService.Converter
{
    /// <summary>
    ///  验证结果转颜色（错误信息）
    /// </summary>
    [ValueConversion(typeof(string), typeof(Brush))]
    public class ErrorMsgToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8DA68F"));
            }
            return new SolidColorBrush(Colors.Red);
        }


        /// <summary>
        /// The binding only converts one way, so the value is never written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
