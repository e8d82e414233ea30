/*
 * Forces the passivity parameter at index 0 to "1" whenever either initiative parameter, index 0
 * or 1, is visible and holds "0". Otherwise the passivity value is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class PTTAuthorizationRule: ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkingIp;
        }

        public override int GetLinkType()
        {
            return (int)ComplexType.PTTAuthorizationRule;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs give null; otherwise the passivity collection is returned.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || 
                !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;
            // Each parameter is matched by the ParamId at its index in the link; Find returns null
            // when no Id matches.
            var pb_init_0 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            var pb_init_1 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            var pb_pass = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);


            // The two checks are independent, so a hidden index 0 holding "0" with a visible index
            // 1 holding "0" still sets "1".
            if (pb_init_0.Visiable && pb_init_0.Value == "0")
            {
                pb_pass.Value = "1";
            }

            if (pb_init_1.Visiable && pb_init_1.Value == "0")
            {
                pb_pass.Value = "1";
            }
            return passivityParamBases;
        }
    }
}
