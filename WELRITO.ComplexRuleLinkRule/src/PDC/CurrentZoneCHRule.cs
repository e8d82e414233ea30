/*
 * A rule exported as IComplexRule for link type 9025 acts only on the initial pass, when args is
 * null, and then writes "1" to the passivity params at relation index 0 and 1 and returns them.
 * Any event args, or any null input, makes it return null without changes.
 */
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using System.ComponentModel.Composition;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    /// <summary>
    /// Sets the current zone and channel to 1 on the initial pass.
    /// </summary>
    [Export(typeof(IComplexRule))]
    class CurrentZoneCHRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9025;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pdc;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                         ICollection<ParamBase> passivityParamBases,
                                                                         ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //此 rule 只会按无参数的方式调用一次
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null || args != null)
            {
                return null;
            }

            // Relation index 0 takes the zone value and index 1 the channel value.
            var CurrnetZonePb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            var CurrnetChPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);
            CurrnetZonePb.Value = "1";  //zone=1
            CurrnetChPb.Value = "1";   //ch=1

            // Returning the collection reports both params as changed.
            return passivityParamBases;
        }
    }
}
