/*
 * Names the ordered steps of the template-editing wizard, from Start to End.
 */
namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 编辑对讲机型模板向导步骤
    /// </summary>
    public enum CreateTemplateStep
    {
        Start,
        One,
        Two,
        Three,
        End
    }
}
