/*
 * Copies a value one way between two linked parameters. The initiative parameter at index 0 of the
 * relation has its Value written onto the passive parameter at index 0. Missing inputs or a null
 * template yield null. Otherwise the whole passive collection is returned, whether or not a copy
 * happened.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class LanguageSynchronizationRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 1002;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GRBSL2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }
            // Each side resolves its index-0 link entry to a ParamId and then finds the parameter
            // with that Id. If either side has no match, the copy is skipped silently.
            var initiativeParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);
            var PassivityParamBase = passivityParamBases.FirstOrDefault(u => u.Id == (relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0)).ParamId);

            if (initiativeParamBase != null && PassivityParamBase != null)
            {
                PassivityParamBase.Value = initiativeParamBase.Value;
            }
            return passivityParamBases;
        }
    }
}
