/*
 * Lists five link kinds, numbered 0 through 4 in declaration order.
 */
namespace WELRITO.DataValidationService
{
    public enum LinkType
    {
        TableIndex = 0,
        TableName = 1,
        ParamValue = 2,
        RowIndex = 3,
        TableId = 4,
    }
}
