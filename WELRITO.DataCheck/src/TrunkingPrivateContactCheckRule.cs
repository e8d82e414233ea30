/*
 * Turns each row of an imported table into a row of a block's table for trunking private contacts,
 * and collects those rows into one TableInfo that is appended to CheckResult.TableResult.
 * ApplyCheckRule reads parameter ids from the rule's check and append collections, finds the block
 * and its data template, and takes a dial rule type from a template parameter's value, unless the
 * result carries an imported rule type. DataRowToRowItem fills each new row in two passes. The
 * first pass writes the dial type value, which decides the dial id types of the contact id and
 * phone number parameters. The second pass writes every column, converting values through the dial
 * rule where one exists. The validation helpers record their outcome in each parameter's
 * ValidationResult.
 */
namespace WELRITO.DataCheck
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.Data.Helpers;
    using WELRITO.Data.Language;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;

    /// <summary>
    /// TrunkingPrivateContactCheckRule
    /// </summary>
    public class TrunkingPrivateContactCheckRule : CheckRuleBase
    {
        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <value>The rule.</value>
        public override int Rule
        {
            get
            {
                return (int)CheckRule.TrunkingPrivateContact;
            }
        }

        /// <summary>
        /// Applies the check rule.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="table">The table.</param>
        /// <param name="rule">The rule.</param>
        /// <param name="result">The result.</param>
        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // Any missing input ends the check quietly, so nothing is added to result.TableResult.
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            // When an earlier step has marked the rule type invalid, this rule adds no table to
            // the result.
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockId = rule.BlockId;
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // The rule must hold check entries with Index 0 (contact id) and 1 (phone number), and
            // append entries with Index 0 and 1. If an index is absent, FirstOrDefault returns
            // null and reading ParamId throws.
            int contactIdPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Append index 1 names the dial type column inside each row. Append index 0, read
            // below, names the template parameter whose value sets the dial rule type.
            int dialTypePbId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int phoneNumPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int dialTypePbParamid = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            ParamBase dialTypePb = template.FindParamBase(new List<int>() { dialTypePbParamid }).FirstOrDefault();

            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null || dialTypePb == null)
            {
                return;
            }

            RowItemParam templateRow = blockData.Table.DataTemplate;
            // One rule type is derived here and used for every row, unless
            // result.RuleTypeIsChanged selects result.ImportRuleType instead.
            DialRuleType dataDialRuleType = TrunkingDialExtend.AnalyzingDialRuleType(dialTypePb.Value);

            if (templateRow == null)
            {
                return;
            }

            // Exactly one TableInfo is added per call, named after the imported table, even when
            // it ends up with no rows.
            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                RowItemParam item = null;

                if (result.RuleTypeIsChanged)
                {
                    item = DataRowToRowItem(row, blockData, templateRow, dialTypePbId, result.ImportRuleType, contactIdPbId, phoneNumPbId);
                }
                else
                {
                    item = DataRowToRowItem(row, blockData, templateRow, dialTypePbId, dataDialRuleType, contactIdPbId, phoneNumPbId);
                }

                // DataRowToRowItem returns null when the new row lacks the dial type parameter, so
                // such rows are left out.
                if (item != null)
                {
                    tableInfo.Rows.Add(item);
                }
            }

            result.TableResult.Add(tableInfo);
        }

        /// <summary>
        /// Gets the index of the coloum.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="pb">The pb.</param>
        private int GetColoumIndex(DataTable table, ParamBase pb)
        {
            int coloumn = -1;
            // A column is matched by its trimmed caption against the parameter's Chinese or
            // English alias, depending on the current language. The first match wins and -1 means
            // none. Example: with captions "Name" and " ID " and alias "ID", the result is 1.
            var paramNameDataSource = LanguageSetting.CurrentLanguage == Language.Chinese ? pb.AliasCn : pb.AliasEn;
            for (int index = 0; index < table.Columns.Count; index++)
            {
                if (table.Columns[index].ToString().Trim() == paramNameDataSource)
                {
                    coloumn = index;
                    break;
                }
            }

            return coloumn;
        }

        /// <summary>
        /// Sets the pb UI value.
        /// </summary>
        /// <param name="pb">The pb.</param>
        /// <param name="uiValue">The UI value.</param>
        private void SetPbUiValue(ParamBase pb, string uiValue)
        {
            // Without a dial handler for the parameter's rule type, the text is stored as it is.
            // Otherwise CalcAirId converts it into an air value using the dial id type, the trunk
            // flag for this id and the customized phone flag, and that value is stored through
            // SetRamValue.
            DialBase dialBase = DialBaseHelper.GetDialBase(pb.DialRuleType);
            if (dialBase == null)
            {
                pb.SetUIValueWithoutLink(uiValue);
                return;
            }

            string airValue = string.Empty;
            dialBase.CalcAirId(uiValue, pb.DialIdType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(pb.Id), ref airValue, pb.IsCustomizedPhoneDial);
            pb.SetRamValue(airValue, false);
        }

        /// <summary>
        /// Determines whether [is correct data] [the specified row].
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="dialIdTypePb">The dial id type pb.</param>
        /// <param name="contactIdPb">The contact id pb.</param>
        /// <param name="existPrivteCallRows">The exist privte call rows.</param>
        /// <returns>
        /// 	<c>true</c> if [is correct data] [the specified row]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCorrectData(DataRow row, ParamBase dialIdTypePb, ParamBase contactIdPb, List<string> existPrivteCallRows)
        {
            bool result = true;
            if (row == null || dialIdTypePb == null || contactIdPb == null)
            {
                return false;
            }

            // Both the contact id and dial id type columns must be found by alias, or the row is
            // rejected.
            int contactIdIndex = GetColoumIndex(row.Table, contactIdPb);
            int dialIdTypeIndex = GetColoumIndex(row.Table, dialIdTypePb);
            if (contactIdIndex == -1 || dialIdTypeIndex == -1)
            {
                return false;
            }
            var contactIdData = row[contactIdIndex].ToString().Trim();

            // The dial id type is read from dialIdTypePb's current Value, not from this row's
            // cell.
            DialIdType dialType = TrunkingDialExtend.AnalyzingDialIdType(dialIdTypePb.Value);

            // Only Private, PSTN and PABX contacts go through the duplicate check. Any other dial
            // id type marks the contact id as a value error.
            if (dialType == DialIdType.Private || dialType == DialIdType.PSTN || dialType == DialIdType.PABX)
            {
                DealRowData(contactIdData, existPrivteCallRows, contactIdPb, row, contactIdIndex, out result);
            }
            else
            {
                result = false;
                contactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
            }

            return result;
        }

        /// <summary>
        /// Deals the row data.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="datas">The existing datas.</param>
        /// <param name="pb">The pb.</param>
        /// <param name="row">The row.</param>
        /// <param name="pbIndex">Index of the pb.</param>
        /// <param name="result">if set to <c>true</c> [result].</param>
        private void DealRowData(string value, List<string> datas, ParamBase pb, DataRow row, int pbIndex, out bool result)
        {
            // IsExist compares the value with those already seen. A first occurrence is marked
            // Succeed and added to the list, so a repeat in a later row is marked Exist. Example:
            // the values "100", "200", "100" give Succeed, Succeed, Exist.
            if (IsExist(value, datas))
            {
                result = false;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Exist };
            }
            else
            {
                result = true;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };

                if (datas == null)
                {
                    datas = new List<string>();
                }

                datas.Add(value);
            }
        }

        /// <summary>
        /// Determines whether [is valid data] [the specified row].
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="templateRow">The template row.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid data] [the specified row]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidData(DataRow row, RowItemParam templateRow, ParamBase typeParam)
        {
            // The dial type is validated first. If it fails, the method returns at once and the
            // other columns keep their previous ValidationResult.
            if (typeParam == null)
            {
                return false;
            }

            string importValue = string.Empty;
            bool dialTypeIsValid = IsValidType(row, typeParam, out importValue);

            if (!dialTypeIsValid)
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
                return false;
            }
            else
            {
                typeParam.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
            }

            for (int coloumn = 0; coloumn < row.Table.Columns.Count; coloumn++)
            {
                // Column captions of the imported data are expected to be numeric parameter ids;
                // int.Parse throws FormatException on any other caption.
                int paramId = int.Parse(row.Table.Columns[coloumn].ToString());
                // The dial type column is skipped because it was already checked above.
                if (paramId == typeParam.Id)
                {
                    continue;
                }

                var pb = templateRow.GetParamByParamId(paramId);

                // The loop carries on after a failure, so every parameter gets its own
                // ValidationResult, and the method returns false if any column failed.
                if (!pb.CheckUiValue(row[coloumn].ToString().Trim()))
                {
                    dialTypeIsValid = false;
                    pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
                }
                else
                {
                    pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                }
            }

            return dialTypeIsValid;
        }

        /// <summary>
        /// Datas the row to row item.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="block">The block.</param>
        /// <param name="templateRow">The template row.</param>
        /// <param name="dialTypeId">The dial type id.</param>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="contactId">The contact id.</param>
        /// <param name="phoneNumId">The phone num id.</param>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, int dialTypeId, DialRuleType ruleType, int contactId, int phoneNumId)
        {
            // Each imported row gets a fresh RowItemParam built from the block's template row.
            RowItemParam rowItemParam = new RowItemParam(block.ID, templateRow);
            // The first pass writes only the dial type column, so its Value is known before the
            // contact id and phone number are converted.
            for (int coloumn = 0; coloumn < row.Table.Columns.Count; coloumn++)
            {
                int paramId = int.Parse(row.Table.Columns[coloumn].ToString());
                ParamBase pb = rowItemParam.GetParamByParamId(paramId);

                if (pb != null && pb.Id == dialTypeId)
                {
                    pb.SetUIValueWithoutLink(row[coloumn].ToString().Trim());
                }
            }

            // A missing dial type parameter means the dial id types cannot be set, so the row is
            // dropped by returning null.
            ParamBase dialTypePb = rowItemParam.GetParamByParamId(dialTypeId);
            if (dialTypePb == null)
            {
                return null;
            }

            ParamBase contactIdPb = rowItemParam.GetParamByParamId(contactId);
            ParamBase phoneNumPb = rowItemParam.GetParamByParamId(phoneNumId);
            // Both the contact id and the phone number take the chosen rule type and the dial id
            // types derived from the imported dial type. Both parameters must exist in the row.
            DialIdType dialIdType = TrunkingDialExtend.AnalyzingDialIdType(dialTypePb.Value);
            contactIdPb.DialRuleType = ruleType;
            phoneNumPb.DialRuleType = ruleType;
            SetPbDialIdType(contactIdPb, phoneNumPb, dialIdType);

            // The second pass writes every column, the dial type included, through SetPbUiValue,
            // so that values use the dial types set just above.
            for (int coloumn = 0; coloumn < row.Table.Columns.Count; coloumn++)
            {
                int paramId = int.Parse(row.Table.Columns[coloumn].ToString());
                ParamBase pb = rowItemParam.GetParamByParamId(paramId);
                if (pb != null)
                {
                    SetPbUiValue(pb, row[coloumn].ToString().Trim());
                }
            }

            return rowItemParam;
        }

        /// <summary>
        /// Sets the pb dial id type.
        /// </summary>
        /// <param name="idPb">The id pb.</param>
        /// <param name="phoneNumPb">The phone num pb.</param>
        /// <param name="dialIdType">Type of the dial id.</param>
        private void SetPbDialIdType(ParamBase idPb, ParamBase phoneNumPb, DialIdType dialIdType)
        {
            // The contact id keeps IdPhone0Phone1 or IdPhone1 and becomes Private for every other
            // type. The phone number becomes PABX only for PABX, and PSTN otherwise. Example: PABX
            // gives Private and PABX, while IdPhone gives Private and PSTN.
            switch (dialIdType)
            {
                case DialIdType.PABX:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.PABX;
                    break;
                case DialIdType.PSTN:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
                case DialIdType.Private:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
                case DialIdType.IdPhone0Phone1:
                    idPb.DialIdType = DialIdType.IdPhone0Phone1;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
                case DialIdType.IdPhone1:
                    idPb.DialIdType = DialIdType.IdPhone1;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
                case DialIdType.IdPhone:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
                default:
                    idPb.DialIdType = DialIdType.Private;
                    phoneNumPb.DialIdType = DialIdType.PSTN;
                    break;
            }
        }

        /// <summary>
        /// Determines whether [is valid type] [the specified row].
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="typeParam">The type param.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid type] [the specified row]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidType(DataRow row, ParamBase typeParam, out string importValue)
        {
            // Returns the trimmed cell of the type column and whether typeParam accepts it. When
            // the parameter is null or its column is not found, the output is empty and the result
            // is false.
            if (typeParam == null)
            {
                importValue = string.Empty;
                return false;
            }

            int dialTypeIndex = GetColoumIndex(row.Table, typeParam.Id);
            if (dialTypeIndex == -1)
            {
                importValue = string.Empty;
                return false;
            }

            importValue = row[dialTypeIndex].ToString().Trim();

            return typeParam.CheckUiValue(importValue);
        }
    }
}
