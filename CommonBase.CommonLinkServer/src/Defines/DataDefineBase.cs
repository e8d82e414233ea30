/*
 * Holds descriptions of data that a link depends on: a data type, a param or block address, and a
 * property name and value, with a param-property form built from constructor arguments.
 */
namespace CommonBase.CommonLinkServer.Defines
{
    public class DataDefineBase
    {
        public DependentDataType DataType { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public int ParamId { get; set; }
        public int BlockId { get; set; }
        public int? LinkIndex { get; set; }
    }


    public class ParamDataDefine : DataDefineBase
    {
        public ParamType ParamType { get; set; }
        public ParamDataDefine(ParamType paramType, int paramId,
            string propertyName, int? blockId, int? linkIndex)
        {
            this.DataType = DependentDataType.ParamProperty;
            this.ParamId = paramId;
            this.PropertyName = propertyName;
            // A missing block id or link index is stored as 0, so LinkIndex is not null after this
            // constructor.
            this.BlockId = blockId ?? 0;
            this.LinkIndex = linkIndex ?? 0;
        }

    }

    public class TableDataDefine : DataDefineBase
    {


        public TableDataDefine()
        {

        }
    }
}
