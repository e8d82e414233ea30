/*
 * Keeps the virtual parameters of trunking subgroup member alias tables in step with data changes
 * by overriding AppliedPassivityParamRule. Depending on the argument type, it deletes related
 * rows, initialises the virtual parameters of an added table, or reinitialises them for every
 * block in the relation. Null is returned on every path.
 */
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using System.Linq;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 电话信息-子群组成员别名-集群
    /// </summary>
    public class TrunkingSubGroupMemberAliasRule : VirtualUpdateComplexBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkType.TrunkingSGIDListMemberAlias;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing relation or parameter collection, or an empty initiative collection, ends
            // the call before LinkRuleService is used.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
                return null;

            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
            }
            else if (args is AddTableArgs)
            {
                var deleteTable = (args as AddTableArgs).AddTable;
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, deleteTable);
            }
            else
            {
                //找到关联笔关系中的配置块
                var relateBlocks = relation.PassivityParamCollection.Select(x => x.BlockId).Distinct();
                foreach (var blockId in relateBlocks)
                {
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, blockId);
                }
            }
            return null;
        }
    }
}
