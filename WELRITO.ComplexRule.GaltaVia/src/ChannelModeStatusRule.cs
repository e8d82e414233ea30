/*
 * Keeps a channel's work-mode parameters consistent: a mode status is derived from whether the
 * receive and transmit values are equal, and the talk-around, enhanced-access, priority-digital
 * and scan-roam-switch parameters are then set, enabled or disabled to match.
 * AppliedPassivityParamRule reacts to row value changes and to single or batch row additions.
 * AppliedPassivityBlockRule walks a block table's template and rows, applying only the switch rule
 * and TX contact display ranges. Both find parameters by the Index positions in the relation's
 * initiative and passive collections, so those positions are the contract between the relation
 * configuration and this code. Inside CalculateMode, the rx-only override must run after the mode
 * branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    public class ChannelModeStatusRule : ComlpexRuleBase
    {
        /// <summary>
        /// 当前类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            // Constant link type code this rule reports to its base class.
            return 2002;
        }
        /// <summary>
        /// 工作模式
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.WorkMode;
        }

        /// <summary>
        /// 响应
        /// </summary>
        /// <param name="args">当前事件</param>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">关联</param>
        /// <param name="template">模板</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input ends the rule with null rather than a collection.
            if (null == initiativeParamBases || null == passivityParamBases || null == relation ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (null == args)
            {
                return null;
            }

            //非SelectIndexChanged、IvalueChanged、BatchAddRow、IaddBlockRow事件的其他事件不处理
            if ((!(args is RowValueChangedArgs)) && (!(args is BatchAddRowArgs)) && (!(args is AddRowArgs)))
            {
                return null;
            }

            // Value changes work on the collections passed in, while row additions look the
            // parameters up inside each added row.
            if (args is RowValueChangedArgs)
            {
                // Position map used in every path: initiative 0 rx, 1 tx, 2 rx-only; passive 0
                // scan roam, 1 use scan roam, 2 mode status, 3 enhanced access, 4 talk around, 5
                // priority digital, 6 scan roam switch, 7 TX contact, 8 talk-around state. The
                // names follow CalculateMode's parameter names.
                var iParam3 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var iParam4 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var iParam15 = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

                var pParam4 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var pParam5 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var pParam6 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var pParam7 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
                var pParam8 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
                var pParam9 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);
                var pParam10 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 6).ParamId);
                var pParam30 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 8).ParamId);

                // Priority digital (5) and the switch (6) are not required here because
                // CalculateMode and SetSwitchParam both accept them as null; a missing required
                // param ends the whole call with null.
                if (null == iParam3 || null == iParam4 || null == pParam4 || null == pParam5 || null == pParam6 || 
                    null == pParam7 || null == pParam8 || null == iParam15 || null == pParam30)
                {
                    return null;
                }
                //ChannelModeStatus
                CalculateMode(iParam3, iParam4, pParam4, pParam5, pParam6, pParam7, pParam8, pParam9, iParam15, pParam30);
                // If scan roam reads "0", the switch is forced to "0" and disabled; any other scan
                // roam value leaves the switch untouched.
                SetSwitchParam(pParam4, pParam10);
            }
            else
            {
                //增行方式下拉只根据当前行的状态及强制性进行关联
                var iParam3Id = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                // Ids are resolved once from the relation and then reused to fetch each added
                // row's own param instances.
                var iParam4Id = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
                var iParam15Id = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;

                var pParam4Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                var pParam5Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
                var pParam6Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
                var pParam7Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
                var pParam8Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 4).ParamId;
                var pParam9Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5).ParamId;
                var pParam10Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 6).ParamId;
                var pParam30Id = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 8).ParamId;
                // Holds one row for a single add, or every added row for a batch add.
                var rowParams = new List<RowItemParam>();
                if (args is AddRowArgs)
                {
                    var addRowArgs = args as AddRowArgs;
                    rowParams.Add(addRowArgs.CurrentRow);
                }
                else if (args is BatchAddRowArgs)
                {
                    var batchAddRowArgs = args as BatchAddRowArgs;
                    rowParams.AddRange(batchAddRowArgs.AddRows);
                }
                foreach (var currentRow in rowParams)
                {
                    var iParam3 = currentRow.GetParamByParamId(iParam3Id);
                    var iParam4 = currentRow.GetParamByParamId(iParam4Id);
                    var pParam4 = currentRow.GetParamByParamId(pParam4Id);
                    var pParam5 = currentRow.GetParamByParamId(pParam5Id);
                    var pParam6 = currentRow.GetParamByParamId(pParam6Id);
                    var pParam7 = currentRow.GetParamByParamId(pParam7Id);
                    var pParam8 = currentRow.GetParamByParamId(pParam8Id);
                    var pParam9 = currentRow.GetParamByParamId(pParam9Id);
                    var iParam15 = currentRow.GetParamByParamId(iParam15Id);
                    var pParam10 = currentRow.GetParamByParamId(pParam10Id);
                    var pParam30 = currentRow.GetParamByParamId(pParam30Id);
                    // A row lacking any required param is skipped with continue, so one incomplete
                    // row does not stop the remaining rows from being processed.
                    if (iParam3 == null || iParam4 == null || pParam4 == null || pParam5 == null || pParam6 == null
                        || pParam7 == null || pParam8 == null || iParam15 == null || pParam30 == null)
                    {
                        continue;
                    }
                    //ChannelModeStatus
                    CalculateMode(iParam3, iParam4, pParam4, pParam5, pParam6, pParam7, pParam8, pParam9, iParam15, pParam30);
                    SetSwitchParam(pParam4, pParam10);
                }
            }
            // Returns the passive collection it was given; in the add-row branch, the edits are
            // made on the params fetched from the rows.
            return passivityParamBases;
        }

        /// <summary>
        /// Mode status values: "0" is written when rx equals tx, and "1" when they differ.
        /// </summary>
        private readonly string _dmoState = "0";
        private readonly string _rmoState = "1";



        /// <summary>
        /// Derives the mode status, then sets dependent params. Example: rx "400", tx "400" gives
        /// status "0", so talk around is set to "0" and disabled, talk-around state becomes "1",
        /// enhanced access is set to "0" and disabled, and priority digital is enabled. Scan roam
        /// and use scan roam are accepted but not read.
        /// </summary>
        private void CalculateMode(ParamBase rxPB, ParamBase txPB, ParamBase scanRoamPB, ParamBase useScanRoamPB, ParamBase channelModeStatusPB, ParamBase enhancedChannelAccessPB, ParamBase talkAroundPB, ParamBase priorDigitalPB, ParamBase rxOnly, ParamBase talkAroundStatePb)
        {
            //#6704 Rx freq = Tx freq is DMO mode ，Rx freq != Tx freq is RMO mode.
            if(rxPB.Value==txPB.Value)
            {
                channelModeStatusPB.Value = _dmoState;
            }
            else
            {
                channelModeStatusPB.Value = _rmoState;
            }


            // Branches on the status value just assigned, so exactly one of the two blocks applies
            // to a freshly computed status.
            if (channelModeStatusPB.Value.Equals(_dmoState))
            {
                talkAroundPB.SetRamValue("0", false);
                talkAroundPB.Enable = false;
                talkAroundStatePb.SetRamValue("1", false);
                enhancedChannelAccessPB.SetRamValue("0", false);
                enhancedChannelAccessPB.Enable = false;

                //#6685 Priority digital call.
                if (null != priorDigitalPB)
                {
                    priorDigitalPB.Enable = true;
                }
            }
            else if (channelModeStatusPB.Value.Equals(_rmoState))
            {
                // In RMO, talk around and enhanced access are re-enabled but keep their current
                // values, while priority digital is cleared in both UI and RAM value and disabled.
                talkAroundPB.Enable = true;
                talkAroundStatePb.SetRamValue("0", false);
                enhancedChannelAccessPB.Enable = true;

                if (null != priorDigitalPB)
                {
                    priorDigitalPB.SetUIValue("0", false);
                    priorDigitalPB.SetRamValue("0", false);
                    priorDigitalPB.Enable = false;
                }
            }

            //Rx Only mode forces talk around to be disabled.
            if (rxOnly.Value == "1")
            {
                // Checked last so it overrides the Enable set in the RMO branch; in DMO, talk
                // around is already disabled, so this changes nothing there.
                talkAroundPB.Enable = false;
            }
        }

        /// <summary>
        /// Ties the scan roam switch to scan roam: a "0" forces the switch off and locks it. It
        /// does nothing when either param is null, and it never re-enables the switch.
        /// </summary>
        private void SetSwitchParam(ParamBase scanRoamPB, ParamBase scanRoamSwitchPB)
        {
            if (null == scanRoamPB || null == scanRoamSwitchPB) 
            {
                return;
            }
            if (scanRoamPB.Value == "0")
            {
                scanRoamSwitchPB.Value = "0";
                scanRoamSwitchPB.Enable = false;
            }
        }

        /// <summary>
        /// 响应至模块
        /// </summary>
        /// <param name="args">当前事件</param>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityBlockDatas">被动模块</param>
        /// <param name="relation">关联</param>
        /// <param name="template">模板</param>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guard as the param rule, applied to the block collection.
            if (initiativeParamBases == null || passivityBlockDatas == null || null == relation || !initiativeParamBases.Any() || !passivityBlockDatas.Any()) 
            {
                return null;
            }
            // Only the passive block registered at Index 0 is processed; if it is not in the
            // relation or not among the passed blocks, the call returns null.
            var DigitalChannelBlock0 = relation.PassivityBlockCollection
                                    .Where(x => x.Index == 0)
                                    .FirstOrDefault();
            if (null == DigitalChannelBlock0)
            {
                return null;
            }
            var passivityBlockData = passivityBlockDatas.Where(x => x.ID == DigitalChannelBlock0.BlockId).FirstOrDefault();
            if (null == passivityBlockData || null == passivityBlockData.Table)
            {
                return null;
            }
            // The table's DataTemplate is processed along with every existing row, so the template
            // gets the same range and switch settings as the rows.
            var rowList = new List<RowItemParam>() { passivityBlockData.Table.DataTemplate };
            rowList.AddRange(passivityBlockData.Table.RowParams);
            foreach (var rowItemParam in rowList)
            {
                var iParam3 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var iParam4 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var iParam15 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

                var pParam4 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var pParam5 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var pParam6 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var pParam7 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
                var pParam8 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
                var pParam9 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);
                var pParam10 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 6).ParamId);
                // TX contact (7) is read only in this block path.
                var pParam29 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 7).ParamId);

                // Custom ranges are set unless the fourth character of the template's model number
                // is "6"; for example, a model number whose fourth character is "5" gets them.
                // This happens before the required-param check, so even a row that is later
                // skipped can receive the ranges.
                if (null != pParam29 && template.ModelNumber.Substring(3, 1) != "6")
                {
                    //ChannelDetails-TX Contact 在非A605下自定义显示值为 个呼/组呼和全呼
                    SetTxContactCustomRanges(pParam29);
                }
                var pParam30 = rowItemParam.GetParamList().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 8).ParamId);

                // Same required set as the param rule; a row missing any of these is skipped, and
                // the remaining rows are still processed.
                if (null == iParam3 || null == iParam4 || null == pParam4 || null == pParam5 || null == pParam6 || 
                    null == pParam7 || null == pParam8 || null == iParam15 || null == pParam30)
                {
                    continue;
                }

                //ChannelModeStatus
                SetSwitchParam(pParam4, pParam10);
            }

            // Returns the same block collection that was passed in, with its rows edited in place.
            return passivityBlockDatas;
        }
        
        /// <summary>
        /// Replaces the param's CustomRanges with two display strings: Chinese text when the
        /// current language is "zh-CN", and English text for any other language.
        /// </summary>
        private void SetTxContactCustomRanges(ParamBase param)
        {
            var ranges = new List<string>();
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                ranges.Add("个呼/组呼：1-16776415");
                ranges.Add("全呼：16777215");
            }
            else
            {
                ranges.Add("Private Call/Group Call：1-16776415");
                ranges.Add("All Call：16777215");
            }
            param.CustomRanges = ranges;
        }

        /// <summary>
        /// Builds a two-entry map from RAM value to localized label: "0" maps to the "None" key and
        /// "1" maps to the "ScanList" key.
        /// </summary>
        private Dictionary<string, string> GetRange(int maxRamValue)
        {
            return new Dictionary<string, string>()
            {
                {"0", LanguagePackage.FindKey("None") },
                {"1", LanguagePackage.FindKey("ScanList") }
            };
        }

    }
}
