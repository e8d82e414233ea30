/*
 * Checks imported parameter groups against a template and fills the shared CheckResult. It first
 * settles the rule type; if that is rejected it returns before any group is built. Each imported
 * group then becomes a GroupInfo holding deep clones of the template's parameters carrying the
 * imported values. SetSpecialParamsValue runs last and edits those clones, found through
 * GetBasicParamById, to set dial rule types, id kinds and values. The check-parameter indices
 * select the roles: 0 rule type, 1 contact type, 5 type, 6 contact rule type and 7 contact.
 */
using WELRITO.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using WELRITO.DataManager;
using WELRITO.Data.DialService;
using DotNet.Language;
using DotNet.Log4Net;

namespace WELRITO.DataCheck
{
    public class TrunkingParamsCheckRule : CheckRuleBase
    {
        public override int Rule
        {
            get
            {
                return 2001;
            }
        }
        protected override void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramGroupsData, DataCheckRule rule, CheckResult result)
        {
            if (template == null ||
                paramGroupsData == null ||
                rule == null ||
                rule.CheckParamCollection == null)
            {
                return;
            }
            List<int> allParamsId = (from x in rule.CheckParamCollection
                                     select x.ParamId).ToList();
            // The Index 0 entry names the rule-type parameter; if it is absent, SetRuleType marks
            // the whole result as failed.
            CheckParam checkTypeRuleParam = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0);
            //找到验证参数集合
            List<ParamBase> checkParams = template.FindParamBase(allParamsId).ToList();
            //找到导入参数集合
            ICollection<ParamBase> importParams = template.FindParamBase((from p in paramGroupsData.SelectMany(x => x.ParamsData) select p.Id).ToList());
            // This must run before the groups are built, because the loop below and
            // SetSpecialParamsValue rely on IsValidRuleType and ImportRuleType.
            SetRuleType(template, paramGroupsData, checkParams, checkTypeRuleParam, result);
            if (!result.IsValidRuleType)
            {
                return;
            }
            foreach (ParamGroupInformation pgItem in paramGroupsData)
            {
                // The clones carry the imported values, so the template's own parameters are left
                // unchanged.
                var groupPbs = GetGroupParamBases(pgItem,importParams);
                GroupInfo groupInfo = new GroupInfo(pgItem.Name,pgItem.PageName);
                groupPbs.ToList().ForEach(x=>groupInfo.Params.Add(x));
                result.GroupResult.Add(groupInfo);
            }
            SetSpecialParamsValue(paramGroupsData, result, rule, result.ImportRuleType, template);
        }
        /// <summary>
        /// For each imported entry it finds the template parameter with the same id, clones it and
        /// sets the imported text without triggering linked updates. Entries with no template
        /// parameter are skipped, and the order follows the import.
        /// </summary>
        private ICollection<ParamBase> GetGroupParamBases(ParamGroupInformation groupData, ICollection<ParamBase> importParams)
        {
            List<ParamBase> result = new List<ParamBase>();
            if (groupData == null ||
                groupData.ParamsData == null)
            {
                return result;
            }
            foreach (var item in groupData.ParamsData)
            {
                ParamBase pb = importParams.FirstOrDefault(x => x.Id == item.Id);
                if (pb != null)
                {
                    ParamBase resultPb = pb.DeepClone(false);
                    resultPb.SetUIValueWithoutLink(item.Value);
                    result.Add(resultPb);
                }
            }
            return result;
        }

        /// <summary>
        /// 设置号码类型和号码值的值
        /// </summary>
        /// <param name="paramGroupsData"></param>
        private void SetSpecialParamsValue(ParamGroupsInformation paramGroupsData, CheckResult result, DataCheckRule rule, DialRuleType ruleType, TemplateBase template)
        {
            // FirstOrDefault returns null if the rule has no Index 1 entry, so this line would
            // throw. The contact-type parameter is skipped when it is not among the imported
            // parameters.
            int contactTypeParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            // Looks up the clone already placed in GroupResult, so the changes here show in the
            // group output.
            ParamBase contactTypePb = result.GetBasicParamById(contactTypeParamId);
            ParamInformation contactInfo = paramGroupsData.GetParamInformationById(contactTypeParamId);
            // The rule type, id kind and UI type are set before the imported value, so the value
            // is applied last.
            if (contactTypePb != null)
            {
                contactTypePb.DialRuleType = ruleType;
                contactTypePb.DialIdType = DialIdType.Normal;
                contactTypePb.SetUiType(ParamUiType.SelfIdComplexTextBox);
                contactTypePb.SetUIValueWithoutLink(contactInfo.Value);
            }

            int typeParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            int contactRuleTypeParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 6).ParamId;
            int contactParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 7).ParamId;
            ParamBase intParam = result.GetBasicParamById(contactRuleTypeParamId);
            ParamBase typePb = result.GetBasicParamById(typeParamId);
            ParamInformation typeInfo = paramGroupsData.GetParamInformationById(typeParamId);
            ParamBase idPb = result.GetBasicParamById(contactParamId);
            ParamInformation idInfo = paramGroupsData.GetParamInformationById(contactParamId);
            // If any of these three clones is missing, the method stops here, with only the
            // contact-type parameter updated.
            if (intParam == null ||
                typePb == null ||
                idPb == null)
            {
                return;
            }
            // The id kind is read from the imported value of the Index 6 parameter.
            DialIdType importType = TrunkingDialExtend.AnalyzingDialIdType(intParam.Value);
            typePb.DialRuleType = ruleType;
            idPb.DialRuleType = ruleType;
            // The type parameter keeps Normal, AllCall or SelfId as imported, and falls back to
            // Normal for Self, MsCode and any other kind. The contact parameter gets Self except
            // for MsCode; for example, imported MsCode gives type Normal and contact MsCode.
            // DiskCode sets the type parameter's range and leaves its id kind unchanged.
            switch (importType)
            {
                case DialIdType.Normal:
                case DialIdType.AllCall:
                    typePb.DialIdType = importType;
                    idPb.DialIdType = DialIdType.Self;
                    break;
                case DialIdType.SelfId:
                    typePb.DialIdType = importType;
                    idPb.DialIdType = DialIdType.Self;
                    break;
                case DialIdType.Self:
                    typePb.DialIdType = DialIdType.Normal;
                    idPb.DialIdType = DialIdType.Self;
                    break;
                case DialIdType.MsCode:
                    typePb.DialIdType = DialIdType.Normal;
                    idPb.DialIdType = DialIdType.MsCode;
                    break;
                case DialIdType.DiskCode:
                    SetNormalAllData(typePb, ruleType, template);
                    idPb.DialIdType = DialIdType.Self;
                    break;
                default:
                    typePb.DialIdType = DialIdType.Normal;
                    idPb.DialIdType = DialIdType.Self;
                    break;
            }
            // The imported values are applied only after the dial settings above are in place.
            typePb.SetUIValueWithoutLink(typeInfo.Value);
            idPb.SetUIValueWithoutLink(idInfo.Value);
        }
        /// <summary>
        /// With no Index 0 entry the result is marked invalid and failed. If either the template
        /// parameter or the imported entry is missing, the result keeps its previous values. A
        /// valid imported value equal to the current UI value takes the rule type from the template
        /// and leaves RuleTypeIsChanged false. A different valid value is parsed through a clone
        /// and sets RuleTypeIsChanged to true. An invalid value fails the result with the
        /// RuleTypeError message.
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
            ParamBase pb = checkParams.FirstOrDefault(x => x.Id == ruleTypeId);
            ParamInformation importPbInformation = paramGroupsData.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == ruleTypeId);
            if (importPbInformation != null && pb != null)
            {
                bool isValid = pb.CheckUiValue(importPbInformation.Value);
                if (isValid)
                {
                    if (pb.UiValue == importPbInformation.Value)
                    {
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = TrunkingDialExtend.AnalyzingDialRuleType(pb.Value);
                        result.RuleTypeIsChanged = false;
                    }
                    else
                    {
                        ParamBase importTypeParamBase = pb.DeepClone(false);
                        importTypeParamBase.SetUIValueWithoutLink(importPbInformation.Value);
                        result.IsValidRuleType = true;
                        result.IsSuccess = true;
                        result.ImportRuleType = TrunkingDialExtend.AnalyzingDialRuleType(importTypeParamBase.Value);
                        result.RuleTypeIsChanged = true;
                    }
                }
                else
                {
                    result.IsValidRuleType = false;
                    result.IsSuccess = false;
                    result.ErrorMessage = LanguagePackage.FindKey("RuleTypeError");
                }
            }
        }
        private void SetNormalAllData(ParamBase idPb, DialRuleType ruleType, TemplateBase template)
        {
            // The dial rule calls are looked up by the rule type's numeric value as a string and
            // set as the parameter's range.
            var dic = TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template);
            idPb.SetRange(dic, true);
        }
    }
}
