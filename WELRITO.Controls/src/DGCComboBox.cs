/*
 * Extends ComboBox with two bindable properties and no behavior of its own; the class never reads
 * them, so they only take effect through a style, template or binding that uses them.
 */
using System.Windows.Controls;
using System.Windows;

namespace WELRITO.Controls
{
    /// <summary>
    /// 解决原生 Combobox 没有 ToolTip提示问题
    /// </summary>
    public class DGCComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to true; ErrorMsg below defaults to null.
        /// </summary>
        public static readonly DependencyProperty IsShowToolTipProperty =
           DependencyProperty.Register("IsShowToolTip", typeof(bool), typeof(DGCComboBox), new PropertyMetadata(true));
        public bool IsShowToolTip
        {
            get { return (bool)GetValue(IsShowToolTipProperty); }
            set { SetValue(IsShowToolTipProperty, value); }
        }

        public static readonly DependencyProperty ErrorMsgProperty =
           DependencyProperty.Register("ErrorMsg", typeof(string), typeof(DGCComboBox), new PropertyMetadata(null));
        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }
    }
}
