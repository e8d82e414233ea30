/*
 * Carries the template being saved, tagged TemplateSave; the block id stays 0 and the unique code
 * stays empty.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 模板保存源参数参数
    /// </summary>
    public class TemplateSaveArgs : BaseSourceArgs, IAffectedTemplate
    {
        public TemplateBase CurrentTemplate
        {
            get;private set;
        }

        public TemplateSaveArgs(TemplateBase template)
        {
            CurrentTemplate = template;
            Source = UpdateSource.TemplateSave;
        }
    }
}
