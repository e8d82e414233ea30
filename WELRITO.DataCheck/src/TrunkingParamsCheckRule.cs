/*
 * Validates an imported set of parameter groups for rule 2001, decides which dial rule type the
 * import uses, and copies the groups into the result. SetRuleType compares the imported rule-type
 * value with the template's and records IsValidRuleType, IsSuccess, ImportRuleType and
 * RuleTypeIsChanged on the result; the table rules shown here stop unless IsValidRuleType is true.
 * Each imported group is then rebuilt from template params carrying the imported values. Last,
 * SetSpecialParamsValue sets dial types on params it fetches back from the result.
 */
namespace WELRITO.DataCheck
{
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TrunkingParamsCheckRule : CheckRuleBase
    {
        /// <summary>
        /// 检验规则,重写基类的抽象属性
        /// </summary>
        public override int Rule
        {
            get { return 2001; }
        }

        /// <summary>
        /// 应用数据校验规则
        /// </summary>
        /// <param name="template">模版对象</param>
        /// <param name="paramGroupsData">主体数据</param>
        /// <param name="rule">校验规则</param>
        /// <param name="result">校验结果</param>
        protected override void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramGroupsData,
            DataCheckRule rule, CheckResult result)
        {
            if (template == null || paramGroupsData == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            //基础参数ID
            List<int> checkParamIds = rule.CheckParamCollection.Select(x => x.ParamId).ToList();

            //A Rule
            CheckParam checkTypeRuleParam = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0);

            // 实际用到的参数
            List<Data.BusinessData.ParamBase> checkParams = template.FindParamBase(checkParamIds).ToList();
            // 模版文件用到的参数
            ICollection<ParamBase> templateParams = template.FindParamBase(paramGroupsData.SelectMany(x => x.ParamsData).Select(p => p.Id).ToList());

            // 设置规则类型
            SetRuleType(template, paramGroupsData, checkParams, checkTypeRuleParam, result);

            //判断拨号类型
            if (result.IsValidRuleType == false)
            {
                // An invalid rule type leaves GroupResult empty. When SetRuleType finds no
                // matching template param or imported value, it changes nothing, so the flag keeps
                // whatever value the result already had.
                return;
            }

            // 设置页面分组及组内参数显示
            foreach (var group in paramGroupsData)
            {
                // Only params present both in this group and in the template survive, each
                // carrying the group's imported value.
                ICollection<ParamBase> groupParams = GetGroupParamBases(group, templateParams);

                GroupInfo groupInfo = new GroupInfo(group.Name, group.PageName);
                groupParams.ToList().ForEach(x => groupInfo.Params.Add(x));

                result.GroupResult.Add(groupInfo);
            }

            //设置特例项
            SetSpecialParamsValue(paramGroupsData, result, rule, result.ImportRuleType, template);
        }

        /// <summary>
        /// Walks the group's ParamsData in order and finds the first template param with the same
        /// id. It sets the imported value on that param's DeepClone rather than on the template
        /// param itself. Unmatched ids are dropped, and a null group or null ParamsData yields an
        /// empty list.
        /// </summary>
        private ICollection<Data.BusinessData.ParamBase> GetGroupParamBases(ParamGroupInformation groupData, ICollection<Data.BusinessData.ParamBase> importParams)
        {
            List<ParamBase> result = new List<ParamBase>();

            if (groupData == null || groupData.ParamsData == null)
            {
                return result;
            }

            foreach (var paramInformation in groupData.ParamsData)
            {
                ParamBase importPb = importParams.FirstOrDefault(x => x.Id == paramInformation.Id);
                if (importPb != null)
                {
                    var cloneParam = importPb.DeepClone(false);
                    cloneParam.SetUIValueWithoutLink(paramInformation.Value);
                    result.Add(cloneParam);
                }
            }
            return result;
        }

        //产生特例项的值
        private void SetSpecialParamsValue(ParamGroupsInformation paramGroupsData, CheckResult result, DataCheckRule rule, DialRuleType ruleType, TemplateBase template)
        {
            //号叫方式值的Id
            int groupContactId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            // The group contact is the CheckParamCollection index 1 param as held in the result,
            // while its value comes from the imported group data.
            ParamBase groupContactPb = result.GetBasicParamById(groupContactId);
            ParamInformation groupContactInfo = paramGroupsData.GetParamInformationById(groupContactId);

            // A group contact that was not imported is skipped. It always becomes a drop-down list
            // with the ID dial id type.
            if (groupContactPb != null)
            {
                // Its dial id type is fixed to Private whatever the import says, and its UI type
                // is switched to a string range before the value is written.
                groupContactPb.DialRuleType = ruleType;
                groupContactPb.DialIdType = DialIdType.Private;
                groupContactPb.SetUiType(ParamUiType.UiStringRangesType);
                groupContactPb.SetUIValueWithoutLink(groupContactInfo.Value);
            }

            //各个号叫方式的Id
            int phoneNumValueId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int dialIdValueId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            int phoneNumPriorityId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 7).ParamId;

            ParamBase dialIdValuePb = result.GetBasicParamById(dialIdValueId);
            ParamBase phoneNumValuePb = result.GetBasicParamById(phoneNumValueId);
            ParamInformation phoneNumValueInfo = paramGroupsData.GetParamInformationById(phoneNumValueId);

            ParamBase phoneNumPriorityPb = result.GetBasicParamById(phoneNumPriorityId);
            ParamInformation phoneNumPriorityInfo = paramGroupsData.GetParamInformationById(phoneNumPriorityId);

            // All three of the value, dial-id and priority params must be in the result; if any
            // one is missing, none of them is touched.
            if (dialIdValuePb == null || phoneNumValuePb == null || phoneNumPriorityPb == null)
            {
                return;
            }

            //号叫类型
            DialIdType importdialIdType = TrunkingDialExtend.AnalyzingDialIdType(dialIdValuePb.Value);
            phoneNumValuePb.DialRuleType = ruleType;
            phoneNumPriorityPb.DialRuleType = ruleType;

            // The priority param gets GroupAll in every case except All, where it gets All. The
            // value param keeps the imported type for Private, OneBlockAll and Group and falls
            // back to Private otherwise. For NormalAll, its dial id type is left as is and its
            // range is replaced instead. Example: an imported type of All gives value Private and
            // priority All.
            switch (importdialIdType)
            {
                case DialIdType.Private:
                case DialIdType.OneBlockAll:
                    phoneNumValuePb.DialIdType = importdialIdType;
                    phoneNumPriorityPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.Group:
                    phoneNumValuePb.DialIdType = importdialIdType;
                    phoneNumPriorityPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.GroupAll:
                    phoneNumValuePb.DialIdType = DialIdType.Private;
                    phoneNumPriorityPb.DialIdType = DialIdType.GroupAll;
                    break;
                case DialIdType.All:
                    phoneNumValuePb.DialIdType = DialIdType.Private;
                    phoneNumPriorityPb.DialIdType = DialIdType.All;
                    break;
                case DialIdType.NormalAll:
                    SetNormalAllData(phoneNumValuePb, ruleType, template);

                    phoneNumPriorityPb.DialIdType = DialIdType.GroupAll;
                    break;
                default:
                    phoneNumValuePb.DialIdType = DialIdType.Private;
                    phoneNumPriorityPb.DialIdType = DialIdType.GroupAll;
                    break;
            }

            // Values are written from the imported group data only after the dial types are set.
            phoneNumValuePb.SetUIValueWithoutLink(phoneNumValueInfo.Value);
            phoneNumPriorityPb.SetUIValueWithoutLink(phoneNumPriorityInfo.Value);
        }

        /// <summary>
        /// Leaves the result untouched when the rule-type param is missing from either the template
        /// lookup or the imported groups. A missing index 0 check param instead marks the result
        /// invalid and failed.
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
            ParamBase checkRulePb = checkParams.FirstOrDefault(x => x.Id == ruleTypeId);
            ParamInformation ruleParam = paramGroupsData.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == ruleTypeId);

            if (ruleParam != null && checkRulePb != null)
            {
                //成功 && 相同
                if (checkRulePb.CheckUiValue(ruleParam.Value))
                {
                    //相同
                    if (checkRulePb.UiValue == ruleParam.Value)
                    {
                        // Equal UI values: the rule type is parsed from the template param's own
                        // Value and marked unchanged.
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = TrunkingDialExtend.AnalyzingDialRuleType(checkRulePb.Value);
                        result.RuleTypeIsChanged = false;
                    }
                    else
                    { //成功 && 不相同
                        // Example: the template UI value is A and the accepted imported value is
                        // B. A clone takes B, so ImportRuleType is parsed from the clone's Value,
                        // and RuleTypeIsChanged tells the table rules to use it.
                        var clonehParam = checkRulePb.DeepClone(false);
                        clonehParam.SetUIValueWithoutLink(ruleParam.Value);
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = TrunkingDialExtend.AnalyzingDialRuleType(clonehParam.Value);
                        result.RuleTypeIsChanged = true;
                    }
                }
                else
                {
                    //A规则不匹配
                    result.IsValidRuleType = false;
                    // A value the param rejects fails the whole import and sets the localized
                    // RuleTypeError message.
                    result.IsSuccess = false;
                    result.ErrorMessage = LanguagePackage.FindKey("RuleTypeError");
                }
            }
        }

        /// <summary>
        /// Replaces the id param's range with the call list that TrunkingCommonData returns for the
        /// rule type's integer value, passed as a string.
        /// </summary>
        private void SetNormalAllData(ParamBase idPb, DialRuleType ruleType, TemplateBase template)
        {
            var idDic = TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template);
            idPb.SetRange(idDic, true);
        }
    }
}
