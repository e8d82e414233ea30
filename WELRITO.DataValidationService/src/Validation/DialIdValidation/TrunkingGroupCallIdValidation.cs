/*
 * Checks the dial ID of every row in a table against the trunking dial rule, using the rule lookup
 * and per-ID check inherited from the private-call validator. The constructor points the inherited
 * ParamId and BlockId at parameter 291 and block 547. Only a TableInformation with that block ID
 * is processed. The rule parameter ID comes from the configured dial rule item whose product type
 * is Trunking. If no rule type or template parameter is found, the pass stops.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataValidationService.Validation.DialIdValidation;
using WELRITO.DataManager;

namespace WELRITO.DataValidationService.Validation.DialIdValidation
{
    /// <summary>
    /// 集群组拨号ID校验
    /// </summary>
    internal class TrunkingGroupCallIdValidation : TrunkingPrivateCallIdValidation
    {
        public TrunkingGroupCallIdValidation()
        {
            //设置ParamId，BlockId
            ParamId = 291;
            BlockId = 547;
        }

        public override void ValidationDialId(object destData, FileBusinessData businessData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (!(destData is TableInformation))
            {
                return;
            }

            TableInformation tableInformation = destData as TableInformation;
            if (tableInformation.BlockId != BlockId)
            {
                return;
            }

            int ruleParamId = DataValidationConfigHelper.Instance.Config.DialRuleItems.FirstOrDefault(x => x.ProductType == DialRuleProductType.Trunking).RuleParamId;
            DialRuleType? ruleType = GetDialRuleType(template, businessData, ruleParamId);
            if (ruleType == null)
            {
                return;
            }
            //拨码方案ID
            var paramBase = template.GetParamBase((int)ParamId, false);
            if (paramBase == null)
            {
                return;
            }

            //遍历数据，进行检验
            foreach (ParamGroupInformation paramGroup in tableInformation.TableData)
            {
                ParamInformation dialIdParam = paramGroup.GetParamInformation((int)ParamId);
                if (dialIdParam == null)
                {
                    // A row without the dial ID parameter ends the whole pass, so rows after it
                    // are not checked.
                    return;
                }

                if (!ValidationDialId(dialIdParam.Id, dialIdParam.Value, (DialRuleType)ruleType, paramBase.DialIdType))
                {
                    // Errors are only added here; any errors already on the parameter are left in
                    // place.
                    dialIdParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                }
            }
        }

    }
}
