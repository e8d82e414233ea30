/*
 * Declares attached properties that a check box style reads to choose its look, size its box and
 * paint its checked background; each pair of static methods is the accessor pair for one property.
 */
using System.Windows;
using System.Windows.Media;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// How a styled check box draws itself: OpenAndClose is the on/off switch.
    /// </summary>
    public enum CheckBoxStyle
    {
        Normal,
        OpenAndClose,
    }

    /// <summary>
    /// Attached settings that a check box style (ToggleCheckBoxStyle) reads: its look, the size of
    /// its box and the background when checked.
    /// </summary>
    public static class CheckBoxHelper
    {
        /// <summary>
        /// Defaults to Normal, so a check box without this setting keeps the ordinary look.
        /// </summary>
        public static readonly DependencyProperty CheckBoxStyleProperty =
            DependencyProperty.RegisterAttached("CheckBoxStyle", typeof(CheckBoxStyle), typeof(CheckBoxHelper), new PropertyMetadata(CheckBoxStyle.Normal));

        /// <summary>
        /// The cast holds because the property is registered with this type.
        /// </summary>
        public static CheckBoxStyle GetCheckBoxStyle(DependencyObject obj) { return (CheckBoxStyle)obj.GetValue(CheckBoxStyleProperty); }
        public static void SetCheckBoxStyle(DependencyObject obj, CheckBoxStyle value) { obj.SetValue(CheckBoxStyleProperty, value); }

        /// <summary>
        /// Defaults to NaN, which WPF takes as automatic size, so a style that binds a box's Height
        /// or Width to this leaves the box sized by layout until a number is set.
        /// </summary>
        public static readonly DependencyProperty BoxHeightProperty =
            DependencyProperty.RegisterAttached("BoxHeight", typeof(double), typeof(CheckBoxHelper), new PropertyMetadata(double.NaN));

        public static double GetBoxHeight(DependencyObject obj) { return (double)obj.GetValue(BoxHeightProperty); }
        public static void SetBoxHeight(DependencyObject obj, double value) { obj.SetValue(BoxHeightProperty, value); }

        public static readonly DependencyProperty BoxWidthProperty =
            DependencyProperty.RegisterAttached("BoxWidth", typeof(double), typeof(CheckBoxHelper), new PropertyMetadata(double.NaN));

        public static double GetBoxWidth(DependencyObject obj) { return (double)obj.GetValue(BoxWidthProperty); }
        public static void SetBoxWidth(DependencyObject obj, double value) { obj.SetValue(BoxWidthProperty, value); }

        /// <summary>
        /// Defaults to null, which paints no background until a brush is set.
        /// </summary>
        public static readonly DependencyProperty CheckedBackgroundProperty =
            DependencyProperty.RegisterAttached("CheckedBackground", typeof(Brush), typeof(CheckBoxHelper), new PropertyMetadata(null));

        public static Brush GetCheckedBackground(DependencyObject obj) { return (Brush)obj.GetValue(CheckedBackgroundProperty); }
        public static void SetCheckedBackground(DependencyObject obj, Brush value) { obj.SetValue(CheckedBackgroundProperty, value); }
    }
}
