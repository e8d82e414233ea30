// Stand-in for the outside library Xceed.Wpf.Toolkit (not in this tree, not served by a registry):
// only the members the tree calls. Number spinners: Value stays within Minimum and Maximum, the
// buttons and arrow keys step by Increment, text that is no number leaves the value empty.
using System;
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public abstract class CommonNumericUpDown<T> : UpDownBase<T?> where T : struct, IFormattable, IComparable<T>
    {
        private T? minimum, maximum, increment;

        /// <summary>
        /// Minimum, Maximum and Increment are plain properties in this stub, while
        /// Xceed.Wpf.Toolkit makes them dependency properties. A binding, style setter or animation
        /// aimed at them therefore cannot target them here.
        /// </summary>
        public T? Minimum { get { return minimum; } set { minimum = value; CoerceValue(ValueProperty); } }

        public T? Maximum { get { return maximum; } set { maximum = value; CoerceValue(ValueProperty); } }

        public T? Increment { get { return increment; } set { increment = value; } }

        protected override T? CoerceValue(T? value)
        {
            if (value == null) return null;
            if (maximum != null && value.Value.CompareTo(maximum.Value) > 0) return maximum;
            if (minimum != null && value.Value.CompareTo(minimum.Value) < 0) return minimum;
            return value;
        }

        protected override T? ConvertTextToValue(string text)
        {
            if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
            {
                return FromDouble(number);
            }
            return null;
        }

        protected override string ConvertValueToText(T? value) => value?.ToString(null, CultureInfo.CurrentCulture) ?? string.Empty;

        protected override T? Step(bool up)
        {
            double start = Value != null ? Convert.ToDouble(Value.Value) : minimum != null ? Convert.ToDouble(minimum.Value) : 0d;
            double step = increment != null ? Convert.ToDouble(increment.Value) : 1d;
            return FromDouble(up ? start + step : start - step);
        }

        private T? FromDouble(double number)
        {
            if (maximum != null && number > Convert.ToDouble(maximum.Value)) return maximum;
            if (minimum != null && number < Convert.ToDouble(minimum.Value)) return minimum;
            try
            {
                return (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                return number < 0 ? minimum : maximum;
            }
        }
    }

    public class ByteUpDown : CommonNumericUpDown<byte>
    {
        public ByteUpDown()
        {
            Minimum = byte.MinValue;
            Maximum = byte.MaxValue;
            Increment = 1;
        }
    }

    public class SingleUpDown : CommonNumericUpDown<float>
    {
        public SingleUpDown()
        {
            Minimum = float.MinValue;
            Maximum = float.MaxValue;
            Increment = 1f;
        }
    }
}
