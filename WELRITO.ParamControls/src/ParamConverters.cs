using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// A correct value keeps the usual border, an incorrect one gets a red border.
    /// </summary>
    public class BorderBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && !(bool)value ? Brushes.Red : Brushes.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class BoolReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>
    /// The row number (from 1) of a DataGridRow.
    /// </summary>
    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DataGridRow ? ((DataGridRow)value).GetIndex() + 1 : (object)null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// A visible parameter (Visiable true) shows, any other is collapsed.
    /// </summary>
    public class IsCanShowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Shows a parameter's UiValue as a number in the given format ("D" or "F") with the given
    /// digits; text that is not a number is shown as it is.
    /// </summary>
    public class ParamValueFormatConverter : IValueConverter
    {
        private readonly string _format;

        public ParamValueFormatConverter(string format, int digits)
        {
            _format = format == "D" ? "F0" : format + digits;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value is ParamBase ? ((ParamBase)value).UiValue : System.Convert.ToString(value);
            decimal number;
            return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? number.ToString(_format, CultureInfo.InvariantCulture) : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Base of the converters that hand a parameter's Max, Min or Increase to an up-down control
    /// in the control's own number type.
    /// </summary>
    public abstract class ParamToUpDownConverterBase : IValueConverter
    {
        protected abstract object Pick(ParamBase param);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = value as ParamBase;
            object picked = param == null ? null : Pick(param);
            if (picked == null)
            {
                return DependencyProperty.UnsetValue;
            }
            return System.Convert.ChangeType(System.Convert.ToDecimal(picked, CultureInfo.InvariantCulture), targetType, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class ParamToUpDownMaxConverter : ParamToUpDownConverterBase
    {
        protected override object Pick(ParamBase param) { return param.Max; }
    }

    public class ParamToUpDownMinConverter : ParamToUpDownConverterBase
    {
        protected override object Pick(ParamBase param) { return param.Min; }
    }

    public class ParamToUpDownStepConverter : ParamToUpDownConverterBase
    {
        protected override object Pick(ParamBase param) { return param.Increase; }
    }

    /// <summary>
    /// The increase ranges of a parameter as the ControlRanges of an up-down control: the same as
    /// ParamToComboBoxEditRangeConverter (ParamRangeHelper.GetIncreaseRange), under the name the
    /// table cells use.
    /// </summary>
    public class ParamToMultiRangeConverter<T> : ParamToComboBoxEditRangeConverter<T> where T : struct, IFormattable, IComparable<T>
    {
    }
}
