/*
 * Computes list difference and intersection by filling a caller-supplied result list with the
 * elements of the first list that are absent from, or present in, the second list.
 */
using System;
using System.Collections.Generic;

namespace DBService.Common
{
    public class CollectionCompare
    {
        #region 求两个集合差集的方法  
        /// <summary>  
        /// 求集合1比集合2多出的部分  
        /// </summary>  
        /// <typeparam name="T">范型</typeparam>  
        /// <param name="list1">集合1</param>  
        /// <param name="list2">集合2</param>  
        /// <param name="result"></param>  
        public static void FindDiffrence<T>(List<T> list1, List<T> list2, List<T> result)
        {
            if (result == null)
                result = new List<T>();
            result.Clear();
            foreach (T item1 in list1)
            {
                // Contains uses default equality and scans list2 linearly, so the cost grows with
                // the product of both lengths; duplicates in list1 are each kept, e.g. {1,1,2}
                // minus {2} gives {1,1}.
                if (list2.Contains(item1))
                {
                    continue;
                }
                else
                    result.Add(item1);
            }
        }
        #endregion


        #region 求两集合交集
        /// <summary>
        /// 求两集合交集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <param name="result"></param>
        public static void FindSame<T>(List<T> list1, List<T> list2, List<T> result)
        {
            if (result == null)
                result = new List<T>();
            result.Clear();
            foreach (T item1 in list1)
            {
                // Order and duplicates follow list1: {2,2,3} intersected with {2} gives {2,2}.
                if (list2.Contains(item1))
                    result.Add(item1);
            }
        }
        #endregion

    }
}
