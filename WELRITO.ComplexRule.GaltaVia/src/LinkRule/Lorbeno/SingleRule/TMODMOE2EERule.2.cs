/*
 * Keeps two TETRA initiative parameters, relation indexes 0 and 1, equal by copying whichever one
 * the user edited into the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    class TMODMOE2EERule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4242;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) || (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            // Only value-change events do anything; a null args or any other source returns null
            // before any lookup.
            if (!(args is ValueChangedArgs))
                return null;

            var paramBase1 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            var paramBase2 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);

            var curArg = args as ValueChangedArgs;

            // If the edited parameter is neither of the two, both are left alone. The initiative
            // collection is returned rather than the passive one, since that is where the change
            // was made.
            if(curArg.CurrentParamBase.Id == paramBase1.Id)
                paramBase2.Value = paramBase1.Value;
            else if (curArg.CurrentParamBase.Id == paramBase2.Id)
                paramBase1.Value = paramBase2.Value;

            return initiativeParamBases;
        }
    }
}
