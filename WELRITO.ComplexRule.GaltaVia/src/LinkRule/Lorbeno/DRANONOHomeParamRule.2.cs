/*
 * Keeps a folder selection parameter (initiative index 5) and a group selection parameter
 * (passivity index 0) consistent with the folder, group and favourite tables, and fills each
 * folder table's default-group range. AppliedPassivityParamRule is the entry point. With null args
 * it performs a full initialisation; otherwise it dispatches on the event-args type and the
 * affected block id, runs any targeted clean-up, and may set a flag that triggers the shared
 * refresh. That refresh runs UpdateDRANONOHomeFloderParam, then UpdateDRANONOHomeGroupParam, then
 * RefreshFolderAndGroup: the group list depends on the folder value the first step may reset, and
 * the last step may clear both. Every lookup maps a relation Index to a param id or block id, with
 * block data fetched through BlockDataFactory.Instance, and -1 serves as the "none" key in each
 * range built here.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Language.GB2312.Conver;
using WELRITO.Data.DataCenter;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// TMO首页参数
    /// </summary>
    public class DRANONOHomeParamRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key and value meaning "no folder" or "no group". It is written as the string "-1"
        /// through SetRamValue, and CheckParentVisibility compares against the literal "-1", so the
        /// two must stay equal.
        /// </summary>
        private readonly int _noneValue = -1;
        /// <summary>
        /// Param id read directly from each folder table's attached data, not through the relation.
        /// In UpdateDRANONOHomeFloderParam, a value of "0" keeps that folder out of the folder
        /// choice list.
        /// </summary>
        private readonly int FolderVisiblity = 154;
        /// <summary>
        /// Param id read from each row of a folder table. A row whose value is "2" is left out of
        /// the group lists built in UpdateDRANONOHomeGroupParam and in
        /// UpdateFloderPreDefaultGroupParam.
        /// </summary>
        private readonly int FolderGroupVisiblity = 233;


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TY_DataManage;
        }

        public override int GetLinkType()
        {
            return 4023;
        }

        /// <summary>
        /// Returns null when any required input is missing and after initialisation. Otherwise it
        /// returns the list of parameters this event changed, which is empty when the event touches
        /// none of the linked params or blocks. Each path adds the folder/group pair at most once:
        /// the branches that add it directly leave the flag false.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                             ICollection<ParamBase> passivityParamBases,
                                                                             ComplexLink relation,
                                                                             BaseSourceArgs args,
                                                                             TemplateBase template = null)
        {
            // The template defaults to null in the signature, but every later step fetches block
            // data with it, so a missing template ends the rule here before any lookup.
            if (initiativeParamBases == null
                || !initiativeParamBases.Any()
                || passivityParamBases == null
                || !passivityParamBases.Any()
                || relation == null
                || template == null)
            {
                return null;
            }

            #region 初始化时  参数联动和赋值

            // Null args marks the initial load. The full refresh runs, the default-group range of
            // every folder table is filled, and null is returned because no change needs to be
            // reported.
            if (args == null)
            {
                //收藏夹 和 组层
                #region 设置收藏夹相应的参数

                UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);

                #endregion

                #region 设置为组标题和INI里面一致

                // Runs after the folder step because it reads the folder value, which the folder
                // step may have just reset to -1.
                UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);

                #endregion

                //如果当前择示组列表里面不包含组层里面相应的选项 则组成默认选项
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                // The alias map is built once and reused for each folder table in the loop below,
                // instead of rereading the group block for every table.
                Dictionary<int, string> groupListAliases = GetGroupListAliases(template, relation);

                #region 设置收藏夹背景的个数

                // Block of initiative index 2; its Table2D holds one TableParam per folder, and
                // each of those gets a default-group range below.
                BlockData fblock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);

                foreach (TableParam table in fblock.Table2D.TableParams)
                {
                    UpdateFloderPreDefaultGroupParam(table, relation, groupListAliases);
                }

                #endregion
                return null;
            }

            #endregion

            //参数修改后的影响
            bool flag = false;
            // Collects the parameters changed by this event. It is returned even when empty,
            // unlike the null returned after initialisation.
            List<ParamBase> returnptram = new List<ParamBase>();
            #region 当收藏夹修改时
            if (args is ValueChangedArgs)
            {
                ValueChangedArgs modifyargs = (args as ValueChangedArgs);
                // A value change only matters when the changed param's id matches one of the
                // initiative entries listed here (indexes 3, 5, 6, 110, 120, 113, 116, 151). Any
                // other change leaves the flag false and the result list empty.
                if (
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 120).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 116).ParamId) ||
                    modifyargs.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 151).ParamId)
                    )
                {
                    flag = true;
                }
            }
            #endregion
            #region 当收藏夹行改变时
            else if (args is RowChangedArgs)
            {
                RowChangedArgs modifyargs = (args as RowChangedArgs);
                // A row change counts only when it happens in the block of initiative index 0, 2
                // or 110.
                if (
                    modifyargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId) ||
                    modifyargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId) ||
                    modifyargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId)
                     )
                {
                    flag = true;
                }
            }
            #endregion
            #region 当增加行改变时
            else if (args is AddRowArgs)
            {
                AddRowArgs addargs = (args as AddRowArgs);
                // Adding a row to a folder table (index 2) or a favourite table (index 110) only
                // sets the flag. Adding a row to the index-4 block is handled directly below.
                if (
                    addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId) ||
                    addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId)
                     )
                {
                    flag = true;
                }

                #region 设置收藏夹背景的ID相应的最小值

                else if (addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId))
                {
                    // The same folder and group pair that the flag block returns, fetched here
                    // because this branch returns them itself.
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    // The group's displayed text is captured before the refresh, because the
                    // refresh rebuilds the group range and the same label may end up under a
                    // different key.
                    string folderuivalue = paramBase.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    // Restores the selection by label. For example, the group showed "A" under key
                    // 7 and the rebuilt range has "A" under key 9: the value becomes "9". If "A"
                    // is no longer in the range, the group falls back to -1.
                    if (paramBase.CollectionRange != null && paramBase.CollectionRange.ContainsUiValue(folderuivalue))
                        paramBase.SetRamValue(paramBase.CollectionRange.Values.FirstOrDefault(p => p.Value == folderuivalue).Key.ToString(), false);
                    else
                        paramBase.SetRamValue(_noneValue.ToString(), false);
                    // Added here while the flag stays false, so the flag block does not add the
                    // pair a second time.
                    returnptram.Add(folderid);
                    returnptram.Add(paramBase);
                }
                #endregion
            }
            #endregion
            #region 当批量增加行改变时
            else if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs addargs = (args as BatchAddRowArgs);
                // Batch row insertion follows the single-row branch exactly, including the
                // label-based restore for the index-4 block.
                if (
                    addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId) ||
                    addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId)
                     )
                {
                    flag = true;
                }

                #region 设置收藏夹背景的ID相应的最小值

                else if (addargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).BlockId))
                {
                    // Same folder/group lookup and refresh-then-restore sequence as the single
                    // AddRowArgs case above.
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    string folderuivalue = paramBase.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (paramBase.CollectionRange != null && paramBase.CollectionRange.ContainsUiValue(folderuivalue))
                        paramBase.SetRamValue(paramBase.CollectionRange.Values.FirstOrDefault(p => p.Value == folderuivalue).Key.ToString(), false);
                    else
                        paramBase.SetRamValue(_noneValue.ToString(), false);
                    returnptram.Add(folderid);
                    returnptram.Add(paramBase);
                }
                #endregion
            }
            #endregion
            #region 当删除行改变时
            else if (args is DeleteRowArgs)
            {
                DeleteRowArgs delargs = (args as DeleteRowArgs);
                #region 设置相应的背景值
                // Deleting a row from the index-0 block runs the same refresh-and-restore-by-label
                // sequence as adding a row to the index-4 block.
                if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    string folderuivalue = paramBase.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (paramBase.CollectionRange != null && paramBase.CollectionRange.ContainsUiValue(folderuivalue))
                        paramBase.SetRamValue(paramBase.CollectionRange.Values.FirstOrDefault(p => p.Value == folderuivalue).Key.ToString(), false);
                    else
                        paramBase.SetRamValue(_noneValue.ToString(), false);
                    returnptram.Add(folderid);
                    returnptram.Add(paramBase);
                }
                #endregion
                #region 设置Group选择的相应的值
                else if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    // Deleting a row from a folder table first lets DeleteDRANONOHomeFloderRow
                    // clear the group if the removed row was the selected group of the selected
                    // folder. The flag then triggers the shared refresh.
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    DeleteDRANONOHomeFloderRow(folderid, paramBase, args, relation, template);
                    flag = true;
                }
                else if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当批量删除行改变时
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs delargs = (args as BatchDeleteRowArgs);
                #region 设置相应的背景值
                // Batch row deletion mirrors the single-row branch: the index-0 block restores the
                // selection by label, and folder tables go through DeleteDRANONOHomeFloderRow.
                if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    string folderuivalue = paramBase.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (paramBase.CollectionRange != null && paramBase.CollectionRange.ContainsUiValue(folderuivalue))
                        paramBase.SetRamValue(paramBase.CollectionRange.Values.FirstOrDefault(p => p.Value == folderuivalue).Key.ToString(), false);
                    else
                        paramBase.SetRamValue(_noneValue.ToString(), false);
                    returnptram.Add(folderid);
                    returnptram.Add(paramBase);
                }
                #endregion
                #region 设置Group选择的相应的值
                else if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    // The same pair is passed on. DeleteDRANONOHomeFloderRow distinguishes single
                    // and batch deletion by the args type.
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    DeleteDRANONOHomeFloderRow(folderid, paramBase, args, relation, template);
                    flag = true;

                }
                else if (delargs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当增加表改变时
            else if (args is AddTableArgs)
            {
                AddTableArgs addargs = (args as AddTableArgs);
                #region 设置相应的背景值
                // A new folder table in the index-2 block. AddDRANONOHomeFloderTable first seeds
                // or empties its rows, and only then is its default-group range built from the
                // rows that remain, so these two calls must stay in this order.
                if (addargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    AddDRANONOHomeFloderTable(args, relation, template);
                    // A fresh alias map is read here because only this one new table needs its
                    // range filled.
                    Dictionary<int, string> groupListAliases = GetGroupListAliases(template, relation);
                    UpdateFloderPreDefaultGroupParam(addargs.AddTable, relation, groupListAliases);
                    flag = true;
                }
                else if (addargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当删除表改变时
            else if (args is DeleteTableArgs)
            {
                DeleteTableArgs delargs = (args as DeleteTableArgs);
                #region 设置相应的背景值
                // Removing a folder table clears the folder selection when the removed table was
                // the selected one. The refresh then rebuilds both lists without it.
                if (delargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    DeleteDRANONOHomeFloderTable(folderid, paramBase, args, relation);
                    flag = true;
                }
                else if (delargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当批量删除表改变时
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs delargs = (args as BatchDeleteTableArgs);
                #region 设置相应的背景值
                // Batch table removal uses the same helper, which checks every deleted table
                // against the current folder selection.
                if (delargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    DeleteDRANONOHomeFloderTable(folderid, paramBase, args, relation);
                    flag = true;
                }
                else if (delargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当移动表改变时
            else if (args is Table2DMoveArgs)
            {
                Table2DMoveArgs moveargs = (args as Table2DMoveArgs);
                #region 设置相应的背景值
                // Moving a folder table only triggers a check that the folder value is numeric,
                // followed by the shared refresh.
                if (moveargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId))
                {
                    ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                    ParamBase paramBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    MoveDRANONOHomeFloderTable(folderid, paramBase, args);
                    flag = true;
                }
                else if (moveargs.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 110).BlockId))
                {
                    flag = true;
                }
                #endregion
            }
            #endregion
            #region 当参与联动的收藏夹参数及收藏夹组参数改变时如果收藏夹和组参数发生改变
            // Shared refresh for every flagged event, in the same order as initialisation. The
            // folder and group params are then reported as changed.
            if (flag)
            {
                UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                // Two statements on one line: folderparam is initiative index 5, and FatherID is
                // the group parameter at passivity index 0.
                ParamBase folderparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);ParamBase FatherID = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                returnptram.Add(folderparam);
                returnptram.Add(FatherID);
            }
            #endregion
            return returnptram;
        }

        /// <summary>
        /// 移动收藏夹项
        /// </summary>
        private void MoveDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args)
        {
            // Ignores calls without Table2DMoveArgs, so it has no effect for other event types.
            if (args == null)
            {
                return;
            }
            if (!(args is Table2DMoveArgs))
            {
                return;
            }
            Table2DMoveArgs eventArgs = (args as Table2DMoveArgs);
            int index = eventArgs.CurrentTable2dParam.TableParams.IndexOf(eventArgs.CurrentTable);
            int folderIndex = 0;
            // The only effect is to reset a non-numeric folder value to -1. A numeric selection is
            // kept, since it refers to a folder id rather than a table position.
            if (!int.TryParse(homeFloderParam.Value, out folderIndex))
            {
                homeFloderParam.SetRamValue(_noneValue.ToString(), false);
            }
        }

        /// <summary>
        /// 增加一项收藏夹
        /// </summary>
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            // Does nothing unless the args carry the newly added table.
            if (args == null)
            {
                return;
            }
            if (!(args is AddTableArgs))
            {
                return;
            }

            // The index-0 block's flat table holds one row per group, with the group id in the
            // index-8 param.
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template);

            TableParam tableParam = folderBlock.Table;

            // The index-4 block lists background groups. Their ids, taken from the index-4 param,
            // must not be assigned to a new folder.
            BlockData bgGroupBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 4 == e.Index).BlockId, template);

            List<int> bgGroupIndexs = GetBgGroupIndexs(bgGroupBlock.Table, relation);
            AddTableArgs eventArgs = (args as AddTableArgs);
            // No free group can exist when the group table has no more rows than there are
            // background ids. For example, 3 group rows and 3 background ids means the new table's
            // rows are cleared and the folder stays empty.
            if (tableParam.RowParams.Count <= bgGroupIndexs.Count)
            {
                eventArgs.AddTable.RowParams.Clear();
                return;
            }
            // Also empties the new table when the background table has as many rows as the group
            // table, comparing row counts rather than ids.
            if (bgGroupBlock.Table.RowParams.Count == tableParam.RowParams.Count)
            {
                eventArgs.AddTable.RowParams.Clear();
                return;
            }
            // Only a table that arrived with rows is seeded. Its first row's index-2 group param
            // receives the id of the first group that is not a background group.
            if (eventArgs.AddTable.RowParams.Any())
            {
                int folderGroupId = relation.InitiativeParamCollection.FirstOrDefault(e => 8 == e.Index).ParamId;
                RowItemParam folderItem = eventArgs.AddTable.RowParams.FirstOrDefault();
                var bgIdParam = folderItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).ParamId);

                // Worked case: group ids 0, 1 and 2 with background ids [0, 1] sets the first row
                // to "2". Rows with a missing or non-integer id are skipped, and if no free id is
                // found the row keeps its incoming value.
                for (int index = 0; index < tableParam.RowParams.Count; index++)
                {
                    var folderApI = tableParam.RowParams[index].GetParamByParamId(folderGroupId);
                    int folderIndex = 0;
                    if (folderApI != null && int.TryParse(folderApI.Value, out folderIndex) && !bgGroupIndexs.Contains(folderIndex))
                    {
                        bgIdParam.SetRamValue(folderApI.Value, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 删除一项收藏夹
        /// </summary>
        private void DeleteDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, ComplexLink relation)
        {
            // Accepts only single or batch table deletions, and returns silently for anything
            // else.
            if (args == null)
            {
                return;
            }
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }

            // Param id of the folder id (initiative index 7) stored in each folder table's
            // attached data. It is compared with the folder selection value.
            int folderId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7).ParamId;

            if (args is DeleteTableArgs)
            {
                DeleteTableArgs eventArgs = (args as DeleteTableArgs);
                int folderIndex = 0;
                ParamBase _param = eventArgs.DeletedTable.AttachedData.FirstOrDefault(x => x.Id == folderId);

                // A non-numeric selection is reset to -1. Otherwise, if the deleted table's folder
                // id equals the selection (for example, both "4"), the selection is cleared.
                if (!int.TryParse(homeFloderParam.Value, out folderIndex))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                }
                else if (_param.Value == folderIndex.ToString())
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                BatchDeleteTableArgs eventArgs = (args as BatchDeleteTableArgs);
                int folderIndex = 0;
                // In a batch, a non-numeric selection is reset and the method stops. Otherwise the
                // selection is cleared if any deleted table's folder id string equals it.
                if (!int.TryParse(homeFloderParam.Value, out folderIndex))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
                List<TableParam> DeletedTables = eventArgs.DeletedTables.ToList();
                if (DeletedTables.Exists(x => x.AttachedData.FirstOrDefault(u => u.Id == folderId).Value.Equals(homeFloderParam.Value)))
                {
                    homeFloderParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// 删除收藏夹里面的一个组
        /// </summary>
        private void DeleteDRANONOHomeFloderRow(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            // Accepts only single or batch row deletions.
            if (args == null)
            {
                return;
            }
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template);

            Table2dParam table2dParam = folderBlock.Table2D;

            if (args is DeleteRowArgs)
            {
                DeleteRowArgs eventArgs = (args as DeleteRowArgs);
                var folderId = eventArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                // Stops when the table the row came from has no folder id. Only deletions from the
                // currently selected folder's table affect the group selection.
                if (null == folderId || null == folderId.Value) return;

                if (!homeFloderParam.Value.Equals(folderId.Value)) return;

                // Only rows removed from a folder table of the index-2 block are considered.
                if (eventArgs.CurrentTable.BlockID != relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId) return;

                // The deleted row's group index (initiative index 2) is compared with the selected
                // group.
                ParamBase deleteparamBase = eventArgs.DeletedRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

                if (null == deleteparamBase || null == deleteparamBase.Value)
                    return;

                // If the selected group is the deleted one (for example, both "5"), the group is
                // cleared to -1 and nothing else is checked.
                if (homeGroupParam.Value.Equals(deleteparamBase.Value))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }

                // Otherwise a group value that is not an integer is also reset to -1. A valid,
                // different selection is kept.
                int folderGroupIndex = 0;
                if (!int.TryParse(homeGroupParam.Value, out folderGroupIndex))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                BatchDeleteRowArgs eventArgs = (args as BatchDeleteRowArgs);
                // Batch form: same folder and block checks, then a match against any of the
                // deleted rows.
                var folderId = eventArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 7).ParamId);
                if (null == folderId || null == folderId.Value) return;
                if (!homeFloderParam.Value.Equals(folderId.Value)) return;

                if (eventArgs.CurrentTable.BlockID != relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId) return;

                int folderGroupId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

                List<RowItemParam> DeletedRows = eventArgs.DeletedRows.ToList();
                // Clears the group when any deleted row's index-2 value equals the selected
                // group's value as a string.
                if (DeletedRows.Exists(p => p.GetParamByParamId(folderGroupId).Value.Equals(homeGroupParam.Value)))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                    return;
                }

                int folderGroupIndex = 0;
                if (!int.TryParse(homeGroupParam.Value, out folderGroupIndex))
                {
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// 检查指定文件夹是否被收藏，如果是取消
        /// </summary>
        private bool FavouriteFolderContains(ComplexLink relation, TemplateBase template, string folderindex)
        {
            // Returns true as soon as any table in the favourite block (index 110) targets the
            // given folder through its index-111 param. A table without that param counts as
            // targeting "-1", and the comparison is by string.
            List<ParamBase> attachdataList;
            BlockData t216Tablelock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            for (int i = 0; i < t216Tablelock.Table2D.TableParams.Count; i++)
            {
                attachdataList = t216Tablelock.Table2D.TableParams[i].AttachedData;
                var foldertowhichsave = attachdataList.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                string fi = foldertowhichsave == null ? _noneValue.ToString() : foldertowhichsave.Value;
                if (fi == folderindex)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查所指定背景如果展示，那么背景上之上应该即是
        /// </summary>
        private bool CheckParentVisibility(ComplexLink relation,BlockData folderBlock, ParamBase FatherID)
        {
            // "-1" means there is no parent, so the chain ends as visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            InitiativeParam visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);//67:文件夹可见性
            InitiativeParam parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);//151:父文件夹
            InitiativeParam folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);//152:前置父文件夹

            // Finds the folder whose index-152 id equals the given parent id. A "0" in its
            // index-67 param makes the whole chain hidden; otherwise the check continues with that
            // folder's own parent (index 151). For example, C's parent B is "1" and B's parent A
            // is "0", so C is hidden.
            foreach (var folder in folderBlock.Table2D.TableParams)
            {
                ParamBase folderparam = folder.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId);
                if (folderparam.Value == FatherID.Value)
                {
                    if (folder.AttachedData.FirstOrDefault(x => x.Id == visibility.ParamId).Value == "0")
                    {
                        return false;
                    }
                    else
                        return CheckParentVisibility(relation, folderBlock, folder.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                }
            }
            // A parent id that matches no folder table is treated as visible.
            return true;
        }

        /// <summary>
        /// 更新收藏夹组和收藏夹背景
        /// </summary>
        private void UpdateDRANONOHomeFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            #region 读入数据和数据是否为空检查
            //读入表和参数的数据

            BlockData blockT215 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template);
            // Folder tables of the index-2 block supply the normal folder choices. Each table's
            // name becomes the label, and its index-7 param becomes the key.
            Table2dParam table2dParam = blockT215.Table2D;

            int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7).ParamId;

            // The folder selection param whose range and value this method rebuilds.
            ParamBase currentFloderParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);

            //将None添加到可以设置的folder最为开始选项
            Dictionary<string, string> values = new Dictionary<string, string>();

            // "None" is added first, so the -1 key is always present and any selection can fall
            // back to it.
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

            // A folder is listed only if its own visibility param is not "0" and
            // CheckParentVisibility accepts its parent chain. A folder without an id is keyed as
            // -1, and on duplicate keys the first table keeps its entry.
            for (int i = 0; i < table2dParam.TableParams.Count; i++)
            {
                if (!table2dParam.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == FolderVisiblity).Value.Equals("0"))
                {
                    ParamBase foldervisible = blockT215.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);
                    if (CheckParentVisibility(relation, blockT215, foldervisible))
                    {
                        string folderId = (table2dParam.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID) == null) ? _noneValue.ToString() : table2dParam.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID).Value;
                        if (!values.ContainsKey(folderId))
                        {
                            values.Add(folderId, table2dParam.TableParams[i].Name);
                        }
                    }
                }
            }

            int currentFolderIndex = 0;

            // A non-integer selection is treated as -1 before it is checked against the new keys.
            if (!int.TryParse(currentFloderParam.Value, out currentFolderIndex))
            {
                currentFolderIndex = _noneValue;
            }

            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);//favourite开关参数

            // The index-120 param acts as the favourite switch; only the value "1" adds favourite
            // tables to the folder list.
            ParamBase favourite = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);

            //收藏夹的时候 收藏区域的相应可见背景APID的相应选项
            if (favourite.Value == "1")
            {
                // Favourite tables of the index-110 block are offered as folders, keyed by their
                // index-111 target and labelled with the table name.
                BlockData t115Table = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);

                for (int i = 0; i < t115Table.Table2D.TableParams.Count; i++)
                {
                    string tableName = t115Table.Table2D.TableParams[i].Name;

                    // Unnamed tables, tables lacking the index-110 param, and tables whose
                    // index-110 value is "0" are skipped.
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        List<ParamBase> attrList = t115Table.Table2D.TableParams[i].AttachedData;
                        ParamBase favourdefaultname = attrList.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 110).ParamId);
                        if (null == favourdefaultname)
                            continue;
                        if (favourdefaultname.Value.Equals("0"))
                            continue;

                        List<ParamBase> attachdataList = t115Table.Table2D.TableParams[i].AttachedData;
                        var foldertowhichsave = attachdataList.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                        // A missing target becomes -1, which already exists, so such a table adds
                        // no entry. A target already listed also keeps its earlier label.
                        string fi = foldertowhichsave == null ? _noneValue.ToString() : foldertowhichsave.Value;
                        if (!values.ContainsKey(fi))
                        {
                            values.Add(fi, tableName);
                        }
                    }
                }
            }

            // A selection missing from the new keys falls back to none. For example, value "3"
            // with keys {-1, 1, 2} becomes "-1".
            if (!values.ContainsKey(currentFolderIndex.ToString()))
            {
                currentFolderIndex = _noneValue;
            }
            //设置参数
            currentFloderParam.SetRange(values, true);
            // The range is replaced before the value is written, so the written value is one of
            // the keys just set.
            currentFloderParam.SetRamValue(currentFolderIndex.ToString(), false);
            #endregion
        }

        /// <summary>
        /// 获取组别对应的Alias
        /// </summary>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Returns an empty string when the block, its table or its rows are missing, or when
            // no row matches. Callers treat the empty string as "skip this group".
            string result = string.Empty;
            if (null == _groupBlock || null == _groupBlock.Table || null == _groupBlock.Table.RowParams)
            {
                return result;
            }
            // The first row whose StaticGroupIDParamId value equals index wins. The alias is the
            // UI text of that row's aliasParamId param.
            RowItemParam matchedRowParam = _groupBlock.Table.RowParams.FirstOrDefault(row =>
               {
                   ParamBase groupIdParam = row.GetParamByParamId(StaticGroupIDParamId);
                   return groupIdParam != null && int.Parse(groupIdParam.Value) == index;
               });
            if (null == matchedRowParam)
            {
                return result;
            }
            ParamBase aliasParam = matchedRowParam.GetParamByParamId(aliasParamId);
            if (null != aliasParam)
            {
                result = aliasParam.UiValue;
            }
            return result;
        }

        /// <summary>
        /// 获取收藏夹组列表映射
        /// </summary>
        private Dictionary<int, string> GetFavouriteAPList(ComplexLink relation, TemplateBase template, string foldername)
        {
            // Maps group id to alias for the favourite table whose name equals foldername. The
            // caller passes the folder's UI text, which UpdateDRANONOHomeFloderParam took from the
            // favourite table names.
            Dictionary<int, string> favouriteAC = new Dictionary<int, string>();

            BlockData blockT115 = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            TableParam currenttableT115param = blockT115.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);
            BlockData t211Table = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template);
            // Index 0 gives the alias param and index 8 gives the group id param, the same pairing
            // GetGroupListAliases uses.
            int _StaticGroupIndexParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId;
            int _StaticGroupParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 8 == e.Index).ParamId;
            foreach (RowItemParam currenttableTrow in currenttableT115param.RowParams)
            {
                // Only rows whose index-112 value parses as an integer are considered, and among
                // those, rows whose index-113 value is "2" are skipped.
                var groupid = currenttableTrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 112).ParamId);
                int apid = 0;
                if (groupid != null)
                {
                    if (int.TryParse(groupid.Value, out apid))
                    {
                        ParamBase paramTYPE = currenttableTrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId);
                        if (paramTYPE.Value.Equals("2")) continue;

                        int apfolder = 0;
                        ParamBase appanel = currenttableTrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                        // The index-114 value selects one of two fixed block ids: "0" gives 12 and
                        // "1" gives 561. Any other value leaves 0, which matches no block.
                        if (appanel.Value == "0")
                        {
                            apfolder = 12;
                        }
                        else if (appanel.Value == "1")
                        {
                            apfolder = 561;
                        }

                        // A row counts only when the selected id equals the group block's ID. For
                        // example, if that block's ID is 12, only rows with index-114 "0" count.
                        if (t211Table.ID == apfolder)
                        {
                            var groupindex = currenttableTrow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 115).ParamId);
                            int index = 0;
                            // The index-115 value is the group id. Non-integer values are skipped,
                            // and for repeated ids the first row wins.
                            if (null != groupindex && int.TryParse(groupindex.Value, out index) && !favouriteAC.ContainsKey(index))
                            {
                                string alias = GetGroupAlias(t211Table, index, _StaticGroupIndexParamId, _StaticGroupParamId);
                                // Groups with no alias in the group table are left out.
                                if (alias != string.Empty)
                                {
                                    favouriteAC.Add(index, alias);
                                }
                            }
                        }
                    }
                }
            }
            return favouriteAC;
        }

        /// <summary>
        /// 删除收藏夹里面的所有组
        /// </summary>
        private void DeleteAllFavouriteGroup(ComplexLink relation, TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            // For each favourite table that targets folderindex through index 111, removes from
            // the group range every non-none key that matches one of the table's rows. A match
            // needs the row's index-112 value equal to the key and its index-114 value equal to
            // "1". The group is then reset to -1.
            BlockData t115Tablelock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template);
            List<ParamBase> attachdataList;
            for (int i = 0; i < t115Tablelock.Table2D.TableParams.Count; i++)
            {
                attachdataList = t115Tablelock.Table2D.TableParams[i].AttachedData;
                var foldertowhichsave = attachdataList.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                int fi = foldertowhichsave == null ? _noneValue : (int.Parse(foldertowhichsave.Value));
                if (fi == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // Works on a copy of the range so the param's own collection is not
                        // changed while it is being read. The result is applied through SetRange
                        // afterwards.
                        var sourceCollectionValues = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        // t advances only when nothing is removed, because removing an entry
                        // shifts the next one into position t.
                        for (int t = 0; t < sourceCollectionValues.Count; )
                        {
                            var item = sourceCollectionValues.ElementAt(t);
                            if (item.Key != _noneValue.ToString()
                                && t115Tablelock.Table2D.TableParams[i].RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 112).ParamId).Value.Equals(item.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 114).ParamId).Value.Equals("1")))
                            {
                                sourceCollectionValues.Remove(item.Key);
                            }
                            else
                            {
                                t++;
                            }
                        }
                        homeGroupParam.SetRange(sourceCollectionValues, true);
                    }
                    // The group is reset for every matching favourite table, whether or not a
                    // range existed.
                    homeGroupParam.SetRamValue(_noneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// 刷新收藏夹和文件夹，避免当前的文件选项不在列表中
        /// </summary>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            ParamBase favourite, floderPanel;
            #region 如果当前是Favorite
            // When the favourite switch is "1", favourite folders are legitimate choices, so
            // nothing is filtered.
            InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);//favourite开关参数

            favourite = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);

            if (favourite.Value == "1")
            {
                return;
            }
            #endregion

            #region 如果当前是从库里面选择的
            floderPanel = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 120).ParamId);

            // This branch runs when the index-120 param's value is "0".
            if (floderPanel.Value == "0")
            {
                ParamBase folderid = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                ParamBase FatherID = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                int folderIndex = _noneValue;

                // A non-numeric folder or a "none" folder has nothing to filter.
                if (!int.TryParse(folderid.Value, out folderIndex))
                {
                    folderIndex = _noneValue;
                }

                if (folderIndex == _noneValue)
                {
                    return;
                }

                // If the selected folder is also a favourite target, every favourite target is
                // removed from the folder range, the folder is reset, and that folder's favourite
                // groups are stripped from the group range. For example, targets 2 and 4 with
                // selection 2 removes keys 2 and 4 and sets "-1".
                if (FavouriteFolderContains(relation, template, folderIndex.ToString()))
                {
                    if (folderid.CollectionRange != null)
                    {
                        var sourceCollectionValues = new Dictionary<string, string>(folderid.CollectionRange.Values);
                        // Same index-advancing removal loop as in DeleteAllFavouriteGroup. Each
                        // candidate key is tested with FavouriteFolderContains.
                        for (int t = 0; t < sourceCollectionValues.Count; )
                        {
                            KeyValuePair<string, string> item = sourceCollectionValues.ElementAt(t);
                            if (FavouriteFolderContains(relation, template, item.Key))
                            {
                                sourceCollectionValues.Remove(item.Key);
                            }
                            else
                            {
                                t++;
                            }
                        }
                        folderid.SetRange(sourceCollectionValues, true);
                    }
                    folderid.SetRamValue(_noneValue.ToString(), false);
                    // Receives the folder index read before the reset, so the groups of the old
                    // selection are the ones removed.
                    DeleteAllFavouriteGroup(relation, template, folderIndex, FatherID);
                }
            }
            #endregion
        }

        /// <summary>
        /// 设置收藏夹组的值和每个收藏夹的值
        /// </summary>
        private void UpdateDRANONOHomeGroupParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            #region 读入文件和数据
            ParamBase folderparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);

            int currentFloderIndex = 0;

            // A non-integer folder value is written back as -1 and treated as none for the rest of
            // this method.
            if (!int.TryParse(folderparam.Value, out currentFloderIndex))
            {
                folderparam.SetRamValue(_noneValue.ToString(), false);

                currentFloderIndex = _noneValue;
            }

            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template);

            Table2dParam table2dParam = folderBlock.Table2D;

            Dictionary<string, string> values = new Dictionary<string, string>();

            // "None" is added first so the group can always fall back to -1.
            values.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

            // Groups are listed only for a real folder id. A none folder leaves the range with
            // only "None".
            if (currentFloderIndex >= 0)
            {
                int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7).ParamId;

                #region 获取指定AP的数据
                // Finds the folder table whose index-7 id equals the selected folder.
                TableParam currenttableTrow = table2dParam.TableParams.FirstOrDefault(r =>
                {
                    ParamBase folderIndex = r.AttachedData.FirstOrDefault(p => p.Id == _StaticFolderID);
                    return folderIndex != null && int.Parse(folderIndex.Value) == currentFloderIndex;
                });
                // Group rows (index 0 block), background group ids (index 4 block) and the group
                // id param (index 8) needed to build the list.
                BlockData t216Lock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template);
                TableParam currenttableIndextable = t216Lock.Table;

                BlockData t215Lock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 4 == e.Index).BlockId, template);
                List<int> bgGroupIndexs = GetBgGroupIndexs(t215Lock.Table, relation);
                int _StaticGroupParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId;

                // No folder table has this id, so the selection can only be a favourite. With the
                // switch on, its groups come from the favourite table named by the folder's UI
                // text.
                if (null == currenttableTrow)
                {
                    InitiativeParam favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);//favourite开关参数

                    ParamBase favourite = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);

                    if (favourite.Value == "1")
                    {
                        var groupList = GetFavouriteAPList(relation, template, folderparam.UiValue);
                        groupList.ToList().ForEach(pair =>
                        {
                            values.Add(pair.Key.ToString(), pair.Value);
                        });
                    }
                }
                else
                {
                    // For each row of the selected folder table, the index-2 group index must be
                    // an integer and match a group row by its index-8 id. The row's visibility
                    // must not be "2", and the id must not be a background group.
                    for (int i = 0; i < currenttableTrow.RowParams.Count; i++)
                    {
                        ParamBase paramTIndex = currenttableTrow.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

                        if (null != paramTIndex)
                        {
                            int index = 0;

                            if (int.TryParse(paramTIndex.Value, out index))
                            {
                                RowItemParam rowItemParam = currenttableIndextable.RowParams.FirstOrDefault(row =>
                                  {
                                      ParamBase groupIdParam = row.GetParamByParamId(_StaticGroupParamId);
                                      return groupIdParam != null && int.Parse(groupIdParam.Value) == index;
                                  });
                                if (null != rowItemParam)
                                {
                                    ParamBase paramTVisib = currenttableTrow.RowParams[i].GetParamByParamId(FolderGroupVisiblity);
                                    if (null != paramTVisib && !paramTVisib.Value.Equals("2") && !bgGroupIndexs.Contains(index))
                                    {
                                        // The label comes from the group row's index-0 UI text,
                                        // and the key from its index-8 value. When the same key
                                        // appears twice, the first entry is kept.
                                        ParamBase paramBase = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                                        if (null != paramBase)
                                        {
                                            ParamBase _param = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
                                            string groupBI = (_param == null) ? _noneValue.ToString() : _param.Value;

                                            if (!values.ContainsKey(groupBI))
                                            {
                                                values.Add(groupBI, paramBase.UiValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            // The group parameter gets the new range whatever the folder state is.
            ParamBase resultParamBase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            resultParamBase.SetRange(values, true);

            // With no folder, the group is forced to none.
            if (folderparam.Value.Equals(_noneValue.ToString()))
            {
                resultParamBase.SetRamValue(_noneValue.ToString(), false);

                return;
            }

            int groupindex = _noneValue;

            // A non-numeric group value, or one missing from the new keys, falls back to -1. For
            // example, keys {-1, 0, 2} keep "2" but turn "1" into "-1".
            if (!int.TryParse(resultParamBase.Value, out groupindex))
            {
                groupindex = _noneValue;
            }

            if (!values.ContainsKey(groupindex.ToString()))
            {
                groupindex = _noneValue;
            }

            resultParamBase.SetRamValue(groupindex.ToString(), false);
            #endregion
        }

        /// <summary>
        /// 设置文件夹预选的Group列表
        /// </summary>
        private void UpdateFloderPreDefaultGroupParam(TableParam folderTable, ComplexLink relation, Dictionary<int, string> groupListAliases)
        {
            // Fills only the range of the folder table's default-group param (passivity index 1).
            // That param's current value is not adjusted here.
            Dictionary<string, string> groupValues = new Dictionary<string, string>();

            // A null table or relation leaves the table untouched.
            if (null == folderTable || null == relation)
            {
                return;
            }

            groupValues.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));

            // An empty alias map leaves only "None" in the range.
            if (null != groupListAliases && groupListAliases.Any())
            {
                int groupIndexId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
                foreach (RowItemParam rowItemParam in folderTable.RowParams)
                {
                    // Each row's group index (initiative index 2) must be an integer that the
                    // alias map knows.
                    var groupIndexParam = rowItemParam.GetParamByParamId(groupIndexId);

                    if (null != groupIndexParam)
                    {
                        int index = 0;

                        if (int.TryParse(groupIndexParam.Value, out index))
                        {
                            if (groupListAliases.ContainsKey(index))
                            {
                                ParamBase paramTVisib = rowItemParam.GetParamByParamId(FolderGroupVisiblity);
                                // Rows whose visibility param is "2" are excluded. Unlike the
                                // group list, background groups are not filtered here.
                                if (null != paramTVisib && !paramTVisib.Value.Equals("2"))
                                {
                                    if (!groupValues.ContainsKey(index.ToString()))
                                    {
                                        // For example, rows with group indexes 0 and 5 and aliases
                                        // {0: "Main", 1: "Side"} give the range {-1: None, 0:
                                        // "Main"}.
                                        groupValues.Add(index.ToString(), groupListAliases[index]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The target param sits in the folder table's attached data, not in a row.
            ParamBase defaultValueParam = folderTable.AttachedData.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            defaultValueParam.SetRange(groupValues, true);
        }

        /// <summary>
        /// 获取窗口所有组别
        /// </summary>
        private Dictionary<int ,string> GetGroupListAliases(TemplateBase template,ComplexLink relation)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();

            BlockData groupBlock = BlockDataFactory.Instance.FindBlockData( relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template);

            // Returns an empty map when the group block, its table or its rows are missing.
            if (null == groupBlock || null == groupBlock.Table || !groupBlock.Table.RowParams.Any())
            {
                return result;
            }
            // Key from the group row's index-8 param, label from the UI text of its index-0 param.
            // Rows missing either param, or with a non-integer id, are skipped.
            int _StaticGroupParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId;
            int _StaticGroupIndexParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId;
            foreach (var row in groupBlock.Table.RowParams)
            {
                var idParam = row.GetParamByParamId(_StaticGroupParamId);
                var aliasParam = row.GetParamByParamId(_StaticGroupIndexParamId);
                if (null != idParam && null != aliasParam)
                {
                    int index = 0;
                    if (int.TryParse(idParam.Value, out index))
                    {
                        // Group ids must be unique within the group table, because Dictionary.Add
                        // throws ArgumentException on a repeated key.
                        result.Add(index,aliasParam.UiValue);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 读取背景组
        /// </summary>
        private List<int> GetBgGroupIndexs(TableParam bgGroupTable, ComplexLink relation)
        {
            // Returns an empty list for a null table or relation.
            List<int> result = new List<int>();

            if (null == bgGroupTable || null == relation)
            {
                return result;
            }

            // Collects the integer value of each row's index-4 param. Non-numeric or missing
            // values are skipped and duplicates are kept, so the count equals the number of rows
            // that parse, which AddDRANONOHomeFloderTable compares against the group table's row
            // count.
            foreach (var row in bgGroupTable.RowParams)
            {
                var param = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 4 == e.Index).ParamId);

                if (null != param)
                {
                    int index = 0;

                    if (int.TryParse(param.Value, out index))
                    {
                        result.Add(index);
                    }
                }
            }
            return result;
        }
    }
}
