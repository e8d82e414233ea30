/*
 * Base for converting a single parameter value for a given language.
 */
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public abstract class ParamValueMapBase
    {
        public abstract string GetParamValue(string paramValue, LanguageType languageType);
    }
}
