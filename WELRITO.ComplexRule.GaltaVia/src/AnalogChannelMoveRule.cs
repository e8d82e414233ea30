/*
 * Keeps channel references in dependent blocks consistent when a row of the analog channel table
 * is moved up or down. AppliedPassivityBlockRule resolves the channel table and the parameter and
 * block ids from the link's index slots. It then runs three passes against that same channel
 * table. Applide2DRule swaps the stored position numbers of the two exchanged rows in two 2D
 * tables, and ApplideDesignatedParamRule rebuilds the position-to-alias choice list for attached
 * data and re-points mode "2" entries by alias. ApplideEmergencyRule does the same for one
 * emergency parameter, with an extra "0" current-channel entry. A position number is always a row
 * index plus the position field's Min.
 */
using System;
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
    /// <summary>
    /// 模拟通道上移下移联动
    /// </summary>
    internal class AnalogChannelMoveRule : ComlpexRuleBase
    {

        /// <summary>
        /// Identifies this rule by the AnalogChannelMoveRule link kind, cast to int.
        /// </summary>
        public override int GetLinkType()
        {
            return (int) ProductComplexLink.AnalogChannelMoveRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.SRP3276;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
           TemplateBase template = null)
        {
            // Any missing or empty input ends the rule with no result. The rule returns null on
            // every path and edits the passivity blocks in place.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
              !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // The channel table is looked up through the block of initiative slot 0, not taken
            // from initiativeParamBases. Each FirstOrDefault(...) member access here assumes the
            // relation defines that slot, since a missing slot makes it throw.
            var initiativeTableData =
              BlockDataFactory.Instance.FindBlockData(
                 relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
            if (initiativeTableData == null)
            {
                return null;
              }
            var analogChannelAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // Passivity parameter slots 1 to 5 supply the mode, flag and position ids used below.
            var analogModelId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var forwardSendValueId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var backSendValueId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            var stateValueId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            var emergencyModelId =
                relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            // Passivity block slots 0, 1 and 3 pick the target blocks out of passivityBlockDatas.
            // A block absent from that collection gives null, which each helper treats as nothing
            // to do.
            var moveParamBase = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);
            var moveTableBase = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 1).BlockId);
            var emergencyParamBase = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 3).BlockId);

            // The block slots also carry parameter ids. Slots 0 and 1 name the position fields of
            // the two 2D tables, slot 2 the position field of the slot 1 block's attached data,
            // and slot 3 the position field of the emergency block.
            var indexId =
                relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var typeId =
                 relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var poleParamId =
                 relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var signalParamId =
                 relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            

            //2D
            Applide2DRule(initiativeTableData, analogChannelAliasId, moveParamBase, indexId, backSendValueId,
              args);

            // The slot 1 block is processed twice, its 2D rows here and its attached data in the
            // next call, each time with its own position and flag ids.
            Applide2DRule(initiativeTableData, analogChannelAliasId, moveTableBase, typeId, stateValueId,
              args);

            ApplideDesignatedParamRule(initiativeTableData, analogChannelAliasId, moveTableBase, analogModelId,
                         poleParamId, forwardSendValueId, args);

            ApplideEmergencyRule(initiativeTableData, analogChannelAliasId,emergencyParamBase,emergencyModelId,signalParamId,
                    args);//must keep work last
            return null;
        }




        /// <summary>
        /// Exchanges the position numbers of the moved row and its neighbour in every table of a 2D
        /// block. indexId names the field holding a position and typeId the flag field; only rows
        /// whose flag is "1" are touched.
        /// </summary>
        private void Applide2DRule(BlockData analogChannelBlock, int analogChannelAliasId, BlockData passivityBlock, int indexId, int typeId,
           BaseSourceArgs args)
        {
            if (analogChannelBlock == null || analogChannelBlock.Table == null || analogChannelBlock.Table.RowParams == null)
            {
                return;
            }
            if (passivityBlock == null || passivityBlock.Table2D == null || passivityBlock.Table2D.TableParams == null)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            // currentRowIndex is one after the row's index in CurrentTable for a move up and one
            // before it for a move down. For example, a row at index 2 gives 3 after a move up and
            // 1 after a move down.
            int currentRowIndex = -1;
            switch (args.Source)
            {
                case UpdateSource.TableMoveUp://上移
                    {
                        var rowArgs = args as TableMoveUpArgs;
                        if (rowArgs == null || rowArgs.CurrentTable == null)
                        {
                            return;
                        }
                        currentRowIndex = rowArgs.CurrentTable.GetIndex(rowArgs.CurrentRow) + 1;

                    }
                    break;
                case UpdateSource.TableMoveDown://下移
                    {
                        var rowArgs = args as TableMoveDownArgs;
                        if (rowArgs == null || rowArgs.CurrentTable == null)
                        {
                            return;
                        }
                        currentRowIndex = rowArgs.CurrentTable.GetIndex(rowArgs.CurrentRow) - 1;
                    }
                    break;
                default:
                    return;

            }
            // A move down from index 0 gives -1, so nothing is changed.
            if (currentRowIndex < 0)
            {
                return;
            }
          
            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam == null || tableParam.RowParams == null || !tableParam.RowParams.Any())
                {
                    continue;
                }
                // Min is read from the first non-null row's position field and is used for every
                // row of this table.
                var temp = tableParam.RowParams.FirstOrDefault(x => x != null);
                var min = Convert.ToInt32(temp.GetParamByParamId(indexId).Min);

                // The row at the current position and its neighbour are both found before either
                // is written, so the swap cannot re-match a row it has just changed. Only the
                // first flagged row at each position is swapped.
                var currentPb = tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1").FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + min).ToString());
          
                switch (args.Source)
                {
                    case UpdateSource.TableMoveUp:
                        {
                            // Index 0 has no row above it. This return leaves the method, so later
                            // tables are skipped too.
                            if (currentRowIndex <= 0)
                            {
                                return;
                            }

                            // Example: with min 1 and currentRowIndex 3, the row holding "4"
                            // becomes "3" and the row holding "3" becomes "4".
                            var movePb = tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1").FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + min - 1).ToString());
                            if (currentPb != null)
                            {
                                currentPb.GetParamByParamId(indexId).Value = (currentRowIndex + min - 1).ToString();
                            }

                            if (movePb != null)
                            {
                                movePb.GetParamByParamId(indexId).Value = (currentRowIndex + min).ToString();
                            }

                        }
                        break;
                    case UpdateSource.TableMoveDown:
                        {
                            // An index at or past the channel row count has no row below it. As
                            // above, this return ends the whole pass.
                            if (currentRowIndex >= analogChannelBlock.Table.RowParams.Count)
                            {
                                return;
                            }
                            // Example: with min 1 and currentRowIndex 1, the row holding "2"
                            // becomes "3" and the row holding "3" becomes "2".
                            var movePb = tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "1").FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (currentRowIndex + min + 1).ToString());
                            if (currentPb != null)
                            {
                                currentPb.GetParamByParamId(indexId).Value = (currentRowIndex + min + 1).ToString();
                            }

                            if (movePb != null)
                            {
                                movePb.GetParamByParamId(indexId).Value = (currentRowIndex + min).ToString();
                            }


                        }
                        break;
                    default:
                        return;

                }


            }

        }






        /// <summary>
        /// Rebuilds the choice list of a position field in a 2D block's attached data from the
        /// current channel order, then re-points entries by alias. scanTxModeId names the mode
        /// field, indexId the position field and typeId the flag field.
        /// </summary>
        private void ApplideDesignatedParamRule(BlockData analogChannelBlock, int analogChannelAliasId, BlockData passivityBlock, int scanTxModeId, 
            int indexId, int typeId, BaseSourceArgs args)
        {
            if (analogChannelBlock == null || analogChannelBlock.Table == null || analogChannelBlock.Table.RowParams == null)
            {
                return;
            }
            if (passivityBlock == null || passivityBlock.Table2D == null || passivityBlock.Table2D.TableParams == null)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            // Min comes from the first table's attached data. An empty TableParams or a missing
            // position field makes this line throw.
            var min = Convert.ToInt32(passivityBlock.Table2D.TableParams.FirstOrDefault().AttachedData.FirstOrDefault(x=>x.Id==indexId).Min);
            // Maps each position (row index plus min) to that row's alias UiValue; for example,
            // min 1 with aliases A and B gives {"1": A, "2": B}. A null row is skipped but still
            // uses up its index, and the first row without an alias field stops the scan.
            var enterDic = new Dictionary<string, string>();
            for (int i = 0; i < analogChannelBlock.Table.RowParams.Count; i++)
            {
                var rowParamBase = analogChannelBlock.Table.RowParams[i];

                if (rowParamBase != null)
                {
                    var aliasIdPb = rowParamBase.GetParamByParamId(analogChannelAliasId);
                    if (aliasIdPb == null)
                    {
                        break;
                    }
                    if (!enterDic.ContainsKey((i + min).ToString()))
                    {
                        enterDic.Add((i+min).ToString(), aliasIdPb.UiValue);
                    }
                }
            }
            // The attached-data template gets the same range when its flag is "1", so it carries
            // the same choices as the rows.
            var indexPb = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x=>x.Id==indexId);
            var typePb = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == typeId);
            
           

            if (indexPb!=null&&typePb!=null&&typePb.Value=="1")
            {
                indexPb.SetRange(enterDic, true);
            }

            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam != null && tableParam.AttachedData!=null)
                {
                    var modePb = tableParam.AttachedData.FirstOrDefault(x => x.Id == scanTxModeId);
                    var indexPb1 = tableParam.AttachedData.FirstOrDefault(x => x.Id == indexId);
                    var typePb1 = tableParam.AttachedData.FirstOrDefault(x => x.Id == typeId);
                    if (indexPb1 != null && typePb1 != null && modePb != null && typePb1.Value == "1")
                    {
                        // In mode "2" the entry follows its channel: the new position is the first
                        // key whose alias equals the entry's UiValue, or min when that alias is
                        // gone. Every other mode resets the entry to DefaultValue.
                        if (modePb.Value == "2")//主控
                        {
                            indexPb1.Value = enterDic.ContainsValue(indexPb1.UiValue)
                                ? enterDic.FirstOrDefault(x => x.Value == indexPb1.UiValue).Key.ToString()
                                : min.ToString();

                        }
                        else//其他情况都默认
                        {
                            indexPb1.Value = indexPb1.DefaultValue;
                        }
                        // The range is replaced after the value, for every flagged entry whatever
                        // its mode.
                        indexPb1.SetRange(enterDic, true);
                    }
                }



            }
        }


        /// <summary>
        /// Applies the same alias-based re-pointing to one emergency parameter in a plain parameter
        /// block. Its choice list also offers "0" for the current channel.
        /// </summary>
        private void ApplideEmergencyRule(BlockData analogChannelBlock, int analogChannelAliasId, BlockData passivityBlock,
          int analogEmergencyModelId, int indexId, BaseSourceArgs args)
        {
            var emergncyEnterDic = new Dictionary<string, string>();
            var currentChanel = LanguagePackage.FindKey("CurrentChanel");
            // The "0" entry is added first, so when min is 0 the first row's key collides with it
            // and that row's alias is left out of the list.
            emergncyEnterDic.Add("0",currentChanel);
            if (analogChannelBlock == null || analogChannelBlock.Table == null || analogChannelBlock.Table.RowParams == null)
            {
                return;
            }
            if (passivityBlock == null || passivityBlock.Params == null)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            // Min comes from the position field, and a missing field makes this line throw before
            // the null check below is reached.
            var min = Convert.ToInt32(passivityBlock.Params.FirstOrDefault(x => x.Id == indexId).Min);

            for (int i = 0; i < analogChannelBlock.Table.RowParams.Count; i++)
            {
                var rowParamBase = analogChannelBlock.Table.RowParams[i];

                if (rowParamBase != null)
                {
                    var aliasIdPb = rowParamBase.GetParamByParamId(analogChannelAliasId);
                    if (aliasIdPb == null)
                    {
                        break;
                    }
                    if (!emergncyEnterDic.ContainsKey((i + min).ToString()))
                    {
                        emergncyEnterDic.Add((i + min).ToString(), aliasIdPb.UiValue);
                    }
                }
            }
            var emergencyPb = passivityBlock.Params.FirstOrDefault(x => x.Id == analogEmergencyModelId);
            var indexPb = passivityBlock.Params.FirstOrDefault(x => x.Id == indexId);
            if (indexPb==null||emergencyPb==null)
	        {
                 return;
	        }
            // Only emergency mode "1" is handled. In any other mode the position field and its
            // range are left as they are.
            if (emergencyPb.Value!="1")
            {
                return;
            }
            // Example: with min 1, rows now ordered B, A, C map as 1:B, 2:A, 3:C, so an entry
            // showing A gets "2". An entry showing the current-channel text maps to "0", and an
            // alias no longer present falls back to min.
            indexPb.Value = emergncyEnterDic.ContainsValue(indexPb.UiValue)
                    ? emergncyEnterDic.FirstOrDefault(x => x.Value == indexPb.UiValue).Key.ToString()
                    : min.ToString();
            indexPb.SetRange(emergncyEnterDic, true);
        }

    }
}
