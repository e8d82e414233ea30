/*
 * Restricts a linked selection to group contact values that are used neither by the background
 * group block nor by any row of the table being edited. FilterSource builds a pool from passive
 * block Index 0. It removes the background block's values and every value of the home parameter in
 * args.CurrentTable, then restores the current row's own value. Raw Values are compared, and
 * source items are kept when their Index is in the pool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Exported through MEF as a LinkRuleBase, with LinkTypeValue metadata 7015, the same number
    /// GetLinkType returns.
    /// </summary>
    [Export(typeof(LinkRuleBase))]
    [ExportMetadata("LinkTypeValue", 7015)]
    public class QueryTrunkingHomeGroupMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 联动唯一标识，对应联动表的LinkTypeValue字段
        /// </summary>
        /// <returns></returns>
        public override Int32 GetLinkType()
        {
            return 7015;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2_Trunking;
        }

        /// <summary>
        /// 向子类TableSource输出要过滤的数据源，子类进行处理后返回
        /// 这是一个可选实现，如果返回null, 则直接使用原始数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            // Every early exit returns this empty list, never null.
            List<CanUseItem> newSource = new List<CanUseItem>();
            if(template == null || relation == null || args == null || source == null) return newSource;

            // The first initiative parameter is the home group parameter, read from the current
            // table's rows and the current row. Passive Index 0 is the pool, and Index 1 is the
            // background group block.
            var homeBlockConfig = relation.InitiativeParamCollection.FirstOrDefault();
            var groupContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var bgGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

            // All three slots are required; otherwise no candidates are offered.
            if(homeBlockConfig == null || bgGroupConfig == null || groupContactConfig == null)
            {
                return newSource;
            }
            
            #region Data

            var accessBlockData = BlockDataFactory.Instance.FindBlockData(groupContactConfig.BlockId, template);
            if(accessBlockData == null)
            {
                return newSource;
            }
            var groupContacIds = new SortedSet<string>(accessBlockData.Table.RowParams.Select(x => x.GetParamByParamId(groupContactConfig.ParamId).Value));

            SortedSet<string> bgGroupIds = null;
            // If the background block is not found, bgGroupIds stays null and excludes nothing.
            var cBlockData = BlockDataFactory.Instance.FindBlockData(bgGroupConfig.BlockId, template);
            if(cBlockData != null)
            {
                bgGroupIds = new SortedSet<string>(cBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupConfig.ParamId).Value));
            }

            // Home values come from args.CurrentTable rather than a block lookup, so values
            // already chosen in other rows of the edited table are excluded.
            SortedSet<string> homeGroupIds = null;
            if(args.CurrentTable != null)
            {
                homeGroupIds = new SortedSet<string>(args.CurrentTable.RowParams.Select(x => x.GetParamByParamId(homeBlockConfig.ParamId).Value));
            }

            // Example: a pool of {1, 2, 3, 4}, a background block of {1} and current table rows
            // holding {2, 3} leave {4}.
            if(bgGroupIds != null && bgGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => bgGroupIds.Contains(p));
            }
            if(homeGroupIds != null && homeGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => homeGroupIds.Contains(p));
            }

            // A current row holding 3 restores it, giving {3, 4}, so the row does not lose its own
            // selection.
            if(args.CurrentRow != null)
            {
                var curId = args.CurrentRow.GetParamByParamId(homeBlockConfig.ParamId).Value;
                if(!groupContacIds.Contains(curId))
                {
                    groupContacIds.Add(curId);
                }
            }
            #endregion
            // Source items are kept when their Index is one of the remaining raw Values.
            newSource = source.Where(p => groupContacIds.Contains(p.Index)).ToList();
            return newSource;
        }
    }
}
