/*
 * Keeps a channel's mode status and its dependent settings consistent, both for a flat parameter
 * set and for every row of a table block. Both paths pick parameters by their Index in the
 * relation's initiative and passive lists, then run the same two steps. CalculateMode sets the
 * status from whether two initiative values match, then enables, disables or zeroes the
 * dependents. SetSwitchParam then locks one passive parameter when another is "0". The block path
 * also sets display ranges on passive index 7 first, and both paths return the collection they
 * were given, changed in place, or null when input is incomplete.
 */
namespace WELRITO.ComplexRule
{
    #region using

    using System.Collections.Generic;
    using System.Linq;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using CommonBase.BaseDefine;
    using WELRITO.Data.EnumDefine;

    #endregion

    public class ChannelModeStatusRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2002;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2Link;
        }

        #region const

        /// <summary>
        /// Status written by CalculateMode when the two compared initiative values are equal; in
        /// this state the dependents at passive indexes 3 and 4 are zeroed and locked.
        /// </summary>
        private readonly string _dmoState = "0";

        /// <summary>
        /// Status written when the two compared values differ; in this state passive indexes 3 and
        /// 4 are re-enabled and the optional passive index 5 is zeroed and locked.
        /// </summary>
        private readonly string _rmoState = "1";

        #endregion //const

        #region override method

        /// <summary>
        /// 应用被动参数关系规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">联动关系</param>
        /// <param name="args">操作参数</param>
        /// <param name="template">模板</param>
        /// <returns>被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            //参数不完整
            if (null == initiativeParamBases || null == passivityParamBases || null == relation ||
                0 == initiativeParamBases.Count || 0 == passivityParamBases.Count)
            {
                // Any null or empty input yields null instead of an empty collection, and no
                // parameter is touched.
                return null;
            }

            // A null args also ends this path with null before any parameter changes.
            if (null == args)
            {
                return null;
            }

            //主动条件参数
            var scanModePb = initiativeParamBases
                .FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);

            // Each lookup takes the ParamId of the relation entry with the given Index and finds
            // the parameter with that Id; the relation must hold entries for initiative indexes 0
            // to 2 and passive 0 to 6, since a missing entry makes the ParamId access throw, while
            // a missing parameter only yields null.
            var talkAroundModePb = initiativeParamBases
                .FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            // Initiative index 2 is the flag that, when "1", leaves passive index 4 disabled at
            // the end of CalculateMode.
            var irrBlocksPb = initiativeParamBases
                .FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

            //从动参数
            var channelTypePb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);

            var rxFrequencyPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            var txFrequenPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

            var scanListPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);

            var vocoderPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);

            var priorityDigitalPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);

            var followWPb = passivityParamBases
                .FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 6).ParamId);

            // Arguments bind by position, not by name: initiative 0 and 1 are compared, passive 2
            // receives the status, passive 3 and 4 are the dependents, passive 5 is the optional
            // one and initiative 2 is the flag checked last.
            CalculateMode(scanModePb, talkAroundModePb, channelTypePb, rxFrequencyPb, txFrequenPb, scanListPb, vocoderPb,
                priorityDigitalPb, irrBlocksPb);

            // Runs after CalculateMode: when passive 0 holds "0", passive 6 is forced to "0" and
            // disabled.
            SetSwitchParam(channelTypePb, followWPb);

            // The same collection instance is returned, its members changed in place.
            return passivityParamBases;
        }

        /// <summary>
        /// 判断模式
        /// </summary>
        /// <param name="rxPB"></param>
        /// <param name="txPB"></param>
        /// <param name="scanRoamPB"></param>
        /// <param name="useScanRoamPB"></param>
        /// <param name="channelModeStatusPB"></param>
        /// <param name="enhancedChannelAccessPB"></param>
        /// <param name="talkAroundPB"></param>
        /// <param name="priorDigitalPB"></param>
        /// <param name="rxOnly"></param>
        private void CalculateMode(ParamBase rxPB, ParamBase txPB, ParamBase scanRoamPB, ParamBase useScanRoamPB,
            ParamBase channelModeStatusPB, ParamBase enhancedChannelAccessPB, ParamBase talkAroundPB,
            ParamBase priorDigitalPB, ParamBase rxOnly)
        {
            // Equal values give status "0", different values give "1"; for example "5" and "5"
            // give "0", while "5" and "7" give "1".
            if (rxPB.Value == txPB.Value)
            {
                channelModeStatusPB.Value = _dmoState;
            }
            else
            {
                channelModeStatusPB.Value = _rmoState;
            }

            // The branch is picked by reading back the status just written above.
            if (channelModeStatusPB.Value.Equals(_dmoState))
            {
                // In state "0" both dependents get RAM value "0" and are locked, while the
                // optional parameter is only enabled and keeps its value.
                talkAroundPB.SetRamValue("0", false);
                talkAroundPB.Enable = false;

                enhancedChannelAccessPB.SetRamValue("0", false);
                enhancedChannelAccessPB.Enable = false;

                // Only this parameter may be absent; every other one here is dereferenced without
                // a check, so callers must supply them.
                if (null != priorDigitalPB)
                {
                    priorDigitalPB.Enable = true;
                }
            }
            else if (channelModeStatusPB.Value.Equals(_rmoState))
            {
                // Entering state "1" only re-enables the dependents; their values stay as state
                // "0" left them.
                talkAroundPB.Enable = true;

                enhancedChannelAccessPB.Enable = true;

                if (null != priorDigitalPB)
                {
                    // In state "1" the optional parameter is zeroed in both its UI and RAM values
                    // and locked.
                    priorDigitalPB.SetUIValue("0", false);
                    priorDigitalPB.SetRamValue("0", false);
                    priorDigitalPB.Enable = false;
                }
            }
            // Checked after the branches so that a flag of "1" overrides the enable done in state
            // "1"; with the flag set, talkAroundPB ends disabled in either state.
            if (rxOnly.Value == "1")
            {
                talkAroundPB.Enable = false;
            }
        }

        /// <summary>
        /// 设置控制参数
        /// </summary>
        /// <param name="scanRoamPB"></param>
        /// <param name="scanRoamSwitchPB"></param> 
        private void SetSwitchParam(ParamBase scanRoamPB, ParamBase scanRoamSwitchPB)
        {
            // A missing parameter on either side skips the step without error.
            if (null == scanRoamPB || null == scanRoamSwitchPB) return;
            // Only "0" triggers the lock; any other value leaves the switch parameter's value and
            // enabled state as they were, so it is not re-enabled here.
            if (scanRoamPB.Value == "0")
            {
                scanRoamSwitchPB.Value = "0";
                scanRoamSwitchPB.Enable = false;
            }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            //被动参数集合缺失
            if (null == initiativeParamBases || null == passivityBlockDatas || null == relation ||
                0 == initiativeParamBases.Count || 0 == passivityBlockDatas.Count)
            {
                // Unlike the parameter path, a null args does not stop this path.
                return null;
            }

            // Only the relation's block entry with Index 0 is used; its BlockId selects the table
            // block to process.
            var blockIi = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (null == blockIi) return null;
            var blockPb = passivityBlockDatas.Where(x => x.ID == blockIi.BlockId).FirstOrDefault();

            // A block without a table has no rows to process, so the rule returns null.
            if (null == blockPb || null == blockPb.Table) return null;

            var allParams = new List<RowItemParam>();
            // The data template row goes first, then every data row, so the template receives the
            // same values and enabled states as real rows.
            allParams.Add(blockPb.Table.DataTemplate);
            allParams.AddRange(blockPb.Table.RowParams);

            // Each of these is reassigned, possibly to null, for every row, so no parameter
            // carries over from the previous row.
            ParamBase scanRoamPB = null;
            ParamBase useScanRoamPB = null;
            ParamBase channelModeStatusPB = null;
            ParamBase enhancedChannelAccessPB = null;
            ParamBase talkAroundPB = null;
            ParamBase priorDigitalPB = null;
            ParamBase dicPB = null;
            ParamBase scrambleIndexPB = null;
            ParamBase rxOnly = null;
            ParamBase switchPB = null;
            ParamBase freqAdjust = null;

            foreach (var rip in allParams)
            {
                var ipb = rip.GetParamList();
                // Rows are searched with the same Id lookups as the parameter path, so the
                // relation must hold entries for initiative 0 to 2 and passive 0 to 7.
                scanRoamPB = ipb.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
                var pmPB = rip.GetParamList();
                useScanRoamPB = pmPB.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var tbPB = rip.GetParamList();
                channelModeStatusPB =
                    tbPB.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);

                var tkPB = rip.GetParamList();
                enhancedChannelAccessPB =
                    tkPB.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);

                var addPB = rip.GetParamList();
                talkAroundPB = addPB.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);
                var andPB = rip.GetParamList();
                priorDigitalPB = andPB.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId);
                var bigPB = rip.GetParamList();
                dicPB = bigPB.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);
                var fromPB = rip.GetParamList();
                scrambleIndexPB =
                    fromPB.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);
                var rxOnlyPb = rip.GetParamList();
                rxOnly = rxOnlyPb.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);

                var switchListPb = rip.GetParamList();
                switchPB = switchListPb.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 6).ParamId);

                var txPosPb = rip.GetParamList();
                freqAdjust = txPosPb.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 7).ParamId);
                // Passive index 7 is used only in this path and must exist in every row, as its
                // ranges are set without a null check; the ranges do not depend on the row's
                // values.
                SetTxContactCustomRanges(freqAdjust);
                // Positions line up with the parameter path even though the local names differ:
                // initiative 0 and 1 compared, passive 2 gets the status, passive 3 and 4 are
                // dependents, passive 5 optional, initiative 2 the flag.
                CalculateMode(scanRoamPB, useScanRoamPB, enhancedChannelAccessPB, talkAroundPB, priorDigitalPB, dicPB, scrambleIndexPB,
                rxOnly, channelModeStatusPB);

                // Same lock as the parameter path, applied per row: passive 0 being "0" zeroes and
                // disables passive 6.
                SetSwitchParam(enhancedChannelAccessPB, switchPB);
            }
            // Returns the given block collection, its rows changed in place.
            return passivityBlockDatas;
        }

        private void SetTxContactCustomRanges(ParamBase param)
        {
            // Two display strings describing the accepted ranges; only "zh-CN" gets the Chinese
            // text, and every other language gets the English text.
            var ls = new List<string>();
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                ls.Add("个呼/组呼：1-16776415");
                ls.Add("全呼：16777215");
            }
            else
            {
                ls.Add("Private Call/Group Call：1-16776415");
                ls.Add("All Call：16777215");
            }
            // Replaces any earlier ranges on the parameter rather than adding to them.
            param.CustomRanges = ls;
        }

        private Dictionary<string, string> GetRange(int maxRamValue)
        {
            // Fixed map from raw values "0" and "1" to labels looked up by key; the result is the
            // same for any maxRamValue.
            var dictionary = new Dictionary<string, string>
            {
                {"0", LanguagePackage.FindKey("None")},
                {"1", LanguagePackage.FindKey("ScanList")}
            };
            return dictionary;
        }
        #endregion //override method
    }
}
