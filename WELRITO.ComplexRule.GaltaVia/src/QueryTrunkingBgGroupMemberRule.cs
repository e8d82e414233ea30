/*
 * Restricts a linked selection to group contact values that the background group block has not
 * taken. FilterSource builds a pool from passive block Index 0 and removes the values in the block
 * named by the first initiative parameter. It adds the current row's value back. Raw Values are
 * compared, and source items are kept when their Index is in the pool.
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
    /// Exported through MEF as a LinkRuleBase, with LinkTypeValue metadata 7003, the same number
    /// GetLinkType returns.
    /// </summary>
    [Export(typeof(LinkRuleBase))]
    [ExportMetadata("LinkTypeValue", 7003)]
    public class QueryTrunkingBgGroupMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 联动唯一标识，对应联动表的LinkTypeValue字段
        /// </summary>
        /// <returns></returns>
        public override Int32 GetLinkType()
        {
            return 7003;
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

            // The initiative parameter is the background group. Its block holds the values to
            // exclude, and its parameter is read from the current row.
            var bgGroupConfig = relation.InitiativeParamCollection.FirstOrDefault();
            var groupContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            // If either slot is missing, an empty list is returned.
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
            // The pool is the distinct raw Value set of the group contact parameter, the form that
            // matches CanUseItem.Index.
            var groupContacIds = new SortedSet<string>(accessBlockData.Table.RowParams.Select(x => x.GetParamByParamId(groupContactConfig.ParamId).Value));

            SortedSet<string> bgGroupIds = null;
            
            // If the background block is not found, bgGroupIds stays null and nothing is removed.
            var bgBlockData = BlockDataFactory.Instance.FindBlockData(bgGroupConfig.BlockId, template);
            if(bgBlockData != null)
            {
                bgGroupIds = new SortedSet<string>(bgBlockData.Table.RowParams.Select(x => x.GetParamByParamId(bgGroupConfig.ParamId).Value));
            }

            // Example: a pool of {"11", "12", "13"} and a background block of {"12", "13"} leave
            // {"11"}. A current row holding "13" gives {"11", "13"}.
            if(bgGroupIds != null && bgGroupIds.Any())
            {
                groupContacIds.RemoveWhere(p => bgGroupIds.Contains(p));
            }
            // Re-adding keeps the row's current value among its own choices even though the
            // background block contains it.
            if(args.CurrentRow != null)
            {
                var curId = args.CurrentRow.GetParamByParamId(bgGroupConfig.ParamId).Value;
                if(!groupContacIds.Contains(curId))
                {
                    groupContacIds.Add(curId);
                }
            }
            #endregion
            // Items are kept by their Index, compared with the raw Values in the pool.
            newSource = source.Where(p => groupContacIds.Contains(p.Index)).ToList();
            return newSource;
        }
    }
}
