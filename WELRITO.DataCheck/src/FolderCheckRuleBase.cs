/*
 * Provides shared helpers for rules that check and apply imported folder-style table data.
 * Imported values are validated against cloned parameters, and failures are recorded on both the
 * group and the overall result. Several helpers build index-to-text option ranges: one from table
 * names, one from row group names, and one from group index values looked up in a name map. Those
 * ranges are then set on the selected-folder parameter, on the default-group-index parameter and
 * on cloned attach parameters. The default group index depends on the imported folder index,
 * because that index decides which table's rows supply the options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.InterActionData;
using WELRITO.Data;
namespace WELRITO.DataCheck
{
    /// <summary>
    /// 文件夹表格校验规则基类
    /// </summary>
    public class FolderCheckRuleBase : CheckRuleBase
    {
        /// <summary>
        /// 文件夹总单元格输入值检测
        /// </summary>
        protected void CheckInputData(CheckResult result, GroupInfo groupInfo, ParamInformation paramInformation, ParamBase cloneParambase)
        {
            // A single failed value clears the success flag of both its group and the whole
            // result, so the import as a whole counts as failed. The error is stored on the clone
            // rather than on the template parameter.
            if (!cloneParambase.CheckUiValue(paramInformation.Value))
            {
                groupInfo.IsSuccess = false;
                result.IsSuccess = false;
                cloneParambase.ValidationResult = new ValidateResult { ErrorType = ErrorTypeEnum.ValueError };
            }
        }
        /// <summary>
        /// 设置组索引参数默认值
        /// </summary>
        /// <param name="groupIndexParamId">组索引参数Id</param>
        /// <param name="table2DInfo">表格集合Id</param>
        /// <param name="defaultGroupIndexParam">默认组索引</param>
        /// <param name="importParams">文件夹总单元格</param>
        /// <param name="paramInformation">导入的参数</param>
        /// <param name="paramBase">选择的参数</param>
        /// <param name="groupIndexNameValues">组名集合</param>
        /// <param name="selectedFolderIndexParam">导入的文件夹总单元格</param>
        protected void SetDefaultGroupIndexParam(int groupIndexParamId, Table2DInfo table2DInfo, CheckParam defaultGroupIndexParam, ICollection<ParamBase> importParams, ParamInformation paramInformation,
           ParamBase paramBase, IDictionary<string, string> groupIndexNameValues, CheckParam selectedFolderIndexParam)
        {
            // Only the default-group-index parameter is handled here. Its options come from the
            // table picked by the imported folder index, so that index must be among the imported
            // params, or nothing changes.
            if (paramBase.Id == defaultGroupIndexParam.ParamId)
            {
                ParamBase exsistParam = importParams.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
                if (exsistParam == null)
                {
                    return;
                }
                IDictionary<string, string> groupIndexValuePairRanges = null;
                IList<RowItemParam> rows = new List<RowItemParam>();
                if (table2DInfo.Tables.Any())
                {
                    // The folder cell's value is used as a position in Tables. A value outside
                    // 0..Count-1 selects no table.
                    var tables = table2DInfo.Tables.ToArray();
                    // Convert.ToInt32 throws on a value it cannot convert. For example, a folder
                    // value of 1 with three tables selects the second table.
                    int tableIndex = Convert.ToInt32(exsistParam.Value);
                    var table = tableIndex >= 0 && tableIndex < tables.Length ? tables[tableIndex] : null;
                    if (table != null)
                    {
                        rows = table.Rows.ToList();
                    }
                }
                // When no table is selected, rows stays empty, so the range holds at most the
                // carried-over "-1" entry.
                groupIndexValuePairRanges = GetGroupIndexValuePairRanges(rows, groupIndexParamId, groupIndexNameValues, paramBase);
                // The range is replaced before the imported value is written.
                paramBase.SetRange(groupIndexValuePairRanges, false);
                paramBase.SetUIValueWithoutLink(paramInformation.Value);
            }
        }

        /// <summary>
        /// 设置文件夹总单元格默认值
        /// </summary>
        /// <param name="table2DInfo">表格集合Id</param>
        /// <param name="selectedFolderIndexParam">默认文件夹总单元格</param>
        /// <param name="paramInformation">导入的参数</param>
        /// <param name="paramBase">选择的参数</param>
        protected void SetSelectedFolderIndexParam(Table2DInfo table2DInfo, CheckParam selectedFolderIndexParam, ParamInformation paramInformation, ParamBase paramBase)
        {
            // Acts only when paramBase is the selected-folder parameter; every other parameter
            // passes through untouched.
            if (paramBase.Id == selectedFolderIndexParam.ParamId)
            {
                IDictionary<string, string> folderIndexValuePairRanges = GetFolderIndexValuePairRanges(table2DInfo.Tables.ToList(), paramBase);
                paramBase.SetRange(folderIndexValuePairRanges, false);
                paramBase.SetUIValueWithoutLink(paramInformation.Value);
            }
        }
        /// <summary>
        /// 获取文件夹包含的单元集合
        /// </summary>
        /// <param name="tableInfos">页面集合</param>
        /// <param name="paramBase">文件夹总单元格的参数</param>
        protected IDictionary<string, string> GetFolderIndexValuePairRanges(IList<TableInfo> tableInfos, ParamBase paramBase)
        {
            IDictionary<string, string> pairValues = new Dictionary<string, string>();
            // An existing "-1" option is carried over ahead of the table entries. Table keys start
            // at "0", so they can never clash with it.
            if (paramBase.CollectionRange != null && paramBase.CollectionRange.Values.ContainsKey("-1"))
            {
                pairValues.Add(paramBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "-1"));
            }
            // Each key is the table's position as text. For example, with "-1"→X and tables named
            // A and B, the result is {"-1":X, "0":A, "1":B}.
            for (int i = 0; i < tableInfos.Count; i++)
            {
                string name = tableInfos[i].Name;
                pairValues.Add(i.ToString(), name);
            }
            return pairValues;
        }
        /// <summary>
        /// 合并页面名称
        /// </summary>
        protected void CombineSamePageName(BlockData folderBlock, List<string> existPageNames, TableInformation tableInfomation)
        {
            // Names are trimmed on both sides, so names that differ only in outer spaces count as
            // the same page.
            string currentTableName = tableInfomation.Name.Trim();
            var matchTable = new List<RowItemParam>();
            if (existPageNames.Contains(currentTableName))
            {
                matchTable = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name.Trim() == currentTableName).RowParams.ToList();
            }
        }
        /// <summary>
        ///  获取组名集合
        /// </summary>
        protected IDictionary<string, string> GetIndexValuePairRanges(AppendParam groupNameParam, TableInfo groupTable)
        {
            List<RowItemParam> rows = new List<RowItemParam>();
            rows.AddRange(groupTable.Rows);
            Dictionary<string, string> pairValues = new Dictionary<string, string>();
            // Keys are row positions, and rows without the group-name param are skipped, so keys
            // can have gaps. For example, if only rows 0 and 2 carry it, the keys are "0" and "2".
            for (int i = 0; i < rows.Count; i++)
            {
                ParamBase exsistParamBase = rows[i].GetParamByParamId(groupNameParam.ParamId);
                if (exsistParamBase != null)
                {
                    pairValues.Add(i.ToString(), exsistParamBase.UiValue);
                }
            }
            return pairValues;
        }
        /// <summary>
        /// 重新设置表格模板
        /// </summary>
        protected void ReSetTable2DDataTemplate(AppendParam groupIndexParam, IDictionary<string, string> groupIndexNameValues, RowItemParam templateRow)
        {
            // The template row must contain the group index param.
            templateRow.GetParamByParamId(groupIndexParam.ParamId).SetRange(groupIndexNameValues, false);
        }

        /// <summary>
        /// 设置组与表格间的参数
        /// </summary>
        /// <param name="groupIndexParamId">组索引Id</param>
        /// <param name="defaultIndexParamId">默认组索引Id</param>
        /// <param name="folderBlock">文件夹的参数数据</param>
        /// <param name="tableInfomation">页面数据</param>
        /// <param name="groupIndexNameValues">组名集合</param>
        /// <param name="tableInfo">表格数据</param>
        protected void SetAttachParams(int groupIndexParamId, int defaultIndexParamId, BlockData folderBlock, TableInformation tableInfomation, IDictionary<string, string> groupIndexNameValues, TableInfo tableInfo)
        {
            //克隆一份详细单元格，防止项目之间数据紊乱
            List<ParamBase> table2DAttachParams = new List<ParamBase>();
            // Each template param is deep-cloned, so range changes below touch only this table's
            // copies.
            folderBlock.Table2D.AttachDataTemplate.ForEach(x => table2DAttachParams.Add(x.DeepClone(false)));
            ParamBase defaultIndexParam = table2DAttachParams.FirstOrDefault(x => x.Id == defaultIndexParamId);
            // The default index range is built from this table's own rows, so each table offers
            // only its own groups.
            if (defaultIndexParam != null)
            {
                IDictionary<string, string> defaultIndexValues = GetGroupIndexValuePairRanges(tableInfo.Rows.ToList(), groupIndexParamId, groupIndexNameValues, defaultIndexParam);
                defaultIndexParam.SetRange(defaultIndexValues, false);
            }
            SetAttachParams(table2DAttachParams, tableInfomation, tableInfo, false);
        }
        /// <summary>
        /// 获取组索引包含的组行索引
        /// </summary>
        /// <param name="rows">包含具体组行的移动通组集合</param>
        /// <param name="groupIndexParamId">组行索引Key</param>
        /// <param name="groupIndexNameValues">具体参数和组行值</param>
        /// <param name="paramBase">组索引参数</param>
        protected IDictionary<string, string> GetGroupIndexValuePairRanges(IList<RowItemParam> rows, int groupIndexParamId, IDictionary<string, string> groupIndexNameValues, ParamBase paramBase)
        {
            IDictionary<string, string> pairValues = new Dictionary<string, string>();
            // As with folder ranges, a "-1" option from the existing range is kept first.
            if (paramBase.CollectionRange != null && paramBase.CollectionRange.Values.ContainsKey("-1"))
            {
                pairValues.Add(paramBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "-1"));
            }
            for (int i = 0; i < rows.Count; i++)
            {
                ParamBase exsistParamBase = rows[i].GetParamByParamId(groupIndexParamId);
                if (exsistParamBase != null)
                {
                    string setGroupIndex = string.Empty;
                    // When the row's group index text is not a key of groupIndexNameValues,
                    // TryGetValue leaves setGroupIndex null, and that null is stored. For example,
                    // row 0 holding "3" with the map {"3":"G"} gives "0"→"G".
                    groupIndexNameValues.TryGetValue(exsistParamBase.UiValue, out setGroupIndex);
                    pairValues.Add(i.ToString(), setGroupIndex);
                }
            }
            return pairValues;
        }

        /// <summary>
        /// Scans the DataTable's group-name column and returns the position of the first row whose
        /// trimmed text equals the trimmed value. Because columnsBreak stays 0, the result is just
        /// the row index j. When no row matches, it returns 0, the same value as a match on the
        /// first row.
        /// </summary>
        protected int GetIndexFromGroupList(string value, BlockData groupList, System.Data.DataTable groupTable, int groupNameParamId)
        {
            int indexOfGroupList = 0;
            int columnsBreak = 0;
            int groupNameColumn = GetColoumIndex(groupTable, groupNameParamId);
            for (int j = 0; j < groupTable.Rows.Count; j++)
            {
                string groupName = groupTable.Rows[j][groupNameColumn].ToString();
                if (value.Trim().Equals(groupName.Trim()))
                {
                    indexOfGroupList = columnsBreak + j;
                    return indexOfGroupList;
                }
            }
            return indexOfGroupList;
        }
    }
}
