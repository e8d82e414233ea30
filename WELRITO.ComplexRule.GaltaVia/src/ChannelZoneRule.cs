/*
 * Keeps two channel tables (the errLogCfg block and the errLogCfg_Digital block) in step with the
 * zone tables of the zoneCfg 2D block, on S35 models only. Each channel row holds its chosen zone
 * as a zone-table index: param 6999 in errLogCfg rows and 7000 in the other table. Each zone row
 * points back through param 135, a one-based channel row number, and param 136, a channel type of
 * "0" or "1". The param rule moves a zone row when a channel row's zone cell changes. The block
 * rule either fills the zone choice lists and writes zone indexes back into channel rows (null
 * args), or creates zone rows for newly added channel rows. Every zone row change is passed on to
 * ComplexLinkService as delete, virtual-update and batch-add arguments.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class ChannelZoneRule : ComlpexRuleBase
    {
        
        public override int GetLinkType()
        {
            return 20142;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35;
        }

        /// <summary>
        /// Returns the passive params unchanged after any move, or null when an input is null or
        /// empty, the args are not a row change, or the model is not S35.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
                                                                             ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || args == null)
            {
                return null;
            }
            
            // Only a row-change event carries the current row and table used below, so any other
            // args type ends the rule.
            RowChangedArgs changeRowArgs = args as RowChangedArgs;
            if (changeRowArgs == null)
            {
                return null;
            }

            #region S35b3/b7

            if (!ModelNumberHelper.IsS35(template.ModelNumber))  
            {
                return null;
            }

            // The value read here is an index into the full zoneCfg table list, or "65535" when no
            // zone is chosen.
            ParamBase changedCellParamBase = changeRowArgs.CurrentRow.GetParamByParamId(changeRowArgs.CurrentTable.BlockID == (int)BlockIDType.errLogCfg ? 6999 : 7000);

            // Zone rows refer to channel rows by one-based position, so channel row 0 is stored as
            // "1". A row missing from the table gives IndexOf -1 and the text "0".
            string cachedRowIndex = (changeRowArgs.CurrentTable.RowParams.IndexOf(changeRowArgs.CurrentRow) + 1).ToString();
            // Channel type "0" stands for the errLogCfg table and "1" for the other table. It is
            // compared with attached param 6908 on zone tables and written to param 136 on zone
            // rows.
            string channelType = changeRowArgs.CurrentTable.BlockID == (int)BlockIDType.errLogCfg ? "0" : "1";
            Table2dParam zoneCfgTableParam2d = BlockDataFactory.Instance.FindBlockData((int)BlockIDType.zoneCfg, template, false).Table2D; 
            bool foundInZone = false;
            // Only visible zone tables of the same channel type are searched. First throws if a
            // table has no attached 6908 param.
            foreach (TableParam currentWorkingTableParam in zoneCfgTableParam2d.TableParams.Where(x=> x.AttachedData.First(m => m.Id == 6908).Value == channelType && x.Visiable).ToList())
            {
                // This is the position in the whole table list, not in the filtered one, because
                // the channel's zone cell stores that full index. For example, the third table
                // gives "2".
                string rowIndexCache = zoneCfgTableParam2d.TableParams.IndexOf(currentWorkingTableParam).ToString();
                RowItemParam currentWorkingRow = currentWorkingTableParam.RowParams.FirstOrDefault(x => x.GetParamByParamId(135).Value == cachedRowIndex);
                if (currentWorkingRow != null)
                {
                    foundInZone = true;
                    // If the zone cell already names this table, nothing changes and the scan goes
                    // on. Because foundInZone is set, the add after the loop is also skipped.
                    if(changedCellParamBase.Value != rowIndexCache)
                    {
                        // This method does not take the old row out of RowParams itself. It passes
                        // the link service a one-row batch delete at the row's position.
                        List<int> deleteFromIndex = new List<int>() { currentWorkingTableParam.RowParams.IndexOf(currentWorkingRow) };
                        ComplexLinkService.Instance.TryAppliedLink(template, new BatchDeleteRowArgs(deleteFromIndex, new List<RowItemParam>() { currentWorkingRow }, currentWorkingTableParam));
                        // "65535" means no zone, so the old zone row is dropped and no new one is
                        // added.
                        if (changedCellParamBase.Value == "65535")
                        {
                            break;
                        }

                        //新增行
                        TableParam targetZoneTableParam = zoneCfgTableParam2d.TableParams[System.Convert.ToInt32(changedCellParamBase.Value)];
                        // The target table is the zone cell's value used as a full-list index; for
                        // example "3" picks the fourth zone table. The new row is a deep copy of
                        // the 2D table's row template, with its back-reference and channel type
                        // filled in.
                        RowItemParam newRow = zoneCfgTableParam2d.DataTemplate.DeepClone();
                        ParamBase newRowIndexParam = newRow.GetParamByParamId(135);
                        ParamBase newrRowStatusParam = newRow.GetParamByParamId(136);
                        newRowIndexParam.Value = cachedRowIndex;
                        newrRowStatusParam.Value = channelType;
                        targetZoneTableParam.RowParams.Add(newRow);                        
                        
                        //增加更新虚表
                        List<RowItemParam> rowItemParams = new List<RowItemParam>() { newRow };
                        // The virtual refresh for the target table is requested before the
                        // batch-add notice for the single new row.
                        ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(targetZoneTableParam));
                        ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(rowItemParams.Count, targetZoneTableParam, rowItemParams));
                        // After the zone row has been moved, no other zone table is searched.
                        break;
                    }                    
                }
            }
            // Runs when no visible zone table of this type held a row for this channel row and a
            // zone is chosen. The steps match the move above, with no delete. For example,
            // errLogCfg row 2 set to "1" gives zone table 1 a row with 135 = "2" and 136 = "0".
            if (!foundInZone && changedCellParamBase.Value != "65535")
            {
                TableParam targetZoneTableParam = zoneCfgTableParam2d.TableParams[System.Convert.ToInt32(changedCellParamBase.Value)];
                RowItemParam newRow = zoneCfgTableParam2d.DataTemplate.DeepClone();
                newRow.GetParamByParamId(135).Value = cachedRowIndex;
                newRow.GetParamByParamId(136).Value = channelType;
                targetZoneTableParam.RowParams.Add(newRow);
                List<RowItemParam> rowItemParams = new List<RowItemParam>() { newRow };
                ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(targetZoneTableParam));
                ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(rowItemParams.Count, targetZoneTableParam, rowItemParams));
            }
            #endregion

            return passivityParamBases;
        }

        /// <summary>
        /// Returns an empty list after handling null or BatchAddRowArgs args. It returns null for
        /// missing inputs, other args types, non-S35 models and background-added batches.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
                                                                             ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Null args are let through on purpose and lead to the initialization branch below.
            if (args != null && !(args is BatchAddRowArgs))
            {
                return null;
            }

            #region S35b3/b7

            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            
            BlockData zoneBlockData = BlockDataFactory.Instance.FindBlockData((int)BlockIDType.zoneCfg, template, false);
            if (args == null)
            {
                BlockData digitalBlockData = BlockDataFactory.Instance.FindBlockData((int)BlockIDType.errLogCfg, template, false);
                BlockData analogBlockData = BlockDataFactory.Instance.FindBlockData((int)BlockIDType.errLogCfg_Digital, template, false);
                // Each channel table's DataTemplate is added to its copied row list, so rows
                // created later already carry the zone choices and the disabled state.
                List<RowItemParam> digitalRows = new List<RowItemParam>(digitalBlockData.Table.RowParams);
                digitalRows.Add(digitalBlockData.Table.DataTemplate);
                List<RowItemParam> msgRows = new List<RowItemParam>(analogBlockData.Table.RowParams);
                msgRows.Add(analogBlockData.Table.DataTemplate);

                // errLogCfg rows get the type "0" zones in param 6999, and the other table's rows
                // get the type "1" zones in param 7000.
                SetChannelZoneRange(zoneBlockData.Table2D, digitalRows, 6999, "0", template);
                SetChannelZoneRange(zoneBlockData.Table2D, msgRows, 7000, "1", template);
                // Runs after the ranges are set, so zone indexes from existing zone rows overwrite
                // the channel cells that were just checked.
                SyncZoneChannelIndex(zoneBlockData.Table2D, digitalBlockData.Table, analogBlockData.Table);
            }
            if (args is BatchAddRowArgs)
            {
                BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                int id6999 = batchAddRowArgs.CurrentTable.BlockID == (int)BlockIDType.errLogCfg ? 6999 : 7000;              
                // The first added row decides both the background check and the target zone for
                // the whole batch.
                RowItemParam tagRow = batchAddRowArgs.AddRows.FirstOrDefault();
                // A tagged first row makes the rule return null instead of an empty list.
                if (tagRow.Tag != null && tagRow.Tag.ToString() == "isBackgroundAdded")//when load from datasensor file, ignore handle list.
                {
                    return null;
                }
                else
                {
                    ParamBase tagRowZoneParam = tagRow.GetParamByParamId(id6999);
                    // When the first row has no zone, no zone rows are created for any row in the
                    // batch.
                    if (tagRowZoneParam.Value == "65535")
                    {
                        return new List<BlockData>();
                    }
                    TableParam targetZoneTableParam = zoneBlockData.Table2D.TableParams[System.Convert.ToInt32(tagRowZoneParam.Value)];
                    List<RowItemParam> addedZoneRows = new List<RowItemParam>();
                    foreach (var item in batchAddRowArgs.AddRows)
                    {
                        // A row is used when the first row has no tag at all, or when its own tag
                        // is not "isBackgroundAdded".
                        if (tagRow.Tag == null || (item.Tag.ToString() != "isBackgroundAdded"))
                        {
                            // The position is looked up in the channel table, which already holds
                            // the added rows, and is then stored one-based. For example, index 4
                            // becomes "5".
                            int cachedRowIndex = batchAddRowArgs.CurrentTable.RowParams.IndexOf(item);
                            RowItemParam newRow = zoneBlockData.Table2D.DataTemplate.DeepClone();

                            ParamBase newRowIndexParam = newRow.GetParamByParamId(135);
                            ParamBase newrRowStatusParam = newRow.GetParamByParamId(136);
                            newRowIndexParam.Value = (cachedRowIndex + 1).ToString();
                            newrRowStatusParam.Value = batchAddRowArgs.CurrentTable.BlockID == (int)BlockIDType.errLogCfg ? "0" : "1";//标记：通道1或通道2

                            targetZoneTableParam.RowParams.Add(newRow);
                            addedZoneRows.Add(newRow);
                        }
                    }

                    //增加更新虚表
                    List<RowItemParam> rowItemParams = new List<RowItemParam>(addedZoneRows);
                    ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(targetZoneTableParam));
                    ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(rowItemParams.Count, targetZoneTableParam, rowItemParams));
                }
            }

            return new List<BlockData>();
            #endregion
        }
        /// <summary>
        /// For each visible zone table, every zone row's param 135 selects a channel row (the
        /// one-based value minus one) in the table of that zone's type. That row's zone cell is
        /// then set to the zone table's full-list index. For example, a zone table at index 2 of
        /// type "1" holding a row with 135 = "3" sets analogTable row 2's param 7000 to "2". A
        /// value of "0" or one past the end throws.
        /// </summary>
        private void SyncZoneChannelIndex(Table2dParam table2D, TableParam digitalTable, TableParam analogTable)
        {
            for (int index = 0; index < table2D.TableParams.Count; index++)
            {
                TableParam currentTableParam2d = table2D.TableParams[index];
                if (currentTableParam2d.Visiable)
                {
                    string channelType = currentTableParam2d.AttachedData.First(x => x.Id == 6908).Value;
                    TableParam targetTableParam = channelType == "0" ? digitalTable : analogTable;
                    int id6909 = channelType == "0" ? 6999 : 7000;
                    foreach (RowItemParam row in currentTableParam2d.RowParams)
                    {
                        ParamBase currentWorkingRowIndexParamBase = row.GetParamByParamId(135);                        
                        targetTableParam.RowParams[System.Convert.ToInt32(currentWorkingRowIndexParamBase.Value) - 1].GetParamByParamId(id6909).Value = index.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Builds the allowed choices for regionId as "65535", labeled with the "None" language
        /// key, plus each visible zone table of channelType, keyed by its full-list index and
        /// labeled with its name. Each row's value that is not among these choices is reset to
        /// "65535". On S35B3 models the cell is also disabled.
        /// </summary>
        private void SetChannelZoneRange(Table2dParam table2D, List<RowItemParam> channelRows, int regionId, string channelType, TemplateBase template)
        {
            Dictionary<string, string> maxValueDic = new Dictionary<string, string>() { { "65535", LanguagePackage.FindKey("None") } };
            foreach (TableParam tableParam in table2D.TableParams.Where(x => x.AttachedData.First(m => m.Id == 6908).Value == channelType && x.Visiable))
            {
                maxValueDic.Add(table2D.TableParams.IndexOf(tableParam).ToString(), tableParam.Name);
            }

            foreach (RowItemParam rowItem in channelRows)
            {
                ParamBase regionParamBase = rowItem.GetParamByParamId(regionId);
                regionParamBase.SetRange(maxValueDic, true);
                if (!maxValueDic.ContainsKey(regionParamBase.Value))
                {
                    regionParamBase.Value = "65535";
                }

                //S35B3 区域编号 根据规则必须是选择通道时候才联动赋值会修改，否则无权限不可修改
                if (ModelNumberHelper.IsS35B3(template.ModelNumber))                
                {
                    regionParamBase.Enable = false;
                }
            }
        }
    }
}
