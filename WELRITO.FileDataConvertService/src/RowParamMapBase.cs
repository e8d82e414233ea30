/*
 * Defines the base class for mappers that rewrite a column across a table's rows. Subclasses
 * implement MapRowParamData and may pass results on to SourceMap.
 */
using WELRITO.BusinessData;
using WELRITO.DataMapService;
using WELRITO.FileDataDefine;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    public abstract class RowParamMapBase : ParamMapBase
    {
        public abstract void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo);

        /// <summary>
        /// 数据来源模式
        /// </summary>
        public SourceBase SourceMap { get; set; }
    }
}
