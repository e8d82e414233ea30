/*
 * Turns an imported contact table into row items for a template table block. It also sets up each
 * row's contact id parameter for the row's dial id type. The base ApplyCheckRule calls the table
 * overload here when the rule's mode is Table. That overload reads the parameter ids it needs from
 * the rule's check and append collections, finds the target block and the template's dial rule
 * type, and adds one TableInfo to result.TableResult. Each row goes through the private
 * DataRowToRowItem and then SetContactId. IsCorrectData and DealRowData check contact ids for
 * duplicates against caller-supplied lists, one per dial id type.
 */
namespace WELRITO.DataCheck
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Config;

    using Data;
    using Data.BusinessData;
    using Data.DialService;

    using DataManager;

    using InterActionData;

    /// <summary>
    /// CT CM DT Duplicate Checking verification
    /// </summary>
    public class ConventionalContactCheckRule : CheckRuleBase
    {
        /// <summary>
        /// Gets Rule.
        /// </summary>
        public override int Rule
        {
            // Reads of this property always return ConventionalContact, whatever the inherited
            // setter was given.
            get { return (int)CheckRule.ConventionalContact; }
        }

        /// <summary>
        /// The apply check rule.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <param name="table">
        /// The table.
        /// </param>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // Any missing input, or a rule without check params, returns with nothing added to
            // result.TableResult.
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            // If the result marks the import's rule type as invalid, the whole table is skipped
            // and no TableInfo is added.
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockId = rule.BlockId;

            BlockData targetDataBlock = BlockDataFactory.Instance.FindBlockData(blockId: blockId, template: template);
            // The SelectType check param names the column that holds each row's dial id type. The
            // ContactCheckId append param names the contact id column. If a matching entry is
            // absent, the ParamId access throws, and the exception reaches the base
            // ApplyCheckRule's catch.
            int typeId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == (uint)CheckParamIndex.SelectType).ParamId;
            int contactIdId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == (uint)CheckParamIndex.ContactCheckId).ParamId;
            int dialIdTypeId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == (uint)CheckParamIndex.DialIdTypeCheckBox).ParamId;

            // The template parameter found by the dial-id-type check box param id has a Value that
            // is parsed below as the template-wide DialRuleType.
            ParamBase dialRuleType = template.FindParamBase(new List<int>() { dialIdTypeId })
                .FirstOrDefault();

            if (targetDataBlock == null || targetDataBlock.Table == null || targetDataBlock.Table.RowParams == null || dialRuleType == null)
            {
                return;
            }

            // This is the fallback rule type for every row when the import does not carry a
            // changed rule type.
            DialRuleType dialRuleTypeValue = dialRuleType.Value.AnalyzingDialRuleType();

            // Each new row is built from this template row, so a block without a data template
            // yields no rows.
            RowItemParam rowTemplate = targetDataBlock.Table.DataTemplate;
            if (rowTemplate == null)
            {
                return;
            }

            // 生成的Table信息
            TableInfo newTableInfo = new TableInfo(blockId, table.Name);
            // Rows are converted without validation here. A row is dropped only when
            // DataRowToRowItem returns null, which happens when the template row lacks the type
            // param.
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row != null)
                {
                    RowItemParam newRowData = null;
                    // When the import changed the rule type, ImportRuleType replaces the
                    // template's current value. That value then drives the UI type SetContactId
                    // picks for each contact id.
                    if (result.RuleTypeIsChanged)
                    {
                        newRowData = this.DataRowToRowItem(row, targetDataBlock, rowTemplate, contactIdId, typeId, result.ImportRuleType);
                    }
                    else
                    {
                        newRowData = this.DataRowToRowItem(row, targetDataBlock, rowTemplate, contactIdId, typeId, dialRuleTypeValue);
                    }

                    if (newRowData != null)
                    {
                        newTableInfo.Rows.Add(newRowData);
                    }
                }
            }

            // The TableInfo is added even when no rows survive, so an empty import still clears
            // the block when the result is applied.
            result.TableResult.Add(newTableInfo);
        }

        /// <summary>
        /// The is correct data.
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="dialIdTypePb">
        /// The dial id type pb.
        /// </param>
        /// <param name="contactIdPb">
        /// The contact id pb.
        /// </param>
        /// <param name="existPrivteCallRows">
        /// The exist privte call rows.
        /// </param>
        /// <param name="existGroupCallRows">
        /// The exist group call rows.
        /// </param>
        /// <param name="existNormalAllCallRows">
        /// The exist normal all call rows.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool IsCorrectData(DataRow row, ParamBase dialIdTypePb, ParamBase contactIdPb, List<string> existPrivteCallRows, List<string> existGroupCallRows, List<string> existNormalAllCallRows)
        {
            // The result starts as valid. Only the dial id type cases below, or the early null and
            // missing-column exits, set it to false.
            bool result = true;
            if (row == null || dialIdTypePb == null || contactIdPb == null)
            {
                return false;
            }

            // 根据ID 找到对应列
            int contactIdColumIndex = this.GetColoumIndex(row.Table, contactIdPb.Id);
            int dialIdTypeColumIndex = this.GetColoumIndex(row.Table, dialIdTypePb.Id);
            // GetColoumIndex returns -1 when no column header matches the param id. A row missing
            // either column counts as incorrect.
            if (contactIdColumIndex == -1 || dialIdTypeColumIndex == -1)
            {
                return false;
            }

            string contactIDValue = row[contactIdColumIndex].ToString().Trim();

            // Each dial id type is checked against its own list. For example, contact id 5 as
            // Private and 5 as Group do not clash, but two Private rows with 5 do.
            switch (dialIdTypePb.Value.AnalyzingDialIdType())
            {
                // 设备地址
                case DialIdType.Private:
                    this.DealRowData(contactIDValue, existPrivteCallRows, contactIdPb, row, contactIdColumIndex, ref result);
                    break;

                // 项目标识
                case DialIdType.Group:
                    this.DealRowData(contactIDValue, existGroupCallRows, contactIdPb, row, contactIdColumIndex, ref result);
                    break;

                // ALL 不能有两个
                case DialIdType.NormalAll:
                    // Only one NormalAll row is allowed. Once the list holds any value, every
                    // later NormalAll row is marked Exist, whatever its contact id.
                    if (existNormalAllCallRows != null && existNormalAllCallRows.Any())
                    {
                        result = false;
                        contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Exist };
                    }
                    else
                    {
                        // 数据有效
                        contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                        if (existNormalAllCallRows == null)
                        {
                            existNormalAllCallRows = new List<string>();
                        }

                        existNormalAllCallRows.Add(row[contactIdColumIndex].ToString().Trim());
                    }

                    break;

                // 项目类型与编号不符
                default:
                    // A type value that parses to none of the three handled dial id types is
                    // flagged UnknowError on the contact id param.
                    result = false;
                    contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.UnknowError };
                    break;
            }

            return result;
        }

        /// <summary>
        /// The deal row data.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="datas">
        /// The datas.
        /// </param>
        /// <param name="pb">
        /// The pb.
        /// </param>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="pbIndex">
        /// The pb index.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        private void DealRowData(string value, List<string> datas, ParamBase pb, DataRow row, int pbIndex, ref bool result)
        {
            // IsExist trims the value and returns false for a null or empty list. The first
            // occurrence of an id is therefore always accepted and recorded.
            if (this.IsExist(value, datas))
            {
                result = false;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Exist };
                return;
            }

            // On success, result is set to true explicitly, and the value is appended so later
            // rows with the same id are flagged.
            result = true;
            pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
            if (datas == null)
            {
                datas = new List<string>();
            }

            datas.Add(value);
        }

        /// <summary>
        /// The is valid data.
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="templateRow">
        /// The template row.
        /// </param>
        /// <param name="typeParam">
        /// The type param.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool IsValidData(DataRow row, RowItemParam templateRow, ParamBase typeParam)
        {
            // With no type param, the row counts as invalid and no per-column ValidationResult is
            // written.
            if (typeParam == null)
            {
                return false;
            }

            string importValue = string.Empty;
            bool result = this.IsValidType(row, typeParam, out importValue);
            // The type column is checked first. If it fails, the other columns are not validated
            // at all.
            if (!result)
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
                return false;
            }

            typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
            // Every remaining column is checked even after one fails, so each param gets its own
            // Succeed or ValueError result. Column headers must parse as int param ids, or
            // int.Parse throws.
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                if (paramId == typeParam.Id)
                {
                    continue;
                }

                ParamBase paramBase = templateRow.GetParamByParamId(paramId);
                bool isValid = paramBase.CheckUiValue(row[i].ToString().Trim());
                if (isValid)
                {
                    paramBase.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                }
                else
                {
                    result = false;
                    paramBase.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
                }
            }

            return result;
        }

        /// <summary>
        /// The is valid type.
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="typeParam">
        /// The type param.
        /// </param>
        /// <param name="importValue">
        /// The import value.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool IsValidType(DataRow row, ParamBase typeParam, out string importValue)
        {
            // importValue is empty on both early exits. It holds the trimmed cell only when the
            // type column was found.
            importValue = string.Empty;
            if (typeParam == null)
            {
                return false;
            }

            // The type column is found by matching its header text to the type param id.
            int typeColumIndex = this.GetColoumIndex(row.Table, typeParam.Id);
            if (typeColumIndex == -1)
            {
                return false;
            }

            importValue = row[typeColumIndex].ToString().Trim();
            return typeParam.CheckUiValue(importValue);
        }

        /// <summary>
        /// Values are assigned in two passes. The first sets only the type param, so its Value is
        /// known when the dial id type is read. The contact id is then configured before the second
        /// pass fills every column.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, int id, int type, DialRuleType ruleType)
        {
            RowItemParam rowItemParam = new RowItemParam(block.ID, templateRow);
            // A template row that lacks the type param gives null, and the caller drops the row.
            ParamBase imcomingCallTarget = rowItemParam.GetParamByParamId(type);
            if (imcomingCallTarget == null)
            {
                return null;
            }

            // 设置DataBase
            ParamBase contactIdPb = rowItemParam.GetParamByParamId(id);
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase paramBase = rowItemParam.GetParamByParamId(paramId);

                // Only the type column is written in this pass. Other columns wait until the
                // contact id's rule and UI type are set.
                if (paramBase != null && paramBase.Id == type)
                {
                    paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            // The dial id type comes from the type value just written, not from the template row's
            // default.
            DialIdType dialIdType = imcomingCallTarget.Value.AnalyzingDialIdType();
            this.SetContactId(contactIdPb, ruleType, dialIdType);

            // 设置数据
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                // Every column header must map to a param in the row. The type column is written a
                // second time here with the same trimmed value.
                rowItemParam.GetParamByParamId(paramId).SetUIValueWithoutLink(row[i].ToString().Trim());
            }

            return rowItemParam;
        }

        /// <summary>
        /// The set contact id.
        /// </summary>
        /// <param name="contactId">
        /// The contact id.
        /// </param>
        /// <param name="ruleType">
        /// The rule type.
        /// </param>
        /// <param name="dialIdType">
        /// The dial id type.
        /// </param>
        private void SetContactId(ParamBase contactId, DialRuleType ruleType, DialIdType dialIdType)
        {
            // 设置多页码属性
            contactId.DialRuleType = ruleType;
            // The rule type and dial id type are stored on the contact id param, and the UI type
            // chosen below follows from them.
            contactId.DialIdType = dialIdType;

            // 设置控件格式
            if (ruleType == DialRuleType.IcmIcm || ruleType == DialRuleType.IcmMf)
            {
                // IcmIcm and IcmMf rule types always use the hex page auto-complete control,
                // whatever the dial id type.
                contactId.SetUiType(ParamUiType.HexPageAutoComplete);
            }
            else
            {
                // For other rule types, NormalAll and None use a string-ranges control. Private
                // and Group, for example, fall to the hex string control.
                if (dialIdType == DialIdType.NormalAll || dialIdType == DialIdType.None)
                {
                    contactId.SetUiType(ParamUiType.UiStringRangesType);
                }
                else
                {
                    contactId.SetUiType(ParamUiType.UiHexStringType);
                }
            }
        }
    }
}
