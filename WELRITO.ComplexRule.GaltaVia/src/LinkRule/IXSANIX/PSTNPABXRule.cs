/*
 * Reacts to a change of the phone dial mode parameter by asking the user to confirm, then cleans
 * up dependent tables. If the user cancels, the parameter is reassigned its changed value and the
 * passive parameters come back without edits. If the user accepts and the mode is "0", rows whose
 * dial mode is "3" or "4" are removed from two tables. The removed rows' original positions,
 * grouped by sub-table name, are then used to remove matching rows from a third table. Matching
 * rows in a fourth table are reset to fixed values, and a transfer parameter set to "3" or "4" has
 * its companion parameter reconfigured. Sub-tables emptied by removal get one default row, so none
 * is left empty.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Link rule 2096 for IXSANIX. When the phone dial mode changes, the user confirms, and then
    /// DATA(3) and FAX(4) entries are removed or reset in the linked tables.
    /// </summary>
    public class PSTNPABXRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2096;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike OTARRule, a null args is also rejected here, because only the BaseHgc source
            // does any work.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null
                || !relation.PassivityParamCollection.Any() || args == null)
            {
                return null;
            }

            if (args.Source == UpdateSource.BaseHgc)
            {
                ValueChangedArgs changedArgs = args as ValueChangedArgs;
                // Initiative index 0 is the dial mode parameter. Its Value is read after the
                // prompt to choose the cleanup.
                ParamBase phoneDialParamban = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                //弹出用户确认提示
                MessageEventArgs msgEventArg = new MessageEventArgs(LanguagePackage.FindKey("PhoneDialChangeMsg"), MessageTypeEnum.Question);
                // The handler is expected to set IsCancel on this same args object, which is
                // checked right after.
                OnMessageHandler(msgEventArg);

                //用户取消变化，而且保证一定是“关联变化”引起的值变动才返回
                if (msgEventArg.IsCancel)
                {
                    //这块不能return null,要让联动引擎默认设置一下，因为通过赋值的方式，使得前端UI组件进行重新绑定，从而使关联组件变化
                    phoneDialParamban.Value = changedArgs.ChangedValue;
                    return passivityParamBases;
                }

                // Accepting passes the dial mode's current Value on, and only "0" triggers any
                // table edits.
                return DealPSTNPABX(phoneDialParamban.Value, passivityParamBases, relation, template);//用户选择您 引起的联动关系改变
            }
            // Sources other than BaseHgc return the passive parameters unchanged.
            return passivityParamBases;
        }

        /// <summary>
        /// Each table is found by the BlockId of passive relation indexes 0 to 3, and the columns
        /// inside rows are found by the ParamIds of indexes 0 to 8. The order matters, because the
        /// second table fills the dictionary that the third table reads.
        /// </summary>
        private ICollection<ParamBase> DealPSTNPABX(string CustomizedPhoneDialPBValue, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            TemplateBase template)
        {
            //根据内部号码方式是否为 DATA(3)、FAX(4)
            //替换成默认选项
            if ("0" == CustomizedPhoneDialPBValue) //手工添加拨号方式
            {
                //1.01.05_PSTN_ABX静态拨号方式表
                BlockData Table = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
                #region 1.01.05_PSTN_ABX静态拨号方式表
                // A table that is not found or has no rows is skipped, and the later steps still
                // run.
                if (Table != null && Table.Table != null && Table.Table.RowParams != null)
                {
                    //拨号方式
                    for (int i = 0; i < Table.Table.RowParams.Count;)
                    {
                        var tableRowParam = Table.Table.RowParams[i].GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
                        if (tableRowParam != null)
                        {
                            if (tableRowParam.Value == "3" || tableRowParam.Value == "4")
                            {
                                // After a removal, i is not advanced, so the row that shifts into
                                // position i is checked next. For example, values [1,3,4,2] leave
                                // [1,2].
                                Table.Table.RowParams.RemoveAt(i);
                                continue;
                            }
                        }
                        i++;
                    }
                }
                #endregion

                //1.02.01_PSTN_ABX内线组号分配表
                Dictionary<string, List<string>> dicKeyIdxValues = new Dictionary<string, List<string>>();
                BlockData Table2d = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId, template, false);
                #region 1.02.01_PSTN_ABX内线组号分配表
                if (Table2d != null && Table2d.Table2D != null && Table2d.Table2D.TableParams != null)
                {
                    //外线分组号（1-16）
                    for (int i = 0; i < Table2d.Table2D.TableParams.Count; i++)
                    {
                        TableParam tableParam = Table2d.Table2D.TableParams[i];
                        // rowIndex counts every visited row, removed or kept, so it records each
                        // row's original zero-based position while j only moves past kept rows.
                        int rowIndex = 0;
                        //内线分组号（reg组号 1-64）
                        for (int j = 0; j < tableParam.RowParams.Count; rowIndex++)
                        {
                            var tableRowParam = tableParam.RowParams[j].GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
                            if (tableRowParam != null)
                            {
                                if (tableRowParam.Value == "3" || tableRowParam.Value == "4")
                                {
                                    if (!dicKeyIdxValues.ContainsKey(tableParam.Name))
                                    {
                                        dicKeyIdxValues.Add(tableParam.Name, new List<string>());
                                    }
                                    // For example, in a sub-table with values [2,3,1,4], positions
                                    // "1" and "3" are recorded under its Name and rows [2,1]
                                    // remain.
                                    dicKeyIdxValues[tableParam.Name].Add(rowIndex.ToString());
                                    tableParam.RowParams.RemoveAt(j);
                                    continue;
                                }
                            }
                            j++;
                        }
                        // A sub-table emptied by the removals gets one default row.
                        if (tableParam.RowParams.Count == 0)
                        {
                            tableParam.AddSimpleDefaultRows(1);
                        }
                    }
                }
                #endregion

                //3_PSTN_ABX内线数据业务配置表
                BlockData Table3d = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).BlockId, template, false);
                #region 3_PSTN_ABX内线数据业务配置表
                // Uses the positions collected from the previous table. Nothing is removed here if
                // that table had no "3" or "4" rows.
                if (Table3d != null && Table3d.Table2D != null && Table3d.Table2D.TableParams != null)
                {
                    for (int i = 0; i < Table3d.Table2D.TableParams.Count; i++)
                    {
                        //reg组号（1-64）
                        TableParam tableParam = Table3d.Table2D.TableParams[i];
                        for (int j = 0; j < tableParam.RowParams.Count;)
                        {
                            //内线分组号（reg组号 1-64）
                            var tableRowParam = tableParam.RowParams[j].GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

                            //业务类别标识
                            var tableRowXParam = tableParam.RowParams[j].GetParamByParamId(
                                relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 8).ParamId);

                            // The row's index-8 UiValue must equal a recorded sub-table Name, and
                            // its index-2 Value must equal one of that sub-table's recorded
                            // positions. For example, key "G1" with list ["1","3"] removes rows
                            // whose index-2 value is "1" or "3".
                            if (dicKeyIdxValues.ContainsKey(tableRowXParam.UiValue) && dicKeyIdxValues[tableRowXParam.UiValue].Contains(tableRowParam.Value))
                            {
                                tableParam.RowParams.RemoveAt(j);
                            }
                            else
                            {
                                j++;
                            }
                        }

                        // As with the previous table, an emptied sub-table gets one default row.
                        if (tableParam.RowParams.Count == 0)
                        {
                            tableParam.AddSimpleDefaultRows(1);
                        }
                    }
                }
                #endregion

                //1.03.01_PSTN_ABX数据业务配置表
                BlockData Table4D = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).BlockId, template, false);
                #region 1.03.01_PSTN_ABX数据业务配置表
                // Rows in this table are never removed: a matching row keeps its place and has its
                // index 3, 4 and 5 fields overwritten.
                if (Table4D != null && Table4D.Table != null && Table4D.Table.RowParams != null)
                {
                    for (int i = 0; i < Table4D.Table.RowParams.Count; i++)
                    {
                        RowItemParam rowItemParam = Table4D.Table.RowParams[i];

                        //reg组号（1-64）
                        ParamBase RegGroupParamBase = rowItemParam.GetParamByParamId(
                            relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);

                        if (RegGroupParamBase != null)
                        {
                            // Only a "3" or "4" in the index-3 field triggers the reset. A row
                            // without that field is skipped.
                            if (RegGroupParamBase.Value == "3" || RegGroupParamBase.Value == "4")
                            {
                                RegGroupParamBase.Value = "255";
                                rowItemParam.GetParamByParamId(
                                   relation.PassivityParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId).Value = "FF FF FF FF FF FF FF FF FF FF FF FF";
                                rowItemParam.GetParamByParamId(
                                   relation.PassivityParamCollection.FirstOrDefault(x => 5 == x.Index).ParamId).Value = "255";
                            }
                        }
                    }
                }
                #endregion

                // Index 6 is a single passive parameter. When it holds "3" or "4", the index-7
                // parameter is switched to a digits-only dial-number field with a fixed default.
                ParamBase TransferSet = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                if (TransferSet != null && (TransferSet.Value == "3" || TransferSet.Value == "4"))
                {
                    ParamBase TransferTone = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 7 == x.Index).ParamId);
                    TransferTone.UiType = ParamUiType.DialNumber;
                    TransferTone.RegexString = "^[0-9]+$";
                    TransferTone.DialIdType = DialIdType.Id3;
                    TransferTone.DialRuleType = DialRuleType.Rule2;
                    TransferTone.UiValue = "010001";
                }
            }
            // Dial modes other than "0" reach here with no changes made.
            return passivityParamBases;
        }
    }
}
