/*
 * Turns a TreeViewItem into a left margin that grows with its nesting depth, for indenting tree
 * rows. The depth is found by counting TreeViewItem ancestors in the visual tree.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace WELRITO.Controls
{
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]//定义该转换器的转换
    public sealed class IndentConverter : IValueConverter
    {
        public double Indent { get; set; }
        public double MarginLeft { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TreeViewItem item = value as TreeViewItem;
            if (item == null)
            {
                // Any value that is not a TreeViewItem, null included, gets a zero margin.
                return new Thickness(0);
            }

            // For example, MarginLeft 5, Indent 19 and depth 2 give a left margin of 5 + 19 × 2 =
            // 43.
            return new Thickness(MarginLeft + this.Indent * GetDepth(item), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public int GetDepth(TreeViewItem item)
        {
            int depth = 0;
            // GetAncestor starts from the parent, so the item itself is not counted and a
            // top-level item has depth 0.
            while ((item = GetAncestor<TreeViewItem>(item)) != null)
            {
                depth++;
            }
            return depth;
        }

        public T GetAncestor<T> (DependencyObject source) where T : DependencyObject
        {
            do
            {
                source = VisualTreeHelper.GetParent(source);
            }
            while ((source != null) && !(source is T));
            // Returns null once the walk passes the visual root without finding a T.
            return source as T;
        }
    }
}
