/*
 * Converts a folder-style file into check results. It takes the folder-member and scan-list
 * two-level tables and the background group table from the file content, turns their DataRows into
 * row items of the matching template blocks, and then builds each parameter group from cloned
 * template params. ApplyMixCheckRule first resolves five check blocks and nine append params by
 * their Index, and stops with a logged error if any config, table data or block is missing. The
 * converted folder and scan-list tables are added to result and also returned, and the group pass
 * reads them to fill index params. A row that fails validation is still added, but it marks both
 * its table and the whole result as failed.
 */
namespace WELRITO.DataCheck
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using DotNet.Log4Net.LogBuilder;

    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;

    /// <summary>
    /// TMO文件夹检查规则类
    /// </summary>
    public class DRANONOFolderCheckRule : FolderCheckRuleBase
    {
        /// <summary>
        /// 获取检查类型
        /// </summary>
        public override int Rule
        {
            get { return 4002; }
        }

        protected override void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
            // Any missing input only logs and returns without touching result, so a failed
            // precondition does not by itself set result.IsSuccess to false.
            if (contentData.TablesData == null || contentData.Table2DsData == null || template == null || rule == null || result == null || result.TableResult == null)
            {
                Logger.Error("DRANONOFolderCheckRule param Error");
                return;
            }

            // Block and append-param slots are chosen by their Index value, not by their position
            // in the collection; if two entries share an Index, FirstOrDefault keeps the first.
            var blockRules = rule.CheckBlockCollection.Select(x => x);
            var groupCheckBlock = blockRules.FirstOrDefault(x => x.Index == 0);
            var folderMemberCheckBlock = blockRules.FirstOrDefault(x => x.Index == 1);
            var defaultGroupCheckBlock = blockRules.FirstOrDefault(x => x.Index == 2);
            var bgGroupCheckBlock = blockRules.FirstOrDefault(x => x.Index == 3);
            var scanListMemberCheckBlock = blockRules.FirstOrDefault(x => x.Index == 4);

            var appendRules = rule.AppendParamCollection;
            var gIndexParam = appendRules.FirstOrDefault(x => x.Index == 0);
            var groupNameParam = appendRules.FirstOrDefault(x => x.Index == 1);
            var pIndexParam = appendRules.FirstOrDefault(x => x.Index == 2);
            var presetIndexParam = appendRules.FirstOrDefault(x => x.Index == 3);
            var bgGroupIndexParam = appendRules.FirstOrDefault(x => x.Index == 4);
            var bgGroupNameParam = appendRules.FirstOrDefault(x => x.Index == 5);
            var bgSourceNameParam = appendRules.FirstOrDefault(x => x.Index == 6);
            var bgSourceTypeParam = appendRules.FirstOrDefault(x => x.Index == 7);
            var bgSourceIndexParam = appendRules.FirstOrDefault(x => x.Index == 8);

            // All fourteen lookups must succeed before any table data is read; one missing entry
            // aborts the whole rule.
            if (groupCheckBlock == null || folderMemberCheckBlock == null || defaultGroupCheckBlock == null
                || bgGroupCheckBlock == null || scanListMemberCheckBlock == null || gIndexParam == null
                || groupNameParam == null || pIndexParam == null || presetIndexParam == null || bgGroupIndexParam == null
                 || bgGroupNameParam == null || bgSourceNameParam == null || bgSourceTypeParam == null || bgSourceIndexParam == null)
            {
                Logger.Error("DRANONOFolderCheckRule config param Error");
                return;
            }

            var defaultGroupStatusBlock = BlockDataFactory.Instance.FindBlockData(groupNameParam.BlockId, template, false);
            // Table data is matched to configuration by block id: the folder-member and scan-list
            // blocks key into Table2DsData, and the group-name and background-group-name params
            // key into TablesData.
            var folderTable2DData = contentData.Table2DsData.FirstOrDefault(x => x.Key == folderMemberCheckBlock.BlockId).Value;
            var folderGroupData = contentData.TablesData.FirstOrDefault(x => x.Key == groupNameParam.BlockId).Value;
            var bgGroupData = contentData.TablesData.FirstOrDefault(x => x.Key == bgGroupNameParam.BlockId).Value;
            var scanListTable2DData = contentData.Table2DsData.FirstOrDefault(x => x.Key == scanListMemberCheckBlock.BlockId).Value;

            if (defaultGroupStatusBlock == null || folderTable2DData == null || folderGroupData == null || bgGroupData == null
                || scanListTable2DData == null)
            {
                Logger.Error("DRANONOFolderCheckRule table data Error");
                return;
            }

            // The group table comes from rows already placed in result.TableResult, not from
            // contentData; if no entry there has this block id, defaultTable is null.
            var defaultTable = result.TableResult.FirstOrDefault(x => x.BlockId == groupNameParam.BlockId);

            // groupNameValues is the single index-to-name map that is shared by the folder
            // template reset, the folder attach params and the default group index params below.
            var groupNameValues = this.GetIndexValuePairRanges(groupNameParam, defaultTable);

            var folderBlock = BlockDataFactory.Instance.FindBlockData(folderMemberCheckBlock.BlockId, template, false);
            var accountListBlock = BlockDataFactory.Instance.FindBlockData(scanListMemberCheckBlock.BlockId, template, false);
            // The background group block is found through check block Index 2, while its rows come
            // from the table keyed by the block id of append param Index 5.
            var bgGroupBlock = BlockDataFactory.Instance.FindBlockData(defaultGroupCheckBlock.BlockId, template, false);

            if (folderBlock == null || folderBlock.Table2D == null
                || accountListBlock == null || accountListBlock.Table2D == null
                || bgGroupBlock == null || bgGroupBlock.Table == null)
            {
                Logger.Error("DRANONOFolderCheckRule block data Error");
                return;
            }

            var validTable2DData = folderTable2DData.TablesData.Where(x => x != null && x.TableData != null);
            // ChangeFolderToTable2D later passes this clone, not the block's own DataTemplate, to
            // ReSetTable2DDataTemplate.
            var newRow = folderBlock.Table2D.DataTemplate.DeepClone(false);

            if (validTable2DData == null || newRow == null)
            {
                Logger.Error("DRANONOFolderCheckRule validTable2DData data Error");
                return;
            }

            var validScanListTable2D = scanListTable2DData.TablesData.Where(x => x != null && x.TableData != null);
            var newAccountListRow = accountListBlock.Table2D.DataTemplate.DeepClone(false);

            if (validScanListTable2D == null || newAccountListRow == null)
            {
                Logger.Error("DRANONOFolderCheckRule validScanListTable2D data Error");
                return;
            }

            // Order matters: the folder and scan-list results must exist before
            // SetDMOGroupSettingParam, which resolves index params against them; the background
            // group table goes into result.TableResult in between.
            var folder = ChangeFolderToTable2D(result, pIndexParam, bgGroupIndexParam, folderTable2DData, groupNameValues, folderBlock, validTable2DData, newRow);
            this.SetBGGroupTable(result, bgGroupData, bgGroupBlock);
            var account = ChangeScanListToTable2D(result, scanListTable2DData, accountListBlock, validScanListTable2D);
            this.SetDMOGroupSettingParam(template, contentData, rule, result, pIndexParam, groupNameParam, folderBlock, folder, accountListBlock, account, groupNameValues);
        }

        private Table2DInfo ChangeFolderToTable2D(
                CheckResult result,
                AppendParam groupIndexParam,
                AppendParam defaultIndexParam,
                Table2DInformation folderTable2DData,
                IDictionary<string, string> groupIndexNameValues,
                BlockData folderBlock,
                IEnumerable<TableInformation> table2DData,
                RowItemParam templateRow)
        {
            var table2D = new Table2DInfo(folderBlock.ID, folderTable2DData.Name);
            // Runs once on the cloned template row, before any table is converted.
            this.ReSetTable2DDataTemplate(groupIndexParam, groupIndexNameValues, templateRow);

            foreach (var table in table2DData)
            {
                var tableInfo = new TableInfo(folderBlock.ID, table.Name);
                foreach (DataRow dr in table.TableData.Rows)
                {
                    if (dr != null)
                    {
                        var row = DataRowToRowItem(dr, folderBlock);
                        // A row that fails IsValidData is still added; only the table and the
                        // overall result are marked as failed.
                        if (!this.IsValidData(dr, row))
                        {
                            tableInfo.IsSuccess = false;
                            result.IsSuccess = false;
                        }

                        tableInfo.Rows.Add(row);
                    }
                }

                // Attach params get the folder index param id and, as the default index, the param
                // id of append param Index 4, together with the group name map.
                this.SetAttachParams(groupIndexParam.ParamId, defaultIndexParam.ParamId, folderBlock, table, groupIndexNameValues, tableInfo);
                table2D.Tables.Add(tableInfo);
            }

            result.Table2DResult.Add(table2D);
            return table2D;
        }

        /// <summary>
        /// Copies every non-null row of the background group table into a new table result without
        /// calling IsValidData, so these rows never change result.IsSuccess.
        /// </summary>
        private void SetBGGroupTable(CheckResult result, TableInformation bgGroupTableData, BlockData bgGroupBlock)
        {
            var defaultTable = new TableInfo(bgGroupBlock.ID, bgGroupTableData.Name);
            foreach (DataRow bgGroupRow in bgGroupTableData.TableData.Rows)
            {
                if (bgGroupRow != null)
                {
                    var bgGroup = DataRowToRowItem(bgGroupRow, bgGroupBlock);
                    defaultTable.Rows.Add(bgGroup);
                }
            }

            result.TableResult.Add(defaultTable);
        }

        /// <summary>
        /// Same row conversion as ChangeFolderToTable2D, but with no template reset; attach params
        /// are filled from the block's own AttachDataTemplate with the true flag.
        /// </summary>
        private Table2DInfo ChangeScanListToTable2D(
            CheckResult result,
            Table2DInformation scanListTable2DData,
            BlockData scanListBlock,
            IEnumerable<TableInformation> scanListTable2D)
        {
            var table2D = new Table2DInfo(scanListBlock.ID, scanListTable2DData.Name);
            foreach (var table in scanListTable2D)
            {
                var tableInfo = new TableInfo(scanListBlock.ID, table.Name);
                foreach (DataRow dr in table.TableData.Rows)
                {
                    if (dr != null)
                    {
                        var row = DataRowToRowItem(dr, scanListBlock);
                        if (!this.IsValidData(dr, row))
                        {
                            tableInfo.IsSuccess = false;
                            result.IsSuccess = false;
                        }

                        tableInfo.Rows.Add(row);
                    }
                }

                this.SetAttachParams(scanListBlock.Table2D.AttachDataTemplate, table, tableInfo, true);
                table2D.Tables.Add(tableInfo);
            }

            result.Table2DResult.Add(table2D);
            return table2D;
        }

        /// <summary>
        /// Builds one GroupInfo for each non-null parameter group. Each param is cloned from the
        /// template, its folder, default-group and scan-list index values are set from the
        /// converted tables, and it is then checked and recorded in the group.
        /// </summary>
        private void SetDMOGroupSettingParam(
            TemplateBase template,
            FileContentData contentData,
            DataCheckRule rule,
            CheckResult result,
            AppendParam groupIndexParam,
            AppendParam groupNameParam,
            BlockData folderBlock,
            Table2DInfo folder,
            BlockData accountListBlock,
            Table2DInfo account,
            IDictionary<string, string> groupNameValues)
        {
            // Check param Index 0 names the selected folder index, Index 1 the default group
            // index, and Index 2 the selected scan-list (source) index.
            var checkRules = rule.CheckParamCollection.Select(x => x);
            var pIndexParamRule = checkRules.FirstOrDefault(x => x.Index == 0);
            var presetIndexParamRule = checkRules.FirstOrDefault(x => x.Index == 1);
            var sourceIndexParamRule = checkRules.FirstOrDefault(x => x.Index == 2);

            //获得对应的group数据
            var groups = contentData.ParamGroupsData;
            // blockAndParamIds starts as the template params for every id in all non-null groups,
            // and the loop below keeps updating it.
            var blockAndParamIds = template.FindParamBase(groups.Where(x => x != null && x.ParamsData != null).SelectMany(x => x.ParamsData).Select(p => p.Id).ToList());
            var validGroups = groups.Where(x => x != null && x.ParamsData != null);
            if (validGroups == null)
            {
                return;
            }

            foreach (var group in validGroups)
            {
                GroupInfo groupInfo = new GroupInfo(group.Name, group.PageName);
                // Sorting puts the folder index first and the default group index second, so the
                // folder index clone is already in blockAndParamIds when SetDefaultGroupIndexParam
                // looks it up.
                var groupData = this.SortSpecialGroup(group.ParamsData, pIndexParamRule, presetIndexParamRule, sourceIndexParamRule);
                if (groupData == null)
                {
                    return;
                }

                foreach (var paramInformation in groupData)
                {
                    // Ids that have no template param are skipped and do not appear in the group
                    // result.
                    var param = blockAndParamIds.FirstOrDefault(x => x.Id == paramInformation.Id);

                    if (param == null)
                    {
                        continue;
                    }

                    var newParam = param.DeepClone(false);
                    // The same helper fills the folder index against folder with the folder rule,
                    // then fills the scan-list index against account with the source rule.
                    this.SetSelectedFolderIndexParam(folder, pIndexParamRule, paramInformation, newParam);
                    this.SetDefaultGroupIndexParam(groupIndexParam.ParamId, folder, presetIndexParamRule, blockAndParamIds, paramInformation, newParam, groupNameValues, pIndexParamRule);
                    this.SetSelectedFolderIndexParam(account, sourceIndexParamRule, paramInformation, newParam);
                    // Validation runs only after all three setters, so it checks the final values.
                    this.CheckInputData(result, groupInfo, paramInformation, newParam);

                    groupInfo.Params.Add(newParam);

                    // The clone replaces the template param in the working list, so later lookups,
                    // including those inside SetDefaultGroupIndexParam and in later groups, see
                    // the values already set.
                    blockAndParamIds.Remove(param);
                    blockAndParamIds.Add(newParam);
                }

                result.GroupResult.Add(groupInfo);
            }
        }

        /// <summary>
        /// Orders a group as selected folder index, default group index, selected scan-list index,
        /// then the rest in input order. Null input gives an empty list; a null check param returns
        /// the input unchanged. A group lacking any of the three ids gives an empty list.
        /// Example: ids 7, 3, 9, 5 with folder 9, default 5, scan list 3 give 9, 5, 3, 7.
        /// </summary>
        private ICollection<ParamInformation> SortSpecialGroup(ICollection<ParamInformation> groupData, CheckParam selectedFolderIndexParam, CheckParam defaultGroupIndexParam, CheckParam selectedSLIndexndexParam)
        {
            if (groupData == null)
            {
                return new List<ParamInformation>();
            }

            if (selectedFolderIndexParam == null || defaultGroupIndexParam == null || selectedSLIndexndexParam == null)
            {
                return groupData;
            }

            var result = new List<ParamInformation>();
            var ids = new List<int>();
            ids.Add(selectedFolderIndexParam.ParamId);
            ids.Add(defaultGroupIndexParam.ParamId);
            ids.Add(selectedSLIndexndexParam.ParamId);

            // If several entries share a chosen id, only the first is picked.
            var selectedFolderIndex = groupData.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
            var defaultGroupIndex = groupData.FirstOrDefault(x => x.Id == defaultGroupIndexParam.ParamId);
            var selectedSLIndex = groupData.FirstOrDefault(x => x.Id == selectedSLIndexndexParam.ParamId);

            if (selectedFolderIndex == null || defaultGroupIndex == null || selectedSLIndex == null)
            {
                return result;
            }

            result.Add(selectedFolderIndex);
            result.Add(defaultGroupIndex);
            result.Add(selectedSLIndex);

            var existIds = result.Select(x => x.Id).ToList();
            // others is filtered by id, so any further entry with one of the three chosen ids is
            // dropped, not appended. Example: with two entries of id 9 and 9 as the folder index,
            // only the first is kept.
            var others = groupData.Where(x => !existIds.Contains(x.Id)).ToList();
            result.AddRange(others);

            // Distinct drops the repeat when two check params name the same id, since the lookups then
            // returns the same object twice.
            return result.Distinct().ToList();
        }
    }
}
