/*
 * Copies the value of the initiative parameter that the link maps at index 0 into the shared
 * MPT1343Dial.IgnoreScheme setting, for link type 8000 on MPT products. Every path returns null,
 * so that assignment is the method's only effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.ComplexRule.Ascertain;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class GetMPTIgnoreSchemeValue : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 8000;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,
            TemplateBase template = null)
        {
            // An empty passivity side, either as data or as link configuration, also means nothing
            // is done, even though only initiative data is read below.
            if (initiativeParamBases == null || 
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            ParamBase ignoreScheme = initiativeParamBases.FirstOrDefault(
                u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(
                    x => x.Index == 0).ParamId);

            if (ignoreScheme == null)
            {
                return null;
            }
            // This is a type-level assignment, so the most recent rule run decides the value for
            // every later reader.
            MPT1343Dial.IgnoreScheme = ignoreScheme.Value;

            return null;
        }
    }
}
