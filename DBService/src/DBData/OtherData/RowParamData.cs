using System;
using System.Collections.Generic;

namespace DBService.DBData.OtherData
{
    /// <summary>
    /// 一块Row参数将会用到的结构
    /// </summary>
    [Serializable]
    public class RowParamData
    {
        /// <summary>
        /// Rows starts empty. MaxCount is not checked against Rows.Count in this class.
        /// </summary>
        public RowParamData()
        {
            Rows = new List<RowModel>();
        }

        /// <summary>
        /// Row添加参数最大值
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// 块编号
        /// </summary>
        public int BlockID { get; set; }
        
        /// <summary>
        /// Row参数集合
        /// </summary>
        public List<RowModel> Rows { get; set; }
    }
}
