/*
 * Converts parsed file content into check results for rule 4002. ApplyMixCheckRule looks up five
 * check blocks and nine append params by index, then finds the matching template blocks and
 * content tables. It then converts four sources in order: the folder 2D table, the background
 * group table, the scan list 2D table, and finally the parameter groups, which read the two 2D
 * results built before them. Each step appends to the shared CheckResult collections. Invalid rows
 * clear both their table's and the overall IsSuccess flag. Missing configuration, data or blocks
 * log an error and return before anything is added to the result.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.Base;
using WELRITO.Config;
using WELRITO.InterActionData;
using WELRITO.DataManager;
using WELRITO.Data;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// Folder rule that turns folder members, background groups, scan lists and setting params into
    /// result tables and groups.
    /// </summary>
    public class DRANONOFolderCheckRule : FolderCheckRuleBase
    {
        /// <summary>
        /// Fixed number that identifies this rule.
        /// </summary>
        public override int Rule
        {
            get { return 4002; }
        }

        /// <summary>
        /// Entry point; each guard below logs a distinct message and returns early, so a failed
        /// lookup leaves the result untouched.
        /// </summary>
        protected override void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
            // Null content collections or a result without TableResult cannot be processed.
            if (contentData.TablesData == null || contentData.Table2DsData == null ||
                template == null || rule == null || result == null || result.TableResult == null)
            {
                Logger.Error("DRANONOFolderCheckRule param Error");
                return;
            }
            // Blocks are picked by Index, not by position; if two blocks share an Index, the first
            // one wins.
            var checkBlocks = rule.CheckBlockCollection.Select(x => x);
            CheckBlock folderStateBlock = checkBlocks.FirstOrDefault(x => x.Index == 0);
            CheckBlock folderMemberCheckBlock = checkBlocks.FirstOrDefault(x => x.Index == 1);
            CheckBlock bgGroupCheckBlock = checkBlocks.FirstOrDefault(x => x.Index == 2);
            CheckBlock folderCurrentStateCheckBlock = checkBlocks.FirstOrDefault(x => x.Index == 3);
            CheckBlock scanListMemberCheckBlock = checkBlocks.FirstOrDefault(x => x.Index == 4);

            // All nine append params, indexes 0 through 8, must be present or the rule stops at
            // the next check.
            AppendParam folderList = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0);
            AppendParam groupNameParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 1);
            AppendParam groupIndexParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 2);
            AppendParam folderIndexParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3);
            AppendParam folderGroupIndex = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 4);
            AppendParam folderName = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 5);
            AppendParam keyMapSetListName = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 6);
            AppendParam keyMapSetName = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 7);
            AppendParam keyMapSetIndex = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 8);
            if (folderStateBlock == null || folderMemberCheckBlock == null || bgGroupCheckBlock == null ||
                folderCurrentStateCheckBlock == null || scanListMemberCheckBlock == null ||
                 folderList == null || groupNameParam == null || groupIndexParam == null || folderIndexParam == null ||
                 folderGroupIndex == null || folderName == null || keyMapSetListName == null || 
                 keyMapSetName == null || keyMapSetIndex == null)
            {
                Logger.Error("DRANONOFolderCheckRule config param Error");
                return;
            }
            // The folder group block is resolved from the group name param's block id.
            BlockData folderBlock = BlockDataFactory.Instance.FindBlockData(groupNameParam.BlockId, template, false);
            // Looking up a missing key yields a default pair whose Value is null, which the
            // following null check catches.
            Table2DInformation folderTable2DData = contentData.Table2DsData.FirstOrDefault(x => x.Key == folderMemberCheckBlock.BlockId).Value;
            TableInformation folderGroupTableData = contentData.TablesData.FirstOrDefault(x => x.Key == groupNameParam.BlockId).Value;
            // The background group rows come from the table keyed by the folder name param's block
            // id.
            TableInformation bgGroupTableData = contentData.TablesData.FirstOrDefault(x => x.Key == folderName.BlockId).Value;
            Table2DInformation scanListTable2DData = contentData.Table2DsData.FirstOrDefault(x => x.Key == scanListMemberCheckBlock.BlockId).Value;
            if (folderBlock == null || folderTable2DData == null || folderGroupTableData == null || 
                bgGroupTableData == null || scanListTable2DData == null)
            {
                Logger.Error("DRANONOFolderCheckRule table data Error");
                return;
            }
            // Uses the group table already in result.TableResult to build the index-to-name pairs
            // shared by the folder table and the group setting params.
            TableInfo folderTable = result.TableResult.FirstOrDefault(x => x.BlockId == groupNameParam.BlockId);
            IDictionary<string, string> groupIndexNameValues = GetIndexValuePairRanges(groupNameParam, folderTable);
            // Each block definition needs its Table2D or Table section, because its row template
            // and attach template are read later.
            BlockData folderMemberBlockData = BlockDataFactory.Instance.FindBlockData(folderMemberCheckBlock.BlockId, template, false);
            BlockData scanListBlock = BlockDataFactory.Instance.FindBlockData(scanListMemberCheckBlock.BlockId, template, false);
            BlockData bgGroupBlock = BlockDataFactory.Instance.FindBlockData(bgGroupCheckBlock.BlockId, template, false);
            if (folderMemberBlockData == null || folderMemberBlockData.Table2D == null || scanListBlock == null ||
                scanListBlock.Table2D == null || bgGroupBlock == null || bgGroupBlock.Table == null)
            {
                Logger.Error("DRANONOFolderCheckRule block data Error");
                return;
            }
            // Drops null tables and tables without TableData, so the row loops below can read
            // TableData.Rows directly.
            IEnumerable<TableInformation> validTable2DData = folderTable2DData.TablesData
                .Where(x => x != null && x.TableData != null);
            // The folder template row is cloned here and later reset with the group index values
            // before any rows are converted.
            RowItemParam template2DRow = folderMemberBlockData.Table2D.DataTemplate.DeepClone(false);
            if (validTable2DData == null || template2DRow == null)
            {
                Logger.Error("DRANONOFolderCheckRule validTable2DData data Error");
                return;
            }
            // Same filtering and template cloning for the scan list 2D data.
            IEnumerable<TableInformation> validScanListTable2D = scanListTable2DData.TablesData
                .Where(x => x != null && x.TableData != null);
            RowItemParam templateScanListRow = scanListBlock.Table2D.DataTemplate.DeepClone(false);
            if (validScanListTable2D == null || templateScanListRow == null)
            {
                Logger.Error("DRANONOFolderCheckRule validScanListTable2D data Error");
                return;
            }
            // Order matters: the folder and scan list results are passed to
            // SetDMOGroupSettingParam, which sets the selected index params from them.
            Table2DInfo folderTable2D = ChangeFolderToTable2D(result, groupIndexParam, folderGroupIndex, folderTable2DData, groupIndexNameValues, folderMemberBlockData, validTable2DData, template2DRow);
            SetBGGroupTable(result, bgGroupTableData, bgGroupBlock);
            Table2DInfo scanListTable2D = ChangeScanListToTable2D(result, scanListTable2DData, scanListBlock, validScanListTable2D);
            SetDMOGroupSettingParam(template, contentData, rule, result, groupIndexParam, groupNameParam, folderMemberBlockData,
                folderTable2D, scanListBlock, scanListTable2D, groupIndexNameValues);
        }

        /// <summary>
        /// Builds one TableInfo per valid source table under a Table2DInfo named after the source
        /// data, adds it to result.Table2DResult and returns it.
        /// </summary>
        private Table2DInfo ChangeFolderToTable2D(CheckResult result, AppendParam groupIndexParam, AppendParam defaultIndexParam,
            Table2DInformation folderTable2DData, IDictionary<string, string> groupIndexNameValues, 
            BlockData folderBlock, IEnumerable<TableInformation> table2DData, RowItemParam templateRow)
        {
            Table2DInfo folderTable2D = new Table2DInfo(folderBlock.ID, folderTable2DData.Name);
            // Applies the group index values to the template row before the per-table loop.
            ReSetTable2DDataTemplate(groupIndexParam, groupIndexNameValues, templateRow);
            foreach (var tableData in table2DData)
            {
                TableInfo folderTable = new TableInfo(folderBlock.ID, tableData.Name);
                // Null rows are skipped. Each other row is converted against the folder block's
                // definition and then validated.
                foreach (DataRow rowData in tableData.TableData.Rows)
                {
                    if (rowData == null) continue;
                    RowItemParam row = DataRowToRowItem(rowData, folderBlock);
                    bool isValidData = IsValidData(rowData, row);
                    // An invalid row is still added to the table, but it marks both this table and
                    // the whole result as failed.
                    if (!isValidData)
                    {
                        folderTable.IsSuccess = false;
                        result.IsSuccess = false;
                    }
                    folderTable.Rows.Add(row);
                }
                // The table's attach params are filled using the group index param and the default
                // index param ids, together with the index-to-name pairs.
                SetAttachParams(groupIndexParam.ParamId, defaultIndexParam.ParamId, folderBlock, tableData, groupIndexNameValues, folderTable);
                folderTable2D.Tables.Add(folderTable);
            }
            result.Table2DResult.Add(folderTable2D);
            return folderTable2D;
        }

        /// <summary>
        /// Copies every non-null row of the background group table into result.TableResult without
        /// calling IsValidData, so these rows never change IsSuccess.
        /// </summary>
        private void SetBGGroupTable(CheckResult result, TableInformation bgGroupTableData, BlockData bgGroupBlock)
        {
            TableInfo bgGroupTable = new TableInfo(bgGroupBlock.ID, bgGroupTableData.Name);
            foreach (DataRow rowData in bgGroupTableData.TableData.Rows)
            {
                if (rowData == null) continue;
                RowItemParam row = DataRowToRowItem(rowData, bgGroupBlock);
                bgGroupTable.Rows.Add(row);
            }
            result.TableResult.Add(bgGroupTable);
        }

        /// <summary>
        /// Mirrors ChangeFolderToTable2D for the scan list, but takes the attach params from the
        /// block's AttachDataTemplate instead of the group index values.
        /// </summary>
        private Table2DInfo ChangeScanListToTable2D(CheckResult result,
            Table2DInformation scanListTable2DData, BlockData scanListBlock, IEnumerable<TableInformation> scanListTable2D)
        {
            Table2DInfo scanListTable2DInfo = new Table2DInfo(scanListBlock.ID, scanListTable2DData.Name);
            foreach (var scanListTableData in scanListTable2D)
            {
                TableInfo scanListTable = new TableInfo(scanListBlock.ID, scanListTableData.Name);
                foreach (DataRow rowData in scanListTableData.TableData.Rows)
                {
                    if (rowData == null) continue;
                    RowItemParam row = DataRowToRowItem(rowData, scanListBlock);
                    // As with folders, a failed row is kept but clears the table and result
                    // success flags.
                    bool isValidData = IsValidData(rowData, row);
                    if (!isValidData)
                    {
                        scanListTable.IsSuccess = false;
                        result.IsSuccess = false;
                    }
                    scanListTable.Rows.Add(row);
                }
                // The trailing true is passed through unchanged to SetAttachParams.
                SetAttachParams(scanListBlock.Table2D.AttachDataTemplate, scanListTableData, scanListTable, true);
                scanListTable2DInfo.Tables.Add(scanListTable);
            }
            result.Table2DResult.Add(scanListTable2DInfo);
            return scanListTable2DInfo;
        }

        /// <summary>
        /// Rebuilds every parameter group in the content. Each found param is cloned, its values
        /// are set from the folder and scan list results, it is checked, and it is added to a
        /// GroupInfo in result.GroupResult.
        /// </summary>
        private void SetDMOGroupSettingParam(TemplateBase template, FileContentData contentData,
            DataCheckRule rule, CheckResult result, AppendParam folderGroupIndexParam, AppendParam folderGroupName,
            BlockData folderBlock, Table2DInfo folderTable2D, BlockData scanListBlock,
            Table2DInfo scanListTable2D, IDictionary<string, string> groupIndexNameValues)
        {
            var checkParams = rule.CheckParamCollection.Select(x => x);
            // The three check params, indexes 0 to 2, name the selected folder index, default
            // group index and selected scan list index params. Any of them may be absent.
            CheckParam selectedFolderIndexParam = checkParams.FirstOrDefault(x => x.Index == 0);
            CheckParam defaultGroupIndexParam = checkParams.FirstOrDefault(x => x.Index == 1);
            CheckParam selectedSLIndexndexParam = checkParams.FirstOrDefault(x => x.Index == 2);

            ParamGroupsInformation paramGroupsData = contentData.ParamGroupsData;
            // Resolves the template ParamBase for every param id across all groups in one call.
            // Groups without ParamsData are left out.
            var foundParamBaseCollection = template.FindParamBase(paramGroupsData.Where(x => x != null && x.ParamsData != null).SelectMany(x => x.ParamsData)
                .Select(p => p.Id).ToList());
            var exParamGroupsData = paramGroupsData.Where(x => x != null && x.ParamsData != null);
            if (exParamGroupsData == null) return;
            foreach (var paramGroupData in exParamGroupsData)
            {
                GroupInfo paramGroup = new GroupInfo(paramGroupData.Name, paramGroupData.PageName);
                // Reorders the group so the three special params come first. A group lacking any
                // of them yields an empty list and is added to GroupResult with no params.
                ICollection<ParamInformation> sortedGroupData = SortSpecialGroup(paramGroupData.ParamsData,
                    selectedFolderIndexParam, defaultGroupIndexParam, selectedSLIndexndexParam);
                if (sortedGroupData == null) return;
                foreach (var paramInformation in sortedGroupData)
                {
                    // Params whose id has no template ParamBase are skipped and do not appear in
                    // the group.
                    var foundParamBase = foundParamBaseCollection.FirstOrDefault(x => x.Id == paramInformation.Id);
                    if (foundParamBase != null)
                    {
                        ParamBase newParamBase = foundParamBase.DeepClone(false);
                        // The same setter is used twice: here with the folder result and the index
                        // 0 check param, and at the second call with the scan list result and the
                        // index 2 check param.
                        SetSelectedFolderIndexParam(folderTable2D, selectedFolderIndexParam, paramInformation, newParamBase);
                        // Also receives the whole found-param collection and the selected folder
                        // check param, so the value it sets can depend on params handled earlier.
                        SetDefaultGroupIndexParam(folderGroupIndexParam.ParamId, folderTable2D, defaultGroupIndexParam,
                            foundParamBaseCollection, paramInformation, newParamBase, groupIndexNameValues, selectedFolderIndexParam);
                        SetSelectedFolderIndexParam(scanListTable2D, selectedSLIndexndexParam, paramInformation, newParamBase);
                        CheckInputData(result, paramGroup, paramInformation, newParamBase);
                        paramGroup.Params.Add(newParamBase);
                        // The populated clone replaces the template entry, so later calls that
                        // read foundParamBaseCollection see the values set so far.
                        foundParamBaseCollection.Remove(foundParamBase);
                        foundParamBaseCollection.Add(newParamBase);
                    }
                }
                result.GroupResult.Add(paramGroup);
            }
        }

        /// <summary>
        /// Returns a new list ordered as selected folder index, default group index, selected scan
        /// list index, then the rest. For example, ids [5,9,1,7] with special ids 1, 7 and 9 give
        /// [1,7,9,5].
        /// </summary>
        private ICollection<ParamInformation> SortSpecialGroup(
            ICollection<ParamInformation> groupData, CheckParam selectedFolderIndexParam, 
            CheckParam defaultGroupIndexParam, CheckParam selectedSLIndexndexParam)
        {
            // A null group becomes an empty list, so the caller's loop simply adds nothing.
            if (groupData == null) return new List<ParamInformation>();
            // If any of the three check params is missing, the input collection is returned as it
            // is, in its original order.
            if (selectedFolderIndexParam == null || defaultGroupIndexParam == null ||
                selectedSLIndexndexParam == null) return groupData;
            List<ParamInformation> sortedGroupData = new List<ParamInformation>();
            // A group lacking any of the three ids gives an empty list; otherwise the three are
            // moved to the front so the folder and group values exist before the scan-list and
            // remaining params that follow.
            ParamInformation packageGroupFileIndexParam = groupData.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
            ParamInformation packageGroupIndexParam = groupData.FirstOrDefault(x => x.Id == defaultGroupIndexParam.ParamId);
            ParamInformation selectedSLIndexIndexParam = groupData.FirstOrDefault(x => x.Id == selectedSLIndexndexParam.ParamId);
            if (packageGroupFileIndexParam == null || packageGroupIndexParam == null || selectedSLIndexIndexParam == null) return sortedGroupData;
            sortedGroupData.Add(packageGroupFileIndexParam);
            sortedGroupData.Add(packageGroupIndexParam);
            sortedGroupData.Add(selectedSLIndexIndexParam);
            // The remaining params are filtered by id, so any other entry sharing one of the three
            // special ids is dropped.
            List<int> existIds = sortedGroupData.Select(x => x.Id).ToList();
            List<ParamInformation> remainData = groupData.Where(x => !existIds.Contains(x.Id)).ToList();
            sortedGroupData.AddRange(remainData);
            // Distinct uses the default equality for ParamInformation and keeps the first
            // occurrence, so the order set above is preserved.
            return sortedGroupData.Distinct().ToList();
        }
    }
}
