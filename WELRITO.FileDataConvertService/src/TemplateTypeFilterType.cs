/*
 * Four template-type filter modes: membership, exclusion, equality and inequality.
 */
namespace WELRITO.FileDataConvertService
{
    public enum TemplateTypeFilterType
    {
        InCollection = 0,
        OutCollection = 1,
        Equal = 2,
        NotEqual = 3,
    }
}
