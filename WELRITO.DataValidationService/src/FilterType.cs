/*
 * Defines two filter kinds, InCollection as 0 and OutCollection as 1.
 */
namespace WELRITO.DataValidationService
{
    public enum FilterType
    {
        InCollection = 0,
        OutCollection = 1,
    }
}
