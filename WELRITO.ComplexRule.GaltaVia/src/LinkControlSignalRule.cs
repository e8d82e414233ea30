/*
 * Forces two passivity parameters to "1" when the source parameter is "0", picking each by its
 * Index in the link: initiative Index 0 is the source, and passivity Index 0 and 1 are the two
 * targets. Each target is set only while it is visible, and nothing is reset when the source is
 * not "0". The whole passivity collection is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class LinkControlSignalRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3014;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template=null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())  return null;

            // Parameters are matched by Id against the link's ParamId for each Index, so their
            // order within the incoming collections does not matter.
            var sourceCall = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            var targetCall = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            var upLink = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId);


            if (targetCall.Visiable && sourceCall.Value == "0")
            {
                targetCall.Value = "1";
            }

            if (upLink.Visiable && sourceCall.Value == "0") {
                upLink.Value = "1";
            }

            return passivityParamBases;
        }
    }
}
