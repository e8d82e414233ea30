using System.Windows;

namespace WELRITO.Controls.Attached
{
    /// <summary>
    /// Attached flag that text box styles can trigger on to show an input error.
    /// </summary>
    public class ValideTextBoxHelper
    {
        public static bool GetIsError(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsErrorProperty);
        }

        public static void SetIsError(DependencyObject obj, bool value)
        {
            obj.SetValue(IsErrorProperty, value);
        }

        // Using a DependencyProperty as the backing store for IsError.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.RegisterAttached("IsError", typeof(bool), typeof(ValideTextBoxHelper), new PropertyMetadata(false));
    }
}
