/*
 * Comparison kinds for checking a value: membership in a collection, equality, or ordering.
 */
namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 值检查方式。
    /// </summary>
    public enum ValueCheckType
    {
        InCollection,
        OutCollection,
        Equal,
        NotEqual,
        MoreThan,
        MoreThanAndEqual,
        LessThan,
        LessThanAndEqual
    }
}
