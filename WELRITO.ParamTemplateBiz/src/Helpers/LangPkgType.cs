/*
 * Distinguishes the two language package kinds: Font and FixedString.
 */
namespace WELRITO.ParamTemplateBiz.Helpers
{
    public enum LangPkgType
    {
        Font,
        FixedString,
    }


}
