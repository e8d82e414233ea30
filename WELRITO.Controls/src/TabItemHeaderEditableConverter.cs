/*
 * Multi-value converter for tab header visibility: it returns Visible when the first two values
 * are both true and Collapsed otherwise. Non-bool values make the casts throw. ConvertBack returns
 * null, so only one-way bindings work.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace WELRITO.Controls
{
    public class TabItemHeaderEditableConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var first = (bool)values[0];
            var second = (bool)values[1];
            var resultVisibility = (first && second) ? Visibility.Visible : Visibility.Collapsed;
            return resultVisibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
