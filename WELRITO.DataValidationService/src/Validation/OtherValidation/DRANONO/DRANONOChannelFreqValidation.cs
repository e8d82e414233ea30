/*
 * Validates the carrier frequency, the duplex spacing and one further value of each row in the
 * fixed-frequency table (block 32) and the scan table (block 34). Each row goes to Deal with a
 * list of parameter IDs whose positions give each value's role, so the same steps serve both
 * tables. Deal picks the spacing choices for the row's frequency band from a 16×8 table of default
 * spacings and sets them as the spacing parameter's range. It then computes the paired frequency
 * and checks both frequencies against the template parameter's limits, writing errors to the row's
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.DataValidationService.Validation.OtherValidation.DRANONO;
using DotNet.Language;

namespace WELRITO.DataValidationService.Validation.OtherValidation.DRANONO
{
    /// <summary>
    /// DRANONO 所有载频的频率限制
    /// </summary>
    internal class DRANONOChannelFreqValidation : ValidationBase 
    {
        /// <summary>
        /// 双工间隔Block
        /// </summary>
        public const int DuplexSpacingCustomizeBlockId = 35;

        /// <summary>
        /// 用户自定义的双工间隔
        /// </summary>
        public const int DuplexSpacingCustomizeFlexsibleDuplexSpace = 52;

        /// <summary>
        /// 固定频率的
        /// </summary>
        int _dranonoFixChannelFreqTableID = 32;

        /// <summary>
        /// 非固定频率
        /// </summary>
        int _dranonoScanChannelFreqTableID = 34;

        /// <summary>
        /// 双工间隔默认值
        /// </summary>
        private string[,] _dilexSpacingArray = new string[16, 8];

        /// <summary>
        /// Rows of the spacing table are frequency bands (the carrier frequency divided by 100,
        /// truncated), and columns 0–7 become the choice keys. Only rows 3–9 are filled, and column
        /// 7 of each holds the localized custom-spacing label. Cells left null are skipped by
        /// GetUIValue, so bands 0–2 and 10–15 yield an empty choice list.
        /// </summary>
        public DRANONOChannelFreqValidation()
        {
            _dilexSpacingArray[3, 0] = "10";
            _dilexSpacingArray[3, 1] = "36";
            _dilexSpacingArray[3, 2] = "0";
            _dilexSpacingArray[3, 3] = "8";
            _dilexSpacingArray[3, 4] = "18";
            _dilexSpacingArray[3, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[4, 0] = "10";
            _dilexSpacingArray[4, 1] = "7";
            _dilexSpacingArray[4, 2] = "0";
            _dilexSpacingArray[4, 3] = "8";
            _dilexSpacingArray[4, 4] = "5";
            _dilexSpacingArray[4, 5] = "9.5";
            _dilexSpacingArray[4, 7] = LanguagePackage.FindKey("DUXDuplex");


            _dilexSpacingArray[5, 0] = "10";
            _dilexSpacingArray[5, 2] = "0";
            _dilexSpacingArray[5, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[6, 0] = "10";
            _dilexSpacingArray[6, 2] = "0";
            _dilexSpacingArray[6, 4] = "30";
            _dilexSpacingArray[6, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[7, 2] = "0";
            _dilexSpacingArray[7, 4] = "30";
            _dilexSpacingArray[7, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[8, 1] = "45";
            _dilexSpacingArray[8, 2] = "0";
            _dilexSpacingArray[8, 3] = "18";
            _dilexSpacingArray[8, 7] = LanguagePackage.FindKey("DUXDuplex");

            _dilexSpacingArray[9, 1] = "45";
            _dilexSpacingArray[9, 2] = "0";
            _dilexSpacingArray[9, 3] = "18";
            _dilexSpacingArray[9, 4] = "39";
            _dilexSpacingArray[9, 7] = LanguagePackage.FindKey("DUXDuplex");

        }


        #region IValidation 成员

        public override void ValidationData(WELRITO.BusinessData.FileBusinessData data, WELRITO.Data.BusinessData.TemplateBase template)
        {
            TableInformation fixedChannel = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoFixChannelFreqTableID);
            TableInformation unfixedChannel = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoScanChannelFreqTableID);

            // Positions in these lists give each ID its role in Deal: 0 is the carrier frequency,
            // 1 the duplex switch, 2 the spacing choice, 5 a value that must not be negative, and
            // 6 and 7 the multiplier and step of the scan offset. The fixed list has only six
            // entries, so positions 6 and 7 give null for fixed rows and no offset is applied.
            List<int> _FixedChannelIdList = new List<int>() { 2110, 999, 1000, 998, 1001, 1003 };
            List<int> _UnfixedChannelIdList = new List<int>() { 2112, 57, 865, 58, 1011, 1013, 1015, 59 };

            if (fixedChannel != null)
            {
                foreach (ParamGroupInformation group in fixedChannel.TableData)
                {
                    Deal(group, _FixedChannelIdList, template);
                }
            }

            if (unfixedChannel != null)
            {
                foreach (ParamGroupInformation group in unfixedChannel.TableData)
                {
                    Deal(group, _UnfixedChannelIdList, template);
                }
            }
        }
        #endregion

        /// <summary>
        /// 根据参与数获取该属性信息
        /// </summary>
        /// <param name="group">群</param>
        /// <param name="idlist">参数ID集合</param>
        /// <param name="index">参数位置</param>
        /// <returns></returns>
        private ParamInformation GetParamInformation(WELRITO.BusinessData.ParamGroupInformation group, List<int> idlist, int index)
        {
            // Returns null both for a position outside the list and for a row lacking that ID, so
            // callers treat the two cases alike.
            if (index > -1 && idlist.Count > index)
            {
                return group.ParamsData.FirstOrDefault(p => p.Id == idlist.ElementAt(index));
            }
            else
            {
                return null;
            }
        }

        #region 对双工间隔的数据的处理
        /// <summary>
        /// 获得UI显示的双工间隔信息
        /// </summary>
        /// <param name="freqBand"></param>
        /// <returns></returns>
        public IDictionary<string, string> GetUIValue(int freqBand)
        {
            // Walks columns 0–7 of the band's row, using the column index as key and the cell text
            // as value; blank cells and texts already added are skipped. Example for band 5:
            // {"0":"10", "2":"0", "7": custom label}. A band outside 0–15 throws
            // IndexOutOfRangeException.
            IDictionary<string, string> doubleSpaceUI = new Dictionary<string, string>();
            for (int i = _dilexSpacingArray.GetLowerBound(1); i <= _dilexSpacingArray.GetUpperBound(1); i++)
            {
                string value = _dilexSpacingArray[freqBand, i];
                if (!string.IsNullOrWhiteSpace(value) && !doubleSpaceUI.ContainsKey(i.ToString()) && !doubleSpaceUI.Values.Contains(value))
                {
                    if (i == 7)
                    {
                        doubleSpaceUI.Add(i.ToString(), LanguagePackage.FindKey("DUXDuplex"));
                    }
                    else
                    {
                        doubleSpaceUI.Add(i.ToString(), _dilexSpacingArray[freqBand, i].ToString());
                    }
                }
            }
            return doubleSpaceUI;
        }

        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="group"></param>
        private void Deal(WELRITO.BusinessData.ParamGroupInformation group, List<int> idlist, WELRITO.Data.BusinessData.TemplateBase template)
        {
            //处理信道数据
            ParamInformation block = GetParamInformation(group, idlist, 5);
            // A negative value at position 5 replaces that parameter's errors with a single
            // OutRange; a non-negative value leaves them untouched.
            if (int.Parse(block.Value) < 0)
            {
                block.ValidationResult.ValidationErrors.Clear();
                block.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
            }

            //获取载频
            ParamInformation chnFreq = GetParamInformation(group, idlist, 0);
            if (chnFreq == null)
            {
                return;
            }
            // Scaled by 1,000,000: "403.5" becomes 403,500,000, the scale all later comparisons
            // use.
            double chnFreqValue = double.Parse(chnFreq.Value) * 1000000.0;

            //获得双工间隔
            ParamInformation duplexSpace = GetParamInformation(group, idlist, 1);
            if (duplexSpace == null)
            {
                return;
            }

            ParamInformation doubleSpaceIdValue = GetParamInformation(group, idlist, 2);

            int dlexSpaceValue = 0;
            // The custom label takes the custom spacing from block 35 and multiplies it by 1000. If that
            // parameter is absent, the spacing stays 0.
            if (doubleSpaceIdValue.Value == LanguagePackage.FindKey("DUXDuplex"))
            {
                ParamBase flexDoubleSpaceParam = DataManager.BlockDataFactory.Instance.FindBlockData(DuplexSpacingCustomizeBlockId, template, false).Params.FirstOrDefault(x => x.Id == DuplexSpacingCustomizeFlexsibleDuplexSpace);
                if (flexDoubleSpaceParam != null)
                {
                    dlexSpaceValue = int.Parse(flexDoubleSpaceParam.Value) * 1000;
                }
            }
            else
            {

                double iDoubleSpaceValue = 0;
                // Only numeric text passes. Anything else is flagged ErrorValue and the
                // frequency checks for this row are skipped.
                if (!double.TryParse(doubleSpaceIdValue.Value, out iDoubleSpaceValue))
                {
                    doubleSpaceIdValue.ValidationResult.AddValidationError(DataValidationResultType.ValueWrong);
                    return;
                }
                else
                {
                    // Example: "9.5" gives 9,500,000, on the same scale as the carrier frequency.
                    dlexSpaceValue = (int)(Convert.ToDouble(doubleSpaceIdValue.Value) * 1000000);
                }

            }
            // Clearing after both branches drops any earlier error on the spacing parameter before
            // the choice check below can reapply it.
            doubleSpaceIdValue.ValidationResult.ValidationErrors.Clear(); 
            
            double frequenceBand = 0;
            if (double.TryParse(chnFreq.Value, out frequenceBand))
            {
                // The band is the hundreds part of the frequency: 403.5 gives 4.035, which the
                // cast below truncates to row 4.
                frequenceBand = frequenceBand / 100;
            }
            else
            {
                return;
            }
            IDictionary<string, string> uiDic = GetUIValue((int)frequenceBand);

            // A spacing text absent from the band's choices is marked ValueWrong, and this
            // includes every value, even the custom label, in a band whose row is empty.
            if (!(uiDic as Dictionary<string, string>).ContainsValue(doubleSpaceIdValue.Value))
            {
                doubleSpaceIdValue.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
            }

            // The same choices become the spacing parameter's allowed range in the template, so
            // the range follows the row's current band.
            template.FindParamBase(new List<int>() { doubleSpaceIdValue.Id }).FirstOrDefault().SetRange(uiDic, true);

            double freqValue = 0;
            ParamInformation dupFreq = GetParamInformation(group, idlist, 6);
            ParamInformation step = GetParamInformation(group, idlist, 7);
            // The paired frequency is the carrier plus the spacing when the switch equals the
            // literal tested here, and the carrier minus it otherwise: 403.5 with spacing 10 gives
            // 413,500,000 or 393,500,000.
            freqValue = duplexSpace.Value == "开启" ? chnFreqValue + dlexSpaceValue : chnFreqValue - dlexSpaceValue;

            //如果接收频率增加，要考虑到后面的最小，或最大空间
            if (dupFreq != null && step != null)
                if (duplexSpace.Value == "关闭")
                {
                    // Only scan rows have both the multiplier and the step, and the else belongs
                    // to the inner test. The offset is (multiplier − 1) × step × 25 / 1000 ×
                    // 1,000,000, so multiplier 3 and step 2 give 100,000. When the switch equals
                    // the literal in the inner test, the offset raises the carrier; for any other
                    // switch text it raises the paired frequency.
                    chnFreqValue = chnFreqValue + (double.Parse(dupFreq.Value) - 1) * double.Parse(step.Value) * 25 / 1000.0 * 1000000;
                }
                else
                {
                    freqValue = freqValue + (double.Parse(dupFreq.Value) - 1) * double.Parse(step.Value) * 25 / 1000.0 * 1000000;
                }



            // Without a matching template parameter there are no limits to check against, so the
            // row ends here.
            ParamBase chnFreqParam = template.FindParamBase(new List<int>() { chnFreq.Id }).FirstOrDefault();
            if (chnFreqParam == null) return;

            //检验频率数据


            if (!this.IsCorrectRange(template.ModelNumber, freqValue, chnFreqParam))
            {
                // A failure replaces all of the carrier's errors with one ValueWrong. Success
                // keeps its existing errors, which Deal never cleared.
                chnFreq.ValidationResult.ValidationErrors.Clear();
                chnFreq.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
            }
            // The paired frequency is checked both here and above, while the carrier is checked
            // only here; both must pass the same limits.
            if (!this.IsInSameFreqBand(template.ModelNumber, freqValue, chnFreqValue, chnFreqParam))
            {
                chnFreq.ValidationResult.ValidationErrors.Clear();
                chnFreq.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
            }

        }
        #endregion


        /// <summary>
        /// 是否为有效范围
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="freqValue"></param>
        /// <param name="freParam"></param>
        /// <returns></returns>
        private bool IsCorrectRange(string modelNumber, double freqValue, WELRITO.Data.BusinessData.ParamBase freParam)
        {
            //如果在默认的增加范围之外，要按照Model的范围去检验。
            int max = 0, min = 0;
            // The result starts true. When the template parameter has extended ranges and its UI
            // value exceeds 800, the frequency must fall within at least one of those ranges, or
            // the result becomes false.
            bool resultIsCorrect = true;
            bool isCorrect = false;
            if (freParam.IncreaseRangeDatas != null && double.Parse(freParam.UiValue) > 800)
            {
                foreach (IncreaseRangeBase rang in freParam.IncreaseRangeDatas.GetRamRanges())
                {
                    max = int.Parse(rang.Max.Value.ToString());
                    min = int.Parse(rang.Min.Value.ToString());

                    if (IsCorrectFre(freqValue, max, min))
                    {
                        isCorrect = true;
                        break;
                    }
                }
                if (isCorrect)
                {
                    resultIsCorrect = true;
                }
                else
                {
                    resultIsCorrect = false;
                }
            }

            ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref min, ref max);
            // The final bounds are the parameter's Max and Min scaled by 1,000,000, so Max 470
            // gives 470,000,000. A frequency outside them fails even if an extended range accepted
            // it.
            max = Convert.ToInt32(freParam.Max.ToString()) * 1000000;
            min = Convert.ToInt32(freParam.Min.ToString()) * 1000000;
            if (freqValue < min || freqValue > max)
            {
                resultIsCorrect = false;
            }
            return resultIsCorrect;
        }

        /// <summary>
        /// 判断频率值是否在范围内
        /// </summary>
        /// <param name="freqValue"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        private bool IsCorrectFre(double freqValue, int max, int min)
        {
            // Both bounds are inclusive: a frequency equal to min or max passes.
            if (freqValue < min || freqValue > max)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否在有效范围内
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="upFreq"></param>
        /// <param name="downFreq"></param>
        /// <param name="Fre"></param>
        /// <returns></returns>
        private bool IsInSameFreqBand(string modelNumber, double upFreq, double downFreq, WELRITO.Data.BusinessData.ParamBase Fre)
        {
            // A blank model number fails outright; otherwise both frequencies must pass
            // IsCorrectRange with the same parameter.
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                bool upIsCorrectRange = this.IsCorrectRange(modelNumber, upFreq, Fre);
                bool downIsCorrectRange = this.IsCorrectRange(modelNumber, downFreq, Fre);

                if (upIsCorrectRange && downIsCorrectRange)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
