/*
 * Restricts a linked selection to group contact values that neither the background group block nor
 * the acknowledgement block uses yet. FilterSource resolves three slots from the relation, builds
 * a pool from the group contact block, and subtracts both blocks' values. It restores the current
 * row's own value. Values are the raw Value of each parameter, and source items are kept when
 * their Index is in the pool.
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
    /// Exported through MEF as a LinkRuleBase, with LinkTypeValue metadata 7002, the same number
    /// GetLinkType returns.
    /// </summary>
    [Export(typeof(LinkRuleBase))]
    [ExportMetadata("LinkTypeValue", 7002)]
    public class QueryTrunkingAckGroupMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 联动唯一标识，对应联动表的LinkTypeValue字段
        /// </summary>
        /// <returns></returns>
        public override Int32 GetLinkType()
        {
            return 7002;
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
            if(template == null || relation == null || args == null || source == null)
                return newSource;

            // The first initiative parameter gives the acknowledgement block to exclude and the
            // parameter read from the current row. Passive Index 0 is the pool, and passive Index
            // 1 is the background group block.
            var ackBlockConfig = relation.InitiativeParamCollection.FirstOrDefault();
            var groupContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var bgGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

            // All three slots are required; otherwise no candidates are offered.
            if(ackBlockConfig == null || bgGroupConfig == null || groupContactConfig == null)
            {
                return newSource;
            }
            
            #region Data

            var accessBlockData = BlockDataFactory.Instance.FindBlockData(groupContactConfig.BlockId, template);
            if(accessBlockData == null)
            {
                return newSource;
            }
            // The pool uses Value rather than UiValue, because it is later compared with each
            // source item's Index.
            var groupContacIds = new SortedSet<string>(accessBlockData.Table.RowParams.Select(x => x.GetParamByParamId(groupContactConfig.ParamId).Value));

            // A background or acknowledgement block that is not found leaves its set null, and it
            // excludes nothing.
            SortedSet<string> bgGroupIds = null;
            var bgBlockData = BlockDataFactory.Instance.FindBlockData(bgGroupConfig.BlockId, template);
            if(bgBlockData != null)
            {
                bgGroupIds = new SortedSet<string>(bgBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupConfig.ParamId).Value));
            }

            var cBlockData = BlockDataFactory.Instance.FindBlockData(ackBlockConfig.BlockId, template);
            SortedSet<string> ackGroupIds = null;
            if(cBlockData != null)
            {
                ackGroupIds = new SortedSet<string>(cBlockData.Table.RowParams.Select(x => x.GetParamByParamId(ackBlockConfig.ParamId).Value));
            }
            // Example: a pool of {"1001", "1002", "1003"}, a background block of {"1002"} and an
            // acknowledgement block of {"1001", "1003"} leave an empty pool.
            if(bgGroupIds != null && bgGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => bgGroupIds.Contains(p));
            }
            if(ackGroupIds != null && ackGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => ackGroupIds.Contains(p));
            }
            // A current row holding "1003" puts it back, so the pool becomes {"1003"} and the
            // row's saved value stays selectable.
            if(args.CurrentRow != null)
            {
                var curId = args.CurrentRow.GetParamByParamId(ackBlockConfig.ParamId).Value;
                if(!groupContacIds.Contains(curId))
                {
                    groupContacIds.Add(curId);
                }
            }
            #endregion
            // Each source item's Index is looked up in the pool of raw Values.
            newSource = source.Where(p => groupContacIds.Contains(p.Index)).ToList();
            return newSource;
        }
    }
}
