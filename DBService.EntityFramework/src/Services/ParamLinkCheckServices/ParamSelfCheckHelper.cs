/*
 * Validates parameter value ranges and default values against each other and against the bounds of
 * the parameter's data type. Ranges travel as text items joined by ';' and are parsed into
 * ParamRangeDetail objects by CreateParamRangeDetails, where each detail is either a point or a
 * range with storage and UI bounds. CheckRangeAndDefaultValid is the main check: it joins the
 * range link results, rejects overlapping ranges through IsRangeOverlap, then tests the single
 * default with CheckValueOutOfRange. IsRangeOverlap first compares each point with every other
 * entry through IsPointNotInDefault, then hands the ranges to CheckCollectHaveOverlap, which uses
 * a summed-width test and HasPairOverlap. IsOverFlow and CheckRangeValueOverTypeFlow test values
 * against the type's numeric limits, and GetParamRanges and CombineDbParam convert between a
 * DBParam's database range entities and ParamRangeDetail lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ParamLinkCheckServices
{
    public static class ParamSelfCheckHelper
    {
        private static readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        /// <summary>
        /// 物理量/值域检查;
        /// 默认值有效 = True;
        /// 默认值不在任何范围内 = False
        /// 默认值小于第一个数据值范围的最小值 = False
        /// 默认值大于第一个数据范围的最大值 = False;
        /// 多个默认值 = False;
        /// 默认值大于值域 = False
        /// 值域冲突 = False;
        /// </summary>
        /// <param name="dbLinkPassivityResults"></param>
        /// <returns></returns>
        public static CheckRangeAndDefaultResultType CheckRangeAndDefaultValid(List<DbLinkPassivityResult> dbLinkPassivityResults)
        {
            // 值域
            var linkRanges = (from x in dbLinkPassivityResults
                where x.LinkResultType == 2
                select x).ToList();

            // 默认值
            var linkDefaults = (from x in dbLinkPassivityResults
                where x.LinkResultType == 3
                select x).ToList();

            // 没有范围
            if (!linkRanges.Any())
            {
                // 存在多个默认值
                if (linkDefaults.Count > 1)
                    return CheckRangeAndDefaultResultType.MultiDefault;

                // With no ranges there is nothing to compare a default against, so zero or one
                // default passes.
                return CheckRangeAndDefaultResultType.Succeed;
            }

            // The range link results are joined in list order with ';' between them and no
            // trailing separator, so results A and B give "A;B", the form CreateParamRangeDetails
            // splits.
            var storageValue = string.Empty;

            var count = linkRanges.Count;
            for (int index = 0; index < count; index++)
            {
                storageValue += linkRanges[index].LinkResult;
                
                if (index < count - 1)
                    storageValue += ";";
            }
            // Overlap is tested before any default check, so a conflicting range set is reported
            // as RangeOverlap even when the defaults are also wrong.
            var isOverlap = IsRangeOverlap(storageValue);

            if (isOverlap)
                return CheckRangeAndDefaultResultType.RangeOverlap;

            // 有值域 并没有默认值
            if (!linkDefaults.Any())
                return CheckRangeAndDefaultResultType.RangeWithNotDefault;

            // As in the no-range branch, several defaults are reported as MultiDefault.
            if (linkDefaults.Count > 1)
                return CheckRangeAndDefaultResultType.MultiDefault;

            // After the checks above exactly one default remains.
            var defaultLinkPassivity = linkDefaults.FirstOrDefault();

            if(defaultLinkPassivity == null)
                return CheckRangeAndDefaultResultType.UnKnowError;

            var defaultValue = defaultLinkPassivity.LinkResult;
            // The joined string is parsed again here; if parsing throws, CreateParamRangeDetails
            // returns an empty list and CheckValueOutOfRange then reports the default as in range.
            var rangeDetails = CreateParamRangeDetails(storageValue);

            var overRange = CheckValueOutOfRange(defaultValue, rangeDetails);

            if(overRange)
                return CheckRangeAndDefaultResultType.DefaultOverRange;

            return CheckRangeAndDefaultResultType.Succeed;
        }
        
        /// <summary>
        /// 值是否溢出
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType"></param>
        /// <param name="valueLen"></param>
        /// <returns></returns>
        public static bool IsOverFlow(string value, int valueType, int valueLen)
        {
            var isOverFlow = false;
            // The conversion runs before the type switch, so a non-numeric value throws even for
            // the text types; CheckRangeValueOverTypeFlow tests IsNumeric before calling.
            var storageValue = Convert.ToDouble(value);

            // valueType is matched against ParamType values cast to int; any type not listed falls
            // to default and never overflows.
            switch (valueType)
            {
                // These types have no numeric limits here, so any numeric value passes.
                case (int)ParamType.ASCII :
                case (int) ParamType.TABLE :
                case (int) ParamType.BOOL_EXPERT :
                case (int) ParamType.UNICODE :
                    break;
                
                // A BIT value is unsigned with valueLen bits: length 3 allows 0 through 7, and a
                // length outside 1 to 64 gives a maximum of 0, so only 0 passes.
                case (int) ParamType.BIT :
                    if (storageValue < 0 || storageValue > GetMaxBitValue(valueLen))
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.BYTE :
                    // Only the bounds are tested, so a fraction such as 1.5 passes for BYTE and
                    // the other integer types.
                    if (storageValue < (-128) || storageValue > 127)
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.UBYTE :
                    if (storageValue < 0 || storageValue > 255)
                    {
                        isOverFlow = true;
                    }
                    break;

                // The bounds are the largest finite float magnitudes, so 1e39 overflows; loss of
                // precision is not checked.
                case (int) ParamType.FLOAT32 :
                    if (storageValue < Single.MinValue || storageValue > Single.MaxValue)
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.INT32 :
                    if (storageValue < Int32.MinValue || storageValue > Int32.MaxValue)
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.INT16 :
                    if (storageValue < Int16.MinValue || storageValue > Int16.MaxValue)
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.UINT32 :
                    if (storageValue < UInt32.MinValue || storageValue > UInt32.MaxValue)
                    {
                        isOverFlow = true;
                    }
                    break;
                
                case (int) ParamType.UINT16 :
                    if (storageValue < UInt16.MinValue || storageValue > UInt16.MaxValue)
                    {
                        isOverFlow = true;
                    }
                    break;
                    
                default :
                    break;
            }

            return isOverFlow;
        }

        /// <summary>
        /// 获取参数的值域
        /// </summary>
        /// <param name="dbParam"></param>
        /// <param name="languageType"></param>
        /// <returns></returns>
        public static List<ParamRangeDetail> GetParamRanges(EnumsDefine.LanguageType languageType, DBParam dbParam)
        {
            var result = new List<ParamRangeDetail>();
            List<ParamRangeDetail> coverDetails;

            // 中文
            if (languageType == EnumsDefine.LanguageType.Chinese)
            {
                // Chinese reads RangeCns; every other language, not only English, reads
                // RangeIxsanix.
                coverDetails = ConvertRange(dbParam.RangeCns.ToList());
                result.AddRange(coverDetails);
            }
            // 英文
            else
            {
                coverDetails = ConvertRange(dbParam.RangeIxsanix.ToList());
                result.AddRange(coverDetails);
            }

            return result;
        }

        /// <summary>
        /// 检查参数范围值是否溢出
        /// </summary>
        /// <param name="dbParam"></param>
        /// <param name="rangeDetail"></param>
        /// <returns></returns>
        public static bool CheckRangeValueOverTypeFlow(DBParam dbParam, ParamRangeDetail rangeDetail)
        {
            // Every failure counts as overflow: a null detail, a non-numeric bound, a value over
            // the type's limits or an exception all return true.
            try
            {
                if (rangeDetail == null)
                    return true;

                // 判断点范围
                if (rangeDetail.Type == ParamRangeDetail.RangeType.Point)
                {
                    if (!RegexHelper.IsNumeric(rangeDetail.StoragePointValue))
                        return true;

                    if (IsOverFlow(rangeDetail.StoragePointValue, dbParam.DataUnitType, dbParam.Len))
                    {
                        return true;
                    }
                }
                else if (rangeDetail.Type == ParamRangeDetail.RangeType.Range)
                {
                    // The UI bounds must be numeric as well, although only the storage bounds are
                    // tested against the type.
                    if (!RegexHelper.IsNumeric(rangeDetail.StorageRangeMinValue) ||
                        !RegexHelper.IsNumeric(rangeDetail.StorageRangeMaxValue) ||
                        !RegexHelper.IsNumeric(rangeDetail.UiRangeMinValue) ||
                        !RegexHelper.IsNumeric(rangeDetail.UiRangeMaxValue))
                        return true;

                    if (IsOverFlow(rangeDetail.StorageRangeMinValue, dbParam.DataUnitType, dbParam.Len))
                    {
                        return true;
                    }
                    if (IsOverFlow(rangeDetail.StorageRangeMaxValue, dbParam.DataUnitType, dbParam.Len))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the detail is treated as overflowing.
                Logger.Error($"Error:\n{ex}");
                return true;
            }

            // Reached for points and ranges that pass, and for details of any other type, which
            // are not checked.
            return false;
        }

        /// <summary>
        /// 检查值是否溢出判断
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rangeDetails"></param>
        /// <returns></returns>
        public static bool CheckValueOutOfRange(string value, List<ParamRangeDetail> rangeDetails)
        {
            // No ranges means nothing to violate, so the value counts as in range; a non-numeric
            // value is likewise never reported.
            if (rangeDetails == null || !rangeDetails.Any())
                return false;
            
            // Starts as out of range and is cleared by the first point or range that contains the
            // value.
            var result = true;

            if(!RegexHelper.IsNumeric(value))
                return false;

            // 点参数
            // 先判断是否是整数
            if (RegexHelper.IsInt(value))
            {
                // Points are compared only when the value passes IsInt, using Int32 equality; a
                // value that fails IsInt can match only a range.
                var points = from x in rangeDetails
                    where x.Type == ParamRangeDetail.RangeType.Point
                    select x;

                foreach (var point in points)
                {
                    // A point that is not an integer cannot equal an integer value and is skipped.
                    if (!RegexHelper.IsInt(point.StoragePointValue))
                    {
                        continue;
                    }

                    if (Convert.ToInt32(point.StoragePointValue) == Convert.ToInt32(value))
                    {
                        result = false;
                        break;
                    }  
                }

                // 如果为假, 表示值域中有和默认值相同的值
                if (!result)
                    return false;
            }

            // Range bounds are inclusive: with min 0 and max 10, the value 10 is in range and 10.5
            // is out.
            var ranges = from x in rangeDetails
                where x.Type == ParamRangeDetail.RangeType.Range
                select x;

            foreach (var paramRange in ranges)
            {
                // A range with a non-numeric storage bound ends the search with false, so ranges
                // after it are not examined.
                if(!RegexHelper.IsNumeric(paramRange.StorageRangeMinValue) || !RegexHelper.IsNumeric(paramRange.StorageRangeMaxValue))
                    return false;
                
                // If min is stored above max, no value meets both comparisons, so a reversed range
                // contains nothing here.
                if(Convert.ToDouble(paramRange.StorageRangeMinValue) <= Convert.ToDouble(value) && Convert.ToDouble(value) <= Convert.ToDouble(paramRange.StorageRangeMaxValue))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 合并参数范围
        /// </summary>
        /// <param name="sourceParam"></param>
        /// <param name="rangeDetails"></param>
        /// <param name="rangeType"></param>
        /// <returns></returns>
        public static DBParam CombineDbParam(DBParam sourceParam, List<ParamRangeDetail> rangeDetails, ParamRangeType rangeType)
        {
            // Works on a new DBParam built from sourceParam; both of its range collections are
            // emptied and rebuilt from rangeDetails.
            var dbParamStore = new DBParam(sourceParam);
            dbParamStore.RangeCns.Clear();
            dbParamStore.RangeIxsanix.Clear();

            foreach (var rangeDetail in rangeDetails)
            {
                var dbDefaultRangeValue = GetDbDefaultRangeValueFromRangeDetail(rangeDetail, dbParamStore.ParamId);
                // A null detail stops the merge: a message box is shown and null is returned, so
                // callers must handle null.
                if (dbDefaultRangeValue == null)
                {
                    System.Windows.Forms.MessageBox.Show("请检查导入文件信息是否正确！");
                    return null;
                }

                // A detail whose language is neither Chinese nor English is left out of both
                // collections.
                if (dbDefaultRangeValue.LanguageType == (int)ParamRangeType.Chinese)
                {
                    dbParamStore.RangeCns.Add(dbDefaultRangeValue);
                }
                else if (dbDefaultRangeValue.LanguageType == (int)ParamRangeType.English)
                {
                    dbParamStore.RangeIxsanix.Add(dbDefaultRangeValue);
                }
            }

            return dbParamStore;
        }

        /// <summary>
        /// 根据范围组合字符串创建参数范围集合
        /// </summary>
        /// <param name="rangeCombinedString"></param>
        /// <returns></returns>
        public static List<ParamRangeDetail> CreateParamRangeDetails(string rangeCombinedString)
        {
            var result = new List<ParamRangeDetail>();
            if (rangeCombinedString == null)
                return result;

            try
            {
                // 分割
                if (rangeCombinedString.Contains(";"))
                {
                    var items = rangeCombinedString.Split(';');

                    foreach (var item in items)
                    {

                        var paramRangeDetail = new ParamRangeDetail();
                        paramRangeDetail.Range2ParamRangeDetail(item);

                        result.Add(paramRangeDetail);
                    }
                }
                else
                {
                    var paramRangeDetail = new ParamRangeDetail();
                    paramRangeDetail.Range2ParamRangeDetail(rangeCombinedString);

                    result.Add(paramRangeDetail);
                }
            }
            catch (Exception)
            {
                // A failure on any item discards the whole list, so the caller sees no ranges at
                // all.
                return new List<ParamRangeDetail>();
            }

            return result;
        }

        /// <summary>
        /// 范围是否存在交集
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static bool IsRangeOverlap(string range)
        {
            var paramRanges = CreateParamRangeDetails(range);

            foreach (var paramRangeDetail in paramRanges)
            {
                // Works on a copy with the first entry that Equal matches removed, so the current
                // entry is compared with all the others; a second identical entry stays and
                // produces a match.
                var linkParamRanges = new List<ParamRangeDetail>(paramRanges.ToList());
                linkParamRanges.Remove(linkParamRanges.FirstOrDefault(x=>x.Equal(paramRangeDetail)));

                // 点范围
                if (paramRangeDetail.Type == ParamRangeDetail.RangeType.Point)
                {
                    // IsPointNotInDefault returns false when the point equals another point or
                    // lies inside another range; for example, point 5 against a range with min 0
                    // and max 10 is reported as overlap.
                    var isNotDefault = IsPointNotInDefault(
                        new List<ParamRangeDetail>() {paramRangeDetail},
                        linkParamRanges);

                    if (isNotDefault == false)
                    {
                        return true;
                    }
                }
            }
            
            // Only ranges go on to the range check, since points against points and points against
            // ranges were handled above.
            var collects = paramRanges.Where(x => x.Type == ParamRangeDetail.RangeType.Range).ToList();

            var isOverlap = CheckCollectHaveOverlap(collects);

            return isOverlap ? true : false;
        }

        /// <summary>
        /// 默认值是否在点范围内出现
        /// </summary>
        /// <param name="linkPointDetails"></param>
        /// <param name="defaultDetails"></param>
        /// <returns></returns>
        private static bool IsPointNotInDefault(List<ParamRangeDetail> linkPointDetails, 
            List<ParamRangeDetail> defaultDetails)
        {
            var linkPointRanges =
                linkPointDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point);
            var defaultPoints = defaultDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Point).ToList();
            var defaultRanges = defaultDetails.Where(x => x.Type == ParamRangeDetail.RangeType.Range).ToList();


            foreach (var paramRangeDetail in linkPointRanges)
            {
                // Points match by exact string equality, so "5" and "5.0" are treated as different
                // points.
                var defaultPoint =
                    defaultPoints.FirstOrDefault(x => x.StoragePointValue == paramRangeDetail.StoragePointValue);

                // 默认值在点范围里被重复，
                if (defaultPoint != null)
                {
                }
                else
                {
                    var defaultRange = defaultRanges.FirstOrDefault(x =>
                        LessThan(paramRangeDetail.StoragePointValue, x.StorageRangeMaxValue) && LessThan(
                            x.StorageRangeMinValue,
                            paramRangeDetail.StoragePointValue));

                    if (defaultRange == null)
                    {
                        return true;
                    }
                }
            }

            // False when every point was matched or covered, true as soon as one was neither.
            return false;
        }

        /// <summary>
        /// 检查值域是否有交集
        /// </summary>
        /// <param name="rangeDetails"></param>
        /// <returns></returns>
        private static bool CheckCollectHaveOverlap(List<ParamRangeDetail> rangeDetails)
        {
            // Fewer than two ranges cannot overlap.
            if(rangeDetails.Count <= 1)
                return false;

            // maxMin collects the largest upper end and minMax the smallest lower end, so maxMin -
            // minMax is the total span; sum adds up each range's width, and the variables ending
            // in 2 do the same for the UI values.
            var maxMin = double.MinValue;
            var minMax = double.MaxValue;
            double sum = 0;

            var maxMin2 = double.MinValue;
            var minMax2 = double.MaxValue;
            double sum2 = 0;

            foreach (var paramRangeDetail in rangeDetails)
            {
                // A range with any non-numeric bound is left out of the sums and the span.
                if (!RegexHelper.IsNumeric(paramRangeDetail.StorageRangeMinValue) ||
                    !RegexHelper.IsNumeric(paramRangeDetail.StorageRangeMaxValue) ||
                    !RegexHelper.IsNumeric(paramRangeDetail.UiRangeMinValue) ||
                    !RegexHelper.IsNumeric(paramRangeDetail.UiRangeMaxValue))
                    continue;
                
                sum += Math.Abs(Convert.ToDouble(paramRangeDetail.StorageRangeMaxValue) - Convert.ToDouble(paramRangeDetail.StorageRangeMinValue));
                sum2 += Math.Abs(Convert.ToDouble(paramRangeDetail.UiRangeMaxValue) - Convert.ToDouble(paramRangeDetail.UiRangeMinValue));

                // The ends are ordered per range, so a range stored with min above max still
                // supplies its true upper and lower ends.
                var max = Convert.ToDouble(paramRangeDetail.StorageRangeMaxValue) >
                          Convert.ToDouble(paramRangeDetail.StorageRangeMinValue)
                    ? Convert.ToDouble(paramRangeDetail.StorageRangeMaxValue)
                    : Convert.ToDouble(paramRangeDetail.StorageRangeMinValue);

                maxMin = maxMin > max ? maxMin : max;

                var min = Convert.ToDouble(paramRangeDetail.StorageRangeMaxValue) >
                          Convert.ToDouble(paramRangeDetail.StorageRangeMinValue)
                    ? Convert.ToDouble(paramRangeDetail.StorageRangeMinValue)
                    : Convert.ToDouble(paramRangeDetail.StorageRangeMaxValue);

                minMax = minMax > min ? min : minMax;


                var max2 = Convert.ToDouble(paramRangeDetail.UiRangeMaxValue) >
                          Convert.ToDouble(paramRangeDetail.UiRangeMinValue)
                    ? Convert.ToDouble(paramRangeDetail.UiRangeMaxValue)
                    : Convert.ToDouble(paramRangeDetail.UiRangeMinValue);

                maxMin2 = maxMin2 > max2 ? maxMin2 : max2;

                var min2 = Convert.ToDouble(paramRangeDetail.UiRangeMaxValue) >
                          Convert.ToDouble(paramRangeDetail.UiRangeMinValue)
                    ? Convert.ToDouble(paramRangeDetail.UiRangeMinValue)
                    : Convert.ToDouble(paramRangeDetail.UiRangeMaxValue);

                minMax2 = minMax2 > min2 ? min2 : minMax2;
            }

            // If the summed widths reach the full span, the ranges are treated as overlapping. For
            // 0~5 and 5~10 the sum is 10 and the span is 10, so they count as overlapping; for 0~4
            // and 6~10 the sum is 8 and the span is 10, so they do not. Either the storage or the
            // UI values alone can flag an overlap. Any two ranges that share a value also count as
            // overlapping.
            if (sum >= maxMin - minMax || sum2 >= maxMin2 - minMax2 || HasPairOverlap(rangeDetails))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查范围1值是否小于等于范围2 值
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static bool LessThan(string a, string b)
        {
            var a1 = Convert.ToDouble(a);
            var b1 = Convert.ToDouble(b);

            return a1 <= b1;
        }

        /// <summary>
        /// Compares each pair of ranges whose four bounds are all numeric, testing storage and UI
        /// bounds separately, and returns true at the first pair that meets, including pairs that
        /// only touch at one end.
        /// </summary>
        private static bool HasPairOverlap(List<ParamRangeDetail> rangeDetails)
        {
            var numeric = rangeDetails.Where(x => RegexHelper.IsNumeric(x.StorageRangeMinValue) &&
                                                  RegexHelper.IsNumeric(x.StorageRangeMaxValue) &&
                                                  RegexHelper.IsNumeric(x.UiRangeMinValue) &&
                                                  RegexHelper.IsNumeric(x.UiRangeMaxValue)).ToList();

            for (int i = 0; i < numeric.Count; i++)
            {
                // j starts after i, so each pair is tested once and no range is compared with
                // itself.
                for (int j = i + 1; j < numeric.Count; j++)
                {
                    if (IsSpanOverlap(numeric[i].StorageRangeMinValue, numeric[i].StorageRangeMaxValue,
                            numeric[j].StorageRangeMinValue, numeric[j].StorageRangeMaxValue) ||
                        IsSpanOverlap(numeric[i].UiRangeMinValue, numeric[i].UiRangeMaxValue,
                            numeric[j].UiRangeMinValue, numeric[j].UiRangeMaxValue))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each pair of bounds is read as a closed interval whatever its order, and two intervals
        /// meet when each low end is at most the other's high end: 0,5 and 10,5 meet at 5, while
        /// 0,4 and 6,10 do not.
        /// </summary>
        private static bool IsSpanOverlap(string aMin, string aMax, string bMin, string bMax)
        {
            var a1 = Convert.ToDouble(aMin);
            var a2 = Convert.ToDouble(aMax);
            var b1 = Convert.ToDouble(bMin);
            var b2 = Convert.ToDouble(bMax);

            return Math.Min(a1, a2) <= Math.Max(b1, b2) && Math.Min(b1, b2) <= Math.Max(a1, a2);
        }

        /// <summary>
        /// 从参数范围创建数据库范围实体
        /// </summary>
        /// <param name="rangeDetail"></param>
        /// <param name="paramId"></param>
        /// <returns></returns>
        private static DbDefaultRangeValue GetDbDefaultRangeValueFromRangeDetail(ParamRangeDetail rangeDetail, int paramId)
        {
            // A null result makes CombineDbParam stop and return null.
            if (rangeDetail == null)
                return null;

            // The range text is rebuilt with ParamRangeDetail2Range, and the id, language, prefix
            // and version are copied from the detail.
            return new DbDefaultRangeValue()
            {
                ParamId = paramId,
                DefaultRangeValuId = rangeDetail.RangeValuId,
                LanguageType = rangeDetail.LanguageType,
                RangePrefix = rangeDetail.RangePrefix,
                DifVersion = rangeDetail.DifVersion,
                RangeValue = rangeDetail.ParamRangeDetail2Range()
            };
        }

        /// <summary>
        /// 将数据库的取值范围转化成参数范围集合
        /// </summary>
        /// <param name="defaultRangeValues"></param>
        /// <returns></returns>
        private static List<ParamRangeDetail> ConvertRange(List<DbDefaultRangeValue> defaultRangeValues)
        {
            var result = new List<ParamRangeDetail>();

            foreach (var rangeValue in defaultRangeValues)
            {
                var param = new ParamRangeDetail();
                // The database id is kept with the parsed detail so that CombineDbParam can write
                // it back as DefaultRangeValuId.
                param.RangeValuId = rangeValue.DefaultRangeValuId;
                param.Range2ParamRangeDetail(rangeValue.RangeValue);

                result.Add(param);
            }

            return result;
        }

        /// <summary>
        /// 通过位长度计算在无符号情况下, 位参数的最大值
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        private static double GetMaxBitValue(int length)
        {
            var bitMaxLen = 64;
            // A length above 64 or at or below 0 gives 0, so any positive BIT value overflows.
            if (length > bitMaxLen || length <=0)
            {
                return 0;
            }

            double result = 0;
            // Adds 2^0 through 2^(length-1), which is 2^length - 1: length 8 gives 1+2+...+128 =
            // 255; near 64 bits a double cannot hold every integer, so the result is approximate.
            for (int i = 0; i < length; i++)
            {
                result += Math.Pow(2.0, i);
            }

            return result;
        }
    }
}
