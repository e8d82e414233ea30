/*
 * Enables or disables one parameter of a GDRRU link depending on two other parameters. The update
 * source is not checked, so this runs for every change that reaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using CommonBase.BaseDefine;
using G2CPS.DBService;
using WELRITO.Controls;
using Config=WELRITO.Config;

namespace WELRITO.ComplexRule
{
    public class MinDetectionInterval : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.G2OMC_LINKRULE_MINDETECTIONINTERVAL;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GDRRU;
        }


        /// <summary>
        /// 主动关联影响被动参数
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动影响的参数</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // The two initiative parameters come from the relation's Index 0 and Index 1 entries,
            // and the passive one from its Index 0 entry. Those entries and matching parameters
            // must exist, because the results are used unchecked.
            ParamBase initiativeParamBase1 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase initiativeParamBase2 = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            ParamBase passivityParamBase = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            // The passive parameter is enabled when at least one initiative value is exactly "1",
            // and disabled for any other pair, including "0" with "0".
            if (initiativeParamBase1.Value == "1" || initiativeParamBase2.Value == "1")
            {
                passivityParamBase.Enable = true;
            }
            else
            {
                passivityParamBase.Enable = false;
            }
            // The same collection is returned, with only the Enable flag of one member changed.
            return passivityParamBases;
        }

    }

}
