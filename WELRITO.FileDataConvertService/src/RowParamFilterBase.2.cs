using WELRITO.FileDataDefine;
using System.Collections.Generic;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 行数据过滤基类
    /// </summary>
    public abstract class RowParamFilterBase : MapBase
    {
        /// <summary>
        /// 行参数数据是否被过滤
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="tableData">当前映射的业务表格数据</param>
        /// <param name="rowData">行数据</param>
        /// <returns>行属性是否被过滤，如果是，返回true。否则，返回false。</returns>
        public abstract bool RowBeFiltered(FileData fileData, TableData tableData, List<ParamData> rowData);
    }
}
