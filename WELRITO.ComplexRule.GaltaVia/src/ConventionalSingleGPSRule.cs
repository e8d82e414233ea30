/*
 * Enables or disables a chain of two passive params for a G1103 GPS link. The first passive param
 * follows the first initiative value, and the last follows the first passive param's value, with
 * "0" disabling in each case.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;

namespace WELRITO.ComplexRule
{
    public class ConventionalSingleGPSRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase Members

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G1103;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.ConventionalSingleGPSRule;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,
            Data.BusinessData.TemplateBase template = null)
        {
            // args and template are not checked because this rule never reads them.
            if (initiativeParamBases == null || passivityParamBases == null
                || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

            var initiativeParam = initiativeParamBases.FirstOrDefault();
            var pAStart = passivityParamBases.FirstOrDefault();
            // With a single passive param, pAStart and pAEnd are the same object, so the second
            // assignment below decides its Enable.
            var pAEnd = passivityParamBases.LastOrDefault();
            //值为1时才需要参与影响
            if (initiativeParam.Value == "0")
            {
                pAStart.Enable = false;
            }
            else
            {
                pAStart.Enable = true;
            }
            // This reads the value, not the Enable just set, so a disabled start still enables the
            // end unless its value is "0".
            if(pAStart.Value == "0")
            {
                pAEnd.Enable = false;
            }
            else
            {
                pAEnd.Enable = true;
            }
            return passivityParamBases;
        }

        #endregion
    }
}
