/*
 * Enumerates result codes for a data conversion, covering success and each kind of failure.
 */
namespace WELRITO.DataConvertService.ConvertResult
{
    public enum ConvertResultCode
    {
        Fail = 0,
        Success = 1,
        NoData = 2,
        TemplateError = 3,
        CannotFoundParam = 4,
        CannotFoundTable = 5
    }
}
