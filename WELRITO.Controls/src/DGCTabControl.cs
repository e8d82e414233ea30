/*
 * Extends the WPF TabControl with dependency properties that a template or bindings can read:
 * whether new tabs may be added, limits on the item count, and a command for adding a tab. Each
 * property is registered under the same name as its CLR wrapper, so styles and bindings can use
 * either. The template override only calls the base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// 自定义TabControl
    /// </summary>
    public class DGCTabControl : System.Windows.Controls.TabControl
    {
        #region dependency properties

        //默认允许添加
        public bool AllowAddNew
        {
            get => (bool)GetValue(AllowAddNewProperty);
            set => SetValue(AllowAddNewProperty, value);
        }
        /// <summary>
        /// Metadata makes AllowAddNew default to true. Nothing in this class reads it, so any
        /// effect depends on the template or bindings.
        /// </summary>
        public static readonly DependencyProperty AllowAddNewProperty =
            DependencyProperty.Register("AllowAddNew",
                typeof(bool),
                typeof(DGCTabControl),
                new PropertyMetadata(true));


        /// <summary>
        /// MaxItemCount and MinItemCount are registered without metadata, so both read 0 until set.
        /// This class only stores these limits and the add command for the template or bindings,
        /// and enforces none of them.
        /// </summary>
        public int MaxItemCount
        {
            get => (int)GetValue(MaxItemCountProperty);
            set => SetValue(MaxItemCountProperty, value);
        }
        public static readonly DependencyProperty MaxItemCountProperty =
            DependencyProperty.Register("MaxItemCount",
                typeof(int),
                typeof(DGCTabControl));

        public int MinItemCount
        {
            get => (int)GetValue(MinItemCountProperty);
            set => SetValue(MinItemCountProperty, value);
        }
        public static readonly DependencyProperty MinItemCountProperty =
            DependencyProperty.Register("MinItemCount",
                typeof(int),
                typeof(DGCTabControl));


        public ICommand AddTabItemCommand
        {
            get => (ICommand)GetValue(AddTabItemCommandProperty);
            set => SetValue(AddTabItemCommandProperty, value);
        }
        /// <summary>
        /// Registered without metadata, so the command reads null until it is set.
        /// </summary>
        public static readonly DependencyProperty AddTabItemCommandProperty =
            DependencyProperty.Register("AddTabItemCommand",
                typeof(ICommand),
                typeof(DGCTabControl));

        #endregion





        /// <summary>
        /// Defers to the base TabControl only. No template parts are looked up or wired here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
