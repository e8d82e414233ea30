/*
 * Registers a trunk-link rule for link type 3011 whose parameter rule makes no changes.
 * CalculateRulePattern stores the latest value-changed arguments in a field.
 * AppliedPassivityParamRule returns null on every path and leaves all parameters as they are.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class TrunkRadioIDRule : ComlpexRuleBase
    {
         /// <summary>
         /// Holds the args from the most recent CalculateRulePattern call and is replaced on each
         /// call.
         /// </summary>
         private ValueChangedArgs _args;

         public override LinkProductType GetProdcutType()
         {
             return LinkProductType.TrunkLink;
         }
        public override int GetLinkType()
         {
             return 3011;
         }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            _args = e;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            return null;
        }
    }
}
