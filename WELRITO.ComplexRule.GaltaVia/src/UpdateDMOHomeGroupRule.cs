/*
 * Trims the option range of a home group index parameter when rows are deleted, and rebuilds
 * virtual parameters for other table events, for a radio complex link of type 6003.
 * AppliedPassivityParamRule filters the event. On a row or batch row delete it picks the passive
 * parameters at link indexes 3 and 2, and DeleteRow collects the integer indexes held by the
 * deleted rows and removes those keys from the range of the index-3 parameter. LinkRuleService
 * then deletes related table rows. Add, batch-add and virtual-update events rebuild virtual
 * parameters for one table, and most other events rebuild them for a whole block.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 复杂联动规则  
    /// 更新下层节点
    /// 该规则未完全实现，需要分制式来处理
    /// </summary>
    public class UpdateDMOHomeGroupRule : VirtualUpdateComplexBase
    {
        /// <summary>
        /// Identifies this rule by link type 6003; the broadcast SSI rule uses 6001.
        /// </summary>
        public override int GetLinkType()
        {
            return 6003;
        }
        /// <summary>
        /// Marker for "no folder index"; any folder value that fails to parse is set to it, so
        /// DeleteRow stops before touching the range.
        /// </summary>
        readonly int noneValue = -1;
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
            //界面上的值改变，忽略
            if (args is RowValueChangedArgs || args is CheckCurrentRowBeforeSaveArgs)
            {
                return null;
            }
            // A passive collection of exactly one parameter makes the rule do nothing for every
            // event, deletes included.
            if (1 == passivityParamBases.Count)//DMO扩展子节点系列组成员ID
            {
                return null;
            }
            // For deletes, the passive parameter at link index 3 is the one whose range is
            // trimmed, and the one at index 2 supplies the folder index. Both must be found for
            // DeleteRow to run. The related-row deletion and the return happen either way.
            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                //bind new homegroup index value while afer delete dmoHomeFloderParam's operation
                ParamBase dependedParam = passivityParamBases.FirstOrDefault(
                        u =>
                            u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                ParamBase dependdeByParam = passivityParamBases.FirstOrDefault(
                        u =>
                            u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                if (dependedParam != null && dependdeByParam != null)
                    DeleteRow(dependedParam, dependdeByParam, args, relation, template);

                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                return new List<ParamBase>() { dependedParam };
            }
            else if (args is AddTableArgs)
            {
                // A newly added table only needs its own virtual parameters built, not the whole
                // block's.
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as AddTableArgs).AddTable);
            }
            else if (args is BatchAddRowArgs)
            {
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
            }
            else if (args is UpdateVirtualArgs)
            {
                foreach (RowItemParam row in (args as UpdateVirtualArgs).CurrentTable.RowParams)
                {
                    // Every row first drops its virtual parameters with id -65534, and then
                    // InitTableVirtualParams rebuilds the table's virtual parameters.
                    row.VirtualParams.RemoveAll(p => -65534 == p.Id);
                }
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
            }
            else if (!(args is DeleteTableArgs || args is BatchDeleteTableArgs))
            {
                // Every other event except table deletes rebuilds virtual parameters for the block
                // of the first passive parameter. Table deletes do no work and return null.
                LinkRuleService.Instance.InitAllVirtualParams(template, relation, relation.PassivityParamCollection.FirstOrDefault().BlockId);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// observe delete events
        /// </summary>
        /// <param name="dmoHomeGroupParam"></param>
        /// <param name="dmoHomeFloderParam"></param>
        /// <param name="args"></param>
        /// <param name="relation"></param>
        private void DeleteRow(ParamBase dmoHomeGroupParam, ParamBase dmoHomeFloderParam, BaseSourceArgs args,
         ComplexLink relation, TemplateBase template)
        {
            // Repeats the caller's event check, so any other event type makes this a no-op.
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }
            BlockData table2DData =
                BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
            int currentFloderIndex = noneValue;
            if (!int.TryParse(dmoHomeFloderParam.Value, out currentFloderIndex))
            {
                currentFloderIndex = noneValue;
            }
            // A folder value such as "abc" becomes -1 above, and it or any negative number ends
            // the method before the range is changed.
            if (currentFloderIndex < 0)
            {
                return;
            }
            int foldee_Id = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            table2DData.Table2D.TableParams.FirstOrDefault(x =>
                x.AttachedData.FirstOrDefault(u => u.Id == foldee_Id).Value.Equals(currentFloderIndex.ToString()));
            List<int> deleteIndexs = new List<int>();
            // Only deletes from the initiative blocks at link indexes 0 and 1 contribute indexes.
            // They come from the deleted row's param at link index 5 or 0 respectively, and values
            // that are not numeric are skipped.
            if (args is DeleteRowArgs)//require —— homeGroupParam is in the filtered floder.
            {
                DeleteRowArgs drArgs = args as DeleteRowArgs;
                int deleteIndex = 0;
                // A row deleted from any block other than the two checked adds nothing.
                // deleteIndexs then stays empty, and the method returns at the emptiness check.
                if (drArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//main homegroupParams layout 
                {
                    ParamBase homeGroupParam = drArgs.DeletedRow.GetParamByParamId(
                       relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);    //homeGroupIndex's index
                    if (homeGroupParam != null && int.TryParse(homeGroupParam.Value, out deleteIndex))
                    {
                        deleteIndexs.Add(deleteIndex);
                    }
                }
                else if (drArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                {
                    ParamBase homeFoldParam = drArgs.DeletedRow.GetParamByParamId(
                       relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);    //homeGroupIndex's index
                    if (homeFoldParam != null && int.TryParse(homeFoldParam.Value, out deleteIndex))
                    {
                        deleteIndexs.Add(deleteIndex);
                    }
                }

            }
            else if (args is BatchDeleteRowArgs)//require —— homeGroupParam is in the filtered floder.
            {
                BatchDeleteRowArgs dArgs = args as BatchDeleteRowArgs;
                if (dArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)//main homegroupParams layout 
                {
                    // Each deleted row is read on its own, so the same index can be added twice.
                    // That does no harm because the list is only queried with Contains.
                    dArgs.DeletedRows.ToList().ForEach(x =>
                    {
                        int deleteIndex = 0;
                        ParamBase homeGroupParam = x.GetParamByParamId(
                              relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);
                        if (homeGroupParam != null && int.TryParse(homeGroupParam.Value, out deleteIndex))
                        {
                            deleteIndexs.Add(deleteIndex);
                        }
                    });
                }
                else if (dArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId)
                {
                    foreach (RowItemParam row in dArgs.DeletedRows)
                    {
                        int deleteIndex = 0;
                        ParamBase homeFoldParam = row.GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                        if (homeFoldParam != null && int.TryParse(homeFoldParam.Value, out deleteIndex))
                        {
                            deleteIndexs.Add(deleteIndex);
                        }
                    }
                }
            }
            // Nothing numeric was deleted, so the range stays as it is.
            if (!deleteIndexs.Any())
            {
                return;
            }
            if (dmoHomeGroupParam.CollectionRange == null)
            {
                return;
            }
            // Values maps each range key to its display text; a null or empty map leaves nothing
            // to trim.
            IDictionary<string, string> currentRange = dmoHomeGroupParam.CollectionRange.Values;
            if (currentRange == null || !currentRange.Any())
            {
                return;
            }
            // The keys are copied and sorted as strings, so "10" comes before "2". Every key must
            // be an integer string, because int.Parse below throws a FormatException otherwise.
            List<string> oldKeys = currentRange.Keys.ToList();
            //sort ascend
            oldKeys.Sort();
            Dictionary<string, string> curRange = new Dictionary<string, string>();
            // Keeps only keys whose integer is not among the deleted indexes. For example, keys
            // "0","1","2" with deleted {1} give {"0"→text0, "2"→text2}. The kept keys are not
            // renumbered.
            for (int range_idx = 0; range_idx < oldKeys.Count; range_idx++)
            {
                if (!deleteIndexs.Contains(int.Parse(oldKeys[range_idx])))
                {
                    curRange.Add(oldKeys[range_idx], currentRange[oldKeys[range_idx]]);
                }
            }

            // Replaces the parameter's range with the trimmed map.
            dmoHomeGroupParam.SetRange(curRange, true);
            int index = -1;
            int.TryParse(dmoHomeGroupParam.Value, out index);
            if (deleteIndexs.Contains(index))
            {
                index = noneValue;
            }

        }
    }
}
