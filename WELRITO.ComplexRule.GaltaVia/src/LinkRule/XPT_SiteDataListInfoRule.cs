/*
 * Keeps three per-table attached parameters of a two-dimensional data-list block in step with the
 * initiative blocks they depend on: a channel selector, a slot selector and a system selector.
 * AppliedPassivityParamRule looks at the update source and the block that changed, then calls up
 * to three helpers. SetQuickGPSChannel and SetQuickGPSSystemRange rebuild dropdown ranges from
 * table rows. SetAttachPbEnable then sets which selectors are enabled and forces some values. All
 * results are written straight onto the parameters, so the override always returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;


namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 对应产品特性：GPS HOLDOVER
    /// </summary>
    class XPT_SiteDataListInfoRule : ComlpexRuleBase
    {
        /// <summary>
        /// 返回规则的类型ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            // Type ID that identifies this linkage rule among the other complex rules.
            return 2075;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GLINK;
        }

        /// <summary>
        /// 设置关联规则执行序号
        /// </summary>
        public override void SetSerialNumber()
        {
            // Execution order of this rule among linkage rules. It is fixed at 1.
            this.SerialNumber = 1;
        }

        /// <summary>
        /// 联动效验回写被动block对应参数值
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input collection skips the rule. Only PassivityParamCollection is
            // checked here, not InitiativeParamCollection, which the lookups below depend on.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || initiativeParamBases.Any() == false || passivityParamBases.Any() == false || relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            {
                return null;
            }
            //QuickGPS_Channel
            InitiativeParam QuickGPSChannelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3); //index应与Param.GData.xml中的"PAR_QUICKGPS_PORT"的index一致
            //QuickGPS_System
            InitiativeParam QuickGPSSystemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            //QuickGPS_digital
            InitiativeParam QuickGPS_digitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);

            // The block holding the per-table data is located through the initiative entry with
            // Index 4. Every helper walks the TableParams of this block's Table2D.
            BlockData passQuickGPSBlock = BlockDataFactory.Instance.FindBlockData(QuickGPS_digitalConfig.BlockId, template);

            // With no block or no Table2D there are no tables to update, so nothing is done.
            if (passQuickGPSBlock == null || passQuickGPSBlock.Table2D == null)
            {
                return null;
            }

            if (args != null)
            {
                // Status sync and plain Update sources make no linkage changes at all.
                if (args.Source == UpdateSource.Status_Sync ||args.Source == UpdateSource.Update)
                {
                    return null;
                }
            }

            //使用方语言加载时处理
            if (args == null)
            {
                // Load with no args rebuilds everything. Each table's channel range is refreshed
                // before its enable state, because SetAttachPbEnable reads the channel value as a
                // row number.
                foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
                {
                    SetQuickGPSChannel(DataListTable, relation, args, template);
                    SetAttachPbEnable(DataListTable, initiativeParamBases, relation, args, template);
                }
                // The system range is built once and covers every table, so it runs outside the
                // per-table loop.
                SetQuickGPSSystemRange(relation, args, template);

            }
            //被动初始化，联动之前已经初始化过一遍被动参数，重新设置一遍
            if (args != null && args.Source == UpdateSource.InitPassivity)
            {
                // On passive initialization only the enable states and forced values are
                // reapplied. Ranges are left as they are.
                foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
                {
                    SetAttachPbEnable(DataListTable, initiativeParamBases, relation, args, template);
                }
            }
            //Edit值改变
            else if (args != null && (args.Source == UpdateSource.GeneralEdit || args.Source == UpdateSource.PasteDataTable))
            {
                // An edit on the Index 3 or Index 4 block can change which rows qualify as
                // channels, so both channel ranges and enable states are refreshed.
                if (args.GetBlockId() == QuickGPSChannelConfig.BlockId || args.GetBlockId() == QuickGPS_digitalConfig.BlockId)
                {
                    foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
                    {
                        SetQuickGPSChannel(DataListTable, relation, args, template);
                        SetAttachPbEnable(DataListTable, initiativeParamBases, relation, args, template);
                    }
                }
                // An edit on the Index 5 block changes the text the system range offers.
                if (args.GetBlockId() == QuickGPSSystemConfig.BlockId)
                {
                    SetQuickGPSSystemRange(relation, args, template);
                }
            }
            //加载Group时
            else if (args != null && args.Source == UpdateSource.GroupLoad)
            {
                // During group load, a load of the Index 5 block only needs the system range. A
                // load of any other block refreshes the channel ranges and enable states.
                if (args.GetBlockId() == QuickGPSSystemConfig.BlockId)
                {
                    SetQuickGPSSystemRange(relation, args, template);
                }
                else
                {
                    foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
                    {
                        SetQuickGPSChannel(DataListTable, relation, args, template);
                        SetAttachPbEnable(DataListTable, initiativeParamBases, relation, args, template);
                    }
                }
            }
            //数据表添加profile
            else if (args != null && (args.Source == UpdateSource.AddRow || args.Source == UpdateSource.PasteDataRow))
            {
                // When a row is added or pasted into the Index 5 block, the system list grows.
                // When the row goes into the Index 4 block, each table's channel list and enable
                // state change instead.
                if (args.GetBlockId() == QuickGPSSystemConfig.BlockId)
                {
                    SetQuickGPSSystemRange(relation, args, template);
                }
                else if (args.GetBlockId() == QuickGPS_digitalConfig.BlockId) //Digital输入源
                {
                    foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
                    {
                        SetQuickGPSChannel(DataListTable, relation, args, template);
                        SetAttachPbEnable(DataListTable, initiativeParamBases, relation, args, template);
                    }
                }
            }
            //数据表添加Channel       
            else if (args != null && args.Source == UpdateSource.AddTable)
            {
                AddTableArgs addargs = args as AddTableArgs;
                // Only a table added to the Index 4 block triggers this linkage. Only the new
                // table is handled for channel and enable, while the system range is rebuilt for
                // all tables.
                if (addargs.GetBlockId() != QuickGPS_digitalConfig.BlockId) //执行联动的只有SyncInput
                {
                    return null;
                }
                //改变初始值的联动
                SetQuickGPSChannel(addargs.AddTable, relation, args, template);
                SetQuickGPSSystemRange(relation, args, template);
                SetAttachPbEnable(addargs.AddTable, initiativeParamBases, relation, args, template);

            }
            // Null is returned on every path because the changes have already been written
            // directly onto the parameters.
            return null;
        }

        //设置QuickGPS System显示范围
        private void SetQuickGPSSystemRange(ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            // Here Index 4 gives the data-list block and Index 5 gives the block whose rows supply
            // the system names. The per-table system selector is the passivity entry with Index 2.
            InitiativeParam QuickGPS_digitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            BlockData passQuickGPSBlock = BlockDataFactory.Instance.FindBlockData(QuickGPS_digitalConfig.BlockId, template);
            PassivityParam QuickGPSSystemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam QuickGPSChannelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            BlockData InitQuickGPSChannelBlock = BlockDataFactory.Instance.FindBlockData(QuickGPSChannelConfig.BlockId, template);

            // If the source block or its table is missing, the range is left as it is.
            if (InitQuickGPSChannelBlock == null || InitQuickGPSChannelBlock.Table == null || passQuickGPSBlock == null)
            {
                return;
            }

            // Key "0" is the localized None entry. Keys from "1" upward are 1-based row numbers of
            // the source table. For example, rows named "A" and "B" give {"0":None, "1":"A",
            // "2":"B"}. Keys are plain counters, so Add never meets a duplicate key, though
            // duplicate names are allowed.
            Dictionary<string, string> Quickrange = new Dictionary<string, string>();
            Quickrange.Add("0", LanguagePackage.FindKey("None"));
            for (int index = 1; index < InitQuickGPSChannelBlock.Table.RowParams.Count + 1; index++)
            {
                ParamBase quickpb = InitQuickGPSChannelBlock.Table.RowParams[index - 1].GetParamByParamId(QuickGPSChannelConfig.ParamId);
                Quickrange.Add(index.ToString(), quickpb.Value);
            }

            // Every table gets the same range.
            foreach (TableParam DataListTable in passQuickGPSBlock.Table2D.TableParams)
            {
                ParamBase QuickGPSSystemPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSSystemConfig.ParamId);

                //RamValue值变化
                if (args != null)
                {
                    // The stored value is remapped only when the Index 5 block was edited or
                    // pasted. These are the only cases where row names or order can shift under a
                    // key.
                    if (args.Source == UpdateSource.GeneralEdit || args.Source == UpdateSource.PasteDataTable)
                    {
                        if (args.GetBlockId() == QuickGPSChannelConfig.BlockId)
                        {
                            // The match is made on the displayed text, not the key, so a selection
                            // follows its name when rows move. For example, if "B" moves from row
                            // 2 to row 1, the stored value becomes "1". When names are duplicated,
                            // the first matching key wins.
                            if (Quickrange.ContainsValue(QuickGPSSystemPb.UiValue))
                            {
                                QuickGPSSystemPb.SetRamValue(Quickrange.FirstOrDefault(x => x.Value.Equals(QuickGPSSystemPb.UiValue)).Key.ToString(), false);
                            }
                            else
                            {
                                // A name that no longer exists falls back to None.
                                QuickGPSSystemPb.SetRamValue("0", false);
                            }
                        }
                    }
                }
                // The range is set after the value has been remapped.
                QuickGPSSystemPb.SetRange(Quickrange);
            }
        }

        //设置关联参数QuickGPS Slot和QuickGPS System使能
        private void SetAttachPbEnable(TableParam DataListTable, ICollection<ParamBase> initiativeParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            //QuickGPS_digital
            InitiativeParam QuickGPS_digitalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //QuickGPS_sig
            InitiativeParam QuickGPSSignalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            PassivityParam QuickChannelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            //QuickGPS_Slot
            PassivityParam QuickGPSSlotConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            //QuickGPS_System
            PassivityParam QuickGPSSystemConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            //QuickGPS_digital
            ParamBase digitalPb = initiativeParamBases.FirstOrDefault(x => x.Id == QuickGPS_digitalConfig.ParamId);
            // The three selectors live in the table's AttachedData. If any of them is absent, the
            // table is skipped.
            ParamBase QuickGPSChannelPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickChannelConfig.ParamId);
            ParamBase QuickGPSSlotPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSSlotConfig.ParamId);
            ParamBase QuickGPSSystemPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSSystemConfig.ParamId);

            if (QuickGPSChannelPb == null || QuickGPSSlotPb == null || QuickGPSSystemPb == null)
            {
                return;
            }

            //使能
            //当QuickGPS_digital为None时，QuickGPS_Channel和QuickGPS_System都为None禁用，QuickGPS_Slot只显示Auto正常范围值
            if (digitalPb.Value.Equals("0"))
            {
                // When the Index 0 initiative value is "0", channel and system are disabled and
                // reset to "0". Slot is only disabled and keeps its value.
                QuickGPSChannelPb.Enable = false;
                QuickGPSChannelPb.SetRamValue("0", false);
                QuickGPSSystemPb.Enable = false;
                QuickGPSSystemPb.SetRamValue("0", false);
                QuickGPSSlotPb.Enable = false;
            }
            else
            {
                // A nonzero channel value is a 1-based row number of this same table. It matches
                // the keys built by SetQuickGPSChannel, so value "2" reads the signal parameter of
                // row index 1.
                if (!QuickGPSChannelPb.Value.Equals("0"))
                {
                    //判断QuickGPS_sig是否为1588
                    ParamBase passQuickGPSSignalPb = DataListTable.RowParams[int.Parse(QuickGPSChannelPb.Value) - 1].GetParamByParamId(QuickGPSSignalConfig.ParamId);
                    // Once a channel is chosen, channel and system are always editable. Only the
                    // slot's state depends on the row's signal value.
                    QuickGPSChannelPb.Enable = true;
                    QuickGPSSystemPb.Enable = true;
                    // Signal "3" forces the slot to value "1" and locks it. Any other signal
                    // leaves the slot editable with its current value.
                    if (passQuickGPSSignalPb.Value.Equals("3"))
                    {
                        // 当QuickGPS_sig为1588时,QuickGPS_Slot强制为Auto模式，锁死不可编辑
                        QuickGPSSlotPb.SetRamValue("1", false);
                        QuickGPSSlotPb.Enable = false;

                    }
                    else
                    {
                        QuickGPSSlotPb.Enable = true;
                    }
                }
                else
                {
                    // With channel still at None, all three selectors stay editable.
                    QuickGPSChannelPb.Enable = true;
                    QuickGPSSystemPb.Enable = true;
                    QuickGPSSlotPb.Enable = true;
                }
            }
        }

        //设置Quick Channel显示范围
        private void SetQuickGPSChannel(TableParam DataListTable, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            // Here Index 4 is the signal parameter and Index 7 is the per-row slot parameter. The
            // block used for names comes from position 3 in InitiativeParamCollection, not from
            // the entry whose Index is 3.
            PassivityParam QuickGPSChannelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam QuickGPSSignalConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            InitiativeParam QuickGPSSlotConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            Dictionary<string, string> Quickrange = new Dictionary<string, string>();


            //QuickGPSSlotPb
            InitiativeParam QuickGPSSlotPb = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);

            //InputSlot
            InitiativeParam InitInputSlotConfig = relation.InitiativeParamCollection[3];
            //SynchInput
            BlockData SynchInput = BlockDataFactory.Instance.FindBlockData(InitInputSlotConfig.BlockId, template);

            //填充下拉列表
            Quickrange.Add("0", LanguagePackage.FindKey("None"));
            // Only rows whose signal is "1" or "3" become channel choices, keyed by their 1-based
            // row number, so keys can have gaps. For example, rows with signals "1", "0", "3" give
            // keys "0", "1", "3".
            for (int index = 1; index < DataListTable.RowParams.Count + 1; index++)
            {
                ParamBase sigpb = DataListTable.RowParams[index - 1].GetParamByParamId(QuickGPSSignalConfig.ParamId);
                if (sigpb.Value.Equals("1") || sigpb.Value.Equals("3"))
                {
                    ParamBase QuickGPSSlotSyncInputPb = DataListTable.RowParams[index - 1].GetParamByParamId(QuickGPSSlotPb.ParamId);
                    // The row's slot value is itself a 1-based row number in the SynchInput table.
                    // The shown name is read from that row.
                    ParamBase Channelpb = SynchInput.Table.RowParams[int.Parse(QuickGPSSlotSyncInputPb.Value) - 1].GetParamByParamId(InitInputSlotConfig.ParamId);
                    // A row whose name parameter is not found is left out of the list.
                    if (Channelpb != null)
                    {
                        Quickrange.Add(index.ToString(), Channelpb.Value);
                    }
                }
            }

            // The channel selector whose range is rebuilt is the passivity entry with Index 0.
            ParamBase QuickGPSChannelPb = DataListTable.AttachedData.FirstOrDefault(x => x.Id == QuickGPSChannelConfig.ParamId);

            //RamValue值变化
            if (args != null)
            {
                // The value is remapped on group load of the signal block, or on edit or paste. In
                // every case the changed block must be the signal or slot block, since only these
                // move entries between keys.
                if ((args.Source == UpdateSource.GroupLoad && args.GetBlockId() == QuickGPSSignalConfig.BlockId) || (args.Source == UpdateSource.GeneralEdit || args.Source == UpdateSource.PasteDataTable))
                {
                    if (args.GetBlockId() == QuickGPSSignalConfig.BlockId || args.GetBlockId() == QuickGPSSlotConfig.BlockId)
                    {
                        // As for the system selector, the match is made by displayed text, so the
                        // channel keeps its name even if its row number changes. A name that is
                        // gone resets the value to None.
                        if (Quickrange.ContainsValue(QuickGPSChannelPb.UiValue))
                        {
                            QuickGPSChannelPb.SetRamValue(Quickrange.FirstOrDefault(x => x.Value.Equals(QuickGPSChannelPb.UiValue)).Key.ToString(), false);
                        }
                        else
                        {
                            QuickGPSChannelPb.SetRamValue("0", false);
                        }
                    }
                }
            }
            // The range is applied after the value has been remapped. SetAttachPbEnable, which
            // runs next in the caller, then reads this value as a row number.
            QuickGPSChannelPb.SetRange(Quickrange);
        }
    }
}
