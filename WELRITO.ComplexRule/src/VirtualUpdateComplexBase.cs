/*
 * Refreshes the virtual parameters of a complex link's passive side after an update, choosing what
 * to rebuild by the kind of update arguments. Deletions first remove related rows through
 * LinkRuleService and then rebuild every distinct passive block. Table additions and batch row
 * additions rebuild only the table carried in the arguments. Any other arguments rebuild all
 * passive blocks. Every path returns null, so the caller never receives a parameter collection.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using CommonBase.BaseDefine;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Rule reported as product type Code with link type 6000; its passive handling regenerates
    /// virtual parameters instead of producing values.
    /// </summary>
    public class VirtualUpdateComplexBase : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Code;
        }
        public override int GetLinkType()
        {
            return 6000;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Nothing is touched when the link or either collection is missing, or when there are
            // no initiative parameters; an empty passive collection still goes on.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
            {
                return null;
            }
            // This early return happens before the type checks below; row deletion arguments
            // are still handled by the delete branch.
            if (args != null && args.Source == UpdateSource.DeleteRow && !(args is DeleteRowArgs || args is BatchDeleteRowArgs || args is DeleteTableArgs))
            {
                return null;
            }
            if (args is DeleteRowArgs || args is BatchDeleteRowArgs || args is DeleteTableArgs)
            {
                // Related rows are deleted first, so the virtual parameters rebuilt below reflect
                // only the remaining rows.
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                // Distinct stops a block listed by several passive entries from being rebuilt
                // twice; block ids 3, 3, 5 rebuild only blocks 3 and 5.
                foreach (int blockId in relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct())
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, blockId);
                }
            }
            else if (args is AddTableArgs)
            {
                // The new table is the only one rebuilt; existing passive blocks are left as they
                // are.
                TableParam addTable = (args as AddTableArgs).AddTable;
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, addTable);
            }
             else if (args is BatchAddRowArgs)
            {
                // Batch row additions rebuild only the batch's current table.
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
            }
            else if (args is UpdateVirtualArgs)
            {
                // The given table is refreshed first, then every distinct passive block.
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
                foreach (int blockId in relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct())
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, blockId);
                }
            }
            else
            {
                // Fallback for null arguments and for any argument type not matched above.
                foreach (int blockId in relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct())
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, blockId);
                }
            }


            // Always null; all updates are made in place through the service.
            return null;
        }
    }
}
