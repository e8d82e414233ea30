/*
 * Status codes returned by ReadExcel and by OfficeLocalization's Import and Export.
 */
namespace WELRITO.Office
{
    public enum ExcleOperateResult
    {
        Sucesses,
        FileNotFound,
        FileUsing,
        UnKnowError,
        NoneSheet,
        PathNotEmpty
    }
}
