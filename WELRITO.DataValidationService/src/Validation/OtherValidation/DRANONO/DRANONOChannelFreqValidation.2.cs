/*
 * Checks the frequency rows of the fixed (block 32) and scan (block 34) channel tables. For each
 * row it derives a second frequency by adding or subtracting a duplex spacing. The spacing is
 * either a numeric MHz value or the custom label, which reads block 35. The spacing text must be
 * one of the options in a band table indexed by frequency/100, and those options are passed to the
 * template parameter. The base frequency is marked Invalid when either frequency falls outside the
 * template parameter's allowed range. Parameters are found by their position in an id list, so the
 * list order defines each parameter's role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;

namespace WELRITO.DataValidationService.Validation.OtherValidation.DRANONO
{ 
    class DRANONOChannelFreqValidation : ValidationBase
    {
        //频率请求
        private int _dranonoFixChannelFreqTableID = 32;
        /// <summary>
        /// Block id of the scan channel table. The fixed table uses block 32.
        /// </summary>
        private int _dranonoScanChannelFreqTableID = 34;
        /// <summary>
        /// Block id and parameter id from which the custom duplex spacing is read.
        /// </summary>
        public const int DuplexSpacingCustomizeBlockId = 35;
        public const int DuplexSpacingCustomizeFlexsibleDuplexSpace = 52;
  

        #region 双工间隔对照表
        /// <summary>
        /// There are 16 band rows and 8 spacing columns, and the row index is the base frequency in
        /// MHz divided by 100. Column 7 holds the custom label. Cells that are never set stay null
        /// and are skipped by GetUIValue.
        /// </summary>
        private string[,] _dilexSpacingArray = new string[16, 8];
        #endregion

        /// <summary>
        /// Only rows 3 to 9 get values, so other bands yield an empty option set.
        /// </summary>
        public DRANONOChannelFreqValidation()
        {
            #region 频段与双工对照表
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
            #endregion

        }

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var fixChannelFreqTable = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoFixChannelFreqTableID);
            var scanChannelFreqTable = data.TablesData.FirstOrDefault(p => p.BlockId == _dranonoScanChannelFreqTableID);
            // Position matters, not just the id. Index 0 is the base frequency in MHz, 1 the
            // direction text, 2 the spacing, 5 a value that must not be negative, and 6 and 7 the
            // scan-only channel count and channel spacing.
            List<int> paramList = new List<int>() { 2110, 999, 1000, 998, 1001, 1003 };
            List<int> scanParamList = new List<int> { 2112, 57, 865, 58, 1011, 1013, 1015,59 };
           
            if (fixChannelFreqTable != null)
            {
                foreach (var paramGroup in fixChannelFreqTable.TableData)
                {                   
                    Deal(paramGroup, paramList,template);
                }
            }
            if (scanChannelFreqTable != null)
            {
                foreach (ParamGroupInformation paramGroup in scanChannelFreqTable.TableData)
                {                    
                    Deal(paramGroup, scanParamList,template);
                }
            }
            
        }

        /// <summary>
        /// An out-of-range index returns null. That is why the six-entry fixed list skips the scan
        /// offset at indexes 6 and 7.
        /// </summary>
        private ParamInformation GetParamInformation(ParamGroupInformation group, List<int> idlist, int index)
        {
            if (index > -1 && idlist.Count > index)
                return group.ParamsData.FirstOrDefault(p => p.Id == idlist.ElementAt(index));
            return null;
        }
        /// <summary>
        /// Builds a dictionary from column index text to option value for one band row, skipping
        /// blank cells and repeated values. For example, band 3 gives
        /// {"0":"10","1":"36","2":"0","3":"8","4":"18","7":label}. A band outside 0–15 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> GetUIValue(int freqBand)
        {
            System.Collections.Generic.IDictionary<string, string> retdictionary = new System.Collections.Generic.Dictionary<string, string>();
            for (int index = this._dilexSpacingArray.GetLowerBound(1); index <= this._dilexSpacingArray.GetUpperBound(1); index++)
            {
                string value = _dilexSpacingArray[freqBand, index];
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (!retdictionary.ContainsKey(index.ToString()) && !retdictionary.Values.Contains(value))
                    {
                        // Column 7 takes the label from the language package again at call time,
                        // not from the value stored in the constructor.
                        if( index == 7)
                        retdictionary.Add(index.ToString(), LanguagePackage.FindKey("DUXDuplex"));
                        else
                        retdictionary.Add(index.ToString(), _dilexSpacingArray[freqBand, index].ToString());
                    }
                }
            }
            return retdictionary;
        }
       private void Deal(ParamGroupInformation group, List<int> idlist,TemplateBase template)
        {
            var dirmaxAndminfreb = GetParamInformation(group, idlist, 5);
            // int.Parse throws FormatException on non-integer text. A negative value replaces all
            // errors on that parameter with Imprecise.
            if (int.Parse(dirmaxAndminfreb.Value) < 0)
            {
                dirmaxAndminfreb.ValidationResult.ValidationErrors.Clear();
                dirmaxAndminfreb.ValidationResult.ValidationErrors.Add(DataValidationResultType.Imprecise);
            }
            var bandwidth = GetParamInformation(group, idlist, 0);
            if (bandwidth == null) return;
            // The value is read as MHz and converted to Hz, so 435.5 becomes 435500000.
            double uptx = double.Parse(bandwidth.Value) * 1000000;
            var upSpaceWay = GetParamInformation(group, idlist,1);
            if (upSpaceWay == null) return;
            var downSpace = GetParamInformation(group, idlist,2);
            
           int space =0;
            // The custom label selects the custom duplex spacing, read from another block and
            // scaled by 1000 rather than by 1000000.
            if (downSpace.Value == LanguagePackage.FindKey("DUXDuplex"))
            {
                #region 获取自定定义双工间隔
                var blockData = BlockDataFactory.Instance.FindBlockData(DuplexSpacingCustomizeBlockId, template, false);
                var dif = blockData.Params.FirstOrDefault(x => x.Id == DuplexSpacingCustomizeFlexsibleDuplexSpace);

                if (dif != null)
                {
                    space = int.Parse(dif.Value) * 1000;
                }
                #endregion
            }
            else
            {
                double spacevalue=0;
                if (!double.TryParse(downSpace.Value, out spacevalue))
                {
                    downSpace.ValidationResult.AddValidationError(DataValidationResultType.Invalid);
                    return;
                }               
                // A numeric spacing is read as MHz, so "10" becomes 10000000 Hz.
                space = (int)(Convert.ToDouble(downSpace.Value) * 1000000);
            }
            // Errors are cleared only after the spacing is known to be usable. Earlier failures
            // return before this point and keep their Invalid mark.
            downSpace.ValidationResult.ValidationErrors.Clear();
            double tempnum = 0;
            if (double.TryParse(bandwidth.Value, out tempnum))
            {
               tempnum = tempnum/100;                          
            }
            else
            {
                return;
            }            
           // The cast truncates the band number: 435.5 MHz gives 4.355 and then band 4, whose
           // options are 10, 7, 0, 8, 5, 9.5 and the label.
           var dictionary= GetUIValue((int)tempnum);

           // GetUIValue always builds a Dictionary, so the cast succeeds. For band 4, a spacing of
           // "36" is marked Invalid.
           if (!(dictionary as System.Collections.Generic.Dictionary<string, string>).ContainsValue(downSpace.Value))
           {
               downSpace.ValidationResult.ValidationErrors.Add(DataValidationResultType.Invalid);
           }
           // The band's options are handed to the template parameter that matches the spacing
           // parameter's id.
           var dranonoDownFrequency = template.FindParamBase(new System.Collections.Generic.List<int>() { downSpace.Id }).FirstOrDefault();
           dranonoDownFrequency.SetRange(dictionary, true);
            #region 初始化参数
            double downfrequency = 0;
            #endregion
            // With the "开启" direction text the spacing is added to the base frequency; with any
            // other text it is subtracted.
            if (upSpaceWay.Value == "开启")
            {
                downfrequency = uptx + space;
            }
            else
            {
                 downfrequency = uptx - space;
            }
            // Only the scan list reaches indexes 6 and 7. The offset is (count − 1) × spacing ×
            // 0.025 MHz; for example, count 3 and spacing 2 gives 100000 Hz.
            var scanchanl = GetParamInformation(group, idlist, 6);
            var scanchanlspace=GetParamInformation(group,idlist,7);
            if (scanchanl != null && scanchanlspace != null)
            {
                // With "关闭" the offset moves the base frequency. With any other text it moves the
                // derived frequency.
                if (upSpaceWay.Value == "关闭")
                {
                    uptx += (double.Parse(scanchanl.Value) - 1) * double.Parse(scanchanlspace.Value) * 0.025 * 1000000;
                }
                else
                {
                    downfrequency = downfrequency + (double.Parse(scanchanl.Value) - 1) * double.Parse(scanchanlspace.Value) * 0.025 * 1000000;

                }

            }
            var upVal = template.FindParamBase(new List<int>() { bandwidth.Id }).FirstOrDefault();
            if (upVal == null)
            {
                return;
            }
            // The derived frequency must lie within the allowed range of the template parameter
            // for the base frequency.
            if (!IsCorrectRange(template.ModelNumber, downfrequency, upVal))
            {
                bandwidth.ValidationResult.ValidationErrors.Clear();
                bandwidth.ValidationResult.ValidationErrors.Add(DataValidationResultType.Invalid);
            }
            // Both frequencies must pass. Each failure clears the base frequency's errors and
            // leaves one Invalid entry.
            bool flag = IsInSameFreqBand(template.ModelNumber, downfrequency, uptx, upVal);
            if (!flag)
            {
                bandwidth.ValidationResult.ValidationErrors.Clear();
                bandwidth.ValidationResult.ValidationErrors.Add(DataValidationResultType.Invalid);
            }           
        }

        /// <summary>
        /// 判断是否在范围内
        /// </summary>
        /// <param name="freqValue"></param>
        /// <param name="freParam"></param>
        private bool IsCorrectRange(string modelNumber, double freqValue, ParamBase freParam)
        {
            int FreMax = 0;
            int FreMin = 0;
            bool flag = true;
            bool flag1 = false;
            // The per-range check runs only when the parameter's UI value is above 800. The
            // frequency must then fall inside at least one RAM range, bounds included.
            if (freParam.IncreaseRangeDatas != null && Double.Parse(freParam.UiValue) > 800)
            {
                var ranges = freParam.IncreaseRangeDatas.GetRamRanges();                
                foreach (var range in ranges)
                {
                    FreMax = int.Parse((range.Max.Value).ToString());

                    FreMin = int.Parse((range.Min.Value).ToString());
                    if (IsCorrectFre(freqValue, FreMax, FreMin))
                    {
                        flag1 = true;
                        break;
                    }
                }

                if (flag1)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modelNumber, ref FreMin, ref FreMax);
            // The Min and Max of the parameter (in MHz) replace whatever the model lookup wrote
            // into FreMin and FreMax. For example, 400 and 470 allow 400000000 to 470000000 Hz, so
            // 435500000 passes.
            FreMax = Convert.ToInt32((freParam.Max).ToString()) * 1000000;
            FreMin = Convert.ToInt32((freParam.Min).ToString()) * 1000000;           
            if (freqValue < FreMin || freqValue > FreMax)
            {
                flag = false;
            }
            return flag;
         }
        private bool IsCorrectFre(double freqValue,int max,int min)
        {
            if (freqValue < min || freqValue > max)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 取其中间对应的频段配置 
        /// </summary>
        /// <param name="upFreq"></param>
        /// <param name="downFreq"></param>
        /// <param name="bandwidth"></param> 
        private bool IsInSameFreqBand(string modelNumber, double upFreq, double downFreq, ParamBase Fre)
        {
            // A blank model number always returns false, so the base frequency is marked Invalid.
            // The check is symmetric, so the order in which the two frequencies are passed does
            // not change the result.
            if (!string.IsNullOrWhiteSpace(modelNumber))
            {
                bool isup = IsCorrectRange(modelNumber, upFreq, Fre);
                bool isdown = IsCorrectRange(modelNumber, downFreq, Fre);
                if (isup)
                {
                    if (isdown)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
