/*
 * Keeps two pairs of linked integer parameters in order when the user edits one. The first
 * initiative parameter may not exceed the second passive one, and the second initiative parameter
 * may not fall below the first passive one. On a violation it warns through the base message
 * handler, pulls the edited value back to the passive bound and returns that passive parameter;
 * otherwise it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class LiveDialRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4232;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Parameters on each side are matched by the ParamId of the relation entries with Index 0
        /// and 1. The template must be non-null, although this method does not otherwise read it.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, Config.ComplexLink  relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null ||template== null)
                return null;
            if (args==null)
                return null;
            ParamBase initiaParamBase0 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase initiaParamBase1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // The aliases fill the warning text and come from the Chinese field only when the
            // current language is zh-CN.
            string initiaAlias0 = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiaParamBase0.AliasCn : initiaParamBase0.AliasEn;
            string initiaAlias1 = LanguagePackage.CurrentLanguageType == "zh-CN" ? initiaParamBase1.AliasCn : initiaParamBase1.AliasEn;
            ParamBase passivityParamBase0 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase passivityParamBase1 =  passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            string passivityAlais0 = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivityParamBase0.AliasCn : passivityParamBase0.AliasEn;
            string passivityAlais1 = LanguagePackage.CurrentLanguageType == "zh-CN" ? passivityParamBase1.AliasCn : passivityParamBase1.AliasEn;
            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
            // Only value-change events with a non-empty new value are checked; any other argument
            // type ends the rule with null.
            if (valueChangedArgs == null || valueChangedArgs.CurrentParamBase.Value == "")
            {
                return null;
            }
            if (valueChangedArgs.CurrentParamBase.Id == initiaParamBase0.Id)
            {
                // Both sides are parsed as Int32, so a new value of 12 against a passive value of
                // 10 warns, while 10 against 10 passes.
                if (Convert.ToInt32(valueChangedArgs.CurrentParamBase.Value) > Convert.ToInt32(passivityParamBase1.Value))
                {
                    string msg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), initiaAlias0, passivityAlais1);
                    this.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Warting));
                    // The edited parameter is pulled back to the bound, 10 in that example, and
                    // the bound parameter is reported as the affected one.
                    valueChangedArgs.CurrentParamBase.SetUIValue(passivityParamBase1.Value, false);
                    return new List<ParamBase>() { passivityParamBase1 };
                }
            }
            else if (valueChangedArgs.CurrentParamBase.Id == initiaParamBase1.Id && Convert.ToInt32(valueChangedArgs.CurrentParamBase.Value) < Convert.ToInt32(passivityParamBase0.Value))
            {
                // In the mirror case, the second initiative parameter at 3 against a passive value
                // of 5 is reset to 5, and passive parameter 0 is returned.
                string msg = string.Format(LanguagePackage.FindKey("CanNotLessThan"), initiaAlias1, passivityAlais0);
                this.OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Warting));
                valueChangedArgs.CurrentParamBase.SetUIValue(passivityParamBase0.Value, false);
                return new List<ParamBase>() { passivityParamBase0 };
            }
            // Edits to other parameters, or values within their bounds, change nothing.
            return null;
        }
    }
}
