/*
 * Keeps two measurement parameters in strict order, the first below the second, by warning and
 * resetting whichever one was edited into a clash. A call that passes the input checks but finds
 * no clash returns the passive collection as given, including a call whose args are not a value
 * change.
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
    /// 理论判断，HW没有这条规则
    /// </summary>
    public class HighestLowestofComprehensiveHuntRelationRule: ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            //测量规则
            return (int)RelationType.MeasureInfoRule;
        }

        /// <summary>
        /// A null or empty parameter set, a null relation or a null template returns null before
        /// any lookup.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //被动参数值调整为空则无影响
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
            {
                return null;
            }

            if (args is ValueChangedArgs)
            {
                var itemChanged = args as ValueChangedArgs;
                // An edit that left the value empty returns null rather than the passive
                // collection.
                if (itemChanged.CurrentParamBase.Value == "")
                {
                    return null;
                }

                // Only indexes 0 and 1 of the initiative side are read; the passive parameters are
                // never inspected, only returned.
                ParamBase a1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase a2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

                string curentLanguage = LanguagePackage.CurrentLanguageType;
                string a1_Name = curentLanguage == "zh-CN" ? a1.AliasCn : a1.AliasEn;
                string a2_Name = curentLanguage == "zh-CN" ? a2.AliasCn : a2.AliasEn;

                // Equality counts as a clash: with a1 at 5, setting a2 to 5 gives 5 >= 5, so a2 is
                // set to the args' ChangedValue and returned alone.
                if (itemChanged.CurrentParamBase.Id == a2.Id && Convert.ToInt32(a1.Value) >= Convert.ToInt32(itemChanged.CurrentParamBase.Value))
                {
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotLessThan"), a2_Name, a1_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    itemChanged.CurrentParamBase.SetRamValue(itemChanged.ChangedValue, false);
                    return new List<ParamBase>() { itemChanged.CurrentParamBase };
                }
                else if (itemChanged.CurrentParamBase.Id == a1.Id && Convert.ToInt32(itemChanged.CurrentParamBase.Value) >= Convert.ToInt32(a2.Value))
                {
                    // The mirror case: setting a1 to 8 while a2 is 8 warns that a1 cannot exceed
                    // a2 and resets a1.
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), a1_Name, a2_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    itemChanged.CurrentParamBase.SetRamValue(itemChanged.ChangedValue, false);
                    return new List<ParamBase>() { itemChanged.CurrentParamBase };
                }
            }

            return passivityParamBases;

        }
    }
}
