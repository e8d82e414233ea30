using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// Text cell of the parameter tables (DataGridHelper, EditTableParamCtl). Written from its
    /// callers: a TextBlock that also carries its row's selection and pointer-over state, which
    /// an editable grid binds in for the style to use.
    /// </summary>
    public class DGCTextBlock : TextBlock
    {
        public static readonly DependencyProperty IsRowSelectedProperty =
            DependencyProperty.Register("IsRowSelected", typeof(bool), typeof(DGCTextBlock), new PropertyMetadata(false));

        public static readonly DependencyProperty IsRowMouseOverProperty =
            DependencyProperty.Register("IsRowMouseOver", typeof(bool), typeof(DGCTextBlock), new PropertyMetadata(false));

        public bool IsRowSelected
        {
            get { return (bool)GetValue(IsRowSelectedProperty); }
            set { SetValue(IsRowSelectedProperty, value); }
        }

        public bool IsRowMouseOver
        {
            get { return (bool)GetValue(IsRowMouseOverProperty); }
            set { SetValue(IsRowMouseOverProperty, value); }
        }
    }
}
