/*
 * Keeps a row's fixed-channel frequency parameters consistent when one of the relation's
 * initiative parameters changes. AppliedPassivityParamRule chooses a path from that parameter's
 * Index in relation.InitiativeParamCollection. Index 0 goes through FrequencyChangedRule, which
 * validates the new frequency, snaps it to a 0.025 grid plus one of four offsets from GetOffset,
 * and writes the hundreds part, grid count and offset index into other parameters. Larger indexes
 * only run the check in ParamBaseValueChangedRule and undo or report a change that fails it. Both
 * paths derive the paired frequency from the reverse flag and duplex spacing and test it with
 * IsCorrectRange and IsInSameFreqBand, while AppliedPassivityBlockRule disables the passive
 * block's listed parameters only while CalculateRulePattern has not yet stored a relation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DBService.Common;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 固定信道频率设置
    /// </summary>
    public class DRANONOFixedChannelFrequencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// 环节产品类型
        /// </summary>
        /// <returns></returns>
        public override WELRITO.Config.LinkProductType GetProdcutType()
        {
            return WELRITO.Config.LinkProductType.NBTA;
        }

        /// <summary>
        /// 环节类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4014;
        }

        /// <summary>
        /// Set by CalculateRulePattern; once it is non-null, AppliedPassivityBlockRule returns null
        /// before disabling any passive parameter.
        /// </summary>
        private ComplexLink _relation;
        /// <summary>
        /// 处理联动规则(数据块级别)
        /// </summary>
        /// <param name="relation">环节信息</param>
        /// <param name="e">发起源</param>
        public override void CalculateRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.ValueChangedArgs e)
        {
            _relation = relation;
        }

        ParamBase changedPb;
        /// <summary>
        /// 处理联动规则(行级别)
        /// </summary>
        /// <param name="relation">环节信息</param>
        /// <param name="e">发起源</param>
        public override void CalculateRowItemRulePattern(WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.RowValueChangedArgs e)
        {
            if (e == null || e.CurrentRow == null)
            {
                return;
            }

            // Holds the parameter the row event names, or null when the row has no parameter with
            // that id.
            changedPb = e.CurrentRow.GetParamByParamId(e.ParamId);
        }

        /// <summary>
        /// 应用被动参数联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">环节基本信息</param>
        /// <param name="args">事件参数</param>
        /// <param name="template">数据模板</param>
        /// <returns></returns>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Any missing input ends the rule with null, including a null template, which the
            // range checks below would dereference for its ModelNumber.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }

            // Only row-level events are handled, because the changed parameter id and the current
            // row both come from RowValueChangedArgs.
            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;

            // The Index of the matching initiative entry selects the path below; an id the
            // relation does not list ends with null.
            var initiativeCurrParm = relation.InitiativeParamCollection.FirstOrDefault(p => p.ParamId == rowValueChangedArgs.ParamId);
            if (initiativeCurrParm == null)
            {
                return null;
            }

            var currPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(rowValueChangedArgs.ParamId);
            if (currPb == null)
            {
                return null;
            }

            ICollection<ParamBase> frequencyChangedRuleResult = null;
            //如果是上行频率改变
            if (initiativeCurrParm.Index == 0)
            {
                // Index 0 is the frequency itself; the result is either the single restored
                // parameter or the whole initiative collection after recalculation.
                frequencyChangedRuleResult = FrequencyChangedRule(initiativeParamBases, relation, rowValueChangedArgs, template);
            }
            else if (initiativeCurrParm.Index > 0)
            {
                // Other indexes only validate; a non-null result means the recomputed frequencies
                // fell outside a range, and the switch below undoes or reports the change for the
                // indexes it knows.
                frequencyChangedRuleResult = ParamBaseValueChangedRule(initiativeParamBases, relation, initiativeCurrParm.Index, template);

                if (frequencyChangedRuleResult != null)
                {
                    //                    收发是不是使用同一工作频段。
                    //（2）上下行频率的改变使频率值超出每个频段的范围 。
                    switch (initiativeCurrParm.Index)
                    {
                        case 1:
                            // Flips the reverse flag back between "1" and "0", so a direction
                            // change that broke the band check is reverted before the message is
                            // shown.
                            currPb.Value = currPb.Value == "1" ? "0" : "1";
                            OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("InSameFreqBand"), MessageTypeEnum.Default));
                            break;
                        case 2:
                            currPb.Value = "2";
                            // Both lookups must find their entries, since the index 0 parameter
                            // has its validation result reset here without a null check.
                            initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId).SetValidateResult();
                            break;
                        case 6:
                        case 7:
                            {
                              
                                // Channel number or step goes back to its default, and the message
                                // names the frequency parameter in the current language followed
                                // by the OutRange error text.
                                currPb.Value = currPb.DefaultValue;
                                var freParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;
                                ParamBase fre = initiativeParamBases.FirstOrDefault(x => x.Id == freParamId);
                                var ValResut = new ValidateResult();
                                ValResut.ErrorType = ErrorTypeEnum.OutRange;
                                string errorTypeText = ValResut.ErrorTypeString;
                                string msg = string.Format("{0} {1}", (WELRITO.Data.Language.LanguageSetting.CurrentLanguage==DBService.Common.EnumsDefine.Language.Chinese?fre.AliasCn:fre.AliasEn), errorTypeText);
                                OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Default));

                            }
                            break;
                    }
                }
            }

            // Reached when a positive index passed validation, when a failing index matched no
            // case, or when the index was negative; the changed parameter alone is then returned.
            if (frequencyChangedRuleResult == null)
            {
                frequencyChangedRuleResult = new List<ParamBase>();
                frequencyChangedRuleResult.Add(currPb);
                // After a template file is read, the index 0 parameter of the current row has its
                // validation reset and its UI error cleared, so loaded values show no error.
                if (args != null && args.Source == UpdateSource.UpdateParamAfterReadTemplateFile)
                {
                    ParamBase pb = (args as RowValueChangedArgs).CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
                    pb.SetValidateResult();
                    pb.UIValidateResult.ErrorType = ErrorTypeEnum.NoError;
                }
            }

            return frequencyChangedRuleResult;

        }

        #region 计算流程

        /// <summary>
        /// 频率DDL改变时候
        ///      判断值是否超出微波范围（超出则显示出错信息、频率值恢复到之前的状态），点击确定 
        ///                   这种情况不可能，暂时不处理
        ///                         判断值是否超出上下行范围（超出则显示出错信息、频率值恢复到之前的状态），点击确定
        ///                              应用参数联动（计算），并判定有无超出微波频率范围（有则show报错提示框）
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="rowValueChangedArgs"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<ParamBase> FrequencyChangedRule(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, RowValueChangedArgs rowValueChangedArgs, TemplateBase template)
        {
            ParamBase curPb = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            double frequency = double.Parse(curPb.Value);
            // Range validation runs first with index 0; any failure shows OutOfRange, writes the
            // event's ChangedValue back into the parameter and returns just that parameter,
            // skipping the recalculation.
            ICollection<ParamBase> result = this.ParamBaseValueChangedRule(initiativeParamBases, relation, 0, template);

            if (result != null)
            {
              OnMessageHandler(new MessageEventArgs(LanguagePackage.FindKey("OutOfRange"), MessageTypeEnum.Default));

                curPb.Value = rowValueChangedArgs.ChangedValue;
                return new List<ParamBase>() { curPb };
            }

            // With UiValue 7456.10625, freqH is (int)74.5610625 = 74 and the remainder 56.10625 is
            // tested against the offsets below.
            double max = double.Parse(curPb.UiValue);
            int freqH = (int)(max / 100.0);
            int index = -1;
            double ramValue = -1;

            // Takes the first of the four offsets for which remainder minus offset is a whole
            // multiple of 0.025; for 56.10625, offset 0 gives 2244.25 and offset 0.00625 gives
            // 2244, so index is 1. Rounding to six places absorbs floating-point error in the
            // division.
            for (int i = 0; i <= 3; i++)
            {
                double numberI = (max - freqH * 100 - GetOffset(i, ref ramValue)) / 0.025;
                if (Math.Round(numberI, 6) == Convert.ToInt32(Math.Round(numberI)))
                {
                    index = i;
                    break;
                }
            }

            ParamBase RamFreParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 5).ParamId);
            // No offset fits when, for example, remainder 56.11 gives 2244.4, 2244.15, 2244.65 and
            // 2243.9; the offset parameter's alias plus OverMax is shown and ChangedValue is
            // written back.
            if (index < 0)
            {
                string msg = string.Format("{0}{1}", (LanguagePackage.CurrentLanguageType == "zh-CN" ? RamFreParam.AliasCn : RamFreParam.AliasEn), LanguagePackage.FindKey("OverMax"));
                OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Default));

                curPb.Value = rowValueChangedArgs.ChangedValue;
                return new List<ParamBase>() { curPb };
            }

            ParamBase channelGapParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId);

            ParamBase spaceParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 4).ParamId);

            // Rebuilds the value from its parts and scales it by 1,000,000: 74*100 + 2244*0.025 +
            // 0.00625 = 7456.10625, stored as roughly 7456106250.
            int space = (int)Math.Round((max - freqH * 100 - ramValue) / 0.025);
            curPb.Value = ((freqH * 100 + (double)(space * 0.025) + ramValue) * 1000000).ToString();
            // When the hundreds part differs from the stored one, the duplex spacing parameter at
            // index 2 first gets its range from DuplexSpacingRule.GetUIValue for the new value.
            if (freqH.ToString() != spaceParam.Value)
            {
                //如果收发频率差位深不一致则重新两算收发频率差
                DuplexSpacingRule duplexSpacing = new DuplexSpacingRule();
                System.Collections.Generic.IDictionary<string, string> uiRange = duplexSpacing.GetUIValue(freqH);
                InitiativeParam duplexSpacingParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
                if (duplexSpacingParamId != null)
                {
                    initiativeParamBases.FirstOrDefault(x => x.Id == duplexSpacingParamId.ParamId).SetRange(uiRange,false);
                }
            }

            spaceParam.SetUIValue(freqH.ToString(), false);

            //计算RAM，和收发频率差
            channelGapParam.Value = space.ToString();
            RamFreParam.Value = index.ToString();

            return initiativeParamBases;
        }

        /// <summary>
        /// 配对带宽、收发频率差、下行频率改变，计算对应参数间联动
        /// 
        ///         在相应的ddl范围内，频率变化范围不能超出微波范围（超出则show哪个参数超出范围，并恢复到之前状态）
        /// 
        ///                       若联动参数改变，则联动参数改变，进入下个计算
        ///                                    其余参数进行规则计算
        ///                                             判定修改后是否超出频率上下限（出则取消修改）
        ///                                                  空为确定修改 
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private ICollection<ParamBase> ParamBaseValueChangedRule(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, int index, TemplateBase template = null)
        {
            // A missing frequency, reverse or duplex entry or parameter ends with null, which
            // AppliedPassivityParamRule treats as passing.
            InitiativeParam freqParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            if (freqParamId == null)
            {
                return null;
            }

            ParamBase upCurPb = initiativeParamBases.FirstOrDefault(x => x.Id == freqParamId.ParamId);
            if (upCurPb == null)
            {
                return null;
            }

            double upFreq = double.Parse(upCurPb.Value);

            InitiativeParam reverseParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1);
            if (reverseParamId == null)
            {
                return null;
            }

            ParamBase reverseParam = initiativeParamBases.FirstOrDefault(x => x.Id == reverseParamId.ParamId);
            if (reverseParam == null)
            {
                return null;
            }

            InitiativeParam duplexSpacingParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
            if (duplexSpacingParamId == null)
            {
                return null;
            }

            ParamBase duplexSpacingParam = initiativeParamBases.FirstOrDefault(x => x.Id == duplexSpacingParamId.ParamId);
            int duplexSpacingValue = 0;
            // Value "7" takes the spacing from parameter 52 of block 35 times 1000, leaving 0 if
            // that parameter is absent; otherwise UiValue times 1,000,000, so "266" gives
            // 266000000.
            if (duplexSpacingParam.Value == "7")
            {
                ParamBase customizingParam = BlockDataFactory.Instance.FindBlockData(35, template).Params.FirstOrDefault(x => x.Id == 52);
                if (customizingParam != null)
                {
                    duplexSpacingValue = (int.Parse(customizingParam.Value) * 1000);
                }
            }
            else
            {
                duplexSpacingValue = (int)(Convert.ToDouble(duplexSpacingParam.UiValue) * 1000000);
            }
            double downFreq = 0;
            // Reverse "1" places the paired frequency above the up frequency by the spacing; any
            // other value places it below.
            downFreq = reverseParam.Value == "1" ? upFreq + duplexSpacingValue : upFreq - duplexSpacingValue;

            #region 重新计算中心频率
            InitiativeParam channelNumParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 6);
            ParamBase channelNumParam = null;
            if (channelNumParamId != null)
            {
                channelNumParam = initiativeParamBases.FirstOrDefault(x => x.Id == channelNumParamId.ParamId);
            }

            InitiativeParam channelStepParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 7);
            ParamBase channelStepParam = null;
            if (channelStepParamId != null)
            {
                channelStepParam = initiativeParamBases.FirstOrDefault(x => x.Id == channelStepParamId.ParamId);
            }

            // Shifts the side chosen by the reverse flag by (channel number - 1) * step * 0.025 *
            // 1,000,000, so channel 3 with step 2 adds 100000; downFreq was derived from the
            // unshifted up frequency.
            if (channelNumParam != null && channelStepParam != null)
            {
                if (reverseParam.Value == "0")
                {
                    upFreq += (double.Parse(channelNumParam.Value) - 1) * double.Parse(channelStepParam.Value) * 0.025 * 1000000;
                }
                else
                {
                    downFreq += (double.Parse(channelNumParam.Value) - 1) * double.Parse(channelStepParam.Value) * 0.025 * 1000000;
                }
            }

            #endregion

            // The paired frequency's own range only decides the result for index 0; the failing
            // parameter is marked OutRange and returned alone.
            if (!IsCorrectRange(template.ModelNumber, downFreq, upCurPb) && index == 0)
            {
                ParamBase temp = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == index).ParamId);
                if (temp != null)
                {
                    temp.UIValidateResult.ErrorType = ErrorTypeEnum.OutRange;
                    return new List<ParamBase>() { temp };
                }

            }

            // For every index both frequencies must pass IsCorrectRange, and a blank model number
            // also fails here; the returned list holds the parameter at the given index, while
            // null accepts the change.
            if (!IsInSameFreqBand(template.ModelNumber, downFreq, upFreq, upCurPb))
            {
                return new List<ParamBase>() { initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == index).ParamId) };
            }
            return null;
        }

        /// <summary>
        /// 应用被动数据块联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityBlockDatas">被动数据块</param>
        /// <param name="relation">环节基本信息</param>
        /// <param name="args">事件参数</param>
        /// <param name="template">数据模板</param>
        /// <returns></returns>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BlockData> AppliedPassivityBlockRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BlockData> passivityBlockDatas, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // With no event but a template, the first initiative parameter is made non-editable in
            // a Prog or ProgArray block, both in the row template and in every existing row.
            if (args == null && template != null)
            {
                var initiativeParam = relation.InitiativeParamCollection.FirstOrDefault();
                var initiativeBlockData = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);
                if (initiativeBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.Prog || initiativeBlockData.BlockType == DBService.Common.EnumsDefine.BlockType.ProgArray)
                {
                    initiativeBlockData.Table.DataTemplate.GetParamByParamId(initiativeParam.ParamId).SetUiType(ParamUiType.NonEditable);
                    foreach (var row in initiativeBlockData.Table.RowParams)
                    {
                        row.GetParamByParamId(initiativeParam.ParamId).SetUiType(ParamUiType.NonEditable);
                    }
                }
            }

            // Besides missing inputs, a relation stored by CalculateRulePattern also ends here,
            // after the non-editable step above.
            if (_relation != null || initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            BlockData passivityBlock = passivityBlockDatas.FirstOrDefault();
            if (passivityBlock == null || passivityBlock.Table == null)
            {
                return null;
            }

            List<int> err3545Param = new List<int>();
            // Collects the passive parameter ids in Index order 0 to Count-1, so the collection
            // must hold one entry for each of those indexes.
            for (int i = 0; i < relation.PassivityBlockCollection.Count; i++)
            {
                err3545Param.Add(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == i).ParamId);
            }

            passivityBlock.Table.DataTemplate.GetParamList().ForEach(x =>
            {
                if (err3545Param.Contains(x.Id))
                {
                    x.Enable = false;
                }
            });

            //再次确认，避免固定信道参数为行级别不能禁用
            if (passivityBlock.Table.RowParams != null && passivityBlock.Table.RowParams.Count > 0)
            {
                // Disables the same ids in every existing row as well; each row must contain every
                // collected id.
                passivityBlock.Table.RowParams.ToList().ForEach(x =>
                 {
                     err3545Param.ForEach(y =>
                     {
                         x.GetParamByParamId(y).Enable = false;
                     });
                 });
            }
            return passivityBlockDatas;
        }

        #endregion

        #region 判断是否超出频段范围

        /// <summary>
        /// Returns true only if up to three checks all pass: with increase range data and a UiValue
        /// above 800, freqValue must lie in at least one RAM range; within the adapter's model
        /// bounds times 1,000,000 when it reports them; and within the parameter's own Min and Max
        /// times 1,000,000.
        /// </summary>
        private bool IsCorrectRange(string modelNumber, double freqValue, WELRITO.Data.BusinessData.ParamBase freParam)
        {
            int max = 0;
            int min = 0;
             bool result = true;
            bool inArea = false;
            if (freParam.IncreaseRangeDatas!=null && double.Parse(freParam.UiValue)>800)
            {
                foreach (IncreaseRangeBase temp in freParam.IncreaseRangeDatas.GetRamRanges())
                {
                    // RAM range bounds are compared with freqValue as they stand, without the
                    // 1,000,000 scaling used by the other two checks.
                    max = int.Parse(temp.Max.Value.ToString());
                    min = int.Parse(temp.Min.Value.ToString());

                    if (IsCorrectFre(freqValue, max, min))
                    {
                        inArea = true;
                        break;
                    }
                }
                if (inArea)
                {
                    result= true;
                }
                else
                {
                    result = false;
                }
            }
          
            // min and max are passed by reference, so when the adapter returns false they may
            // still hold the last RAM range bounds until they are overwritten below.
            if (ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref min, ref max)
                && (freqValue < min * 1000000.0 || freqValue > max * 1000000.0))
            {
                result = false;
            }

            max = Convert.ToInt32(freParam.Max.ToString()) * 1000000;
            min = Convert.ToInt32(freParam.Min.ToString()) * 1000000;
            

         

            if (freqValue < min || freqValue > max)
            {

                result = false;
            }
            return result;
        }
        /// <summary>
        /// Bounds are inclusive: a value equal to min or max passes.
        /// </summary>
        private bool IsCorrectFre(double freqValue, int max, int min)
        {

            if (freqValue < min || freqValue > max)
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// Both values are checked against the same parameter's ranges and model bounds; a null,
        /// empty or whitespace model number returns false without checking either value.
        /// </summary>
        private bool IsInSameFreqBand(string modelNumber,double upFreq,double downFreq, WELRITO.Data.BusinessData.ParamBase Fre)
        {
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                var upResult = IsCorrectRange(modelNumber, upFreq, Fre);
                var downResult = IsCorrectRange(modelNumber, downFreq, Fre);

                if (upResult && downResult)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 117714	[嵌入式工具][并行研发需求][G2-CPS-FUNC-764][固定信道频率设置][添加一个联动]
        /// <summary>
        /// Maps 0 to 3 onto offsets 0, +0.00625, -0.00625 and +0.0125, returning the offset and
        /// storing it in ramValue; FrequencyChangedRule saves the matching input as the offset
        /// index, and any other input gives -1.
        /// </summary>
        private double GetOffset(int val, ref double ramValue)
        {
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return 0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
                default:
                    ramValue = -1;
                    return -1;
            }
        }
        #endregion
    }
}
