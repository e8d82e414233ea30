/*
 * Links a group setting option list to another parameter for the GDRRU product. The passive
 * parameter may pick option 1 only while the initiative parameter holds "1", and under rule
 * pattern 1 it is reset to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using System.Windows.Controls;
using System.Collections;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class GroupSettingRule : WELRITO.ComplexRule.ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.G2OMC_LINKRULE_GROUPSETTING;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GDRRU;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // Pattern 1 marks a change where both the relation and the change arguments are
            // present; otherwise the pattern is 0, which lets AppliedPassivityParamRule keep the
            // passive value.
            base.RulePattern = 0;
            if (relation == null || e == null)
            {
                return;
            }
            base.RulePattern = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // Both parameters are looked up through the relation's Index 0 entries. Those entries
            // and matching parameters must exist, since the results are used without null checks.
            ParamBase initiativeParamBase = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase passivityParamBase = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            // Option 0 is always offered; option 1 is added only when the initiative value is
            // exactly "1".
            var rangeDic = new Dictionary<string, string>();
            rangeDic.Add("0", LanguagePackage.FindKey("GroupSettingType1"));

            if (initiativeParamBase.Value == "1")
            {
                rangeDic.Add("1", LanguagePackage.FindKey("GroupSettingType2"));
            }

            passivityParamBase.SetRange(rangeDic, true);
            // A value outside the new list falls back to 0. For example, with only option 0 left,
            // a value of "1" gives 1 >= 1 and is reset. The value must parse as an integer.
            if (int.Parse(passivityParamBase.Value) >= rangeDic.Count)
            {
                passivityParamBase.Value = "0";
            }
            if (RulePattern == 0)
            {
                return passivityParamBases;
            }
            // Under pattern 1 the value is forced to 0, whatever it was.
            passivityParamBase.Value = "0";

            return passivityParamBases;
        }
    }
}
