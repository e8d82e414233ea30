/*
 * Converts every row of an imported table into a row of the rule's block for check rule 2006 and
 * adds the rows as one TableInfo to the result. It does nothing unless a rule type was already
 * marked valid on the result. In each row it gives the group-call contact param the Group dial id
 * type and a dial rule type chosen once per run.
 */
namespace WELRITO.DataCheck
{
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;
    using System;
    using System.Linq;

    public class TrunkingAckGroupCheckRule : CheckRuleBase
    {
        /// <summary>
        /// 检验规则,重写基类的抽象属性
        /// </summary>
        public override int Rule
        {
            get { return 2006; }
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

            // IsValidRuleType is set by SetRuleType in TrunkingParamsCheckRule; while it is false,
            // this rule adds no table at all.
            if (!result.IsValidRuleType)
            {
                return;
            }

            // block id
            int blockId = rule.BlockId;

            //反射用到的BlockData
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            //群呼主叫
            int groupContactId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            //获取号叫群呼主叫Id
            int groupContactPbId =
                rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            //群呼主叫
            ParamBase groupContactPb =
                template.FindParamBase(new[] { groupContactPbId }).FirstOrDefault();
            // The param that decides the rule type is the template param at AppendParamCollection
            // index 3, not the tagged column at CheckParamCollection index 0. If either that param
            // or the block is missing, the rule ends with no output.
            if (blockData == null || groupContactPb == null)
            {
                return;
            }

            RowItemParam rowItem = blockData.Table.DataTemplate;
            DialRuleType importType = TrunkingDialExtend.AnalyzingDialRuleType(groupContactPb.Value);
            if (rowItem == null)
            {
                return;
            }

            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            
            foreach (System.Data.DataRow tableRows in table.TableData.Rows)
            {
                if (tableRows == null)
                    continue;

                RowItemParam subGroupRow = null;

                // A changed rule type means the imported value differed from the template's yet
                // passed its check, so rows follow result.ImportRuleType instead of the
                // template-derived importType.
                if (result.RuleTypeIsChanged)
                {
                   subGroupRow = DataRowToRowItem(tableRows, blockData, rowItem, result.ImportRuleType, groupContactId);
                }
                else
                {
                    subGroupRow = DataRowToRowItem(tableRows, blockData, rowItem, importType, groupContactId);
                }
                
                if (subGroupRow != null)
                {
                    tableInfo.Rows.Add(subGroupRow);
                }
            }

            result.TableResult.Add(tableInfo);
        }

        /// <summary>
        /// Column names are read as param ids, so they must parse as integers. Columns with no
        /// matching param in the new row are skipped. Example: a cell " 12 " under a column equal
        /// to groupContactId becomes the value "12" on a Group-typed param.
        /// </summary>
        private RowItemParam DataRowToRowItem(System.Data.DataRow row, BlockData block, RowItemParam templateRow, DialRuleType ruleType, int groupContactId)
        {
            RowItemParam result = new RowItemParam(block.ID, templateRow);

            for (int j = 0; j < row.Table.Columns.Count; j++)
            {
                int paramKey = int.Parse(row.Table.Columns[j].ToString());

                ParamBase target = result.GetParamByParamId(paramKey);
                if (target != null)
                {
                    if (target.Id == groupContactId)
                    {
                        target.DialRuleType = ruleType;
                        target.DialIdType = Data.DialService.DialIdType.Group;
                    }

                    target.SetUIValueWithoutLink(row[j].ToString().Trim());
                }
            }

            return result;
        }
    }
}
