/*
 * Helpers for folder-style check rules, which validate imported parameter values and rebuild the
 * choice ranges of index parameters. Range dictionaries map a position, as a string, to a display
 * name: for folder indexes the names come from tables, and for group indexes they come from row
 * values translated through a name map. Both builders keep an existing "-1" entry from the
 * parameter's current range. The Set methods apply a built range with SetRange before setting the
 * imported value through SetUIValueWithoutLink.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public class FolderCheckRuleBase : CheckRuleBase
    {
        /// <summary>
        /// A failed CheckUiValue clears IsSuccess on both the group and the whole result and marks
        /// the parameter InConform; a pass changes nothing, so these flags only ever move to false.
        /// </summary>
        protected void CheckInputData(CheckResult result, GroupInfo groupInfo, ParamInformation paramInformation, ParamBase cloneParambase)
        {
            bool isSuccess = cloneParambase.CheckUiValue(paramInformation.Value);
            if (!isSuccess)
            {
                groupInfo.IsSuccess = false;
                result.IsSuccess = false;
                cloneParambase.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.InConform };

            }
        }

        protected void SetDefaultGroupIndexParam(int groupIndexParamId, Table2DInfo table2DInfo, CheckParam defaultGroupIndexParam, ICollection<ParamBase> importParams
            , ParamInformation paramInformation, ParamBase paramBase, IDictionary<string, string> groupIndexNameValues, CheckParam selectedFolderIndexParam)
        {
            // Only the default group index parameter is handled; calls for any other parameter
            // return at once.
            if (paramBase.Id == defaultGroupIndexParam.ParamId)
            {
                // Its range depends on which table the imported folder index selects, so without
                // that imported parameter the range is left as it was.
                var tableIndexParam = importParams.FirstOrDefault(x => x.Id == selectedFolderIndexParam.ParamId);
                if (tableIndexParam == null)
                    return;

                IDictionary<string, string> groupIndexValuePairRanges = null;
                var totalRows = new List<RowItemParam>();
                // With no tables, or an index that selects none, totalRows stays empty and the
                // range holds only the carried "-1" entry, if the parameter had one.
                if (table2DInfo.Tables.Any())
                {
                    // The selected folder index value is used as a position in Tables, so it has
                    // to parse as an integer; a value outside 0 to Count - 1, such as -1, selects
                    // no table.
                    var tableIndex = Convert.ToInt32(tableIndexParam.Value);
                    // For an index of 1 with tables A, B and C, table B's rows become the source
                    // of the group names.
                    var table = tableIndex >= 0 && tableIndex < table2DInfo.Tables.Count ? table2DInfo.Tables.ToArray()[tableIndex] : null;
                    if (table != null)
                    {
                        totalRows = table.Rows.ToList();
                    }
                }
                groupIndexValuePairRanges = GetGroupIndexValuePairRanges(totalRows, groupIndexParamId, groupIndexNameValues, paramBase);
                // The range is replaced before the imported value is set, so the value is applied
                // against the new choices.
                paramBase.SetRange(groupIndexValuePairRanges, false);
                paramBase.SetUIValueWithoutLink(paramInformation.Value);
            }
        }

        protected void SetSelectedFolderIndexParam(Table2DInfo table2DInfo, CheckParam selectedFolderIndexParam, ParamInformation paramInformation, ParamBase paramBase)
        {
            // Only the selected folder index parameter is handled; its range lists every table by
            // position.
            if (paramBase.Id == selectedFolderIndexParam.ParamId)
            {
                var rangeValues = GetFolderIndexValuePairRanges(table2DInfo.Tables.ToList(), paramBase);
                paramBase.SetRange(rangeValues, false);
                paramBase.SetUIValueWithoutLink(paramInformation.Value);
            }
        }

        /// <summary>
        /// With an existing "-1" entry and tables named A and B, the result is the "-1" entry, then
        /// "0" to A and "1" to B. The keys cannot collide, though two tables may share a name.
        /// </summary>
        protected IDictionary<string, string> GetFolderIndexValuePairRanges(IList<TableInfo> tableInfos, ParamBase paramBase)
        {
            IDictionary<string, string> indexValuesPaires = new Dictionary<string, string>();

            if (paramBase.CollectionRange != null && paramBase.CollectionRange.Values.Any(x => x.Key == "-1"))
            {
                // The "-1" entry from the existing range is carried over so that a no-selection
                // choice stays available; if no such key exists, nothing is carried over.
                indexValuesPaires.Add(paramBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "-1"));
            }
            for (int i = 0; i < tableInfos.Count; i++)
            {
                var pageName = tableInfos[i].Name;
                indexValuesPaires.Add(i.ToString(), pageName);
            }
            return indexValuesPaires;
        }

        protected void CombineSamePageName(BlockData folderBlock, List<string> existPageNames, TableInformation tableInfomation)
        {
            string currentTableName = tableInfomation.Name.Trim();
            List<RowItemParam> paramBase;
            if (existPageNames.Contains(currentTableName))
            {
                var table = folderBlock.Table2D.TableParams.FirstOrDefault(x => x.Name.Trim() == currentTableName);
                paramBase = table.RowParams.ToList();
            }
        }

        protected void ReSetTable2DDataTemplate(AppendParam groupIndexParam, IDictionary<string, string> groupIndexNameValues, RowItemParam templateRow)
        {
            // Replaces the range of the template row's group index parameter with the whole group
            // name map.
            ParamBase groupIndexParamBase = templateRow.GetParamByParamId(groupIndexParam.ParamId);
            groupIndexParamBase.SetRange(groupIndexNameValues, false);
        }


        /// <summary>
        /// The attach template parameters are cloned with DeepClone and handed, with the table
        /// data, to the SetAttachParams overload. Only the default index clone gets a new range,
        /// built from the rows of tableInfo.
        /// </summary>
        protected void SetAttachParams(int groupIndexParamId, int defaultIndexParamId, BlockData folderBlock, TableInformation tableInfomation,
            IDictionary<string, string> groupIndexNameValues, TableInfo tableInfo)
        {
            var table2DAttachParams = new List<ParamBase>();
            folderBlock.Table2D.AttachDataTemplate.ForEach(x =>
            {
                table2DAttachParams.Add(x.DeepClone(false));
            });

            var defaultIndexParam = table2DAttachParams.FirstOrDefault(x => x.Id == defaultIndexParamId);
            if (defaultIndexParam != null)
            {
                // Without a default index parameter among the clones, no range is set and the
                // clones keep their template ranges.
                IDictionary<string, string> groupIndexValuePairRanges = GetGroupIndexValuePairRanges(tableInfo.Rows.ToList(), groupIndexParamId, groupIndexNameValues, defaultIndexParam);
                defaultIndexParam.SetRange(groupIndexValuePairRanges, false);
            }

            SetAttachParams(table2DAttachParams, tableInfomation, tableInfo, false);
        }

        /// <summary>
        /// Each row's group index UiValue is translated through groupIndexNameValues. For rows with
        /// "2" and "5" and the map {"2": "G2"}, the result is "0" to G2 and "1" to null, because a
        /// missed TryGetValue leaves the name null.
        /// </summary>
        protected IDictionary<string, string> GetGroupIndexValuePairRanges(IList<RowItemParam> rows, int groupIndexParamId, IDictionary<string, string> groupIndexNameValues, ParamBase paramBase)
        {
            IDictionary<string, string> indexValuesPaires = new Dictionary<string, string>();

            if (paramBase.CollectionRange != null && paramBase.CollectionRange.Values.Any(x => x.Key == "-1"))
            {
                indexValuesPaires.Add(paramBase.CollectionRange.Values.FirstOrDefault(x => x.Key == "-1"));
            }

            for (int i = 0; i < rows.Count; i++)
            {
                var groupIndexParam = rows[i].GetParamByParamId(groupIndexParamId);
                // A row without the group index parameter is skipped, but its position still
                // counts, so the keys can have gaps.
                if (groupIndexParam != null)
                {
                    string groupIndexName = string.Empty;
                    groupIndexNameValues.TryGetValue(groupIndexParam.UiValue, out groupIndexName);

                    indexValuesPaires.Add(i.ToString(), groupIndexName);
                }

            }

            return indexValuesPaires;
        }

        /// <summary>
        /// Maps each row's position to the raw UiValue of its group name parameter. No "-1" entry
        /// is added, and rows without that parameter are skipped.
        /// </summary>
        protected IDictionary<string, string> GetIndexValuePairRanges(AppendParam groupNameParam, TableInfo groupTable)
        {


            var groupRows = new List<RowItemParam>();
            groupRows.AddRange(groupTable.Rows);
            var groupNameValuePairs = new Dictionary<string, string>();

            for (int i = 0; i < groupRows.Count; i++)
            {
                var groupNameParamValue = groupRows[i].GetParamByParamId(groupNameParam.ParamId);
                if (groupNameParamValue != null)
                {
                    groupNameValuePairs.Add(i.ToString(), groupNameParamValue.UiValue);
                }
            }
            return groupNameValuePairs;
        }

        /// <summary>
        /// Returns the position of the first row whose group name cell equals value, both trimmed.
        /// Since groupIndex stays 0, the result is the row position itself. No match also returns
        /// 0, the same as a match on the first row.
        /// </summary>
        protected int GetIndexFromGroupList(string value, BlockData groupList, DataTable groupTable, int groupNameParamId)
        {
            int index = 0;
            int groupIndex = 0;
            int curGroupNameColNo = GetColoumIndex(groupTable, groupNameParamId);
            for (int dataRowIndex = 0; dataRowIndex < groupTable.Rows.Count; dataRowIndex++)
            {
                string groupId = groupTable.Rows[dataRowIndex][curGroupNameColNo].ToString();
                if (value.Trim().Equals(groupId.Trim()))
                {
                    index = groupIndex + dataRowIndex;
                    return index;
                }
            }
            return index;
        }
    }
}
