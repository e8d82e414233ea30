/*
 * Keeps a folder selection parameter and its dependent group selection parameter consistent with
 * the template's folder, group-list and favourite tables as they are edited.
 * AppliedPassivityParamRule is the entry point. With no event args it initializes every range.
 * Otherwise it checks the event type and the block that event touched, runs any event-specific
 * cleanup, and then rebuilds. Each rebuild calls UpdateDRANONOHomeFloderParam,
 * UpdateDRANONOHomeGroupParam and RefreshFolderAndGroup in that order, because the group range is
 * derived from the folder value the first step has just validated. Every block and parameter ID is
 * found in the relation's collections by its Index field, and each range built here starts with
 * the -1 key for the localized None entry.
 */
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// LORBENO DRANONOHomeParamRule
    /// </summary>
    public class DRANONOHomeParamRule : ComlpexRuleBase
    {
        #region 静态参数ID
        /// <summary>
        /// Key of the None entry placed first in every range this rule builds. A selection that
        /// fails to parse, or is no longer in its rebuilt range, is reset to this value, so -1 also
        /// stands for nothing selected.
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// 该文件夹的可见性
        /// </summary>
        private readonly int FolderVisiblity = 154;

        /// <summary>
        /// 该文件夹分组的可见性
        /// </summary>
        private readonly int FolderGroupVisiblity = 233;
        #endregion
        /// <summary>
        /// 获取联动产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Wap; ;
        }

        /// <summary>
        /// 获取联动标识
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4023;
        }

        /// <summary>
        /// Returns null when any input is missing or empty, and on initialization. Otherwise it
        /// returns a list of the params the event changed, which is empty when the event touched
        /// none of the watched blocks or params. Branches that only need the shared rebuild set
        /// isMatch. Branches that rebuild for themselves add to returnList directly and leave
        /// isMatch false, so the rebuild at the end does not run a second time and the params are
        /// not added twice.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Template is required here even though it defaults to null, because every block
            // lookup below resolves its block ID against it.
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
            {
                return null;
            }
            //初始化
            if (args == null)
            {
                // Null args is the initialization pass. It builds the folder range, then the group
                // range for the folder value that range accepted, then removes favourite entries
                // if the favourite switch is "0" and a favourite folder is selected.
                UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                //刷新前置缺省分组
                var groupListAliases = GetGroupListAliases(template, relation);
                var folderTable = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId, template, false).
                    Table2D;
                foreach (TableParam TableParam in folderTable.TableParams)
                {
                    UpdateFloderPreDefaultGroupParam(TableParam, relation, groupListAliases);
                }
                // Nothing is returned on initialization, because the ranges and values were set in
                // place on the params themselves.
                return null;
            }

            var isMatch = false;
            var returnList = new List<ParamBase>();
            //值发生改变
            if (args is ValueChangedArgs)
            {
                var vc = args as ValueChangedArgs;
                // A value change matters only when the changed param is one of the initiative
                // params at Index 3, 5, 6, 110, 113, 116, 120 or 151. Examples are the folder
                // selection (Index 5) and the favourite switch (Index 120), which both feed the
                // ranges rebuilt below.
                if (vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 3 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 6 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 120 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 113 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 116 == x.Index).ParamId)
                    || vc.CurrentParamBase.Id.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 151 == x.Index).ParamId))
                {
                    isMatch = true;
                }
            }
            //当前表格的行发生改变
            else if (args is RowChangedArgs)
            {
                var rdc = args as RowChangedArgs;

                // A row change in the group-list block (Index 0), the folder block (Index 2) or
                // the favourite block (Index 110) triggers the shared rebuild.
                if (rdc.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 0).BlockId)
                    || (rdc.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId)
                    || rdc.CurrentTable.BlockID.Equals(
                    relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId)))
                {
                    isMatch = true;
                }
            }
            //贴片行添加
            else if (args is AddRowArgs)
            {
                var ar = args as AddRowArgs;

                // Rows added to a folder table or a favourite table need only the shared rebuild
                // at the end.
                if (ar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId)
                    || ar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
                else {
                    //适配贴片行添加
                    if (ar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 4 == x.Index).BlockId))
                    {
                        // Rows added to the group block (Index 4) change which groups count as
                        // defaults, so the group range can change. The group's display text is
                        // captured before the rebuild and mapped back to a key afterwards. If the
                        // group showed "B" under key "3" and the rebuilt range lists "B" under key
                        // "5", the value becomes "5". If no entry shows "B", it becomes -1.
                        var folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                        var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                        var i = favouriteFolderIndex.UiValue;
                        UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                        UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                        RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                        // The key lookup runs only when the range reports the captured text.
                        // FirstOrDefault takes the first key whose text matches, so repeated
                        // aliases resolve to the earliest entry.
                        if (favouriteFolderIndex.CollectionRange != null && favouriteFolderIndex.CollectionRange.ContainsUiValue(i))
                            favouriteFolderIndex.SetRamValue(favouriteFolderIndex.CollectionRange.Values.FirstOrDefault((p) => p.Value == i).Key.ToString(), false);
                        else
                            favouriteFolderIndex.SetRamValue(_noneValue.ToString(), false);
                        // isMatch stays false here, so these two params are the whole result and
                        // the rebuild at the end of the method is skipped.
                        returnList.Add(folderListParamBase);
                        returnList.Add(favouriteFolderIndex);
                    }
                }
            }
            //批量贴片行添加
            else if (args is BatchAddRowArgs)
            {
                // A batch row addition follows the same rules as a single addition, including
                // restoring the group by display text when the group block (Index 4) grows.
                var bar = args as BatchAddRowArgs;
                if (bar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId)
                    || bar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
                else {
                    //适配贴片行添加
                    if (bar.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 4 == x.Index).BlockId))
                    {
                        var folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                        var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                        var i = favouriteFolderIndex.UiValue;
                        UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                        UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                        RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                        if (favouriteFolderIndex.CollectionRange != null && favouriteFolderIndex.CollectionRange.ContainsUiValue(i))
                            favouriteFolderIndex.SetRamValue(favouriteFolderIndex.CollectionRange.Values.FirstOrDefault((p) => p.Value == i).Key.ToString(), false);
                        else
                            favouriteFolderIndex.SetRamValue(_noneValue.ToString(), false);
                        returnList.Add(folderListParamBase);
                        returnList.Add(favouriteFolderIndex);
                    }
                }
            }
            //贴片行删除
            else if (args is DeleteRowArgs)
            {
                var dr = args as DeleteRowArgs;
                // Deleting rows from the group-list block (Index 0) can remove aliases that the
                // group range showed. The group selection is therefore restored by display text
                // after the rebuild, or set to -1 when that text is gone.
                if (dr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 0).BlockId))
                {
                    var dr_folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var dr_currentFavouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    var i = dr_currentFavouriteFolderIndex.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (dr_currentFavouriteFolderIndex.CollectionRange != null && dr_currentFavouriteFolderIndex.CollectionRange.ContainsUiValue(i))
                        dr_currentFavouriteFolderIndex.SetRamValue(dr_currentFavouriteFolderIndex.CollectionRange.Values.FirstOrDefault((p) => p.Value == i).Key.ToString(), false);
                    else
                        dr_currentFavouriteFolderIndex.SetRamValue(_noneValue.ToString(), false);

                    returnList.Add(dr_folderListParamBase);
                    returnList.Add(dr_currentFavouriteFolderIndex);
                }
                else if (dr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    // A row deleted from a folder table can take the selected group with it.
                    // DeleteDRANONOHomeFloderRow sets the group to -1 in that case, and then the
                    // shared rebuild runs.
                    var folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    DeleteDRANONOHomeFloderRow(folderListParamBase, favouriteFolderIndex, args, relation, template);
                    isMatch = true;
                }
                else if (dr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    // A deletion in the favourite block (Index 110) needs only the shared rebuild.
                    isMatch = true;
                }
            }
            //批量贴片行删除
            else if (args is BatchDeleteRowArgs)
            {
                var bdr = args as BatchDeleteRowArgs;
                // Batch row deletions are handled like single ones, with every deleted row
                // considered.
                if (bdr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 0).BlockId))
                {
                    var folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    var i = favouriteFolderIndex.UiValue;
                    UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                    if (favouriteFolderIndex.CollectionRange != null && favouriteFolderIndex.CollectionRange.ContainsUiValue(i))
                        favouriteFolderIndex.SetRamValue(favouriteFolderIndex.CollectionRange.Values.FirstOrDefault((p) => p.Value == i).Key.ToString(), false);
                    else
                        favouriteFolderIndex.SetRamValue(_noneValue.ToString(), false);

                    returnList.Add(folderListParamBase);
                    returnList.Add(favouriteFolderIndex);
                }
                else if (bdr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    var folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    DeleteDRANONOHomeFloderRow(folderListParamBase, favouriteFolderIndex, args, relation, template);
                    isMatch = true;
                }
                else if (bdr.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
            }
            //增加表
            else if (args is AddTableArgs)
            {
                var adt = args as AddTableArgs;
                if (adt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    // A new folder table first has its rows adjusted by AddDRANONOHomeFloderTable
                    // and then gets its own pre-default group range. Only the added table's range
                    // is built here; the other folder tables keep theirs.
                    AddDRANONOHomeFloderTable(args, relation, template);
                    var groupListAliases = GetGroupListAliases(template, relation);
                    UpdateFloderPreDefaultGroupParam(adt.AddTable, relation, groupListAliases);
                    isMatch = true;
                }
                else if (adt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
            }
            //删除表
            else if (args is DeleteTableArgs)
            {
                var dt = args as DeleteTableArgs;
                if (dt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    // If the deleted table is the selected folder, the folder selection is reset
                    // to -1. The shared rebuild then finds the folder value at "-1" and sets the
                    // group to -1 as well.
                    var dt_folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var dt_currentFavouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    DeleteDRANONOHomeFloderTable(dt_folderListParamBase, dt_currentFavouriteFolderIndex, args, relation);
                    isMatch = true;
                }
                else if (dt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
            }
            //批量删除表
            else if (args is BatchDeleteTableArgs)
            {
                var bdt = args as BatchDeleteTableArgs;
                if (bdt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    // A batch table deletion resets the folder when any of the deleted tables is
                    // the selected folder.
                    var bdt_folderListParamBase = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var bdt_currentFavouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    DeleteDRANONOHomeFloderTable(bdt_folderListParamBase, bdt_currentFavouriteFolderIndex, args, relation);
                    isMatch = true;
                }
                else if (bdt.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
            }
            //对贴片表进行排序
            else if (args is Table2DMoveArgs)
            {
                var tm = args as Table2DMoveArgs;

                if (tm.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).BlockId))
                {
                    // Moving folder tables does not change their Index 7 keys, so the folder
                    // selection survives the move. MoveDRANONOHomeFloderTable only resets a
                    // non-numeric folder value, and the rebuild then lists the folders in their
                    // new order.
                    var floderListParam = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                    var favouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                    MoveDRANONOHomeFloderTable(floderListParam, favouriteFolderIndex, args);
                    isMatch = true;
                }
                else if (tm.CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault((x) => 110 == x.Index).BlockId))
                {
                    isMatch = true;
                }
            }

            if (isMatch)
            {
                // This is the shared rebuild for every matched event. It returns the folder and
                // group params as the changed pair.
                UpdateDRANONOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                UpdateDRANONOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);
                var outFloderindex = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                var FavouriteFolderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                returnList.Add(outFloderindex);
                returnList.Add(FavouriteFolderIndex);
            }
            return returnList;
        }
        private void MoveDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args)
        {
            // Handles a folder table move by checking only the folder selection value. Text that
            // does not parse as an integer becomes -1; a numeric value is left unchanged.
            if (args == null)
            {
                return;
            }
            if (!(args is Table2DMoveArgs))
            {
                return;
            }
            var tm = args as Table2DMoveArgs;
            var index = tm.CurrentTable2dParam.TableParams.IndexOf(tm.CurrentTable);
            var folderindex = 0;
            if (!int.TryParse(homeFloderParam.Value, out folderindex))
            {
                homeFloderParam.SetRamValue((_noneValue).ToString(), false);
            }

        }
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, Config.ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is AddTableArgs))
            {
                return;
            }
            // floderTable is the group-list table (Index 0), and groupBlock holds the default
            // groups, whose Index 4 values GetBgGroupIndexs collects.
            var floderTable = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 0).BlockId, template, false).Table;
            var groupBlock = BlockDataFactory.Instance.FindBlockData(
               relation.InitiativeParamCollection.FirstOrDefault((e) => 4 == e.Index).BlockId, template, false);
            var defaultIndexs = GetBgGroupIndexs(groupBlock.Table, relation);
            var args_add = args as AddTableArgs;
            // When the group list has no more rows than there are default indexes, no non-default
            // group is left for the new folder, so its rows are cleared. For example, 3 group-list
            // rows against 3 default indexes clears them. The rows are also cleared when the
            // default block has exactly as many rows as the group list.
            if (floderTable.RowParams.Count <= defaultIndexs.Count)
            {
                args_add.AddTable.RowParams.Clear();
            }
            else if (groupBlock.Table.RowParams.Count == floderTable.RowParams.Count)
            {
                args_add.AddTable.RowParams.Clear();
            }
            else if (args_add.AddTable.RowParams.Any())
            {
                // Only the first row of the new table is assigned. Its Index 2 param receives the
                // Index 8 static group index of the first group-list row whose value parses and is
                // not a default. With group-list values 0, 1 and 4 and defaults 0 and 1, the row
                // gets "4". If every value is a default or unparsable, the row keeps what it had.
                var folderGroupIndexParam = args_add.AddTable.RowParams.FirstOrDefault().GetParamByParamId(
                                relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).ParamId);
                var folderGroupIndexId = relation.InitiativeParamCollection.FirstOrDefault((e) => 8 == e.Index).ParamId;
                for (int index = 0; index < floderTable.RowParams.Count; index++)
                {
                    var bgGroupParam = floderTable.RowParams[index].GetParamByParamId(folderGroupIndexId);

                    var groupIndex = 0;
                    if (bgGroupParam != null && int.TryParse(bgGroupParam.Value, out groupIndex) && !defaultIndexs.Contains(groupIndex))
                    {
                        folderGroupIndexParam.SetRamValue(bgGroupParam.Value, false);
                        break;
                    }
                }
            }
        }
        private void DeleteDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, Config.ComplexLink relation)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }
            // Resets the folder selection to -1 when the deleted table, or any table in a batch,
            // carries the selected folder's static index as its Index 7 AttachedData value. It
            // also resets a selection that is not numeric. Any other selection is left for the
            // rebuild to check against the new range.
            var floderListIndexID = relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 7).ParamId;
            if (args is DeleteTableArgs)
            {
                var delt = (args as DeleteTableArgs);
                var folderindex = 0;
                var outfloderindex = delt.DeletedTable.AttachedData.FirstOrDefault((x) => x.Id == floderListIndexID);
                if (!int.TryParse(homeFloderParam.Value, out folderindex))
                {
                    homeFloderParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
                else if (outfloderindex.Value == folderindex.ToString())
                {
                    homeFloderParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var bdelt = (args as BatchDeleteTableArgs);
                var folderindex = 0;
                if (!int.TryParse(homeFloderParam.Value, out folderindex))
                {
                    homeFloderParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
                else
                {
                    // A batch deletion compares the raw selection text with each deleted table's
                    // Index 7 value.
                    bool isResetToDefault = bdelt.DeletedTables.ToList().Exists((x) => x.AttachedData.FirstOrDefault((u) => u.Id == floderListIndexID).Value.Equals(homeFloderParam.Value));
                    if (isResetToDefault)
                    {
                        homeFloderParam.SetRamValue((_noneValue).ToString(), false);
                    }
                }
            }

        }

        private void DeleteDRANONOHomeFloderRow(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, Config.ComplexLink relation, TemplateBase template)
        {
            if (args == null)
            {
                return;
            }
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }
            // Clears the group selection after rows are removed from a folder table, but only when
            // that table is the selected folder, meaning its Index 7 AttachedData value equals the
            // folder selection. The group becomes -1 if a deleted row's group index (Index 2)
            // equals the group selection, or if the group value is not numeric. Otherwise the
            // group is left for the later rebuild to check.
            var _BlockId = relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId;
            var floderTable = BlockDataFactory.Instance.FindBlockData(_BlockId, template, false).Table2D;
            if (args is DeleteRowArgs)
            {
                var drr = (args as DeleteRowArgs);
                var outfloderindex = drr.CurrentTable.AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 7).ParamId);
                // A table with no static folder index, or one that is not the selected folder,
                // cannot hold the selected group, so nothing changes.
                if ((outfloderindex == null || outfloderindex.Value == null) || !homeFloderParam.Value.Equals(outfloderindex.Value))
                {
                    return;
                }
                var deleteIndex = drr.CurrentTable.BlockID;
                if (!deleteIndex.Equals(relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId))
                {
                    return;
                }
                var deletedRow = drr.DeletedRow.GetParamByParamId((relation.InitiativeParamCollection
                      .FirstOrDefault((x) => x.Index == 2).ParamId));
                if (deletedRow == null || deletedRow.Value == null)
                {
                    return;
                }
                // For example, folder 2 is selected with group "5". Deleting the row of folder 2
                // whose Index 2 value is "5" sets the group to -1.
                if (homeGroupParam.Value.Equals(deletedRow.Value))
                {
                    homeGroupParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
                var index = 0;
                if (!int.TryParse(homeGroupParam.Value, out index))
                {
                    homeGroupParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var bdr = (args as BatchDeleteRowArgs);
                var todeleteFolderParamBase = bdr.CurrentTable.AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 7).ParamId);
                if ((todeleteFolderParamBase == null || todeleteFolderParamBase.Value == null)
                    || !homeFloderParam.Value.Equals(todeleteFolderParamBase.Value))
                {
                    return;
                }
                var deleteIndex = bdr.CurrentTable.BlockID;
                if (!deleteIndex.Equals(relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId))
                {
                    return;
                }
                int folderGroupId = relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 2).ParamId;
                // One deleted row carrying the selected group index is enough to clear the group.
                if (bdr.DeletedRows.ToList().Exists((p) => p.GetParamByParamId(folderGroupId).Value.Equals(homeGroupParam.Value)))
                {
                    homeGroupParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }
                var index = 0;
                if (!int.TryParse(homeGroupParam.Value, out index))
                {
                    homeGroupParam.SetRamValue((_noneValue).ToString(), false);
                    return;
                }

            }
        }
        private bool FavouriteFolderContains(Config.ComplexLink relation, TemplateBase template, string folderindex)
        {
            // Reports whether any table in the favourite block (Index 110) carries the given key
            // as its Index 111 AttachedData value. A table that lacks that param counts as "-1",
            // so asking for "-1" matches such tables. The comparison is on exact text.
            var groupBlock = BlockDataFactory.Instance.FindBlockData(
              relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 110).BlockId, template, false);
            for (int index = 0; index < groupBlock.Table2D.TableParams.Count; index++)
            {
                var folderIndex = groupBlock.Table2D.TableParams[index].AttachedData
                    .FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 111).ParamId);
                if (((folderIndex == null) ? _noneValue.ToString() : folderIndex.Value) == folderindex)
                {
                    return true;
                }
            }
            return false;
        }
        private void DeleteAllFavouriteGroup(Config.ComplexLink relation, TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            // For each favourite table whose Index 111 value equals the given folder, this removes
            // from the group param's range every key that one of that table's rows lists as its
            // Index 112 value with Index 114 set to "1". The None key is kept, and then the group
            // is set to -1. A table missing Index 111 is treated as folder -1.
            var groupBlock = BlockDataFactory.Instance.FindBlockData(
              relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 110).BlockId, template, false);
            for (int index = 0; index < groupBlock.Table2D.TableParams.Count; index++)
            {
                var groupTable = groupBlock.Table2D.TableParams[index];
                var folderIndex = groupTable.AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 111).ParamId);
                if ((folderIndex == null ? _noneValue : int.Parse(folderIndex.Value)) == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // The range is copied so that entries can be removed while walking through
                        // it.
                        Dictionary<string, string> values = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        var i = 0;
                        while (i < values.Count)
                        {
                            var pair = values.ElementAt(i);
                            if (pair.Key != _noneValue.ToString() && groupTable.RowParams.Any((r) =>
                                r.GetParamByParamId(relation.InitiativeParamCollection
                                .FirstOrDefault((u) => u.Index == 112).ParamId).Value.Equals(pair.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 114).ParamId)
                                .Value.Equals("1")))
                            {
                                // After Remove, the next entry moves into position i, so i
                                // advances only when nothing was removed. Advancing after a
                                // removal would skip an entry.
                                values.Remove(pair.Key);
                                continue;
                            }
                            else
                            {
                                i++;
                            }
                        }
                        homeGroupParam.SetRange(values, true);
                    }
                    homeGroupParam.SetRamValue((_noneValue).ToString(), false);
                }
            }
        }
        /// <summary>
        /// 刷新文件夹和分组
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, TemplateBase template)
        {
            // Acts only when the favourite switch (Index 120) is "0". A value of "1" returns at
            // once, and any other value passes both checks and does nothing. With the switch at
            // "0" and a numeric folder selection that names a favourite folder, every favourite
            // key is removed from the folder range, the folder is set to -1, and that folder's
            // favourite groups are dropped from the group range.
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 120);
            if (initiativeParamBases.FirstOrDefault((pb) => pb.Id == favouriteswitch.ParamId).Value == "1")
            {
                return;
            }
            if (initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 120 == x.Index).ParamId).Value == "0")
            {
                var folderListIndex = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
                var folderIndex = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
                var currentFolderindex = _noneValue;
                if (!int.TryParse(folderListIndex.Value, out currentFolderindex))
                {
                    currentFolderindex = _noneValue;
                }
                // A value of -1, or an unparsable selection, means no folder is selected, so there
                // is nothing to remove.
                if (currentFolderindex == _noneValue)
                {
                    return;
                }
                else
                {
                    if (FavouriteFolderContains(relation, template, currentFolderindex.ToString()))
                    {
                        if (folderListIndex.CollectionRange != null)
                        {
                            Dictionary<string, string> values = new Dictionary<string, string>(folderListIndex.CollectionRange.Values);
                            var i = 0;
                            // This is the same removal walk as in DeleteAllFavouriteGroup: i
                            // advances only when the current key stays.
                            while (i < values.Count)
                            {
                                var pair = values.ElementAt(i);
                                if (FavouriteFolderContains(relation, template, pair.Key))
                                {
                                    values.Remove(pair.Key);
                                    continue;
                                }
                                else
                                {
                                    i++;
                                }
                            }
                            folderListIndex.SetRange(values, true);
                        }
                        folderListIndex.SetRamValue((_noneValue).ToString(), false);
                        // currentFolderindex still holds the old folder number, which
                        // DeleteAllFavouriteGroup needs because the param was just set to -1.
                        DeleteAllFavouriteGroup(relation, template, currentFolderindex, folderIndex);
                    }
                }


            }
        }

        /// <summary>
        /// 检查父级文件夹的可见性
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="folderBlock"></param>
        /// <param name="FatherID"></param>
        /// <returns></returns>
        private bool CheckParentVisibility(Config.ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // Walks up the folder hierarchy in the folder block. It finds the table whose Index
            // 152 value equals the given parent ID and returns false if that table's Index 67
            // value is "0". Otherwise it repeats with that table's own Index 151 parent. The walk
            // returns true at a parent of "-1" or at an ID that no table carries. Example: C's
            // parent is B and B's parent is A; A has "0", so C is hidden even though B is visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }
            var visibility = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 67);
            var parentfolderid = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 151);
            var folderid = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 152);
            foreach (var Row in folderBlock.Table2D.TableParams)
            {
                if (Row.AttachedData.FirstOrDefault((x) => x.Id == folderid.ParamId).Value == FatherID.Value)
                {
                    if (Row.AttachedData.FirstOrDefault((x) => x.Id == visibility.ParamId).Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        return CheckParentVisibility(relation, folderBlock, Row.AttachedData.FirstOrDefault((x) => x.Id == parentfolderid.ParamId));
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 更新主界面的文件夹参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateDRANONOHomeFloderParam(ICollection<ParamBase> initiativeParamBases,
                ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, TemplateBase template)
        {
            // Rebuilds the folder selection range. Each folder table in the Index 2 block is
            // listed under its Index 7 static index, with the table name as text. A table is
            // listed only if its FolderVisiblity value is not "0" and CheckParentVisibility passes
            // for its Index 151 parent.
            var floderCallback = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId, template, false);
            var folderTable = floderCallback.Table2D;
            var staticFolderIndexId = relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 7).ParamId;
            //当前选中的文件夹
            var currentFolderIndexParam = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
            var defaultFolderPassivityParam = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);

            var values = new Dictionary<string, string>();
            //增加none选项
            values.Add(_noneValue.ToString(), DotNet.Language.LanguagePackage.FindKey("None"));
            for (int i = 0; i < folderTable.TableParams.Count; i++)
            {
                if (!folderTable.TableParams[i].AttachedData.FirstOrDefault((x) => x.Id == FolderVisiblity).Value.Equals("0"))
                {
                    var parentfolderindex = floderCallback.Table2D.TableParams[i].AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 151).ParamId);
                    if (CheckParentVisibility(relation, floderCallback, parentfolderindex))
                    {
                        var folderIndexParam = folderTable.TableParams[i].AttachedData.FirstOrDefault((x) => x.Id == staticFolderIndexId);
                        // A table without an Index 7 value gets the key -1, which already holds
                        // None, so it is skipped. When a key repeats, the first table keeps it.
                        var key = folderIndexParam != null ? folderIndexParam.Value : (_noneValue).ToString();
                        if (!values.ContainsKey(key))
                        {
                            values.Add(key, folderTable.TableParams[i].Name);
                        }
                    }
                }
            }
            var folderindex = _noneValue;
            // The current selection is parsed before the range is replaced, and unparsable text
            // counts as -1.
            if (!int.TryParse(currentFolderIndexParam.Value, out folderindex))
            {
                folderindex = _noneValue;
            }
            //获取收藏夹文件夹的参数
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 120);
            // When the favourite switch (Index 120) is "1", favourite tables are appended under
            // their Index 111 key if they have a non-empty name and an Index 110 visibility other
            // than "0". A key already used by an ordinary folder keeps that folder's name.
            if (initiativeParamBases.FirstOrDefault((pb) => pb.Id == favouriteswitch.ParamId).Value == "1")
            {
                var innerwithalias = BlockDataFactory.Instance.FindBlockData(
                   relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 110).BlockId, template, false);
                for (var i = 0; i < innerwithalias.Table2D.TableParams.Count; i++)
                {
                    //该文件夹名字是否为空
                    var foldername = innerwithalias.Table2D.TableParams[i].Name;
                    if (!string.IsNullOrEmpty(foldername))
                    {
                        //该文件夹是否可见
                        var visible = innerwithalias.Table2D.TableParams[i].AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 110).ParamId);
                        if (visible != null && !visible.Value.Equals("0"))
                        {
                            var FatherID = innerwithalias.Table2D.TableParams[i].AttachedData.FirstOrDefault((x) => x.Id == relation.InitiativeParamCollection.FirstOrDefault((u) => u.Index == 111).ParamId);
                            var key = FatherID != null ? FatherID.Value : (_noneValue).ToString();
                            if (!values.ContainsKey(key))
                            {
                                values.Add(key, foldername);
                            }
                        }

                    }
                }
            }

            // Example: selection "3", whose table was just hidden, has no key in the new range, so
            // the value becomes -1. The group rebuild that follows then resets the group.
            if (!values.ContainsKey(folderindex.ToString()))
            {
                folderindex = _noneValue;
            }
            currentFolderIndexParam.SetRange(values, true);
            currentFolderIndexParam.SetRamValue((folderindex).ToString(), false);
        }

        /// <summary>
        /// 获取文件夹分组的alias
        /// </summary>
        /// <param name="_groupBlock"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            // Finds the first row of the group-list table whose static group ID parses to index,
            // and returns the display value of that row's alias param. An empty string means no
            // block, no matching row or no alias param. Callers treat it as not found, so a row
            // whose alias is empty is skipped too.
            var alias = string.Empty;

            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return alias;
            }

            var row = _groupBlock.Table.RowParams.FirstOrDefault((RowItemParam) =>
                {
                    var folderGroupIndexParamBase = RowItemParam.GetParamByParamId(StaticGroupIDParamId);
                    return folderGroupIndexParamBase != null && int.Parse(folderGroupIndexParamBase.Value) == index;
                });
            if (row == null)
            {
                return alias;
            }
            var aliasInGroupTable = row.GetParamByParamId(aliasParamId);
            if (aliasInGroupTable != null)
            {
                alias = aliasInGroupTable.UiValue;
            }
            return alias;
        }

        /// <summary>
        /// 获取收藏文件夹的分组列表
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, string> GetFavouriteAPList(Config.ComplexLink relation, TemplateBase template, string foldername)
        {
            // Builds pairs of group index and alias for one favourite folder, found by table name
            // because the caller passes the folder param's display text. A row must have a numeric
            // Index 112 value and an Index 113 type other than "2". Its Index 114 flag maps "0"
            // and "1" to two fixed block IDs, and the row is used only when that ID equals the
            // group-list block's ID. Its Index 115 value then gives the group index, which
            // GetGroupAlias turns into an alias. The first alias for an index wins.
            Dictionary<int, string> listAttribute = new Dictionary<int, string>();

            //查找收藏内的文件夹表格
            var foldertable = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 110).BlockId, template, false).
                Table2D.TableParams.FirstOrDefault((x) => x.Name == foldername);
            var groupBlock = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 0).BlockId, template, false);

            var folderIndexParamId = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 0).ParamId;
            var StaticGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault((e) => 8 == e.Index).ParamId;

            foreach (var row in foldertable.RowParams)
            {
                var staticAPIndexParamBase = row.GetParamByParamId(relation.InitiativeParamCollection
                    .FirstOrDefault((y) => y.Index == 112).ParamId);
                var APIndex = 0;
                if (staticAPIndexParamBase != null && int.TryParse(staticAPIndexParamBase.Value, out APIndex))
                {
                    var staticAPtypeParamBase = row.GetParamByParamId(relation.InitiativeParamCollection
                        .FirstOrDefault((x) => x.Index == 113).ParamId);
                    if (!staticAPtypeParamBase.Value.Equals("2"))
                    {
                        var projectindex = 0;
                        var groupindexParambase = row.GetParamByParamId(relation.InitiativeParamCollection
                            .FirstOrDefault((x) => x.Index == 114).ParamId);
                        if (groupindexParambase.Value == "0")
                        {
                            // A flag other than "0" or "1" leaves projectindex at 0, and the row
                            // then counts only if the group-list block's ID is 0.
                            projectindex = 12;
                        }
                        else if (groupindexParambase.Value == "1")
                        {
                            projectindex = 561;
                        }
                        if (groupBlock.ID == projectindex)
                        {
                            var staticGroupIndexParamBase = row.GetParamByParamId(relation.InitiativeParamCollection
                                .FirstOrDefault((x) => x.Index == 115).ParamId);
                            var groupIndex = 0;
                            if (staticGroupIndexParamBase != null && int.TryParse(staticGroupIndexParamBase.Value, out groupIndex) && !listAttribute.ContainsKey(groupIndex))
                            {
                                var alias = GetGroupAlias(groupBlock, groupIndex, folderIndexParamId, StaticGroupIDParamId);
                                if (alias != string.Empty)
                                {
                                    listAttribute.Add(groupIndex, alias);
                                }
                            }
                        }
                    }


                }
            }
            return listAttribute;
        }
        /// <summary>
        /// 更新主界面的分组参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateDRANONOHomeGroupParam(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, TemplateBase template)
        {
            //主界面文件夹下拉列表
            var currentFolderIndexParam = initiativeParamBases.FirstOrDefault((u) => u.Id == relation.InitiativeParamCollection.FirstOrDefault((x) => 5 == x.Index).ParamId);
            // Rebuilds the group range from the folder selection, so it must run after
            // UpdateDRANONOHomeFloderParam has settled that value. A non-numeric folder value is
            // written back as -1 here as well.
            var currentFloderIndex = 0;
            if (!int.TryParse(currentFolderIndexParam.Value, out currentFloderIndex))
            {
                currentFloderIndex = _noneValue;
                currentFolderIndexParam.SetRamValue(_noneValue.ToString(), false);
            }
            var floderCallback = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault((e) => 2 == e.Index).BlockId, template, false);
            var folderTable = floderCallback.Table2D;
            var values = new Dictionary<string, string>();

            //增加缺省选项
            values.Add(_noneValue.ToString(), DotNet.Language.LanguagePackage.FindKey("None"));

            // Only a folder index of 0 or more contributes groups; -1 leaves just the None entry.
            if (currentFloderIndex >= 0)
            {
                var staticFolderIndexId = relation.InitiativeParamCollection.FirstOrDefault((y) => y.Index == 7).ParamId;
                var selectedFolderTable = folderTable.TableParams.FirstOrDefault((r) =>
                    {
                        var folderIndexParamBase = r.AttachedData.FirstOrDefault((p) => p.Id == staticFolderIndexId);
                        return folderIndexParamBase != null ? int.Parse(folderIndexParamBase.Value) == currentFloderIndex : false;
                    });

                var groupListIndex = BlockDataFactory.Instance.FindBlockData(
                    relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 0).BlockId, template, false).
                    Table;
                //默认文件夹的GroupListIndex
                var groupBlock = BlockDataFactory.Instance.FindBlockData(
                      relation.InitiativeParamCollection.FirstOrDefault((e) => 4 == e.Index).BlockId, template, false);
                var defaultIndexs = GetBgGroupIndexs(groupBlock.Table, relation);
                
                int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault((x) => 8 == x.Index).ParamId;
                //如果是当前选中文件夹为空，则取收藏夹的分组信息
                if (selectedFolderTable == null)
                {
                    // A selection that matches no ordinary folder table is taken as a favourite
                    // folder and looked up by its display text. This happens only when the
                    // favourite switch is "1".
                    var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault((e) => e.Index == 120);
                    if (initiativeParamBases.FirstOrDefault((pb) => pb.Id == favouriteswitch.ParamId).Value == "1")
                    {
                        GetFavouriteAPList(relation, template, currentFolderIndexParam.UiValue).ToList().ForEach((pair) =>
                        {
                            values.Add(pair.Key.ToString(), pair.Value);
                        });
                    }
                }
                else
                {
                    // For an ordinary folder, a row's Index 2 group index is kept when three
                    // things hold: the group-list table has a row with that static index, the
                    // row's FolderGroupVisiblity is not "2", and the index is not a default. The
                    // key is the group-list row's Index 8 value and the text is its Index 0 alias.
                    // Example: rows with groups 0, 3 and 4, default 0, and row 4 marked "2" give
                    // None plus group 3.
                    for (int i = 0; i < selectedFolderTable.RowParams.Count; i++)
                    {
                        var selectIndexParamBase = selectedFolderTable.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection
                        .FirstOrDefault((x) => 2 == x.Index).ParamId);
                        if (selectIndexParamBase != null)
                        {
                            var index = 0;
                            if (int.TryParse(selectIndexParamBase.Value, out index))
                            {
                                var groupRow = groupListIndex.RowParams.FirstOrDefault((row) =>
                                    {
                                        var folderGroupIndexParamBase = row.GetParamByParamId(staticgroupparamid);
                                        return folderGroupIndexParamBase != null && int.Parse(folderGroupIndexParamBase.Value) == index;
                                    });
                                if (groupRow != null)
                                {
                                    var groupVisibilityParamBase = selectedFolderTable.RowParams[i].GetParamByParamId(FolderGroupVisiblity);
                                    if (groupVisibilityParamBase != null && !groupVisibilityParamBase.Value.Equals("2"))
                                    {
                                        if (!defaultIndexs.Contains(index))
                                        {
                                            var alias = groupRow.GetParamByParamId(relation.InitiativeParamCollection
                                            .FirstOrDefault((x) => x.Index == 0).ParamId);
                                            if (alias != null)
                                            {
                                                var staticGroupIndex = groupRow.GetParamByParamId(relation.InitiativeParamCollection
                                                    .FirstOrDefault((x) => 8 == x.Index).ParamId);
                                                var key = staticGroupIndex != null ? staticGroupIndex.Value : (_noneValue).ToString();
                                                if (!values.ContainsKey(key))
                                                {
                                                    values.Add(key, alias.UiValue);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            var defaultFolderPassivityParam = passivityParamBases.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 0 == x.Index).ParamId);
            defaultFolderPassivityParam.SetRange(values, true);
            var outer = currentFolderIndexParam.Value;
            // When the folder value is "-1", the group is set to -1. Otherwise the earlier group
            // survives only if its key is still in the new range.
            if (outer.Equals((_noneValue).ToString()))
            {
                defaultFolderPassivityParam.SetRamValue((_noneValue).ToString(), false);
                return;
            }
            var rawValue = _noneValue;
            if (!int.TryParse(defaultFolderPassivityParam.Value, out rawValue))
            {
                rawValue = _noneValue;
            }
            if (!values.ContainsKey(rawValue.ToString()))
            {
                rawValue = _noneValue;
            }
            defaultFolderPassivityParam.SetRamValue((rawValue).ToString(), false);
        }

        /// <summary>
        /// 更新文件夹前置缺省分组
        /// </summary>
        /// <param name="folderTable"></param>
        /// <param name="relation"></param>
        /// <param name="groupListAliases"></param>
        private void UpdateFloderPreDefaultGroupParam(TableParam folderTable, Config.ComplexLink relation,
            Dictionary<int, string> groupListAliases)
        {
            // Sets the range of one folder table's pre-default group param, which is passivity
            // Index 1 in its AttachedData. The range lists None plus every row group index (Index
            // 2) that has an alias and whose FolderGroupVisiblity is not "2". Unlike the main
            // group range, default groups are not excluded here. Only the range is set; the
            // param's current value is not checked against it.
            Dictionary<string, string> values = new Dictionary<string, string>();
            //validation
            if (folderTable == null || relation == null)
            {
                return;
            }

            //增加none选项
            values.Add(_noneValue.ToString(), DotNet.Language.LanguagePackage.FindKey("None"));
            //根据groupListIndex更新前置参数
            if (groupListAliases != null && groupListAliases.Any())
            {
                var groupListIndex = relation.InitiativeParamCollection.FirstOrDefault((x) => 2 == x.Index).ParamId;
                foreach (var rowItem in folderTable.RowParams)
                {
                    var folderAPindex = rowItem.GetParamByParamId(groupListIndex);
                    if (folderAPindex != null)
                    {
                        var APindex = 0;
                        // A group index with no entry in the alias map is skipped, so a folder row
                        // that points at a deleted group-list row drops out of this range.
                        if (int.TryParse(folderAPindex.Value, out APindex) && groupListAliases.ContainsKey(APindex))
                        {
                            var isVisable = rowItem.GetParamByParamId(FolderGroupVisiblity);
                            if (isVisable != null && !isVisable.Value.Equals("2"))
                            {
                                if (!values.ContainsKey(APindex.ToString()))
                                {
                                    values.Add(APindex.ToString(), groupListAliases[APindex]);
                                }
                            }
                        }
                    }
                }
            }
            //更新param对象
            folderTable.AttachedData.FirstOrDefault((u) => u.Id == relation.PassivityParamCollection.FirstOrDefault((x) => 1 == x.Index).ParamId).SetRange(values, true);
        }
        private Dictionary<int, string> GetGroupListAliases(TemplateBase template, Config.ComplexLink relation)
        {
            // Maps each group-list row's static group index (Index 8) to the display value of its
            // alias (Index 0). Rows missing either param, or with a non-numeric index, are
            // skipped. A missing or empty block gives an empty map, and
            // UpdateFloderPreDefaultGroupParam then lists only None.
            var ret = new Dictionary<int, string>();
            var groupListAliasesBlock = BlockDataFactory.Instance.FindBlockData(
                  relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);

            if (groupListAliasesBlock == null || groupListAliasesBlock.Table == null || !groupListAliasesBlock.Table.RowParams.Any())
            {
                return ret;
            }
            var slaveVerIndex = relation.InitiativeParamCollection.FirstOrDefault((x) => 8 == x.Index).ParamId;
            var aliasId = relation.InitiativeParamCollection.FirstOrDefault((x) => x.Index == 0).ParamId;

            foreach (var groupRowItem in groupListAliasesBlock.Table.RowParams)
            {
                var slaveVerIndexParam = groupRowItem.GetParamByParamId(slaveVerIndex);
                var aliasParam = groupRowItem.GetParamByParamId(aliasId);
                if (slaveVerIndexParam != null && aliasParam != null)
                {
                    var folderIndexInGroupValue = 0;
                    if (int.TryParse(slaveVerIndexParam.Value, out folderIndexInGroupValue))
                    {
                        ret.Add(folderIndexInGroupValue, aliasParam.UiValue);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取默认文件夹下的分组集
        /// </summary>
        /// <param name="bgGroupTable"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        private List<int> GetBgGroupIndexs(TableParam bgGroupTable, Config.ComplexLink relation)
        {
            // Collects the numeric Index 4 values of the given table's rows, in row order and with
            // repeats kept. These are the default groups that the group range and
            // AddDRANONOHomeFloderTable exclude. A null table or relation gives an empty list, so
            // nothing is excluded.
            var ret = new List<int>();
            if (bgGroupTable == null || relation == null)
            {
                return ret;
            }
            foreach (var rowItem in bgGroupTable.RowParams)
            {
                var verIndexInGroup = rowItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault((x) => 4 == x.Index).ParamId);
                if (verIndexInGroup != null)
                {
                    var value = 0;
                    if (int.TryParse(verIndexInGroup.Value, out value))
                    {
                        ret.Add(value);
                    }
                }
            }
            return ret;
        }
    }
}
