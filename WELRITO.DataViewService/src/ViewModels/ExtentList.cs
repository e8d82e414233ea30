/*
 * Extension helpers for sequences: ForEach runs an action on each element in enumeration order,
 * and Addrange adds every item of one sequence to a collection through one Add call each.
 */
using System;
using System.Collections.Generic;

namespace WELRITO.DataViewService.ViewModels
{
    public static class ExtentList
    {
        public static void ForEach<T>(this IEnumerable<T> target, Action<T> action)
        {
            foreach (var item in target)
            {
                action(item);
            }
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="target">集合</param>
        /// <param name="addItems">添加项</param>
        public static void Addrange<T>(this ICollection<T> target, IEnumerable<T> addItems)
        {
            foreach (var item in addItems)
            {
                target.Add(item);
            }
        }
    }
}
