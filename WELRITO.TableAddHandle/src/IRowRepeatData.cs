using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 获得重复行数据接口
    /// </summary>
    internal interface IRowRepeatData
    {
        /// <summary>
        /// 塊号
        /// </summary>
        int BlockId { get; set; }

        /// <summary>
        /// 获得塊中与row数据重复的行数据
        /// </summary>
        List<int> GetRepeatRowDataIds(TableParam table, RowItemParam row, List<List<int>> uniqueItems, ref string meg, ref bool IsContinue);
    }
}
