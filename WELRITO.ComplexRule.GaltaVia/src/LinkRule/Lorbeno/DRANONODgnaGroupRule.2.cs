/*
 * Keeps the pre-default group parameter on each page of a passive 2D table in step with a group
 * table, for the Lorbeno product. AppliedPassivityBlockRule is the entry point. With no event args
 * it locks both tables and seeds the pre-default choices. Otherwise it picks a handler from the
 * args type (delete, batch delete, move up, move down) or only refreshes the default group range
 * when rows are added. Every handler finds the passive block the same way and leaves value
 * rebuilding to DgnaFloderHelper, which also supplies the selected folder and default group
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// The rule is identified by the product type and link type returned below, and all of its
    /// behavior lives in the AppliedPassivityBlockRule override and the private helpers it calls.
    /// </summary>
    public class DRANONODgnaGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4019;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase>
            initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Null is returned with nothing changed when the relation is null or either input
            // collection is null or empty; a null template is allowed through and is checked by
            // the helpers.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Null args stands for initial setup rather than a user event, so the tables are
            // configured once and the passive blocks are returned.
            if (args == null)
            {
                //需要初始化
                InitDGNA(relation, template);
            }
            else
            {
                if (args is ValueChangedArgs)
                {
                    var valueArg = args as ValueChangedArgs;
                    // Only a change to the group name parameter is acted on; any other value
                    // change returns null and leaves the tables untouched.
                    if (!valueArg.CurrentParamBase.Id.Equals(DgnaFloderHelper.DgnaGroupNameParamId))
                    {
                        //目前只有，分组名称 改变时才会触发，其他会话不接受
                        return null;
                    }
                    // The relation entries with Index 0 select the blocks; if no entry has Index
                    // 0, FirstOrDefault yields null and reading BlockId throws.
                    var initBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
                    var initTable = initBlock.Table;
                    var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
                    var psTable = psBlock.Table2D;
                    // After a rename, every page of the passive 2D table has its pre-default group
                    // range rebuilt.
                    foreach (var table in psTable.TableParams)
                    {
                        DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);

                    }
                }
                else if (args is BatchDeleteRowArgs)
                {
                    // The delete handlers clear values that referred to removed rows before the
                    // default group range is refreshed.
                    var deletedArgs = args as BatchDeleteRowArgs;
                    BatchDeleteDGNAGroup(relation, template, deletedArgs);
                    UpdateDefaultGroupParamRange(template);
                }
                else if (args is DeleteRowArgs)
                {
                    var deletedArgs = args as DeleteRowArgs;
                    DeleteDGNAGroup(relation, template, deletedArgs);
                    UpdateDefaultGroupParamRange(template);
                }
                else if (args is TableMoveUpArgs)
                {
                    var tableArgs = args as TableMoveUpArgs;
                    // Moves only rebuild the pre-default ranges; the default group range is not
                    // refreshed for them.
                    MoveUpDGNAGroup(relation, template, tableArgs);
                }
                else if (args is TableMoveDownArgs)
                {
                    var tableArgs = args as TableMoveDownArgs;
                    MoveDownDGNAGroup(relation, template, tableArgs);
                }
                else if (args is BatchAddRowArgs || args is AddRowArgs)
                {
                    // Adding rows changes no stored values, so only the default group range is
                    // refreshed.
                    UpdateDefaultGroupParamRange(template);
                }
                else
                {
                    //其他Table
                    return null;
                }
            }
            // Every handled case returns the same passive collection it received, because the
            // blocks are changed in place.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Finds the folder page whose TMODGNAGroupID value equals the selected folder index and
        /// has the helper rebuild its default group range. It returns early when the template, the
        /// selection parameter or the folder block is missing, when the selection is not an
        /// integer, or when it is below StartFolderIndex. Example: a selection of "2" picks the
        /// page whose group ID value is "2".
        /// </summary>
        private void UpdateDefaultGroupParamRange(TemplateBase template)
        {
            if (template == null)
            {
                return;
            }
            var checkedFolderParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (checkedFolderParam == null)
            {
                return;
            }
            var floderIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(checkedFolderParam.Value, out floderIndex))
            {
                return;
            }
            if (floderIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }
            var dgnaFloderBlock = BlockDataFactory.Instance.FindBlockData(
                DgnaFloderHelper.DgnaFloderBlockId,
                template);
            if (dgnaFloderBlock == null)
            {
                return;
            }
            var dgnaGroupFolder = dgnaFloderBlock.Table2D;
            // int.Parse throws on any group ID value that is not numeric, and when no page
            // matches, null is passed on to the helper.
            var table = dgnaGroupFolder.TableParams.FirstOrDefault(
                e => e.ParamId == DgnaFloderHelper.TMODGNAGroupID && int.Parse(e.Value) == floderIndex);
            DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, table);
        }

        /// <summary>
        /// Makes the initiative table read-only (no editing, moving, row updates or any kind of
        /// add, and every row locked), then fixes the passive table's pages and seeds the
        /// pre-default group choices.
        /// </summary>
        private void InitDGNA(ComplexLink relation, TemplateBase template)
        {
            if (relation == null || template == null)
            {
                return;
            }
            var initBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var initTable = initBlock.Table;
            initTable.IsAllowEdit = false;
            initTable.CanMove = false;
            initTable.CanUpdateRow = false;
            initTable.CanAdd = false;
            initTable.CanBatchAdd = false;
            initTable.CanCustomAdd = false;
            initTable.DataTemplate.CanEdit = false;
            foreach (var initRow in initTable.RowParams)
            {
                initRow.CanEdit = false;
            }
            var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var psTable = psBlock.Table2D;

            // The template definition of the pre-default parameter becomes a combo box whose only
            // entry maps "-1" to the localized None text; a missing definition makes the following
            // calls throw.
            var defaultGroupParamPreDefinition =
                psTable.AttachDataTemplate.FirstOrDefault(
                    p =>
                        p.Id == DgnaFloderHelper.PreDefaultGroupParamId);
            defaultGroupParamPreDefinition.SetUiType(ParamUiType.ComboBox);
            defaultGroupParamPreDefinition.SetRange(new Dictionary<string, string>() {
                {"-1",LanguagePackage.FindKey("None") } }, true);

            // The passive table keeps its current pages: pages can't be added, deleted or moved.
            psTable.IsAllowEdit = false;
            psTable.CanMove = false;
            psTable.CanAddPage = false;
            psTable.CanDeletePage = false;

            // Only pages that carry the pre-default parameter get their range rebuilt from the
            // current groups.
            foreach (var table in psTable.TableParams)
            {
                if (table.AttachedData.Exists(
                    p =>
                        p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId)))
                {
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template,table);

                }

            }
        }

        /// <summary>
        /// Clears each passive page's pre-default value when it matched the deleted row and
        /// rebuilds that page's range. Then, only when the deletion came from the group block and a
        /// valid folder is selected, it resets the default group if that group was deleted.
        /// Example: deleting row 3 while a page holds "3" sets it back to its DefaultValue.
        /// </summary>
        private void DeleteDGNAGroup(ComplexLink relation, TemplateBase template, DeleteRowArgs deleteArgs)
        {
            if (relation == null || template == null || deleteArgs == null)
            {
                return;
            }
            var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var psTable = psBlock.Table2D;

            foreach (var table in psTable.TableParams)
            {
                //根据情况修改相应的索引
                var parm = table.AttachedData.FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                // A value that doesn't parse, or a page without the parameter (parm null), falls
                // into the bare catch, which rebuilds that page's range and moves to the next
                // page.
                var index = -1;
                try
                {
                    index = int.Parse(parm.Value);
                }
                catch
                {
                    //配置错误，尝试恢复之前的设置,这些错误不应该发生
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template,table);
                    continue;
                }
                // Only a value equal to the deleted index is reset; all other values are kept
                // unchanged.
                if (deleteArgs.DeletedIndex == index)
                {
                    //选中，选中索引为null时，不选中
                    parm.Value = parm.DefaultValue;
                }

                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template,table);

            }

            // The default group parameter is only touched when the deleted row belongs to the
            // group block itself.
            if (deleteArgs.CurrentTable.BlockID != DgnaFloderHelper.DgnaGroupBlockId)
            {
                return;
            }
            //选中文件夹
            var folder = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (folder == null)
            {
                return;
            }
            var folderoldIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(folder.Value, out folderoldIndex))
            {
                return;
            }
            // A selected folder below StartFolderIndex means no folder is chosen, so there is no
            // default group to check.
            if (folderoldIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }
            //for change defaultGroup
            var defaultFolderParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);
            if (defaultFolderParam == null)
            {
                return;
            }
            var defaultGroupoldIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(defaultFolderParam.Value, out defaultGroupoldIndex))
            {
                return;
            }
            // This single-row path resets to NoneIndexValue, whereas the batch path resets to the
            // parameter's DefaultValue.
            if (deleteArgs.DeletedIndex == defaultGroupoldIndex)
            {
                //默认分组被删除
                defaultFolderParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
            }
        }

        /// <summary>
        /// Follows the same flow as DeleteDGNAGroup but checks values against the set of deleted
        /// indices rather than one index.
        /// </summary>
        private void BatchDeleteDGNAGroup(ComplexLink relation, TemplateBase template, BatchDeleteRowArgs deleteArgs)
        {
            if (relation == null || template == null || deleteArgs == null)
            {
                return;
            }
            var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var psTable = psBlock.Table2D;

            foreach (var table in psTable.TableParams)
            {
                //根据情况修改相应的索引
                var parm = table.AttachedData.FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                var index = -1;
                try
                {
                    index = int.Parse(parm.Value);
                }
                catch
                {
                    //配置错误，尝试恢复之前的设置,这些错误不应该发生
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
                    continue;
                }
                // Example: with DeletedIndexs {1, 4}, a page holding "4" is reset and a page
                // holding "2" is kept.
                if (deleteArgs.DeletedIndexs.Contains(index))
                {
                    //选中，选中索引为null时，不选中
                    parm.Value = parm.DefaultValue;
                }

                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);

            }

            // As in the single delete, folder and default group handling applies only to deletions
            // from the group block.
            if (deleteArgs.CurrentTable.BlockID != DgnaFloderHelper.DgnaGroupBlockId)
            {
                return;
            }
            //选中文件夹
            var folder = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);
            if (folder == null)
            {
                return;
            }
            var folderoldIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(folder.Value, out folderoldIndex))
            {
                return;
            }
            if (folderoldIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return;
            }
            //for change defaultGroup
            var defaultFolderParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);
            if (defaultFolderParam == null)
            {
                return;
            }
            var defaultGroupoldIndex = DgnaFloderHelper.NoneIndexValue;
            if (!int.TryParse(defaultFolderParam.Value, out defaultGroupoldIndex))
            {
                return;
            }

            // The default group is reset to its DefaultValue when its index is among those
            // deleted.
            if (deleteArgs.DeletedIndexs.Contains(
                defaultGroupoldIndex))
            {
                defaultFolderParam.Value = defaultFolderParam.DefaultValue;
            }
        }

        /// <summary>
        /// After a row moves up, rebuilds the pre-default range on every passive page; stored page
        /// values are not rewritten, so they keep the same numeric index.
        /// </summary>
        private void MoveUpDGNAGroup(ComplexLink relation, TemplateBase template, TableMoveUpArgs moveArgs)
        {
            if (relation == null || template == null || moveArgs == null)
            {
                return;
            }
            var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var psTable = psBlock.Table2D;
            var newSelectedRowIndex = moveArgs.CurrentTable.GetIndex(moveArgs.CurrentRow);
            foreach (var table in psTable.TableParams)
            {
                //根据情况修改相应的索引
                var parm = table.AttachedData.FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                var index = -1;
                try
                {
                    // Both the parse-success and parse-failure paths end in a range rebuild; the
                    // catch only skips the second call.
                    index = int.Parse(parm.Value);
                }
                catch
                {
                    //配置错误，尝试恢复之前的设置,这些错误不应该发生
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
                    continue;
                }
                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
            }
        }

        /// <summary>
        /// Mirrors MoveUpDGNAGroup for a downward move: each passive page's range is rebuilt and
        /// stored values stay as they are.
        /// </summary>
        private void MoveDownDGNAGroup(ComplexLink relation, TemplateBase template, TableMoveDownArgs moveArgs)
        {
            if (relation == null || template == null || moveArgs == null)
            {
                return;
            }
            var psBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            var psTable = psBlock.Table2D;
            var newSelectedRowIndex = moveArgs.CurrentTable.GetIndex(moveArgs.CurrentRow);
            foreach (var table in psTable.TableParams)
            {
                //根据情况修改相应的索引
                var parm = table.AttachedData.FirstOrDefault(p => p.Id.Equals(DgnaFloderHelper.PreDefaultGroupParamId));
                var index = -1;
                try
                {
                    // A missing parameter or non-numeric value is caught here, and that page still
                    // gets its range rebuilt before the loop continues.
                    index = int.Parse(parm.Value);
                }
                catch
                {
                    //配置错误，尝试恢复之前的设置,这些错误不应该发生
                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
                    continue;
                }
                DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, table);
            }
        }
    }
}
