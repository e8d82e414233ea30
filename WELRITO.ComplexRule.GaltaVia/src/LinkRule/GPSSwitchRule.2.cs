/*
 * Enables every passive parameter when the initiative parameter at relation Index 0 holds "1" and
 * disables them all for any other value. Null entries in the passive list are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule
{
    public class GPSSwitchRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
           ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            // Empty or null inputs, and a missing template, return null without touching any
            // passive parameter.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }
            // The initiative parameter is located through the relation entry at Index 0.
            var initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            // Only the exact string "1" enables; values such as "2" or an empty string disable.
            if (initiativeParam.Value == "1")
            {
                passivityParamBases.ToList().ForEach(x =>
                {
                    if (x != null)
                    {
                        x.Enable = true;
                    }
                });
            }
            else
            {
                passivityParamBases.ToList().ForEach(x =>
                {
                    if (x != null)
                    {
                        x.Enable = false;
                    }
                });
            }

            return passivityParamBases;
        }

    }
}
