/*
 * Keeps two initiative parameters in step with the template, but only on a call made without event
 * arguments. The index 0 parameter takes template.ModelNumber. The index 1 parameter takes
 * template.Product when that is non-empty and differs from the model number. The passive
 * parameters are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    public class ModelNameRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9027;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }


        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                    || !initiativeParamBases.Any()
                    || relation == null
                    || template == null)
            {
                return null;
            }

            // Any call that carries event arguments stops here and returns null.
            if (args != null)
            {
                return null;
            }

            var modelNumberConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var modelNameConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            if (modelNumberConfig == null || modelNameConfig == null)
            {
                return null;
            }

            var modelNumberInitiativeParam = initiativeParamBases.FirstOrDefault(p => p.Id == modelNumberConfig.ParamId);
            // The write is skipped when the value already equals the template's model number.
            if (!modelNumberInitiativeParam.Value.Equals(template.ModelNumber))
            {
                modelNumberInitiativeParam.SetRamValue(template.ModelNumber);
            }

            // When Product is empty or equals ModelNumber, the name parameter keeps its current
            // value.
            if (!String.IsNullOrEmpty(template.Product) && !template.Product.Equals(template.ModelNumber))
            {
                var modelNameInitiativeParam = initiativeParamBases.FirstOrDefault(p => p.Id == modelNameConfig.ParamId);
                modelNameInitiativeParam.SetRamValue(template.Product);
            }


            // Only initiative parameters are modified here, and the passive collection goes back
            // as received.
            return passivityParamBases;
        }
    }
}
