/*
 * Checks the rule-type param in imported param groups, records the import's dial rule type on the
 * result, then builds per-group copies of template params carrying the imported values, as rule
 * 1001. SetRuleType runs first and writes IsValidRuleType, IsSuccess, ImportRuleType and
 * RuleTypeIsChanged, which the table rule 1003 later reads from the same result. Each imported
 * param is matched by id against the template, deep-cloned, and given its imported value; the
 * radio-id param first gets dial settings from ImportRuleType. Groups that are null or have null
 * data are skipped.
 */
namespace WELRITO.DataCheck
{
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.InterActionData;
    using System.Collections.Generic;
    using System.Linq;

    public class ConvertionalParamsCheckRule : CheckRuleBase
    {
        #region Ctor

        #endregion

        #region Implementation of ICheckRule

        public override int Rule
        {
            get
            {
                return 1001;
            }
        }
        #endregion

        #region Virtual Method

        protected override void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramGroupsData, DataCheckRule rule, CheckResult result)
        {
            if (template == null || paramGroupsData == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            List<int> checkParamIds = rule.CheckParamCollection.Select(x => x.ParamId).ToList();

            //find Check Rule Param
            CheckParam checkTypeRuleParam = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0);

            // Index 0 of CheckParamCollection is the rule-type param and index 1 the radio-id
            // param.
            int radioIdId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            //find Template Param
            List<ParamBase> checkParams = template.FindParamBase(checkParamIds).ToList();

            // Looks up the template params for every imported id at once; each imported param is
            // then matched against this collection.
            ICollection<ParamBase> allDataParams =
                template.FindParamBase(paramGroupsData.SelectMany(x => x.ParamsData).Select(p => p.Id).ToList());

            SetRuleType(template, paramGroupsData, checkParams, checkTypeRuleParam, result);

            if (!result.IsValidRuleType)
            {
                return;
            }

            foreach (ParamGroupInformation paramGroup in paramGroupsData)
            {
                if (paramGroup == null || paramGroup.ParamsData == null)
                {
                    continue;
                }

                GroupInfo groupResult = new GroupInfo(paramGroup.Name, paramGroup.PageName);
                foreach (ParamInformation paramInformation in paramGroup.ParamsData)
                {
                    ParamBase current = allDataParams.FirstOrDefault(x => x.Id == paramInformation.Id);
                    if (current != null)
                    {
                        // Works on a DeepClone of the template param instead of the template's own
                        // instance.
                        ParamBase temp = current.DeepClone(false);

                        if (temp.Id == radioIdId)
                        {
                            // Dial settings are applied before the value, so the value is set
                            // under the imported rule type.
                            SetRadioId(temp, result.ImportRuleType);
                        }

                        temp.SetUIValueWithoutLink(paramInformation.Value);

                        if (paramInformation.Id == checkTypeRuleParam.ParamId)
                        {
                            groupResult.Params.Add(temp);
                        }
                        else
                        {
                            groupResult.Params.Add(temp);
                        }
                    }
                }

                result.GroupResult.Add(groupResult);
            }
        }

        /// <summary>
        /// Marks the param as a single-point id; ITU selects the ITU address UI type, UKLong or
        /// UKHigh the UK one, and any other rule type leaves the UI type unchanged.
        /// </summary>
        private void SetRadioId(ParamBase radioIdPb, DialRuleType ruleType)
        {
            radioIdPb.DialRuleType = ruleType;
            radioIdPb.DialIdType = DialIdType.SinglePoint;
            if (ruleType == DialRuleType.ITU)
            {
                radioIdPb.SetUiType(ParamUiType.ConventionalItuAddressNumber);
            }
            else if (ruleType == DialRuleType.UKLong || ruleType == DialRuleType.UKHigh)
            {
                radioIdPb.SetUiType(ParamUiType.ConventionalUkAddressNumber);
            }
        }

        /// <summary>
        /// With no index-0 param the result is marked invalid and failed. If either the template's
        /// rule-type param or its imported value is missing, the result is left as it was.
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

            ParamBase ruleTypeParamBase = checkParams.FirstOrDefault(x => x.Id == ruleTypeId);

            ParamInformation ruleTypeParamInfo = paramGroupsData.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == ruleTypeId);
            if (ruleTypeParamInfo != null && ruleTypeParamBase != null)
            {
                // CheckUiValue returning true means the imported value is accepted.
                bool ignore = ruleTypeParamBase.CheckUiValue(ruleTypeParamInfo.Value);
                if (ignore)
                {
                    string ruleType = ruleTypeParamBase.UiValue;
                    // Example: template UiValue equal to the imported value keeps the template's
                    // type and sets RuleTypeIsChanged false; a different value is applied to a
                    // clone, the type is read from the clone's Value, and RuleTypeIsChanged
                    // becomes true.
                    if (ruleType == ruleTypeParamInfo.Value)
                    {
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = ConventionalDialExtend.AnalyzingDialRuleType(ruleTypeParamBase.Value);
                        result.RuleTypeIsChanged = false;
                    }
                    else
                    {
                        ParamBase defaultParamBase = ruleTypeParamBase.DeepClone(false);
                        defaultParamBase.SetUIValueWithoutLink(ruleTypeParamInfo.Value);

                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = ConventionalDialExtend.AnalyzingDialRuleType(defaultParamBase.Value);
                        result.RuleTypeIsChanged = true;
                    }
                }
                else
                {
                    result.IsValidRuleType = false;
                    result.IsSuccess = false;
                    // A rejected value marks the result failed with the localized text for the key
                    // "RuleTypeError".
                    result.ErrorMessage = LanguagePackage.FindKey("RuleTypeError");
                }
            }
        }
        #endregion
    }
}
