/*
 * Two value-add modes; IncreaseValue is the default zero value.
 */
namespace WELRITO.FileDataConvertService
{
    public enum ValueAddType
    {
        IncreaseValue = 0,
        FixedValue = 1,
    }
}
