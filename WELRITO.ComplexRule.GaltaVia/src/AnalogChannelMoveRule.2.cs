/*
 * Keeps cycle numbers and channel references in related parameter blocks in step with an analog
 * channel table after one of its rows is moved up or down. AppliedPassivityBlockRule finds the
 * active channel block and reads parameter and block ids from the relation's indexed entries. It
 * then runs four steps in order on the passive blocks. Two Applide2DRule passes swap cycle numbers
 * in 2D tables, and ApplideDesignatedParamRule and ApplideEmergencyRule rebuild channel choice
 * lists from the row aliases and remap the selected values. All edits are made in place and the
 * entry method returns null on every path, with a stored number always equal to the row index plus
 * the parameter's Min.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule;

using DotNet.Language;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    class AnalogChannelMoveRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            // Fixed link type number, paired with LinkProductType.AnalogChannelMove returned by
            // GetProdcutType.
            return 2018;

        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AnalogChannelMove;
        }

        /// <summary>
        /// 被动关系参数应用
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityBlockDatas">被动参数</param>
        /// <param name="relation">关系</param>
        /// <param name="args">变更源</param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
    ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
             ComplexLink relation,
            BaseSourceArgs args,
             TemplateBase template = null)
        {



            // When any input is null or either collection is empty, nothing is applied, and the
            // caller gets the same null as after a successful run.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            //获取主动参数所在的Block
            var analogChannelBlock = DataManager.BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);

            // The active channel block is looked up by the BlockId of initiative entry Index 0
            // within the given template, not taken from passivityBlockDatas; without it none of
            // the steps can run.
            if (analogChannelBlock == null)
            {
                return null;
            }

            //获取参数Id
            int analogChannelAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // Passive param entries Index 1 to 5 supply ids that are passed to the steps below by
            // position, so what matters is which parameter each id fills in the called method, not
            // its local name.
            int anologIndexId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int designatedParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int scanTXId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int EBRId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int analogEmergencyModelId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;


            //协同参数Block
            var passivityBlockDataList_1 = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);    //收 多周期表格
            // Passive blocks are matched by ID against block entries Index 0, 1 and 3; an
            // unmatched entry leaves null, and the step that receives it returns early.
            var passivityBlockDataList_2 = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 1).BlockId);    //收 参数表
            var passivityBlockDataList_3 = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 3).BlockId);    //发 参数表


            //被动关系中的四个参数Id
            int anologBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            // ParamId of block entries Index 0 to 3 gives the cycle or channel parameter each
            // passive block works on.
            int designedBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int emergencyBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int ebrBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            //主被动关系应用
            this.Applide2DRule(analogChannelBlock, analogChannelAliasId, passivityBlockDataList_1, anologBlockId, scanTXId, args);
            // Both 2D passes react to the same move: first the multi-cycle table with scanTXId as
            // its validity column, then the parameter table with EBRId.
            this.Applide2DRule(analogChannelBlock, analogChannelAliasId, passivityBlockDataList_2, designedBlockId, EBRId, args);

            // Here anologIndexId fills scanTxModeId, emergencyBlockId fills indexId and
            // designatedParamId fills typeId.
            this.ApplideDesignatedParamRule(analogChannelBlock, analogChannelAliasId, passivityBlockDataList_2, anologIndexId, emergencyBlockId, designatedParamId, args);
            // Gets the block matched by entry Index 3, reading the switch mode from
            // analogEmergencyModelId and the channel from ebrBlockId.
            this.ApplideEmergencyRule(analogChannelBlock, analogChannelAliasId, passivityBlockDataList_3, analogEmergencyModelId, ebrBlockId, args);

            // Results live in the edited passive parameters, so no block collection is handed
            // back.
            return null;

        }

        /// <summary>
        /// 二维表协同规则处理方法
        /// </summary>
        /// <param name="analogChannelBlock">主动Block</param>
        /// <param name="analogChannelAliasId">协同的主动参数Id</param>
        /// <param name="passivityBlock">被动Block</param>
        /// <param name="indexId">协同的被动参数Id</param>
        /// <param name="typeId">与之表示在一张表的设定量化类型</param>
        private void Applide2DRule(
    BlockData analogChannelBlock,
    int analogChannelAliasId,
    BlockData passivityBlock,
    int indexId,
    int typeId,
                BaseSourceArgs args)

        {
            // Like the other steps, a missing table, row list or args ends this step silently with
            // nothing changed.
            if (analogChannelBlock is null || analogChannelBlock.Table is null || analogChannelBlock.Table.RowParams is null)
            {
                return;
            }

            if (passivityBlock is null || passivityBlock.Table2D is null || passivityBlock.Table2D.TableParams is null)
            {
                return;
            }


            if (args is null)
            {
                return;
            }



            // -1 marks an update source other than a move; such events leave the 2D tables
            // unchanged.
            var currentRowIndex = -1;



            switch (args.Source)
            {
                case UpdateSource.TableMoveUp:
                    {
                        var vm = args as TableMoveUpArgs;
                        if (vm is null || vm.CurrentTable is null)
                        {
                            return;
                        }

                        // On a move up the swap position is the row's index plus one, e.g.
                        // GetIndex 2 gives 3.
                        currentRowIndex = vm.CurrentTable.GetIndex(vm.CurrentRow) + 1;
                        break;
                    }
                case UpdateSource.TableMoveDown:
                    {
                        var vm = args as TableMoveDownArgs;
                        if (vm is null || vm.CurrentTable is null)
                        {
                            return;
                        }

                        // On a move down it is the index minus one, e.g. GetIndex 2 gives 1.
                        currentRowIndex = vm.CurrentTable.GetIndex(vm.CurrentRow) - 1;
                        break;
                    }
            }

            // Also catches a move down reported at index 0, which yields -1.
            if (currentRowIndex < 0)
            {
                return;
            }

            // 协同二维表
            foreach (var table in passivityBlock.Table2D.TableParams)
            {
                // Each 2D sub-table is renumbered separately; null or empty ones are skipped.
                if (table is not null && table.RowParams is not null && table.RowParams.Any())
                {
                    // 周期信息
                    var indexRowItem = table.RowParams.FirstOrDefault(x => x is not null);
                    // The first non-null row's Min for the cycle param is the offset between row
                    // positions and stored cycle values, and it is used for every row of this
                    // sub-table.
                    int minValue = Convert.ToInt32(indexRowItem.GetParamByParamId(indexId).Min);
                    //循环表格有效数据行中有效的行（设定量化 1 为有效）
                    var effectiveIndexs = table.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1");

                    //将当前行数据暂存
                    var currentRow = effectiveIndexs.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue).ToString());

                    // Only rows whose validity param Value is exactly "1" take part; currentRow is
                    // the valid row whose cycle value equals currentRowIndex plus minValue,
                    // matched as a decimal string.
                    switch (args.Source)
                    {
                        case UpdateSource.TableMoveUp:
                            {
                                // A return here or below exits the whole method, so later
                                // sub-tables are left untouched as well.
                                if (currentRowIndex <= 0)
                                {
                                    return;
                                }

                                var indexRowItemWhere = table.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1");
                                // beforeRow is found before currentRow is renumbered; looking it
                                // up afterwards would match currentRow itself.
                                var beforeRow = indexRowItemWhere.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue - 1).ToString());

                                if (currentRow is not null)
                                {
                                    // The two values are swapped: with minValue 1 and
                                    // currentRowIndex 3, the row holding "4" gets "3" and the row
                                    // holding "3" gets "4"; a side that was not found is skipped.
                                    currentRow.GetParamByParamId(indexId).Value = (currentRowIndex + minValue - 1).ToString();
                                }

                                if (beforeRow is not null)
                                {
                                    beforeRow.GetParamByParamId(indexId).Value = (currentRowIndex + minValue).ToString();

                                }

                                break;
                            }
                        case UpdateSource.TableMoveDown:
                            {
                                // The upper bound is the active channel table's row count, not the
                                // row count of this sub-table.
                                if (currentRowIndex >= analogChannelBlock.Table.RowParams.Count)
                                {
                                    return;
                                }
                                var indexRowItemWhere = table.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1");
                                var nextRow = indexRowItemWhere.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue + 1).ToString());

                                if (currentRow is not null)
                                {
                                    // Mirror of the move-up swap: with minValue 1 and
                                    // currentRowIndex 1, "2" becomes "3" and "3" becomes "2".
                                    currentRow.GetParamByParamId(indexId).Value = (currentRowIndex + minValue + 1).ToString();
                                }

                                if (nextRow is not null)
                                {
                                    nextRow.GetParamByParamId(indexId).Value = (currentRowIndex + minValue).ToString();

                                }

                                break;

                            }
                        default:
                            {
                                return;
                            }
                    }
                }
            }

        }

        /// <summary>
        /// 指定参数关系规则处理方法
        /// </summary>
        /// <param name="analogChannelBlock">模拟通道表格</param>
        /// <param name="analogChannelAliasId">别名ID</param>
        /// <param name="passivityBlock">指定参数</param>
        /// <param name="scanTxModeId">扫描尾响序列方式ID</param>
        /// <param name="indexId">指定参数ID</param>
        /// <param name="typeId">设定量化类型ID</param>
        /// <param name="args"></param>
        private void ApplideDesignatedParamRule(
    BlockData analogChannelBlock,
    int analogChannelAliasId,
    BlockData passivityBlock,
    int scanTxModeId,
    int indexId,
    int typeId,
                BaseSourceArgs args)
        {
            // Same guards as the 2D rule; a missing piece leaves every sub-table unchanged.
            if (analogChannelBlock is null || analogChannelBlock.Table is null || analogChannelBlock.Table.RowParams is null)
            {
                return;
            }

            if (passivityBlock is null || passivityBlock.Table2D is null || passivityBlock.Table2D.TableParams is null)
            {
                return;
            }


            if (args is null)
            {
                return;
            }

            //获取指定参数中的“最小”周期信息
            var minValue = Convert.ToInt32(passivityBlock.Table2D.TableParams.FirstOrDefault().AttachedData.FirstOrDefault(x => x.Id == indexId).Min);

            // 主动链表数据
            Dictionary<string, string> dictNumberCode = new Dictionary<string, string>();

            // minValue comes from the first sub-table's AttachedData. The dictionary maps each
            // row's number (row index plus minValue) to its alias display text, e.g. aliases A, B,
            // C with minValue 1 give "1" to A, "2" to B and "3" to C.
            for (int i = 0; i < analogChannelBlock.Table.RowParams.Count; i++)
            {
                var item = analogChannelBlock.Table.RowParams[i];
                // A null row is skipped but still uses up its number, so later rows keep
                // index-based keys.
                if (item is not null)
                {
                    var alias = item.GetParamByParamId(analogChannelAliasId);
                    if (alias is null)
                    {
                        // The first row without the alias param ends the list; rows after it get
                        // no entry.
                        break;
                    }

                    if (!dictNumberCode.ContainsKey((i + minValue).ToString()))
                    {
                        dictNumberCode.Add((i + minValue).ToString(), alias.UiValue);
                    }
                }
            }

            var attachDataTemplate = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == indexId);
            var quantiztionTypeTemplate = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == typeId);
            // The template for new sub-table entries gets the new choices only when the template's
            // own validity value is "1".
            if (attachDataTemplate is not null && quantiztionTypeTemplate is not null && quantiztionTypeTemplate.Value == "1")
            {
                attachDataTemplate.SetRange(dictNumberCode);
            }

            //使用指定参数ID取当前值
            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam is not null && tableParam.AttachedData is not null)
                {
                    var attachDataParamStx = tableParam.AttachedData.FirstOrDefault(x => x.Id == scanTxModeId);
                    var attachDataParamIndex = tableParam.AttachedData.FirstOrDefault(x => x.Id == indexId);
                    var attachDataPaTyperamType = tableParam.AttachedData.FirstOrDefault(x => x.Id == typeId);

                    // A sub-table entry missing any of the three params is left as it is.
                    if (attachDataParamIndex is not null && attachDataPaTyperamType is not null && attachDataParamStx is not null)
                    {
                        //设定量化类别有效性判断
                        if (attachDataPaTyperamType.Value != "1")
                        {
                            continue;
                        }

                        //根据摸拟通道链表判断是否选择当前摸拟通道，清除无效参数
                        if (attachDataParamStx.Value == "2")
                        {
                            // Scan mode "2" keeps the selection by alias text. The current UiValue
                            // is looked up among the aliases and its new number stored, so after B
                            // moves from row 1 to row 0 with minValue 1 the value becomes "1". An
                            // alias no longer listed falls back to minValue, the first row.
                            attachDataParamIndex.Value = dictNumberCode.ContainsValue(attachDataParamIndex.UiValue) ? dictNumberCode.FirstOrDefault(x => x.Value == attachDataParamIndex.UiValue).Key.ToString() : minValue.ToString();
                        }
                        else
                        {
                            // Any other scan mode resets the number to the param's DefaultValue.
                            attachDataParamIndex.Value = attachDataParamIndex.DefaultValue;
                        }

                        // The choice list is replaced after the value is set, whichever branch
                        // ran.
                        attachDataParamIndex.SetRange(dictNumberCode);

                    }

                }

            }
        }

        /// <summary>
        /// 紧急模拟话路规则处理方法
        /// </summary>
        /// <param name="analogChannelBlock">模拟通道表格</param>
        /// <param name="analogChannelAliasId">别名ID</param>
        /// <param name="passivityBlock">紧急模拟切换分配</param>
        /// <param name="analogEmergencyModelId">紧急模式ID</param>
        /// <param name="indexId">紧急通道ID</param>
        /// <param name="args"></param>
        private void ApplideEmergencyRule(
            BlockData analogChannelBlock,
            int analogChannelAliasId,
            BlockData passivityBlock,
            int analogEmergencyModelId,
            int indexId,
                BaseSourceArgs args)
        {
            // The list starts with key "0" for the localized current-channel text, added before
            // the guards so it comes ahead of every row number.
            Dictionary<string, string> dictNumberCode = new Dictionary<string, string>();
            string currentStr = LanguagePackage.FindKey("CurrentChanel");
            dictNumberCode.Add("0", currentStr);
            if (analogChannelBlock is null || analogChannelBlock.Table is null || analogChannelBlock.Table.RowParams is null)
            {
                return;
            }

            if (passivityBlock is null || passivityBlock.Params is null)
            {
                return;
            }


            if (args is null)
            {
                return;
            }

            //获取指定参数中的“最小”周期信息
            var minValue = Convert.ToInt32(passivityBlock.Params.FirstOrDefault(x => x.Id == indexId).Min);

            // 主动链表数据

            for (int i = 0; i < analogChannelBlock.Table.RowParams.Count; i++)
            {
                var item = analogChannelBlock.Table.RowParams[i];
                if (item is not null)
                {
                    var alias = item.GetParamByParamId(analogChannelAliasId);
                    if (alias is null)
                    {
                        break;
                    }

                    // The key check matters here: when minValue is 0, row 0 maps to "0", which
                    // already holds the current-channel entry, so row 0's alias is not listed.
                    if (!dictNumberCode.ContainsKey((i + minValue).ToString()))
                    {
                        dictNumberCode.Add((i + minValue).ToString(), alias.UiValue);
                    }
                }
            }


            //使用切换模式参数ID取当前值
            ParamBase attachDataParamMode = passivityBlock.Params.FirstOrDefault(x => x.Id == analogEmergencyModelId);
            ParamBase attachDataParamIndex = passivityBlock.Params.FirstOrDefault(x => x.Id == indexId);
            // Both the switch mode and the channel param are looked up in the block's plain
            // Params, not in a 2D table.
            if (attachDataParamIndex is null || attachDataParamMode is null)
            {
                return;
            }

            //判断本地话路信号时才能进行切换
            if (attachDataParamMode.Value != "1")
            {
                // Only mode "1" allows remapping; any other mode leaves both the value and the
                // choice list unchanged.
                return;
            }

            // Same alias-based remap as in ApplideDesignatedParamRule: a text not found in the
            // list falls back to minValue, and the new list is set afterwards.
            attachDataParamIndex.Value = dictNumberCode.ContainsValue(attachDataParamIndex.UiValue) ? dictNumberCode.FirstOrDefault(x => x.Value == attachDataParamIndex.UiValue).Key.ToString() : minValue.ToString();
            attachDataParamIndex.SetRange(dictNumberCode);

        }
    }
}
