/*
 * Holds an in-memory list of parameters for one model number and answers each query by splitting
 * that list into basic, table and 2-D table parameters. Each of the three getters reruns
 * ParamBaseHelper.ClassifyParams over the whole list and keeps one of its three outputs.
 * ApplyNewParams swaps entries in place by matching Id, so the list keeps its length and order.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;

namespace WELRITO.NRMService
{
    /// <summary>
    /// 以内存为数据源的参数仓储.
    /// </summary>
    public class ParamCollectionMemorySource : BaseMemorySource
    {
        #region private members...

        private string _modelNumber; //内部车型号

        #endregion //private members...

        #region public API...

        /// <summary>
        /// 根据指定的数据源来初始化类型的新实例.
        /// </summary>
        /// <param name="dataSource">数据源</param>
        /// <param name="modelNumber">约车型代码</param>
        public ParamCollectionMemorySource(List<ParamBase> dataSource, string modelNumber)
        {
            // Only the list is checked; modelNumber may be null and is returned as given.
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }
            // The caller's list is kept, not copied, so ApplyNewParams changes that same list.
            this.DataSource = dataSource;
            this._modelNumber = modelNumber;
        }

        /// <summary>
        /// 获取仓储所持者车型号.
        /// </summary>
        public override string ModelNumber
        {
            get { return this._modelNumber; }
        }

        #region data source...

        /// <summary>
        /// 获取数据源（参数集合）.
        /// </summary>
        public List<ParamBase> DataSource { get; private set; }

        /// <summary>
        /// 获取所有基本参数（含开关量参数）.
        /// </summary>
        public override List<ParamBase> GetAllBasicParams()
        {
            List<TableParam> tableList;
            List<Table2dParam> table2DList;

            List<ParamBase> normalList;
            // The table and 2-D outputs are dropped here; every call classifies the full list
            // again.
            ParamBaseHelper.ClassifyParams(DataSource, out normalList, out tableList, out table2DList);
            return normalList;
        }

        /// <summary>
        /// 获取所有表参数.
        /// </summary>
        public override List<TableParam> GetAllTableParams()
        {
            List<TableParam> tableList;
            List<Table2dParam> table2DList;

            List<ParamBase> normalList;
            ParamBaseHelper.ClassifyParams(DataSource, out normalList, out tableList, out table2DList);
            return tableList;
        }

        /// <summary>
        /// 获取所有二维表参数.
        /// </summary>
        public override List<Table2dParam> GetAllTable2DParams()
        {
            List<TableParam> tableList;
            List<Table2dParam> table2DList;

            List<ParamBase> normalList;
            ParamBaseHelper.ClassifyParams(DataSource, out normalList, out tableList, out table2DList);
            return table2DList;
        }

        #endregion //data source...

        /// <summary>
        /// 应用新参数（用于缓存）.应用的方式为，更新ID相同的旧参数；
        /// </summary>
        public override void ApplyNewParams(ICollection<ParamBase> @params)
        {
            // A null or empty collection leaves the list unchanged.
            if (@params == null || @params.Count == 0)
                return;

            foreach (ParamBase p in @params)
            {
                // FindIndex gives only the first match, so of duplicate Ids in the list only the
                // first is replaced; a parameter whose Id is absent is ignored, not added.
                int index = DataSource.FindIndex(a => a.Id == p.Id);
                if (index != -1)
                {
                    // Removing and inserting at the same index keeps the position: with Ids
                    // [5,7,9] and p.Id 7, index is 1 and the list becomes [5,p,9]; if two new
                    // parameters share an Id, the later one wins.
                    DataSource.RemoveAt(index);
                    DataSource.Insert(index, p);
                }
            }
        }

        #endregion //public API...
    }
}
