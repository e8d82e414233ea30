using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WELRITO.Controls
{
    // The converters XConverter hands out as singletons, written from their names.

    /// <summary>
    /// Thickness to its left width, and a width back to a uniform thickness.
    /// </summary>
    public class ThicknessToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Thickness t ? t.Left : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(System.Convert.ToDouble(value, culture));
        }
    }

    /// <summary>
    /// Percentage (0 to 100) to the angle of a pointer (0 to 360).
    /// </summary>
    public class PercentToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) * 360d / 100d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) * 100d / 360d;
        }
    }

    /// <summary>
    /// Percentage (0 to 100) to a horizontal gradient brush filled up to that point.
    /// </summary>
    public class PercentToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double offset = Math.Max(0d, Math.Min(1d, System.Convert.ToDouble(value, culture) / 100d));
            var brush = new LinearGradientBrush { StartPoint = new Point(0, 0.5), EndPoint = new Point(1, 0.5) };
            brush.GradientStops.Add(new GradientStop(Colors.SteelBlue, 0));
            brush.GradientStops.Add(new GradientStop(Colors.SteelBlue, offset));
            brush.GradientStops.Add(new GradientStop(Colors.Transparent, offset));
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Percentage to its text, "42%".
    /// </summary>
    public class PercentFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(culture, "{0:0}%", System.Convert.ToDouble(value, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return double.Parse(System.Convert.ToString(value, culture).TrimEnd('%'), culture);
        }
    }

    /// <summary>
    /// ParamStoreCtl's IsCanSelected to the visibility of the selection part.
    /// </summary>
    public class IsCanSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility v && v == Visibility.Visible;
        }
    }

    /// <summary>
    /// ParamStoreCtl's IsCanEdited to the visibility of the editing part.
    /// </summary>
    public class IsCanEditedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility v && v == Visibility.Visible;
        }
    }
}
