/*
 * Lists three parameter kinds, numbered 0 through 2 in declaration order.
 */
namespace WELRITO.DataValidationService
{
    public enum ParamType
    {
        CommonParam = 0,
        TableAttachParam = 1,
        RowParam = 2,
    }
}
