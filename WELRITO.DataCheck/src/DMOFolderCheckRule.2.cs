/*
 * Checks imported folder data for rule 3002 and turns it into check results. ApplyMixCheckRule
 * validates its inputs and the rule configuration, locates the folder and group blocks by the
 * block IDs held in the rule's check blocks and append params, and builds a map from group index
 * to group name out of the existing table result for the group block. It then calls
 * ChangeFolderToTable2D, which converts each folder DataRow into a row item and adds the folder
 * table to Table2DResult. The Table2DInfo it returns is handed to SetDMOGroupSettingParam, which
 * rebuilds the parameter groups into GroupResult. Both steps write into the same CheckResult, and
 * any invalid row marks it as unsuccessful.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using WELRITO.DataManager;
using WELRITO.Data;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// Default Master Setting 
    ///     DMO Group Setting
    /// </summary>
    public class DMOFolderCheckRule : FolderCheckRuleBase
    {
        /// <summary>
        /// Identifier that ties this class to configured rule 3002.
        /// </summary>
        public override int Rule 
        {
            get 
            {
                return 3002;
            }
        }

        /// <summary>
        /// Each guard below logs and returns before the result is changed, so a missing input,
        /// configuration entry or block leaves the result exactly as it was.
        /// </summary>
        protected override void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
            if (contentData.TablesData == null || contentData.Table2DsData == null || template == null || rule == null || result == null)
            {
                Logger.Error(@"DMOFolderCheckRule param Error");
                return;
            }

            // Check block index 1 supplies the folder block ID; the block at index 0 must exist
            // but is not read after the null check.
            var checkBlockCollection = rule.CheckBlockCollection.Select(x => x);
            var folderCheckBlock = checkBlockCollection.FirstOrDefault(x => x.Index == 0);
            var folderMemberCheckBlock = checkBlockCollection.FirstOrDefault(x => x.Index == 1);

            var appendParams = rule.AppendParamCollection;
            // The four append params are looked up by Index 0 to 3, and all of them are required.
            var indexOfParam = appendParams.FirstOrDefault(x => x.Index == 0);
            var defaultGroupIndexParam = appendParams.FirstOrDefault(x => x.Index == 1);
            var selectFolderMemberParam = appendParams.FirstOrDefault(x => x.Index == 2);
            var groupNameParam = appendParams.FirstOrDefault(x => x.Index == 3);
            if (folderCheckBlock == null || folderMemberCheckBlock == null || groupNameParam == null
                || indexOfParam == null || defaultGroupIndexParam == null || selectFolderMemberParam == null)
            {
                Logger.Error(@"DMOFolderCheckRule config param Error");
                return;
            }

            var folderContent = contentData.Table2DsData.FirstOrDefault(x => x.Key == folderMemberCheckBlock.BlockId).Value;

            var groupList = BlockDataFactory.Instance.FindBlockData(groupNameParam.BlockId, template, false);
            // When no entry has this key, FirstOrDefault returns a default pair whose Value is
            // null, which the check below catches.
            var groupTableData = contentData.TablesData.FirstOrDefault(x => x.Key == groupNameParam.BlockId).Value;
            if (groupList == null || groupTableData == null)
            {
                Logger.Error(@"DMOFolderCheckRule table data Error");
                return;
            }

            // The table result can be null when no entry matches this block; it is passed on
            // unchecked.
            var tableResult = result.TableResult.FirstOrDefault(x => x.BlockId == groupNameParam.BlockId);
            // Maps group index text to group name and is shared by both the folder conversion and
            // the parameter step.
            var groupIndexNameValues = this.GetIndexValuePairRanges(groupNameParam, tableResult);

            var folderBlock = BlockDataFactory.Instance.FindBlockData(folderMemberCheckBlock.BlockId, template, false);
            if (folderBlock == null || folderBlock.Table2D == null)
            {
                Logger.Error(@"DMOFolderCheckRule block data Error");
                return;
            }

            // Arguments are positional, so inside the method indexOfParam becomes groupIndexParam
            // and selectFolderMemberParam becomes defaultIndexParam.
            var folderResult = this.ChangeFolderToTable2D(rule, result, folderContent, indexOfParam, selectFolderMemberParam, groupNameParam,
                                                            groupList, groupTableData, groupIndexNameValues, folderBlock);
            // Runs second because it reads the folder table produced by the call above.
            this.SetDMOGroupSettingParam(template, contentData, rule, result, indexOfParam, folderBlock, folderResult, groupIndexNameValues);
        }

        /// <summary>
        /// Builds one TableInfo for each source table, adding every non-null row even when it is
        /// invalid, and registers the finished Table2DInfo in result.Table2DResult.
        /// </summary>
        private Table2DInfo ChangeFolderToTable2D(DataCheckRule rule, CheckResult result, Table2DInformation table2D, AppendParam groupIndexParam, 
                                                AppendParam defaultIndexParam, AppendParam groupNameParam, BlockData groupList, TableInformation groupTableData, 
                                                IDictionary<string, string> groupIndexNameValues, BlockData folderBlock)
        {
            var folderTable2DInfo = new Table2DInfo(folderBlock.ID, table2D.Name);
            var rowItemTemplate = folderBlock.Table2D.DataTemplate.DeepClone(false);
            // When cloning yields null, an empty Table2DInfo is returned and it is not added to
            // result.Table2DResult.
            if (rowItemTemplate == null)
            {
                return folderTable2DInfo;
            }

            // Adjusts the cloned template using the group index map.
            this.ReSetTable2DDataTemplate(groupIndexParam, groupIndexNameValues, rowItemTemplate);

            foreach (var tableInfo in table2D.TablesData)
            {
                // Null tables and tables without data are skipped, so they produce no TableInfo.
                if (tableInfo == null || tableInfo.TableData == null)
                {
                    continue;
                }

                var table = new TableInfo(folderBlock.ID, tableInfo.Name);
                foreach (DataRow dataRow in tableInfo.TableData.Rows)
                {
                    if (dataRow == null)
                    {
                        continue;
                    }

                    var rowItem = DataRowToRowItem(dataRow, folderBlock);

                    // An invalid row is still kept, but it marks both its own table and the whole
                    // result as failed.
                    var isValidData = this.IsValidData(dataRow, rowItem);
                    if (!isValidData)
                    {
                        table.IsSuccess = false;
                        result.IsSuccess = false;
                    }

                    table.Rows.Add(rowItem);
                }

                // Runs once per table after all of its rows are added and applies the two append
                // param IDs together with the group index map.
                this.SetAttachParams(groupIndexParam.ParamId, defaultIndexParam.ParamId, folderBlock, tableInfo, 
                                    groupIndexNameValues, table);
                folderTable2DInfo.Tables.Add(table);
            }

            // Added even when no table survived, so the result always holds a folder entry once
            // the template clone succeeds.
            result.Table2DResult.Add(folderTable2DInfo);
            return folderTable2DInfo;
        }

        /// <summary>
        /// Rebuilds every source param group as a GroupInfo of cloned template params and adds each
        /// one to result.GroupResult.
        /// </summary>
        private void SetDMOGroupSettingParam(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result,
                                            AppendParam groupIndexParam, BlockData folderBlock, Table2DInfo table2DInfo, IDictionary<string, string> groupIndexNameValues)
        {
            ////set basic page and parameters
            var checkParamCollection = rule.CheckParamCollection.Select(x => x);
            // Check param 0 is the selected folder index and check param 1 is the default group
            // index; either one may be null.
            var selectedFolderIndexParam = checkParamCollection.FirstOrDefault(x => x.Index == 0);
            var defaultGroupIndexParam = checkParamCollection.FirstOrDefault(x => x.Index == 1);

            var sourceParamGroups = contentData.ParamGroupsData;
            // All param IDs from every group are resolved in a single lookup, so targetParams is
            // one shared list that each replacement below updates for later groups.
            var srcParamIds = sourceParamGroups.Where(x => x != null && x.ParamsData != null)
                                                .SelectMany(x => x.ParamsData)
                                                .Select(p => p.Id)
                                                .ToList();
            var targetParams = template.FindParamBase(srcParamIds);
            var sourceGroups = sourceParamGroups.Where(x => x != null && x.ParamsData != null);
            if (sourceGroups == null)
            {
                return;
            }

            foreach (var sourceParamGroup in sourceGroups)
            {
                var groupInfo = new GroupInfo(sourceParamGroup.Name, sourceParamGroup.PageName);
                // The two special params are placed first, so targetParams already holds the
                // updated selected folder index clone when the default group index param is
                // handled.
                var sourceParams = this.SortSpecialGroup(sourceParamGroup.ParamsData, selectedFolderIndexParam, defaultGroupIndexParam);
                if (sourceParams == null)
                {
                    return;
                }

                foreach (var sourceParamInfo in sourceParams)
                {
                    // Matched by ID against the template params; a source param with no template
                    // counterpart is skipped.
                    var sourceParam = targetParams.FirstOrDefault(x => x.Id == sourceParamInfo.Id);
                    if (sourceParam == null)
                    {
                        continue;
                    }

                    // Edits go to the clone, which takes the place of the matched param in
                    // targetParams once it has been checked.
                    var targetParam = sourceParam.DeepClone(false);

                    this.SetSelectedFolderIndexParam(table2DInfo, selectedFolderIndexParam, sourceParamInfo, targetParam);

                    this.SetDefaultGroupIndexParam(groupIndexParam.ParamId, table2DInfo, defaultGroupIndexParam, targetParams,
                                                    sourceParamInfo, targetParam, groupIndexNameValues, selectedFolderIndexParam);

                    this.CheckInputData(result, groupInfo, sourceParamInfo, targetParam);

                    groupInfo.Params.Add(targetParam);

                    // Swapping the clone in lets later params and later groups see its updated
                    // value.
                    targetParams.Remove(sourceParam);
                    targetParams.Add(targetParam);
                }

                result.GroupResult.Add(groupInfo);
            }
        }

        /// <summary>
        /// Example: groupData [A, S, B, D], with S the selected folder index and D the default
        /// group index, gives [S, D, A, B]. If either special param is missing from the group, the
        /// result is empty and the group ends up with no params. If either CheckParam is null, the
        /// group is returned in its original order, and a null group gives an empty list.
        /// </summary>
        private ICollection<ParamInformation> SortSpecialGroup(ICollection<ParamInformation> groupData, CheckParam selectedFolderIndexParam, CheckParam defaultGroupIndexParam)
        {
            if (groupData == null)
            {
                return new List<ParamInformation>();
            }

            if (selectedFolderIndexParam == null || defaultGroupIndexParam == null)
            {
                return groupData;
            }

            var returnData = new List<ParamInformation>();
            var selectedFolderIndexParamInfo = groupData.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
            var defaultGroupIndexParamInfo = groupData.FirstOrDefault(x => x.Id == defaultGroupIndexParam.ParamId);
            if (selectedFolderIndexParamInfo == null || defaultGroupIndexParamInfo == null)
            {
                return returnData;
            }

            returnData.Add(selectedFolderIndexParamInfo);
            returnData.Add(defaultGroupIndexParamInfo);
            var existIds = returnData.Select(x => x.Id).ToList();
            var exceptData = groupData.Where(x => !existIds.Contains(x.Id)).ToList();
            returnData.AddRange(exceptData);
            // Distinct here removes any repeated entries.
            return returnData.Distinct().ToList();
        }

        /// <summary>
        /// Every column name must be an integer param ID. A column found in the row template gets
        /// the trimmed cell text. Any other column is taken as a virtual param whose value is
        /// turned into a group index, and that index is written both to the virtual param and to
        /// the row's group index param.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, DataCheckRule rule, BlockData groupList, DataTable groupTable, int groupNameParamId, int groupIndexParamId)
        {
            var template = block.Table2D.DataTemplate;
            if (template == null)
            {
                return null;
            }

            var rowParam = new RowItemParam(block.ID, template);
            for (int i = 0; i < row.Table.Columns.Count; i += 1)
            {
                // int.Parse throws a FormatException when a column name is not an integer.
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                var param = rowParam.GetParamByParamId(paramId);
                if (param != null)
                {
                    param.SetUIValueWithoutLink(row[i].ToString().Trim());
                    continue;
                }

                var virtualParam = template.GetVirtualParamById(paramId);
                // The group index is looked up using the virtual param's current value within the
                // group list and table.
                int index = this.GetIndexFromGroupList(virtualParam.Value, groupList, groupTable, groupNameParamId);

                //set virtual param index value
                virtualParam.IndexPb.SetRamValue(index.ToString(), false);

                //set group index
                var groupIndexParam = rowParam.GetParamByParamId(groupIndexParamId);
                // Each virtual column overwrites this value, so the last one processed wins.
                groupIndexParam.SetRamValue(index.ToString(), false);
            }

            return rowParam;
        }
    }
}
