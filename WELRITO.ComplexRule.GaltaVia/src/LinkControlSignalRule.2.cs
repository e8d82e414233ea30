/*
 * Implements a G2 link rule in which one controlling parameter drives two dependent parameters.
 * When the controlling value is the string "0", each visible dependent parameter is set to "1";
 * otherwise nothing changes. Parameters are matched by Id to the link's entries: Index 0 on the
 * controlling side, and Index 0 and 1 on the passive side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class LinkControlSignalRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)G2ComplexLinkType.LINKCONTROLSIGNALPARAMBASES;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty collection on either side, or a null relation, returns null instead
            // of a collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            var initiative = initiativeParamBases.ToList().Find(x =>
            {
                return x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId;
            });
            var passivity = passivityParamBases.ToList().Find(x =>
            {
                return x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId;
            });
            var passivity1 = passivityParamBases.ToList().Find(x =>
            {
                return x.Id == relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId;
            });
            
            // The two checks are independent. With a controlling value of "0", a hidden Index 0
            // parameter is left as it is, while a visible Index 1 parameter still becomes "1".
            if (passivity.Visiable && initiative.Value == "0")
            {
                passivity.Value=   "1" ;
            }
           
            if (passivity1.Visiable && initiative.Value == "0")
            {
                passivity1.Value = "1";
            }
                      
            // The whole passive collection is returned, including any parameters left unchanged.
            return passivityParamBases;
        }
    }
}
