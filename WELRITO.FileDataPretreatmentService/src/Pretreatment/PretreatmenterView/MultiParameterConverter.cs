/*
 * Multi-binding converter that passes the bound values on as a shallow copy of the values array,
 * letting one command parameter carry several values. Conversion back returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterView
{
    public class MultiParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
