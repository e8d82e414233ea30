/*
 * Keeps two linked selection lists in step with the tables they draw from: a folder list, which is
 * the initiative parameter at relation Index 3, and a group list, which is the passivity parameter
 * at Index 0. AppliedPassivityParamRule is the entry point. With no event args it rebuilds both
 * lists outright. Otherwise it checks the event type and the changed parameter or block, runs any
 * targeted repair, such as clearing a folder selection whose table was deleted, and then rebuilds.
 * Each rebuild runs UpdateDMOHomeFloderParam, then UpdateDMOHomeGroupParam, then
 * RefreshFolderAndGroup, because the group list is derived from the folder value that the first
 * step may have just reset. Every block and parameter is reached through relation entries
 * addressed by Index, so the same Index number names the same thing in every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using DotNet.Utility;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// DMO首页Param列表联动Rule
    /// </summary>
    public class DMOHomeParamRule : ComlpexRuleBase
    {
        /// <summary>
        /// Key and value that mean no selection. Both ranges built here start with this key mapped
        /// to the localized "None" text. Any selection that does not parse, or is no longer
        /// offered, falls back to it.
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// Returns the fixed product type for this rule, taken from the LinkProductType enum.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Tfsb_ALU;
        }

        public override int GetLinkType()
        {
            // Fixed link type number for this rule; it is returned as is and not derived from any
            // input.
            return 4022;
        }

        /// <summary>
        /// Works only by side effect: it sets ranges and values on the passed parameter objects and
        /// returns null on every path. Event args decide which repair helper runs before the common
        /// rebuild.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, Data.BusinessData.TemplateBase template = null)
        {
            // Nothing is done unless both collections hold items and a relation and template are
            // given. A null args is allowed and handled just below.
            if (initiativeParamBases == null
                || !initiativeParamBases.Any()
                || passivityParamBases == null
                || !passivityParamBases.Any()
                || relation == null
                || template == null)
            {
                return null;
            }

            // With no event to inspect, both lists are rebuilt and refreshed unconditionally, in
            // the same order as the rebuild at the end.
            if (args == null)
            {
                UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);

                UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);

                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);


                return null;
            }

            // Collects whether the event touches a block or parameter this rule watches, so the
            // three-step rebuild runs once at the end rather than in each branch.
            bool needUpdate = false;
            if (args is ValueChangedArgs)
            {
                var changeArg = args as ValueChangedArgs;
                // A value change counts only when the changed parameter's Id equals the ParamId of
                // initiative entry 2, 3, 4, 110, 120, 113, 116 or 151. For example, changing the
                // folder selection (entry 3) triggers a rebuild so the group list follows the new
                // folder.
                if (changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 113 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 116 == x.Index).ParamId) ||
                    changeArg.CurrentParamBase.Id.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 151 == x.Index).ParamId))
                {
                    needUpdate = true;
                }
            }
            else if (args is RowChangedArgs)
            {
                var rowChanged = args as RowChangedArgs;
                // A row change counts when the table belongs to the block of initiative entry 0, 2
                // or 110.
                if (rowChanged.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId) ||
                    rowChanged.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).BlockId) ||
                    rowChanged.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is AddRowArgs)
            {
                var addRowArgs = args as AddRowArgs;
                // An added row counts when its table is in the entry 1 block, or when the row
                // itself (not the table) carries the entry 110 block id.
                if (addRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    addRowArgs.CurrentRow.BlockID.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is BatchAddRowArgs)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                // Batch row adds are matched on the table's block only, against entries 1 and 110.
                if (batchAddRowArgs.CurrentTable.BlockID.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId) ||
                    batchAddRowArgs.CurrentTable.BlockID.Equals(
                         relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                // A row deleted from the entry 0 block is repaired here and returns to the end
                // without setting needUpdate, because this branch already runs the full rebuild
                // itself.
                if (deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))
                {
                    // folderParam here is the passivity Index 0 parameter, the same one the
                    // rebuild fills as the group list.
                    var folderParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                    // The displayed text is saved before the rebuild, because the rebuild replaces
                    // the range and may reset the value.
                    string prevValue = folderParam.UiValue;

                    UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    // Restores the selection by its text. For example, if the range after the
                    // rebuild is {-1:None, 3:A, 7:B} and prevValue was "B", key 7 is selected. If
                    // B's row was deleted, the value becomes -1. With two keys showing the same
                    // text, the first one found wins.
                    if (folderParam.CollectionRange != null && folderParam.CollectionRange.ContainsUiValue(prevValue))
                    {
                        folderParam.SetRamValue(folderParam.CollectionRange.Values.FirstOrDefault(p => p.Value == prevValue).Key.ToString(), false);
                    }
                    else
                    {
                        folderParam.SetRamValue(this._noneValue.ToString(), false);
                    }
                }
                else if (deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    // A row deleted from a folder table (entry 1 block) may remove the group the
                    // current folder points at, so that group selection is repaired before the
                    // rebuild.
                    var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                         u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                    var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

                    DeleteDRANONOHomeFloderRow(homeFloderParam, homeGroupParam, args, relation, template);
                    needUpdate = true;
                }
                else if (deleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    // Changes in the entry 110 block need only the rebuild; no selection is
                    // repaired here.
                    needUpdate = true;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Same handling as a single row delete from the entry 0 block: save the displayed
                // text, rebuild, then reselect by text or fall back to none.
                if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))
                {

                    var folderParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                    string prevValue = folderParam.UiValue;

                    UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);
                    UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                    RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

                    if (folderParam.CollectionRange != null && folderParam.CollectionRange.ContainsUiValue(prevValue))
                    {
                        folderParam.SetRamValue(folderParam.CollectionRange.Values.FirstOrDefault(p => p.Value == prevValue).Key.ToString(), false);
                    }
                    else
                    {
                        folderParam.SetRamValue(this._noneValue.ToString(), false);
                    }
                }
                else if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    // Batch row deletes from a folder table use the same repair as single deletes;
                    // the helper checks every deleted index.
                    var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                         u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                    var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

                    DeleteDRANONOHomeFloderRow(homeFloderParam, homeGroupParam, args, relation, template);
                    needUpdate = true;
                }
                else if (batchDeleteRowArgs.CurrentTable.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is AddTableArgs)
            {
                // A new folder table gets its first row seeded from the group table before the
                // rebuild adds it to the folder list.
                var addTableArgs = args as AddTableArgs;
                if (addTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    AddDRANONOHomeFloderTable(args, relation, template);
                    needUpdate = true;
                }
                else if (addTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is DeleteTableArgs)
            {
                // Deleting a folder table may remove the folder that is currently selected, so the
                // folder selection is checked before the rebuild.
                var deleteTableArgs = args as DeleteTableArgs;
                if (deleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                         u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                    var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

                    DeleteDRANONOHomeFloderTable(homeFloderParam, homeGroupParam, args, relation);
                    needUpdate = true;
                }
                else if (deleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var batchDeleteTableArgs = args as BatchDeleteTableArgs;
                // The batch form clears the folder selection when any of the deleted tables
                // matches it.
                if (batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                         u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                    var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

                    DeleteDRANONOHomeFloderTable(homeFloderParam, homeGroupParam, args, relation);
                    needUpdate = true;
                }
                else if (batchDeleteTableArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }
            else if (args is Table2DMoveArgs)
            {
                var table2DMoveArgs = args as Table2DMoveArgs;
                // Moving a folder table leaves the selection in place, as long as it is numeric.
                if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                         u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                    var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                         u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

                    MoveDRANONOHomeFloderTable(homeFloderParam, homeGroupParam, args);
                    needUpdate = true;
                }
                else if (table2DMoveArgs.CurrentTable2dParam.BlockID.Equals(
                        relation.InitiativeParamCollection.FirstOrDefault(x => 110 == x.Index).BlockId))
                {
                    needUpdate = true;
                }
            }


            // Order matters. The folder range and value are settled first, the group range is
            // built from that folder value, and the refresh then prunes both.
            if (needUpdate)
            {
                UpdateDMOHomeFloderParam(initiativeParamBases, passivityParamBases, relation, template);

                UpdateDMOHomeGroupParam(initiativeParamBases, passivityParamBases, relation, template);
                RefreshFolderAndGroup(initiativeParamBases, passivityParamBases, relation, template);

            }
            return null;
        }

        /// <summary>
        /// 移動Table時，維護InitiativeParm[Index]=3，常態静態Folder選單的聯動資訊
        /// </summary>
        /// <param name="homeFloderParam"></param>
        /// <param name="homeGroupParam"></param>
        /// <param name="args"></param>
        private void MoveDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args)
        {
            // Only Table2DMoveArgs are acted on; any other event leaves the folder selection as it
            // is.
            if (args == null)
            {
                return;
            }

            if (!(args is Table2DMoveArgs))
            {
                return;
            }

            // Folder keys are static folder ids, which a move does not change, so the selection
            // keeps its key whichever table moves. A folder value that is not a number is reset
            // to none rather than left pointing at an unknown table.
            int staticID = 0;
            if (!int.TryParse(homeFloderParam.Value, out staticID))
            {
                homeFloderParam.SetRamValue(this._noneValue.ToString(), false);
                return;
            }
        }

        /// <summary>
        /// 刪除Table時，維護InitiativeParam[Index]=3, 常態静態Floder選單的聯動資訊
        /// </summary>
        /// <param name="homeFloderParam"></param>
        /// <param name="homeGroupParam"></param>
        /// <param name="args"></param>
        /// <param name="relation"></param>
        private void DeleteDRANONOHomeFloderTable(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, Config.ComplexLink relation)
        {
            // Only single or batch table deletes are handled; any other args returns without
            // changes.
            if (args == null)
            {
                return;
            }

            if (!(args is DeleteTableArgs) && !(args is BatchDeleteTableArgs))
            {
                return;
            }



            if (args is DeleteTableArgs)
            {
                var _args = args as DeleteTableArgs;
                int staticID = 0;
                // A folder value that does not parse cannot be matched to a deleted table, so it
                // is reset to none first.
                if (!int.TryParse(homeFloderParam.Value, out staticID))
                {
                    homeFloderParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }

                // Clears the folder selection only when the deleted table is the selected one (its
                // static folder id, index 6, equals the selection); selections of other tables keep
                // their value.
                if (_args.DeletedTable.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && int.Parse(p.Value) == staticID))
                {
                    // Example: the folder selection is "4" and the deleted table's entry 6
                    // attached value is "4", so the selection becomes -1. If that value were "2",
                    // the selection would stay "4".
                    homeFloderParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var _batchArg = args as BatchDeleteTableArgs;
                int staticID = 0;
                // The same non-numeric reset applies before the batch is scanned.
                if (!int.TryParse(homeFloderParam.Value, out staticID))
                {
                    homeFloderParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }

                // In a batch, the selection is cleared when any of the deleted tables is the
                // selected one.
                if (_batchArg.DeletedTables.Any(t => t.AttachedData.Any(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId && int.Parse(p.Value) == staticID)))
                {
                    // A single match in any deleted table is enough to clear the selection.
                    homeFloderParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }
            }
        }

        /// <summary>
        /// 新增常態性Floder選單Table時，以分組表第一行的Group值初始化新Table的首行
        /// </summary>
        /// <param name="args"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void AddDRANONOHomeFloderTable(BaseSourceArgs args, Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            // Only AddTableArgs are handled, so other args leave the new table untouched.
            if (args == null)
            {
                return;
            }

            if (!(args is AddTableArgs))
            {
                return;
            }

            // Reads the group table, the entry 0 block, whose first row supplies the value used to
            // seed the new folder table.
            var favorite = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
            Data.BusinessData.TableParam originalTable = favorite.Table;

            var _args = args as AddTableArgs;

            // With no groups to point at, the new folder table's rows are cleared and it starts
            // empty.
            if (!originalTable.RowParams.Any())
            {
                _args.AddTable.RowParams.Clear();
                return;
            }

            // Example: the first group row's entry 7 value is "5". The new table's first row then
            // has its entry 1 parameter set to "5", so it references that group. Only the first
            // row is seeded.
            if (_args.AddTable.RowParams.Any())
            {
                var addRowItem = _args.AddTable.RowParams.FirstOrDefault();
                var parm = addRowItem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                parm.SetRamValue(originalTable.RowParams
                    .FirstOrDefault().GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 7 == e.Index).ParamId).Value, false);
            }
        }

        /// <summary>
        /// 刪除常態性Floder選單具體Row時，重置已被刪除的Group選項
        /// </summary>
        /// <param name="homeFloderParam"></param>
        /// <param name="homeGroupParam"></param>
        /// <param name="args"></param>
        private void DeleteDRANONOHomeFloderRow(ParamBase homeFloderParam, ParamBase homeGroupParam, BaseSourceArgs args, Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            // Only single or batch row deletes are handled; any other args returns at once.
            if (args == null)
            {
                return;
            }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }

            // Position lookups below use the entry 1 block's Table2D, which holds one table per
            // folder.
            var favorite = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            var favTable = favorite.Table2D;



            if (args is DeleteRowArgs)
            {
                var _args = args as DeleteRowArgs;

                // The affected table's position in TableParams; a table not in this block gives
                // -1, and the method stops.
                int thisFolderindex = favTable.TableParams.IndexOf(_args.CurrentTable);
                if (thisFolderindex < 0)
                {
                    return;
                }

                // Acts only when the folder selection equals that position as text. For example,
                // "2" matches the third table. Any other folder leaves the group selection alone.
                if (!homeFloderParam.Value.Equals(thisFolderindex.ToString()))
                {
                    return;
                }

                if (_args.CurrentTable.BlockID != relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId)
                {
                    return;
                }

                // Example: the group selection is "3" and row 3 was deleted, so the selection
                // becomes -1 instead of pointing at a removed row.
                if (homeGroupParam.Value.Equals(_args.DeletedIndex.ToString()))
                {
                    homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }

                int index_cur = 0;
                // A group value that does not parse is reset to none as well.
                if (!int.TryParse(homeGroupParam.Value, out index_cur))
                {
                    homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var _args = args as BatchDeleteRowArgs;

                // The batch form applies the same position, folder value and block checks as the
                // single delete.
                int thisFolderindex = favTable.TableParams.IndexOf(_args.CurrentTable);
                if (thisFolderindex < 0)
                {
                    return;
                }

                if (!homeFloderParam.Value.Equals(thisFolderindex.ToString()))
                {
                    return;
                }

                if (_args.CurrentTable.BlockID != relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId)
                {
                    return;
                }

                // Clears the group selection when it equals any of the deleted row indexes.
                if (_args.DeletedIndexs.ToList().Exists(p => homeGroupParam.Value.Equals(p.ToString())))
                {
                    homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                    return;
                }

                int index_cur = 0;
                if (!int.TryParse(homeGroupParam.Value, out index_cur))
                {
                    homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// 判斷folder列表中是否包含具定目標folder值
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="folderindex"></param>
        /// <returns></returns>
        private bool FavouriteFolderContains(Config.ComplexLink relation, Data.BusinessData.TemplateBase template, int folderindex)
        {
            // Scans the favourite block, entry 110, for a table whose entry 111 attached value
            // equals folderindex. A table without that parameter counts as -1, so a -1 argument
            // matches such tables.
            var favourite = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);

            for (int i = 0; i < favourite.Table2D.TableParams.Count; i++)
            {
                var attachedParams = favourite.Table2D.TableParams[i].AttachedData;
                var attachedParam = attachedParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                int foldervalue = attachedParam == null ? this._noneValue : int.Parse(attachedParam.Value);
                if (foldervalue == folderindex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 删除所有分组表中favourite folder 指向的ap
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="folderindex"></param>
        /// <param name="homeGroupParam"></param>
        private void DeleteAllFavouriteGroup(Config.ComplexLink relation, Data.BusinessData.TemplateBase template, int folderindex, ParamBase homeGroupParam)
        {
            // For each favourite table that claims folderindex through entry 111, it trims the
            // group range and resets the group selection. Tables without the entry 111 parameter
            // count as -1.
            var favourite = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            
            for (int i = 0; i < favourite.Table2D.TableParams.Count; i++)
            {
                var table = favourite.Table2D.TableParams[i];
                var attachedparams = table.AttachedData;
                var attachedParam = attachedparams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                int foldervalue = attachedParam == null ? this._noneValue : int.Parse(attachedParam.Value);
                if (foldervalue == folderindex)
                {
                    if (homeGroupParam.CollectionRange != null)
                    {
                        // Works on a copy of the range, so entries can be removed while walking it
                        // and then applied in one SetRange call.
                        Dictionary<string, string> avaiablelist = new Dictionary<string, string>(homeGroupParam.CollectionRange.Values);
                        int j = 0;
                        // Walks the range by position. After a removal, j is not advanced, so the
                        // entry that now sits at position j is checked next.
                        while (j < avaiablelist.Count)
                        {
                            var item = avaiablelist.ElementAt(j);
                            // The none key is kept. Another key is removed when some row of the
                            // matching table has entry 112 equal to that key and entry 114 equal
                            // to "0". Example: rows {112:"3",114:"0"} and {112:"7",114:"1"} remove
                            // key 3 and keep key 7.
                            if (item.Key != this._noneValue.ToString()
                                && table.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 112).ParamId).Value.Equals(item.Key)
                                && r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 114).ParamId).Value.Equals("0")))
                            {
                                avaiablelist.Remove(item.Key);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        homeGroupParam.SetRange(avaiablelist, true);
                    }
                    // The selection is reset for every matching table, even when the parameter has
                    // no range.
                    homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// refresh folder and folder group
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void RefreshFolderAndGroup(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            {
                // When the entry 120 switch is "1", the favourite folders stay in the folder list
                // and nothing is pruned.
                var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                var switchparam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                if (switchparam.Value == "1")
                {
                    return;
                }
            }
            // folderparam is the same entry 120 parameter; pruning runs only when its value is
            // exactly "0", so any value other than "0" or "1" also does nothing.
            var folderparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 120 == x.Index).ParamId);
            if (folderparam.Value == "0")
            {
                // grouplistparam is the entry 3 parameter, the folder list; foldervaluelistparam
                // is the group list that UpdateDMOHomeGroupParam fills.
                var grouplistparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                var foldervaluelistparam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                int currentFloderIndex = 0;
                if (!int.TryParse(grouplistparam.Value, out currentFloderIndex))
                {
                    currentFloderIndex = this._noneValue;
                }
                // With no folder selected there is nothing to prune.
                if (currentFloderIndex == this._noneValue)
                {
                    return;
                }
                // Example: the switch is "0", the folder value is "8", and a favourite table
                // claims 8. The folder range {-1, 3, 8} becomes {-1, 3}, the folder selection
                // becomes -1, and the group list loses the keys of that table's rows.
                if (FavouriteFolderContains(relation, template, currentFloderIndex))
                {
                    if (grouplistparam.CollectionRange != null)
                    {
                        Dictionary<string, string> avaiablelist = new Dictionary<string, string>(grouplistparam.CollectionRange.Values);
                        int i = 0;
                        while (i < avaiablelist.Count)
                        {
                            var item = avaiablelist.ElementAt(i);
                            // The none key stays; every other key must parse as an integer, and a
                            // key that does not parse throws.
                            if (item.Key != this._noneValue.ToString() && FavouriteFolderContains(relation, template, int.Parse(item.Key)))
                            {
                                avaiablelist.Remove(item.Key);
                            }
                            else
                            {
                                i = i + 1;
                            }
                        }
                        grouplistparam.SetRange(avaiablelist, true);
                    }
                    grouplistparam.SetRamValue(this._noneValue.ToString(), false);
                    // Passes the folder index read before the reset, because the parameter itself
                    // now holds -1.
                    DeleteAllFavouriteGroup(relation, template, currentFloderIndex, foldervaluelistparam);

                }
            }

        }
        /// <summary>
        /// 检测folder的父级是否都是可见的
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="folderBlock"></param>
        /// <param name="FatherID"></param>
        /// <returns></returns>
        private bool CheckParentVisibility(Config.ComplexLink relation, BlockData folderBlock, ParamBase FatherID)
        {
            // "-1" means no parent, so the chain ends and the folder counts as visible.
            if (FatherID.Value == "-1")
            {
                return true;
            }

            // Entry 67 is the visibility flag checked on ancestors, while entry 4 is the flag
            // UpdateDMOHomeFloderParam checks on the folder itself. Entry 151 holds a parent id
            // and entry 152 a folder's own id.
            var visibility = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 67);
            var parentfolderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 151);
            var folderid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 152);

            // Finds the first table whose own id equals the parent id. A hidden parent makes the
            // child hidden; a visible parent is checked against its own parent in turn. Example:
            // C's parent is B and B's parent is "-1", so C is visible when B's entry 67 is not
            // "0".
            foreach (var f in folderBlock.Table2D.TableParams)
            {
                var id1 = f.AttachedData.FirstOrDefault(x => x.Id == folderid.ParamId);
                if (id1.Value == FatherID.Value)
                {
                    var attachedParams = f.AttachedData;
                    var visibilityParam = attachedParams.FirstOrDefault(x => x.Id == visibility.ParamId);
                    if (visibilityParam.Value == "0")
                    {
                        return false;
                    }
                    else
                    {
                        return CheckParentVisibility(relation, folderBlock,
                              f.AttachedData.FirstOrDefault(x => x.Id == parentfolderid.ParamId));
                    }
                }
            }
            //没有找到父级folder
            return true;
        }
        /// <summary>
        /// 更新DMO HOME FLODER选单
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateDMOHomeFloderParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            // Builds the folder range from the entry 1 block: each table in its Table2D is one
            // folder. Keys are static folder ids taken from the entry 6 attached parameter.
            var folder = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            var folderTable = folder.Table2D;
            int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;

            var homeFloderParam = initiativeParamBases.FirstOrDefault(u =>
                u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            var newValues = new Dictionary<string, string>();

            newValues.Add(this._noneValue.ToString(), LanguagePackage.FindKey("None"));

            //获取可见的Floder
            for (int i = 0; i < folderTable.TableParams.Count; i++)
            {
                var attachedParams = folderTable.TableParams[i].AttachedData;
                var visibilityParam = attachedParams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
                if (!visibilityParam.Value.Equals("0"))
                {
                    var id1 = folderTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id ==
                        relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 151).ParamId);


                    if (!this.CheckParentVisibility(relation, folder, id1))
                    {
                        continue;
                    }

                    var id2 = folderTable.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID);
                    // A table without the entry 6 parameter maps to -1. That key already holds
                    // "None", so such a table is never added.
                    int index_folder = id2 == null ? this._noneValue : int.Parse(id2.Value);

                    // With duplicate static ids, the first table's name is kept.
                    if (!newValues.ContainsKey(index_folder.ToString()))
                    {
                        newValues.Add(index_folder.ToString(), folderTable.TableParams[i].Name);
                    }
                }
            }
            int folderIndex = this._noneValue;
            // A folder value that does not parse is treated as none.
            if (!int.TryParse(homeFloderParam.Value, out folderIndex))
            {
                folderIndex = this._noneValue;
            }
            var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
            var switchparam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
            //判断favouriteswitch
            if (switchparam.Value == "1")
            {
                //取出favourite里面的folder
                var favourite = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
                // With the switch at "1", favourite tables that have a non-empty name and an entry
                // 110 attached value other than "0" are offered too. They are keyed by their entry
                // 111 value and never replace a static folder with the same key.
                for (int i = 0; i < favourite.Table2D.TableParams.Count; i++)
                {
                    var name = favourite.Table2D.TableParams[i].Name;

                    if (!string.IsNullOrEmpty(name))
                    {
                        var favouriteattachedparams = favourite.Table2D.TableParams[i].AttachedData;
                        var favouritevisibilityParam = favouriteattachedparams.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).ParamId);
                        if (favouritevisibilityParam != null && !favouritevisibilityParam.Value.Equals("0"))
                        {
                            var favouriteattachedparam = favourite.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 111).ParamId);
                            int favouritetypevalue = favouriteattachedparam == null ? this._noneValue : int.Parse(favouriteattachedparam.Value);
                            if (!newValues.ContainsKey(favouritetypevalue.ToString()))
                            {
                                newValues.Add(favouritetypevalue.ToString(), name);
                            }
                        }
                    }
                }
            }
            // Example: the range is {-1:None, 2:Main} and the current value is "5", so the value
            // becomes -1, because folder 5 is hidden or gone.
            if (!newValues.ContainsKey(folderIndex.ToString()))
            {
                folderIndex = this._noneValue;
            }
            // The range is set before the value, so the value written is always one of the offered
            // keys.
            homeFloderParam.SetRange(newValues, true);
            homeFloderParam.SetRamValue(folderIndex.ToString(), false);
        }

        /// <summary>
        /// Looks up the display text of the group whose static id equals index. The first row whose
        /// StaticGroupIDParamId parameter matches is used. A missing block, table, row or alias
        /// parameter gives an empty string, which callers treat as no group.
        /// </summary>
        private string GetGroupAlias(BlockData _groupBlock, int index, int aliasParamId, int StaticGroupIDParamId)
        {
            string alias = string.Empty;
            if (_groupBlock == null || _groupBlock.Table == null || _groupBlock.Table.RowParams == null)
            {
                return alias;
            }
            var groupRow = _groupBlock.Table.RowParams.FirstOrDefault(row =>
            {
                var _par = row.GetParamByParamId(StaticGroupIDParamId);
                return _par != null && int.Parse(_par.Value) == index;
            });
            if (groupRow == null)
            {
                return alias;
            }
            var aliasParam = groupRow.GetParamByParamId(aliasParamId);
            if (aliasParam != null)
            {
                alias = aliasParam.UiValue;
            }
            return alias;
        }
        /// <summary>
        /// 获取指定favourite下的AP列表
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetFavouriteAPList(Config.ComplexLink relation, Data.BusinessData.TemplateBase template, string foldername)
        {
            // Maps group static id to alias for the favourite table whose Name equals foldername.
            // The caller passes the folder's displayed text, so the match is by name rather than
            // by key.
            var currentGroup = new Dictionary<int, string>();
            var favourite = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 110).BlockId, template, false);
            var favtable = favourite.Table2D.TableParams.FirstOrDefault(x => x.Name == foldername);
            var groupBlock = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
            int aliasParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId;
            int StaticGroupIDParamId = relation.InitiativeParamCollection.FirstOrDefault(e => 7 == e.Index).ParamId;
            foreach (var favprow in favtable.RowParams)
            {
                // Rows whose entry 112 value is missing or not numeric are skipped.
                var switchParam = favprow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 112).ParamId);
                int index_fav = 0;
                if (switchParam != null && int.TryParse(switchParam.Value, out index_fav))
                {
                    var rowtypeparam = favprow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 113).ParamId);
                    // Rows whose entry 113 value is "2" are skipped.
                    if (!rowtypeparam.Value.Equals("2"))
                    {
                        //获取这一行指定的Group是AP常态还是AP静态
                        int groupblockid = 0;
                        var newwgav = favprow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 114).ParamId);
                        // The entry 114 value picks one of two fixed block ids, and any other
                        // value leaves 0. A row is used only when the chosen id is the id of the
                        // entry 0 block that aliases come from.
                        if (newwgav.Value == "0")
                        {
                            groupblockid = 12;
                        }
                        else if (newwgav.Value == "1")
                        {
                            groupblockid = 561;
                        }

                        if (groupBlock.ID == groupblockid)
                        {
                            // Entry 115 gives the group's static id. Only the first row for each
                            // id is kept, and only when that group has a non-empty alias.
                            var tablecurrentgroup = favprow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 115).ParamId);
                            int typevalue = 0;
                            if (tablecurrentgroup != null && int.TryParse(tablecurrentgroup.Value, out typevalue))
                            {
                                if (!currentGroup.ContainsKey(typevalue))
                                {
                                    string alias = GetGroupAlias(groupBlock, typevalue, aliasParamId, StaticGroupIDParamId);
                                    if (alias != string.Empty)
                                    {
                                        currentGroup.Add(typevalue, alias);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return currentGroup;
        }
        /// <summary>
        /// 更新DMO HOME 分组表
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        private void UpdateDMOHomeGroupParam(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            // The folder value decides which groups are offered; a value that does not parse is
            // written back as none.
            var folderparam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            int currentFloderIndex = 0;
            if (!int.TryParse(folderparam.Value, out currentFloderIndex))
            {
                currentFloderIndex = this._noneValue;
                folderparam.SetRamValue(this._noneValue.ToString(), false);
            }
            var folder = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            var folderTable = folder.Table2D;

            var newValues = new Dictionary<string, string>();
            newValues.Add(this._noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Only a non-negative folder index loads groups; otherwise the range holds just
            // "None".
            if (currentFloderIndex >= 0)
            {
                int _StaticFolderID = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
                // Finds the folder table whose entry 6 static id equals the selected folder, so
                // the lookup is by static id rather than by table position.
                var thisFolderTable = folderTable.TableParams.FirstOrDefault(r =>
                {
                    var _folderStaticParam = r.AttachedData.FirstOrDefault(p => p.Id == _StaticFolderID);
                    return _folderStaticParam != null && int.Parse(_folderStaticParam.Value) == currentFloderIndex;
                });

                // The group table, the entry 0 block, supplies each group's name, matched by the
                // entry 7 static group id.
                var block = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);

                var favTable = block.Table;
                int staticgroupparamid = relation.InitiativeParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId;

                // No static folder has this id. When favourites are switched on, the groups come
                // from the favourite table that has the folder's displayed name.
                if (thisFolderTable == null)
                {
                    var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    var switchparam = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
                    if (switchparam.Value == "1")
                    {
                        var favouriteApList = GetFavouriteAPList(relation, template, folderparam.UiValue);
                        favouriteApList.ToList().ForEach(pair => { newValues.Add(pair.Key.ToString(), pair.Value); });
                    }
                }
                else
                {
                    // Each folder row names a group through its entry 1 value. Rows whose value is
                    // missing or not numeric, rows pointing at no existing group, and rows whose
                    // entry 5 value is "2" add nothing.
                    for (int i = 0; i < thisFolderTable.RowParams.Count; i++)
                    {
                        var index = thisFolderTable.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                        if (index != null)
                        {
                            int index_1 = 0;
                            if (int.TryParse(index.Value, out index_1))
                            {
                                var favouriteRow = favTable.RowParams.FirstOrDefault(row =>
                                {
                                    var _groupParam = row.GetParamByParamId(staticgroupparamid);
                                    return _groupParam != null && int.Parse(_groupParam.Value) == index_1;
                                });
                                if (favouriteRow != null)
                                {
                                    var favouriteApgroupvalue = thisFolderTable.RowParams[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId);
                                    if (!favouriteApgroupvalue.Value.Equals("2"))
                                    {
                                        var favouriteApgroupnamaparam = favouriteRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                                        if (favouriteApgroupnamaparam != null)
                                        {
                                            var favouriteApgroupnamavalue = favouriteRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId);
                                            // The key is the group row's own entry 7 value, which
                                            // equals the row's entry 1 value. With several rows
                                            // for one group, the first name is kept.
                                            int c_index = favouriteApgroupnamavalue == null ? this._noneValue : int.Parse(favouriteApgroupnamavalue.Value);
                                            if (!newValues.ContainsKey(c_index.ToString()))
                                            {
                                                newValues.Add(c_index.ToString(), favouriteApgroupnamaparam.UiValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            var homeGroupParam = passivityParamBases.FirstOrDefault(u =>
                     u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            // The range is replaced before the value is checked, so the check below runs against
            // the new keys.
            homeGroupParam.SetRange(newValues, true);
            // With no folder selected, the group selection is always none.
            if (folderparam.Value.Equals(this._noneValue.ToString()))
            {
                homeGroupParam.SetRamValue(this._noneValue.ToString(), false);
                return;
            }
            // Example: folder "2" has rows for groups 3 and 7, and the row for 7 has entry 5 set
            // to "2". The range becomes {-1:None, 3:name}, and a current group of "7" falls back
            // to -1.
            int index_cur = this._noneValue;
            if (!int.TryParse(homeGroupParam.Value, out index_cur))
            {
                index_cur = this._noneValue;
            }
            if (!newValues.ContainsKey(index_cur.ToString()))
            {
                index_cur = this._noneValue;
            }

            homeGroupParam.SetRamValue(index_cur.ToString(), false);
        }
    }
}
