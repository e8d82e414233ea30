/*
 * Enables the first passivity parameter only when the first initiative parameter is "2" and the
 * last is anything but "0", and disables it otherwise. The whole passivity collection is returned.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;

namespace WELRITO.ComplexRule
{
    public class HornAndLightAlertRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }


        public override int GetLinkType()
        {
            return 3030;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

            // With a single initiative parameter, first and last are the same object, so "2" alone
            // satisfies both tests. For example, "2" with "1" enables, while "2" with "0" or "1"
            // with "1" disables.
            var currentParamBase = initiativeParamBases.FirstOrDefault();
            var NecParamBase = initiativeParamBases.LastOrDefault();
            var passivityParamBase = passivityParamBases.FirstOrDefault();

            if (currentParamBase.Value == "2" && NecParamBase.Value != "0")
            {
                passivityParamBase.Enable = true;
            }
            else {
                passivityParamBase.Enable = false;

            }
            
            return passivityParamBases;
        }
    }
}
