/*
 * Builds IComparer<T> objects that order items by a key taken from each item with a selector. The
 * keys are compared with a supplied IComparer<V> or, when none is given, with Comparer<V>.Default.
 * Both factory methods wrap the selector in the private nested comparer, which runs the selector
 * on both arguments at every Compare call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WELRITO.ComplexRule
{
    public static class ComparsionHelper<T>
    {
        public static IComparer<T> CreateComparer<V>(Func<T, V> keySelector)
        {
            return new ComparsionHelper<T>.CommonComparer<T, V>(keySelector);
        }
        public static IComparer<T> CreateComparer<V>(Func<T, V> keySelector, IComparer<V> comparer)
        {
            return new ComparsionHelper<T>.CommonComparer<T, V>(keySelector, comparer);
        }

        #region 上述调用的具体实现类
        private class CommonComparer<T1, V> : IComparer<T1>
        {
            private Func<T1, V> keySelector;
            private IComparer<V> comparer;

            public CommonComparer(Func<T1, V> keySelector, IComparer<V> comparer)
            {
                this.keySelector = keySelector;
                this.comparer = comparer;
            }
            public CommonComparer(Func<T1, V> keySelector)
                : this(keySelector, Comparer<V>.Default)
            {
            }

            public int Compare(T1 x, T1 y)
            {
             
                // If null was passed as the comparer to the two-argument constructor, the default
                // comparer for V is used instead. For example, keys 3 and 5 give a negative
                // result.
                return (comparer ?? Comparer<V>.Default).Compare(keySelector(x), keySelector(y));
            }
        }
        #endregion

    }
}
