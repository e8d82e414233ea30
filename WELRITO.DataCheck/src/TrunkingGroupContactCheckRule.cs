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
    using WELRITO.Data.Language;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;

    /// <summary>
    /// TrunkingGroupContactCheckRule
    /// </summary>
    internal class TrunkingGroupContactCheckRule : CheckRuleBase
    {
        /// <summary>
        /// Gets the rule.
        /// </summary>
        /// <value>The rule.</value>
        public override int Rule
        {
            get
            {
                return (int)CheckRule.TrunkingGroupContact;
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
            // Missing inputs make this rule add nothing to the result instead of failing the whole
            // check.
            if (template == null || table == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            // Once the rule type has been marked invalid, no table is produced for this block.
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockId = rule.BlockId;
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // Index 0 of the check params is the contact id. Index 0 of the append params is the
            // dial rule type param. The rule config must hold both entries, because a missing one
            // makes .ParamId throw.
            int contactIdPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int dialTypePbId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // The dial rule type comes from the template's current value, not from the imported
            // rows.
            ParamBase dialTypePb = template.FindParamBase(new List<int>() { dialTypePbId }).FirstOrDefault();

            if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null || dialTypePb == null)
            {
                return;
            }

            RowItemParam templateRow = blockData.Table.DataTemplate;
            // This is worked out before the template row check. It is used only when the import
            // did not change the rule type.
            DialRuleType dataDialRuleType = TrunkingDialExtend.AnalyzingDialRuleType(dialTypePb.Value);

            if (templateRow == null)
            {
                return;
            }

            // One TableInfo is added per call even when no row converts, so an empty import still
            // leaves an entry for the block.
            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                RowItemParam item = null;

                // When the import changed the rule type, contact ids are encoded with the imported
                // type instead of the template's.
                if (result.RuleTypeIsChanged)
                {
                    item = DataRowToRowItem(row, blockData, templateRow, result.ImportRuleType, contactIdPbId);
                }
                else
                {
                    item = DataRowToRowItem(row, blockData, templateRow, dataDialRuleType, contactIdPbId);
                }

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
            // Finds the first column whose trimmed header equals the param alias in the current UI
            // language. Returns -1 when none matches.
            int coloumn = -1;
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
        /// Determines whether [is correct data] [the specified row].
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="contactIdPb">The contact id pb.</param>
        /// <param name="existGroupCallRows">The exist group call rows.</param>
        /// <returns>
        /// 	<c>true</c> if [is correct data] [the specified row]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCorrectData(DataRow row, ParamBase contactIdPb, List<string> existGroupCallRows)
        {
            bool result = true;
            if (row == null || contactIdPb == null)
            {
                return false;
            }

            // A missing contact id column counts as incorrect data, not as a pass.
            int contactIdIndex = GetColoumIndex(row.Table, contactIdPb);
            if (contactIdIndex == -1)
            {
                return false;
            }

            var contactIdData = row[contactIdIndex].ToString().Trim();
            // The trimmed contact id is checked against ids already seen, so the same id twice in
            // one import is flagged.
            DealRowData(contactIdData, existGroupCallRows, contactIdPb, row, contactIdIndex, out result);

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
            // A value already present marks the param as repeating within the template. Otherwise
            // the value is recorded so that a later identical value is flagged.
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
        private bool IsValidData(DataRow row, RowItemParam templateRow)
        {
            bool dataIsValid = true;
            for (int coloumn = 0; coloumn < row.Table.Columns.Count; coloumn++)
            {
                // Headers here must be numeric param ids, unlike GetColoumIndex, which matches
                // alias names. A non-numeric header makes int.Parse throw.
                int paramId = int.Parse(row.Table.Columns[coloumn].ToString());
                ParamBase pb = templateRow.GetParamByParamId(paramId);

                // Columns with no matching param in the template row are ignored.
                if (pb == null)
                {
                    continue;
                }

                // Every column is checked and each param keeps its own result, so all bad columns
                // are reported, not just the first.
                if (!pb.CheckUiValue(row[coloumn].ToString().Trim()))
                {
                    dataIsValid = false;
                    pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.ValueError };
                }
                else
                {
                    pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                }
            }

            return dataIsValid;
        }

        /// <summary>
        /// Datas the row to row item.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="block">The block.</param>
        /// <param name="templateRow">The template row.</param>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, DialRuleType ruleType, int contactId)
        {
            // Each imported row gets its own RowItemParam for block.ID, built from the template
            // row.
            RowItemParam rowItemParam = new RowItemParam(block.ID, templateRow);
            for (int coloumn = 0; coloumn < row.Table.Columns.Count; coloumn++)
            {
                int paramId = int.Parse(row.Table.Columns[coloumn].ToString());
                ParamBase pb = rowItemParam.GetParamByParamId(paramId);

                if (pb == null)
                {
                    continue;
                }

                // Only the contact id param gets the dial rule and the IdPhone1 id type. These
                // must be set before SetPbUiValue, because that method picks the encoder from
                // them.
                if (pb.Id == contactId)
                {
                    pb.DialRuleType = ruleType;
                    pb.DialIdType = DialIdType.IdPhone1;
                }

                SetPbUiValue(pb, row[coloumn].ToString().Trim());
            }

            return rowItemParam;
        }

        /// <summary>
        /// Sets the pb UI value.
        /// </summary>
        /// <param name="pb">The pb.</param>
        /// <param name="uiValue">The UI value.</param>
        private void SetPbUiValue(ParamBase pb, string uiValue)
        {
            // When no dial encoder exists for the rule type, the text is stored as the UI value.
            // Otherwise it is turned into an air id and stored as the RAM value.
            DialBase dialBase = DialBaseHelper.GetDialBase(pb.DialRuleType);
            if (dialBase == null)
            {
                pb.SetUIValueWithoutLink(uiValue);
                return;
            }

            string airValue = string.Empty;
            // The trunk flag depends on the param id, so the same text can be encoded differently
            // for different columns.
            dialBase.CalcAirId(uiValue, pb.DialIdType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(pb.Id), ref airValue, pb.IsCustomizedPhoneDial);
            pb.SetRamValue(airValue, false);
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

            // The imported text is passed out even when it fails the check, so the caller can
            // report what was read.
            importValue = row[dialTypeIndex].ToString().Trim();

            return typeParam.CheckUiValue(importValue);
        }
    }
}
