/*
 * Ties a trunk-link passive parameter (link type 3031) to the first initiative value. A value of
 * "0" makes the first passive parameter editable, and any other value forces it to "1" and locks
 * it. The passive collection is returned after the in-place change, or null is returned when an
 * input is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class VoiceBufferRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkLink;
        }

        public override int GetLinkType()
        {
            return 3031;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, 
            ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            var initiativeParamBase = initiativeParamBases.FirstOrDefault();
            var passivityParamBase = passivityParamBases.FirstOrDefault();

            if (initiativeParamBase.Value == "0")
            {
                passivityParamBase.Enable = true;
            }
            else
            {
                // The value is set before the field is disabled, so the locked field holds "1"
                // rather than whatever it held before.
                passivityParamBase.Value = "1";
                passivityParamBase.Enable = false;
            }
            return passivityParamBases;
        }
    }
}
