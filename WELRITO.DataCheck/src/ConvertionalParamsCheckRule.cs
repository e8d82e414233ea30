/*
 * Checks imported grouped params against the template. It first compares the imported rule-type
 * value with the template's, records in the result whether it is valid and whether it changed, and
 * stops when it is invalid. For each group, it clones every template param that appears in the
 * import, sets the imported value without triggering links, and adds the clone to a GroupInfo in
 * the result. The radio-id param also takes the rule type chosen by SetRuleType.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.InterActionData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// 常规参数导入规则
    /// </summary>
    public class ConvertionalParamsCheckRule : CheckRuleBase
    {
        public override int Rule
        {
            get { return 1001; }
        }

        protected override void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramGroupsData, DataCheckRule rule, CheckResult result)
        {
            if (template == null || paramGroupsData == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            // checkParams holds the template params named by the check rule. checkPbs holds the
            // template params for every imported param id and is the source for the clones below.
            var allcheckPbIds = rule.CheckParamCollection.Select(x => x.ParamId).ToList();
            var checkParams = template.FindParamBase(allcheckPbIds).ToList();
            var checkPbs = template.FindParamBase(paramGroupsData.SelectMany(x => x.ParamsData).Select(p => p.Id).ToList());

            // Check param Index 0 names the rule-type param, and Index 1 names the radio-id param.
            var checkTypeRuleParam = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0);
            SetRuleType(template, paramGroupsData, checkParams, checkTypeRuleParam, result);
            // If SetRuleType found only one of the imported and template rule-type params, or
            // neither, the flags keep whatever values they already had.
            if (!result.IsValidRuleType)
            {
                return;
            }

            int ruleIdPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            foreach (var group in paramGroupsData)
            {
                if (group == null || group.ParamsData == null)
                {
                    continue;
                }

                GroupInfo groupInfo = new GroupInfo(@group.Name, group.PageName);
                foreach (var paramInformation in group.ParamsData)
                {
                    // Imported params with no template counterpart are dropped.
                    var checkResultPb = checkPbs.FirstOrDefault(x => x.Id == paramInformation.Id);
                    if (checkResultPb != null)
                    {
                        // Cloning leaves the template param untouched; only the copy receives the
                        // imported value.
                        ParamBase pb = checkResultPb.DeepClone(false);
                        if (pb.Id == ruleIdPbId)
                        {
                            // SetRadioId runs before the value is set, so the copy's UI type
                            // already matches the import rule type.
                            SetRadioId(pb, result.ImportRuleType);
                        }

                        pb.SetUIValueWithoutLink(paramInformation.Value);
                        if (paramInformation.Id == checkTypeRuleParam.ParamId)
                        {
                            groupInfo.Params.Add(pb);
                        }
                        else
                        {
                            groupInfo.Params.Add(pb);
                        }
                    }
                }

                // Every non-null group adds a GroupInfo, even when all of its params were dropped.
                result.GroupResult.Add(groupInfo);
            }
        }

        /// <summary>
        /// Sets the rule type and ExtentionHasRadioId. TwoByte gets the hex string UI type,
        /// ThreeByte or FourByte gets FourBitDivision, and any other type leaves the UI type as it
        /// was.
        /// </summary>
        private void SetRadioId(ParamBase radioIdPb, DialRuleType ruleType)
        {
            radioIdPb.DialRuleType = ruleType;
            radioIdPb.DialIdType = DialIdType.ExtentionHasRadioId;
            if (ruleType == DialRuleType.TwoByte)
            {
                radioIdPb.SetUiType(ParamUiType.UiHexStringType);
            }
            else if (ruleType == DialRuleType.ThreeByte || ruleType == DialRuleType.FourByte)
            {
                radioIdPb.SetUiType(ParamUiType.FourBitDivision);
            }
        }

        /// <summary>
        /// If the check param is missing, the result is invalid and failed. If the imported value
        /// fails CheckUiValue, the result is invalid and failed with RuleTypeError. If it passes
        /// and equals the template UiValue, the result is valid and unchanged, with the type taken
        /// from the template Value. For example, a template value "A" with an accepted import of
        /// "B" is valid and changed.
        /// </summary>
        private void SetRuleType(TemplateBase template, ParamGroupsInformation paramGroupsData, List<ParamBase> checkParams, CheckParam checkTypeRuleParam, CheckResult result)
        {
            if (checkTypeRuleParam == null)
            {
                result.IsValidRuleType = false;
                result.IsSuccess = false;
                return;
            }

            int ruleTypeId = checkTypeRuleParam.ParamId;
            var pbInView = checkParams.FirstOrDefault(x => x.Id == ruleTypeId);
            var ruleTypePbOfLoaded = paramGroupsData.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == ruleTypeId);
            if (ruleTypePbOfLoaded != null && pbInView != null)
            {
                if (pbInView.CheckUiValue(ruleTypePbOfLoaded.Value))
                {
                    if (pbInView.UiValue == ruleTypePbOfLoaded.Value)
                    {
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = ConventionalDialExtend.AnalyzingDialRuleType(pbInView.Value);
                        result.RuleTypeIsChanged = false;
                    }
                    else
                    {
                        // A clone holds the imported value, so its Value can be analysed without
                        // altering the template param.
                        var cloneRuleTypePBInView = pbInView.DeepClone(false);
                        cloneRuleTypePBInView.SetUIValueWithoutLink(ruleTypePbOfLoaded.Value);
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = ConventionalDialExtend.AnalyzingDialRuleType(cloneRuleTypePBInView.Value);
                        result.RuleTypeIsChanged = true;
                    }
                }
                else
                {
                    result.IsValidRuleType = false;
                    result.IsSuccess = false;
                    result.ErrorMessage = DotNet.Language.LanguagePackage.FindKey("RuleTypeError");
                }
            }
        }
    }
}
