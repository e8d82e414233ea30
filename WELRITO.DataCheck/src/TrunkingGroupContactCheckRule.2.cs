/*
 * Turns each row of an imported table into a row item cloned from the block's data template, and
 * adds them all as one TableInfo to the shared result. It relies on the rule type already settled
 * in CheckResult: it stops when IsValidRuleType is false, and it uses the imported rule type when
 * RuleTypeIsChanged is set, otherwise the type parsed from the template's current rule-type
 * parameter. Each column name is parsed as a parameter id. The contact parameter is given the rule
 * type and the self-id kind before its cell text is converted and stored. The other private
 * helpers check cell values for format errors and repeated values.
 */
using DotNet.Log4Net;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.Helpers;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using WELRITO.Data.Language;

namespace WELRITO.DataCheck
{
    class TrunkingGroupContactCheckRule : CheckRuleBase
    {
        public override int Rule
        {
            get { return 2003; }
        }
        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // When an input is missing the rule returns without adding anything to the result.
            if (template == null || 
                table == null || 
                rule == null || 
                rule.CheckParamCollection == null)
            {
                return;
            }
            if (!result.IsValidRuleType)
            {
                return;
            }
            int blockId = rule.BlockId;
            BlockData importBlock = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // The Index 0 check parameter names the contact parameter; the Index 0 append
            // parameter names the rule-type parameter, whose current template value is read below.
            int normalParamId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int ruleParamId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            ParamBase ruleTypePb = template.FindParamBase(new List<int>() { ruleParamId }).FirstOrDefault();
            if (importBlock == null ||
                importBlock.Table == null ||
                importBlock.Table.RowParams == null ||
                ruleTypePb == null)
            {
                return;
            }
            List<string> existGroupRows = new List<string>();
            RowItemParam rowTemplateRow = importBlock.Table.DataTemplate;
            // This rule type comes from the template's current value and is used only when the
            // import did not change the rule type.
            DialRuleType ruleTypeInValid = TrunkingDialExtend.AnalyzingDialRuleType(ruleTypePb.Value);
            if (rowTemplateRow == null)
            {
                return;
            }
            // One TableInfo is added per call, even when no row converts.
            TableInfo tableInfo = new TableInfo(blockId, table.Name);
            foreach (DataRow item in table.TableData.Rows)
            {
                if (item == null)
                {
                    continue;
                }
                RowItemParam ri = null;
                if (result.RuleTypeIsChanged)
                {
                    ri = DataRowToRowItem(item, importBlock, rowTemplateRow, result.ImportRuleType, normalParamId);
                }
                else
                {
                    ri = DataRowToRowItem(item, importBlock, rowTemplateRow, ruleTypeInValid, normalParamId);
                }
                if (ri != null)
                {
                    tableInfo.Rows.Add(ri);
                }
            }
            result.TableResult.Add(tableInfo);
        }

        /// <summary>
        /// Matches a column whose trimmed name equals the parameter's Chinese alias when
        /// CurrentLanguage is 0, otherwise its English alias. The first match wins, and the result
        /// is -1 when nothing matches.
        /// </summary>
        private int GetColoumIndex(DataTable table, ParamBase pb)
        {
            int result = -1;
            string title = LanguageSetting.CurrentLanguage == 0 ? pb.AliasCn : pb.AliasEn;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ToString().Trim() == title)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns false when the row or parameter is missing or its column is not found; otherwise
        /// DealRowData decides by whether the cell value was seen before.
        /// </summary>
        private bool IsCorrectData(DataRow row, ParamBase contactIdPb, List<string> existGroupCallRows)
        {
            bool result = true;
            if (row == null ||
                contactIdPb == null)
            {
                return false;
            }
            int index = GetColoumIndex(row.Table, contactIdPb);
            if (index == -1)
            {
                return false;
            }
            string value = row[index].ToString().Trim();
            DealRowData(value, existGroupCallRows, contactIdPb, row, index, ref result);
            return result;


        }
        /// <summary>
        /// A value already in the list marks the parameter DataRepeatedCheck and is not added
        /// again; a new value marks it None and is recorded. For cells "101", "102", "101" the
        /// third is reported as repeated.
        /// </summary>
        private void DealRowData(string value, List<string> datas, ParamBase pb, DataRow row, int pbIndex, ref bool result)
        {
            bool isExist = IsExist(value, datas);
            if (isExist)
            {
                result = false;
                pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.DataRepeatedCheck };
                return;
            }
            result = true;
            pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.None };
            if (datas == null)
            {
                datas = new List<string>();
            }
            datas.Add(value);
        }
        /// <summary>
        /// Every column name must parse as an integer, or int.Parse throws. All matching template
        /// parameters get a status, because the loop continues after a failure; the result is false
        /// if any value fails its check.
        /// </summary>
        private bool IsValidData(DataRow row, RowItemParam templateRow)
        {
            bool result = true;
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int pId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase templatePb = templateRow.GetParamByParamId(pId);
                if (templatePb != null)
                {
                    bool isValid = templatePb.CheckUiValue(row[i].ToString().Trim());
                    if (!isValid)
                    {
                        result = false;
                        templatePb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.DataFormatError };
                    }
                    else
                    {
                        templatePb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.None };
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A fresh row item is built from the template for every row, so rows do not share
        /// parameter objects. Columns whose id has no parameter are ignored, and non-numeric column
        /// names make int.Parse throw.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, DialRuleType ruleType, int contactId)
        {
            RowItemParam result = new RowItemParam(block.ID, templateRow);
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int pId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase targetPb = result.GetParamByParamId(pId);
                if (targetPb != null)
                {
                    // Only the contact parameter gets the rule type and SelfId here, and before
                    // its value is set, so SetPbUiValue converts it with these settings.
                    if (targetPb.Id == contactId)
                    {
                        targetPb.DialRuleType = ruleType;
                        targetPb.DialIdType = DialIdType.SelfId;
                    }
                    SetPbUiValue(targetPb, row[i].ToString().Trim());
                }
            }
            return result;
        }
        /// <summary>
        /// With no dial helper for the parameter's rule type, the text is stored as its UI value
        /// unchanged. Otherwise CalcAirId converts the text according to the id kind and whether
        /// the id is a trunk parameter, and the converted string is stored through SetRamValue.
        /// </summary>
        private void SetPbUiValue(ParamBase pb, string uiValue)
        {
            ParamUiType paramUiType = pb.UiType;
            DialBase dialbase = DialBaseHelper.GetDialBase(pb.DialRuleType);
            if (dialbase == null)
            {
                pb.SetUIValueWithoutLink(uiValue);
                return;
            }

            string result = string.Empty;
            dialbase.CalcAirId(uiValue, pb.DialIdType, ParamBaseHelper.ParamIsTrunkParam(pb.Id), ref result, pb.IsCustomizedPhoneDial);
            pb.SetRamValue(result, false);
        }
        /// <summary>
        /// Finds the column with the base lookup by parameter id. The out value is the trimmed cell
        /// text even when the check fails, and it is empty when the parameter or its column is
        /// missing.
        /// </summary>
        private bool IsValidType(DataRow row, ParamBase typeParam, out string importValue)
        {
            bool result = true;
            if (typeParam == null)
            {
                importValue = string.Empty;
                return false;
            }
            int index = base.GetColoumIndex(row.Table, typeParam.Id);
            if (index == -1)
            {
                importValue = string.Empty;
                return false;
            }
            string value = row[index].ToString().Trim();
            importValue = value;
            result = typeParam.CheckUiValue(value);
            return result;
        }
    }
}
