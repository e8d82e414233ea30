/*
 * Base for param maps that carry an optional value conversion.
 */
namespace WELRITO.FileDataConvertService
{
    public abstract class ParamMapBase : MapBase
    {
        public ParamValueMapBase ParamValueMap { get; set; }
    }
}
