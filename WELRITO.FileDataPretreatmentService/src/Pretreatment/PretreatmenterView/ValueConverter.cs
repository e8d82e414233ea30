/*
 * WPF binding converters. One turns a bound value into a red or white brush by reading it as a
 * boolean. The other packs the values of a multi-binding into a single object array.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterView
{
    public class BooleanToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary> 将布尔值转换为画刷：true为红色，false为白色  
        /// </summary>  
        /// <param name="value">要转化的数据，是相应控件绑定（Binding）类的source类的内容  
        /// </param>  
        /// <param name="targetType">绑定类的target类型，你可以根据这个转化成不同类型的值  
        /// </param>  
        /// <param name="parameter">这就不解释了，可以根据这个参数个UI传递参数  
        /// </param>  
        /// <param name="culture"></param>  
        /// <returns></returns>  
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //这里并没有判断是何种颜色，如果有需要，你可以通过parameter来判断  
            bool isSelected = System.Convert.ToBoolean(value);
            // A new brush is made on every call. A null value converts to false and gives white,
            // while a value that cannot be read as a boolean makes ToBoolean throw.
            return isSelected ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.White);
        }

        #endregion

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a brush back is not supported; this returns null instead of throwing.
            return null;
        }
        #endregion
    }

    public class MultiParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
                          object parameter, System.Globalization.CultureInfo culture)
        {
            // Clone makes a shallow copy, so the target gets its own array while the elements stay
            // shared with the binding engine's array.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetType,
                                object parameter, System.Globalization.CultureInfo culture)
        {
            // The multi-binding must be one-way, because any write-back throws here.
            throw new NotSupportedException();
        }
    }
}
