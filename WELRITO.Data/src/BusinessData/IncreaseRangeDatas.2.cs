/*
 * Maps values between a UI scale and a RAM scale through an ordered list of range pairs. Each
 * conversion picks the first pair whose range on the source side contains the value. A value at
 * either end of that range maps straight to an end of the other side, with the ends crossed when
 * the UI range is signed. An interior value maps by step index: its index in the source range,
 * then the value at that index in the target range. When no range matches, or a step fails, the
 * result is an empty string. RangeParser fills an instance by calling Add once for each range it
 * parses.
 */
using System.Collections.Generic;
using DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.BusinessData {

    /// <summary>
    /// 同时包含几个Range
    /// 返回Min或者Max的优先级最高
    /// </summary>
    [System.Serializable]
    public class IncreaseRangeDatas
    {
        public List<IncreaseRangeData> Ranges
        {
            get
            {
                return _ranges;
            }
        }

        /// <summary>
        /// Collects the non-null UI ranges in list order; the list is empty when there are no
        /// pairs.
        /// </summary>
        public List<IncreaseRangeBase> GetUIRanges()
        {
            List<IncreaseRangeBase> uiRanges = new List<IncreaseRangeBase>();
            if (_ranges.Count <= 0)
            {
                return uiRanges;
            }

            foreach (IncreaseRangeData rangeData in _ranges)
            {
                if (rangeData.UiData != null)
                {
                    uiRanges.Add(rangeData.UiData);
                }
            }

            return uiRanges;
        }

        public List<IncreaseRangeBase> GetRamRanges()
        {
            List<IncreaseRangeBase> ramRanges = new List<IncreaseRangeBase>();
            if (_ranges.Count <= 0)
            {
                return ramRanges;
            }

            foreach (IncreaseRangeData rangeData in _ranges)
            {
                if (rangeData.RamData != null)
                {
                    ramRanges.Add(rangeData.RamData);
                }
            }

            return ramRanges;
        }

        /// <summary>
        /// ui到ram的转换
        /// </summary>
        /// <param name="UIValue"></param>
        /// <returns></returns>
        public string GetRamValue(DataUnitType type,string UIValue)
        {
            // Converts a UI value given as text, parsed as the given type, to RAM text. Take UI
            // 0..100 with step 10, paired with RAM 0..10 with step 1: "30" is interior, its index
            // is (30 - 0) / 10 = 3, and RAM 0 + 1 * 3 gives "3"; "100" is UI Max and returns RAM
            // Max "10" directly.
            if (_ranges.Count <= 0)
            {
                return string.Empty;
            }
            CommonObject UIData = CommonObject.CreateIntObejct(type, UIValue);
            if (UIData == null)
            {
                return string.Empty;
            }
            IncreaseRangeData rangeData = null;
            foreach (IncreaseRangeData data in _ranges)
            {
                // Each pair's UiData is dereferenced here, so every pair needs a UI range. When UI
                // ranges overlap, the one added first wins.
                if (data.UiData.IsInRange(UIData))
                {
                    rangeData = data;
                    break;
                }
            }
            if (rangeData == null)
            {
                return string.Empty;
            }
            string ramValue = string.Empty;
            IncreaseRangeBase rRange = rangeData.RamData;
            if (rRange == null)
            {
                return ramValue;
            }

            // Endpoints map to endpoints without arithmetic. For a signed UI range the ends cross:
            // with UI -10..-2 paired with RAM 0..4, UI Min -10 goes to RAM 4 and UI Max -2 goes to
            // RAM 0, which matches indexes that count from Max.
            if (rangeData.UiData.Min == UIData)
            {
                if (rangeData.UiData.IsSigned)
                {
                    ramValue = rRange.Max.Value.ToString();
                }
                else
                {
                    ramValue = rRange.Min.Value.ToString();
                }
            }
            else if (rangeData.UiData.Max == UIData)
            {
                if (rangeData.UiData.IsSigned)
                {
                    ramValue = rRange.Min.Value.ToString();
                }
                else
                {
                    ramValue = rRange.Max.Value.ToString();
                }
            }
            else
            {
                // Re-parses the text as the runtime type of the UI step (Int32, UInt32 or Double),
                // so the index arithmetic runs on the step's type. For any other step type, the
                // value built from the type argument is kept.
                if (rangeData.UiData.Increase.Value is System.Int32)
                {
                    UIData = new CommonObject(System.Convert.ToInt32(UIValue));
                }
                else if (rangeData.UiData.Increase.Value is System.UInt32)
                {
                    UIData = new CommonObject(System.Convert.ToUInt32(UIValue));
                }
                else if (rangeData.UiData.Increase.Value is System.Double)
                {
                    UIData = new CommonObject(System.Convert.ToDouble(UIValue));
                }

                // In the signed example above, -6 gives index (-6 - -2) / -2 = 2, and RAM 0 + 1 *
                // 2 gives "2".
                int num = rangeData.UiData.GetIncreaseNum(UIData);
                CommonObject tempObject = new CommonObject(num);
                CommonObject ramObject = rRange.GetIncreaseValue(tempObject);
                if (ramObject != null)
                {
                    ramValue = ramObject.Value.ToString();
                }
            }

            return ramValue;
        }

        /// <summary>
        /// 根据UI值计算ram值
        /// </summary>
        /// <param name="newUIValue"></param>
        /// <returns></returns>
        public string GetRamValue(CommonObject newUIValue)
        {
            // Same mapping as the text overload, but it takes a value already built and does not
            // re-type it to the step's type.
            if (_ranges.Count <= 0 || newUIValue == null)
            {
                return string.Empty;
            }

            IncreaseRangeData rangeData = null;
            foreach (IncreaseRangeData data in _ranges)
            {
                if (data.UiData.IsInRange(newUIValue))
                {
                    rangeData = data;
                    break;
                }
            }
            if (rangeData == null)
            {
                return string.Empty;
            }
            string ramValue = string.Empty;
            IncreaseRangeBase rRange = rangeData.RamData;
            if (rRange == null)
            {
                return ramValue;
            }

            if (rangeData.UiData.Min == newUIValue)
            {
                ramValue = rangeData.UiData.IsSigned ? rRange.Max.Value.ToString() : rRange.Min.Value.ToString();
            }
            else if (rangeData.UiData.Max == newUIValue)
            {
                ramValue = rangeData.UiData.IsSigned ? rRange.Min.Value.ToString() : rRange.Max.Value.ToString();
            }
            else
            {
                int num = rangeData.UiData.GetIncreaseNum(newUIValue);
                CommonObject tempObject = new CommonObject(num);
                CommonObject ramObject = rRange.GetIncreaseValue(tempObject);
                if (ramObject != null)
                {
                    ramValue = ramObject.Value.ToString();
                }
            }

            return ramValue;
        }

        public int Count
        {
            get
            {
                return _ranges.Count;
            }
        }

        /// <summary>
        /// Ram到Ui的转换
        /// </summary>
        /// <param name="ramValueString"></param>
        /// <returns></returns>
        public string GetUIValue(DataUnitType type, string ramValueString)
        {
            // Reverse direction: finds the first pair whose RAM range holds the value, skipping
            // null pairs and pairs without a RAM range. With UI 0..100 step 10 and RAM 0..10 step
            // 1, RAM "3" gives index 3, and UI 0 + 10 * 3 gives "30".
            string retTempString = string.Empty;
            if (_ranges.Count <= 0)
            {
                return retTempString;
            }

            CommonObject ramValueObject = CommonObject.CreateIntObejct(type, ramValueString);
            if (ramValueObject == null)
            {
                return retTempString;
            }

            IncreaseRangeData findRangeData = null;
            foreach (IncreaseRangeData rangeData in _ranges)
            {
                if (rangeData == null || rangeData.RamData == null)
                {
                    continue;
                }
                if (rangeData.RamData.IsInRange(ramValueObject))
                {
                    findRangeData = rangeData;
                    break;
                }
            }

            if (findRangeData == null)
            {
                return retTempString;
            }

            IncreaseRangeBase uiRange = findRangeData.UiData;
            if (uiRange == null)
            {
                return retTempString;
            }

            // RAM endpoints map to UI endpoints, with the ends crossed when the UI range is
            // signed, as in GetRamValue.
            if (findRangeData.RamData.Min == ramValueObject)
            { 
                retTempString = uiRange.Min.Value.ToString();
                if (uiRange.IsSigned)
                {
                    retTempString = uiRange.Max.Value.ToString();
                }
            }
            else if (findRangeData.RamData.Max == ramValueObject)
            {
                retTempString = uiRange.Max.Value.ToString();
                if (uiRange.IsSigned)
                {
                    retTempString = uiRange.Min.Value.ToString();
                }
            }
            else
            {
                // The index is taken in the RAM range, so for a signed RAM range it counts from
                // RAM Max.
                int valueIndex = findRangeData.RamData.GetIncreaseNum(ramValueObject);
                CommonObject indexObject = new CommonObject(valueIndex);
                CommonObject retObject = uiRange.GetIncreaseValue(indexObject);
                if (retObject != null)
                {
                    retTempString = retObject.Value.ToString();
                }
            }

            return retTempString;
        }

        /// <summary>
        /// 判断ram值是否在范围中
        /// </summary>
        /// <param name="type"></param>
        /// <param name="ramValueString"></param>
        /// <returns></returns>
        public bool IsRamValueInRange(DataUnitType type, string ramValueString)
        {
            // True when any pair's RAM range contains the value; unlike GetUIValue, this does not
            // need a UI range.
            bool ret = false;
            if (_ranges.Count <= 0)
            {
                return ret;
            }

            CommonObject ramValueObject = CommonObject.CreateIntObejct(type, ramValueString);
            if (ramValueObject == null)
            {
                return ret;
            }

            foreach (IncreaseRangeData rangeData in _ranges)
            {
                if (rangeData == null || rangeData.RamData == null)
                {
                    continue;
                }
                if (rangeData.RamData.IsInRange(ramValueObject))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 判断UI值是否在范围内
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsUIValueInRange(CommonObject value)
        {
            // A UI value counts as in range only if it converts to non-blank RAM text. A null
            // value, or a value inside a pair that has no RAM range, therefore reports false.
            string ram = GetRamValue(value);
            if (string.IsNullOrWhiteSpace(ram))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The pair's IsSigned is copied from uiRange at this point, so uiRange must not be null.
        /// Duplicate or overlapping ranges are kept.
        /// </summary>
        public void Add(IncreaseRangeBase uiRange,IncreaseRangeBase ramRange)
        {
            _ranges.Add(new IncreaseRangeData(uiRange, ramRange,uiRange.IsSigned));
        }

        /// <summary>
        /// Every lookup scans from the front and stops at the first match, so the order of Add
        /// calls decides which range wins.
        /// </summary>
        private List<IncreaseRangeData> _ranges = new List<IncreaseRangeData>();
    }
}
