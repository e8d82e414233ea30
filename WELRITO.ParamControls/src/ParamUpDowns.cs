/*
 * Builds numeric up-down editors for int and decimal on top of NumericUpDown. The abstract base
 * creates its own control template in code. Every step, whether it comes from a button, the mouse
 * wheel or the Up and Down keys, becomes one clamped Step call that writes Value as invariant
 * text. The subclasses supply parsing, adding and the characters that may be typed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// The up-down editors of the table cells (DataGridHelper): a text box and two buttons, whose
    /// steps stay within MinValue and MaxValue. The number types supply parsing and adding.
    /// </summary>
    public abstract class ParamUpDownBase<T> : NumericUpDown<T> where T : struct, IFormattable, IComparable<T>
    {
        /// <summary>
        /// The template is a DockPanel: the button column is docked right, and the text box, added
        /// last, fills the rest. The parts are named so they can be found in the applied template.
        /// </summary>
        protected ParamUpDownBase()
        {
            var grid = new FrameworkElementFactory(typeof(DockPanel));
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            // The button column's Visibility follows IsShowUpDown through a template binding.
            buttons.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(IsShowUpDownProperty));
            buttons.AppendChild(MakeButton("Part_Upper", "+"));
            buttons.AppendChild(MakeButton("Part_Lower", "-"));
            grid.AppendChild(buttons);
            var text = new FrameworkElementFactory(typeof(TextBox), "Part_TextBox");
            text.SetValue(TextBox.TextProperty, new TemplateBindingExtension(ValueProperty));
            text.SetValue(FrameworkElement.ToolTipProperty, new TemplateBindingExtension(RangeTipProperty));
            grid.AppendChild(text);
            Template = new ControlTemplate(GetType()) { VisualTree = grid };
        }

        private static FrameworkElementFactory MakeButton(string name, string content)
        {
            var button = new FrameworkElementFactory(typeof(Button), name);
            button.SetValue(ContentControl.ContentProperty, content);
            button.SetValue(FrameworkElement.WidthProperty, 16.0);
            button.SetValue(FrameworkElement.HeightProperty, 10.0);
            button.SetValue(Control.PaddingProperty, new Thickness(0));
            button.SetValue(Control.FontSizeProperty, 8.0);
            return button;
        }

        protected abstract bool TryParse(string text, out T value);

        protected abstract T Add(T value, T increment, int times);

        /// <summary>
        /// The characters a number of this type may hold.
        /// </summary>
        protected abstract string AllowedChars { get; }

        protected override T ConvertToValue(string text)
        {
            T value;
            // Text that does not parse, including empty text, counts as MinValue.
            return TryParse(text, out value) ? value : MinValue;
        }

        private void Step(T current, T increment, int times)
        {
            T next = Add(current, increment, times);
            // Clamping applies only when MaxValue is above MinValue; with equal bounds, such as
            // both at zero, the sum is left as it is. Example: Min 0, Max 10, current 9 and
            // increment 5 give 14, which is clamped to 10.
            if (MaxValue.CompareTo(MinValue) > 0)
            {
                if (next.CompareTo(MaxValue) > 0) next = MaxValue;
                if (next.CompareTo(MinValue) < 0) next = MinValue;
            }
            Value = next.ToString(null, CultureInfo.InvariantCulture);
        }

        protected override void OnIncrement(T currentValue, T increment) { Step(currentValue, increment, 1); }

        protected override void OnDecrement(T currentValue, T increment) { Step(currentValue, increment, -1); }

        /// <summary>
        /// The wheel count i is passed on as the number of increments to add.
        /// </summary>
        protected override void OnMouseWheel(T currentValue, T increment, int i) { Step(currentValue, increment, i); }

        protected override void _textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(ConvertToValue(_textBox.Text), Increment, e.Key == Key.Up ? 1 : -1);
                // Marking the key handled keeps Up and Down from reaching the text box; other keys
                // pass through.
                e.Handled = true;
            }
        }

        protected override void _textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is refused if any of its characters is outside AllowedChars; only the
            // characters are checked, not where they stand.
            e.Handled = e.Text.Any(c => AllowedChars.IndexOf(c) < 0);
        }

        protected override void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit copies the raw text into Value without parsing it; the text is parsed
            // only when a step runs.
            Value = _textBox.Text;
        }
    }

    public class IntUpDown : ParamUpDownBase<int>
    {
        protected override string AllowedChars { get { return "-0123456789"; } }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        protected override int Add(int value, int increment, int times)
        {
            // Adding in long avoids overflow before the result is clamped to int's range, so
            // int.MaxValue - 1 plus 5 gives int.MaxValue.
            long next = value + (long)increment * times;
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, next));
        }
    }

    public class DecimalUpDown : ParamUpDownBase<decimal>
    {
        protected override string AllowedChars { get { return "-.0123456789"; } }

        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        protected override decimal Add(decimal value, decimal increment, int times)
        {
            // Unlike the int version this does not clamp; decimal arithmetic that goes past
            // decimal's range throws OverflowException.
            return value + increment * times;
        }
    }
}
