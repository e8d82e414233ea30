/*
 * Checks the call-timer minimum and maximum within one table row when either is edited. The rule
 * reads both values from the changed row. If the minimum ends up greater than the maximum, it
 * raises a localized message and writes the args' ChangedValue back into whichever parameter was
 * edited. Passive parameters are returned unchanged, so the rule only validates and never drives
 * other parameters.
 */
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// ENS电话系统的呼叫定时器规则
    /// </summary>
    public class IXSANIXPhoneSystemTimeRule : ComlpexRuleBase
    {
        /// <summary>
        /// 关联类型
        /// </summary>
        public override int GetLinkType()
        {
            return 2090;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 被动方规则
        /// </summary>
        protected override System.Collections.Generic.ICollection<ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike the template-based rules, this one does not need a template because both
            // values are read from the event's row.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Only row edits are checked; any other args type falls through and returns the
            // passive list unchanged.
            if (args is RowValueChangedArgs)
            {
                var cApRowValueChangedArgs = args as RowValueChangedArgs;
                var paramId = cApRowValueChangedArgs.ParamId;
                var row = cApRowValueChangedArgs.CurrentRow;
                //变化的参数
                var initiativeParamBaseMin = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var initiativeParamBaseMax = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                //显示别名
                var initiativeParamMinName = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeParamBaseMin.AliasCn : initiativeParamBaseMin.AliasEn;
                var initiativeParamMaxName = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeParamBaseMax.AliasCn : initiativeParamBaseMax.AliasEn;
                // Values are compared as integers parsed from UiValue; an empty or non-numeric value
                // skips the check. Equal values are accepted: min 30 with max 30 passes, min 31 with
                // max 30 is rejected.
                int min, max;
                if (!int.TryParse(initiativeParamBaseMin.UiValue, out min) || !int.TryParse(initiativeParamBaseMax.UiValue, out max))
                {
                    return passivityParamBases;
                }
                // Only the parameter that was edited is written back; both branches format the
                // same message key with the minimum's name first and the maximum's second, and the
                // message is sent before the value is reassigned.
                if (paramId == initiativeParamBaseMin.Id && min > max)
                {
                    //最小值大于最大值，则最小值回退到原始值
                    MessageEventArgs eventArgs = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), initiativeParamMinName, initiativeParamMaxName));
                    OnMessageHandler(eventArgs);
                    initiativeParamBaseMin.Value = cApRowValueChangedArgs.ChangedValue;
                }
                else if (paramId == initiativeParamBaseMax.Id && min > max)
                {
                    //最大值小于最小值，则最大值回退到原始值
                    MessageEventArgs eventArgs = new MessageEventArgs(string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"), initiativeParamMinName, initiativeParamMaxName));
                    OnMessageHandler(eventArgs);
                    initiativeParamBaseMax.Value = cApRowValueChangedArgs.ChangedValue;
                }

                // Valid edits and rolled-back edits both end here with the passive parameters
                // untouched.
                return passivityParamBases;
            }

            return passivityParamBases;
        }
    }
}
