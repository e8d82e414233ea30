/*
 * Resolves duplicate call entries in a P3 board table, as a lazily created singleton. Each row is
 * wrapped in a P3InnerTableParam holding its index, its call-id and call-type parameters, and
 * their integer values. Rows that repeat an earlier (CallValue, CallTypeValue) pair get a new
 * number. AdjustTableParam first moves such a row to the call type of the highest-indexed row
 * whose type is not 2. AdjustTableParam1 keeps one given call type and picks numbers with
 * flat-dial correction. Results are written back into the rows' parameter Values.
 */
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// P3板卡特殊逻辑调整
    /// </summary>
    class P3AdjustTableParam
    {
        #region 单一实例

        /// <summary>
        /// Built on first read of Instance; _thisLock makes sure only one thread creates it.
        /// </summary>
        private static P3AdjustTableParam _instance = null;
        private static object _thisLock = new object();

        /// <summary>
        /// 单一实例
        /// </summary>
        public static P3AdjustTableParam Instance
        {
            get
            {
                if (_instance == null)
                {
                    //锁住类型以免两个线程同时访问到这里
                    lock (_thisLock)
                    {
                        //再判断一次防止其他线程已经创建了实例，如果已经创建了则直接取实例即可
                        if (_instance == null)
                            _instance = new P3AdjustTableParam();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Private so that Instance is the only way to get an object.
        /// </summary>
        private P3AdjustTableParam()
        {

        }
        #endregion

        /// <summary>
        /// 调整本表参数
        /// </summary>
        /// <param name="table"></param>
        internal void AdjustTableParam(TableParam table, int callId, int callTypeId)
        {
            List<P3InnerTableParam> innelValue = new List<P3InnerTableParam>();
            // Each row must contain both the call-id and call-type parameters with integer values;
            // Convert.ToInt32 parses the text of each one.
            table.RowParams.ToList().ForEach(u =>
            {
                innelValue.Add(
                    new P3InnerTableParam(
                        table.GetIndex(u),
                        u.GetParamList().Find(x => x.Id == callId),
                        u.GetParamList().Find(x => x.Id == callTypeId),
                        Convert.ToInt32(u.GetParamList().Find(x => x.Id == callId).Value),
                        Convert.ToInt32(u.GetParamList().Find(x => x.Id == callTypeId).Value),
                        u));
            });

            // Distinct keeps the first entry for each (CallValue, CallTypeValue) pair; for
            // example, with pairs (5,1),(5,1),(6,1) temp holds the first and third entries.
            var temp = innelValue.Distinct(CommonBase.BaseDefine.Equlaity<P3InnerTableParam>.CreateComparer(p => Tuple.Create(p.CallValue, p.CallTypeValue)));
            var resChildren = innelValue.Except(temp);

            if (resChildren != null && resChildren.Any())
            {
                // ToList fixes the set of entries to change before any of them is updated, since
                // each update alters the CallValue and CallTypeValue the comparer groups on.
                resChildren.ToList().ForEach(x =>
                {
                    UpdateParamData(innelValue, x);
                });
            }
        }

        //第二套逻辑
        internal void AdjustTableParam1(TableParam table, int callId, int callTypeValue)
        {
            // Unlike AdjustTableParam, only the call-id parameter is read from each row, and every
            // entry takes the same callTypeValue.
            List<P3InnerTableParam> innelValue = new List<P3InnerTableParam>();
            table.RowParams.ToList().ForEach(u =>
            {
                innelValue.Add(
                    new P3InnerTableParam(
                        table.GetIndex(u),
                        u.GetParamList().Find(x => x.Id == callId),
                        Convert.ToInt32(u.GetParamList().Find(x => x.Id == callId).Value),
                        callTypeValue,
                        u));
            });

            var temp = innelValue.Distinct(CommonBase.BaseDefine.Equlaity<P3InnerTableParam>.CreateComparer(p => Tuple.Create(p.CallValue, p.CallTypeValue)));
            var resChildren = innelValue.Except(temp);

            if (resChildren != null && resChildren.Any())
            {
                resChildren.ToList().ForEach(x =>
                {
                    UpdateParamData(innelValue, x, callTypeValue);
                });
            }
        }

        private void UpdateParamData(List<P3InnerTableParam> innelValue, P3InnerTableParam currentParam, int callTypeValue)
        {
            // Takes the highest CallValue under the given call type, counting the duplicate's own
            // value. If that is below CallIdMax, the next number is used; for example, values 3
            // and 5 with a max of 8 give 6. Otherwise the lowest free number is searched for.
            var currentMax = innelValue.Where(u => u.CallTypeValue == callTypeValue).Select(u => u.CallValue).Max();

            if (currentMax < currentParam.CallIdMax)
            {
                // Updating CallValue on the entry as well lets the next duplicate in the loop see
                // this number when it takes the max.
                currentParam.CallValue = ++currentMax;

                currentParam.CallIdParam.Value = currentParam.CallValue.ToString();
            }
            else
            {
                // Numbers are read from the parameter Values, which already hold the numbers given
                // to earlier duplicates.
                var existNumber = innelValue.Where(u => u.CallTypeValue == callTypeValue).Select(u => Convert.ToInt32(u.CallIdParam.Value));
                int number = GetFlatNumber(existNumber, currentParam.CallIdMin, currentParam.CallIdMax, currentParam.CallIdParam);

                currentParam.CallIdParam.Value = number.ToString();
            }
        }

        private void UpdateParamData(List<P3InnerTableParam> innelValue, P3InnerTableParam currentParam)
        {
            // The duplicate row is moved to the call type of the highest-indexed row whose type is
            // not 2; nothing is changed if every row has type 2.
            if (!innelValue.Any(x => x.CallTypeValue != 2))
            {
                return;
            }
            int maxCallTypeIndex = innelValue.Where(x => x.CallTypeValue != 2).Max(x => x.Index);

            var resChildren = innelValue.Find(x => x.Index == maxCallTypeIndex);

            if (resChildren == null)
            {
                return;
            }

            int currentCallType = resChildren.CallTypeValue;
            currentParam.CallTypeParam.Value = currentCallType.ToString();
            currentParam.CallTypeValue = currentCallType;
            // The max is taken after the entry has been moved to the new call type, so its own old
            // number counts in that group.
            var currentMax = innelValue.Where(u => u.CallTypeValue == currentCallType).Select(u => u.CallValue).Max();

            if (currentMax < currentParam.CallIdMax)
            {
                currentParam.CallValue = ++currentMax;

                currentParam.CallIdParam.Value = currentParam.CallValue.ToString();
            }
            else
            {
                // When the new group is full up to CallIdMax, a gap is filled instead, without
                // flat-dial correction.
                var existNumber = innelValue.Where(u => u.CallTypeValue == currentCallType).Select(u => Convert.ToInt32(u.CallIdParam.Value));
                int number = GetNumber(existNumber, currentParam.CallIdMin, currentParam.CallIdMax);

                currentParam.CallIdParam.Value = number.ToString();
            }
        }

        /// <summary>
        /// 获取Z-H中没有占用的数字
        /// </summary>
        /// <param name="existNumber">当前已占用的数字集合</param>
        /// <param name="max">最大值</param>
        /// <param name="min">最小值</param>
        private int GetNumber(IEnumerable<int> existNumber, int min, int max)
        {
            // Returns the lowest number from min to max, inclusive, that is not in existNumber;
            // for example, existing {1,2,4} with min 1 and max 5 gives 3.
            for (int i = min; i <= max; i++)
            {
                if (!existNumber.Contains(i))
                {
                    return i;
                }
            }

            // When every number in the range is taken, 1 is returned whatever min is.
            return 1;
        }

        /// <summary>
        /// 获取Z-H中没有占用的数字
        /// </summary>
        /// <param name="existNumber">当前已占用的数字集合</param>
        /// <param name="max">最大值</param>
        /// <param name="min">最小值</param>
        private int GetFlatNumber(IEnumerable<int> existNumber, int min, int max, ParamBase currentParam)
        {
            for (int i = min; i <= max; i++)
            {
                // For flat-dial parameters the loop variable is replaced by FlatDial.CorrectIndex
                // before the check, so counting goes on from the corrected value.
                if (currentParam != null && currentParam.DialRuleType == DialRuleType.FlatDial)
                {
                    FlatDial dial = new FlatDial();
                    i = dial.CorrectIndex(currentParam, i);
                }

                if (!existNumber.Contains(i))
                {
                    return i;
                }
            }

            return 1;
        }
    }
}
