/*
 * Extends ObservableCollection with Sort overloads that copy the items into a List, sort the copy
 * with List.Sort, and then write the result back through ResetItems. The refill goes through the
 * protected Items list, so bindings get a single Reset notification instead of a Remove and Add
 * event for each element.
 */
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;


namespace WELRITO.ParamControls
{
    /// <summary>
    /// 一个可传递更改通知的List
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NotifyList<T> : ObservableCollection<T>
    {
        #region 添加Sort方法
        /// <summary>
        /// 排序
        /// </summary>
        public void Sort()
        {
            // Comparer<T>.Default needs T to be comparable, and List.Sort throws
            // InvalidOperationException when it is not. List.Sort is unstable, so equal items may
            // swap places.
            this.Sort(Comparer<T>.Default);
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="comparer"></param>
        public void Sort(IComparer<T> comparer)
        {
            var list = this.Items.ToList();
            list.Sort(comparer);
            ResetItems(list);
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="comparison"></param>
        public void Sort(Comparison<T> comparison)
        {
            var list = this.Items.ToList();
            list.Sort(comparison);
            ResetItems(list);
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <param name="comparer"></param>
        public void Sort(int index, int count, IComparer<T> comparer)
        {
            var list = this.Items.ToList();
            // Only the count items starting at index are reordered; the others keep their
            // positions.
            list.Sort(index, count, comparer);
            ResetItems(list);
        }

        void ResetItems(List<T> list)
        {
            this.Items.Clear();
            list.ForEach(this.Items.Add);
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion
    }
}
