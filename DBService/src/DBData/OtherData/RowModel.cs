/*
 * One row of row-view params: its row index and its column params.
 */
using System;
using System.Collections.Generic;

namespace DBService.DBData.OtherData
{
    /// <summary>
    /// 一行RowView参数
    /// </summary>
    [Serializable]
    public class RowModel
    {
        /// <summary>
        /// ColumnParams starts as an empty list, not null, until it is replaced.
        /// </summary>
        public RowModel()
        {
            ColumnParams = new List<RowParamModel>();
        }
        /// <summary>
        /// 行索引
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// 列参数
        /// </summary>
        public List<RowParamModel> ColumnParams { get; set; }
    }
}
