/*
 * Implements a G2 link rule that enables or disables one dependent parameter based on one
 * controlling parameter. It takes the first item of each collection and does not match Ids against
 * the link's entries.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;


namespace WELRITO.ComplexRule
{
    public class OverTheAirEncryptRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        public override int GetLinkType()
        {
            return (int)G2ComplexLinkType.OVERTHEAIRENCRYPT;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            var initiative = initiativeParamBases.FirstOrDefault();//控制内容
            var passivity = passivityParamBases.FirstOrDefault();//水波密钥
            // Only the exact string "0" disables the dependent parameter; any other value,
            // including null, enables it.
            if (initiative.Value == "0")
            {
                passivity.Enable = false;
            }
            else
            {
                passivity.Enable = true;
            }

            // The whole passive collection is returned after the change.
            return passivityParamBases;
        }
    }
}
