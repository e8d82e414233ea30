/*
 * Keeps a trunk-link passive value at a floor of 0.5 once the controlling parameter is switched to
 * 0 (link type 3033). The rule acts only on a value-changed event for the initiative parameter at
 * index 0 whose new value is "0". In every other case it returns null and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class BackgroundHuntIntervalStepRule : ComlpexRuleBase
    {

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkLink;
        }

        public override int GetLinkType()
        {
            return 3033;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, 
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (!(args is CommonBase.BaseDefine.ValueChangedArgs))
            {
                return null;
            }
            var ax = args as CommonBase.BaseDefine.ValueChangedArgs;
            // Only an edit of the index-0 initiative parameter triggers the rule, so edits to
            // other parameters in the relation are ignored.
            if (ax.CurrentParamBase.Id != relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId)
            {
                return null;
            }
            if (ax.CurrentParamBase.Value != "0")
            {
                return null;
            }
            var passivity = passivityParamBases.FirstOrDefault();
            // The first passive value is parsed as a float and raised to the floor. "0.2" becomes
            // "0.5", while "0.5" or "3" stay as they are.
            if (float.Parse(passivity.Value) < 0.5)
            {
                passivity.Value = "0.5";
            }

            return initiativeParamBases;
        }
    }
}
