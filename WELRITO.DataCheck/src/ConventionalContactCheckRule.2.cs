/*
 * Converts each row of an imported conventional contact table into a RowItemParam for one block,
 * and gathers the rows into a single TableInfo on the check result. ApplyCheckRule reads the
 * parameter ids from the rule and chooses the dial rule type: the imported type when
 * result.RuleTypeIsChanged is set, otherwise the type parsed from the template's dial rule
 * parameter. It then passes that type to DataRowToRowItem for each row. DataRowToRowItem writes
 * the dial-type column first, derives the contact's dial id type and UI type through SetContactId,
 * and then writes all columns. IsCorrectData, DealRowData, IsValidData and IsValidType set
 * ParamBase.ValidationResult for duplicate and per-column checks, and the duplicate checks keep
 * their state in lists that the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;
using System.Data;
using WELRITO.InterActionData;
using WELRITO.Data.DialService;


namespace WELRITO.DataCheck
{
    /// <summary>
    /// 传统数字无线专用电话本
    /// 1.需要在导入数据的行数中取出用户类型参数的值；
    /// 2.根据分析出来的拨号用户类型，对联系人和电话号码参数进行赋值操作；
    /// 3.其它参数的值也需要正常赋值.
    /// </summary>
    public class ConventionalContactCheckRule : CheckRuleBase
    {
        #region CheckRuleBase abstract members

        /// <summary>
        /// Identifier this check rule reports; TrunkingPrivateContactCheckRule reports 2002
        /// instead.
        /// </summary>
        public override int Rule
        {
            get
            {
                return 1002;
            }
        }

        /// <summary>
        /// Every early return leaves result.TableResult unchanged; only a run that passes every
        /// guard appends a TableInfo, and it appends exactly one even when no row converts.
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, WELRITO.InterActionData.TableInformation table, DataCheckRule rule, CheckResult result)
        {
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            //如果规则校验失败，直接退出
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockId = rule.BlockId;

            // The block is looked up in the template by the rule's block id; a null block ends the
            // method at the guard below, after the parameter ids have been read.
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            //联系人参数
            int contactId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            //呼叫方式参数
            int dialTypeId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            //拨号规则参数
            int dialRuleTypeParamId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // The dial rule type parameter comes from the template, not from a row, so one value
            // applies to every row unless the import supplied its own rule type.
            List<int> paramIds = new List<int> { dialRuleTypeParamId };
            ParamBase dialRuleTypeParam = template.FindParamBase(paramIds).FirstOrDefault();

            // A missing block, table, row parameter list or dial rule parameter ends the run with
            // nothing added to the result.
            if (block == null || block.Table == null || block.Table.RowParams == null || dialRuleTypeParam == null)
            {
                return;
            }

            // Fallback rule type for every row, used only when result.RuleTypeIsChanged is false.
            DialRuleType ruleType = ConventionalDialExtend.AnalyzingDialRuleType(dialRuleTypeParam.Value);

            // DataTemplate is the row that each new RowItemParam is built from.
            RowItemParam row = block.Table.DataTemplate;

            if (row == null)
            {
                return;
            }

            // Tagged with the rule's block id and named after the imported table.
            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (DataRow tableRow in table.TableData.Rows)
            {
                // Null rows are skipped, so the output can hold fewer rows than the import.
                if (tableRow == null)
                {
                    continue;
                }

                RowItemParam rowItem = null;

                // 规则类型正确，直接进行转化
                if (result.RuleTypeIsChanged)
                {
                    // When the import changed the rule type, result.ImportRuleType drives the
                    // contact's UI type; otherwise the template value parsed above does.
                    rowItem = DataRowToRowItem(tableRow, block, row, contactId, dialTypeId, result.ImportRuleType);
                }
                else
                {
                    // 规则类型错误，使用规则配置的规则类型进行转化
                    rowItem = DataRowToRowItem(tableRow, block, row, contactId, dialTypeId, ruleType);
                }

                // DataRowToRowItem returns null when the new row lacks the dial-type parameter,
                // and such rows are dropped.
                if (rowItem != null)
                {
                    tableInfo.Rows.Add(rowItem);
                }
            }

            // Added once per run, after all rows, so consumers see either the whole converted
            // table or nothing.
            result.TableResult.Add(tableInfo);
        }

        /// <summary>
        /// 当获取的联系人的类型的ParamBase值增加了该参数之后进行判断操作
        /// </summary>
        /// <param name="row">行数据</param>
        /// <param name="pb">检查的参数</param>
        private bool IsCorrectData(DataRow row, ParamBase dialIdTypePb, ParamBase contactIdPb, List<string> existPrivteCallRows, List<string> existGroupCallRows, List<string> existNormalAllCallRows)
        {
            bool result = true;

            // Null inputs give false without touching any ValidationResult.
            if (row == null || dialIdTypePb == null || contactIdPb == null)
            {
                return false;
            }

            // Columns are found with the inherited GetColoumIndex keyed by parameter id, where -1
            // means absent; both columns must be present even though only the contact column's
            // cell is read.
            int contactIdPbIndex = GetColoumIndex(row.Table, contactIdPb.Id);
            int dialTypeIdIndex = GetColoumIndex(row.Table, dialIdTypePb.Id);

            if (contactIdPbIndex == -1 || dialTypeIdIndex == -1)
            {
                return false;
            }

            string value = row[contactIdPbIndex].ToString().Trim();
            // The dial id type comes from the parameter's current Value, not from this row's cell.
            string dialIdTypeValue = dialIdTypePb.Value;

            DialIdType dialIdType = ConventionalDialExtend.AnalyzingDialIdType(dialIdTypeValue);
            // Private and group ids are checked against separate lists, so the same value may
            // appear once as private and once as group without being a repeat.
            switch (dialIdType)
            {
                case DialIdType.Private:
                    DealRowData(value, existPrivteCallRows, contactIdPb, row, contactIdPbIndex, ref result);
                    break;
                case DialIdType.Group:
                    DealRowData(value, existGroupCallRows, contactIdPb, row, contactIdPbIndex, ref result);
                    break;
                case DialIdType.AllCall:
                    // Only one all-call row is accepted: once existNormalAllCallRows holds any
                    // entry, later all-call rows are marked ImportedDataExistRepeated whatever
                    // their value. E.g. rows A then B, both all call: A is marked correct and
                    // recorded, B is marked repeated and gives false.
                    if (existNormalAllCallRows != null && existNormalAllCallRows.Any())
                    {
                        result = false;
                        contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataExistRepeated };
                    }
                    else
                    {
                        contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };

                        if (existNormalAllCallRows == null)
                        {
                            existNormalAllCallRows = new List<string>();
                        }

                        existNormalAllCallRows.Add(row[contactIdPbIndex].ToString().Trim());
                    }

                    break;
                // Any other dial id type, Undef included, is marked ImportedDataOutOfRange.
                default:
                    result = false;
                    contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataOutOfRange };
                    break;
            }

            return result;
        }

        /// <summary>
        /// 处理行数据的合法性
        /// </summary>
        /// <param name="value">数据值</param>
        /// <param name="datas">记录数据</param>
        /// <param name="pb">参数</param>
        /// <param name="row">行数据</param>
        /// <param name="pbIndex">参数下标</param>
        /// <param name="result">检查结果</param>
        private void DealRowData(string value, List<string> datas, ParamBase pb, DataRow row, int pbIndex, ref bool result)
        {
            // IsExist is inherited from CheckRuleBase; a value already in datas is a repeat, and a
            // new value is recorded so that a later row with the same value is caught.
            bool resultExist = IsExist(value, datas);
            if (resultExist)
            {
                result = false;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataExistRepeated };
            }
            else
            {
                // result is set to true here whatever the caller passed in, so a non-duplicate
                // always reports true.
                result = true;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };

                if (datas == null)
                {
                    datas = new List<string>();
                }

                datas.Add(value);
            }
        }

        /// <summary>
        /// 判断数据列的合法性，同时
        /// 首先判断列对应的用户类型的名称是否正确，因为有三个集群参数对应于三个用户类型。
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="templateRow">模板行</param>
        /// <param name="typeParam">当前表参数</param>
        /// <returns></returns>
        private bool IsValidData(DataRow row, RowItemParam templateRow, ParamBase typeParam)
        {
            // A null type parameter gives false without marking anything.
            if (typeParam == null)
            {
                return false;
            }

            string importValue = string.Empty;

            // 判断是否是正确的类型
            bool result = IsValidType(row, typeParam, out importValue);
            // An invalid type value stops the method here, so no other column gets a
            // ValidationResult for this row.
            if (!result)
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataTypeIncorrect };
                return false;
            }
            else
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };
            }

            // 判断列数据的正确性
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                // Column headers are parameter ids held as text; int.Parse throws FormatException
                // on a header that is not an integer.
                int id = int.Parse(row.Table.Columns[i].ToString());
                // The type column was already checked above and is skipped here.
                if (id != typeParam.Id)
                {
                    ParamBase pb = templateRow.GetParamByParamId(id);
                    // 判断参数的值
                    bool isCorrect = pb.CheckUiValue(row[i].ToString().Trim());
                    // A failed column clears result but the loop goes on, so every column is
                    // marked correct or incorrect in one pass.
                    if (!isCorrect)
                    {
                        result = isCorrect;
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataTypeIncorrect };
                    }
                    else
                    {
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ImportedDataCorrect };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the type column by parameter id, trims its cell into importValue and returns
        /// typeParam.CheckUiValue of it; a null parameter or a missing column gives false with
        /// importValue empty.
        /// </summary>
        private bool IsValidType(DataRow row, ParamBase typeParam, out string importValue)
        {
            bool result = true;

            if (typeParam == null)
            {
                importValue = string.Empty;
                return false;
            }

            int typeParamIndex = GetColoumIndex(row.Table, typeParam.Id);
            if (typeParamIndex == -1)
            {
                importValue = string.Empty;
                return false;
            }

            importValue = row[typeParamIndex].ToString().Trim();
            result = typeParam.CheckUiValue(importValue);

            return result;
        }

        /// <summary>
        /// Fills a copy of the template row in two passes: first only the dial-type column, whose
        /// value decides the contact parameter's dial settings, then every column whose header id
        /// matches a parameter in the row.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, int id, int type, DialRuleType ruleType)
        {
            //构造一个新值，用于记录导入之后的参数值
            RowItemParam newRowItem = new RowItemParam(block.ID, templateRow);

            // 正确的设置数据类型和联系人的类型以及电话号码
            // 1.首先获取行数据中对应的数据选项的值；
            // 2.然后设置对应的用户类型值；
            // 3.再设置其它参数的值，其中联系人和电话号码需要特殊处理.

            ParamBase dialRuleTypePb = newRowItem.GetParamByParamId(type);
            // Without the dial-type parameter the row cannot be typed, so null is returned and
            // ApplyCheckRule skips it.
            if (dialRuleTypePb == null)
            {
                return null;
            }

            ParamBase contactIdPb = newRowItem.GetParamByParamId(id);

            // Pass one writes only the dial-type column; columns with no matching parameter are
            // ignored.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int pbId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase currParam = newRowItem.GetParamByParamId(pbId);

                if (currParam != null && currParam.Id == type)
                {
                    currParam.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            // Read back after pass one; if no column matched, this is whatever value the new row
            // already held.
            DialIdType analyzeIdType = ConventionalDialExtend.AnalyzingDialIdType(dialRuleTypePb.Value);

            // Runs before pass two, so the contact parameter already carries its dial rule type,
            // dial id type and UI type when its cell is written.
            SetContactId(contactIdPb, ruleType, analyzeIdType);

            // Pass two writes every matching column, including the dial-type column a second time
            // with the same cell.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int pbId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase currParam = newRowItem.GetParamByParamId(pbId);
                if (currParam != null)
                {
                    currParam.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            return newRowItem;
        }

        /// <summary>
        /// 设置联系人的类型的值
        /// </summary>
        /// <param name="contactId">联系人类型参数</param>
        /// <param name="ruleType">拨号类型</param>
        /// <param name="dialIdType">id类型</param>
        private void SetContactId(ParamBase contactId, DialRuleType ruleType, DialIdType dialIdType)
        {
            // Both types are stored on the parameter before the UI type is chosen.
            contactId.DialRuleType = ruleType;
            contactId.DialIdType = dialIdType;

            // 对于使用2的格式的类型进行设置
            if (ruleType == DialRuleType.Format2 || ruleType == DialRuleType.Format2Long)
            {
                // The rule type is tested first, so Format2 and Format2Long give Id2 whatever the
                // id type; e.g. Format2 with AllCall still gives Id2.
                contactId.SetUiType(ParamUiType.Id2);
            }
            else if (dialIdType == DialIdType.AllCall || dialIdType == DialIdType.Undef)
            {
                // Outside the two Format2 rule types, all-call and undefined ids share the AllCall
                // UI type.
                contactId.SetUiType(ParamUiType.AllCall);
            }
            else
            {
                // Every other id type, such as Private or Group, gets the plain Id UI type.
                contactId.SetUiType(ParamUiType.Id);
            }
        }
        #endregion
    }
}
