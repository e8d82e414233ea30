/*
 * Narrows a linked selection to group contact values that the background group block does not
 * already use. FilterSource takes the pool from passive block Index 0 and removes the values found
 * in the block named by the first initiative parameter. It adds the current row's value back, then
 * keeps source items whose group contact parameter UiValue remains.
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
    /// Exported through MEF as a LinkRuleBase, with LinkTypeValue metadata 7012, the same number
    /// GetLinkType returns.
    /// </summary>
    [Export(typeof(LinkRuleBase))]
    [ExportMetadata("LinkTypeValue", 7012)]
    public class QueryMPTBgGroupRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 联动唯一标识，对应联动表的LinkTypeValue字段
        /// </summary>
        /// <returns></returns>
        public override Int32 GetLinkType()
        {
            return 7012;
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

            // Here the initiative parameter is the background group. Its block supplies the
            // excluded values, and its parameter is read from the current row.
            var bgGroupConfig = relation.InitiativeParamCollection.FirstOrDefault();
            var groupContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            // If either slot is missing, an empty list is returned rather than the unfiltered
            // source.
            if(bgGroupConfig == null || groupContactConfig == null)
            {
                return newSource;
            }
            
            #region Data

            var accessBlockData = BlockDataFactory.Instance.FindBlockData(groupContactConfig.BlockId, template);
            if(accessBlockData == null)
            {
                return newSource;
            }
            // The pool is the distinct UiValue set of the group contact parameter across all rows
            // of passive block Index 0.
            var groupContacIds = new SortedSet<string>(accessBlockData.Table.RowParams.Select(x => x.GetParamByParamId(groupContactConfig.ParamId).UiValue));

            SortedSet<string> bgGroupIds = null;
            
            var bgBlockData = BlockDataFactory.Instance.FindBlockData(bgGroupConfig.BlockId, template);
            // If the background block is not found, bgGroupIds stays null and the pool is left
            // whole.
            if(bgBlockData != null)
            {
                bgGroupIds = new SortedSet<string>(bgBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupConfig.ParamId).UiValue));
            }

            // Example: a pool of {A, B, C} and a background block of {A, C} leave {B}. A current
            // row holding C then restores C, giving {B, C}.
            if(bgGroupIds != null && bgGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => bgGroupIds.Contains(p));
            }
            // The current row keeps its own value as a choice even when the background block holds
            // it.
            if(args.CurrentRow != null)
            {
                var curId = args.CurrentRow.GetParamByParamId(bgGroupConfig.ParamId).UiValue;
                if(!groupContacIds.Contains(curId))
                {
                    groupContacIds.Add(curId);
                }
            }
            #endregion
            // Source items are compared through their SourceItem's group contact parameter
            // UiValue, matching how the pool was built.
            newSource = source.Where(p => groupContacIds.Contains(p.SourceItem.GetParamByParamId(groupContactConfig.ParamId).UiValue)).ToList();
            return newSource;
        }
    }
}
