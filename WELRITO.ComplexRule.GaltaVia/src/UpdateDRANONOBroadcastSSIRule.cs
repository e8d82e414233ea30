/*
 * Keeps a broadcast SSI parameter's option range in step with row deletions for a radio complex
 * link of type 6001, and rebuilds virtual parameters for every other event. On a row or batch row
 * delete, DeleteRow gathers the deleted broadcast group indexes. It reads them from main-node rows
 * directly, or, for rows deleted from the broadcast group block, by matching the group in the
 * table at passive link index 1. It then removes those keys from the range of the passive
 * parameter at link index 4 and writes -1 into the value if the value pointed at a removed key.
 * LinkRuleService finally deletes related table rows, and the index-4 parameter is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using System.Collections;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using System.Windows;
using System.Windows.Documents;
using WELRITO.DataManager;
using DBService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 复杂联动规则   
    /// 更新下层节点
    /// 该规则未完全实现，需要分制式来处理
    /// </summary>
    public class UpdateDRANONOBroadcastSSIRule : VirtualUpdateComplexBase
    {
        /// <summary>
        /// Identifies this rule by link type 6001.
        /// </summary>
        public override int GetLinkType()
        {
            return 6001;
        }
        /// <summary>
        /// Written into the broadcast SSI parameter when its current index was deleted.
        /// </summary>
        readonly int broadcastSSINoneValue = -1;
        /// <summary>
        /// Parameter id matched against a deleted group row's index to find the corresponding row
        /// in the group table.
        /// </summary>
        readonly int DRANONOStaticGroupID = 4567;
        #region 重载
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radio;
        }

        /// <summary>
        /// 处理被联动参数和法依参数
        /// </summary>
        /// <param name="relation">联动</param>
        /// <param name="initiativeParam">主动参数</param>
        /// <param name="passivityParamBase">被动参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null inputs or an empty initiative collection return null with no side effects.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null ||
                !initiativeParamBases.Any())
            {
                return null;
            }
            // The range-trimming target is the passive parameter at link index 4. Related rows are
            // deleted even when that parameter is not found.
            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                //bind new broadcastSsiParam value while afer delete dmoHomeFloderParam's operation
                ParamBase dependedParam = passivityParamBases.FirstOrDefault(
                        u =>
                            u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                if (dependedParam != null)
                    DeleteRow(dependedParam, args, relation, template);
                //listern the event if the delete operation is in the  delete table layout
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                return new List<ParamBase>() { dependedParam };
            }
            // Distinct makes each passive block initialise once even when several passive
            // parameters share it. No event type is filtered out here, so value changes also
            // trigger a rebuild.
            foreach (var passiveBlockId in relation.PassivityParamCollection.Select(x => x.BlockId).Distinct())
            {
                LinkRuleService.Instance.InitAllVirtualParams(template, relation, passiveBlockId);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// observe delete events
        /// </summary>
        /// <param name="broadcastSSIParam"></param>
        /// <param name="args"></param>
        /// <param name="relation"></param>
        private void DeleteRow(ParamBase broadcastSSIParam, BaseSourceArgs args,
         ComplexLink relation, TemplateBase template)
        {
            // Repeats the caller's event check, so any other event type makes this a no-op.
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }
            //对应的表2D
            TableParam table2DData =
                BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false).Table;
            //广播组表
            TableParam BGgroup =
                BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId, template, false).Table;
            List<int> deleteIndexs = new List<int>();
            if (args is DeleteRowArgs)//condition : if row's delete operation is the main layout
            {
                DeleteRowArgs drArgs = args as DeleteRowArgs;
                int deleteIndex = 0;
                // A main-node row carries the index to remove in its own parameter at passive link
                // index 2.
                if (drArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//主节点层面
                {
                    ParamBase BGINDEX = drArgs.DeletedRow.GetParamByParamId(
                       relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);    //主节点广播组索引
                    if (BGINDEX != null && int.TryParse(BGINDEX.Value, out deleteIndex))
                    {
                        deleteIndexs.Add(deleteIndex);
                    }
                }
                else if (drArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//广播组层面
                {
                    ParamBase BGINDEX = drArgs.DeletedRow.GetParamByParamId(
                       relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);    //widebroadgroup's grp index
                    ParamBase dependParam = BGgroup.RowParams.FirstOrDefault(
                        x =>x.GetParamByParamId(DRANONOStaticGroupID).Value.Equals(BGINDEX.Value)
                        ).GetParamByParamId(
                       relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);    //主节点广播组索引
                    if (dependParam != null && int.TryParse(dependParam.Value, out deleteIndex))
                    {
                        deleteIndexs.Add(deleteIndex);
                    }
                }

            }
            else if (args is BatchDeleteRowArgs)//if rows deletion's operation is the main layout
            {
                BatchDeleteRowArgs dArgs = args as BatchDeleteRowArgs;
                // Batch deletes apply the same two cases to each deleted row.
                if (dArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//main homegroupParams layout 
                {
                    dArgs.DeletedRows.ToList().ForEach(x =>
                    {
                        int deleteIndex = 0;
                        ParamBase BGINDEX = x.GetParamByParamId(
                              relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                        if (BGINDEX != null && int.TryParse(BGINDEX.Value, out deleteIndex))
                        {
                            deleteIndexs.Add(deleteIndex);
                        }
                    });
                }
                else if (dArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//the same as the above block code.
                {
                    // Each row repeats the single-row group lookup, and a row whose looked-up
                    // value is not an integer adds nothing.
                    foreach (RowItemParam row in dArgs.DeletedRows)
                    {
                        int deleteIndex = 0;
                        ParamBase BGINDEX = row.GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                        ParamBase dependParam = BGgroup.RowParams.FirstOrDefault(x =>
                                x.GetParamByParamId(DRANONOStaticGroupID).Value.Equals(BGINDEX.Value)
                            ).GetParamByParamId(
                           relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);    //主节点广播组索引
                        if (dependParam != null && int.TryParse(dependParam.Value, out deleteIndex))
                        {
                            deleteIndexs.Add(deleteIndex);
                        }
                    }
                }
            }
            // No collected index means the range and value stay as they are.
            if (!deleteIndexs.Any())
            {
                return;
            }
            if (broadcastSSIParam.CollectionRange == null)
            {
                return;
            }
            //all exsisted collection range
            IDictionary<string, string> currentRange = broadcastSSIParam.CollectionRange.Values;
            if (currentRange == null || !currentRange.Any())
            {
                return;
            }
            // Keys are sorted as strings ("10" before "2"), and each must be an integer string for
            // int.Parse to succeed. For example, keys "1","5","6" with deleted {5} leave {"1","6"}
            // with their texts unchanged.
            List<string> oldKeys = currentRange.Keys.ToList();
            oldKeys.Sort();
            Dictionary<string, string> curRange = new Dictionary<string, string>();
            for (int range_idx = 0; range_idx < oldKeys.Count; range_idx++)
            {
                if (!deleteIndexs.Contains(int.Parse(oldKeys[range_idx])))
                {
                    curRange.Add(oldKeys[range_idx], currentRange[oldKeys[range_idx]]);
                }
            }

            // Replaces the parameter's range with the trimmed map.
            broadcastSSIParam.SetRange(curRange, true);
            int index = -1;
            // TryParse sets index to 0 on failure. A non-numeric value is therefore written back
            // as "0" unless 0 was deleted.
            int.TryParse(broadcastSSIParam.Value, out index);
            if (deleteIndexs.Contains(index))
            {
                index = broadcastSSINoneValue;
            }
            // Stores the result. For example, a value of "5" with 5 deleted becomes "-1", and a
            // value of "6" is written back as "6".
            broadcastSSIParam.SetRamValue(index.ToString(), false);

        }
        /// <summary>
        /// Reads the row's parameter identified by the passive link entry with the given index and
        /// returns its integer value. A value that does not parse yields 0, because TryParse
        /// overwrites the initial -1.
        /// </summary>
        private int GetParamIndexValueByConditionIndex(RowItemParam row, ComplexLink relation, int conditionIndex)
        {
            var value = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => conditionIndex == e.Index).ParamId).Value;
            int result = -1;
            int.TryParse(value, out result);
            return result;
        }
    }
}
