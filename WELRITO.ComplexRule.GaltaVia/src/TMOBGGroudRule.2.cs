/*
 * Keeps a device's group-related tables and selection lists consistent for the Alias, FileImport,
 * InsertFavoriteRow and DeleteFavoriteRow update sources, and only when the change came from the
 * block of the initiative param at index 0. For row inserts and batch deletes, each affected row's
 * group index is used to remove matching rows from the two passivity tables and from the favourite
 * folder block, and each table's attached selection range is then rebuilt from its remaining rows.
 * Rebuilding looks up each row's alias in the group list block by static group id rather than by
 * row position. For every accepted source, the range of the group-setting param is then rebuilt
 * from the folder table chosen by the folder-set param, or from the favourites block when that
 * choice names no folder table. Selections are restored by display text after each rebuild, and
 * the run ends by updating the one-call group index in delete mode.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using G2CPS.ConfigUtility.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DataManager.Service;
using WELRITO.Special.ComplexRule;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class TMOBGGroudRule : ComlpexRuleBase
    {
        /// <summary>
        /// Param id read from each folder row. A row whose value there is "2" is left out of every
        /// range built in this class.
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
        /// Returns null when the change is skipped. Otherwise it edits the tables of
        /// passivityBlockDatas in place and returns the same collection.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The initiative and passivity inputs must be present and non-empty, and args is
            // needed to pick the source and block id.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any() || args == null)
            {
                return null;
            }

            // Any other update source returns null before anything is read or changed.
            if (args.Source != UpdateSource.Alias
                && args.Source != UpdateSource.FileImport
                && args.Source != UpdateSource.InsertFavoriteRow
                && args.Source != UpdateSource.DeleteFavoriteRow)
            {
                return null;
            }

            // The initiative param at index 0 gives the group index column of the changed rows.
            // Its block id must equal the block that raised the change, so edits made elsewhere
            // are ignored.
            var bgGroupIndexInitiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (bgGroupIndexInitiativeParam == null)
            {
                return null;
            }

            if (bgGroupIndexInitiativeParam.BlockId != args.GetBlockId())
            {
                return null;
            }

            // Passivity block index 0 names the folder block. Its ParamId is the group index
            // column in the folder tables, both here and in RemoveRowItem.
            var folderBlockConfig = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (folderBlockConfig == null)
            {
                return null;
            }

            // Passivity params 0 and 1 are the folder-set selector and the param whose range is
            // rebuilt. Initiative params 1 and 2 are the alias and static group id columns of the
            // group list.
            var groupSettingFolderSet = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var groupSettingPreGroupIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var aliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var staticgroupid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            // The group list block is looked up once and shared by the row removal and both range
            // rebuilds.
            var groupListBlock = BlockDataFactory.Instance.FindBlockData(aliasConfig.BlockId, template, false);

            // For a single insert, only CurrentRow's group index drives the removal.
            if (args.Source == UpdateSource.InsertFavoriteRow)
            {
                var addRowArgs = args as AddRowArgs;
                if (addRowArgs == null)
                {
                    return null;
                }

                RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexInitiativeParam, addRowArgs.CurrentRow, groupListBlock, template);

                // When the changed table belongs to the folder-set param's block, the link service
                // is tried again with the same template and args after the rows are removed.
                if(addRowArgs.CurrentTable.BlockID.Equals(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    ComplexLinkService.Instance.TryAppliedLink(template, args);
                }
            }
            else if (args.Source == UpdateSource.DeleteFavoriteRow)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;

                if (batchAddRowArgs == null)
                {
                    return null;
                }

                // The affected rows are the last AddCount rows of the current table. For example,
                // with 10 rows and AddCount 3, rows 9, 8 and 7 are used.
                var count = batchAddRowArgs.CurrentTable.RowParams.Count;
                for (var i = 1; i <= batchAddRowArgs.AddCount; i++)
                {
                    var row = batchAddRowArgs.CurrentTable.RowParams[count - i];
                    RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexInitiativeParam, row, groupListBlock, template);
                }

                if (batchAddRowArgs.CurrentTable.BlockID.Equals(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    ComplexLinkService.Instance.TryAppliedLink(template, args);
                }
            }

            // Runs for all four accepted sources, after any removals, so the rebuilt range
            // reflects the folder table as it now stands.
            UpdateGroupSetting(folderBlockConfig, groupSettingFolderSet, groupSettingPreGroupIndex, aliasConfig, staticgroupid, template, groupListBlock);

            {
                // Handles a folder-set choice that is not "-1" and names no folder table. The
                // range then comes from the favourites block instead of a folder table.
                var folderfilter = new Dictionary<string, string>();
                folderfilter.Add("-1", LanguagePackage.FindKey("None"));

                var folderBlock = BlockDataFactory.Instance.FindBlockData(folderBlockConfig.BlockId, template, false);
                var groupSettingFolderSetPb = template.FindParamBase(new List<int> { groupSettingFolderSet.ParamId }).FirstOrDefault();
                var attachParamPb = template.FindParamBase(new List<int> { groupSettingPreGroupIndex.ParamId }).FirstOrDefault();

                // Unlike UpdateGroupSetting, which treats Value as a table position, this matches
                // the folder-set UiValue against table names.
                if (groupSettingFolderSetPb.Value != "-1" && !folderBlock.Table2D.TableParams.Any(x => x.Name == groupSettingFolderSetPb.UiValue))
                {
                    // The favourites switch is the initiative param at index 120. Only the value
                    // "1" adds entries; otherwise the range shrinks to the single None entry.
                    var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
                    var favouritesblock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template, false);
                    var favouritespb = favouritesblock.Params.FirstOrDefault(x => x.Id == favouriteswitch.ParamId);
                    if (favouritespb.Value == "1")
                    {
                        var parambgblock = BlockDataFactory.Instance.FindBlockData(
                            relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 3).BlockId, template, false);
                        // The favourites table is chosen by the same display name from passivity
                        // block index 3. No matching table leaves only None.
                        var selectedtable = parambgblock.Table2D.TableParams.FirstOrDefault(x => x.Name == groupSettingFolderSetPb.UiValue);
                        if (selectedtable != null)
                        foreach(var row in selectedtable.RowParams)
                        {
                            // A row is offered only when its index-6 param has a value, its
                            // index-3 param is not "2" and its index-5 param is not "1". The name
                            // comes from the index-4 param, and the first row wins for a repeated
                            // key.
                            var pbused = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 6).ParamId);
                            if (pbused != null && pbused.Value != null)
                            {
                                var canuse = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                                if (!canuse.Value.Equals("2"))
                                {
                                    var use = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                                    if (!(use.Value == "1") && !folderfilter.ContainsKey(pbused.Value))
                                    {
                                        var name = row.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                                        folderfilter.Add(pbused.Value, name.UiValue);
                                    }
                                }
                            }
                            
                        }
                    }
                    // The range is replaced and the selection reset to "-1" whether or not the
                    // favourites switch was on.
                    attachParamPb.SetRange(folderfilter);
                    attachParamPb.SetRamValue("-1".ToString(), false);
                }
            }
            // Renumbering runs last, once, after every removal and range change.
            OneCallHelper.SetOneCallGroupCallIndexInTable(template, Mode.DRANONO, OperatType.Delete);
            return passivityBlockDatas;
        }

        /// <summary>
        /// Rebuilds the range of the group-setting param from the folder table at the position held
        /// in the folder-set param. Each entry maps a group index to that group's alias text.
        /// </summary>
        private void UpdateGroupSetting(PassivityBlock folderBlockConfig, 
            PassivityParam groupSettingFolderSet, 
            PassivityParam groupSettingPreGroupIndex,
            InitiativeParam aliasConfig,
            InitiativeParam staticgroupid,
            TemplateBase template, 
            BlockData groupListBlock)
        {
            var folderfilter = new Dictionary<string, string>();
            folderfilter.Add("-1", LanguagePackage.FindKey("None"));

            var folderBlock = BlockDataFactory.Instance.FindBlockData(folderBlockConfig.BlockId, template, false);
            if (folderBlock == null
                || groupSettingFolderSet == null
                || groupSettingPreGroupIndex == null
                || aliasConfig == null
                || template == null)
            {
                return;
            }

            var groupSettingFolderSetPb = template.FindParamBase(new List<int> { groupSettingFolderSet.ParamId }).FirstOrDefault();
            var attachParamPb = template.FindParamBase(new List<int> { groupSettingPreGroupIndex.ParamId }).FirstOrDefault();

            if (attachParamPb == null || groupSettingFolderSetPb == null || groupListBlock == null)
            {
                return;
            }

            // The folder-set Value is used as a table position. With 3 tables, "2" selects the
            // last table and "3" returns with the range unchanged.
            if (folderBlock.Table2D.TableParams.Count <= Convert.ToInt32(groupSettingFolderSetPb.Value))
            {
                return;
            }

            // A value of "-1" passes the count check, since the count is never at most -1, and
            // stops here, so "None" leaves the range as it was.
            var selectedtable = groupSettingFolderSetPb.Value == "-1" ? null : folderBlock.Table2D.TableParams[Convert.ToInt32(groupSettingFolderSetPb.Value)];

            if (selectedtable == null)
            {
                return;
            }

            foreach (var row in selectedtable.RowParams)
            {
                // Folder rows without a group index column are skipped.
                var indexPb = row.GetParamByParamId(folderBlockConfig.ParamId);
                if (indexPb == null)
                {
                    continue;
                }

                // The group index is a static group id, not a row position, so it is only looked
                // up; an index with no such group is skipped below.
                var listrow = groupListBlock.Table.RowParams.FirstOrDefault(r => {

                    var staticpb = r.GetParamByParamId(staticgroupid.ParamId);
                    return staticpb != null && staticpb.Value == indexPb.Value;
                });

                var aliasPb = listrow?.GetParamByParamId(aliasConfig.ParamId);
                if (aliasPb == null)
                {
                    continue;
                }

                // Rows hidden by the visibility param keep their group out of the range.
                var def = row.GetParamByParamId(Folder_group_Visiblty);
                if (def.Value.Equals("2"))
                {
                    continue;
                }

                // A group index held by two rows of a folder table is offered once.
                if (!folderfilter.ContainsKey(indexPb.Value))
                    folderfilter.Add(indexPb.Value, aliasPb.UiValue);
            }

            var preValue = attachParamPb.UiValue; // For handling multi-language,saving changed language value
            attachParamPb.SetRange(folderfilter);
            // If the current text is not in the new range, the selection falls back to "-1".
            // Otherwise the key whose alias equals the earlier text is chosen: if "Alpha" was
            // shown and is now under key "5", the value becomes "5".
            if (!folderfilter.ContainsValue(attachParamPb.UiValue))
            {
                attachParamPb.SetRamValue("-1", false);
            }
            else
            {
                attachParamPb.SetRamValue(
                    folderfilter.FirstOrDefault(x => x.Value == preValue).Key.ToString(), false);
            }
        }

        /// <summary>
        /// Returns true only when passivity block configs 0 and 1 both exist. A missing config 0
        /// skips block 1 and the favourite folder cleanup as well.
        /// </summary>
        private bool RemoveRowItem(ICollection<BlockData> passivityBlockDatas,
                                   ComplexLink relation,
                                   InitiativeParam bgGroupIndexParam,
                                   RowItemParam row,
                                   BlockData groupListBlock,
                                   TemplateBase template)
        {
            // The group index is read from the changed row, and every table row holding the same
            // value is removed.
            var bgGroupIndexParamBase = row.GetParamByParamId(bgGroupIndexParam.ParamId);
            var passivityBlock0 = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (passivityBlock0 == null)
            {
                return false;
            }

            // blockData0 may be null when the block is not among passivityBlockDatas; the overload
            // then does nothing.
            var blockData0 = passivityBlockDatas.Where(x => x.ID == passivityBlock0.BlockId).FirstOrDefault();
            RemoveRowItem(bgGroupIndexParamBase, passivityBlock0, blockData0, relation, groupListBlock, template);

            // handle scanlist block
            var passivityBlock1 = relation.PassivityBlockCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (passivityBlock1 == null)
            {
                return false;
            }

            var blockData1 = passivityBlockDatas.Where(x => x.ID == passivityBlock1.BlockId).FirstOrDefault();
            RemoveRowItem(bgGroupIndexParamBase, passivityBlock1, blockData1, relation, groupListBlock, template);
            // Favourite folder rows referring to the same group are removed after both tables.
            RemoveFavouriteFolderRowItem(passivityBlockDatas, relation, bgGroupIndexParam, row, template);
            return true;
        }

        /// <summary>
        /// Removes every row, in every table of the block at passivity index 3, whose index-4 param
        /// equals deletedpb's value and whose index-5 param equals type.
        /// </summary>
        private void DeleteFavouriteFolder(ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            TemplateBase template, ParamBase deletedpb, string type)
        {
            var blockdata = passivityBlockDatas.FirstOrDefault(x => x.ID ==
                ((relation.PassivityBlockCollection.Where(p => p.Index == 3)).FirstOrDefault()).BlockId);

            foreach (var table in blockdata.Table2D.TableParams)
            {
                var index = 0;
                // The index advances only when no row is removed, because a removal shifts the
                // next row into the same slot. With rows [A match, B match, C], A and B are both
                // removed at slot 0, and C stays.
                while (index < table.RowParams.Count)
                {
                    var row = table.RowParams[index];
                    var pb1 = row.GetParamByParamId(
                    relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 4).ParamId);
                    var pb2 = row.GetParamByParamId(
                        relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 5).ParamId);

                    if (pb1.Value == deletedpb.Value && pb2.Value == type)
                    {
                        table.RowParams.Remove(row);
                    }
                    else
                    {
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Favourite folder rows of type "0" that point at this row's group index are deleted.
        /// </summary>
        private void RemoveFavouriteFolderRowItem(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            InitiativeParam bgGroupIndexParam,
            RowItemParam row,
            TemplateBase template)
        {
            var groupparam = row.GetParamByParamId(bgGroupIndexParam.ParamId);
            DeleteFavouriteFolder(passivityBlockDatas, relation, template, groupparam, "0");
        }

        /// <summary>
        /// Removes rows whose passivityBlock0 column equals the group index from each table of
        /// blockData0. It then rebuilds that table's attached range so that no entry or selection
        /// names a removed group.
        /// </summary>
        private void RemoveRowItem(ParamBase bgGroupIndexParamBase,
                                   PassivityBlock passivityBlock0,
                                   BlockData blockData0,
                                   ComplexLink relation,
                                   BlockData groupListBlock,
                                   TemplateBase template)
        {
            // Passivity block index 2 gives the id of the attached param on each table. Initiative
            // params 1 and 2 give the alias and static group id columns.
            var aliasConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            var aliasParamConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var staticgroupid = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            if (blockData0 != null && blockData0.Table2D != null)
            {
                foreach (var table in blockData0.Table2D.TableParams)
                {
                    var deletedItemsIndex = new List<int>();
                    var indexTextCollection = new List<int>();
                    for (var i = 0; i < table.Count; i++)
                    {
                        var paramCollection = table.RowParams[i].GetParamList();
                        var param = paramCollection.Where(b => b.Id == passivityBlock0.ParamId).FirstOrDefault();
                        // Matches compare string values. Every match has the same value, so
                        // indexTextCollection ends with at most one entry, converted to an int.
                        if (param != null && param.Value == bgGroupIndexParamBase.Value)
                        {
                            deletedItemsIndex.Add(i);
                            if (!indexTextCollection.Contains(Convert.ToInt32(param.Value)))
                                indexTextCollection.Add(Convert.ToInt32(param.Value));
                        }
                    }

                    // Indices are collected in ascending order and removed from the highest down,
                    // so each RemoveAt leaves the lower indices pointing at the same rows.
                    deletedItemsIndex.OrderByDescending(x => x).ToList().ForEach(x => table.RowParams.RemoveAt(x));

                    // handle table alias
                    var aliasIndexs = GetAlias(aliasParamConfig, staticgroupid, template, indexTextCollection);
                    // The aliases of the removed groups are passed so that a selection still
                    // showing one of them can be cleared.
                    UpdateAttachParams(groupListBlock, aliasParamConfig, staticgroupid, table, aliasConfig, passivityBlock0,
                        aliasIndexs.Select(x => x.Value).ToList());
                }
            }
        }

        /// <summary>
        /// Rebuilds one table's attached range from its remaining rows. Each row's alias index is
        /// resolved to alias text by static group id in the group list block.
        /// </summary>
        private void UpdateAttachParams(BlockData blockData, InitiativeParam aliasConfig, InitiativeParam staticgroupid,
                                        TableParam currentTable, PassivityBlock attachParamConfig,
                                        PassivityBlock tableAliasConfig, List<string> aliasCollection)
        {
            var folderfilter = new Dictionary<string, string>();
            folderfilter.Add("-1", LanguagePackage.FindKey("None"));
            var attachParamPb = currentTable.AttachedData.FirstOrDefault(x => x.Id == attachParamConfig.ParamId);
            // A table without the attached param, or an empty group list, keeps its range
            // unchanged.
            if (attachParamPb == null || blockData.Table == null || blockData.Table.RowParams == null || !blockData.Table.RowParams.Any())
            {
                return;
            }

            string preValue = attachParamPb.UiValue;
            foreach (var item in currentTable.RowParams)
            {
                if (item == null)
                {
                    continue;
                }

                var aliasIndexPb = item.GetParamByParamId(tableAliasConfig.ParamId);
                if (aliasIndexPb == null)
                {
                    continue;
                }

                // Groups are matched by static group id, not row position. A row whose index
                // matches no group is skipped.
                var rowItem = blockData.Table.RowParams.FirstOrDefault(row => {
                    var staticpb = row.GetParamByParamId(staticgroupid.ParamId);
                    return staticpb != null && staticpb.Value == aliasIndexPb.Value;
                });

                if (rowItem == null)
                {
                    continue;
                }

                var aliasPb = rowItem.GetParamByParamId(aliasConfig.ParamId);
                if (aliasPb == null)
                {
                    continue;
                }

                var def = item.GetParamByParamId(Folder_group_Visiblty);
                if (def.Value.Equals("2"))
                {
                    continue;
                }

                // An alias index carried by two rows in this table is offered once.
                if (!folderfilter.ContainsKey(aliasIndexPb.Value))
                    folderfilter.Add(aliasIndexPb.Value, aliasPb.UiValue);

            }

            // If the shown text was the alias of a removed group, the selection is reset to None.
            // For example, "Alpha" is dropped when group 5, aliased "Alpha", was removed.
            if(aliasCollection.Contains(preValue))
            {
                attachParamPb.SetRange(folderfilter);
                attachParamPb.SetRamValue("-1", false);
            }
            else
            {
                // Otherwise the earlier text is looked up in the new range, and the selection
                // becomes its key, or "-1" when the text is no longer offered.
                attachParamPb.SetRange(folderfilter);
                attachParamPb.SetRamValue(!folderfilter.ContainsValue(preValue) ? 
                    "-1" : folderfilter.FirstOrDefault(x => x.Value == preValue).Key.ToString(), false);
            }
        }

        /// <summary>
        /// Maps each given group index to its alias text. Indices with no matching group row or
        /// alias are omitted, and the map is empty when the block is not found.
        /// </summary>
        private Dictionary<int, string> GetAlias(InitiativeParam aliasConfig, InitiativeParam staticgroupid, TemplateBase template, List<int> indexs)
        {
            var dic = new Dictionary<int, string>();
            var folderBlock = BlockDataFactory.Instance.FindBlockData(aliasConfig.BlockId, template, false);
            if (folderBlock == null)
            {
                return dic;
            }

            foreach (var index in indexs)
            {
                var row = folderBlock.Table.RowParams.FirstOrDefault(r =>
                {
                    var paramValue = r.GetParamByParamId(staticgroupid.ParamId);
                    // Static ids are compared as integers, so a stored "07" matches index 7.
                    return paramValue != null && int.Parse(paramValue.Value) == index;
                });
                var pb = row?.GetParamByParamId(aliasConfig.ParamId);
                if (pb != null)
                {
                    // Duplicate indices would throw in Dictionary.Add, so the caller passes each
                    // group index once even when several removed rows share it.
                    dic.Add(index, pb.UiValue);
                }
            }
            return dic;
        }
    }
}
