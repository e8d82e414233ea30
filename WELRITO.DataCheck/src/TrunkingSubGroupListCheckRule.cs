/*
 * Converts each row of an imported table into a row of the rule's block for rule 2005 and adds the
 * rows as one TableInfo on the result. Unlike the group rules, it sets no dial types and reads no
 * rule-type param: rows go through the two-argument DataRowToRowItem with only the block. It still
 * stops when the result has no valid rule type.
 */
namespace WELRITO.DataCheck
{
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;

    public class TrunkingSubGroupListCheckRule : CheckRuleBase
    {
        /// <summary>
        /// 检验规则,重写基类的抽象属性
        /// </summary>
        public override int Rule
        {
            get { return 2005; }
        }


        /// <summary>
        /// 应用数据校验规则
        /// </summary>
        /// <param name="template">模版对象</param>
        /// <param name="table">主体数据</param>
        /// <param name="rule">校验规则</param>
        /// <param name="result">校验结果</param>
        protected override void ApplyCheckRule(TemplateBase template, TableInformation table,
            DataCheckRule rule, CheckResult result)
        {
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            if (!result.IsValidRuleType)
            {
                return;
            }

            // block id
            int blockId = rule.BlockId;

            //反射用到的BlockData
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            // Only the block and its row template are required here.
            if (blockData == null || blockData.Table.DataTemplate == null)
            {
                return;
            }

            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (System.Data.DataRow tableRows in table.TableData.Rows)
            {
                if (tableRows == null)
                    continue;

                RowItemParam subGroupRow = DataRowToRowItem(tableRows, blockData);

                if (subGroupRow != null)
                {
                    tableInfo.Rows.Add(subGroupRow);
                }
            }

            // Added even when no row converted, so an empty import yields an empty TableInfo.
            result.TableResult.Add(tableInfo);
        }
    }
}
