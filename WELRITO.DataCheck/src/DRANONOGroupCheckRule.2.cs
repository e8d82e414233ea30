/*
 * Collects each value that appears more than once in one group column, then turns every row into a
 * row item built from the head block's data. It flags the result as failed when a row is invalid
 * or carries a repeated group value. The repeated values come from the append parameter with Index
 * 0, and the head block is the check block with Index 0. GetColumnValuesFromDataTable,
 * DataRowToRowItem, IsValidData and SetValidateResult are called unqualified and are not declared
 * here, so they come from CheckRuleBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.InterActionData;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataCheck
{
    public class DRANONOGroupCheckRule : CheckRuleBase
    {
        #region Override Methods

        public override int Rule
        {
            get
            {
                return 4001;
            }
        }

        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // On any null argument the method logs and returns before touching result, so
            // IsSuccess keeps whatever value the caller gave it.
            if (table == null || table.TableData == null || template == null || rule == null || result == null)
            {
                LogBuilder.Logger.Error("DRANONOGroupCheckRule param Error");
                return;
            }

            var checkBlocks = rule.CheckBlockCollection.Select(x => x);
            var headBlock = checkBlocks.FirstOrDefault(x => x.Index == 0);
            var appendParams = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0);
            // Without a head block, or (below) without its block data, no TableInfo is added to
            // the result.
            if (headBlock == null)
            {
                return;
            }

            var headData = BlockDataFactory.Instance.FindBlockData(headBlock.BlockId, template, false);
            if (headData == null)
            {
                return;
            }

            //查找数值重复之Id
            var ids = GetColumnValuesFromDataTable(table.TableData, appendParams.ParamId)
                     .GroupBy(x => x)
                     .Where(x => x.Count() > 1)
                     .Select(x => x.Key);

            // ids is a deferred LINQ query, so it is re-run on each IsGroupIdRepeat call. For
            // column values A, B, A it yields just A, so both rows holding A are flagged.
            var tableInfo = new TableInfo(headBlock.BlockId, table.Name);
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                var rowItem = DataRowToRowItem(row, headData);
                bool isValid = IsValidData(row, rowItem);
                bool isRepeat = IsGroupIdRepeat(ids, rowItem, appendParams.ParamId);
                // IsSuccess is only ever set to false here, never reset to true, so one bad row
                // fails the whole table.
                if (!isValid || isRepeat)
                {
                    result.IsSuccess = false;
                }

                // Every non-null row is kept, valid or not, so the result shows each row with its
                // error marks.
                tableInfo.Rows.Add(rowItem);
            }

            result.TableResult.Add(tableInfo);
        }

        #endregion

        #region Exclusive Method

        /// <summary> 检测某行某列　 </summary>
        private bool IsGroupIdRepeat(IEnumerable<string> groupIds, RowItemParam rowItem, int groupId)
        {
            // Looks up the row's parameter for the group column. If its UI value is one of the
            // repeated values, it marks that parameter with a NumberingRepeat error and reports a
            // repeat to the caller.
            var paramBase = rowItem.GetParamByParamId(groupId);
            if (groupIds.Contains(paramBase.UiValue))
            {
                SetValidateResult(paramBase, paramBase.UiValue, false, ErrorTypeEnum.NumberingRepeat);
                return true;
            }
            return false;
        }

        #endregion
    }
}
