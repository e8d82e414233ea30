/*
 * Checks group-call IDs in the trunking group list table, reusing the private-call class's
 * constructor chain and the base helpers. The base constructors run first, then this one replaces
 * ParamId and BlockId with group-call column 291 and block 547. The override handles only a
 * TableInformation with that BlockId and resolves the rule type from the first Trunking rule item.
 * Each row's group-ID cell is checked with the call type set on the template parameter, not a
 * per-row call-type cell.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System.Linq;

namespace WELRITO.DataValidationService.Validation.DialIdValidation
{
    /// <summary>
    /// 组呼ID校验
    /// </summary>
    class TrunkingGroupCallIdValidation : TrunkingPrivateCallIdValidation
    {
        public TrunkingGroupCallIdValidation()
        {
            ParamId = 291;
            BlockId = 547;
        }
        public override void ValidationDialId(object destData, FileBusinessData businessData, TemplateBase template)
        {
            if (!(destData is TableInformation))
            {
                return;
            }
            var table = destData as TableInformation;
            if (table.BlockId != BlockId)
            {
                return;
            }
            var tempId = DataValidationConfigHelper.Instance.Config.DialRuleItems.FirstOrDefault(x => x.ProductType == DialRuleProductType.Trunking).RuleParamId;
            var dialRuleType = GetDialRuleType(template, businessData, tempId);
            if (dialRuleType == null)
            {
                return;
            }
            // The template definition of the group-ID column is looked up once, and its DialIdType
            // is the call type for every row.
            var templateParam = template.GetParamBase(ParamId.Value);
            if (templateParam == null)
            {
                return;
            }
            // A row without the group-ID cell ends the loop; earlier GoDialIdValidation entries
            // are not removed before the check.
            foreach (var item in table.TableData)
            {
                var groupIdParam = item.GetParamInformation(ParamId.Value);
                if (groupIdParam == null)
                {
                    break;
                }
                if (!ValidationDialId(groupIdParam.Id, groupIdParam.Value, dialRuleType.Value, templateParam.DialIdType))
                {
                    groupIdParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.GoDialIdValidation);
                }
            }
        }
    }
}
