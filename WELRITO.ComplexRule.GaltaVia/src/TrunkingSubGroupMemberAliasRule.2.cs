/*
 * Keeps virtual alias parameters on linked tables in step with table changes instead of passing
 * values across. AppliedPassivityParamRule branches on the kind of argument: deletions remove
 * related rows, an added table gets its virtual parameters set up, and any other change rebuilds
 * virtual parameters in each passive block. It returns null on every path, so callers receive no
 * passed-on parameters.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 常规表本地捆绑用户组/子组成员别名
    /// </summary>
    public class TrunkingSubGroupMemberAliasRule : VirtualUpdateComplexBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.TrunkingSubGroupMemberAlias;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Limit;
        }

        /// <summary>
        /// 被动参数传递
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing relation or parameter collection, or an empty initiative set, stops before
            // any service call.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
            {
                return null;
            }
            // Single and batch row deletions both go through the same related-row removal.
            if ((args is DeleteRowArgs) || (args is BatchDeleteRowArgs))
            {
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
            }
            else if (args is AddTableArgs)
            {
                // Only the newly added table is initialised, not the whole block.
                var addArgs = args as AddTableArgs;
                TableParam table = addArgs.AddTable;
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, table);
            }
            else
            {
                // Distinct makes each passive block rebuild once, even when several passive
                // parameters share it.
                var blockIdRalations = relation.PassivityParamCollection.Select(x => x.BlockId).Distinct();

                foreach (int item in blockIdRalations)
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, item);
                }
            }
            return null;
        }

    }
}
