/*
 * Narrows the candidate items offered for a row of the current table. It drops each candidate
 * whose linked initiative parameter reads "0", and each candidate already taken by another row of
 * the table. Every row except the one being edited contributes its first virtual parameter, and
 * the type and index in that parameter are matched against each candidate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    /// <summary>
    /// 漫游查询改变
    /// </summary>
    public class XPTRoamQueryRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 获取关联规则类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 7010;
        }
        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }
        /// <summary>
        /// 二次过滤数据，这个方法用在关联规则处理之前过滤
        /// 如果关联规则中包含主被动列表，可能需要实现这个方法
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        protected override List<CanUseItem> FilterSource(TemplateBase template, global::WELRITO.Config.ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            TableParam currentTable = args.CurrentTable;
            RowItemParam currentRow = args.CurrentRow;
            //获取所有路数据
            List<RowItemParam> lstRows = currentTable.RowParams.ToList();
            if (currentRow != null)
            {
                // Leaving the edited row out keeps the item it already holds selectable for it.
                lstRows = currentTable.RowParams.Except(new List<RowItemParam> { currentRow }).ToList();
            }
            //获取已经使用过的关联数据
            IEnumerable<VirtualParam> usedRelatedRows = lstRows.Select(x => x.GetVirtualParamList().FirstOrDefault());
            // The initiative entry with Index 1 supplies the parameter id that is read from each
            // candidate's source item.
            InitiativeParam IPConnectConfig = relation.InitiativeParamCollection.FirstOrDefault(p => p.Index == 1);

            if (source != null && source.Any())
            {
                // A row claims a candidate when its IndexPb equals the candidate's Index and its
                // TypePb is either null or equal to the candidate's Type. For example, another row
                // with a null TypePb and IndexPb 3 removes every candidate with Index 3, whatever
                // its type.
                source = source.Where(x => x.SourceItem.GetParamByParamId(IPConnectConfig.ParamId).Value != "0" && !usedRelatedRows.Any(p => (p.TypePb == null || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index))).ToList();
                return source;
            }
            // A null or empty source comes back unchanged.
            return source;
        }

    }
}
