/*
 * Keeps a dial timer and an assignment count consistent. Editing either initiative parameter past
 * its passive counterpart raises a warning, sets the edited parameter's UI value to the
 * counterpart's value, and returns that counterpart. Only the first two initiative and passive
 * parameters, by Index, take part; any other edit returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 实拨 
    /// LiveDialTimer 信道分配初始化呼出实拨后的定时，0表示该参数不起作用，NULL表示不下发该值  
    /// ImmAssignTimes 与LiveDendTimes配合实现对一次即时指配过程的定时监视，NULL表示不下发该值  
    /// LiveDialTimer不得大于ImmAssignTimes
    /// </summary>
    public class LiveDialRule : ComlpexRuleBase
    {
        /// <summary>
        /// Registers this rule with the rule engine as a judging relation, cast to its int code.
        /// </summary>
        public override int GetLinkType()
        {
            //判断关系
            return (int)RelationType.JudgingRelationRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GSM;
        }

        /// <summary>
        /// Returns null on any missing input, on non-value-change args, on an empty edited value,
        /// and when no limit is crossed.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //被动参数值调整为空则无影响
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }

            // Each lookup reads the ParamId of the relation entry with that Index. A missing entry
            // makes the ParamId access throw, and an unmatched Id leaves a null that the alias
            // lines then dereference.
            var initiative1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var initiative2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            string initvative1_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiative1.AliasCn : initiative1.AliasEn;
            string initvative2_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiative2.AliasCn : initiative2.AliasEn;


            var passivity1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var passivity2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            string relation1_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivity1.AliasCn : passivity1.AliasEn;
            string relation2_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivity2.AliasCn : passivity2.AliasEn;


            var itemChanged = args as ValueChangedArgs;
            if (itemChanged == null || itemChanged.CurrentParamBase.Value == "")
            {
                return null;
            }

            #region 关系1
            if (itemChanged.CurrentParamBase.Id == initiative1.Id) //LiveDialTimer
            {
                // Values are compared as integers, so a new value of 12 against a passivity2 value
                // of 10 trips the limit, while a new value of 10 does not.
                if (Convert.ToInt32(itemChanged.CurrentParamBase.Value) > Convert.ToInt32(passivity2.Value))
                {
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), initvative1_Name, relation2_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    // The edited parameter takes passivity2's value through SetUIValue, and the
                    // returned list holds passivity2 rather than the edited parameter.
                    itemChanged.CurrentParamBase.SetUIValue(passivity2.Value, false);
                    return new List<ParamBase>() { passivity2 };
                }
            }
            else if (itemChanged.CurrentParamBase.Id == initiative2.Id) //ImmAssignTimes
            {
                // This is the reverse bound: a new value of 3 against a passivity1 value of 5 is
                // raised to 5 in the UI.
                if (Convert.ToInt32(itemChanged.CurrentParamBase.Value) < Convert.ToInt32(passivity1.Value))
                {
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotLessThan"), initvative2_Name, relation1_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    itemChanged.CurrentParamBase.SetUIValue(passivity1.Value, false);
                    return new List<ParamBase>() { passivity1 };
                }
            }
            #endregion

            // Neither parameter crossed its bound, or a different parameter was edited, so nothing
            // changes.
            return null;
        }
    }
}
