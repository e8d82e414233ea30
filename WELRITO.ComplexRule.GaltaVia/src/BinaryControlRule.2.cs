/*
 * Marks one passive parameter to be shown as a binary control, and only when the rule runs with no
 * event arguments. The parameter is found by taking the active-side configuration entry at index 0
 * from the relation and matching its ParamId against the passive parameters. If any input is
 * missing or a lookup fails, the method returns null instead of the collection.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class BinaryControlRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4010;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null)
            {
                return null;
            }
            if (passivityParamBases == null)
            {
                return null;
            }
            if (relation == null)
            {
                return null;
            }
            if (!initiativeParamBases.Any())
            {
                return null;
            }
            if (!passivityParamBases.Any())
            {
                return null;
            }

            // The rule acts only when args is null; any supplied event arguments, whatever their
            // source, end it here with null.
            if (args != null)
            {
                return null;
            }

            var initiativeParam = relation.InitiativeParamCollection
                .Where(x => x.Index == 0)
                .FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            // The passive parameter is matched by the id configured on the active side, not by a
            // passive-side entry, so both sides must share that ParamId.
            var passivityParam = passivityParamBases
                .Where(x => x.Id == initiativeParam.ParamId)
                .FirstOrDefault();
            if (passivityParam == null)
            {
                return null;
            }
            passivityParam.SetUiType(ParamUiType.BinaryControl);
            return passivityParamBases;
        }
    }
}
