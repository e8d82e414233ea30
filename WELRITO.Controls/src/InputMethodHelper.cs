/*
 * Attached bool property that switches the input method editor on or off for a TextBox. That
 * TextBox is either the element the property is set on or one found inside it by
 * VisualTreeFindElementHelper. The work happens in the change callback, at the moment the value is
 * set.
 */
using WELRITO.Controls.Helpers;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace WELRITO.Controls
{
    public class InputMethodHelper
    {
        /// <summary>
        /// Defaults to true. The callback runs only when the effective value changes, so setting
        /// true on an element that never had false does nothing.
        /// </summary>
        public static readonly DependencyProperty InputMethodProperty = DependencyProperty.RegisterAttached("InputMethod", typeof(bool), typeof(InputMethodHelper), new PropertyMetadata(true, OnInputMethodChangedCallback));

        #region 操作GFInputMethod属性

        /// <summary>
        /// 获取GFInputMethod
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetInputMethod(DependencyObject obj)
        {
            return (bool)obj.GetValue(InputMethodProperty);
        }

        /// <summary>
        /// 设置GFInputMethod
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetInputMethod(DependencyObject obj, bool value)
        {
            obj.SetValue(InputMethodProperty, value);
        }
        #endregion

        /// <summary>
        /// 使用该属性后控件绑定事件
        /// </summary>
        /// <param name="d">依赖绑定对象..</param>
        /// <param name="e"></param>
        private static void OnInputMethodChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                FrameworkElement contraol = d as FrameworkElement;
                TextBox textBox = null;
                //获取TextBox对象
                if (contraol != null)
                {
                    // If the element is not a FrameworkElement, or no TextBox is found, the value
                    // is stored but has no effect.
                    if (contraol is TextBox)
                        textBox = contraol as TextBox;
                    else
                        textBox = VisualTreeFindElementHelper.FindChildControl<TextBox>(contraol);
                    if (textBox != null)
                        System.Windows.Input.InputMethod.SetIsInputMethodEnabled(textBox, (bool)e.NewValue);
                }
            }
        }
    }
}
