/*
 * Reacts to rows added to the background-group block by clearing references to the matching group
 * from other pages and by resetting related emergency-number parameters. The parameter rule
 * handles add and batch-add events on block 726 through UpdateEmergencyNumber. The block rule
 * handles the same events on the block of initiative parameter Index 0 and runs RemoveRowItem for
 * each new row. RemoveRowItem compares the new row's group parameter with rows on several pages,
 * deleting matches or, on the one-touch page, reverting them. With null args the block rule
 * instead seeds the sub-group table's data template from the first group-contact row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using DotNet.Language;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>
    /// 背景组新增行时，清理各页面中引用该组的行，并更新紧急号码设置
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

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Both collections must be non-empty and args present; the initialization call without
            // args is handled only by the block rule.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            if (args.Source != UpdateSource.ADDROW && args.Source != UpdateSource.ADDROW_BATCH)
            {
                return null;
            }

            // Only add events on block 726 reach the emergency-number update; this check does not
            // use the initiative config that the block rule relies on.
            if (args.GetBlockId() != 726)
            {
                return null;
            }

            // The result is an empty list when config entries or template parameters are missing
            // or when no reset condition holds.
            return UpdateEmergencyNumber(template, relation);
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            if (args == null)//receive initialzation event, reset SUBGROUPDATA
            {
                // Passive block config Index 1 supplies the type parameter id, Index 2 the
                // sub-group block and its id parameter, and Index 4 the group-contact block and
                // its contact parameter.
                var subTypeParam = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
                var subIdParam = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
                var subContactIdParam = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
                if (subTypeParam == null || subIdParam == null || subContactIdParam == null)
                {
                    return null;
                }
                var subGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == subIdParam.BlockId);
                var groupContactBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == subContactIdParam.BlockId);
                ResetSubGroupDataTemplate(subGroupBlock, groupContactBlock, subTypeParam.ParamId, subIdParam.ParamId, subContactIdParam.ParamId);
                // Initialization changes only the data template and returns null.
                return null;
            }

            if (args.Source != UpdateSource.ADDROW && args.Source != UpdateSource.ADDROW_BATCH)
            {
                return null;
            }

            var bggroupIndexParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();

            if (bggroupIndexParam == null)
            {
                return null;
            }

            // Rows added to any other block are ignored.
            if(bggroupIndexParam.BlockId != args.GetBlockId())
            {
                return null;
            }

            if (args.Source == UpdateSource.ADDROW)
            {
                var addRowArgs = args as AddRowArgs;

                if (addRowArgs == null)
                {
                    return null;
                }

                RemoveRowItem(passivityBlockDatas, relation, bggroupIndexParam, addRowArgs.CurrentRow, template);
            }
            else if (args.Source == UpdateSource.ADDROW_BATCH)
            {
                var addBatchRowArgs = args as BatchAddRowArgs;

                if (addBatchRowArgs == null)
                {
                    return null;
                }

                var rows = addBatchRowArgs.CurrentTable.RowParams.Count;

                // Batch-added rows are taken as the last AddCount rows of CurrentTable: with 10
                // rows and AddCount 3, rows 9, 8 and 7 are processed.
                for (int i = 1; i <= addBatchRowArgs.AddCount; i++)
                {
                    var row = addBatchRowArgs.CurrentTable.RowParams[rows - i];

                    RemoveRowItem(passivityBlockDatas, relation, bggroupIndexParam, row, template);

                }
            }

            // Blocks are changed in place, and the whole passive collection is returned as
            // changed.
            return passivityBlockDatas;
        }


        #region privateMethod

        /// <summary>
        /// Each page is checked only when its config entry exists. A block missing from
        /// passivityBlockDatas is passed on as null and skipped by the helpers.
        /// </summary>
        private void RemoveRowItem(
                                ICollection<BlockData> passivityBlockDatas,
                                ComplexLink relation,
                                InitiativeParam bgGroupIndexParam,
                                RowItemParam row,
                                TemplateBase template)
        {
            // The new row's group parameter, found by the id of initiative parameter Index 0,
            // supplies the Value and UiValue that other rows are matched against; without it
            // nothing is cleared.
            var bgGroupIndexParamBase = row.GetParamByParamId(bgGroupIndexParam.ParamId);

            if (bgGroupIndexParamBase == null)
            {
                return;
            }

            // Passive block config indexes used here: 0 answer-group page, 1 and 2 sub-group id
            // and type, 3 group contact, 5 absence-protection page, 6 and 7 one-touch id and type,
            // 8 transfer page.
            var ackGroupBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);

            var subGroupParamConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);

            var subGroupTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);

            var groupContactBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);

            var safeguardIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);

            var oneTouchCallIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);

            var oneTouchTypeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7);



            // Without an Index 3 entry no page is cleared.
            if (groupContactBlockConfig == null)
            {
                return;
            }

            var groupContactBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == groupContactBlockConfig.BlockId);


            #region 应答组页面

            if (ackGroupBlockConfig != null)
            {
                var ackGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == ackGroupBlockConfig.BlockId);

                RemoveRowFromTable(bgGroupIndexParamBase, ackGroupBlock, ackGroupBlockConfig.ParamId, groupContactBlock);
            }

            #endregion

            #region 转接页面

            var homeGroupBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8);
            if (homeGroupBlockConfig != null)
            {
                var homeGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == homeGroupBlockConfig.BlockId);

                RemoveRowFromTable(bgGroupIndexParamBase, homeGroupBlock, homeGroupBlockConfig.ParamId, groupContactBlock);
            }

            #endregion

            #region 组页面

            if (subGroupTypeConfig != null && subGroupParamConfig != null)
            {
                // The sub-group block comes from the Index 2 entry; Index 1 gives the group id
                // parameter and Index 2 the type parameter.
                var subGroupBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == subGroupTypeConfig.BlockId);
                RemoveRowFromSubGroup(bgGroupIndexParamBase, subGroupBlock, subGroupParamConfig.ParamId, subGroupTypeConfig.ParamId, groupContactBlock);
            }

            #endregion

            #region 缺席保护页面

            if (safeguardIdConfig != null)
            {
                var safeguardBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == safeguardIdConfig.BlockId);

                RemoveRowFromTable(bgGroupIndexParamBase, safeguardBlock, safeguardIdConfig.ParamId, groupContactBlock);
            }

            #endregion

            #region 一键通缺席应答

            if (oneTouchCallIdConfig != null && oneTouchTypeConfig != null)
            {
                var oneTouchCallBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == oneTouchCallIdConfig.BlockId);

                // One-touch rows that reference the group are reverted, not removed.
                UpdateOneTouchCall(bgGroupIndexParamBase, oneTouchCallBlock, oneTouchCallIdConfig.ParamId, oneTouchTypeConfig.ParamId, template);
            }

            #endregion
        }

        /// <summary>
        /// Reads three template parameters named by passive param config Index 0, 1 and 2. When the
        /// reset condition holds, it sets bggroupParam.Value to "0" and trunkParam.UiValue to the
        /// display text for "0", and returns all three; otherwise it returns an empty list.
        /// </summary>
        private List<ParamBase> UpdateEmergencyNumber(TemplateBase template, ComplexLink relation)
        {
            var result = new List<ParamBase>();
            var triggerPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var trunkPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var bggroupPassivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            if (trunkPassivity == null || triggerPassivity == null || bggroupPassivity == null)
            {
                return result;
            }


            var triggerParam = template.GetParamBase(trunkPassivity.ParamId, false);
            var trunkParam = template.GetParamBase(triggerPassivity.ParamId, false);
            var bggroupParam = template.GetParamBase(bggroupPassivity.ParamId, false);

            if (triggerParam == null || trunkParam == null || bggroupParam == null)
            {
                return result;
            }

            // For these two DialRuleType values the reset needs only trunkParam.Value "1"; for any
            // other type, TrunkCallNumNotInBackGroup.IsInBackGroup must also accept the trigger's
            // UiValue.
            if (triggerParam.DialRuleType == DialRuleType.ROUTPERSONANDTRUNK || triggerParam.DialRuleType == DialRuleType.GGROUPANDTURNK)
            {
                if (trunkParam.Value == 1.ToString())
                {
                    bggroupParam.Value = "0";
                    trunkParam.UiValue = trunkParam.GetUIValue("0");
                    result.Add(triggerParam);
                    result.Add(trunkParam);
                    result.Add(bggroupParam);
                }
            }
            else
            {
                if (trunkParam.Value == 1.ToString() && TrunkCallNumNotInBackGroup.IsInBackGroup(triggerParam.UiValue, template))
                {
                    bggroupParam.Value = "0";
                    trunkParam.UiValue = trunkParam.GetUIValue("0");
                    result.Add(triggerParam);
                    result.Add(trunkParam);
                    result.Add(bggroupParam);
                    return result;
                }
            }

            return result;
        }


        /// <summary>
        /// Scans every table of the sub-group Table2D. It removes rows whose type Value is "1" and
        /// whose group parameter matches the new group by the same Value/UiValue rule as
        /// RemoveRowFromTableEx.
        /// </summary>
        private void RemoveRowFromSubGroup(ParamBase bgGroupIndexParamBase, BlockData subGroupBlock, int id, int type, BlockData groupContactBlock)
        {
            //在组页面删除
            if (subGroupBlock != null && subGroupBlock.Table2D != null)
            {
                foreach (var table in subGroupBlock.Table2D.TableParams)
                {
                    var deleteRow = new List<int>();

                    for (int i = 0; i < table.Count; i++)
                    {
                        var groupparam = table.RowParams[i].GetParamByParamId(id);

                        var subtypeparam = table.RowParams[i].GetParamByParamId(type);

                        if (subtypeparam != null && groupparam != null)
                        {
                            if (subtypeparam.Value == (1.ToString()) && groupparam.UiAttachInformation == null
                                && groupparam.Value == bgGroupIndexParamBase.Value)
                            {
                                deleteRow.Add(i);
                            }
                            else if (subtypeparam.Value == (1.ToString()) && groupparam.UiAttachInformation != null
                                && groupparam.UiValue == bgGroupIndexParamBase.UiValue)
                            {
                                deleteRow.Add(i);
                            }
                        }
                    }
                    // Indexes are collected first and removed highest first, so earlier removals
                    // don't shift the rest: [1, 3] removes row 3, then row 1.
                    deleteRow.Reverse();
                    deleteRow.ForEach(x => table.RowParams.RemoveAt(x));
                }
            }
        }

        /// <summary>
        /// Updates the Table2D data template. The parameter found by subGroupType is set to "1".
        /// The one found by subGroupId gets DialIdType TrunkGroup plus the DialRuleType and Value
        /// of the first group-contact row's contact parameter.
        /// </summary>
        private void ResetSubGroupDataTemplate(BlockData subGroupBlock, BlockData groupContactBlock, int subGroupId, int subGroupType, int groupContactId)
        {
            // An empty group-contact table, or a first row without the contact parameter, leaves
            // the template unchanged.
            if (!groupContactBlock.Table.RowParams.Any())
            {
                return;
            }
            var row = groupContactBlock.Table.RowParams.FirstOrDefault();

            if (row == null)
            {
                return;
            }

            var groupContactParam = row.GetParamByParamId(groupContactId);

            if (groupContactParam == null)
            {
                return;
            }

            var type = subGroupBlock.Table2D.DataTemplate.GetParamByParamId(subGroupType);

            var one = 1.ToString();

            if (one != type.Value)
            {
                type.Value = one;
            }

            var id = subGroupBlock.Table2D.DataTemplate.GetParamByParamId(subGroupId) as ParamBase;

            id.DialIdType = DialIdType.TrunkGroup;
            id.DialRuleType = groupContactParam.DialRuleType;
            id.Value = groupContactParam.Value;
        }

        /// <summary>
        /// Handles blocks holding a single Table and blocks holding a Table2D, clearing every table
        /// of the latter; a null block does nothing.
        /// </summary>
        private void RemoveRowFromTable(ParamBase bgGroupIndexParamBase, BlockData targetBlock, int id, BlockData groupContactBlock)
        {
            if (targetBlock != null && targetBlock.Table != null)
            {
                RemoveRowFromTableEx(bgGroupIndexParamBase, targetBlock.Table, id);
            }

            if (targetBlock != null && targetBlock.Table2D != null)
            {
                (targetBlock.Table2D.TableParams.ToList()).ForEach(tp => RemoveRowFromTableEx(bgGroupIndexParamBase, tp, id));
            }
        }

        /// <summary>
        /// A row matches when its group parameter has no UiAttachInformation and its Value equals
        /// the new group's Value, or has UiAttachInformation and its UiValue equals the new group's
        /// UiValue. Matches are removed in reverse index order.
        /// </summary>
        private void RemoveRowFromTableEx(ParamBase bgGroupIndexParamBase, TableParam tableparam, int id)
        {
            var deleteRow = new List<int>();

            for (int i = 0; i < tableparam.Count; i++)
            {
                var groupparam = tableparam.RowParams[i].GetParamByParamId(id);

                if (groupparam != null)
                {
                    if (groupparam.UiAttachInformation == null
                        && groupparam.Value == bgGroupIndexParamBase.Value)
                    {
                        deleteRow.Add(i);
                    }
                    else if (groupparam.UiAttachInformation != null
                        && groupparam.UiValue == bgGroupIndexParamBase.UiValue)
                    {
                        deleteRow.Add(i);
                    }
                }
            }
            deleteRow.Reverse();
            deleteRow.ForEach(x => tableparam.RowParams.RemoveAt(x));
        }

        /// <summary>
        /// Walks the one-touch table and sends each row typed TrunkGroup whose group parameter
        /// matches the new group, by the same Value/UiValue rule, to RevertRowValue; rows without a
        /// type parameter are skipped.
        /// </summary>
        private void UpdateOneTouchCall(ParamBase bgGroupIndexParamBase, BlockData oneTouchCall, int id, int type, TemplateBase template)
        {
            if (bgGroupIndexParamBase == null || oneTouchCall == null || template == null)
            {
                return;
            }

            //在一键通缺席应答中还原引用该组的行
            foreach (var row in oneTouchCall.Table.RowParams)
            {
                var types = row.GetParamByParamId(type);

                if (types != null)
                {
                    var dialidtype = DialIdType.None;

                    // Enum.TryParse accepts a member name or numeric text; a value that is neither
                    // is logged with the parameter's AliasEn, and the row is skipped.
                    if (!Enum.TryParse(types.Value, out dialidtype))
                    {
                        LogBuilder.Logger.Warn(string.Format("{0} 不能解析成 DialIdType", types.AliasEn));
                        continue;
                    }

                    // Only rows typed TrunkGroup are compared; rows of other types are left alone.
                    if (dialidtype == DialIdType.TrunkGroup)
                    {
                        var groupparam = row.GetParamByParamId(id);

                        if (groupparam != null)
                        {
                            if (groupparam.UiAttachInformation == null
                                && bgGroupIndexParamBase.Value == groupparam.Value)
                            {
                                // The row is passed to UpdateRowValueHelper.RevertRowValue instead
                                // of being removed, so it stays in the table.
                                UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                            }
                            else if (groupparam.UiAttachInformation != null
                                && bgGroupIndexParamBase.UiValue == groupparam.UiValue)
                            {
                                UpdateRowValueHelper.Instance.RevertRowValue(template, row);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
