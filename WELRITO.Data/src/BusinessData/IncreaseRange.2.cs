/*
 * Describes a stepped numeric range as a Min, a Max and a step, all CommonObject values, and
 * converts a value to its step index and back. A range can be marked signed, which RejustMaxMin
 * does when both bounds are negative; for a signed range the stored step is negated and indexes
 * count from Max instead of Min. IsSigned must be set, or RejustMaxMin run, before Increase is
 * assigned, because the setter reads the flag only at that moment. IncreaseRangeData pairs a UI
 * range with a RAM range so that IncreaseRangeDatas can map values between the two.
 */
using System;
using DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.BusinessData {
    [Serializable]
    public class IncreaseRangeBase
    {
        /// <summary>
        /// Holds the step as stored, already negated if IsSigned was true when it was assigned.
        /// </summary>
        private CommonObject _increase;

        public CommonObject Min
        {
            get; set;
        }

        public CommonObject Max
        {
            get; set;
        }

        /// <summary>
        /// 步进
        /// </summary>
        public CommonObject Increase
        {
            get
            {
                return _increase;
            }
            set
            {
                // The flag is read only here, so changing IsSigned afterwards does not re-sign a
                // step that is already stored.
                if (IsSigned)
                {
                    _increase = value * CommonObject.CreateIntObejct(DataUnitType.Int32, "-1");
                }
                else
                {
                    _increase = value;
                }
            }
        }

        public bool IsSigned
        {
            get; set;
        }

        /// <summary>
        /// Normalises the bounds once both are set. It marks the range signed when both bounds are
        /// negative as Int64 values, and swaps them if they were given reversed, so Min 5 and Max 1
        /// become Min 1 and Max 5. It never clears IsSigned.
        /// </summary>
        public void RejustMaxMin()
        {
            if (Min == null || Max == null)
            {
                return;
            }

            if (Convert.ToInt64(Max.Value) < 0 && Convert.ToInt64(Min.Value) < 0)
            {
                IsSigned = true;
            }

            if (Max < Min)
            {
                CommonObject temp = new CommonObject(Max.Value);
                Max = new CommonObject(Min.Value);
                Min = temp;
            }
        }

        /// <summary>
        /// 返回currentData在当前范围内所在的位置索引
        /// </summary>
        /// <param name="currentData"></param>
        /// <returns></returns>
        public int GetIncreaseNum(CommonObject currentData)
        {
            if (currentData == null || currentData.Value == null)
            {
                return 0;
            }

            // Counts from the bound that the step moves away from: Min for an ordinary range, and
            // Max for a signed one, whose step is negative. With Min -10, Max -2 and a stored step
            // of -2, the value -6 gives (-6 - -2) / -2 = 2; with Min 0 and step 5, the value 15
            // gives 3.
            CommonObject tempMinMax = Min;
            if (IsSigned)
            {
                tempMinMax = Max;
            }

            CommonObject temp = (currentData - tempMinMax)/Increase;
            if (temp == null || temp.Value == null)
            {
                return 0;
            }
            int num = 0;
            // A quotient that cannot be converted to Int32 is logged and treated as index 0.
            try
            {
                num = Convert.ToInt32(temp.Value);
            }
            catch (Exception ex)
            {
                Logger.Error("[Exception] GetIncreaseNum exception: value"+ currentData.Value.ToString(),ex);
                num = 0;
            }
            return num;
        }

        /// <summary>
        /// Inverse of GetIncreaseNum: the starting bound plus step times index. For the signed
        /// range above, index 2 gives -2 + (-2) * 2 = -6. A null index returns Min.
        /// </summary>
        public CommonObject GetIncreaseValue(CommonObject num)
        {
            if (num == null)
            {
                return Min;
            }

            CommonObject result = null;
            if (IsSigned)
            {
                result = Max + Increase * num;
            }
            else
            {
                result = Min + Increase * num;
            }
            return result;
        }

        /// <summary>
        /// 判断数据是否在当前范围
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsInRange(CommonObject data)
        {
            // Bounds are inclusive, and a range that lacks Min, Max or a step contains nothing.
            if (!IsValid())
            {
                return false;
            }

            return data >= Min && data <= Max;
        }

        /// <summary>
        /// 获取上一个数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public CommonObject GetPrevious(CommonObject data)
        {
            // Steps back one Increase and clamps to Min and Max (a signed range's step is
            // negative). The result is not snapped to the step grid.
            CommonObject result = data - Increase;
            if (result == null)
            {
                return null;
            }

            if (result < Min)
            {
                result = Min;
            }
            else if (result > Max)
            {
                result = Max;
            }

            return result;
        }

        /// <summary>
        /// 获取下一个数值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public CommonObject GetNext(CommonObject data)
        {
            // Steps forward one Increase and clamps to Max and Min.
            CommonObject result = data + Increase;
            if (result == null)
            {
                return null;
            }

            if (result > Max)
            {
                result = Max;
            }
            else if (result < Min)
            {
                result = Min;
            }

            return result;
        }

        public bool IsValid()
        {
            // RangeParser adds a pair only when both of its ranges pass this check.
            return Min != null && Max != null && Increase != null;
        }
    }

    /// <summary>
    /// 参数的范围
    /// </summary>
    [Serializable]
    public class IncreaseRangeData
    {
        /// <summary>
        /// One mapping segment: the UI-side range and the RAM-side range. The consumers check
        /// RamData for null, and IsSigned is fixed by the constructor.
        /// </summary>
        private IncreaseRangeBase _uiData;
        private IncreaseRangeBase _ramData;

        public bool IsSigned
        {
            get; private set;
        }

        public IncreaseRangeData(IncreaseRangeBase uiData, IncreaseRangeBase ramData,bool isSigned)
        {
            _uiData = uiData;
            _ramData = ramData;
            IsSigned = isSigned;
        }

        private IncreaseRangeData()
        {
        }

        public IncreaseRangeBase UiData
        {
            get
            {
                return _uiData;
            }
        }

        public IncreaseRangeBase RamData
        {
            get
            {
                return _ramData;
            }
        }
    }
}
