/*
 * One-way binding converter that paints true as a red brush and false as white.
 * System.Convert.ToBoolean turns null into false, so a null value gives white.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterView
{
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!System.Convert.ToBoolean(value))
            {
                return new SolidColorBrush(Colors.White);
            }


            return new SolidColorBrush(Colors.Red);
        }

        /// <summary>
        /// Returns null, so no value flows back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
