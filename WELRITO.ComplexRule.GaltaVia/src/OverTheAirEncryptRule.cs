/*
 * Disables the first passivity parameter when the first initiative parameter's Value is "0" and
 * enables it for any other Value, then returns the whole passivity collection.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class OverTheAirEncryptRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }


        public override int GetLinkType()
        {
            return 3017;
        }

        

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, 
            ComplexLink relation, BaseSourceArgs args, 
            TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

           var initiativeParamBase = initiativeParamBases.FirstOrDefault();
           var passivityParamBase =passivityParamBases.FirstOrDefault();

           // Only an exact "0" disables; empty text, null or "00" all enable. Parameters after the
           // first in either collection are ignored.
           if (initiativeParamBase.Value == "0")
           {
               passivityParamBase.Enable = false;
           }
           else {
               passivityParamBase.Enable = true;
           }

           return passivityParamBases;
       }
    }
}
