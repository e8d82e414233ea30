/*
 * Eight value filter modes: collection membership, equality and four ordered comparisons.
 */
namespace WELRITO.FileDataConvertService
{
    public enum ValueFilterType
    {
        InCollection = 0,
        OutCollection = 1,
        Equal = 2,
        NotEqual = 3,
        MoreThan = 4,
        MoreThanAndEqual = 5,
        LessThan = 6,
        LessThanAndEqual = 7,
    }
}
