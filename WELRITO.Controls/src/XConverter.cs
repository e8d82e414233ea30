/*
 * Hands out one shared instance per converter type through static properties. Each property is
 * backed by the generic Singleton<TItem> holder, which creates the instance on first request.
 */
using System;
using System.Windows;

namespace WELRITO.Controls
{
    public sealed class XConverter
    {
        /// <summary>
        /// 外边距和double类型的转换单例
        /// </summary>
        public static ThicknessToDoubleConverter ThicknessToDoubleConverter
        {
            get { return Singleton<ThicknessToDoubleConverter>.GetInstance(); }
        }

        /// <summary>
        /// 平均值和角度指针的 转换器
        /// </summary>
        public static PercentToAngleConverter PercentToAngleConverter
        {
            get { return Singleton<PercentToAngleConverter>.GetInstance(); }
        }

        /// <summary>
        /// 平均值和颜色渐变刷的转换器
        /// </summary>
        public static PercentToBackgroundConverter PercentToBackgroundConverter
        {
            get { return Singleton<PercentToBackgroundConverter>.GetInstance(); }
        }

        /// <summary>
        /// 百分比转换为小数形式的转换类
        /// </summary>
        public static PercentFormatConverter PercentFormatConverter
        {
            get { return Singleton<PercentFormatConverter>.GetInstance(); }
        }

        /// <summary>
        /// Converter to check if the item can be selected  
        /// </summary>
        public static IsCanSelectedConverter IsCanSelectedConverter
        {
            get { return Singleton<IsCanSelectedConverter>.GetInstance(); }
        }

        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public static IsCanEditedConverter IsCanEditedConverter
        {
            get { return Singleton<IsCanEditedConverter>.GetInstance(); }
        }
    }

    /// <summary>
    /// 泛型的创造单例的类
    /// </summary>
    /// <typeparam name="TItem"></typeparam>
    public static class Singleton<TItem> where TItem : class, new()
    {
        /// <summary>
        /// As a field of a generic static class, it has one separate slot per closed type TItem,
        /// e.g. Singleton&lt;PercentFormatConverter&gt; and Singleton&lt;IsCanEditedConverter&gt;
        /// never share it.
        /// </summary>
        private static TItem _Instance = null;

        /// <summary>
        /// 返回单例TItem类型.
        /// </summary>
        /// <returns></returns>
        public static TItem GetInstance()
        {
            if (_Instance == null)
            {
                // CompareExchange stores the new object only if the field is still null. When two
                // threads race, each may construct a TItem, but only the first stored one is kept
                // and the others are discarded.
                System.Threading.Interlocked.CompareExchange(ref _Instance, new TItem(), null);
            }
            // Reads the field again so a thread that lost the race returns the stored instance,
            // not its own.
            return Singleton<TItem>._Instance;
        }
    }
}
