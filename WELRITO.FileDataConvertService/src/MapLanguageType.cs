/*
 * Three language options, with All as the default zero value.
 */
namespace WELRITO.FileDataConvertService
{
    public enum MapLanguageType
    {
        All = 0,
        Chinese = 1,
        English = 2,
    }
}
