/*
 * Checks a two-dimensional table under rule 2004. For each sub-table it fills attached parameters
 * through SetAttachParams, then rebuilds every row as a row item from the block's main template.
 * Each row goes through two passes. The first pass writes only the type column; the parsed type
 * then sets the id types of the call-id and phone-number parameters via SetPbDialIdType. The
 * second pass writes all columns. When the parsed type is Extended, the call-id parameter first
 * gets a value range from the dial rule's call list. IsSuccess is set to true at entry, and
 * nothing here sets it to false.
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
    public class TrunkingSubGroupCheckRule : CheckRuleBase
    {
        #region Override Methods

        public override int Rule
        {
            get { return 2004; }
        }

        /// <summary> 
        /// 加局呼番1画面
        /// 核查数据表2D表1-加局呼番种别 
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {
            // IsSuccess is set to true before the guards, so an early return still reports
            // success.
            result.IsSuccess = true;
            if (template == null || table2D == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            if (!result.IsValidRuleType)
            {
                return;
            }

            var blockId = rule.BlockId;
            var datablock = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // The template parameter that append parameter Index 6 points to holds the dial rule
            // type used when the import has not changed it.
            var appendParams = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 6);
            var paramTemp = template.FindParamBase(new List<int> { appendParams.ParamId }).FirstOrDefault();

            if (datablock == null || datablock.Table2D == null || datablock.Table2D.TableParams == null || paramTemp == null)
            {
                return;
            }

            // Check parameters with Index 0, 1 and 2 are passed to DataRowToRowItem, in that
            // order, as its id, type and phoneNum arguments. So Index 1 is the column that decides
            // the id type.
            var paramcall1Id = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var paramcall2Id = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var paramtype = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            //呼番业务种别
            var dialType = paramTemp.Value.AnalyzingDialRuleType();

            var templateRow = datablock.Table2D.DataTemplate;    //1-主表记录模板
            if (templateRow == null)
            {
                return;
            }

            //2-附加表记录模板
            var attachTemplateRow = datablock.Table2D.AttachDataTemplate;

            var tableInfo2D = new Table2DInfo(datablock.ID, table2D.Name);
            // Each non-null sub-table yields one TableInfo. A sub-table with null TableData still
            // has its attached parameters filled, but it is not added to the result.
            foreach (TableInformation table in table2D.TablesData)
            {
                if (table != null)
                {
                    //2-附加表
                    var table1 = new TableInfo(datablock.ID, table.Name);
                    SetAttachParams(attachTemplateRow, table, table1, true);
                    //1-主表
                    if (table.TableData != null)
                    {
                        foreach (DataRow row in table.TableData.Rows)
                        {
                            if (row == null)
                            {
                                continue;
                            }

                            RowItemParam tempRowItem = null;
                            if (result.RuleTypeIsChanged)
                            {
                                tempRowItem = DataRowToRowItem(row, datablock, templateRow, paramcall1Id, paramcall2Id, paramtype, result.ImportRuleType, template);
                            }
                            else
                            {
                                tempRowItem = DataRowToRowItem(row, datablock, templateRow, paramcall1Id, paramcall2Id, paramtype, dialType, template);
                            }

                            if (tempRowItem != null)
                            {
                                table1.Rows.Add(tempRowItem);
                            }
                        }
                        tableInfo2D.Tables.Add(table1);
                    }
                }
            }
            result.Table2DResult.Add(tableInfo2D);
        }

        #endregion

        #region Exclusive Methods

        /// <summary>
        /// Works in two passes so that the type column's value is known before any other value is
        /// written. The id and phone-number parameters need their id types set first.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, int id, int type, int phoneNum, DialRuleType ruleType, TemplateBase template)
        {
            var result = new RowItemParam(block.ID, templateRow);
            //遍历通話Type参数值
            var paramtype = result.GetParamByParamId(type);
            // A template without the type parameter yields null, and the caller drops that row.
            if (paramtype == null)
            {
                return null;
            }

            var paramCallId = result.GetParamByParamId(id);
            var paramPhoneNum = result.GetParamByParamId(phoneNum);

            // Both dial parameters get the current rule type before their id types are derived.
            paramCallId.DialRuleType = ruleType;
            paramPhoneNum.DialRuleType = ruleType;

            // First pass: only the type column is written here.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                var columnIndex = int.Parse(row.Table.Columns[i].ToString());
                var paramBase = result.GetParamByParamId(columnIndex);
                if (paramBase != null && paramBase.Id == type)
                {
                    paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            // For example, if the type value parses to Group, SetPbDialIdType gives the call id
            // Group and the phone number NormalNotSelectState.
            var idType = paramtype.Value.AnalyzingDialIdType();

            SetPbDialIdType(paramCallId, paramPhoneNum, idType);

            //遍历其他参数值
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                var columnIndex = int.Parse(row.Table.Columns[i].ToString());
                var paramBase = result.GetParamByParamId(columnIndex);
                if (paramBase == null)
                {
                    continue;
                }

                // For the Extended type, the call-id value is written only after its range is
                // replaced. Every other column, including call id for the other types, is written
                // directly.
                if (idType == DialIdType.Extended && paramBase.Id == id)
                {
                    SetNormalAllData(paramBase, ruleType, template, row[i].ToString().Trim());
                }
                else
                {
                    paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            return result;
        }

        /// <summary>
        /// The phone number keeps NormalSelectState only when the parsed type is NormalSelectState;
        /// in every other case it becomes NormalNotSelectState. The call id gets Normal for the
        /// three normal states and keeps Group or FindPhone. For Extended or any other type it gets
        /// DialIdtypeNotprocess. Extended also resets the call id's rule type to Unknown.
        /// </summary>
        private void SetPbDialIdType(ParamBase idPb, ParamBase phoneNumPb, DialIdType dialIdType)
        {
            switch (dialIdType)
            {
                case DialIdType.NormalSelectState://保留状态保留
                    idPb.DialIdType = DialIdType.Normal;
                    phoneNumPb.DialIdType = DialIdType.NormalSelectState;
                    break;

                case DialIdType.NormalNotSelectState://普通不可选择状态
                    idPb.DialIdType = DialIdType.Normal;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;
                case DialIdType.Normal://普通可选择状态
                    idPb.DialIdType = DialIdType.Normal;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;

                case DialIdType.Group://群呼
                    idPb.DialIdType = DialIdType.Group;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;

                case DialIdType.FindPhone://探索
                    idPb.DialIdType = DialIdType.FindPhone;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;

                case DialIdType.Extended://扩展
                    idPb.DialIdType = DialIdType.DialIdtypeNotprocess;
                    idPb.DialRuleType = DialRuleType.Unknown;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;

                default:
                    idPb.DialIdType = DialIdType.DialIdtypeNotprocess;
                    phoneNumPb.DialIdType = DialIdType.NormalNotSelectState;
                    break;
            }
        }

        /// <summary>
        /// Looks up all dial rule calls for the rule type, keyed by its numeric value as a string
        /// (for example, enum value 3 becomes "3"). It sets them as the call id's range and only
        /// then writes the value, so the value is applied against the new range. The ruleType
        /// argument is used, not the Unknown type that SetPbDialIdType left on the parameter.
        /// </summary>
        private void SetNormalAllData(ParamBase idPb, DialRuleType ruleType, TemplateBase template, string uiValue)
        {
            var otherValue = TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template);
            idPb.SetRange(otherValue, true);
            idPb.SetUIValueWithoutLink(uiValue);
        }

        #endregion
    }
}
