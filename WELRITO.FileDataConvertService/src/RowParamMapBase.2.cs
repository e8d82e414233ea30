using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 行参数映射基类
    /// 完成文件数据中取出表格班里，完成将表格行数据转换到业务数据的功能
    /// 适用场景：
    /// 行模型中包含表格模型特征，且表格模型结构已经在业务数据中设置好了，仅需要将数据读取出来放置到业务数据中即可
    /// </summary>
    public abstract class RowParamMapBase : ParamMapBase
    {
        /// <summary>
        /// 映射表格行属性
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="tableData">当前映射的文件数据</param>
        /// <param name="destTableInfo">业务数据中，对应的表格业务数据</param>
        public abstract void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo);

        /// <summary>
        /// 数据值来源
        /// </summary>
        public SourceBase SourceMap { get; set; }
    }
}
