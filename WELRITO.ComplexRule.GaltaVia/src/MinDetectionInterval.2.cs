/*
 * Enables or disables one passive parameter according to two initiative parameters, as the complex
 * link rule for link type 4017 on product E_Y500T. AppliedPassivityParamRule sets that parameter's
 * Enable flag and returns the passive collection; null or empty inputs return null without
 * changes.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
namespace WELRITO.ComplexRule
{
    public class MinDetectionInterval : ComlpexRuleBase
    {
        #region overwrite
        public override int GetLinkType()
        {
            int num = 4017;
            return num;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.E_Y500T;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // Parameters are matched by the Id the link lists for each slot index: initiative
            // slots 0 and 1 decide, and passive slot 0 is toggled.
            var methodA = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            var methodB = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);
            var methodC = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            // Either input holding the string "1" enables the target; any other pair of values
            // disables it.
            if (methodA.Value == "1" || methodB.Value == "1")
            {
                methodC.Enable = true;
            }
            else
            {
                methodC.Enable = false;
            }
            return passivityParamBases;
        }
        #endregion

    }
}
