/*
 * Rebuilds each imported row as a row item from the block's data template, under rule 2006. The
 * group contact parameter, which is check parameter Index 0, is tagged with a dial rule type and
 * the Group id type. The dial rule type comes from result.ImportRuleType when
 * result.RuleTypeIsChanged is set. Otherwise it is parsed from the template parameter named by
 * append parameter Index 3. Nothing here sets IsSuccess; the method only adds a TableInfo of
 * converted rows to the result.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.InterActionData;

namespace WELRITO.DataCheck
{
    public class TrunkingAckGroupCheckRule : CheckRuleBase
    {
        #region Override Methods

        public override int Rule
        {
            get
            {
                return 2006;
            }
        }

        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // These guards, and the IsValidRuleType check below, return without adding any table
            // to the result.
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
            var contactParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The append parameter with Index 3 names the template parameter whose Value is parsed
            // into the default dial rule type.
            var normalCallParadigmTypeParamId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var normalCallParadigmTypeParam = template.FindParamBase(new List<int> { normalCallParadigmTypeParamId }).FirstOrDefault();

            if (datablock == null || normalCallParadigmTypeParam == null)
            {
                return;
            }

            // The block's data template is the shape every row item is built from; without it the
            // table is skipped.
            var templateRow = datablock.Table.DataTemplate;
            var ruleType = normalCallParadigmTypeParam.Value.AnalyzingDialRuleType();

            if (templateRow == null)
            {
                return;
            }

            var tableInfo = new TableInfo(blockId, table.Name);

            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                RowItemParam tempRowItem = null;
                // An import that changed the rule type overrides the type read from the template,
                // and this choice is made for each row.
                if (result.RuleTypeIsChanged)
                {
                    tempRowItem = DataRowToRowItem(row, datablock, templateRow, result.ImportRuleType, contactParamId);
                }
                else
                {
                    tempRowItem = DataRowToRowItem(row, datablock, templateRow, ruleType, contactParamId);
                }

                if (tempRowItem != null)
                {
                    tableInfo.Rows.Add(tempRowItem);
                }
            }

            // The TableInfo is added even when the table has no rows.
            result.TableResult.Add(tableInfo);
        }

        #endregion

        #region Exclusive Method

        /// <summary>
        /// Column names are parsed as parameter ids, so column "12" fills parameter 12 of the new
        /// row item. int.Parse throws on a non-numeric column name. Columns with no matching
        /// parameter are skipped.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, DialRuleType ruleType, int groupContactId)
        {
            var result = new RowItemParam(block.ID, templateRow);
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                var columnIndex = int.Parse(row.Table.Columns[i].ToString());
                var paramBase = result.GetParamByParamId(columnIndex);
                if (paramBase == null)
                {
                    continue;
                }

                //修改呼び番业务种别的相关数据为对应的mapping表数据格式

                if (paramBase.Id == groupContactId)
                {
                    // Only the group contact parameter receives the dial rule type and the Group
                    // id type, and it gets them before its value is written.
                    paramBase.DialRuleType = ruleType;
                    paramBase.DialIdType = DialIdType.Group;
                }

                // Cell text is trimmed before it is written. A DBNull cell becomes an empty
                // string.
                paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
            }
            return result;
        }

        #endregion
    }
}
