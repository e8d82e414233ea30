/*
 * Two modes, where Professional is 0 and Simple is 1.
 */
namespace WELRITO.Data.BusinessData
{
    public enum TemplateOperateType
    {
        Professional,
        Simple
    }
}
