/*
 * Adds Distinct overloads that treat two elements as equal when their selected keys are equal.
 * Equlaity<T> builds a private comparer that applies the key selector to each element. It then
 * compares or hashes those keys with a given comparer or the type's default, and LINQ's Distinct
 * uses this comparer to drop repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// IEnumerable 扩展方法
    /// </summary>
    public static class DistinctExtensions
    {
        public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector)
        {
            // Example: items.Distinct(p => p.Name) keeps one item for each distinct Name value.
            return source.Distinct(Equlaity<T>.CreateComparer<V>(keySelector));
        }

        public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector, IEqualityComparer<V> comparer)
        {
            // The key comparer allows, for instance, a case-insensitive string comparer so "a" and
            // "A" count as one key.
            return source.Distinct(Equlaity<T>.CreateComparer<V>(keySelector, comparer));
        }
    }

    /// <summary>
    /// 对象比较类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class Equlaity<T>
    {
        /// <summary>
        /// 回调方式的比较方法
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="keySelector"></param>
        /// <returns></returns>
        public static IEqualityComparer<T> CreateComparer<V>(Func<T, V> keySelector)
        {
            return new CommonEqualityComparer<T, V>(keySelector);
        }

        /// <summary>
        /// 回调方式也，参数类型比较
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="keySelector"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static IEqualityComparer<T> CreateComparer<V>(Func<T, V> keySelector, IEqualityComparer<V> comparer)
        {
            return new CommonEqualityComparer<T, V>(keySelector, comparer);
        }

        /// <summary>
        /// 自定义比较函数
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="V"></typeparam>
        private class CommonEqualityComparer<T1, V> : IEqualityComparer<T1>
        {
            /// <summary>
            /// Applied to both sides in Equals and to the element in GetHashCode, so equal keys
            /// always give equal hashes, as Distinct's hashing needs.
            /// </summary>
            private Func<T1, V> keySelector;
            private IEqualityComparer<V> comparer;

            public CommonEqualityComparer(Func<T1, V> keySelector, IEqualityComparer<V> comparer)
            {
                this.keySelector = keySelector;
                // A null comparer falls back to the default equality for V.
                this.comparer = comparer ?? EqualityComparer<V>.Default;
            }

            /// <summary>
            /// Chains to the two-argument constructor with the default comparer for V.
            /// </summary>
            public CommonEqualityComparer(Func<T1, V> keySelector) : this(keySelector, EqualityComparer<V>.Default) { }

            public bool Equals(T1 x, T1 y)
            {
                return comparer.Equals(keySelector(x), keySelector(y));
            }

            public int GetHashCode(T1 obj)
            {
                // The hash comes from the key, not the element, so elements with the same key land
                // in the same bucket.
                return comparer.GetHashCode(keySelector(obj));
            }
        }
    }
}
