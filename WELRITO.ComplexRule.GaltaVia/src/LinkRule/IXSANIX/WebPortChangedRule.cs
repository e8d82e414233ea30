/*
 * Rejects a changed value that equals the value of another live param in the same group of three.
 * Initiative entries 0–2 form one group and entries 3–5 form another. The relation index of the
 * param that raised the ValueChangedArgs picks the group and which param is checked against the
 * other two. On a clash, a localized information message is raised and the param's value is set to
 * the args' ChangedValue. That param is then returned as the only affected one; without a clash
 * the returned list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Utility;
using DotNet.Language;
using WELRITO.ComplexRule.LinkRule.IXSANIX;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class WebPortChangedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2053;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null, so no params are reported as affected.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // A null entry would break the Id lookups below.
            if (args == null || initiativeParamBases.Contains(null))
            {
                return null;
            }

            // Only value-change events carry the changed param and ChangedValue, so any other
            // event source is ignored.
            var valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }

            // Each ParamN is the initiative param whose Id matches the relation entry with Index
            // N.
            ParamBase Param0 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase Param1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase Param2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase Param3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            ParamBase Param4 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            ParamBase Param5 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            ICollection<ParamBase> affectParamBases = new List<ParamBase>();
            // This is the relation index of the param whose change raised the event. An index
            // outside 0–5 matches no case and yields an empty list.
            switch (relation.InitiativeParamCollection.FirstOrDefault(u => u.ParamId == valueArgs.CurrentParamBase.Id).Index)
            {
                case 0:
                    CheckValue(Param0,Param1,Param2,valueArgs, affectParamBases);
                    break;
                case 1:
                    CheckValue(Param1,Param0,Param2,valueArgs, affectParamBases);
                    break;
                case 2:
                    CheckValue(Param2,Param1,Param0,valueArgs, affectParamBases);
                    break;
                case 3:
                    CheckValue(Param3,Param4,Param5,valueArgs, affectParamBases);
                    break;
                case 4:
                    CheckValue(Param4,Param3,Param5,valueArgs, affectParamBases);
                    break;
                case 5:
                    CheckValue(Param5,Param4,Param3,valueArgs, affectParamBases);
                    break;
            }
            
            return affectParamBases;
        }

        /// <summary>
        /// p1 is the changed param and p2 and p3 are its two peers. A peer marked deleted never
        /// counts as a clash. For example, Param0 "8080" with a live Param1 "8080" raises the
        /// message, sets Param0 to ChangedValue and adds Param0 to the list.
        /// </summary>
        private void CheckValue(ParamBase p1, ParamBase p2, ParamBase p3,ValueChangedArgs valueArgs, ICollection<ParamBase> affectParamBases)
        {
            if ((p1.Value == p2.Value && !p2.IsDeleted)
                || (p1.Value == p3.Value && !p3.IsDeleted))
            {
                var tmpArgs = new MessageEventArgs(LanguagePackage.FindKey("WebPortErrorMessage"), MessageTypeEnum.Information);
                this.OnMessageHandler(tmpArgs);
                p1.Value = valueArgs.ChangedValue;
                affectParamBases.Add(p1);
            }
        }
    }
}
