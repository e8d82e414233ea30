/*
 * Checks dial IDs in the rows of table block 546 against the trunking dial rule. The rule's
 * parameter id comes from the trunking entry of the shared validation config, and GetDialRuleType
 * turns it into a rule type. Each row's call type (parameter 280) selects the value to test:
 * parameter 1644 for NormalAll and RadioIDGroup calls, and parameter 283 otherwise. Values that
 * fail get a ValueWrong error.
 */
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 数字集群组呼验证
    /// </summary>
    internal class TrunkingPrivateCallIdValidation : DialIdValidationBase
    {
        private readonly int _callTypeParamId = 280;
        private readonly int _phoneNumParamId = 1644;

        public TrunkingPrivateCallIdValidation()
        {
            ParamId = 283;
            BlockId = 546;
        }

        public override void ValidationDialId(object destData, FileBusinessData businessData, TemplateBase template)
        {
            // Other destination types and other blocks are ignored, so this validator can be
            // handed any table.
            if (!(destData is TableInformation))
                return;

            var tableInformation = destData as TableInformation;

            if (tableInformation.BlockId != BlockId)
                return;

            var dialRuleId =
                DataValidationConfigHelper.Instance.Config.DialRuleItems.FirstOrDefault(
                    x => x.ProductType == DialRuleProductType.Trunking).RuleParamId;

            // A null rule type means no rule could be resolved, and then nothing is checked.
            var ruleType = GetDialRuleType(template, businessData, dialRuleId);
            if (ruleType == null)
                return;

            foreach (var enhancedParamGroup in tableInformation.TableData)
            {
                //呼叫类型
                var callTypeParamInformation = enhancedParamGroup.GetParamInformation(_callTypeParamId);

                // This returns rather than continues, so rows after one that lacks a call type are
                // not checked in this pass.
                if (callTypeParamInformation == null)
                    return;

                // A call type that cannot be resolved also ends the pass for all remaining rows.
                var callType = GetCallType(callTypeParamInformation);

                if (callType == null)
                    return;

                //所有呼叫
                if (DialIdType.NormalAll == callType.Value)
                {
                    var phoneNumParamInformation = enhancedParamGroup.GetParamInformation(_phoneNumParamId);

                    if (phoneNumParamInformation == null)
                        return;

                    // The parameter's own id, value, rule type and call type are passed so
                    // ValidationDialId can judge the number under this call type.
                    if (
                        !ValidationDialId(phoneNumParamInformation.Id, phoneNumParamInformation.Value,
                                         ruleType.Value, callType.Value))
                        phoneNumParamInformation.ValidationResult.ValidationErrors.Add(
                            DataValidationResultType.ValueWrong);
                }
                    //Ptt ID
                else if (DialIdType.RadioIDGroup == callType.Value)
                {
                    var phoneNumParamInformation = enhancedParamGroup.GetParamInformation(_phoneNumParamId);
                    if (phoneNumParamInformation == null)
                        return;

                    if (
                        !ValidationDialId(phoneNumParamInformation.Id, phoneNumParamInformation.Value,
                                         ruleType.Value, callType.Value))
                        phoneNumParamInformation.ValidationResult.ValidationErrors.Add(
                            DataValidationResultType.ValueWrong);
                }
                else
                {
                    // Other call types check the row's parameter 283 (ParamId) instead of the
                    // phone number.
                    var targetParam = enhancedParamGroup.GetParamInformation(ParamId.Value);
                    if (targetParam == null)
                        return;

                    // Errors are appended. Nothing in this method clears earlier ones, so repeated
                    // runs can add the same error again.
                    if (!ValidationDialId(targetParam.Id, targetParam.Value, ruleType.Value, callType.Value))
                        targetParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                }
            }
        }
    }
}
