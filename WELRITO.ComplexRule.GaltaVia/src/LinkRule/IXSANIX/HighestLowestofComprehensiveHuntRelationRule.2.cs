/*
 * Keeps a lowest value strictly below a highest value when either one is edited. On a
 * ValueChangedArgs, it finds both parameters among the initiative parameters by relation index 0
 * (lowest) and 1 (highest). If the edit breaks the order, it raises a localized message, sets the
 * edited parameter's RAM value to e.ChangedValue and returns only that parameter. Every other
 * accepted call returns the passivity parameters unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class HighestLowestofComprehensiveHuntRelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.HDC1200_2014;
        }

        public override int GetLinkType()
        {
            return 2077;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null ||
                !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            if (args is ValueChangedArgs)
            {
                ValueChangedArgs e = args as ValueChangedArgs;
                // An empty value is skipped before the comparisons below, where Convert.ToInt32
                // would throw FormatException on it.
                if (e.CurrentParamBase.Value == "")
                {
                    return null;
                }
                ParamBase lowestIpPb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                ParamBase highestIpPb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

                // Message labels use the Chinese alias when the language is zh-CN and the English
                // alias otherwise.
                string lowestAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? lowestIpPb.AliasCn : lowestIpPb.AliasEn;
                string highestAlias = LanguagePackage.CurrentLanguageType == "zh-CN" ? highestIpPb.AliasCn : highestIpPb.AliasEn;
                // Equal values are rejected too: with lowest 5, setting highest to 5 gives 5 >= 5
                // and raises the message.
                if (e.CurrentParamBase.Id == highestIpPb.Id && Convert.ToInt32(lowestIpPb.Value) >= Convert.ToInt32(e.CurrentParamBase.Value))
                {
                    string message = string.Format(LanguagePackage.FindKey("CanNotLessThan"), highestAlias, lowestAlias);
                    OnMessageHandler(new MessageEventArgs(message));
                    e.CurrentParamBase.SetRamValue(e.ChangedValue, false);
                    return new List<ParamBase>() { e.CurrentParamBase };
                }
                else if (e.CurrentParamBase.Id == lowestIpPb.Id && Convert.ToInt32(e.CurrentParamBase.Value) >= Convert.ToInt32(highestIpPb.Value))
                {
                    // The mirror case: with highest 10, setting lowest to 10 or more is refused.
                    string message = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), lowestAlias, highestAlias);
                    OnMessageHandler(new MessageEventArgs(message));
                    e.CurrentParamBase.SetRamValue(e.ChangedValue, false);
                    return new List<ParamBase>() { e.CurrentParamBase };
                }
            }

            return passivityParamBases;
        }
    }
}
