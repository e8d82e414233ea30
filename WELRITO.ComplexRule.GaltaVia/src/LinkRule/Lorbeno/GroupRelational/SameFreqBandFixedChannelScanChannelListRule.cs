/*
 * Checks a downlink frequency entry against the device's allowed frequencies when a template
 * change touches block 34 under this Lorbeno link type. From the downlink frequency, channel count
 * and channel step it works out where the channel list ends, and from the duplex spacing and a
 * direction flag it works out the paired frequency. The downlink field is first cleared to no
 * error. It is then marked with a format error when the list crosses a 100,000,000-wide block or
 * either frequency falls outside the allowed ranges. The ranges come from the downlink parameter's
 * own range list and from the model number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataBaseService;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    class SameFreqBandFixedChannelScanChannelListRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x108D;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }
        
        private const string forbidden = "0";
        private const string enabled = "1";

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs, a missing event, and any source other than TemplateChanged
            // all return null without touching validation state.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }
            else if (args.Source != UpdateSource.TemplateChanged)
            {
                return null;
            }

            RowValueChangedArgs aggs = args as RowValueChangedArgs;
            // Initiative config indices 0 to 4 give the downlink frequency, duplex spacing,
            // channel step, channel count and direction flag; passivity index 5 gives the band
            // parameter.
            InitiativeParam FrequencyConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            InitiativeParam DuplexSpacingConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1);
            InitiativeParam ChannelStepConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
            InitiativeParam ChannelNumConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3);
            PassivityParam FreBandConfig = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5);

            // Only changes raised in block 34 are checked.
            if (aggs.GetBlockId() != 34) { return null; }

            ParamBase DownlinkFrequencyPb = initiativeParamBases.FirstOrDefault(x => x.Id == FrequencyConfig.ParamId);
            ParamBase DuplexSpacingPb = initiativeParamBases.FirstOrDefault(x => x.Id == DuplexSpacingConfig.ParamId);
            ParamBase ChannelStepPb = initiativeParamBases.FirstOrDefault(x => x.Id == ChannelStepConfig.ParamId);
            ParamBase ChannelNumPb = initiativeParamBases.FirstOrDefault(x => x.Id == ChannelNumConfig.ParamId);
            ParamBase FreBandPb = passivityParamBases.FirstOrDefault(x => x.Id == FreBandConfig.ParamId);
            ParamBase ReverseOperation = initiativeParamBases.FirstOrDefault(x => x.Id
                == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 4).ParamId);
            // If any of the five initiative parameters is absent, no validation result is changed.
            if (DownlinkFrequencyPb == null || DuplexSpacingPb == null || ChannelStepPb == null || ChannelNumPb == null || ReverseOperation == null)
            {
                return null;
            }
            // The error is reset before the check, so a value corrected since the last run loses
            // its old format error.
            DownlinkFrequencyPb.SetValidateResult(WELRITO.Data.BusinessData.ErrorTypeEnum.NoError);
            string NbFrequency = string.Empty;
            string NbFrequency_end = string.Empty;
            GetFreqRange(template.ModelNumber, ref NbFrequency, ref NbFrequency_end);
            List<string> tmp = NbFrequency.Split('|').ToList();
            // On overflow only the downlink frequency field is marked; passivityParamBases is
            // returned either way.
            if (IsFrequencyOverflow(template, DownlinkFrequencyPb, DuplexSpacingPb, ChannelNumPb, ChannelStepPb, ReverseOperation))
            {
                int index = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
                ParamBase ChangedPb = aggs.CurrentRow.GetParamByParamId(aggs.ParamId);
                DownlinkFrequencyPb.SetValidateResult(ErrorTypeEnum.Formate);
            }
           
            return passivityParamBases;
        }

        /// <summary>
        /// Example: a downlink of 400,000,000 with 10 channels and a step of 2 ends at 400,000,000
        /// + 9 × 2 × 25,000 = 400,450,000, so the step counts in units of 25,000.
        /// </summary>
        private bool IsFrequencyOverflow(TemplateBase template, ParamBase DownlinkFrequencyPb, ParamBase DuplexSpacingPb, ParamBase ChannelNumPb, ParamBase ChannelStepPb, ParamBase ReverseOperation)
        {
            bool isOverflow = true;
            double aim_up = 0;
            double aim_down = 0;
            double aim_end = 0;
            double sourceUpFreqValue = double.Parse(DownlinkFrequencyPb.Value);
            aim_down = sourceUpFreqValue;
            aim_end = aim_down + (double.Parse(ChannelNumPb.Value) - 1) * double.Parse(ChannelStepPb.Value) * 0.025 * 1000000;
            int gateValue = 0;
            // A spacing value of "7" takes the gap from param 52 of block 35, scaled by 1000; any
            // other value takes the shown spacing scaled by 1,000,000.
            if (DuplexSpacingPb.Value == "7")
            {
                var Doplexdatas = BlockDataFactory.Instance.FindBlockData(35, template);
                ParamBase uivalue = Doplexdatas.Params.FirstOrDefault(x => x.Id == 52);
                if (uivalue != null)
                {
                    gateValue = int.Parse(uivalue.Value) * 1000;
                   
                }
            }
            else
            {
                gateValue = (int)(Convert.ToDouble(DuplexSpacingPb.UiValue) * 1000000);
            }
            // A direction flag of "1" puts the paired frequency above the downlink; any other
            // value puts it below.
            aim_up = ReverseOperation.Value.Equals("1") ? sourceUpFreqValue + gateValue : sourceUpFreqValue - gateValue;
            double DownFreqValue = double.Parse(ChannelNumPb.Value);
            double DuplexSpacingValue = double.Parse(ChannelStepPb.Value);
            // Integer division by 1,000,000 and then by 100 groups frequencies into
            // 100,000,000-wide blocks. 400,000,000 and 400,450,000 both give 4 and pass, while
            // 399,990,000 and 400,010,000 give 3 and 4 and stay overflowed.
            if ((((int)aim_down / 1000000) / 100) == (((int)aim_end / 1000000) / 100))
            {
                isOverflow = false;
            }
            // The range check can only turn the result into overflow, and it tests the downlink
            // and paired frequencies but not the end of the list.
            if (!IsInSameFreqBand(template.ModelNumber, aim_up, aim_down, DownlinkFrequencyPb))
            {
                isOverflow = true;
            }
            return isOverflow;
        }

        /// <summary>
        /// A blank model number always fails; otherwise both frequencies must pass IsCorrectRange.
        /// </summary>
        private bool IsInSameFreqBand(string modelNumber, double upFreq, double downFreq,ParamBase Fre)
        {
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                bool UpPass = IsCorrectRange(modelNumber, upFreq,Fre);
                bool DownPass = IsCorrectRange(modelNumber, downFreq,Fre);
                if (UpPass && DownPass)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsCorrectRange(string modelNumber, double freqValue, ParamBase Fre = null)
        {
            int maxFreq = 0, minFreq = 0;
            bool IsMatch = true;
            bool containflag = false;
            // When the parameter's shown value is above 800, the frequency must lie in at least
            // one of its range entries; otherwise the range list is skipped and IsMatch stays
            // true.
            if (Fre != null && double.Parse(Fre.UiValue) > 800)
            {
                foreach (var frange in Fre.IncreaseRangeDatas.GetRamRanges())
                {
                    maxFreq = int.Parse(frange.Max.Value.ToString());
                    minFreq = int.Parse(frange.Min.Value.ToString());
                    if (IsCorrectFre(freqValue, maxFreq, minFreq))
                    {
                        containflag = true;
                        break;
                    }
                }
                if (containflag)
                {
                    IsMatch = true;
                }
                else
                {
                    IsMatch = false;
                }
            }
            // The model-number limits are checked in every case, so the frequency must also lie
            // within the bounds written into minFreq and maxFreq here.
            ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref minFreq, ref maxFreq);
            if (freqValue < minFreq || freqValue > maxFreq)
            {
                IsMatch = false;
            }
            return IsMatch;

        }
        /// <summary>
        /// 获取收发频率字符传
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="freqTx"></param>
        /// <param name="freqRx"></param>
        /// <returns></returns>
        private  bool GetFreqRange(string modelNumber, ref string freqTx, ref string freqRx)
        {

            // A model number or frequency string shorter than 7 characters yields false with both
            // outputs left unchanged.
            if (7 > modelNumber.Length)
            {
                return false;
            }
          string freq = DataBaseAdapter.Instance.GetModelNumber_NbFrequency(modelNumber).ToString();
          if (freq.Length < 7)
            return false;
          // Spaces are removed and the string is split on ';'. A single part is used whole for
          // both outputs; otherwise the first three characters are dropped from each of the first
          // two parts.
          List<string> freq_list = freq.Replace(" ", "").Split(';').ToList();
          if (freq_list.Count <= 1)
            freqTx = freqRx = freq_list[0];
          else
          {
            freqTx = freq_list[0].Substring(3);
            freqRx = freq_list[1].Substring(3);
          }
            return true;
        }
    
        /// <summary>
        /// Both bounds are inclusive.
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
        /// Reads characters 0 to 2 and 4 to 6 as whole numbers scaled by 1,000,000, so "400-470"
        /// gives 400,000,000 and 470,000,000. A string that is too short or not numeric returns
        /// false, possibly after minFreq has already been set.
        /// </summary>
        private bool GetFreqRange(string frequence, ref int minFreq, ref int maxFreq)
        {
            if (string.IsNullOrWhiteSpace(frequence))
            {
                return false;
            }
            try
            {
                minFreq = (Convert.ToInt32(frequence.Substring(0, 3))) * 1000000;
                maxFreq = (Convert.ToInt32(frequence.Substring(4, 3))) * 1000000;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
