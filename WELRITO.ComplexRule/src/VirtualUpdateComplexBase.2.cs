/*
 * Refreshes the virtual params of passive tables after a change on the active side of a complex
 * link, choosing what to refresh from the type of the event arguments. Deletions first remove the
 * related table rows; every path then calls LinkRuleService to re-initialise virtual params. The
 * method always returns null, so no passive params are handed back.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseColony;
using CommonBase.BaseDefine;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    public class VirtualUpdateComplexBase : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return default(LinkProductType);
        }

        public override int GetLinkType()
        {
            return 6000;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, 
            BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing relation or param list, or an empty active list, ends the rule without
            // doing anything.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
            {
                return null;
            }
            // Changes whose source is VirtualUpdate are ignored. Null args pass this check and
            // reach the final else branch.
            if (args != null && UpdateSource.VirtualUpdate == args.Source)
            {
                return null;
            }
            // For any kind of deletion, related rows are removed first, so the re-initialisation
            // below works on the remaining rows.
            if (args is DeleteRowArgs || args is BatchDeleteRowArgs || args is DeleteTableArgs)
            {
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                // Distinct makes sure a block listed in several passive entries is re-initialised
                // only once.
                var blockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct();
                foreach (var id in blockIds)
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, id);
                }
            }
            else if (args is AddTableArgs)
            {
                // Adding a whole table only initialises that new table.
                var addTableArgs = args as AddTableArgs;
                var addTable = addTableArgs.AddTable;
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, addTable);
            }
            else if (args is BatchAddRowArgs)
            {
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
            }
            else if (args is UpdateVirtualArgs)
            {
                // An explicit virtual update refreshes the current table and then every passive
                // block.
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
                var blockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct();
                foreach (var id in blockIds)
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, id);
                }
            }
            else
            {
                // Any other change, including null args, re-initialises every passive block.
                var blockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct();
                foreach (var id in blockIds)
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, id);
                }
            }
            return null;
        }
    }
}
