/*
 * Limits a passive group-type parameter to the options its initiative parameter allows and resets
 * it when needed. CalculateRulePattern must run first: it records whether a change event is
 * present, and the apply method then uses that to decide whether to force the first option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    public class GroupSettingRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4016;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // RulePattern is 1 only when both a relation and a change event are given. Otherwise
            // it is 0, and the apply method keeps a still-valid value.
            RulePattern = 0;
            if (relation!=null && e!=null)
            {
                RulePattern = 1;
            }  
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any()==false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // Both parameters are found through the relation entries with Index 0. The relation
            // must have such entries, since Find returning null would throw on ParamId.
            ParamBase initiativeParamBase = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase passivityParamBase = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);
            Dictionary<string, string> dor = new Dictionary<string, string>();
            

             dor.Add("0", LanguagePackage.FindKey("GroupSettingType1") );

            // The second option is offered only when the initiative value is exactly "1".
            // Otherwise the list holds the single key "0".
            if (initiativeParamBase.Value == "1")
            {              
                 dor.Add("1", LanguagePackage.FindKey("GroupSettingType2"));
            }
            passivityParamBase.SetRange(dor, true);
            // A value beyond the new list falls back to "0". For example, value "1" with
            // initiative "0" gives a count of 1, and since 1 >= 1 it resets. Int32.Parse throws on
            // a non-integer value.
            if (Int32.Parse(passivityParamBase.Value) >= dor.Count)
            {
                passivityParamBase.Value = "0";
            }

            if (RulePattern == 0)
            {
                return passivityParamBases;   // 插槽初始化或者类型改变
            } else
            {
                passivityParamBase.Value = "0";   // 组类型下拉框选项修改，项设置为“通用组”，
                return passivityParamBases;
            }          
          
        }
        
    }    
}
