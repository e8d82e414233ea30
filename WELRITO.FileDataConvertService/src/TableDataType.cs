/*
 * Distinguishes one-dimensional from two-dimensional table data, one-dimensional being default.
 */
namespace WELRITO.FileDataConvertService
{
    public enum TableDataType
    {
        OneDimensional = 0,
        TwoDimensional = 1,
    }
}
