/*
 * Base for map entries that decide, per row, whether a table row is filtered.
 */
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public abstract class RowParamFilterBase : MapBase
    {
        public abstract bool RowBeFiltered(FileData fileData, TableData tableData, System.Collections.Generic.List<ParamData> rowData);
    }
}
