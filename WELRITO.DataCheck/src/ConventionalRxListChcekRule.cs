/*
 * Converts an imported 2D table into RowItemParam rows for one block of the template and stores
 * them in the check result as a Table2DInfo. Each sub-table becomes a TableInfo that carries the
 * block's attach params and one row per DataRow. Column names are param ids, which are parsed to
 * find the matching param in a row built from the block's DataTemplate. The contact param in each
 * row gets its dial rule type from the import when the rule type changed, and otherwise from the
 * template's contact param. Helper checks record ValidationResult values on params.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.InterActionData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WELRITO.DataCheck
{
    /// <summary>
    /// 弹号列表导入规则
    /// </summary>
    public class ConventionalRxListChcekRule : CheckRuleBase
    {
        public override int Rule
        {
            get { return 1003; }
        }

        /// <summary>
        /// IsSuccess is set to true before any guard, so every early return leaves a successful
        /// result with no 2D table added.
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {
            result.IsSuccess = true;

            if (template == null || table2D == null || rule == null || rule.CheckParamCollection == null)
            {
                return;
            }

            // Depends on IsValidRuleType having already been set on the result; when it is false,
            // nothing is converted.
            if (!result.IsValidRuleType)
            {
                return;
            }

            int blockIdOfImporingTable = rule.BlockId;
            BlockData importingBlock = BlockDataFactory.Instance.FindBlockData(blockIdOfImporingTable, template, false);

            // Append param Index 0 gives the contact table's block id and Index 3 the contact
            // param. Check param Index 0 supplies the id that DataRowToRowItem treats as the
            // contact id.
            int contactBlockId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int contactPbId = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            ParamBase contactIdPbInTemplate = template.FindParamBase(new List<int>() { contactPbId }).FirstOrDefault();
            int checkPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            if (importingBlock == null || importingBlock.Table2D == null || importingBlock.Table2D.TableParams == null || contactIdPbInTemplate == null)
            {
                return;
            }

            // This rule type, read from the template's contact param value, is used when the
            // import did not change the rule type.
            DialRuleType dialType = ConventionalDialExtend.AnalyzingDialRuleType(contactIdPbInTemplate.Value);
            TableInfo contactTable = result.TableResult.FirstOrDefault(x => x.BlockId == contactBlockId);
            //导入的所有通话组弹号
            var contactDatasOfImported = contactTable != null ? contactTable.Rows.ToList() : null;

            RowItemParam groupIdTemplateRow = importingBlock.Table2D.DataTemplate;
            if (groupIdTemplateRow == null)
            {
                return;
            }

            // The 2D block's attach params are applied to each sub-table through SetAttachParams.
            List<ParamBase> attachParasOfTable2d = importingBlock.Table2D.AttachDataTemplate;
            // One Table2DInfo collects all sub-tables and is added to Table2DResult once, after
            // the loop.
            Table2DInfo currentRx = new Table2DInfo(importingBlock.ID, table2D.Name);
            foreach (TableInformation tableInfo in table2D.TablesData)
            {
                if (tableInfo == null)
                {
                    continue;
                }

                TableInfo importingRx = new TableInfo(importingBlock.ID, tableInfo.Name);
                SetAttachParams(attachParasOfTable2d, tableInfo, importingRx, true);

                // A sub-table with null TableData is skipped entirely and is not added even as an
                // empty table.
                if (tableInfo.TableData != null)
                {
                    foreach (DataRow row in tableInfo.TableData.Rows)
                    {
                        if (row == null)
                        {
                            continue;
                        }

                        RowItemParam itemParam = null;
                        // For example, if the check saw the rule type switch,
                        // result.ImportRuleType is used instead of the dialType read from the
                        // template.
                        if (result.RuleTypeIsChanged)
                        {
                            itemParam = DataRowToRowItem(row, importingBlock, groupIdTemplateRow, result.ImportRuleType, checkPbId);
                        }
                        else
                        {
                            itemParam = DataRowToRowItem(row, importingBlock, groupIdTemplateRow, dialType, checkPbId);
                        }
                        if (itemParam != null)
                        {
                            importingRx.Rows.Add(itemParam);
                        }
                    }

                    currentRx.Tables.Add(importingRx);
                }
            }

            result.Table2DResult.Add(currentRx);
        }

        /// <summary>
        /// Builds a row from the block's template row, then walks the DataRow's columns. Each
        /// column name must parse as an int param id, since int.Parse throws otherwise. Columns
        /// with no matching param are ignored. SetContactId runs before SetUIValueWithoutLink, so
        /// the trimmed cell text is set after the contact param's UI type has changed.
        /// </summary>
        private RowItemParam DataRowToRowItem(DataRow row, BlockData block, RowItemParam templateRow, DialRuleType ruleType, int contactId)
        {
            RowItemParam rowItemParam = new RowItemParam(block.ID, templateRow);

            for (int i = 0; i < row.Table.Columns.Count; ++i)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase pb = rowItemParam.GetParamByParamId(paramId);
                if (pb != null)
                {
                    if (pb.Id == contactId)
                    {
                        SetContactId(pb, ruleType);
                    }
                    pb.SetUIValueWithoutLink(row[i].ToString().Trim());
                }
            }

            return rowItemParam;
        }

        /// <summary>
        /// DialIdType is always ExtentionIsContact. TwoByte gets the hex string UI type, and every
        /// other rule type gets FourBitDivision.
        /// </summary>
        private void SetContactId(ParamBase contactId, DialRuleType ruleType)
        {
            contactId.DialRuleType = ruleType;
            contactId.DialIdType = DialIdType.ExtentionIsContact;

            if (ruleType == DialRuleType.TwoByte)
            {
                contactId.SetUiType(ParamUiType.UiHexStringType);
            }
            else
            {
                contactId.SetUiType(ParamUiType.FourBitDivision);
            }
        }

        /// <summary>
        /// Checks every mapped cell with CheckUiValue and records Succeed or OverMax on the given
        /// templateRow's own params. The result is false if any cell failed, but all remaining
        /// cells are still checked and marked.
        /// </summary>
        private bool IsValidData(DataRow row, RowItemParam templateRow)
        {
            bool result = true;
            for (int i = 0; i < row.Table.Columns.Count; ++i)
            {
                int paramId = int.Parse(row.Table.Columns[i].ToString());
                ParamBase pb = templateRow.GetParamByParamId(paramId);
                if (pb != null)
                {
                    bool isVaid = pb.CheckUiValue(row[i].ToString().Trim());
                    if (!isVaid)
                    {
                        result = isVaid;
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.OverMax };
                    }
                    else
                    {
                        pb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.Succeed };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false on null input or when the group-id or alias column is missing. A group id
        /// already in existIds is marked UnknowError; the group-id and alias checks against
        /// importContacts follow. Only a row that passes all of them adds its trimmed group id to
        /// existIds. For example, with two rows holding id "7", the first adds "7" and the second
        /// is rejected as a duplicate.
        /// </summary>
        private bool IsCorrectData(DataRow row, RowItemParam rowItem, DataCheckRule rule, TemplateBase template, ICollection<RowItemParam> importContacts, ICollection<string> existIds)
        {
            if (row == null || rule == null || template == null || importContacts == null)
            {
                return false;
            }

            int groupIdPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int aliasPbId = rule.CheckParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            int importIdColoumIndex = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int importAliasColoumIndex = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            // A value of -1 from GetColoumIndex is treated as a missing column.
            int groupIdIndex = GetColoumIndex(row.Table, groupIdPbId);
            int aliasIndex = GetColoumIndex(row.Table, aliasPbId);
            if (groupIdIndex == -1 || aliasIndex == -1)
            {
                return false;
            }

            //GroupId
            ParamBase importGroupIdInRowItem = rowItem.GetParamByParamId(groupIdPbId);
            if (importGroupIdInRowItem == null)
            {
                return false;
            }

            if (IsExist(row[groupIdIndex].ToString().Trim(), existIds.ToList()))
            {
                importGroupIdInRowItem.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.UnknowError };
                return false;
            }

            if (IsErrorGroupId(row, importGroupIdInRowItem, groupIdIndex, importContacts, importIdColoumIndex))
            {
                return false;
            }

            //Alias
            VirtualParam importAliasVirtual = rowItem.GetVirtualParamById(aliasPbId);
            if (IsErrorGroupName(row, importAliasVirtual, groupIdIndex, importContacts, importIdColoumIndex, importAliasColoumIndex))
            {
                return false;
            }

            existIds.Add(row[groupIdIndex].ToString().Trim());
            return true;
        }

        /// <summary>
        /// Collects the UiValue of param groupCallId from every imported contact row. It marks
        /// OverMax and returns true when the row's trimmed cell at importIdColoumIndex matches none
        /// of them.
        /// </summary>
        private bool IsErrorGroupId(DataRow row, ParamBase rowItemContactIdPb, int importIdColoumIndex, ICollection<RowItemParam> allGroupContacts, int groupCallId)
        {
            if (rowItemContactIdPb == null)
            {
                return false;
            }

            var allGroupCallIds = allGroupContacts.Select(x => x.GetParamByParamId(groupCallId).UiValue).ToList();
            if (!allGroupCallIds.Contains(row[importIdColoumIndex].ToString().Trim()))
            {
                rowItemContactIdPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.OverMax };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first imported contact whose groupCallId param equals the row's trimmed cell.
        /// If there is no such contact, or if its groupCallNameId value differs from that cell text
        /// after trimming, the alias is marked OverMax.
        /// </summary>
        private bool IsErrorGroupName(DataRow row, VirtualParam aliasVirtualPb, int importIdColoumIndex, ICollection<RowItemParam> allGroupContacts, int groupCallId, int groupCallNameId)
        {
            if (aliasVirtualPb == null)
            {
                return false;
            }

            RowItemParam groupCall = allGroupContacts.FirstOrDefault(x => x.GetParamByParamId(groupCallId).UiValue == row[importIdColoumIndex].ToString().Trim());
            if (groupCall != null)
            {
                string groupCallName = groupCall.GetParamByParamId(groupCallNameId).UiValue;
                if (row[importIdColoumIndex].ToString().Trim() != groupCallName.Trim())
                {
                    aliasVirtualPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.OverMax };
                    return true;
                }
            }
            else
            {
                aliasVirtualPb.ValidationResult = new ValidateResult() { ErrorType = ErrorTypeEnum.OverMax };
                return true;
            }

            return false;
        }
    }
}
