/*
 * Keeps passive channel tables in step when a row of the active channel table is moved up or down,
 * and refreshes the choice lists that map stored numbers to channel aliases.
 * AppliedPassivityBlockRule resolves the active block and three passive blocks from the
 * ComplexLink by Index slot. It then runs the type-filtered 2D swap twice, the unfiltered list
 * swap once and the designated-parameter refresh last. The swap helpers turn the move event into a
 * row position and exchange the stored numbers of the two affected rows in each sub-table. The
 * refresh rebuilds the choices from the active table's aliases, and every change is made in place
 * on the passed blocks.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    ///被动前级过密交调数字通道表同步下移上移
    /// </summary>
    class DigitalChannelMoveRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取应用规则的类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2017;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.NBandRadio;
        }
         
        /// <summary>
        /// 在被动块中应用规则
        /// </summary>
        /// <param name="initiativeParamBases">主动块参数</param>
        /// <param name="passivityBlockDatas">被动块</param>
        /// <param name="args">事件参数</param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template=null)
        {
            // Missing or empty input ends the rule with null, which is also what a full run
            // returns, so the result does not tell a caller whether anything ran.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            //主动块(需要同过来的块)
            var initiativeData = BlockDataFactory.Instance.FindBlockData(
                relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template, false);
            // The active block is fetched through the factory by the block id of the active link
            // entry with Index 0, passing the template and false; if it is not found, nothing is
            // changed.
            if (initiativeData == null)
            {
                return null;
            }
            // Ids are picked by their Index slot, not by position in the collection; the link must
            // hold an active entry with Index 0 and passive parameter entries with Index 0 to 3,
            // because the id is read straight from FirstOrDefault's result.
            var initiativeIndexId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;//修改通道参数
            var passivity2DIndexId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;//2Dindexid
            var passivity2DTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;//2DtypeId
            var passivity2DRomanId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;//2中内部流水号id
            var specialDesignatedId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;//特殊的指定通道参数

            //定义三个块
            var passivity2DBlock = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);//Iordered 2Dtable
            // Passive blocks are matched by id against the link's block entries at Index 0, 1 and
            // 3; a block absent from passivityBlockDatas stays null, and the helper that receives
            // it returns at its null check.
            var passivityDigitalEmergencyBlock = passivityBlockDatas.FirstOrDefault(x => x.ID ==
                relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 1).BlockId);//Iordered 2Dtable
            var passivityDesignatedBlock = passivityBlockDatas.FirstOrDefault(x => x.ID ==
                relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 3).BlockId);//被动添同步使用的块
            // Each passive block entry also carries a parameter id, used as the number id or mode
            // id inside that block; the Index 2 entry contributes only its parameter id.
            var passivityDigitalEmergencyModelId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;//被动块数字应急
            var passivityDigitalEmergencyEmergencyModelId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;//被动块数字应急
            var passivityDesignatedIndexId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var passivityEmergencyModelId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;//被动块应急
            //遍历所有规则关系
            Applide2DRule(initiativeData, initiativeIndexId, passivity2DBlock, passivityDigitalEmergencyModelId,
                passivity2DRomanId, args);
            // This second pass repeats the swap on the Index 1 block, numbering rows by that block
            // entry's parameter id and filtering them by passive parameter Index 3; the first pass
            // did the same on the Index 0 block with passive parameter Index 2 as the filter.
            Applide2DRule(initiativeData, initiativeIndexId,
                passivityDigitalEmergencyBlock, passivityDigitalEmergencyEmergencyModelId
                , specialDesignatedId, args);
            // The Index 3 block gets the unfiltered swap, so every row whose number matches is
            // renumbered, whatever its type.
            ApplideRomanListRule(initiativeData, initiativeIndexId, passivityDesignatedBlock,
                passivityEmergencyModelId,
                args);
            // Runs last. It rebuilds the number choices on the Index 1 block, passing passive
            // parameter Index 0 as the mode id, block entry Index 2's parameter id as the number
            // id and passive parameter Index 1 as the type id.
            ApplideDesignatedParamRule
                (initiativeData,
                initiativeIndexId,
                passivityDigitalEmergencyBlock,
                passivity2DIndexId,
                passivityDesignatedIndexId, passivity2DTypeId, args);
            // All changes were made in place on the passive blocks, so nothing is returned even
            // when the rule ran.
            return null;
        }

        /// <summary>
        /// 行上下移
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道表,主动块</param>
        /// <param name="digitalChannelAliasId">数字通道表别名id,主动块参数</param>
        /// <param name="passivityBlock">被动块3</param>
        /// <param name="indexId">被动块流水号</param>
        /// <param name="typeId">被动块特征值标识</param>
        /// <param name="args">参数</param>
        private void Applide2DRule(BlockData digitalChannelBlock, int digitalChannelAliasId,
            BlockData passivityBlock, int indexId, int typeId, BaseSourceArgs args)
        {
            if (digitalChannelBlock == null || digitalChannelBlock.Table == null || digitalChannelBlock.Table.RowParams == null)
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
            int currentRowIndex = -1;
            // Only move-up and move-down events are handled; any other source, or args of the
            // wrong type, returns without changes.
            switch (args.Source)
            {
                case UpdateSource.TableMoveUp:
                    var moveUpArgs = args as TableMoveUpArgs;
                    if (moveUpArgs == null || moveUpArgs.CurrentTable == null)
                    {
                        return;
                    }
                    // Example: a move-up row at index 2 gives position 3, and the other row of the
                    // swap is position 2, which is derived below as position minus 1.
                    currentRowIndex = moveUpArgs.CurrentTable.GetIndex(moveUpArgs.CurrentRow) + 1;
                    break;
                case UpdateSource.TableMoveDown:
                    var moveDownArgs = args as TableMoveDownArgs;
                    if (moveDownArgs == null || moveDownArgs.CurrentTable == null)
                    {
                        return;
                    }
                    currentRowIndex = moveDownArgs.CurrentTable.GetIndex(moveDownArgs.CurrentRow) - 1;
                    break;
                default:
                    return;
            }
            // A negative position, such as a move-down row reported at index 0, ends the rule
            // before any table is touched.
            if (currentRowIndex < 0)
            {
                return;
            }
            var digitalChannelBlockTableParams = digitalChannelBlock.Table.RowParams;
            int minValue;
            // Each 2D sub-table is handled separately and uses its own numbering offset.
            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam != null && tableParam.RowParams != null && tableParam.RowParams.Any())
                {
                    //被动块连接的行的下标
                    var firstRow = tableParam.RowParams.FirstOrDefault(x => x != null);
                    // minValue is the lower bound of the number parameter on the first non-null
                    // row, so a row at position p is stored as p + minValue; for example, Min 1
                    // stores position 0 as "1".
                    minValue = Convert.ToInt32((firstRow.GetParamByParamId(indexId)).Min);
                    // Only rows whose type parameter is "0" take part, and numbers are matched as
                    // strings against the computed value.
                    var sameType2D =
                        tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0").FirstOrDefault(
                            x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue).ToString());
                    switch (args.Source)
                    {
                        case UpdateSource.TableMoveUp:
                            // A return here leaves the whole loop, so no later sub-table is
                            // processed; given the +1 above, it only fires when GetIndex gave -1.
                            if (currentRowIndex <= 0)
                            {
                                return;
                            }
                            // Both rows are found before either is written; writing first would
                            // let this lookup find the row just renumbered. Example: minValue 1
                            // and position 3 turn the row stored "4" into "3" and the row stored
                            // "3" into "4".
                            var sameType2DUp = tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0").FirstOrDefault(
                                            x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue - 1).ToString());
                            // If only one of the two rows exists, only that row is renumbered.
                            if (sameType2D != null)
                            {
                                sameType2D.GetParamByParamId(indexId).Value = (currentRowIndex + minValue - 1).ToString();
                            }
                            if (sameType2DUp != null)
                            {
                                sameType2DUp.GetParamByParamId(indexId).Value =
                                    (currentRowIndex + minValue).ToString();
                            }
                            break;
                        case UpdateSource.TableMoveDown:
                            // The bound is the active table's row count, not the sub-table's; as
                            // with the move-up guard, returning here skips all remaining
                            // sub-tables.
                            if (currentRowIndex >= digitalChannelBlock.Table.RowParams.Count)
                            {
                                return;
                            }
                            // Example: minValue 1 and position 1 turn the row stored "2" into "3"
                            // and the row stored "3" into "2".
                            var sameType2DDown = tableParam.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0").FirstOrDefault(
                                           x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue + 1).ToString());
                            if (sameType2D != null)
                            {
                                sameType2D.GetParamByParamId(indexId).Value =
                                    (currentRowIndex + minValue + 1).ToString();
                            }
                            if (sameType2DDown != null)
                            {
                                sameType2DDown.GetParamByParamId(indexId).Value = (currentRowIndex + minValue).ToString();
                            }
                            break;
                        default:
                            continue;
                    }
                }
            }
        }




        /// <summary>
        ///行上下移多源列表
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道表,主动块</param>
        /// <param name="digitalChannelAliasId">数字通道表别名id,主动块参数</param>
        /// <param name="passivityBlock">被动块3</param>
        /// <param name="indexId">被动块流水号</param>
        /// <param name="args">参数</param>
        private void ApplideRomanListRule(BlockData digitalChannelBlock, int digitalChannelAliasId,
    BlockData passivityBlock, int indexId, BaseSourceArgs args)
        {
            if (digitalChannelBlock == null || digitalChannelBlock.Table == null || digitalChannelBlock.Table.RowParams == null)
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
            // The position is derived exactly as in Applide2DRule: the moved row's index plus 1 on
            // a move up, minus 1 on a move down; any other source returns.
            int currentRowIndex = -1;
            switch (args.Source)
            {
                case UpdateSource.TableMoveUp:
                    var moveUpArgs = args as TableMoveUpArgs;
                    if (moveUpArgs == null || moveUpArgs.CurrentTable == null)
                    {
                        return;
                    }
                    currentRowIndex = moveUpArgs.CurrentTable.GetIndex(moveUpArgs.CurrentRow) + 1;
                    break;
                case UpdateSource.TableMoveDown:
                    var moveDownArgs = args as TableMoveDownArgs;
                    if (moveDownArgs == null || moveDownArgs.CurrentTable == null)
                    {
                        return;
                    }
                    currentRowIndex = moveDownArgs.CurrentTable.GetIndex(moveDownArgs.CurrentRow) - 1;
                    break;
                default:
                    return;
            }
            if (currentRowIndex < 0)
            {
                return;
            }
            var digitalChannelBlockTableParams = digitalChannelBlock.Table.RowParams;
            int minValue;
            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam != null && tableParam.RowParams != null && tableParam.RowParams.Any())
                {
                    //被动块连接的行的下标
                    var firstRow = tableParam.RowParams.FirstOrDefault(x => x != null);
                    minValue = Convert.ToInt32((firstRow.GetParamByParamId(indexId)).Min);
                    // Unlike Applide2DRule there is no type filter: the first row whose number
                    // matches the string is taken, whatever its type.
                    var sameType2D =
                        tableParam.RowParams.FirstOrDefault(
                            x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue).ToString());
                    switch (args.Source)
                    {
                        case UpdateSource.TableMoveUp:
                            // As in the 2D pass, these guards return from the method and so also
                            // stop the remaining sub-tables.
                            if (currentRowIndex <= 0)
                            {
                                return;
                            }
                            // The neighbour is found before either write so the swap does not find
                            // the renumbered row again; for example, minValue 0 and position 2
                            // swap the rows stored "2" and "1".
                            var sameType2DUp = tableParam.RowParams.FirstOrDefault(
                                            x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue - 1).ToString());
                            if (sameType2D != null)
                            {
                                sameType2D.GetParamByParamId(indexId).Value = (currentRowIndex + minValue - 1).ToString();
                            }
                            if (sameType2DUp != null)
                            {
                                sameType2DUp.GetParamByParamId(indexId).Value =
                                    (currentRowIndex + minValue).ToString();
                            }
                            break;
                        case UpdateSource.TableMoveDown:
                            if (currentRowIndex >= digitalChannelBlock.Table.RowParams.Count)
                            {
                                return;
                            }
                            // Example: minValue 0 and position 0 swap the rows stored "0" and "1".
                            var sameType2DDown = tableParam.RowParams.FirstOrDefault(
                                           x => x.GetParamByParamId(indexId).Value == (currentRowIndex + minValue + 1).ToString());
                            if (sameType2D != null)
                            {
                                sameType2D.GetParamByParamId(indexId).Value =
                                    (currentRowIndex + minValue + 1).ToString();
                            }
                            if (sameType2DDown != null)
                            {
                                sameType2DDown.GetParamByParamId(indexId).Value = (currentRowIndex + minValue).ToString();
                            }
                            break;
                        default:
                            continue;
                    }
                }
            }
        }



        /// <summary>
        /// 指定
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道表,主动块</param>
        /// <param name="digitalChannelAliasId">数字通道表别名id,主动块参数</param>
        /// <param name="passivityBlock">被动块3</param>
        /// <param name="scanTxModeId">数字通道编辑模式</param>
        /// <param name="indexId">被动块流水号</param>
        /// <param name="typeId">被动块特征值标识</param>
        /// <param name="args">参数</param>
        private void ApplideDesignatedParamRule(BlockData digitalChannelBlock, int digitalChannelAliasId,
            BlockData passivityBlock, int scanTxModeId
            , int indexId, int typeId, BaseSourceArgs args)
        {
            if (digitalChannelBlock == null || digitalChannelBlock.Table == null || digitalChannelBlock.Table.RowParams == null)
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
            // With no tables nothing is changed. The first table must carry the index parameter;
            // its Min is the offset for all numbers built below.
            if (passivityBlock.Table2D.TableParams.FirstOrDefault() == null)
            {
                return;
            }
            var minValue = Convert.ToInt32(passivityBlock.Table2D.TableParams.FirstOrDefault().AttachedData.FirstOrDefault(x => x.Id == indexId).Min);
            // Maps a stored number (row position + minValue, as a string) to the channel's display
            // alias; this map becomes the value list offered by the designated parameters.
            var tempDictionary = new Dictionary<string, string>();
            //取出行号和通道别名的对应关系
            for (int i = 0; i < digitalChannelBlock.Table.RowParams.Count; i++)
            {
                var item = digitalChannelBlock.Table.RowParams[i];
                // Null rows are skipped but still use up a position, so later numbers keep
                // matching their row indices.
                if (item != null)
                {
                    var paramBase = item.GetParamByParamId(digitalChannelAliasId);//通道别名
                    var itemValue = item.GetParamByParamId(4019);//通道模式
                    // A row without the alias parameter stops the scan, so later rows get no entry
                    // even if they have one.
                    if (paramBase == null)
                    {
                        break;
                    }
                    // Only rows whose parameter 4019 equals "0" are offered. Example: with
                    // minValue 1, rows A ("0"), B ("1") and C ("0") give {"1":"A","3":"C"}.
                    if (!tempDictionary.ContainsKey((i + minValue).ToString()) && itemValue != null && itemValue.Value.Equals("0"))
                    {
                        tempDictionary.Add((i + minValue).ToString(), paramBase.UiValue);
                    }
                }
            }

            // The attach-data template's number parameter gets the same choices, but only when the
            // template's type parameter is "0".
            var passivityAttacdDesignated = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == indexId);
            var passivityEmergencyModel = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == typeId);
            if (passivityAttacdDesignated != null && passivityEmergencyModel != null && passivityEmergencyModel.Value == "0")
            {
                passivityAttacdDesignated.SetRange(tempDictionary, true);
            }
            foreach (var tableParam in passivityBlock.Table2D.TableParams)
            {
                if (tableParam != null && tableParam.AttachedData != null)
                {
                    var passivityEmergencyMode = tableParam.AttachedData.FirstOrDefault(x => x.Id == scanTxModeId);//指定
                    ParamBase passivityDesignateed = tableParam.AttachedData.FirstOrDefault(x => x.Id == indexId);
                    //判断是否是数字通道
                    ParamBase passivityEditType = tableParam.AttachedData.FirstOrDefault(x => x.Id == typeId);//数字通道编辑类型
                    // Only sub-tables that hold all three parameters and whose type parameter is
                    // "0" are updated; the rest keep their values and ranges.
                    if (passivityDesignateed != null && passivityEditType != null && passivityEmergencyMode != null && passivityEditType.Value == "0")
                    {
                        // Mode "2" ties the choice to the channel rather than its position: the
                        // current display text is looked up among the aliases, and the value
                        // becomes that alias's number, or minValue if the alias is gone. With the
                        // map above, UiValue "C" gives "3".
                        if (passivityEmergencyMode.Value == "2")
                        {
                            passivityDesignateed.Value = tempDictionary.ContainsValue(passivityDesignateed.UiValue) ?
                                tempDictionary.FirstOrDefault(x => x.Value == passivityDesignateed.UiValue).Key.ToString()
                                : minValue.ToString();
                        }
                        else
                        {
                            // Any other mode resets the choice to the parameter's default value.
                            passivityDesignateed.Value = passivityDesignateed.DefaultValue;
                        }
                        // Each updated sub-table ends with the rebuilt number-to-alias list,
                        // whichever mode it is in.
                        passivityDesignateed.SetRange(tempDictionary, true);
                    }
                }
            }
        }

        /// <summary>
        /// 规则应急
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道表,主动块</param>
        /// <param name="digitalChannelAliasId">数字通道表别名id,主动块参数</param>
        /// <param name="passivityBlock">被动块3</param>
        /// <param name="digitalEmergencyModelId">数字通道编辑模式</param>
        /// <param name="indexId">被动块流水号</param>
        /// <param name="args">参数</param>
        private void ApplideEmergencyRule(BlockData digitalChannelBlock, int digitalChannelAliasId,
      BlockData passivityBlock, int digitalEmergencyModelId
      , int indexId, BaseSourceArgs args)
        {
            // The map starts with key "0" holding the localized current-channel text, so that
            // choice is offered before any row is added.
            Dictionary<string, string> tempDictionary = new Dictionary<string, string>();
            var currentchanngel = LanguagePackage.FindKey("CurrentChanel");
            tempDictionary.Add("0", currentchanngel);
            if (digitalChannelBlock == null || digitalChannelBlock.Table == null || digitalChannelBlock.Table.RowParams == null)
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
            // The offset comes from the Min of the block's own indexId parameter; this rule works
            // on the block's plain Params, not on 2D tables.
            var minValue = Convert.ToInt32(passivityBlock.Params.FirstOrDefault(
                x => x.Id == indexId).Min);
            //取出行号和通道别名的对应关系
            for (int i = 0; i < digitalChannelBlock.Table.RowParams.Count; i++)
            {
                var item = digitalChannelBlock.Table.RowParams[i];
                if (item != null)
                {
                    var paramBase = item.GetParamByParamId(digitalChannelAliasId);
                    if (paramBase == null)
                    {
                        break;
                    }
                    // Every row is added whatever its mode. When minValue is 0, key "0" is already
                    // taken, so row 0's alias is left out and "0" keeps the current-channel text.
                    if (!tempDictionary.ContainsKey((i + minValue).ToString()))
                    {
                        tempDictionary.Add((i + minValue).ToString(), paramBase.UiValue);
                    }
                }
            }
            ParamBase emergencyModel = passivityBlock.Params.FirstOrDefault(x => x.Id == digitalEmergencyModelId);
            ParamBase passivityDesignateed = passivityBlock.Params.FirstOrDefault(x => x.Id == indexId);
            //应急模式
            if (passivityDesignateed == null || emergencyModel == null)
            {
                return;
            }
            // Only an emergency mode value of "1" updates the selection; any other value leaves it
            // unchanged.
            if (emergencyModel.Value != "1")
            {
                return;
            }
            // The value becomes the number of the alias that matches the current display text
            // exactly, or minValue if none does. Example: minValue 1 and aliases A and B give
            // {"0":current,"1":"A","2":"B"}, and UiValue "B" sets "2".
            passivityDesignateed.Value = tempDictionary.ContainsValue(passivityDesignateed.UiValue) ?
                tempDictionary.FirstOrDefault(x => x.Value == passivityDesignateed.UiValue).Key.ToString()
                : minValue.ToString();
            passivityDesignateed.SetRange(tempDictionary, true);
        }

    }
}
