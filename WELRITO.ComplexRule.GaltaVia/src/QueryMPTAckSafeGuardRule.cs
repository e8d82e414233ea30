/*
 * Narrows a linked selection to group contact values that are not already used elsewhere in the
 * template. FilterSource reads three configured slots from the relation and builds a pool from the
 * group contact block. It removes values held by the background group block and the
 * acknowledgement block, then adds the current row's own value back. It keeps only source items
 * whose group contact parameter is still in the pool, comparing UiValue strings throughout.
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
    /// Exported through MEF as a LinkRuleBase, with LinkTypeValue metadata 7011, the same number
    /// GetLinkType returns.
    /// </summary>
    [Export(typeof(LinkRuleBase))]
    [ExportMetadata("LinkTypeValue", 7011)]
    public class QueryMPTAckSafeGuardRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 联动唯一标识，对应联动表的LinkTypeValue字段
        /// </summary>
        /// <returns></returns>
        public override Int32 GetLinkType()
        {
            // Kept equal to the ExportMetadata value on the class.
            return 7011;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2_MPT;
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

            // The first initiative parameter names the acknowledgement block whose values are
            // excluded, and the parameter read from the current row. Passive block Index 0 is the
            // pool of group contacts, and Index 1 is the background group block.
            var ackBlockConfig = relation.InitiativeParamCollection.FirstOrDefault();
            var groupContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var bgGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

            // All three slots are required; if any one is missing, no candidates are offered.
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
            // Building a set collapses duplicate values that appear in several rows into one
            // entry.
            var groupContacIds = new SortedSet<string>(accessBlockData.Table.RowParams.Select(x => x.GetParamByParamId(groupContactConfig.ParamId).UiValue));

            // If the background or acknowledgement block is not found, its set stays null and
            // nothing is excluded for that block.
            SortedSet<string> bgGroupIds = null;
            var bgBlockData = BlockDataFactory.Instance.FindBlockData(bgGroupConfig.BlockId, template);
            if(bgBlockData != null)
            {
                bgGroupIds = new SortedSet<string>(bgBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupConfig.ParamId).UiValue));
            }

            var cBlockData = BlockDataFactory.Instance.FindBlockData(ackBlockConfig.BlockId, template);
            SortedSet<string> ackGroupIds = null;
            if(cBlockData != null)
            {
                ackGroupIds = new SortedSet<string>(cBlockData.Table.RowParams.Select(x => x.GetParamByParamId(ackBlockConfig.ParamId).UiValue));
            }
            // Example: a pool of {A, B, C, D}, a background block of {B} and an acknowledgement
            // block of {C, D} leave {A}.
            if(bgGroupIds != null && bgGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => bgGroupIds.Contains(p));
            }
            if(ackGroupIds != null && ackGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => ackGroupIds.Contains(p));
            }
            // Adding the current row's value back keeps its existing choice selectable. In the
            // example, a row holding D ends with {A, D}.
            if(args.CurrentRow != null)
            {
                var curId = args.CurrentRow.GetParamByParamId(ackBlockConfig.ParamId).UiValue;
                if(!groupContacIds.Contains(curId))
                {
                    groupContacIds.Add(curId);
                }
            }
            #endregion
            // Each source item is matched by reading the group contact parameter's UiValue from
            // its SourceItem, the same parameter and form used to build the pool.
            newSource = source.Where(p => groupContacIds.Contains(p.SourceItem.GetParamByParamId(groupContactConfig.ParamId).UiValue)).ToList();
            return newSource;
        }
    }
}
