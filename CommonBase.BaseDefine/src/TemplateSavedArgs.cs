/*
 * Carries a template after it has been saved, tagged TemplateSaved; the block id stays 0 and the
 * unique code stays empty.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 模板保存源参数参数
    /// </summary>
    public class TemplateSavedArgs : BaseSourceArgs, IAffectedTemplate
    {
        public TemplateBase CurrentTemplate
        {
            get; private set;
        }

        public TemplateSavedArgs(TemplateBase template)
        {
            CurrentTemplate = template;
            Source = UpdateSource.TemplateSaved;
        }
    }
}
