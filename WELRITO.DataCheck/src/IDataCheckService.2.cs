using WELRITO.InterActionData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// Checking comes first. ApplyTemplateCheckRules acts only on a CheckResult that reports
    /// IsSuccess, adjusting the template after a passed check.
    /// </summary>
    public interface IDataCheckService
    {
        /// <summary>
        /// 通过模板中对应的校验规则去校验Data。
        /// </summary>
        /// <returns>校验结果。</returns>
        /// <param name="tempalte">Tempalte.</param>
        /// <param name="data">被校验的Data.</param>
        CheckResult ApplyDataCheckRules(TemplateBase tempalte, FileContentData data);

        /// <summary>
        /// Applies the template check rules. 检查完规则后是否需要更新模板配置参数 如 删除s8,或设置关联参数
        /// </summary>
        /// <returns><c>true</c>, if template check rules was applyed, <c>false</c> otherwise.</returns>
        /// <param name="tempalte">Tempalte.</param>
        /// <param name="data">Data.</param>
        bool ApplyTemplateCheckRules(TemplateBase tempalte, CheckResult data);
    }
}
