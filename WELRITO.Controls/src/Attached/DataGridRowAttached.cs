/*
 * Defines an IsHighlight boolean attached property that code or XAML can set on any
 * DependencyObject through the static Get and Set accessors. It defaults to false because no
 * metadata is given.
 */
using System.Windows;

namespace WELRITO.Controls.Attached
{
    public class DataGridRowAttached
    {
        public static bool GetIsHighlight(DependencyObject element)
        {
            return (bool)element.GetValue(IsHighlightProperty);
        }

        public static void SetIsHighlight(DependencyObject element, bool b)
        {
            element.SetValue(IsHighlightProperty, b);
        }

        public static readonly DependencyProperty IsHighlightProperty =
        DependencyProperty.RegisterAttached("IsHighlight", typeof(bool), typeof(DataGridRowAttached));
    }
}
