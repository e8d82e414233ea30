/*
 * Validates a scan channel list entry by checking that its downlink frequency, channel count,
 * channel step and duplex spacing keep the channel range inside the model's frequency band. When
 * they do not, an excess error is set on the downlink frequency param. AppliedPassivityParamRule
 * maps the relation indices to params and filters events. IsFrequencyOverflow computes the end and
 * duplex frequencies. IsInSameFreqBand and IsCorrectRange compare them with the band's RAM ranges
 * and the model's NbFrequency limits. The rule only sets a validation result; it does not change
 * any values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using System.Collections;
using G2CPS.DBService.Common;
using DotNet.Language;
using G2CPS.DBService.Common.EnumsDefine;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 规则：Stntasdard-rule-TFT-sb-Scan555-DownlinkFrequency & ChannelNum & ChannelStep & DuplexSpacing 当这四个参数填写值不满足频段值，触发此规则
    /// </summary>
    class SameFreqBandFixedChannelScanChannelListRule : ComlpexRuleBase
    {
        private const string forbidden = "0"; //禁止
        private const string enabled = "1"; //允许

        public override int GetLinkType()
        {
            return (int)GroupRelationalType.SameFreqBandFixedChannelScanChannelList ;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TFT_SB;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
          ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The rule acts only on modify events for the ScanChannelList block. Any other source
            // or block returns null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

            if (args == null) return null;
            if (args.Source != UpdateSource.Modify) return null;
            
            // The as cast yields null for other argument types. The block check below reads from
            // it without a null test.
            RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;

            //获取初始化参数Frequency
            InitiativeParam FrequencyConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            // Initiative index 0 is the downlink frequency, 1 the duplex spacing, 2 the channel
            // step and 3 the channel count. Index 4, fetched inline below, is the
            // reverse-operation flag, and passive index 5 is the band param.
            InitiativeParam DuplexSpacingConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1);
            InitiativeParam ChannelStepConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2);
            InitiativeParam ChannelNumConfig = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3);
            PassivityParam FreBandConfig = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 5);

            if (rowValueChangedArgs.GetBlockId() != ((int)ScanBlocks.ScanChannelList)) return null;

            ParamBase DownlinkFrequencyPb = initiativeParamBases.FirstOrDefault(x => x.Id == FrequencyConfig.ParamId);
            ParamBase DuplexSpacingPb = initiativeParamBases.FirstOrDefault(x => x.Id == DuplexSpacingConfig.ParamId);
            ParamBase ChannelStepPb = initiativeParamBases.FirstOrDefault(x => x.Id == ChannelStepConfig.ParamId);
            ParamBase ChannelNumPb = initiativeParamBases.FirstOrDefault(x => x.Id == ChannelNumConfig.ParamId);
            ParamBase FrePb = passivityParamBases.FirstOrDefault(x => x.Id == FreBandConfig.ParamId);
            ParamBase ReverseOperationPb = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 4).ParamId);

            if (DownlinkFrequencyPb == null
                || DuplexSpacingPb == null
                || ChannelStepPb == null
                || ChannelNumPb == null
                ||ReverseOperationPb==null) return null;

            // Resetting to OK first clears an earlier excess error once the values pass the check
            // below.
            DownlinkFrequencyPb.SetValidateResult(ErrorTypeEnum.OK);

            string modelFreTx="";
            string modelFreRx = "";

            // The Tx and Rx strings filled here are not used by the check that follows. The call
            // returns false early when the model number is shorter than 7 characters.
            GetFreqRange(template.ModelNumber, ref modelFreTx, ref modelFreRx);

            // All four value strings and the duplex UiValue are parsed as numbers inside this
            // call. A non-numeric value throws instead of marking an error.
            bool isFrequencyOverflow = IsFrequencyOverflow(template,DownlinkFrequencyPb, DuplexSpacingPb, ChannelNumPb, ChannelStepPb,ReverseOperationPb);
            if (isFrequencyOverflow)
            {
                DownlinkFrequencyPb.SetValidateResult(ErrorTypeEnum.Frequency_FrequencyExcess);
            }

            return passivityParamBases;
        }


        /// <summary>
        /// 判断信道列表的频率是否越界
        /// </summary>
        private bool IsFrequencyOverflow(TemplateBase template, ParamBase DownlinkFrequencyPb, ParamBase DuplexSpacingPb, ParamBase ChannelNumPb, ParamBase ChannelStepPb,ParamBase ReverseOperation) 
        { 
            // Returns true, meaning overflow, when the first and last channel fall in different
            // 100-unit bands (value divided by 1000000, then by 100). It also returns true when
            // either the downlink or the duplex frequency fails IsCorrectRange.
            bool isInSucessSameRangeRx = true;
            double DlinkFre = 0;
            double DlinkendFre = 0;
            double DupLinkFre = 0;

            double DlinkFreBegin = double.Parse(DownlinkFrequencyPb.Value);
            DlinkFre = DlinkFreBegin;
            // End frequency is start + (count - 1) * step * 0.025 * 1000000. For example, a start
            // of 400000000 with 10 channels and a step of 2 gives 400000000 + 9 * 2 * 25000 =
            // 400450000.
            DlinkendFre = DlinkFre + (double.Parse(ChannelNumPb.Value) - 1d) * double.Parse(ChannelStepPb.Value) * 0.025 * 1000000;
            int ks = 0;
            // With duplex value "7", the offset comes from param 52 of block 35, multiplied by
            // 1000. Otherwise the displayed spacing is multiplied by 1000000, so a UiValue of "10"
            // gives 10000000.
            if (DuplexSpacingPb.Value == "7")
            {
                // Block35 is dereferenced without a null check, so the template must contain block
                // 35 for this path.
                BlockData Block35 = BlockDataFactory.Instance.FindBlockData(35, template, false);
                //找到频差偏移的数据
                ParamBase fpc = Block35.Params.FirstOrDefault(x => x.Id == 52);
                if (fpc != null)
                {
                    ks = int.Parse(fpc.Value) * 1000;
                }
            }
            else
            {
                ks = (int)(Convert.ToDouble(DuplexSpacingPb.UiValue) * 1000000);
            }

            // The duplex frequency is offset from the start frequency only, not from the end. Flag
            // "1" adds the offset and any other value subtracts it.
            DupLinkFre = ReverseOperation.Value.Equals("1") ? DlinkFreBegin + ks : DlinkFreBegin - ks;

            // Continuing the example, 400000000 and 400450000 both truncate to 4, so this step
            // alone reports no overflow.
            if ((int)(DlinkFre / 1000000 / 100) == (int)(DlinkendFre / 1000000 / 100))
            {
                isInSucessSameRangeRx = false;
            }
           
            if (!IsInSameFreqBand(template.ModelNumber, DupLinkFre, DlinkFre, DownlinkFrequencyPb))
            {
                isInSucessSameRangeRx = true;
            }

            return isInSucessSameRangeRx;
        }

        /// <summary>
        /// 根据频率值，取最大和最小值，进行比较
        /// </summary>
        private bool IsInSameFreqBand(string modelNumber, double upFreq, double downFreq,ParamBase Fre)
        {
            // An empty or whitespace model number makes both frequencies count as out of band, so
            // the caller reports overflow.
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                bool isUpfreqinRange = IsCorrectRange(modelNumber, upFreq,Fre);
                bool isdownFreqinRange = IsCorrectRange(modelNumber, downFreq,Fre);
                if (isUpfreqinRange && isdownFreqinRange)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 用型号号的NbFrequency对比频率
        /// </summary>
        private bool IsCorrectRange(string modelNumber, double freqValue,ParamBase Fre=null)
        {
            int maxFreq = 0;
            int minFreq = 0;
            bool isFreqValid = true;
        
            bool IsFibin800= false;

            // The band check applies only when the passed param's UiValue exceeds 800. It then
            // passes if any RAM range contains the frequency, with both ends inclusive.
            if (Fre != null && double.Parse(Fre.UiValue) > 800)
            {
                List<IncreaseRangeBase> listdata = Fre.IncreaseRangeDatas.GetRamRanges();
                foreach (var item in listdata)
                {
                    maxFreq = int.Parse(item.Max.Value.ToString());
                    minFreq = int.Parse(item.Min.Value.ToString());
                    if (IsCorrectFre(freqValue, maxFreq, minFreq)) 
                    {
                        IsFibin800 = true;
                        break;
                    }
                }
                if (IsFibin800)
                {
                    isFreqValid = true;
                }
                else
                {
                    isFreqValid= false;
                }
               
            }

            // minFreq and maxFreq are overwritten here by the model lookup. A frequency must pass
            // this model check as well as the band check, so either one can reject it.
            DataManager.ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref minFreq, ref maxFreq);
            if (freqValue < minFreq || freqValue > maxFreq)
            {
                isFreqValid= false;
            }
            return isFreqValid;
        }

        // 根据型号的型号号获取NB频段范围
        private bool GetFreqRange(string modelNumber, ref string freqTx, ref string freqRx)
        {
            // The model number is dereferenced first, so a null model number throws here. A number
            // or a lookup result shorter than 7 characters returns false without touching the
            // outputs.
            if (7 > modelNumber.Length)
            {
                return false;
            }
            string strfre = DataBaseAdapter.Instance.GetModelNumber_NbFrequency(modelNumber);

            // 如果获取不到、或者长度小于7. 则修改失败
            if (strfre.Length < 7)
            {
                return false;
            }
            // After spaces are removed the result is split on ';'. A single entry fills both
            // outputs whole; otherwise the first two entries lose their first three characters.
            string[] arrfre = strfre.Replace(" ", "").Split(';');
            List<string> freqList = arrfre.ToList();
            if (freqList.Count <= 1)
            {
                freqTx = freqRx = freqList[0];
            }
            else
            {
                freqTx = freqList[0].Substring(3);
                freqRx = freqList[1].Substring(3);
            }

            return true;
        }

        /// <summary>
        /// 是否是频率值
        /// </summary>
        private bool IsCorrectFre(double freqValue, int max, int min)
        {
            // Both bounds are inclusive, so a frequency equal to min or max is accepted.
            if (freqValue < min || freqValue > max)
            {
               return false;
            }
            return true;
        }

        /// <summary>
        /// Reads characters 0 to 2 and 4 to 6 as whole numbers and scales each by 1000000. For
        /// example, "400-470" gives 400000000 and 470000000. A string that is too short or not
        /// numeric is caught and returns false.
        /// </summary>
        private bool GetFreqRange(string frequence, ref int minFreq, ref int maxFreq)
        {
            if (string.IsNullOrWhiteSpace(frequence)) return false;
            try
            {
                minFreq = Convert.ToInt32(frequence.Substring(0, 3)) * 1000000;
                maxFreq = Convert.ToInt32(frequence.Substring(4, 3)) * 1000000;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
