/*
 * Two-phase entry point: check file content into a CheckResult, then apply import rules using that
 * result.
 */
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public interface IDataCheckService
    {
        CheckResult ApplyDataCheckRules(TemplateBase tempalte, FileContentData data);

        bool ApplyTemplateCheckRules(TemplateBase tempalte, CheckResult data);
    }
}
