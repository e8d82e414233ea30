/*
 * Checks a group table. Each DataRow becomes a row item of the template block named by check block
 * Index 0 and is validated; it is also flagged when its group id value appears more than once in
 * the column of append param Index 0. Every converted row goes into one new table result, and any
 * invalid or repeated row sets result.IsSuccess to false.
 */
namespace WELRITO.DataCheck
{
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
    /// TMO组检查规则类
    /// </summary>
    public class DRANONOGroupCheckRule : CheckRuleBase
    {
        /// <summary>
        /// 获取检查类型
        /// </summary>
        public override int Rule
        {
            get { return 4001; }
        }

        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            if (table == null || table.TableData == null || template == null || rule == null || result == null)
            {
                Logger.Error("DRANONOGroupCheckRule param Error");
                return;
            }

            var groupBlockRules = rule.CheckBlockCollection.Select(x => x);
            var groupBlockRule = groupBlockRules.FirstOrDefault(x => x.Index == 0);

            var appendRules = rule.AppendParamCollection;
            var gIndexParam = appendRules.FirstOrDefault(x => x.Index == 0);

            // A missing block config or block returns silently, with no log and no table added.
            if (groupBlockRule == null)
            {
                return;
            }

            var groupBlock = BlockDataFactory.Instance.FindBlockData(groupBlockRule.BlockId, template, false);
            if (groupBlock == null)
            {
                return;
            }

            // groupKeys holds each column value seen at least twice, so every row sharing that
            // value is flagged, not only the later ones. Example: values 1, 2, 2, 3 give {2}, and
            // both rows with 2 fail. The query is deferred and runs again on each Contains call.
            var groupKeys = GetColumnValuesFromDataTable(table.TableData, gIndexParam.ParamId).GroupBy(x => x).Where(x => x.Count() > 1).Select(x => x.Key);

            var groupTable = new TableInfo(groupBlockRule.BlockId, table.Name);
            foreach (DataRow dr in table.TableData.Rows)
            {
                if (dr != null)
                {
                    var row = DataRowToRowItem(dr, groupBlock);
                    var isValid = this.IsValidData(dr, row);
                    var isRepeat = IsGroupIdRepeat(groupKeys, row, gIndexParam.ParamId);
                    if (!isValid || isRepeat)
                    {
                        result.IsSuccess = false;
                    }

                    groupTable.Rows.Add(row);
                }
            }

            result.TableResult.Add(groupTable);
        }

        private bool IsGroupIdRepeat(IEnumerable<string> groupIds, RowItemParam rowItem, int groupId)
        {
            var paramBase = rowItem.GetParamByParamId(groupId);
            // Compares the converted param's UiValue with the raw column strings, so a row matches
            // only when both have the same text; on a match the param gets an Exist validation
            // error.
            if (groupIds.Contains(paramBase.UiValue))
            {
                this.SetValidateResult(paramBase, paramBase.UiValue, false, ErrorTypeEnum.Exist);
                return true;
            }

            return false;
        }
    }
}
