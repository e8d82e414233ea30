/*
 * Enumerates comparison kinds: collection membership, equality, and strict or inclusive ordering.
 */
namespace WELRITO.FileDataPretreatmentService
{
    public enum ValueCheckType
    {
        InCollection,
        OutCollection,
        Equal,
        NotEqual,
        MoreThan,
        MoreThanAndEqual,
        LessThan,
        LessThanAndEqual,
    }
}
