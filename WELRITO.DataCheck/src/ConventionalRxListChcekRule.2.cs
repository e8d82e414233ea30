/*
 * Converts the rows of each imported table in a 2D table into row items built from a block's row
 * template, and gathers them into the check result as rule 1003. It reads IsValidRuleType,
 * RuleTypeIsChanged and ImportRuleType on the result, which SetRuleType in
 * ConvertionalParamsCheckRule writes. RuleTypeIsChanged chooses whether rows use that imported
 * dial rule type or one parsed from the template's own contact-id param. Column names are param
 * ids, so DataRowToRowItem matches each cell to a template param by parsing the column name. The
 * helper checks mark params Corrupt or Repeated through ValidationResult and record accepted ids
 * in a shared collection.
 */
namespace WELRITO.DataCheck
{
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using WELRITO.InterActionData;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public class ConventionalRxListChcekRule : CheckRuleBase
    {
        #region Ctor

        #endregion

        #region Implementation of ICheckRule

        /// <summary>
        /// Identifies this check as rule 1003; the param-group rule uses 1001.
        /// </summary>
        public override int Rule
        {
            get
            {
                return 1003;
            }
        }
        #endregion

        #region Virutal Method
        protected override void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {
            // Success is set before the guards, so any early return below still leaves the result
            // marked successful.
            result.IsSuccess = true;
            if (template == null || table2D == null || rule == null || rule.CheckParamCollection == null)
            {
                return ;
            }

            // Skips conversion when the rule type was judged invalid.
            if (!result.IsValidRuleType)
            {
                return ;
            }

            int blockId = rule.BlockId;
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            // AppendParamCollection entries are picked by Index: index 0 gives the contact table's
            // block and index 3 the contact-id param.
            int contactBlockId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int contactIdParamId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            ParamBase contactIdParam = template.FindParamBase(new List<int>() {contactIdParamId}).FirstOrDefault();

            // Index 0 of CheckParamCollection names the imported id column; DataRowToRowItem gives
            // the param with this id the dial settings.
            int importIdColoumId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            if (block == null || block.Table2D == null || block.Table2D.TableParams == null || contactIdParam == null)
            {
                return ;
            }

            List<RowItemParam> processTableRows = new List<RowItemParam>();

            // Dial rule type taken from the template's current contact-id value, used only when
            // the import did not change the rule type.
            DialRuleType imporRuleType = ConventionalDialExtend.AnalyzingDialRuleType(contactIdParam.Value);

            // Rows already collected for the contact block are copied when present; otherwise the
            // list stays empty.
            TableInfo tableResult = result.TableResult.FirstOrDefault(x => x.BlockId == contactBlockId);

            if (tableResult != null)
            {
                processTableRows = tableResult.Rows.ToList();
            }

            RowItemParam table2dDataTemplate = block.Table2D.DataTemplate;

            if (table2dDataTemplate == null)
            {
                return ;
            }

            List<ParamBase> table2dAttachDataTemplate = block.Table2D.AttachDataTemplate;

            // One Table2DInfo per call, keyed by the block ID and the imported 2D table's name.
            Table2DInfo table2DResult = new Table2DInfo(block.ID, table2D.Name);

            foreach (TableInformation table in table2D.TablesData)
            {
                if (table == null)
                {
                    continue;
                }

                TableInfo tableResult1 = new TableInfo(block.ID, table.Name);

                // Fills the per-table attach params from the block's attach template before any
                // rows are added.
                SetAttachParams(table2dAttachDataTemplate, table, tableResult1,true);

                List<string> validName = new List<string>();

                if (table.TableData != null)
                {
                    foreach (DataRow row in table.TableData.Rows)
                    {
                        if (row == null)
                        {
                            continue;
                        }

                        RowItemParam processRow = null;
                        // For example, if the template holds ITU but the imported rule type
                        // differs, RuleTypeIsChanged is true and rows are built with
                        // result.ImportRuleType instead of the template's ITU.
                        if (result.RuleTypeIsChanged)
                        {
                            processRow = DataRowToRowItem(row,block, table2dDataTemplate, result.ImportRuleType, importIdColoumId);
                        }
                        else
                        {
                            processRow = DataRowToRowItem(row, block, table2dDataTemplate, imporRuleType, importIdColoumId);
                        }

                        if (processRow != null)
                        {
                            tableResult1.Rows.Add(processRow);
                        }
                    }

                    // Tables with null TableData are never added, while a table whose data has
                    // zero rows is added with no rows.
                    table2DResult.Tables.Add(tableResult1);
                }
            }

            // Added even when no imported table qualified, giving an empty Tables list.
            result.Table2DResult.Add(table2DResult);
        }
        #endregion

        #region Help Method

        /// <summary>
        /// Builds a fresh row from the template, then visits each column: its name is parsed as an
        /// int param id, so a non-numeric column name throws FormatException. Cells whose id has no
        /// matching param are dropped. Example: columns "501" and "502" with contactId 501 give
        /// param 501 its dial settings, then both params receive their trimmed cell text.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row,BlockData block, RowItemParam templateRow, DialRuleType ruleType, int contactId)
        {
            RowItemParam result = new RowItemParam(block.ID,templateRow);
            
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase paramBase = result.GetParamByParamId(paramId);
                if (paramBase != null)
                {
                    if (paramBase.Id == contactId)
                    {
                        // Dial settings are applied before the value is written, so the value is
                        // set under the chosen rule type.
                        SetContactId(paramBase, ruleType);
                    }
                    paramBase.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            return result;
        }

        /// <summary>
        /// Marks the param as a private-call id; ITU selects the ITU address UI type and every
        /// other rule type selects the UK one.
        /// </summary>
        private void SetContactId(ParamBase contactId, DialRuleType ruleType)
        {
            contactId.DialRuleType = ruleType;
            contactId.DialIdType = DialIdType.PrivateCall;
            if (ruleType == DialRuleType.ITU)
            {
                contactId.SetUiType(ParamUiType.ConventionalItuAddressNumber);
            }
            else
            {
                contactId.SetUiType(ParamUiType.ConventionalUkAddressNumber);
            }

        }

        /// <summary>
        /// Checks each matched cell against its template param, storing OK or Corrupt on every
        /// param; it keeps looping after a failure so all params get a result, and returns false if
        /// any failed.
        /// </summary>
        private bool IsValidData(DataRow row, RowItemParam templateRow)
        {
            bool result = true;

            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase paramBase = templateRow.GetParamByParamId(paramId);
                if (paramBase != null)
                {
                    bool current = paramBase.CheckUiValue(row[i].ToString().Trim());
                    if (!current)
                    {
                        result = current;
                        paramBase.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Corrupt };
                    }
                    else
                    {
                        paramBase.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.OK };
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks in order: repeated id, id missing from the group contacts, then name; only a row
        /// that passes all three has its id added to existIds, so a later row with the same id is
        /// marked Repeated. Both the id and name columns must exist, GetColoumIndex returning -1
        /// otherwise.
        /// </summary>
        private bool IsCorrectData(DataRow row, RowItemParam rowItem, DataCheckRule rule, TemplateBase template, ICollection<RowItemParam> importContacts, ICollection<string> existIds)
        {
            if (row == null || rule == null || template == null || importContacts == null)
            {
                return false;
            }

            int importIdColoumId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int importNameColoumId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int groupCallId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int groupCallNameId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int importIdColoumIndex = GetColoumIndex(row.Table, importIdColoumId);
            int importNameColoumIndex = GetColoumIndex(row.Table, importNameColoumId);

            if (importIdColoumIndex == -1 || importNameColoumIndex == -1)
            {
                return false;
            }

            ParamBase rowItemContactIdPb = rowItem.GetParamByParamId(importIdColoumId);
            if (rowItemContactIdPb == null)
            {
                return false;
            }

            // existIds is copied into a new list on every call.
            bool isExist = IsExist(row[importIdColoumIndex].ToString().Trim(), existIds.ToList());

            if (isExist)
            {
                rowItemContactIdPb.ValidationResult = new ValidateResult { ErrorType = ErrorTypeEnum.Repeated };

                return false;
            }

            bool isErrorGroupId = IsErrorGroupId(row, rowItemContactIdPb, importIdColoumIndex, importContacts, groupCallId);

            if (isErrorGroupId)
            {
                return false;
            }

            VirtualParam aliasVirtualPb = rowItem.GetVirtualParamById(importNameColoumId);
            bool isErrorGroupName = IsErrorGroupName(row, aliasVirtualPb, importIdColoumIndex, importContacts, groupCallId, groupCallNameId);

            if (isErrorGroupName)
            {
                return false;
            }

            existIds.Add(row[importIdColoumIndex].ToString().Trim());
            return true;
        }

        /// <summary>
        /// Gathers the groupCallId value of every group contact; if the row's trimmed id is not
        /// among them, the id param is marked Corrupt and true is returned.
        /// </summary>
        private bool IsErrorGroupId(DataRow row, ParamBase rowItemContactIdPb, int importIdColoumIndex, ICollection<RowItemParam> allGroupContacts, int groupCallId)
        {
            if (rowItemContactIdPb == null)
            {
                return false;
            }

            List<string> idList = allGroupContacts.Select(x => x.GetParamByParamId(groupCallId).UiValue).ToList();

            if (!idList.Contains(row[importIdColoumIndex].ToString().Trim()))
            {
                rowItemContactIdPb.ValidationResult = new ValidateResult
                {
                    ErrorType = ErrorTypeEnum.Corrupt
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first group contact whose groupCallId value equals the row's trimmed id cell,
        /// then compares that same id cell with the contact's trimmed name value. A mismatch, or no
        /// matching contact, marks the alias param Corrupt and returns true; a null alias param
        /// returns false at once.
        /// </summary>
        private bool IsErrorGroupName(DataRow row, VirtualParam aliasVirtualPb, int importIdColoumIndex, ICollection<RowItemParam> allGroupContacts, int groupCallId, int groupCallNameId)
        {
            if (aliasVirtualPb == null)
            {
                return false;
            }

            RowItemParam idName =
                allGroupContacts.FirstOrDefault(x => x.GetParamByParamId(groupCallId).UiValue == row[importIdColoumIndex].ToString().Trim());

            if (idName != null)
            {
                string oldName = idName.GetParamByParamId(groupCallNameId).UiValue;
                if (row[importIdColoumIndex].ToString().Trim() != oldName.Trim())
                {
                    aliasVirtualPb.ValidationResult = new ValidateResult
                    {
                        ErrorType = ErrorTypeEnum.Corrupt
                    };

                    return true;
                }
            }
            else
            {
                aliasVirtualPb.ValidationResult = new ValidateResult
                {
                    ErrorType = ErrorTypeEnum.Corrupt
                };

                return true;
            }

            return false;
        }

        #endregion
    }
}
