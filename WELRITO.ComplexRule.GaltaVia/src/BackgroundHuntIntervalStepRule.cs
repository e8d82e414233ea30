/*
 * When the first initiative parameter (Index 0) is changed to "0", the first passive parameter is
 * raised to at least 0.5. This is rule type 3033 for Frame products, and it reacts only to a value
 * change of that exact parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class BackgroundHuntIntervalStepRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Frame;
        }
        public override int GetLinkType()
        {
            return 3033;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template=null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Null args and every other event kind are ignored, because only a value change
            // carries the parameter that was edited.
            if (!(args is ValueChangedArgs))
            {
                return null;
            }
           ValueChangedArgs argss = args as ValueChangedArgs;
           if (argss.CurrentParamBase.Id != relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId)
            {
                return null;
            }
            if (argss.CurrentParamBase.Value!="0")
            {
                return null;
            }
            var firstParam = passivityParamBases.FirstOrDefault();
            // The value is compared as a number after float.Parse. "0.25" becomes "0.5", while
            // "0.5" or "2" stay as they are. A non-numeric value makes float.Parse throw
            // FormatException.
            if (float.Parse(firstParam.Value )< (float )0.5 )
            {
                firstParam.Value = "0.5";
            }
            return initiativeParamBases;
        }
    }
}
