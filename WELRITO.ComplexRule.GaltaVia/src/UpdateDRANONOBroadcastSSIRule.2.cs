/*
 * Keeps a broadcast SSI parameter's list of selectable groups in step with group rows deleted from
 * either of two linked tables. On any other change it re-initialises the virtual parameters.
 * AppliedPassivityParamRule is the entry point: on single or batch deletes it finds the broadcast
 * parameter, passes it to DeleteRow, then has LinkRuleService delete related table rows. DeleteRow
 * collects the group numbers of the deleted rows, removes those keys from the parameter's range
 * and resets the current value when it pointed at a removed group. The relation's passive entries
 * at indexes 0, 1, 2 and 4 and its initiative entry at index 0 locate every block and parameter
 * involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    public class UpdateDRANONOBroadcastSSIRule : VirtualUpdateComplexBase
    {
        /// <summary>
        /// Written into the broadcast parameter when its selected group is among the deleted ones.
        /// </summary>
        readonly private int broadcastSSINoneValue = -1;
        /// <summary>
        /// Parameter id read from each bg_group row to match the key that a deleted bgg_rf row
        /// carries.
        /// </summary>
        readonly private int DRANONOStaticGroupID = 4567;
        public override int GetLinkType()
        {
            return 6001;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Dranono;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null without changes when the relation or an input collection is missing, or
            // when no initiative parameter is supplied.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
            {
                return null;
            }
            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                // The broadcast parameter is the passive parameter whose id equals the ParamId of
                // the relation's passive entry at index 4.
                ParamBase broadCastSSIParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                if (broadCastSSIParam != null)
                {
                    DeleteRow(broadCastSSIParam, args, relation, template);
                }
                // Related rows are deleted even when no broadcast parameter was found; the
                // returned list then holds one null element.
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                return new List<ParamBase>() { broadCastSSIParam };
            }
            // Each distinct passive block is re-initialised once, even when several passive
            // entries share it.
            IEnumerable<int> blockIds = relation.PassivityParamCollection.Select(x => x.BlockId).Distinct();
            foreach (int blockId in blockIds)
            {
                LinkRuleService.Instance.InitAllVirtualParams(template, relation, blockId);
            }
            return null;
        }

        private void DeleteRow(ParamBase broadcastSSIParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }
            // Passive index 0 gives the bgg_rf block and index 1 the bg_group block; only the
            // bg_group table is searched below.
            BlockData bgg_rfBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
            var bgg_rfTable = bgg_rfBlockData.Table;
            BlockData bg_groupBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId, template, false);
            TableParam bg_groupTable = bg_groupBlockData.Table;
            List<int> deleteIndexs = new List<int>();
            if (args is DeleteRowArgs)
            {
                DeleteRowArgs deletedArgs = args as DeleteRowArgs;
                if (deletedArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//删除的是bg_group表的表格
                {
                    // A deleted bg_group row holds its group number directly, in the parameter
                    // named by passive index 2.
                    var rfGroupId = deletedArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//当前删除的行组号
                    if (null != rfGroupId && int.TryParse(rfGroupId.Value, out int value))
                    {
                        deleteIndexs.Add(value);
                    }
                }
                else if (deletedArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//删除的是bgg_rf表的表格
                {
                    var bg_groupIndex = deletedArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    // A deleted bgg_rf row holds only a bg_group key (passive index 0), so the
                    // group number is read from the bg_group row whose parameter 4567 has the same
                    // value.
                    var bg_groupRow = bg_groupTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(DRANONOStaticGroupID).Value.Equals(bg_groupIndex.Value));
                    var rfGroupId = bg_groupRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//当前删除的行组号
                    if (null != rfGroupId && int.TryParse(rfGroupId.Value, out int value))
                    {
                        deleteIndexs.Add(value);
                    }
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs deleteRowArgs = args as BatchDeleteRowArgs;
                if (deleteRowArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//删除的是bg_group表的表格
                {
                    // Same as the single-row case, applied to every deleted row; repeated group
                    // numbers may be added, which only affects the Contains checks later.
                    var deletedRows = deleteRowArgs.DeletedRows.ToList();
                    deletedRows.ForEach(x =>
                    {
                        int value = 0;
                        var rfGroupId = x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);//当前删除的行组号
                        if (null != rfGroupId && int.TryParse(rfGroupId.Value, out value))
                        {
                            deleteIndexs.Add(value);
                        }
                    });
                }
                else if (deleteRowArgs.GetBlockId() == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//删除的是bgg_rf表的表格
                {
                    // Each deleted bgg_rf row is resolved through the bg_group table as in the
                    // single-row case.
                    foreach (var deletedrow in deleteRowArgs.DeletedRows)
                    {
                        int value = 0;
                        var bg_groupIndex = deletedrow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                        var bg_groupRow = bg_groupTable.RowParams.FirstOrDefault(x => x.GetParamByParamId(DRANONOStaticGroupID).Value.Equals(bg_groupIndex.Value));
                        var rfGroupId = bg_groupRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//当前删除的行组号
                        if (null != rfGroupId && int.TryParse(rfGroupId.Value, out value))
                        {
                            deleteIndexs.Add(value);
                        }
                    }
                }
            }
            // With no group numbers collected, the range and the current value stay untouched.
            if (!deleteIndexs.Any())
            {
                return;
            }
            if (broadcastSSIParam.CollectionRange == null)
            {
                return;
            }
            var broadcastSSIParamReRange = broadcastSSIParam.CollectionRange.Values;
            if (broadcastSSIParamReRange == null || !broadcastSSIParamReRange.Any())
            {
                return;
            }
            // Keys are sorted as strings, so "10" comes before "2"; this only sets the insertion
            // order of the rebuilt range, and every key must parse as an int.
            var keys = broadcastSSIParamReRange.Keys.ToList();
            keys.Sort();
            var newSource = new Dictionary<string, string>();
            for (int i = 0; i < keys.Count; i++)
            {
                // Example: range keys "1", "2", "3" with group 2 deleted give a new range of "1"
                // and "3".
                if (!deleteIndexs.Contains(int.Parse(keys[i])))
                {
                    newSource.Add(keys[i], broadcastSSIParamReRange[keys[i]]);
                }
            }
            broadcastSSIParam.SetRange((IDictionary<string, string>)newSource, true);
            int value1 = -1;
            // If Value is not numeric, TryParse sets value1 to 0, so the -1 start value does not
            // survive.
            int.TryParse(broadcastSSIParam.Value, out value1);
            // Example: value "2" with group 2 deleted becomes "-1"; value "3" is written back
            // unchanged.
            if (deleteIndexs.Contains(value1))
            {
                value1 = broadcastSSINoneValue;
            }
            broadcastSSIParam.SetRamValue(value1.ToString(), false);
        }

        /// <summary>
        /// 获取目标静态组ID索引现在处于的值
        /// </summary>
        private int GetParamIndexValueByConditionIndex(RowItemParam row, ComplexLink relation, int conditionIndex)
        {
            // Finds the row parameter named by the passive entry at conditionIndex and parses its
            // value; a non-numeric value yields 0, since TryParse resets the out value.
            var paramId = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => conditionIndex == e.Index).ParamId);
            string value = paramId.Value;
            int intValue = -1;
            int.TryParse(value, out intValue);
            return intValue;
        }
    }
}
