/*
 * For MPT1343 with link type 8000, takes the initiative parameter at relation index 0 and copies
 * its value into the static MPT1343Dial.IgnoreScheme, which other code can then read. Every path
 * returns null, so no passivity params are reported as changed.
 */
using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    ///     MPT1343获取忽略方案值
    /// </summary>
    public class GetMPTIgnoreSchemeValue : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 8000;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // A missing match leaves the stored scheme as it was.
            ParamBase ignoreScheme = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            if (ignoreScheme == null)
            {
                return null;
            }
            // Each run overwrites the static value, so the most recent run decides it.
            MPT1343Dial.IgnoreScheme = ignoreScheme.Value;
            return null;
        }
    }
}
