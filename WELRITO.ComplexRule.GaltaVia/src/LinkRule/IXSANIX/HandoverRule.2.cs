/*
 * Checks the module group and module number parameters of a handover link whenever one of them, or
 * the trunk handover loop, changes value. The relation's initiative entries 0 to 4 and passive
 * entries 0 to 3 name the parameters that are compared. On a rejected value, a localized error
 * message is raised and the changed parameter is rewritten. In one case the passive second group
 * is clamped instead. The parameters that were touched are returned for refresh, and null is
 * returned when nothing changed.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class HandoverRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x109A;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Gtrunk2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
            {
                return null;
            }
            if (args == null)
            {
                return null;
            }

            // Index order on the initiative side is first group, first number, second group,
            // second number, then trunk handover loop. The passive side uses the first four in the
            // same order.
            var initiativeFirstModuleGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var initiativeFirstModuleNoParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var initiativeSecondModuleGroupParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var initiativeSecondModuleNoParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var initiativeTrunkHandoverLoopParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

            // Aliases use the Chinese text when the current language is zh-CN and the English text
            // otherwise. They fill in the error messages below.
            string initiativeFirstModuleGroupAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeFirstModuleGroupParam.AliasCn : initiativeFirstModuleGroupParam.AliasEn;
            string initiativeFirstModuleNoAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeFirstModuleNoParam.AliasCn : initiativeFirstModuleNoParam.AliasEn;
            string initiativeSecondModuleGroupAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeSecondModuleGroupParam.AliasCn : initiativeSecondModuleGroupParam.AliasEn;
            string initiativeSecondModuleNoAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiativeSecondModuleNoParam.AliasCn : initiativeSecondModuleNoParam.AliasEn;

            var passivityFirstModuleGroupParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var passivityFirstModuleNoParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var passivitySecondModuleGroupParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            var passivitySecondModuleNoParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            // Only ValueChangedArgs with a non-empty new value are checked; an empty value would
            // fail the integer conversions below.
            var changedParamValue = args as ValueChangedArgs;
            if (changedParamValue == null || changedParamValue.CurrentParamBase.Value == "")
            {
                return null;
            }

            if (changedParamValue.CurrentParamBase.Id == initiativeFirstModuleNoParam.Id)
            {
                // This fires only when the changed parameter is also the passive first number and
                // the passive first group's magnitude does not exceed it. The initiative first
                // group is then set to the number plus one. For example, a number of 5 with a
                // group of 3 moves the group to 6.
                if (changedParamValue.CurrentParamBase.Id == passivityFirstModuleNoParam.Id && Math.Abs(Convert.ToInt32(passivityFirstModuleGroupParam.Value)) <= Math.Abs(Convert.ToInt32(changedParamValue.CurrentParamBase.Value)))
                {
                    var tmpModuleId = Convert.ToInt32(initiativeFirstModuleNoParam.Value);
                    initiativeFirstModuleGroupParam.SetRamValue((tmpModuleId + 1).ToString(), false);
                    return new List<ParamBase> { initiativeFirstModuleGroupParam };
                }
            }
            else if (changedParamValue.CurrentParamBase.Id == initiativeFirstModuleGroupParam.Id)
            {
                // When the first group is changed, a value whose magnitude is not above the
                // passive first number is rejected. For example, a group of 2 against a number of
                // 4 raises the CanNotLessThan error and the group is rewritten with ChangedValue.
                if ((changedParamValue.CurrentParamBase.Id == initiativeFirstModuleGroupParam.Id && Math.Abs(Convert.ToInt32(changedParamValue.CurrentParamBase.Value)) <= Math.Abs(Convert.ToInt32(passivityFirstModuleNoParam.Value)))
                    || (changedParamValue.CurrentParamBase.Id == passivityFirstModuleNoParam.Id && Math.Abs(Convert.ToInt32(passivityFirstModuleGroupParam.Value)) <= Math.Abs(Convert.ToInt32(changedParamValue.CurrentParamBase.Value))))
                {
                    var msg = string.Format(LanguagePackage.FindKey("CanNotLessThan"), initiativeFirstModuleGroupAlias, initiativeFirstModuleNoAlias);
                    base.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Error));
                    changedParamValue.CurrentParamBase.SetRamValue(changedParamValue.ChangedValue, false);
                    return new List<ParamBase> { changedParamValue.CurrentParamBase };
                }
            }

            if (changedParamValue.CurrentParamBase.Id == initiativeSecondModuleGroupParam.Id || changedParamValue.CurrentParamBase.Id == initiativeSecondModuleNoParam.Id)
            {
                // When the second group is disabled, no second-module check is made and nothing is
                // returned.
                if (!initiativeSecondModuleGroupParam.Enable)
                {
                    return null;
                }

                // Rejects a second group larger than the passive second number, or a second number
                // smaller than the passive second group. For example, a group of 8 against a
                // number of 5 is refused.
                if ((changedParamValue.CurrentParamBase.Id == initiativeSecondModuleGroupParam.Id && Convert.ToInt32(changedParamValue.CurrentParamBase.Value) > Convert.ToInt32(passivitySecondModuleNoParam.Value))
                    || (changedParamValue.CurrentParamBase.Id == initiativeSecondModuleNoParam.Id && Convert.ToInt32(passivitySecondModuleGroupParam.Value) > Convert.ToInt32(changedParamValue.CurrentParamBase.Value)))
                {
                    var msg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), initiativeSecondModuleGroupAlias, initiativeSecondModuleNoAlias);
                    base.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Error));
                    changedParamValue.CurrentParamBase.SetRamValue(changedParamValue.ChangedValue, false);
                    return new List<ParamBase>
                    {changedParamValue.CurrentParamBase};
                }
            }

            // Turning the handover loop to any non-zero value while the passive second group
            // exceeds the passive second number clamps the group down to the number. For example,
            // a group of 9 with a number of 4 becomes 4. All passivity parameters are returned
            // because a parameter other than the changed one was modified.
            if (changedParamValue.CurrentParamBase.Id == initiativeTrunkHandoverLoopParam.Id && changedParamValue.CurrentParamBase.Value != "0"
                && Convert.ToInt32(passivitySecondModuleGroupParam.Value) > Convert.ToInt32(passivitySecondModuleNoParam.Value))
            {
                var msg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), initiativeSecondModuleGroupAlias, initiativeSecondModuleNoAlias);
                base.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Error));
                passivitySecondModuleGroupParam.SetRamValue(passivitySecondModuleNoParam.Value, false);
                return passivityParamBases;
            }
            return null;
        }
    }
}
