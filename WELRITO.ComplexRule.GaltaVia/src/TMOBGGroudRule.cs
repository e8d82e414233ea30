/*
 * Reacts to edits of the BG group list. When rows are added, it deletes folder, scan-list and
 * quick-switch rows that already point at the added group index, then rebuilds the alias choices
 * offered by each affected table and by the group settings. Plain control and language updates
 * skip the removal and only refresh the choices. AppliedPassivityBlockRule is the entry point: it
 * resolves blocks and params from the link relation by their Index, calls RemoveRowItem for each
 * new row, then calls UpdateGroupSetting. Group index values become aliases through the group
 * list's static group id column. Each rebuilt choice list starts with "-1" for None and keeps the
 * previous selection by its alias text where it still exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link rule 4018 for DRANONO. It keeps group folders, scan lists, quick-switch entries and the
    /// group settings choices in step with the BG group list.
    /// </summary>
    public class TMOBGGroudRule : ComlpexRuleBase
    {
        /// <summary>
        /// Param id read from folder-table rows; a value of "2" marks the row hidden, and both
        /// choice builders (UpdateGroupSetting and UpdateAttachParams) leave such rows out.
        /// </summary>
        private readonly int Folder_group_Visiblty = 233;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4018;
        }

        /// <summary>
        /// Returns null when an input is null or empty, the update source is not handled, or the
        /// edit is not on the group index block. Otherwise the blocks in passivityBlockDatas are
        /// changed in place and the same collection is returned.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args == null)
            {
                return null;
            }
            // Only direct control edits, language changes and single or batch row adds are
            // handled; every other source leaves all blocks untouched.
            if (args.Source != UpdateSource.Control && args.Source != UpdateSource.Lanuage &&
                args.Source != UpdateSource.ControlAddRow && args.Source != UpdateSource.ControlBatchAddRow)
            {
                return null;
            }
            var bgGroupIndexParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();

            if (bgGroupIndexParam == null)
            {
                return null;
            }
            // Acts only when the edited block is the one holding the group index param, so edits
            // made inside folder or scan-list blocks never trigger removals here.
            if (bgGroupIndexParam.BlockId != args.GetBlockId())
            {
                return null;
            }
            var folderBlockConfig = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (folderBlockConfig == null)
            {
                return null;
            }
            // Roles by Index: passivity param 0 is the selected folder and passivity param 1 the
            // pre group index choice. Initiative param 1 is the alias and initiative param 2 the
            // static group id.
            var groupSettingFolderSet = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var groupSettingPreGroupIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var aliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var staticgroupid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // The group list is the block that owns the alias param; every alias lookup below
            // resolves against this one block.
            var groupListBlock = BlockDataFactory.Instance.FindBlockData(aliasConfig.BlockId, template, false);
            if (args.Source == UpdateSource.ControlAddRow)
            {
                var addRow = args as AddRowArgs;
                if (addRow == null)
                {
                    return null;
                }
                // The added row's group index value decides which folder, scan-list and
                // quick-switch rows are deleted.
                RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexParam, addRow.CurrentRow, groupListBlock, template);
                // When the row was added to the block of the selected-folder param, link
                // processing is run again for the same args, before the choices are rebuilt.
                if (
                    addRow.CurrentTable.BlockID.Equals(
                        relation.PassivityParamCollection.FirstOrDefault(t => t.Index == 0).BlockId))
                {
                    ComplexLinkService.Instance.TryAppliedLink(template, args);
                }
            }
            else if (args.Source == UpdateSource.ControlBatchAddRow)
            {
                var batchAddRow = args as BatchAddRowArgs;
                if (batchAddRow == null)
                {
                    return null;
                }

                // Added rows sit at the end of the table. With 10 rows and AddCount 3, rows at
                // positions 9, 8 and 7 are processed in that order.
                var rowParamsCount = batchAddRow.CurrentTable.RowParams.Count;
                for (var i = 1; i <= batchAddRow.AddCount; i++)
                {
                    var row = batchAddRow.CurrentTable.RowParams[rowParamsCount - i];
                    RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexParam, row, groupListBlock, template);
                }

                if (
                    batchAddRow.CurrentTable.BlockID.Equals(
                        relation.PassivityParamCollection.FirstOrDefault(t => t.Index == 0).BlockId))
                {
                    ComplexLinkService.Instance.TryAppliedLink(template, args);
                }
            }
            //处理组设置上当前选中的分组
            UpdateGroupSetting(folderBlockConfig, groupSettingFolderSet, groupSettingPreGroupIndex, aliasConfig, staticgroupid, template, groupListBlock);

            //设置分组的快速切换BG组和扫描列表中的BG组
            var dic = new Dictionary<string, string>();
            dic.Add("-1", LanguagePackage.FindKey("None"));
            // From here on, the selected folder is checked by name rather than by position.
            var folderBlockData = BlockDataFactory.Instance.FindBlockData(folderBlockConfig.BlockId, template, false);
            var groupSettingFolderSetPb = template.FindParamBase(new List<int>() {groupSettingFolderSet.ParamId}).FirstOrDefault();
            var preGroupIndexPb = template.FindParamBase(new List<int>() {groupSettingPreGroupIndex.ParamId}).FirstOrDefault();
            // True when a folder is selected but its displayed name matches no folder table any
            // more, i.e. the folder was removed.
            if (groupSettingFolderSetPb.Value != "-1" &&
                !folderBlockData.Table2D.TableParams.Any(tb => tb.Name == groupSettingFolderSetPb.UiValue))
            {
                //分组名称被删除了
                var favouriteSwitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                // Initiative param 120 is a switch; only its value "1" lets quick-switch entries
                // be offered for the missing folder.
                var favouriteSwitchPb = BlockDataFactory.Instance.FindBlockData(favouriteSwitch.BlockId, template,false).Params.FirstOrDefault(x => x.Id == favouriteSwitch.ParamId);

                if (favouriteSwitchPb.Value == "1")
                {
                    // Quick-switch rows are read from the table of passivity block 3 that still
                    // carries the missing folder's name.
                    var bgfintotable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template, false)
                        .Table2D.TableParams.FirstOrDefault(x => x.Name == groupSettingFolderSetPb.UiValue);
                    if (bgfintotable != null)
                    foreach (var bgfinerow in bgfintotable.RowParams)
                    {
                        var quickmodel = bgfinerow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 6).ParamId);
                        if (quickmodel != null && quickmodel.Value != null)
                        {
                            // Rows whose block-3 param is "2" (hidden) or whose block-5 param is
                            // "1" are left out. For each remaining quick-switch value, only the
                            // first alias seen is kept.
                            if (bgfinerow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).ParamId).Value.Equals("2"))//这行设置为 hide
                            {
                            }
                            else if (bgfinerow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 5).ParamId).Value == "1")
                            {
                            }
                            else
                            {
                                if (!dic.ContainsKey(quickmodel.Value))
                                {
                                    var aliasparambase = bgfinerow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).ParamId);
                                    dic.Add(quickmodel.Value, aliasparambase.UiValue);
                                }
                            }
                        }
                    }                   
                }
                // Runs whether or not the switch is on, so with it off the range holds only None;
                // the selection always falls back to "-1".
                preGroupIndexPb.SetRange(dic);
                preGroupIndexPb.SetRamValue("-1".ToString());
            }
            // Reached on every path that did not return null earlier, after all removals and
            // choice updates.
            OneCallHelper.SetOneCallGroupCallIndexInTable(template, Mode.DRANONO, OperatType.Delete);
            return passivityBlockDatas;
        }

        /// <summary>
        /// Rebuilds the pre group index choices from the rows of the folder table chosen by the
        /// selected-folder param, whose value is a table position. Each row's group index is turned
        /// into an alias through the group list's static group id column. If any needed block or
        /// param is missing, nothing changes.
        /// </summary>
        private void UpdateGroupSetting(PassivityBlock folderBlockConfig, PassivityParam groupSettingFolderSet,
            PassivityParam groupSettingPreGroupIndex, InitiativeParam aliasConfig, InitiativeParam staticgroupid, TemplateBase template, BlockData groupListBlock)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("-1", LanguagePackage.FindKey("None"));
            var folderBlockData = BlockDataFactory.Instance.FindBlockData(folderBlockConfig.BlockId, template, false);
            if (folderBlockData == null || groupSettingFolderSet == null || groupSettingPreGroupIndex == null || aliasConfig == null || template == null)
            {
                return;
            }
            var groupSettingFolderSetPb = template.FindParamBase(new List<int>() { groupSettingFolderSet.ParamId }).FirstOrDefault();
            var preGroupIndexPb = template.FindParamBase(new List<int>() { groupSettingPreGroupIndex.ParamId }).FirstOrDefault();
            if (preGroupIndexPb == null
                || groupSettingFolderSetPb == null
                || groupListBlock == null)
            {
                return;
            }
            // A selection past the last folder table returns without touching the choices. "-1"
            // passes this check (Count <= -1 is false) and then returns at the null configTable
            // below. Convert.ToInt32 throws on a non-numeric value.
            if (folderBlockData.Table2D.TableParams.Count <= Convert.ToInt32(groupSettingFolderSetPb.Value))
            {
                return;
            }
            var configTable = groupSettingFolderSetPb.Value == "-1" ? null : folderBlockData.Table2D.TableParams[Convert.ToInt32(groupSettingFolderSetPb.Value)];
            if (configTable == null)
            {
                return;
            }
            foreach (var rowItem in configTable.RowParams)
            {
                var indexPb = rowItem.GetParamByParamId(folderBlockConfig.ParamId);
                // The index is a static group id, not a row position, so it is only looked up;
                // an index with no such group is skipped.
                if (indexPb != null)
                {
                    var aliaspb =
                        groupListBlock.Table.RowParams.FirstOrDefault(
                            r =>
                            {
                                var paramBase = r.GetParamByParamId(staticgroupid.ParamId);
                                return paramBase != null && paramBase.Value == indexPb.Value;
                            })?.GetParamByParamId(aliasConfig.ParamId);
                    // Hidden rows are not offered in the group choice, and a group held by two
                    // rows is offered once.
                    if (aliaspb != null && !rowItem.GetParamByParamId(Folder_group_Visiblty).Value.Equals("2") && !dic.ContainsKey(indexPb.Value))
                    {
                        dic.Add(indexPb.Value, aliaspb.UiValue);
                    }
                }
            }
            // The displayed alias is captured before SetRange replaces the range, so the selection
            // can be restored by text afterwards.
            var preValue = preGroupIndexPb.UiValue;
            preGroupIndexPb.SetRange(dic);
            if (!dic.ContainsValue(preGroupIndexPb.UiValue))
            {
                preGroupIndexPb.SetRamValue("-1");
                return;
            }
            // Example: previous alias "Alpha" with range {"-1": None, "5": "Alpha"} gives value
            // "5", so the choice follows the alias even if its key changed.
            preGroupIndexPb.SetRamValue(dic.FirstOrDefault(x => x.Value == preValue).Key.ToString());
        }

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="bgGroupIndexParam"></param>
        /// <param name="row"></param>
        /// <param name="groupListBlock"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private bool RemoveRowItem(ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            InitiativeParam bgGroupIndexParam, RowItemParam row, BlockData groupListBlock, TemplateBase template)
        {
            // Works in a fixed order: folder tables, then scan list, then quick-switch. If the
            // folder or scan-list config is missing, it returns false before the later steps;
            // callers ignore the result.
            var bgGroupIndexParamBase = row.GetParamByParamId(bgGroupIndexParam.ParamId);
            //BG组设置表
            var folderBlockConfig = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (folderBlockConfig == null)
            {
                return false;
            }
            // The block is taken from passivityBlockDatas, not the factory, so deletions land in
            // the collection the rule returns. When no block has this ID, the helper below does
            // nothing.
            var folderBlockData = passivityBlockDatas.Where(x => x.ID == folderBlockConfig.BlockId).FirstOrDefault();
            //删除BG组时，删除组中表格行
            RemoveRowItem(bgGroupIndexParamBase, folderBlockConfig, folderBlockData, relation, groupListBlock, template);
            //扫描列表
            var scanListBlockConfig = relation.PassivityBlockCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (scanListBlockConfig == null)
            {
                return false;
            }
            var scanListBlockData = passivityBlockDatas.Where(x => x.ID == scanListBlockConfig.BlockId).FirstOrDefault();
            //删除BG组时，删除扫描列表中表格行
            RemoveRowItem(bgGroupIndexParamBase, scanListBlockConfig, scanListBlockData, relation, groupListBlock, template);

            //删除快速切换中对应的项
            RemoveFavouriteFolderRowItem(passivityBlockDatas, relation, bgGroupIndexParam, row, template);

            return true;
        }

        /// <summary>
        /// Removes every row, in every table of passivity block 3, whose block-4 param equals the
        /// deleted group index and whose block-5 param equals type.
        /// </summary>
        private void DeleteFavouriteFolder(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template, ParamBase deletedpb, string type)
        {
            //底层BG组设置
            var bgFourIndexBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 3).BlockId);

            foreach (var table in bgFourIndexBlock.Table2D.TableParams)//table
            {
                // i advances only when a row is kept, because a removal shifts the next row into
                // position i. Example: rows [A, A, B] with A deleted leaves i at 0 twice, then
                // keeps B.
                for (int i = 0; i < table.RowParams.Count; )
                {
                    var row = table.RowParams[i];
                    var ParamBase = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).ParamId);  //底层BG组设置第一个索引
                    var ParamBaseb = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 5).ParamId);

                    if (ParamBase.Value == deletedpb.Value && ParamBaseb.Value == type)//删除的是同一个拉线的 左右值
                    {
                        table.RowParams.Remove(row);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        private void RemoveFavouriteFolderRowItem(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, InitiativeParam bgGroupIndexParam, RowItemParam row, TemplateBase template)
        {
            //底层BG组设置
            var bgGroupIndexParamBase = row.GetParamByParamId(bgGroupIndexParam.ParamId);
            // Only rows of type "0" are deleted; rows with block-5 value "1" stay, just as the
            // quick-switch choice builder skips them.
            DeleteFavouriteFolder(passivityBlockDatas, relation, template, bgGroupIndexParamBase, "0");
        }

		/// <summary>
		/// For each table of blockData0, it deletes the rows whose config param equals the given
		/// group index. It then rebuilds the table's attached alias choice, so a selection pointing
		/// at a removed alias falls back to None.
		/// </summary>
		private void RemoveRowItem(ParamBase bgGroupIndexParamBase, PassivityBlock passivityBlock0, BlockData blockData0, ComplexLink relation, BlockData groupListBlock, TemplateBase template)
		{
		    var staticGroupIdPassivityBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            var aliasInitativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
		    var staticGroupIdInitativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
		    if (blockData0 != null && blockData0.Table2D != null)
		    {
		        foreach (var table in blockData0.Table2D.TableParams)
		        {
		            var indexCounts = new List<int>();
		            var staticIndexCounts = new List<int>();
		            for (int i = 0; i < table.Count; i++)
		            {
		                var pb_frome_config = table.RowParams[i].GetParamList().Where(b => b.Id == passivityBlock0.ParamId).FirstOrDefault();
		                if (pb_frome_config != null && pb_frome_config.Value == bgGroupIndexParamBase.Value)
		                {
		                    indexCounts.Add(i);
                            // Every matched row holds the same value, so this list ends with at
                            // most one static group id.
                            if (!staticIndexCounts.Contains(Convert.ToInt32(pb_frome_config.Value)))
                                staticIndexCounts.Add(Convert.ToInt32(pb_frome_config.Value));
		                }
		            }
		            // Positions are removed from the highest down so earlier positions stay valid;
		            // [1, 4] removes 4 first, then 1.
		            indexCounts.OrderByDescending(x => x).ToList().ForEach(x => table.RowParams.RemoveAt(x));
                    // Aliases of the removed ids are passed on so a selection showing one of them
                    // is cleared.
                    var dic = GetAlias(aliasInitativeParam, staticGroupIdInitativeParam, template, staticIndexCounts);
                    UpdateAttachParams(groupListBlock, aliasInitativeParam, staticGroupIdInitativeParam, table,
                        staticGroupIdPassivityBlock,
                        passivityBlock0, dic.Select(x => x.Value).ToList());
		        }
		    }
		}

        /// <summary>
        /// Rebuilds the choice range of one table's attached param from the table's remaining
        /// visible rows. Returns without change when the attached param is missing or the group
        /// list is empty.
        /// </summary>
        private void UpdateAttachParams(BlockData blockData, InitiativeParam aliasConfig, InitiativeParam staticgroupid, TableParam currentTable, PassivityBlock attachParamConfig,
             PassivityBlock tableAliasConfig, List<string> aliasCollection)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("-1", LanguagePackage.FindKey("None"));
            // The attached param's id comes from passivity block 2.
            var attachParam = currentTable.AttachedData.FirstOrDefault(x => x.Id == attachParamConfig.ParamId);
            if (attachParam == null ||
                blockData.Table == null ||
                blockData.Table.RowParams == null ||
                !blockData.Table.RowParams.Any())
            {
                return;
            }
            var preValue = attachParam.UiValue;
            foreach (var row in currentTable.RowParams)
            {
                if (row == null)
                {
                    continue;
                }
                var rowIndexPb = row.GetParamByParamId(tableAliasConfig.ParamId);
                if (rowIndexPb == null)
                {
                    continue;
                }
                //获取与显示数值相同的索引
                var alias = blockData.Table.RowParams.FirstOrDefault(
                    r =>
                    {
                        var paramBase = r.GetParamByParamId(staticgroupid.ParamId);
                        return paramBase != null && paramBase.Value == rowIndexPb.Value;
                    });
                if (alias == null)
                {
                    continue;
                }
                var aliasPb = alias.GetParamByParamId(aliasConfig.ParamId);
                if (aliasPb == null || row.GetParamByParamId(Folder_group_Visiblty).Value.Equals("2") || dic.ContainsKey(rowIndexPb.Value))
                {
                    continue;
                }
                dic.Add(rowIndexPb.Value, aliasPb.UiValue);
            }
            // A previous alias in aliasCollection is reset even if another remaining row shares
            // that alias. Example: "Alpha" removed while still listed still gives "-1". Otherwise
            // the selection is kept by alias text, or falls back to "-1".
            if (aliasCollection.Contains(preValue))
            {
                attachParam.SetRange(dic);
                attachParam.SetRamValue("-1");
                return;
            }
            attachParam.SetRange(dic);
            attachParam.SetRamValue(dic.ContainsValue(preValue) ? dic.FirstOrDefault(x => x.Value == preValue).Key.ToString() : "-1");
        }

        /// <summary>
        /// Maps each static group id in indexs to its alias in the alias param's block. Ids with no
        /// matching group row are skipped, and a missing block gives an empty map.
        /// </summary>
        private Dictionary<int, string> GetAlias(InitiativeParam aliasConfig, InitiativeParam staticgroupid, TemplateBase template, List<int> indexs)
        {
            var dic = new Dictionary<int, string>();
            var block = BlockDataFactory.Instance.FindBlockData(aliasConfig.BlockId, template, false);
            if (block == null)
            {
                return dic;
            }
            foreach (var index in indexs)
            {
                var aliasParamBase = block.Table.RowParams.FirstOrDefault(
                    row =>
                    {
                        var paramBase = row.GetParamByParamId(staticgroupid.ParamId);
                        // int.Parse throws a FormatException when a row's static group id is not
                        // numeric.
                        return paramBase != null && int.Parse(paramBase.Value) == index;
                    })?.GetParamByParamId(aliasConfig.ParamId);
                if (aliasParamBase == null)
                {
                    continue;
                }
                dic.Add(index, aliasParamBase.UiValue);
            }
            return dic;
        }
    }
}
