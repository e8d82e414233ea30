/*
 * Runs follow-up changes on linked QEU data after rows are added to a table, driven by the
 * passivity entries in the ComplexLink relation, which are looked up by Index. On the parameter
 * path, adding rows to block 726 can reset the front panel call parameters through
 * UpdateEmergencyNumber. On the block path, a call with null args refreshes the sub-group data
 * template from the first group contact row. An AddRow or BatchAddRow call on the initiative block
 * runs RemoveRowItem once per new row: rows in the linked tables that carry the new row's group
 * index value are deleted, and matching one-touch call rows are reverted. The helpers decide a
 * match by comparing Value, or UiValue when the other parameter has UiAttachInformation.
 */
using CommonBase.BaseDefine;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System.Linq;
using System.Collections.Generic;
using System;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>
    /// Reacts only to AddRow and BatchAddRow sources. It changes parameters and block tables in
    /// place and returns them to the base class.
    /// </summary>
    public class BgGrouppriorityRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 3021;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.QEU;
        }

        /// <summary>
        /// Returns null when any input is null or empty, when the source is not a row add, or when
        /// the added rows belong to another block. Otherwise it returns the list from
        /// UpdateEmergencyNumber, which can be empty.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            if (args.Source != UpdateSource.AddRow &&
                args.Source != UpdateSource.BatchAddRow)
            {
                return null;
            }

            // Only row adds to this block id start the emergency number check. Adds to any other
            // block leave the parameters untouched.
            if (args.GetBlockId() != 726)
            {
                return null;
            }

            return this.UpdateEmergencyNumber(template, relation);
        }

        /// <summary>
        /// Has two separate modes chosen by args. Null args means a template refresh, which always
        /// returns null. A row add on the initiative block deletes linked rows and returns the same
        /// passivityBlockDatas collection, now modified in place.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null
                || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // The null-args branch uses passivity indexes 1, 2 and 4. The row-removal path uses
            // index 3 as its group contact config.
            if (args == null)
            {
                var groupSeqConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
                var subGroupTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
                var groupContactIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);

                // The reset needs all three configs. Without any one of them the method does
                // nothing.
                if (groupSeqConfig == null || subGroupTypeConfig == null || groupContactIdConfig == null)
                {
                    return null;
                }

                var subGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == subGroupTypeConfig.BlockId);
                var groupContactBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == groupContactIdConfig.BlockId);
                this.ResetSubGroupDataTemplate(subGroupBlock, groupContactBlock, groupSeqConfig.ParamId,
                    subGroupTypeConfig.ParamId, groupContactIdConfig.ParamId);

                return null;
            }
            else
            {
                // Every source except AddRow and BatchAddRow returns null here, so edits and
                // deletes never remove linked rows.
                if (args.Source != UpdateSource.AddRow && args.Source != UpdateSource.BatchAddRow)
                {
                    return null;
                }

                // Initiative entry 0 names the block and parameter that hold the group index in
                // each added row.
                var bgGroupIndexParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
                if (bgGroupIndexParam == null)
                {
                    return null;
                }

                // Rows added to any block other than the configured initiative block are ignored.
                if (bgGroupIndexParam.BlockId != args.GetBlockId())
                {
                    return null;
                }

                if (args.Source == UpdateSource.AddRow) //尾插法
                {
                    var arg = args as AddRowArgs;
                    if (arg == null)
                    {
                        return null;
                    }
                    this.RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexParam, arg.CurrentRow, template);
                }
                else if (args.Source == UpdateSource.BatchAddRow) //批量插入
                {
                    var arg = args as BatchAddRowArgs;
                    if (arg == null)
                    {
                        return null;
                    }

                    // A batch add appends AddCount rows to the end of CurrentTable, so the new
                    // rows are the last AddCount entries. For example, with 10 rows and AddCount
                    // 3, the loop handles rows 9, 8 and 7.
                    var rowIndex = arg.CurrentTable.RowParams.Count;

                    for (var i = 1; i <= arg.AddCount; i++)
                    {
                        var row = arg.CurrentTable.RowParams[rowIndex - i];
                        this.RemoveRowItem(passivityBlockDatas, relation, bgGroupIndexParam, row, template);
                    }
                }

                // Returns the input collection itself, after its tables have been changed in
                // place.
                return passivityBlockDatas;
            }
        }

        /// <summary>
        /// Uses the added row's group index parameter as the key. Matching rows are deleted from
        /// the ack group (0), home group (8), sub-group (1 and 2) and safeguard (5) blocks, and
        /// one-touch call rows (6 and 7) are reverted. Each step runs only when its own configs
        /// exist.
        /// </summary>
        private void RemoveRowItem(ICollection<BlockData> passivityBlockDatas, ComplexLink relation, InitiativeParam bgGroupIndexParam, RowItemParam row, TemplateBase template)
        {
            var bgGroupIndexParamBase = row.GetParamByParamId(bgGroupIndexParam.ParamId);
            if (bgGroupIndexParamBase == null)
            {
                // The added row may lack the configured parameter. In that case nothing in the
                // linked blocks is touched.
                return;
            }

            var ackGroupBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var groupSeqBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            var subGroupTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            var groupContactBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            var safeguardIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            var oneTouchCallIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);
            var oneTouchCallTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7);

            // The group contact config (index 3) is required even though each removal only
            // receives its block. Without it, no step below runs.
            if (groupContactBlockConfig == null)
            {
                return;
            }

            var groupContactBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == groupContactBlockConfig.BlockId);

            if (ackGroupBlockConfig != null)
            {
                var ackGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == ackGroupBlockConfig.BlockId);
                this.RemoveRowFromTable(bgGroupIndexParamBase, ackGroupBlock, ackGroupBlockConfig.ParamId, groupContactBlock);
            }

            var homeGroupBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8);
            if (homeGroupBlockConfig != null)
            {
                var homeGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == homeGroupBlockConfig.BlockId);
                this.RemoveRowFromTable(bgGroupIndexParamBase, homeGroupBlock, homeGroupBlockConfig.ParamId, groupContactBlock);
            }

            // Sub-group removal needs both the sequence config, which supplies the parameter
            // compared against the group index, and the type config.
            if (subGroupTypeConfig != null && groupSeqBlockConfig != null)
            {
                var subGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == subGroupTypeConfig.BlockId);
                this.RemoveRowFromSubGroup(bgGroupIndexParamBase, subGroupBlock, groupSeqBlockConfig.ParamId,
                    subGroupTypeConfig.ParamId, groupContactBlock);
            }

            if (safeguardIdConfig != null)
            {
                var safeguardIdBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == safeguardIdConfig.BlockId);
                this.RemoveRowFromTable(bgGroupIndexParamBase, safeguardIdBlock, safeguardIdConfig.ParamId, groupContactBlock);
            }

            // One-touch call rows are not deleted. Matching rows are handed to RevertRowValue
            // instead.
            if (oneTouchCallIdConfig != null && oneTouchCallTypeConfig != null)
            {
                var oneTouchCallIdBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == oneTouchCallIdConfig.BlockId);
                this.UpdateOneTouchCall(bgGroupIndexParamBase, oneTouchCallIdBlock, oneTouchCallIdConfig.ParamId,
                    oneTouchCallTypeConfig.ParamId, template);
            }
        }

        /// <summary>
        /// Returns either an empty list or exactly three parameters after a reset. The parameter
        /// read through the index 1 config is held in emergencyNumber and selects the branch. The
        /// index 0 parameter, held in frontPanelCallNumberSucc, must be "1". The index 2 parameter
        /// gets Value "0".
        /// </summary>
        private List<ParamBase> UpdateEmergencyNumber(TemplateBase template, ComplexLink relation)
        {
            var result = new List<ParamBase>();
            var emergencyNumberConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);       //来电恢复成功值
            var frontPanelCallNumberSuccConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);        //前显送出成功值
            var frontPanelCallNumerConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);       //前显送出值

            if (frontPanelCallNumberSuccConfig != null && emergencyNumberConfig != null && frontPanelCallNumerConfig != null)
            {
                var emergencyNumber = template.GetParamBase(frontPanelCallNumberSuccConfig.ParamId);
                var frontPanelCallNumberSucc = template.GetParamBase(emergencyNumberConfig.ParamId);
                var frontPanelCallNumer = template.GetParamBase(frontPanelCallNumerConfig.ParamId);

                // If the template lacks any of the three parameters, nothing is changed and the
                // empty list is returned.
                if (emergencyNumber == null || frontPanelCallNumberSucc == null || frontPanelCallNumer == null)
                {
                    return result;
                }

                // For terminal number rule types the reset happens whenever
                // frontPanelCallNumberSucc is "1". Any other rule type must also pass the
                // IsInBackGroup check on emergencyNumber's UiValue.
                if (emergencyNumber.DialRuleType == DialRuleType.TerminalNumber ||
                    emergencyNumber.DialRuleType == DialRuleType.TerminalLongNumber)
                {
                    if (frontPanelCallNumberSucc.Value == 1.ToString())
                    {
                        frontPanelCallNumer.Value = 0.ToString();
                        // Only the UiValue of frontPanelCallNumberSucc is set, to the UI form of
                        // "0"; its Value is left as it is.
                        frontPanelCallNumberSucc.UiValue = frontPanelCallNumberSucc.GetUIValue(0.ToString());
                        result.Add(emergencyNumber);
                        result.Add(frontPanelCallNumberSucc);
                        result.Add(frontPanelCallNumer);
                    }
                }
                else
                {
                    // Same reset as the terminal branch, gated additionally by
                    // TrunkCallNumNotInBackGroup.IsInBackGroup for the current template.
                    if (frontPanelCallNumberSucc.Value == 1.ToString() && TrunkCallNumNotInBackGroup.IsInBackGroup(emergencyNumber.UiValue, template))
                    {
                        frontPanelCallNumer.Value = 0.ToString();
                        frontPanelCallNumberSucc.UiValue = frontPanelCallNumberSucc.GetUIValue(0.ToString());
                        result.Add(emergencyNumber);
                        result.Add(frontPanelCallNumberSucc);
                        result.Add(frontPanelCallNumer);

                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes, from every table in the sub-group Table2D, the rows whose type parameter is "1"
        /// and whose id parameter matches the group index. Rows of other types are kept even when
        /// their id matches.
        /// </summary>
        private void RemoveRowFromSubGroup(ParamBase bgGroupIndexParamBase, BlockData subGroupBlock, int id, int type, BlockData groupContactBlock)
        {
            if (subGroupBlock != null && subGroupBlock.Table2D != null)
            {
                foreach (TableParam table in subGroupBlock.Table2D.TableParams)
                {
                    var rowIndexs = new List<int>();
                    for (var i = 0; i < table.Count; i++)
                    {
                        var bgGroupIndexParamFromSubGroup = table.RowParams[i].GetParamByParamId(id);
                        var subGroupTypeFromSubGroup = table.RowParams[i].GetParamByParamId(type);
                        if (bgGroupIndexParamFromSubGroup != null && subGroupTypeFromSubGroup != null)
                        {
                            // Matching uses Value when the sub-group parameter has no
                            // UiAttachInformation, and UiValue when it does.
                            if (subGroupTypeFromSubGroup.Value == 1.ToString() &&
                                bgGroupIndexParamFromSubGroup.UiAttachInformation == null &&
                                bgGroupIndexParamFromSubGroup.Value == bgGroupIndexParamBase.Value)
                            {
                                rowIndexs.Add(i);
                            }
                            else if (subGroupTypeFromSubGroup.Value == 1.ToString() &&
                                bgGroupIndexParamFromSubGroup.UiAttachInformation != null &&
                                bgGroupIndexParamFromSubGroup.UiValue == bgGroupIndexParamBase.UiValue)
                            {
                                rowIndexs.Add(i);
                            }
                        }
                    }
                    // Indexes are gathered in ascending order and removed from highest to lowest.
                    // For example, with matches [1, 3], row 3 goes before row 1, so removing row 1
                    // first does not shift row 3 to position 2.
                    rowIndexs.Reverse();
                    rowIndexs.ForEach(x =>
                    {
                        table.RowParams.RemoveAt(x);
                    });
                }
            }
        }

        /// <summary>
        /// Copies the first group contact row's parameter into the sub-group Table2D DataTemplate:
        /// the type is forced to "1", and the id becomes a ContactIds parameter with the contact's
        /// DialRuleType and Value.
        /// </summary>
        private void ResetSubGroupDataTemplate(BlockData subGroupBlock, BlockData groupContactBlock, int subGroupId, int subGroupType, int groupContactId)
        {
            // With no group contact rows, the template keeps its current values.
            if (!groupContactBlock.Table.RowParams.Any())
            {
                return;
            }

            var groupContactRow = groupContactBlock.Table.RowParams.FirstOrDefault();

            if (groupContactRow == null)
            {
                return;
            }

            var groupContactIdAfterModify = groupContactRow.GetParamByParamId(groupContactId);

            if (groupContactIdAfterModify == null)
            {
                return;
            }

            var subGroupTypeParamBaseInDataTemplate = subGroupBlock.Table2D.DataTemplate.GetParamByParamId(subGroupType);
            if (1.ToString() != subGroupTypeParamBaseInDataTemplate.Value)
            {
                subGroupTypeParamBaseInDataTemplate.Value = 1.ToString();
            }

            var subGroupIdInDataTemplate = subGroupBlock.Table2D.DataTemplate.GetParamByParamId(subGroupId);
            subGroupIdInDataTemplate.DialIdType = DialIdType.ContactIds;
            subGroupIdInDataTemplate.DialRuleType = groupContactIdAfterModify.DialRuleType;
            subGroupIdInDataTemplate.Value = groupContactIdAfterModify.Value;
        }

        /// <summary>
        /// A block may hold a plain Table, a Table2D, or both. Matching rows are removed from
        /// whichever of them exist.
        /// </summary>
        private void RemoveRowFromTable(ParamBase bgGroupIndexParamBase, BlockData targetBlock, int id,  BlockData groupContactBlock)
        {
            if (targetBlock != null && targetBlock.Table != null)
            {
                this.RemoveRowFromTableEx(bgGroupIndexParamBase, targetBlock.Table, id);
            }

            if (targetBlock != null && targetBlock.Table2D != null)
            {
                // Iterates over a ToList copy of TableParams while each table's RowParams is
                // edited.
                targetBlock.Table2D.TableParams.ToList().ForEach(tp =>
                {
                    this.RemoveRowFromTableEx(bgGroupIndexParamBase, tp, id);
                });
            }
        }

        /// <summary>
        /// Collects the indexes of rows whose id parameter matches the group index, then deletes
        /// them from the highest index down. Rows without the parameter are kept.
        /// </summary>
        private void RemoveRowFromTableEx(ParamBase bgGroupIndexParamBase, TableParam tableparam, int id)
        {
            var rowIndexs = new List<int>();
            for (var i = 0; i < tableparam.Count; i++)
            {
                var bgGroupIndexParamFromTable = tableparam.RowParams[i].GetParamByParamId(id);
                if (bgGroupIndexParamFromTable != null)
                {
                    // When UiAttachInformation is present, the displayed UiValue is compared
                    // instead of the stored Value.
                    if (bgGroupIndexParamFromTable.UiAttachInformation == null &&
                        bgGroupIndexParamFromTable.Value == bgGroupIndexParamBase.Value)
                    {
                        rowIndexs.Add(i);
                    }
                    else if (bgGroupIndexParamFromTable.UiAttachInformation != null &&
                        bgGroupIndexParamFromTable.UiValue == bgGroupIndexParamBase.UiValue)
                    {
                        rowIndexs.Add(i);
                    }
                }
            }

            rowIndexs.Reverse();
            rowIndexs.ForEach(x =>
            {
                tableparam.RowParams.RemoveAt(x);
            });
        }

        /// <summary>
        /// Walks the one-touch call rows, keeping only those whose type parses to
        /// DialIdType.ContactIds. Among those, a row whose id parameter matches the group index, by
        /// Value or by UiValue depending on UiAttachInformation, is passed to RevertRowValue.
        /// </summary>
        private void UpdateOneTouchCall(ParamBase bgGroupIndexParamBase, BlockData oneTouchCall, int id, int type, TemplateBase template)
        {
            if (bgGroupIndexParamBase == null || oneTouchCall == null || template == null)
            {
                return;
            }

            foreach (var row in oneTouchCall.Table.RowParams)
            {
                var callIdType = row.GetParamByParamId(type);

                if (callIdType == null)
                {
                    continue;
                }

                var dllIdTypeValue = DialIdType.None;
                // Enum.TryParse accepts either an enum name or a numeric string. Text it cannot
                // parse leaves the row unchanged after a warning.
                var parseSucess = Enum.TryParse<DialIdType>(callIdType.Value, out dllIdTypeValue);

                if (!parseSucess)
                {
                    LogBuilder.Logger.Warn(string.Format("{0} 不能解析成 DialIdType", callIdType.AliasEn));
                    continue;
                }

                // Rows whose type is not ContactIds are skipped, since only those are compared
                // with the group index.
                if (dllIdTypeValue == DialIdType.ContactIds)
                {
                    var emergencyParam = row.GetParamByParamId(id);

                    if (emergencyParam == null)
                    {
                        continue;
                    }

                    if (emergencyParam.UiAttachInformation == null && bgGroupIndexParamBase.Value == emergencyParam.Value)
                    {
                        var updateHelper = UpdateRowValueHelper.Instance;
                        // The revert goes through the shared UpdateRowValueHelper instance with
                        // the template and the row. The row stays in the table.
                        updateHelper.RevertRowValue(template, row);
                    }
                    else if (emergencyParam.UiAttachInformation != null && bgGroupIndexParamBase.UiValue == emergencyParam.UiValue)
                    {
                        var updateHelper = UpdateRowValueHelper.Instance;
                        updateHelper.RevertRowValue(template, row);
                    }
                }
            }
        }
    }
}
