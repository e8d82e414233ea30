/*
 * Copies each imported row into a row item for the block named by the rule, under rule 2005, and
 * stores them as one TableInfo in the result. Rows are built by the two-argument DataRowToRowItem
 * helper from CheckRuleBase. The template row is only tested for presence here. No dial rule types
 * are applied and no pass/fail flag is set.
 */
using System.Data;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public class TrunkingSubGroupListCheckRule : CheckRuleBase
    {
        #region Override Methods

        public override int Rule
        {
            get { return 2005; }
        }

        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // Missing arguments or an invalid rule type end the check before any table is added.
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            if (!result.IsValidRuleType)
            {
                return;
            }

            var blockId = rule.BlockId;
            var datablock = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // FindBlockData can return null here.
            if (datablock == null)
            {
                return;
            }
            var templateRow = datablock.Table.DataTemplate; //1-子表记录模板
            // A block with no data template produces no table, even though the rows are not built
            // from it directly.
            if (templateRow == null)
            {
                return;
            }

            var tableInfo = new TableInfo(blockId, table.Name);    //3-附加表
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                // A null row item from the helper is left out of the table.
                RowItemParam tempRowItem = DataRowToRowItem(row, datablock);
                if (tempRowItem != null)
                {
                    tableInfo.Rows.Add(tempRowItem);
                }
            }

            result.TableResult.Add(tableInfo);
        }

        #endregion
    }
}
