/*
 * Blend behavior that drops text input whose first character is not a digit on the element it is
 * attached to; the handler is added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace WELRITO.Controls
{
    public class TextDigitalInputBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Only the first character is tested, and char.IsDigit also accepts other Unicode
            // decimal digits.
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }
    }
}
