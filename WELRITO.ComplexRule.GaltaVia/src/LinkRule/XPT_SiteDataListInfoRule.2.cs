/*
 * Keeps three parameters attached to each TableParam of a 2D table block (passivity Index 0
 * channel, 1 slot, 2 system) in step with other blocks. SetQuickGPSChannel builds the channel
 * option list from the table's own rows, and SetQuickGPSSystemRange builds the system option list
 * from the rows of a separate range block. SetAttachPbEnable sets enabled states and forced values
 * from a digital flag parameter and the chosen channel's row. AppliedPassivityParamRule picks
 * which of these to run from args.Source and the block that changed. It always returns null, so
 * every effect is applied directly to the ParamBase objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    class XPT_SiteDataListInfoRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2075;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Srk4Data;
        }

        public override void SetSerialNumber()
        {
            this.SerialNumber = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any()) return null;

            // Initiative Index 3 names the digital block, 4 the table block whose Table2D holds
            // one TableParam per list entry, and 5 the system range block.
            InitiativeParam QuickGPSDigitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam QuickGPSSystemRangeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            InitiativeParam QuickGPSTableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            BlockData QuickGPSTableBlockData = BlockDataFactory.Instance.FindBlockData(QuickGPSTableConfig.BlockId, template);
            // Without the table block or its Table2D there is nothing to update, whatever the
            // source.
            if (QuickGPSTableBlockData == null || QuickGPSTableBlockData.Table2D == null) return null;
            if (args != null)
            {
                // Adding or deleting a whole table triggers no refresh.
                if (args.Source == UpdateSource.AddTable || args.Source == UpdateSource.DelTable) return null;
            }
            if (args == null)//加载数据
            {
                // Each table's channel range is rebuilt before SetAttachPbEnable reads that
                // table's channel Value. The system range is then built once, since
                // SetQuickGPSSystemRange itself loops over all tables.
                foreach (TableParam datalistTable in QuickGPSTableBlockData.Table2D.TableParams)
                {
                    SetQuickGPSChannel(datalistTable, relation, args, template);
                    SetAttachPbEnable(datalistTable, initiativeParamBases, relation, args, template);
                }
                SetQuickGPSSystemRange(relation, args, template);
            }
            else
            {
                if (args.Source == UpdateSource.ValueChanged)
                {
                    // An ordinary value change only re-evaluates the enabled states; no option
                    // lists are rebuilt.
                    foreach (TableParam datalistTable in QuickGPSTableBlockData.Table2D.TableParams)
                    {
                        SetAttachPbEnable(datalistTable, initiativeParamBases, relation, args, template);
                    }
                }
                else if (args.Source == UpdateSource.BP_ValueChanged || args.Source == UpdateSource.Load)
                {
                    // A change in the digital or table block rebuilds channels and enabled states,
                    // and a change in the system range block rebuilds the system list. If the
                    // block ids coincide, both branches run.
                    if (args.GetBlockId() == QuickGPSDigitalConfig.BlockId || args.GetBlockId() == QuickGPSTableConfig.BlockId)
                    {
                        foreach (TableParam datalistTable in QuickGPSTableBlockData.Table2D.TableParams)
                        {
                            SetQuickGPSChannel(datalistTable, relation, args, template);
                            SetAttachPbEnable(datalistTable, initiativeParamBases, relation, args, template);
                        }
                    }
                    if (args.GetBlockId() == QuickGPSSystemRangeConfig.BlockId)
                    {
                        SetQuickGPSSystemRange(relation, args, template);
                    }
                }
                else if (args.Source == UpdateSource.SetParamCover)
                {
                    // Under SetParamCover, only the system range block is special-cased; a cover
                    // on any other block refreshes every table.
                    if (args.GetBlockId() == QuickGPSSystemRangeConfig.BlockId)
                    {
                        SetQuickGPSSystemRange(relation, args, template);
                    }
                    else
                    {
                        foreach (TableParam datalistTable in QuickGPSTableBlockData.Table2D.TableParams)
                        {
                            SetQuickGPSChannel(datalistTable, relation, args, template);
                            SetAttachPbEnable(datalistTable, initiativeParamBases, relation, args, template);
                        }
                    }
                }
                else if (args.Source == UpdateSource.DataListRow || args.Source == UpdateSource.BatchSet)
                {
                    // For row edits and batch sets, blocks other than the range block and the
                    // table block are ignored.
                    if (args.GetBlockId() == QuickGPSSystemRangeConfig.BlockId)
                    {
                        SetQuickGPSSystemRange(relation, args, template);
                    }
                    else if (args.GetBlockId() == QuickGPSTableConfig.BlockId)
                    {
                        foreach (TableParam datalistTable in QuickGPSTableBlockData.Table2D.TableParams)
                        {
                            SetQuickGPSChannel(datalistTable, relation, args, template);
                            SetAttachPbEnable(datalistTable, initiativeParamBases, relation, args, template);
                        }
                    }
                }
                else if (args.Source == UpdateSource.AddDataListRow)
                {
                    // For an added row, only the new TableParam gets its channel and enabled
                    // state, while the system range is reapplied to every table.
                    var res = args as AddTableArgs;
                    if (res.GetBlockId() != QuickGPSTableConfig.BlockId)
                        return null;
                    SetQuickGPSChannel(res.AddTable, relation, args, template);
                    SetQuickGPSSystemRange(relation, args, template);
                    SetAttachPbEnable(res.AddTable, initiativeParamBases, relation, args, template);
                }
            }

            // Null is returned on every path; callers see no list of updated parameters.
            return null;
        }

        /// <summary>
        /// Builds a key-to-label map with "0" mapped to the localized "None" and key i mapped to
        /// row i-1's range Value. For example, range rows "A","B","C" give
        /// {"0":None,"1":A,"2":B,"3":C}. The map becomes the range of every table's system
        /// parameter.
        /// </summary>
        private void SetQuickGPSSystemRange(ComplexLink relation, BaseSourceArgs args,TemplateBase template)
        {
            InitiativeParam QuickGPSTableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            BlockData QuickGPSTable = BlockDataFactory.Instance.FindBlockData(QuickGPSTableConfig.BlockId, template);
            PassivityParam QuickGPSSystemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam QuickGPSSystemRangeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            BlockData QuickGPSTableBlockData = BlockDataFactory.Instance.FindBlockData(QuickGPSSystemRangeConfig.BlockId, template);
            // The variable named QuickGPSTableBlockData here holds the Index 5 system range block,
            // while QuickGPSTable holds the Index 4 table block.
            if (QuickGPSTableBlockData == null || QuickGPSTableBlockData.Table == null || QuickGPSTable == null) return;
            Dictionary<string, string> QuickGPSSystemRangeDic = new Dictionary<string, string> ();
            QuickGPSSystemRangeDic.Add("0", LanguagePackage.FindKey("None"));
            // i runs from 1 to Count, so keys are 1-based row numbers matching the stored system
            // value.
            for (int i = 1; i < QuickGPSTableBlockData.Table.RowParams.Count + 1; i++)
            {
                ParamBase QuickGPSSystemRange = QuickGPSTableBlockData.Table.RowParams[i - 1].GetParamByParamId(QuickGPSSystemRangeConfig.ParamId);
                QuickGPSSystemRangeDic.Add(i.ToString(), QuickGPSSystemRange.Value);
            }
            foreach (var item in QuickGPSTable.Table2D.TableParams)
            {
                var bd = item.AttachedData;
                ParamBase QuickGPSSystemPb = bd.FirstOrDefault(x => x.Id == QuickGPSSystemConfig.ParamId);
                if (args != null)
                {
                    if (args.Source == UpdateSource.BP_ValueChanged || args.Source == UpdateSource.Load)
                    {
                        if (args.GetBlockId() == QuickGPSSystemRangeConfig.BlockId)
                        {
                            // When the range block itself changed, the stored key is re-derived
                            // from the displayed label. With the rows above, a UiValue of "B"
                            // becomes "2"; if "B" was removed, the value falls back to "0".
                            if (QuickGPSSystemRangeDic.ContainsValue(QuickGPSSystemPb.UiValue))
                            {
                                QuickGPSSystemPb.SetRamValue(QuickGPSSystemRangeDic.FirstOrDefault(x => x.Value.Equals(QuickGPSSystemPb.UiValue)).Key.ToString(), false);
                            }
                            else
                            {
                                QuickGPSSystemPb.SetRamValue("0", false);
                            }
                        }
                    }
                }
                // The range is applied after any remap, so the remapped key is among the new
                // options.
                QuickGPSSystemPb.SetRange(QuickGPSSystemRangeDic, true);
            }
        }

        private void SetAttachPbEnable(TableParam DataListTable, ICollection<ParamBase> initiativeParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            #region "initiativeconfig"
            InitiativeParam QuickGPSTableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            InitiativeParam QuickGPS_digitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            #endregion

            #region "passvityconfig"
            PassivityParam QuickGPSChannelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam QuickGPSSlotConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            PassivityParam QuickGPSSystemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            #endregion
            
            ParamBase QuickGPS_digitalPb = initiativeParamBases.FirstOrDefault(x => x.Id == QuickGPS_digitalConfig.ParamId);
            ParamBase QuickGPSChannelPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSChannelConfig.ParamId);
            ParamBase QuickGPSSlotPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSSlotConfig.ParamId);
            ParamBase QuickGPSSystemPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSSystemConfig.ParamId);
            // If any of the three attached parameters is absent from this table, it is left
            // untouched.
            if (QuickGPSChannelPb == null || QuickGPSSlotPb == null || QuickGPSSystemPb == null) return; 
            // A digital flag Value of "0" locks all three parameters and resets channel and system
            // to "0"; the slot keeps its current value.
            if (QuickGPS_digitalPb.Value.Equals("0"))
            {
                QuickGPSChannelPb.Enable = false;
                QuickGPSChannelPb.SetRamValue("0", false);
                QuickGPSSystemPb.Enable = false;
                QuickGPSSystemPb.SetRamValue("0", false);
                QuickGPSSlotPb.Enable = false;
                
                return;
            }
            else
            {
                if (!QuickGPSChannelPb.Value.Equals("0"))
                {
                    // A non-zero channel value is a 1-based row number into this table, so channel
                    // "2" reads the table column of RowParams[1].
                    ParamBase QuickGPSTablePb = DataListTable.RowParams[int.Parse(QuickGPSChannelPb.Value) - 1].GetParamByParamId(QuickGPSTableConfig.ParamId);
                    QuickGPSChannelPb.Enable = true;
                    QuickGPSSystemPb.Enable = true;
                    // If the chosen row's table column is "3", the slot is forced to "1" and
                    // locked; any other value leaves the slot editable.
                    if (QuickGPSTablePb.Value.Equals("3"))
                    {
                        QuickGPSSlotPb.SetRamValue("1", false);
                        QuickGPSSlotPb.Enable = false;
                        return;
                    }
                    else
                    {
                        QuickGPSSlotPb.Enable = true;
                        return;
                    }
                }
                else
                {
                    // Channel "0" with the flag on leaves all three editable.
                    QuickGPSChannelPb.Enable = true;
                    QuickGPSSystemPb.Enable = true;
                    QuickGPSSlotPb.Enable = true;
                }
            }
        }
        
        /// <summary>
        /// Builds the channel option map with "0" mapped to "None" and key i for each 1-based row
        /// whose table column is "1" or "3". That row's analog channel Value is used as a 1-based
        /// row index into the digital block, and the label is read from there. Rows typed
        /// "1","2","3" give keys "0","1","3"; row 2 has no option.
        /// </summary>
        private void SetQuickGPSChannel(TableParam DataListTable, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            PassivityParam QuickGPSChannelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            #region "initiativeconfig"
            InitiativeParam QuickGPSTableConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);

            InitiativeParam QuickGPSDigitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            #endregion
            Dictionary<string, string> QuickGPSChannelDic = new Dictionary<string, string>();
            InitiativeParam QuickGPS_xptAnalogChannelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
            // This entry is taken by list position 3, not by Index 3 as QuickGPSDigitalConfig is,
            // so the two match only when the collection is ordered by Index.
            var QuickGPS_xPTanalogChannelInitiativeConfig = relation.InitiativeParamCollection[3];
            BlockData QuickGPSDigitalBlockData = BlockDataFactory.Instance.FindBlockData(QuickGPS_xPTanalogChannelInitiativeConfig.BlockId, template);
            QuickGPSChannelDic.Add("0", LanguagePackage.FindKey("None"));
            for (int i = 1; i < DataListTable.RowParams.Count + 1; i++)
            {
                ParamBase QuickGPS_xptTablePb = DataListTable.RowParams[i - 1].GetParamByParamId(QuickGPSTableConfig.ParamId);
                if (QuickGPS_xptTablePb.Value.Equals("1") || QuickGPS_xptTablePb.Value.Equals("3"))
                {
                    ParamBase QuickGPS_XptAnalogChannelPb = DataListTable.RowParams[i - 1].GetParamByParamId(QuickGPS_xptAnalogChannelConfig.ParamId);
                    ParamBase QuickGPS_xptAnalogChannelDataPb = QuickGPSDigitalBlockData.Table.RowParams[int.Parse(QuickGPS_XptAnalogChannelPb.Value) - 1].GetParamByParamId(QuickGPS_xPTanalogChannelInitiativeConfig.ParamId);
                    // A row whose looked-up label parameter is null is left out of the options.
                    if (QuickGPS_xptAnalogChannelDataPb != null)
                    {
                        QuickGPSChannelDic.Add(i.ToString(), QuickGPS_xptAnalogChannelDataPb.Value);
                    }
                }
            }
            ParamBase QuickGPSChannelPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSChannelConfig.ParamId);
            if (args != null)
            {
                // && binds tighter than ||, so the condition is SetParamCover on the table block,
                // or any Load or BP_ValueChanged. The inner check then limits the remap to the
                // table or digital block.
                if (args.Source == UpdateSource.SetParamCover && args.GetBlockId() == QuickGPSTableConfig.BlockId || (args.Source == UpdateSource.Load || args.Source == UpdateSource.BP_ValueChanged))
                {
                    if (args.GetBlockId() == QuickGPSTableConfig.BlockId || args.GetBlockId() == QuickGPSDigitalConfig.BlockId)
                    {
                        // The displayed label is mapped back to its current row key, so a channel
                        // keeps pointing at the same label after rows shift; an unknown label
                        // resets to "0".
                        if (QuickGPSChannelDic.ContainsValue(QuickGPSChannelPb.UiValue))
                        {
                            QuickGPSChannelPb.SetRamValue(QuickGPSChannelDic.FirstOrDefault(x => x.Value.Equals(QuickGPSChannelPb.UiValue)).Key.ToString(), false);
                        }
                        else
                        {
                            QuickGPSChannelPb.SetRamValue("0", false);
                        }
                    }
                }
            }
            // The rebuilt range is applied for every source, including load with no args.
            QuickGPSChannelPb.SetRange(QuickGPSChannelDic, true);
        }
    }
}
