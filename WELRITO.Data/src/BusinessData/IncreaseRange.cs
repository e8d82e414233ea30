/*
 * Describes a stepped range of CommonObject values bounded by Min and Max and walked by Increase,
 * and converts between a value and its step count. A signed range counts from Max with a negated
 * step, so IsSigned must be set before Increase is assigned. RejustMaxMin can set IsSigned and
 * orders the bounds. IncreaseRangeData pairs a UiData range and a RamData range with its own
 * IsSigned flag, fixed at construction.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    [Serializable]
    public class IncreaseRangeBase
    {
        private CommonObject _increase;
        public CommonObject Min { get; set; }

        public CommonObject Max { get; set; }

        public CommonObject Increase
        {
            get { return _increase; }
            // The sign is applied only at assignment, so turning IsSigned on later does not negate
            // a stored step. Negation multiplies by int -1, and a null value or a type pair that *
            // cannot handle stores null.
            set
            {
                if (IsSigned)
                {
                    _increase = value * CommonObject.CreateIntObejct(DBService.Common.EnumsDefine.DataUnitType.Int, "-1");
                }
                else
                {
                    _increase = value;
                }
            }
        }

        public bool IsSigned { get; set; }

        /// <summary>
        /// Marks the range signed when both bounds are negative as Int64, then swaps them if Max is
        /// below Min; Increase is left as it is. For example, Min -1 and Max -10 set IsSigned and
        /// become Min -10, Max -1.
        /// </summary>
        public void RejustMaxMin()
        {
            if (this.Min == null | this.Max == null)
            {
                return;
            }

            if (Convert.ToInt64(this.Max.Value) < 0 && Convert.ToInt64(this.Min.Value) < 0)
            {
                this.IsSigned = true;
            }

            if (this.Max < this.Min)
            {
                CommonObject newMin = new CommonObject(Max.Value);
                this.Max = new CommonObject(Min.Value);
                this.Min = newMin;
            }
        }

        /// <summary>
        /// Computes the step count from Min, or from Max when signed, using the CommonObject - and
        /// / operators. For example, Min 10, Increase 5 and current 27 give 17 / 5 = 3 by int
        /// truncation. A signed range with Max -1, stored step -2 and current -7 gives -6 / -2 = 3.
        /// Null input or a null intermediate returns 0.
        /// </summary>
        public int GetIncreaseNum(CommonObject currentData)
        {
            if (currentData == null || currentData.Value == null)
            {
                return 0;
            }
            CommonObject tempMin = this.Min;
            if (IsSigned)
            {
                tempMin = this.Max;
            }
            CommonObject tempData = (currentData - tempMin) / this.Increase;
            if (tempData == null || tempData.Value == null)
            {
                return 0;
            }
            int result = 0;
            try
            {
                result = Convert.ToInt32(tempData.Value);
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("[Exception] GetIncreaseNum exception: value" + currentData.Value.ToString(), ex);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Inverse of GetIncreaseNum: for example, Min 10, Increase 5 and num 3 give 25. A null num
        /// returns Min, even for a signed range.
        /// </summary>
        public CommonObject GetIncreaseValue(CommonObject num)
        {
            if (num == null)
            {
                return this.Min;
            }
            CommonObject result = null;
            if (IsSigned)
            {
                result = this.Max + this.Increase * num;
            }
            else
            {
                result = this.Min + this.Increase * num;
            }
            
            return result;
        }

        /// <summary>
        /// A null data also gives false, because &gt;= and &lt;= return false for null operands.
        /// </summary>
        public bool IsInRange(CommonObject data)
        {
            if (!IsValid())
            {
                return false;
            }
            return data >= this.Min && data <= this.Max;
        }

        public CommonObject GetPrevious(CommonObject data)
        {
            CommonObject retData = data - this.Increase;
            if (retData == null)
            {
                return null;
            }

            // Stepping past either end is clamped to it rather than rejected. A signed range's
            // negative step moves GetPrevious up toward Max and GetNext down toward Min.
            if (retData < this.Min)
            {
                retData = this.Min;
            }
            else if (retData > this.Max)
            {
                retData = this.Max;
            }
            return retData;
        }

        public CommonObject GetNext(CommonObject data)
        {
            CommonObject retData = data + this.Increase;
            if (retData == null)
            {
                return null;
            }

            if (retData > this.Max)
            {
                retData = this.Max;
            }
            else if (retData < this.Min)
            {
                retData = this.Min;
            }
            return retData;
        }

        public bool IsValid()
        {
            return this.Min != null && this.Max != null && this.Increase != null;
        }
    }

    [Serializable]
    public class IncreaseRangeData
    {
        private IncreaseRangeBase _uiData;

        private IncreaseRangeBase _ramData;

        public bool IsSigned
        {
            get;private set;
        }
        public IncreaseRangeData(IncreaseRangeBase uiData, IncreaseRangeBase ramData,bool isSigned)
        {
            this._uiData = uiData;
            this._ramData = ramData;
            this.IsSigned = isSigned;
        }

        private IncreaseRangeData()
        { }

        public IncreaseRangeBase UiData { get { return _uiData; } }

        public IncreaseRangeBase RamData { get { return _ramData; } }
    }
}
