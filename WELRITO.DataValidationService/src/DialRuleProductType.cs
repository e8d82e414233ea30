/*
 * Names three product types with explicit values 1, 2 and 3.
 */
namespace WELRITO.DataValidationService
{
    public enum DialRuleProductType
    {
        Conventional = 1,
        Trunking = 2,
        MPT = 3,
    }
}
