/*
 * Keeps the numbering in dependent blocks in step when a row of the digital channel table is moved
 * up or down. AppliedPassivityBlockRule finds the digital channel block and reads the parameter
 * and block ids from the link relation. It then calls the private rules. Applide2DRule (twice) and
 * ApplideRomanListRule swap the stored row numbers in 2D tables. ApplideDesignatedParamRule
 * rebuilds a choice list of channel aliases and points each table at its alias's new number. Every
 * rule stores numbers as strings equal to the row position plus an offset read from a parameter's
 * Min; ApplideEmergencyRule builds a similar alias list for plain block parameters, headed by a
 * current-channel entry.
 */
using CommonBase.BaseDefine;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Convert;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 数字通道各个属性联动规则
    /// </summary>
    internal class DigitalChannelMoveRule : ComlpexRuleBase
    {
        #region Method || public

        /// <summary>
        /// 获取链路类型
        /// </summary>
        /// <returns>链路类型</returns>
        public override int GetLinkType()
        {
            return 2017;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns>产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DALVELIA_26M;
        }

        /// <summary>
        /// 主动块id：扫描工作表块
        /// 被动块Id：数字通道表块
        /// 被动块Id：紧急制动表块
        /// 应用被动块规则
        /// </summary>
        /// <param name="initiativeParamBases">主动块参数列表</param>
        /// <param name="passivityBlockDatas">被动块块数据</param>
        /// <param name="relation">联动关系</param>
        /// <param name="args">来源参数</param>
        /// <param name="template">模板参数，非改变带内模板时请缺省此参数</param>
        /// <returns>有效联动关系块集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null is returned on every path, including the normal one, so callers get no block
            // set from this rule; these checks only stop the work early.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // The digital channel block is fetched from the factory by the block id of the
            // relation's initiative entry with Index 0, with template passed through; it is not
            // taken from passivityBlockDatas.
            var digitalChannelBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
            if (digitalChannelBlock == null)
            {
                return null;
            }
            // Entries are picked by their Index property, not by list position; passive parameter
            // entries 0 to 3 and passive block entries 0 to 3 each feed one argument of the calls
            // below.
            var digitalChannelAliasId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var digitalChannelReferencesId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var digitalChannelPhyPortId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var digitalChannelPhyIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var digitalChannelRoadTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            // Only passive block entries 0, 1 and 3 name blocks looked up here; entry 2 gives only
            // its ParamId, which is used inside the block of entry 1. A block not found in
            // passivityBlockDatas stays null, and the rule that gets it returns at once.
            var digitalChannel2DRule = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 0).BlockId);
            var digitalChannelRomanList = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 1).BlockId);
            var digitalChannelMoveSwitch = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(p => p.Index == 3).BlockId);
            var digitalChannelNumberId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var digitalChannelPhyPortChoicesId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var digitalChannelPhyPortIndexsId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var digitalChannelEmergencyModelId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            // Number and type ids are paired across collections: here block entry 0 supplies the
            // number id and parameter entry 2 the type id, and on the next line block entry 1
            // pairs with parameter entry 3.
            this.Applide2DRule(digitalChannelBlock, digitalChannelAliasId, digitalChannel2DRule, digitalChannelNumberId, digitalChannelPhyIndex, args);
            this.Applide2DRule(digitalChannelBlock, digitalChannelAliasId, digitalChannelRomanList, digitalChannelPhyPortChoicesId, digitalChannelRoadTypeId, args);
            // The block of entry 3 is renumbered through its own entry's ParamId, with no type
            // filter.
            this.ApplideRomanListRule(digitalChannelBlock, digitalChannelAliasId, digitalChannelMoveSwitch, digitalChannelEmergencyModelId, args);
            // The same block as in the second 2D call is passed on, but this rule works on its
            // attached data and template rather than its rows; parameter entry 0 is the mode id,
            // block entry 2 the number id and parameter entry 1 the type id.
            this.ApplideDesignatedParamRule(digitalChannelBlock, digitalChannelAliasId, digitalChannelRomanList, digitalChannelReferencesId, digitalChannelPhyPortIndexsId, digitalChannelPhyPortId, args);
            return null;
        }

        #endregion

        #region Method || private

        /// <summary>
        /// 2D表块数据
        /// 数字通道数据
        /// 设置2D表块联动参数为数字通道的0表参数
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道数据</param>
        /// <param name="digitalChannelAliasId">数字通道参数Id</param>
        /// <param name="passivityBlock">2D表块数据</param>
        /// <param name="indexId">2D表块参数Id</param>
        /// <param name="typeId">2D表块参数Id</param>
        /// <param name="args">来源参数</param>
        private void Applide2DRule(BlockData digitalChannelBlock, int digitalChannelAliasId, BlockData passivityBlock, int indexId, int typeId, BaseSourceArgs args)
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
            // index stays -1 for any source other than RowUp or RowDown, so the check below ends
            // the method and nothing is changed.
            int index = -1;
            switch (args.Source)
            {
                case UpdateSource.RowUp:
                    TableMoveUpArgs upArgs = args as TableMoveUpArgs;
                    if (upArgs == null || upArgs.CurrentTable == null)
                    {
                        return;
                    }
                    // index is the current row's position plus one for a move up and minus one for
                    // a move down; a row at position 3 gives 4 after RowUp and 2 after RowDown.
                    index = upArgs.CurrentTable.GetIndex(upArgs.CurrentRow) + 1;
                    break;
                case UpdateSource.RowDown:
                    TableMoveDownArgs downArgs = args as TableMoveDownArgs;
                    if (downArgs == null || downArgs.CurrentTable == null)
                    {
                        return;
                    }
                    index = downArgs.CurrentTable.GetIndex(downArgs.CurrentRow) - 1;
                    break;
            }
            // A row at position 0 moved down gives -1 and stops here.
            if (index < 0)
            {
                return;
            }
            var phyPortParamRow = digitalChannelBlock.Table.RowParams;
            // Each table of the 2D block is renumbered on its own, with its own offset.
            foreach (var item in passivityBlock.Table2D.TableParams)
            {
                if (item != null && item.RowParams != null && item.RowParams.Any())
                {
                    var rowParam = item.RowParams.FirstOrDefault(x => x != null);
                    // paramB is the first number, read from the Min of the number parameter in the
                    // table's first non-null row; stored numbers are position plus paramB.
                    var paramB = Convert.ToInt32(rowParam.GetParamByParamId(indexId).Min);
                    // Only rows whose type parameter holds "0" take part; rows of any other type
                    // keep their numbers.
                    var typeDic = item.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0");
                    // currentRow is found before any value is written, so the swap below cannot
                    // pick up a row it has just rewritten.
                    var currentRow = typeDic.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB).ToString());
                    switch (args.Source)
                    {
                        case UpdateSource.RowUp:
                            // index is the same for every table, so this return, like the RowDown
                            // check, ends the method at the first table with rows, before any
                            // table has been changed.
                            if (index <= 0)
                            {
                                return;
                            }
                            var previousDic = item.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0");
                            // This looks up index + paramB - 1. With paramB 1 and
                            // index 4, rows holding "5" become "4" and rows holding "4" become
                            // "5".
                            var previousRow = previousDic.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB - 1).ToString());
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(indexId).Value = (index + paramB - 1).ToString();
                            }
                            if (previousRow != null)
                            {
                                previousRow.GetParamByParamId(indexId).Value = (index + paramB).ToString();
                            }
                            break;
                        case UpdateSource.RowDown:
                            // The bound is the digital channel table's row count, not the 2D
                            // table's row count.
                            if (index >= digitalChannelBlock.Table.RowParams.Count)
                            {
                                return;
                            }
                            var nextDic = item.RowParams.Where(x => x.GetParamByParamId(typeId).Value == "0");
                            // With paramB 1 and index 2, rows holding "3" become "4" and rows
                            // holding "4" become "3"; if only one of the two is found, only that
                            // one is renumbered.
                            var nextRow = nextDic.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB + 1).ToString());
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(indexId).Value = (index + paramB + 1).ToString();
                            }
                            if (nextRow != null)
                            {
                                nextRow.GetParamByParamId(indexId).Value = (index + paramB).ToString();
                            }
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// 2D表块数据
        /// 数字通道数据
        /// 设置2D表块联动参数为数字通道的0表参数
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道数据</param>
        /// <param name="digitalChannelAliasId">数字通道参数Id</param>
        /// <param name="passivityBlock">2D表块数据</param>
        /// <param name="indexId">2D表块参数Id</param>
        /// <param name="args">来源参数</param>
        private void ApplideRomanListRule(BlockData digitalChannelBlock,
                                          int digitalChannelAliasId,
                                          BlockData passivityBlock,
                                          int indexId,
                                          BaseSourceArgs args)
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
            // Same index as in Applide2DRule: position plus one on RowUp, minus one on RowDown,
            // and -1 for other sources, which stops the method.
            int index = -1;
            switch (args.Source)
            {
                case UpdateSource.RowUp:
                    TableMoveUpArgs upArgs = args as TableMoveUpArgs;
                    if (upArgs == null || upArgs.CurrentTable == null)
                    {
                        return;
                    }
                    index = upArgs.CurrentTable.GetIndex(upArgs.CurrentRow) + 1;
                    break;
                case UpdateSource.RowDown:
                    TableMoveDownArgs downArgs = args as TableMoveDownArgs;
                    if (downArgs == null || downArgs.CurrentTable == null)
                    {
                        return;
                    }
                    index = downArgs.CurrentTable.GetIndex(downArgs.CurrentRow) - 1;
                    break;
            }
            if (index < Convert.ToInt32("0"))
            {
                return;
            }
            var phyPortParamRow = digitalChannelBlock.Table.RowParams;
            foreach (var item in passivityBlock.Table2D.TableParams)
            {
                if (item != null && item.RowParams != null && item.RowParams.Any())
                {
                    var rowParam = item.RowParams.FirstOrDefault(x => x != null);
                    var paramB = Convert.ToInt32(rowParam.GetParamByParamId(indexId).Min);
                    // Unlike Applide2DRule, no type filter is applied: every row whose number
                    // equals index + paramB takes part, whatever its other parameters hold.
                    var currentRow = item.RowParams.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB).ToString());
                    switch (args.Source)
                    {
                        case UpdateSource.RowUp:
                            // As in Applide2DRule, index is shared by all tables, so either bound
                            // check ends the method before any table is touched.
                            if (index <= 0)
                            {
                                return;
                            }
                            // Both rows are located before either value is written, so the second
                            // write does not undo the first.
                            var previousRow = item.RowParams.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB - 1).ToString());
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(indexId).Value = (index + paramB - 1).ToString();
                            }
                            if (previousRow != null)
                            {
                                previousRow.GetParamByParamId(indexId).Value = (index + paramB).ToString();
                            }
                            break;
                        case UpdateSource.RowDown:
                            if (index >= digitalChannelBlock.Table.RowParams.Count)
                            {
                                return;
                            }
                            // With paramB 0 and index 1, the row holding "1" becomes "2" and the
                            // row holding "2" becomes "1".
                            var nextRow = item.RowParams.FirstOrDefault(x => x.GetParamByParamId(indexId).Value == (index + paramB + 1).ToString());
                            if (currentRow != null)
                            {
                                currentRow.GetParamByParamId(indexId).Value = (index + paramB + 1).ToString();
                            }
                            if (nextRow != null)
                            {
                                nextRow.GetParamByParamId(indexId).Value = (index + paramB).ToString();
                            }
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// 被动块参数：值为True则设置联动参数
        /// 数字通道数据
        /// 设置2D表块联动参数为数字通道的0表参数
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道数据</param>
        /// <param name="digitalChannelAliasId">数字通道参数Id</param>
        /// <param name="passivityBlock">2D表块数据</param>
        /// <param name="scanTxModeId">被动块参数Id</param>
        /// <param name="indexId">被动块参数号Id</param>
        /// <param name="typeId">被动块参数类型Id</param>
        /// <param name="args">来源参数</param>
        private void ApplideDesignatedParamRule(BlockData digitalChannelBlock,
                                                int digitalChannelAliasId,
                                                BlockData passivityBlock,
                                                int scanTxModeId,
                                                int indexId,
                                                int typeId,
                                                BaseSourceArgs args)
        {
            // Unlike the swap rules, this one does not look at args.Source; it runs for any
            // non-null args.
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
            // The offset is read from the first table's attached data. With no tables nothing is
            // changed; when the parameter is absent, this throws before anything is changed.
            if (passivityBlock.Table2D.TableParams.FirstOrDefault() == null)
            {
                return;
            }
            var paramB = Convert.ToInt32(passivityBlock.Table2D.TableParams.FirstOrDefault()
                                                                           .AttachedData.FirstOrDefault(x => x.Id == indexId).Min);
            // Maps each selectable channel's number (row position plus paramB) to its alias
            // display text; this becomes the choice list for the number parameters.
            Dictionary<string, string> digitalChannelDic = new Dictionary<string, string>();
            for (int i = 0; i < digitalChannelBlock.Table.RowParams.Count; i++)
            {
                var rowParam = digitalChannelBlock.Table.RowParams[i];
                if (rowParam != null)
                {
                    var digitalChannelAliasPb = rowParam.GetParamByParamId(digitalChannelAliasId);
                    var digitalChannelSel = rowParam.GetParamByParamId(4019);
                    if (digitalChannelAliasPb == null)
                    {
                        // A row without the alias parameter stops the scan, so later rows are left
                        // out of the list even if they have one.
                        break;
                    }
                    // Only rows whose parameter 4019 holds "0" are listed, and the key keeps the
                    // row's position, so a skipped row leaves a gap: with paramB 1 and that
                    // parameter holding "0", "1", "0" on rows 0 to 2, the keys are "1" and "3".
                    if (!digitalChannelDic.ContainsKey((i + paramB).ToString())
                        && digitalChannelSel != null
                        && digitalChannelSel.Value.Equals("0"))
                    {
                        digitalChannelDic.Add((i + paramB).ToString(), digitalChannelAliasPb.UiValue);
                    }
                }
            }
            // The template for attached data gets the same range, but only when the template's own
            // type value is "0".
            var attachIndexPb = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == indexId);
            var attachTypePb = passivityBlock.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == typeId);
            if (attachIndexPb != null
                && attachTypePb != null
                && attachTypePb.Value == "0")
            {
                attachIndexPb.SetRange(digitalChannelDic, true);
            }
            foreach (var item in passivityBlock.Table2D.TableParams)
            {
                if (item != null && item.AttachedData != null)
                {
                    var passivityScanTxMode = item.AttachedData.FirstOrDefault(x => x.Id == scanTxModeId);
                    var indexPb = item.AttachedData.FirstOrDefault(x => x.Id == indexId);
                    var typePb = item.AttachedData.FirstOrDefault(x => x.Id == typeId);
                    // A table lacking any of the three attached parameters is skipped; the
                    // remaining tables are still processed.
                    if (indexPb == null || typePb == null || passivityScanTxMode == null)
                    {
                        continue;
                    }
                    // Tables whose type is not "0" keep both their number and their range.
                    if (typePb.Value == "0")
                    {
                        // In mode "2" the number follows its alias: the current display text is
                        // looked up among the aliases, so if the alias listed under "3" is now
                        // under "2", the value becomes "2". With no match the value falls back to
                        // paramB, the first number; with repeated alias texts, the first pair the
                        // dictionary enumerates wins.
                        if (passivityScanTxMode.Value == "2")
                        {
                            indexPb.Value = digitalChannelDic.ContainsValue(indexPb.UiValue) ? digitalChannelDic.FirstOrDefault(x => x.Value == indexPb.UiValue).Key.ToString()
                                                                                             : paramB.ToString();
                        }
                        else
                        {
                            // Any other mode resets the number to its default value.
                            indexPb.Value = indexPb.DefaultValue;
                        }
                        // The value above was chosen from the UiValue read before this call
                        // replaces the range.
                        indexPb.SetRange(digitalChannelDic, true);
                    }
                }
            }
        }

        /// <summary>
        /// 被动块参数：值为True则设置联动参数
        /// 数字通道数据
        /// 设置2D表块联动参数为数字通道的0表参数
        /// </summary>
        /// <param name="digitalChannelBlock">数字通道数据</param>
        /// <param name="digitalChannelAliasId">数字通道参数Id</param>
        /// <param name="passivityBlock">2D表块数据</param>
        /// <param name="digitalEmergencyModelId">紧急制动使能模式</param>
        /// <param name="indexId">2D表块参数Id</param>
        /// <param name="args">来源参数</param>
        private void ApplideEmergencyRule(BlockData digitalChannelBlock,
                                          int digitalChannelAliasId,
                                          BlockData passivityBlock,
                                          int digitalEmergencyModelId,
                                          int indexId, BaseSourceArgs args)
        {
            // The list starts with key "0" mapped to the localized text for the key
            // "CurrentChanel"; it is added before the checks, so it is present whatever paramB is.
            Dictionary<string, string> digitalChannelDic = new Dictionary<string, string>();
            string currentChanel = DotNet.Language.LanguagePackage.FindKey("CurrentChanel");
            digitalChannelDic.Add("0", currentChanel);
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
            var numberParam = passivityBlock.Params.FirstOrDefault(x => x.Id == indexId);
            // paramB comes from the number parameter's Min; if it is 0, row 0's key "0" is already
            // taken by the current-channel entry, so row 0 is not listed.
            var paramB = Convert.ToInt32(numberParam.Min);
            // Unlike ApplideDesignatedParamRule, no selection filter applies: every row is listed
            // up to the first one without an alias parameter.
            for (int i = 0; i < digitalChannelBlock.Table.RowParams.Count; i++)
            {
                var rowParam = digitalChannelBlock.Table.RowParams[i];
                if (rowParam != null)
                {
                    var digitalChannelAliasPb = rowParam.GetParamByParamId(digitalChannelAliasId);
                    if (digitalChannelAliasPb == null)
                    {
                        break;
                    }
                    if (!digitalChannelDic.ContainsKey((i + paramB).ToString()))
                    {
                        digitalChannelDic.Add((i + paramB).ToString(), digitalChannelAliasPb.UiValue);
                    }
                }
            }
            var emergencyModelPb = passivityBlock.Params.FirstOrDefault(x => x.Id == digitalEmergencyModelId);
            var numberPb = passivityBlock.Params.FirstOrDefault(x => x.Id == indexId);
            if (numberPb == null || emergencyModelPb == null)
            {
                return;
            }
            // Only emergency mode "1" updates the number; in any other mode both its value and its
            // range stay as they were.
            if (emergencyModelPb.Value != "1")
            {
                return;
            }
            // The number is re-pointed by alias text as in ApplideDesignatedParamRule; a value
            // showing the current-channel text can match the "0" entry, and no match falls back to
            // paramB.
            numberPb.Value = digitalChannelDic.ContainsValue(numberPb.UiValue) ? digitalChannelDic.FirstOrDefault(x => x.Value == numberPb.UiValue).Key.ToString()
                                                                              : paramB.ToString();
            numberPb.SetRange(digitalChannelDic, true);
        }
        #endregion

    }
}
