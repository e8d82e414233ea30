using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WELRITO.Controls
{
    /// <summary>
    /// TreeViewItem 的缩进变换器
    /// </summary>
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    public sealed class IndentConverter : IValueConverter
    {

        /// <summary>
        /// 每层缩进量
        /// </summary>
        public double Indent { get; set; }

        /// <summary>
        /// 缩进开始的位置
        /// </summary>
        public double MarginLeft { get; set; }



        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="value">TreeViewItem</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>缩进厚度</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a TreeViewItem gets no indent.
            TreeViewItem item = value as TreeViewItem;

            if (item == null)
            {
                return new Thickness(0);
            }

            // Left margin only. For example, MarginLeft 5, Indent 19 and depth 2 give 5 + 19 × 2 =
            // 43.
            return new Thickness(MarginLeft + this.Indent * this.GetDepth(item), 0, 0, 0);
        }

        /// <summary>
        /// 反转换方法，并不会被用到
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 获取 TreeViewItem 所在的深度
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetDepth(TreeViewItem item)
        {
            // Counts TreeViewItem ancestors in the visual tree, so a root item has depth 0. An
            // item not yet in the visual tree also reports 0.
            int depth = 0;

            // 采用向上递归算法
            while ((item = this.GetAncestor<TreeViewItem>(item)) != null)
            {
                depth++;
            }

            return depth;
        }


        /// <summary>
        /// 获得指定类型的父辈元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public T GetAncestor<T>(DependencyObject source) where T : DependencyObject
        {
            while ((source = VisualTreeHelper.GetParent(source)) != null && !(source is T));

            // Source itself was skipped, so this is the nearest ancestor of type T, or null when
            // the root was reached first.
            return source as T;
        }

    }

}
