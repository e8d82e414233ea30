/*
 * Turns range description text into data objects. ParseCollectionRange reads one value-and-label
 * pair into a CollectionRange. ParseIncreaseRange reads five numbers into a UI range and a RAM
 * range and appends the pair to an IncreaseRangeDatas; SetRamDataAndUiData fills both ranges and
 * derives the UI step from the RAM step. Both methods create the target through the ref argument
 * when it is null, and return true only when something was added. They log and return false when
 * an exception is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.BusinessData
{
    public static class RangeParser
    {
        /// <summary>
        /// 解析多选的值
        /// </summary>
        /// <param name="range"></param>
        /// <param name="dataType"></param>
        /// <param name="valueCollection"></param>
        /// <returns></returns>
        public static bool ParseCollectionRange(string range, DataUnitType dataType, ref CollectionRange valueCollection)
        {
            bool result = false;

            if (range == null || range == string.Empty)
            {
                return false;
            }


            // Exactly two comma-separated parts are required: the value part and the label part.
            string[] arr = range.Split(new char[] { ',' });

            int arrLength = arr.Length;
            if (string.IsNullOrWhiteSpace(range) || arrLength != 2)
            {
                return result;
            }

            //数值部分
            try
            {
                // The first four characters of the value part are dropped; a part shorter than
                // that throws, and the exception is logged. Remaining hex text such as "0x1F" is
                // read as 31; otherwise the first signed number is taken, so "-1" stays "-1".
                string valueString = arr[0].Trim().Substring(4);
                //UI转成String类型为16进制的String，需要转成int型
                string value = "0";
                if (valueString.Contains("0x"))
                {
                    value = Convert.ToInt32(valueString.Replace("0x", ""), 16).ToString();
                }
                else
                {
                    //支持OTA的range为负数情况,如:Ran,-1:Option1,255:Option2
                    //解决OTAR的范围为hex时，表头中有16进制。OTA范围中为10进制导致出错的情况。
                    Regex reg = new Regex(@"[+-]?\d+[.]?\d*");
                    value = reg.Match(valueString).Value;
                }

                //UI显示部分
                string uiDisplay = arr[1].Trim();
                int uiDisplaySplitPosition = uiDisplay.IndexOf(':');
                if (uiDisplaySplitPosition == -1)
                {
                    return result;
                }

                // The label is everything after the first colon and must not be empty: "A:Option1"
                // gives "Option1", while "A:" returns false.
                int uiDisplayLength = uiDisplay.Length - 1;
                if (uiDisplayLength == -1 || uiDisplayLength <= uiDisplaySplitPosition)
                {
                    return result;
                }

                string uiOption = uiDisplay.Substring(uiDisplaySplitPosition + 1, uiDisplayLength - uiDisplaySplitPosition);

                CommonObject valueObject = CommonObject.CreateIntObejct(dataType, value);
                if (valueObject != null)
                {
                    if (valueCollection == null)
                    {
                        valueCollection = new CollectionRange();
                    }
                    // The key is the parsed value's text, so "0x1F" is stored as "31".
                    valueCollection.Add(valueObject.Value.ToString(), uiOption);
                    result = true;
                }
            }
            catch (Exception)
            {
                Logger.Error(string.Format("[Excepiton]: Create,dataType: {0}  data: {1}", dataType.ToString(), range.ToString()));
            }
            return result;
        }

        /// <summary>
        /// 解析上升范围
        /// </summary>
        /// <param name="range"></param>
        /// <param name="dataType"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static bool ParseIncreaseRange(string range, DataUnitType dataType, ref IncreaseRangeDatas values, ref bool isDouleType)
        {
            if(string.IsNullOrWhiteSpace(range))
            {
                return false;
            }
            // isDouleType is reset only after the blank check, so a blank range leaves the
            // caller's flag as it was.
            isDouleType = false;
            bool result = false;
            try
            {
                

                List<string> strArr = new List<string>();
                foreach(string field in range.Split(new char[]{','}))
                {
                    // Each field keeps just its first number, or empty text when it has none. A
                    // '.' anywhere in a field marks the whole range as double.
                    Regex regex = new Regex(@"[+-]?\d+[.]?\d*");
                    Match ma = regex.Match(field);

                    strArr.Add(ma.Value);
                    if(field.IndexOf('.')!=-1)
                    {
                        isDouleType=true;
                    }
                }


                int arrLength = strArr.Count;

                // Exactly five numbers are needed, in this order: RAM min, RAM max, UI min, UI max
                // and RAM step.
                if(string.IsNullOrWhiteSpace(range) || arrLength != 5)
                {
                    return result;
                }

                IncreaseRangeBase ramRange = new IncreaseRangeBase();
                IncreaseRangeBase uiRange = new IncreaseRangeBase();

                SetRamDataAndUiData(strArr, ramRange, uiRange, dataType,ref isDouleType);

                // The pair is kept only if both ranges pass IsValid; otherwise nothing is added
                // and the result stays false.
                if (ramRange.IsValid() && uiRange.IsValid())
                {
                    if (values == null)
                    {
                        values = new IncreaseRangeDatas();
                    }

                    values.Add(uiRange, ramRange);
                    result = true;
                }

            }
            catch(Exception ex)
            {
                Logger.Error(string.Format("[Excepiton]: Create,dataType: {0}  data:{1} excepiton:{2}", dataType.ToString(), range, ex.Message));
            }
            return result;
        }

        private static void SetRamDataAndUiData(List<string> strArr, IncreaseRangeBase ramData, IncreaseRangeBase uiData, DataUnitType dataType,ref bool isDouleType)
        {
            //设定最小值
            ramData.Min = CommonObject.CreateIntObejct(dataType, strArr[0].Trim());

            //UI范围可能是浮点型
            string strValue = strArr[2].Trim();
            // In double mode the UI ends are read with NumberExtension.Culture; otherwise they go
            // through CreateIntObejct with the data type.
            if (isDouleType)
            {
                uiData.Min = CommonObject.CreateDoubleObject(Convert.ToDouble(strValue, NumberExtension.Culture));
            }
            else
            {
                uiData.Min = CommonObject.CreateIntObejct(dataType, strValue);
            }

            //设定最大值
            ramData.Max = CommonObject.CreateIntObejct(dataType, strArr[1].Trim());

            strValue = strArr[3].Trim();
            if (isDouleType)
            {
                uiData.Max = CommonObject.CreateDoubleObject(Convert.ToDouble(strValue, NumberExtension.Culture));
            }
            else
            {
                uiData.Max = CommonObject.CreateIntObejct(dataType, strValue);
            }

            // RejustMaxMin runs on both ranges before the step is worked out from their ends.
            ramData.RejustMaxMin();
            uiData.RejustMaxMin();

            string incrementStr = strArr[4].Trim();
            //设定递增量
            ramData.Increase = CommonObject.CreateIntObejct(dataType, incrementStr);

            // A raw step of "0" is taken as the UI step too, and no UI step is derived.
            if (incrementStr == "0")
            {
                // Returning here also keeps the division below from using a zero step.
                uiData.Increase = ramData.Increase;
                return; //special case   
            }
            //过滤
            CommonObject rangeOfRaw = (ramData.Max - ramData.Min) / ramData.Increase;

            // When the RAM span divided by the step is null or converts to 0, the UI step falls
            // back to 1 as a Byte object.
            if (rangeOfRaw == null || Convert.ToInt64(rangeOfRaw.Value) == 0)
            {
                uiData.Increase = CommonObject.CreateIntObejct(DataUnitType.Byte, "1");
                return;
            }

            double tmpUiRange = Convert.ToDouble(uiData.Max.Value, NumberExtension.Culture) - Convert.ToDouble(uiData.Min.Value, NumberExtension.Culture);
            double tmpRawRange = Convert.ToDouble(rangeOfRaw.Value, NumberExtension.Culture);
            // The UI step is the UI span divided by the RAM step count, rounded to 8 places: RAM 0
            // to 255 with step 1 and UI 0 to 255 gives 1.
            double tmpValue = Math.Round(tmpUiRange / tmpRawRange, 8);

            if (!isDouleType)
            {
                // A whole result becomes an int step. Otherwise the flag turns double and the
                // method runs again from the start. For example, RAM 0 to 100 with step 1 and UI 0
                // to 50 gives 0.5, so the UI ends are rebuilt as doubles with step 0.5. The rerun
                // cannot recurse again because the flag is now set, and the caller sees the flag
                // through ref.
                if ((Math.Abs(tmpValue - (int)tmpValue) < 0.0000001))
                {
                    uiData.Increase = CommonObject.CreateIntObejct(dataType, Convert.ToInt32(tmpValue).ToString());
                }
                else
                {
                    isDouleType = true;
                    SetRamDataAndUiData(strArr, ramData, uiData, dataType, ref isDouleType);
                }
            }
            else
            {
                uiData.Increase = CommonObject.CreateDoubleObject(tmpValue);
            }
        }
    }
}
