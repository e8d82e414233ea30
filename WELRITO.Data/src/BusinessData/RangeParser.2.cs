/*
 * Parses range strings into the two range structures used by parameters. ParseCollectionRange
 * reads two comma-separated parts, a number and a text after a colon, into one CollectionRange
 * entry. ParseIncreaseRange reads five numbers (RAM min, RAM max, UI min, UI max, step) into a
 * UI/RAM pair and appends it to an IncreaseRangeDatas. Both methods create the target when it is
 * passed as null. They return true only when an entry was added, and they log exceptions and
 * return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;

namespace WELRITO.Data.BusinessData {
    public static class RangeParser
    {
        public static bool ParseCollectionRange(string range, DataUnitType dataType,ref CollectionRange valueCollection)
        {
            bool result = false;
            if (range == null || range == string.Empty)
            {
                return false;
            }
            // Exactly two comma-separated parts are accepted, so a description that contains a
            // comma is rejected.
            string[] rangeArr = range.Split(new char[] { ',' });
            int count = rangeArr.Length;
            if (string.IsNullOrWhiteSpace(range) || count != 2)
            {
                return result;
            }

            try
            {
                // The first four characters of the trimmed first part are dropped before the
                // number is read. A shorter part throws here, which is logged, and the method
                // returns false.
                string tempRangeValue = rangeArr[0].Trim().Substring(4);
                string realNum = "0";
                // A part containing "0x" is read as a hexadecimal Int32 and kept as decimal text,
                // so "0x10" becomes "16". Otherwise the first signed decimal number in the text is
                // taken.
                if (tempRangeValue.Contains("0x"))
                {
                    string hexStr = tempRangeValue.Replace("0x", "");
                    realNum = System.Convert.ToInt32(hexStr, 16).ToString();
                }
                else
                {
                    Regex regex = new Regex(@"[+-]?\d+[.]?\d*");
                    Match m = regex.Match(tempRangeValue);
                    realNum = m.Value;
                }

                //将枚举值和描述添加到集合中
                string v = rangeArr[1].Trim();
                // The description is everything after the first colon of the second part and must
                // not be empty: "a:Low" gives "Low", while "a:" fails.
                int index = v.IndexOf(':');
                if (index == -1)
                {
                    return result;
                }

                int length = v.Length - 1;
                if (length == -1 || length <= index)
                {
                    return result;
                }

                string sValue = v.Substring(index + 1, length - index);
                CommonObject data = CommonObject.CreateIntObejct(dataType, realNum);
                if (data != null)
                {
                    if (valueCollection == null)
                    {
                        valueCollection = new CollectionRange();
                    }
                    // The key is the parsed value's own text, so "0x10" and "16" produce the same
                    // key.
                    valueCollection.Add(data.Value.ToString(), sValue);
                    result = true;
                }
            }
            catch (Exception)
            {
                Logger.Error(string.Format("[Excepiton]: Create,dataType: {0}  data: {1}", dataType.ToString(), range.ToString()));
            }
            return result;
        }

        public static bool ParseIncreaseRange(string range, DataUnitType dataType, ref IncreaseRangeDatas values,ref bool isDouleType)
        {
            if (string.IsNullOrWhiteSpace(range))
            {
                return false;
            }

            // Reset before parsing. It ends true when any part contains a dot, or when
            // SetRamDataAndUiData finds that the UI step is not whole.
            isDouleType = false;
            bool result = false;
            try
            {
                List<string> allowableRangeNums = new List<string>();
                string[] tempRangeArr = range.Split(new char[] { ',' });
                foreach (string tempStr in tempRangeArr)
                {
                    // Each part adds its first signed number, or an empty string when it has none,
                    // so the count below equals the number of comma-separated parts.
                    Regex regex = new Regex(@"[+-]?\d+[.]?\d*");
                    Match m = regex.Match(tempStr);
                    allowableRangeNums.Add(m.Value);

                    if (tempStr.IndexOf('.') != -1)
                    {
                        isDouleType = true;
                    }
                }

                int rangeArrSize = allowableRangeNums.Count;
                //一个范围数值有五个
                if (string.IsNullOrWhiteSpace(range) || rangeArrSize != 5)
                {
                    return result;
                }

                //构建ram和ui的数据
                IncreaseRangeBase ramData = new IncreaseRangeBase();
                IncreaseRangeBase uiData = new IncreaseRangeBase();
                SetRamDataAndUiData(allowableRangeNums, ramData, uiData, dataType,ref isDouleType);
                if (ramData.IsValid() && uiData.IsValid())
                {
                    if (values == null)
                    {
                        values = new IncreaseRangeDatas();
                    }
                    values.Add(uiData, ramData);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("[Excepiton]: Create,dataType: {0}  data:{1} excepiton:{2}", dataType.ToString(), range, e.Message));
            }
            return result;
        }

        /// <summary>
        /// 修改数据的范围和步进
        /// </summary>
        /// <param name="strArr">包含了五个参数的范围Ram起始值，Ram结束值,UI起始值，UI结束值，步进</param>
        /// <param name="ramData">Ram起始和结束值以及ram增量</param>
        /// <param name="uiData">UI起始和结束值以及ui增量</param>
        /// <param name="dataType">数据类型</param>
        private static void SetRamDataAndUiData(List<string> strArr, IncreaseRangeBase ramData, IncreaseRangeBase uiData, DataUnitType dataType,ref bool isDouleType)
        {
            //Ram用最原始的，UI用放大或者缩小后的
            ramData.Min = CommonObject.CreateIntObejct(dataType, strArr[0].Trim());

            // When treated as double, UI text is parsed with NumberExtension.Culture.
            String tempUIValue = strArr[2].Trim();
            if (isDouleType)
            {
                uiData.Min = CommonObject.CreateDoubleObject(Convert.ToDouble(tempUIValue,NumberExtension.Culture));
            }
            else
            {
                uiData.Min = CommonObject.CreateIntObejct(dataType, tempUIValue);
            }

            ramData.Max = CommonObject.CreateIntObejct(dataType, strArr[1].Trim());

            tempUIValue = strArr[3].Trim();
            if (isDouleType)
            {
                uiData.Max = CommonObject.CreateDoubleObject(Convert.ToDouble(tempUIValue, NumberExtension.Culture));
            }
            else
            {
                uiData.Max = CommonObject.CreateIntObejct(dataType, tempUIValue);
            }

            // Both ranges are normalised before their steps are assigned, because the Increase
            // setter negates the step only if IsSigned is already true.
            ramData.RejustMaxMin();
            uiData.RejustMaxMin();

            string tempIn = strArr[4].Trim();
            ramData.Increase = CommonObject.CreateIntObejct(dataType, tempIn);
            // A literal "0" step gives the UI side the RAM side's stored step and skips the
            // scaling below.
            if (tempIn == "0")//步进是0，则UI的步进和Ram步进一致
            {
                uiData.Increase = ramData.Increase;
                return;
            }

            // The UI step spreads the UI span over the same number of steps as the RAM range. RAM
            // 0..100 with step 1 has 100 steps; UI 0..200 then gets step 2, while UI 0..50 gets
            // 0.5, which is not whole.
            CommonObject temp = (ramData.Max - ramData.Min) / ramData.Increase;
            if (temp != null && Convert.ToInt64(temp.Value) != 0)
            {
                double tempValue = Convert.ToDouble(uiData.Max.Value, NumberExtension.Culture) - Convert.ToDouble(uiData.Min.Value, NumberExtension.Culture);
                double tempValue1 = Convert.ToDouble(temp.Value, NumberExtension.Culture);
                double result = Math.Round(tempValue / tempValue1, 8);

                if (isDouleType == false)
                {
                    // A ratio within 1e-7 of a whole number stays an integer step. Otherwise the
                    // flag is set and the method runs again from the start, so the UI bounds are
                    // rebuilt as doubles and the step becomes 0.5 in the example. The second pass
                    // does not recurse again, because the flag is then true.
                    if (Math.Abs(result - (int)result) < 0.0000001)
                    {
                        string ss = Convert.ToInt32(result).ToString();
                        uiData.Increase = CommonObject.CreateIntObejct(dataType, ss);
                    }
                    else
                    {
                        isDouleType = true;
                        //整数无法整除,UI增量变为小数,重新调整
                        SetRamDataAndUiData(strArr, ramData, uiData, dataType,ref isDouleType);
                    }
                }
                else
                {
                    uiData.Increase = CommonObject.CreateDoubleObject(result);
                }
            }
            else
            {
                // When the step count is null or zero, for example when RAM Min equals RAM Max,
                // the UI step defaults to Int32 1.
                uiData.Increase = CommonObject.CreateIntObejct(DataUnitType.Int32, "1");
            }
        }
    }
}
