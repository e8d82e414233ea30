/*
 * Lists three display kinds, numbered 0 through 2 in declaration order.
 */
namespace WELRITO.DataValidationService
{
    public enum ShowType
    {
        RowIndex = 0,
        TableName = 1,
        ParamValue = 2,
    }
}
