/*
 * Builds the check result for folder rule 3002. ApplyMixCheckRule reads check blocks and append
 * params from the rule by their Index. It resolves the folder two-dimensional data and the
 * group-name table, then passes them to ChangeFolderToTable2D, which turns every folder table row
 * into a RowItemParam and adds one Table2DInfo to result. SetDMOGroupSettingParam then walks the
 * parameter groups, moves the two special parameters to the front, clones each template parameter,
 * fills it from that Table2DInfo and checks it. Group names are taken from whatever
 * result.TableResult already holds for the group-name block, so what was written to the same
 * result earlier matters here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using DotNet.Language;
using System.Data;
using WELRITO.DataManager;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataCheck
{
    public class DMOFolderCheckRule : FolderCheckRuleBase
    {
        #region CheckRuleBase Member

        /// <summary>
        /// Rule number 3002 identifies this check.
        /// </summary>
        public override int Rule
        {
            get
            {
                return 3002;
            }
        }

        protected override void ApplyMixCheckRule(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result)
        {
            // Any missing input stops the rule after logging, so nothing is added to result and
            // result.IsSuccess is left unchanged.
            if (contentData.TablesData == null || contentData.Table2DsData == null || template == null || rule == null || result == null)
            {
                LogBuilder.Logger.Error("DMOFolderCheckRule param Error");
                return;
            }

            //获取配置文件中需要的参数
            IEnumerable<CheckBlock> checkBlockCollection = rule.CheckBlockCollection.Select(x => x);
            // Check block 0 only has to exist; block 1 supplies the id of the folder
            // two-dimensional block used for both data and template lookups.
            CheckBlock groupSettingCheckBlock = (from x in checkBlockCollection where x.Index == 0 select x).FirstOrDefault();
            CheckBlock folderMemberCheckBlock = (from x in checkBlockCollection where x.Index == 1 select x).FirstOrDefault();

            // Append param 0 gives the group-index param id, 2 the default-index param id and 3
            // the group-name block; index 1 is only required to be present.
            AppendParam selectedGroupIndexAppendParam = (from x in rule.AppendParamCollection where x.Index == 0 select x).FirstOrDefault();
            AppendParam groupCountAppendParam = (from x in rule.AppendParamCollection where x.Index == 1 select x).FirstOrDefault();
            AppendParam defaultGroupIndexAppendParam = (from x in rule.AppendParamCollection where x.Index == 2 select x).FirstOrDefault();
            AppendParam groupNameAppendParam = (from x in rule.AppendParamCollection where x.Index == 3 select x).FirstOrDefault();

            if (groupSettingCheckBlock == null || folderMemberCheckBlock == null || groupNameAppendParam == null 
                || selectedGroupIndexAppendParam == null || groupCountAppendParam == null || defaultGroupIndexAppendParam == null)
            {
                LogBuilder.Logger.Error("DMOFolderCheckRule config param Error");
                return;
            }

            //找到表格模式的数据
            Table2DInformation folder2DGroupSetting = (from x in contentData.Table2DsData where x.Key == folderMemberCheckBlock.BlockId select x).FirstOrDefault().Value;
            //获取组结构模板
            BlockData fb = BlockDataFactory.Instance.FindBlockData(groupNameAppendParam.BlockId, template, false);
            // The group-name table is looked up by the same block id as the template block fb, so
            // both describe one block.
            TableInformation table = (from x in contentData.TablesData where x.Key == groupNameAppendParam.BlockId select x).FirstOrDefault().Value;
            if (fb == null || table == null)
            {
                LogBuilder.Logger.Error("DMOFolderCheckRule table data Error");
                return;
            }

            //获取页面最终显示的组设置内容
            //获取下载组设置参数，包括组须显示的名称和数量
            TableInfo tableInfo = (from x in result.TableResult where x.BlockId == groupNameAppendParam.BlockId select x).FirstOrDefault();
            // Maps group index strings to display names. The map is reused for the cloned row
            // template, for every table's attach params and for the group setting params.
            IDictionary<string, string> groupIndexNameValues = GetIndexValuePairRanges(groupNameAppendParam, tableInfo);

            //获取组文件夹数据
            BlockData fmb = BlockDataFactory.Instance.FindBlockData(folderMemberCheckBlock.BlockId, template, false);
            // The folder block needs a Table2D definition because its DataTemplate is cloned here
            // and used to build each row.
            if (fmb == null || fmb.Table2D == null)
            {
                LogBuilder.Logger.Error("DMOFolderCheckRule block data Error");
                return;
            }

            //将d2d转存到组文件夹的模板中
            Table2DInfo table2DInfo = ChangeFolderToTable2D(rule, result, folder2DGroupSetting, selectedGroupIndexAppendParam, defaultGroupIndexAppendParam, groupNameAppendParam, fb, table, groupIndexNameValues, fmb);

            //列出组设置页面的具体参数到页面数据中
            SetDMOGroupSettingParam(template, contentData, rule, result, selectedGroupIndexAppendParam, fmb, table2DInfo, groupIndexNameValues);
        }

        Table2DInfo ChangeFolderToTable2D(DataCheckRule rule, CheckResult result, Table2DInformation table2D,
            AppendParam groupIndexParam, AppendParam defaultIndexParam, AppendParam groupNameParam, BlockData groupList,
            TableInformation groupTableData, IDictionary<string, string> groupIndexNameValues, BlockData folderBlock)
        {
            // The result carries the folder block id together with the name of the incoming
            // two-dimensional data.
            Table2DInfo table2DInfo = new Table2DInfo(folderBlock.ID, table2D.Name);

            RowItemParam tableValueItemParam = folderBlock.Table2D.DataTemplate.DeepClone(false);
            // If the clone is null, the empty Table2DInfo is returned without being added to
            // result.Table2DResult, and the group settings then see no tables.
            if (tableValueItemParam == null)
            {
                return table2DInfo;
            }

            // The cloned template is adjusted with the group index param and the index-name map.
            ReSetTable2DDataTemplate(groupIndexParam, groupIndexNameValues, tableValueItemParam);

            //将组表格数据根据组结构模板放到table2DInfo中
            foreach (var info in table2D.TablesData)
            {
                // Tables without data are skipped and produce no TableInfo at all.
                if (info == null || info.TableData == null)
                {
                    continue;
                }
                TableInfo tableInfo = new TableInfo(folderBlock.ID, info.Name);
                foreach (DataRow row in info.TableData.Rows)
                {
                    if (row == null)
                        continue;
                    RowItemParam rowItemParam = DataRowToRowItem(row, folderBlock);
                    // A failing row marks both its own table and the whole result as failed, but
                    // it is still added so that the invalid row stays visible.
                    if (!IsValidData(row, rowItemParam))
                    {
                        tableInfo.IsSuccess = false;
                        result.IsSuccess = false;
                    }

                    tableInfo.Rows.Add(rowItemParam);//table2DInfo.Tables没有在此添加info，原因：避免列的颜色显示为没赋值的状态
                }
                // Attach params are set only after all rows of the table are collected, using the
                // param ids of append params 0 and 2.
                SetAttachParams(groupIndexParam.ParamId, defaultIndexParam.ParamId, folderBlock, info, groupIndexNameValues, tableInfo);
                table2DInfo.Tables.Add(tableInfo);
            }
            // The Table2DInfo is added to result once, after every table, and is also returned so
            // the group settings can read the folder rows.
            result.Table2DResult.Add(table2DInfo);
            return table2DInfo;
        }

        void SetDMOGroupSettingParam(TemplateBase template, FileContentData contentData, DataCheckRule rule, CheckResult result, 
            AppendParam groupIndexParam, BlockData folderBlock, Table2DInfo table2DInfo,
            IDictionary<string, string> groupIndexNameValues)
        {
            // Check params 0 and 1 name the selected folder index parameter and the default group
            // index parameter. If either is missing, SortSpecialGroup keeps the original order.
            var checkParams = rule.CheckParamCollection.Select(x => x);
            CheckParam selectedFolderIndexParam = (from x in checkParams where x.Index == 0 select x).FirstOrDefault();
            CheckParam defaultGroupIndexParam = (from x in checkParams where x.Index == 1 select x).FirstOrDefault();
            ParamGroupsInformation paramGroupsData = contentData.ParamGroupsData;
            // pbs holds the template ParamBase of every param id across all groups that have data.
            // It is searched by id below and updated as clones replace originals.
            ICollection<ParamBase> pbs = template.FindParamBase((from x in paramGroupsData.Where(x => x != null && x.ParamsData != null).SelectMany(x => x.ParamsData) select x.Id).ToList());

            IEnumerable<ParamGroupInformation> infos = paramGroupsData.Where(x => x != null && x.ParamsData != null);
            if (infos == null)
            {
                return;
            }
            GroupInfo groupInfo = null;
            foreach (var pgInfo in infos)
            {                
                // One GroupInfo is created per parameter group, labelled with the group and page
                // name, and is added to result after its params.
                groupInfo = new GroupInfo(pgInfo.Name,pgInfo.PageName);

                //将“选择されたフォルダのインデｸｽ位置”和“デフォルト设置时的组数”参数排列到最开始的两个位置
                ICollection<ParamInformation> sortedGroupData = SortSpecialGroup(pgInfo.ParamsData, selectedFolderIndexParam, defaultGroupIndexParam);
                if (sortedGroupData == null)
                {
                    return;
                }

                foreach (ParamInformation paramInformation in sortedGroupData)
                {
                    //找出同ID的参数
                    ParamBase srcPb = (from x in pbs where x.Id == paramInformation.Id select x).FirstOrDefault();
                    // Params that have no template counterpart are skipped and do not appear in
                    // the group.
                    if (srcPb == null)
                        continue;
                    //有些参数需要重新放入下载值并赋值
                    ParamBase dstPb = srcPb.DeepClone(false);

                    //设置“选择されたフォルダのインデｸｽ位置”参数的下载值和UI值
                    SetSelectedFolderIndexParam(table2DInfo, selectedFolderIndexParam, paramInformation, dstPb);

                    //设置“デフォルト设置时的组数”参数的下载值和UI值
                    SetDefaultGroupIndexParam(groupIndexParam.ParamId, table2DInfo, defaultGroupIndexParam, pbs, paramInformation, dstPb, groupIndexNameValues, selectedFolderIndexParam);

                    //检查用户输入数据的有效性
                    CheckInputData(result, groupInfo, paramInformation, dstPb);

                    // Only the filled clone is shown in the group, never the template object.
                    groupInfo.Params.Add(dstPb);

                    //替换之前的PB
                    pbs.Remove(srcPb);
                    // After the swap, later lookups in pbs, including the pbs passed to
                    // SetDefaultGroupIndexParam for the following params, find the clone.
                    pbs.Add(dstPb);
                }
                result.GroupResult.Add(groupInfo);
            }
        }

        //将组文件夹Param属性放到数据包的最前面
        ICollection<ParamInformation> SortSpecialGroup(ICollection<ParamInformation> groupData, CheckParam selectedFolderIndexParam, CheckParam defaultGroupIndexParam)
        {
            // Null group data gives an empty list, so its GroupInfo ends up with no params.
            if (groupData == null)
            {
                return new List<ParamInformation>();
            }
            // Without both special check params, the group data is returned unchanged and in its
            // given order.
            if (selectedFolderIndexParam == null || defaultGroupIndexParam == null)
            {
                return groupData;
            }
            List<ParamInformation> paramInfo = new List<ParamInformation>();
            List<int> ignoredParamIDs = new List<int>();
            ignoredParamIDs.Add(selectedFolderIndexParam.ParamId);
            ignoredParamIDs.Add(defaultGroupIndexParam.ParamId);
            var finalParamIds = groupData.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
            var defaultGroupIndex = groupData.FirstOrDefault(x => x.Id ==defaultGroupIndexParam.ParamId);
            // If the group lacks either special parameter, an empty list is returned, and
            // SetDMOGroupSettingParam then adds an empty GroupInfo for that group.
            if (finalParamIds == null || defaultGroupIndex == null)
            {
                return paramInfo;
            }
            //将“終了群”和“デフォルト设置时的组数”参数添加到组数据的前面
            paramInfo.Add(finalParamIds);
            paramInfo.Add(defaultGroupIndex);
            
            List<int> existIds = paramInfo.Select(x=>x.Id).ToList();
            List<ParamInformation> needAdd = groupData.Where(x => !existIds.Contains(x.Id)).ToList();
            paramInfo.AddRange(needAdd);

            // Distinct drops repeated entries under the default equality of ParamInformation.
            return paramInfo.Distinct().ToList();
        }

        //将d2d中的某个table中的某行数据转换为个对象
        RowItemParam DataRowToRowItem(DataRow row, BlockData block, DataCheckRule rule, BlockData groupList
                                                                 , DataTable groupTable, int groupNameParamId, int groupIndexParamId)
        {
            // The row is built from the block's data template; the other arguments are used only
            // for columns that are not template params.
            RowItemParam tableTemplate = block.Table2D.DataTemplate;
            if (tableTemplate == null)
            {
                return null;
            }
            RowItemParam rowItemParam = new RowItemParam(block.ID, tableTemplate);

            for (int col = 0; col < row.Table.Columns.Count; col++)
            {
                // Column names are parsed as integer param ids, so a non-numeric column name
                // throws FormatException.
                int paramId = int.Parse(row.Table.Columns[col].ToString());
                ParamBase tableValuePb = rowItemParam.GetParamByParamId(paramId);
                if (tableValuePb != null)
                {
                    // Cell text is trimmed and set as the UI value without following links.
                    tableValuePb.SetUIValueWithoutLink(row[col].ToString().Trim());
                }
                else//如果是非db接口更新index pb的值
                {
                    //设置用户设置的index pb的值
                    VirtualParam noDbpb = tableTemplate.GetVirtualParamById(paramId);
                    // A column with no matching template param is treated as a virtual param. Its
                    // value is turned into a position in the group list, and that position is
                    // written as the RAM value of both its IndexPb and the row's group-index
                    // param.
                    int tableValueIndex = GetIndexFromGroupList(((ParamBase)noDbpb).Value, groupList, groupTable, groupNameParamId);
                    noDbpb.IndexPb.SetRamValue(tableValueIndex.ToString(), false);

                    //设置组选择的index pb的值
                    ParamBase indexPb = rowItemParam.GetParamByParamId(groupIndexParamId);
                    indexPb.SetRamValue(tableValueIndex.ToString(), false);
                }
            }
            return rowItemParam;
        }

        #endregion
    }
}
