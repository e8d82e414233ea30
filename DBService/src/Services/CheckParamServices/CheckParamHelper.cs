/*
 * Runs the validation suite on a parameter definition and turns what it finds into readable report
 * text. Each entry point hands a ParamErrorData to a CheckCollection and calls the checks in a
 * fixed order: parameter-level checks first, then per-range checks for each range that has a
 * RangeDetail, then checks across the whole range set. Parameters of DataUnitType 8, 9 or 10 stop
 * after the parameter-level stage. The string methods read the recorded errors back out of
 * ParamErrorData. The IsInRange overloads test one value against a range string or against a
 * parameter's ranges.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;

namespace DBService.Services.CheckParamServices
{
    public class CheckParamHelper
    {
        public static ICollection<string> UnitCollection = new List<string>();
        /// <summary>
        /// Runs every check on a new ParamErrorData built from dbParam and returns it with its
        /// findings; a null dbParam yields null rather than an empty result.
        /// </summary>
        public static ParamErrorData CheckAllParamValue(DBParam dbParam)
        {
            if (dbParam == null)
            {
                return null;
            }
            CheckCollection checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            // Parameter-level checks run first and apply to every parameter, including the data
            // unit types that skip the range stage below.
            checkCollection.CheckDefaultValue();
            checkCollection.CheckEnDefaultErrorValue();
            checkCollection.CheckParamName();
            checkCollection.CheckEnUnitError();
            checkCollection.CheckRangeMatched();
            checkCollection.CheckUnionParam();
            checkCollection.CheckAnalysis();

            // Types 8, 9 and 10 are returned after the parameter-level stage, so none of the
            // per-range or range-set checks run for them; a null ParamErrorData also ends here.
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == 10 || checkCollection.ParamErrorData.DbParam.DataUnitType == 9 || checkCollection.ParamErrorData.DbParam.DataUnitType == 8)
            {
                return checkCollection.ParamErrorData;
            }
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (RangeErrorData rangeData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    // Ranges without a RangeDetail are skipped entirely, so none of their value,
                    // step, prefix or key checks are run.
                    if (rangeData.RangeDetail != null)
                    {
                        // All eight checks receive the same RangeErrorData; the report methods
                        // below read per-range findings back from each entry's
                        // RangeErrorTypeItems.
                        checkCollection.CheckRamAndUiValue(rangeData);
                        checkCollection.CheckRamAndUiLogic(rangeData);
                        checkCollection.CheckRangeValueOverFlow(rangeData);
                        checkCollection.CheckStepValueType(rangeData);
                        checkCollection.CheckStepValueValid(rangeData);
                        checkCollection.CheckRangeValueValid(rangeData);
                        checkCollection.CheckEnPreFixError(rangeData);
                        checkCollection.CheckEnKeyValueError(rangeData);
                    }
                }
                // These two look across all ranges, so they run once after the loop rather than
                // per range, and only when the range list exists.
                checkCollection.CheckDefaultValueOutOfRange();
                checkCollection.CheckRangeValueHaveDuplicates();
            }
            return checkCollection.ParamErrorData;
        }

        /// <summary>
        /// Same check sequence as the overload above, but CheckCollection works on the
        /// ParamErrorData the caller supplies instead of one built here.
        /// </summary>
        public static ParamErrorData CheckAllParamValue(ParamErrorData paramData)
        {
            if (paramData == null)
            {
                return null;
            }
            CheckCollection checkCollection = new CheckCollection(paramData);
            checkCollection.CheckDefaultValue();
            checkCollection.CheckEnDefaultErrorValue();
            checkCollection.CheckParamName();
            checkCollection.CheckEnUnitError();
            checkCollection.CheckRangeMatched();
            checkCollection.CheckUnionParam();
            checkCollection.CheckAnalysis();

            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == 10 || checkCollection.ParamErrorData.DbParam.DataUnitType == 9 || checkCollection.ParamErrorData.DbParam.DataUnitType == 8)
            {
                return checkCollection.ParamErrorData;
            }
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (RangeErrorData rangeData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeData.RangeDetail != null)
                    {
                        checkCollection.CheckRamAndUiValue(rangeData);
                        checkCollection.CheckRamAndUiLogic(rangeData);
                        checkCollection.CheckRangeValueOverFlow(rangeData);
                        checkCollection.CheckStepValueType(rangeData);
                        checkCollection.CheckStepValueValid(rangeData);
                        checkCollection.CheckRangeValueValid(rangeData);
                        checkCollection.CheckEnPreFixError(rangeData);
                        checkCollection.CheckEnKeyValueError(rangeData);
                    }
                }
                checkCollection.CheckDefaultValueOutOfRange();
                checkCollection.CheckRangeValueHaveDuplicates();
            }
            return checkCollection.ParamErrorData;
        }

        /// <summary>
        /// Builds a newline-separated report: one line for parameter-level errors, one per entry in
        /// ErrorParamRangeDatas, and one per range with recorded items. An empty string means
        /// nothing was found. For DataUnitType 10 the same three kinds of lines are added for each
        /// direct child member.
        /// </summary>
        public static string GetParamCheckResult(DBParam dbParam)
        {
            string result = string.Empty;
            if (dbParam == null)
            {
                // A null parameter gets a fixed error message instead of an empty string, so
                // callers can tell it apart from a result with no errors.
                return "操作有误!请重试";
            }
            ParamErrorData paramData = CheckAllParamValue(dbParam);
            if (paramData == null)
            {
                return result;
            }
            if (paramData.ParamErrorType.Count > 0)
            {
                // For Id 12 and AliasEn "Speed" this line holds the Id in brackets, then the
                // alias, then the combined ErrorDescription.
                result += string.Format("参数[{0}]{1} 内容错误详情:{2}\n", paramData.DbParam.Id,
                    paramData.DbParam.AliasEn, paramData.ErrorDescription);
            }
            // ErrorParamRangeDatas entries are listed whether or not they carry error items,
            // unlike the ParamRangeDatas loop below, which filters on RangeErrorTypeItems.
            foreach (RangeErrorData data in paramData.ErrorParamRangeDatas)
            {
                result += string.Format("参数[{0}]{1}:{2}范围{3}{4}\n", data.DbParam.Id, data.DbParam.AliasEn,
                    data.LanguageDescription, data.DbRangeValue.RangeValue, data.ErrorDescription);
            }
            if (paramData.ParamRangeDatas != null)
            foreach (RangeErrorData data in paramData.ParamRangeDatas)
            {
                if (data.RangeErrorTypeItems.Count > 0)
                {
                    result += string.Format("参数[{0}]{1}:{2}范围{3}{4}\n", data.DbParam.Id, data.DbParam.AliasEn,
                        data.LanguageDescription, data.DbRangeValue.RangeValue, data.ErrorDescription);
                }
            }
            // Only DataUnitType 10 has its child members reported; every other type returns here.
            if (dbParam.DataUnitType != 10)
            {
                return result;
            }
            foreach (DBParam param in dbParam.ChildMembers)
            {
                // Children go through CheckAllParamValue, not this method, so a child's own
                // children are not visited.
                ParamErrorData childErrorData = CheckAllParamValue(param);
                if (childErrorData == null)
                {
                    continue;
                }
                if (childErrorData.ParamErrorType.Count > 0)
                {
                    result += string.Format("子成员[{0}]{1} 内容错误详情:{2}\n", childErrorData.DbParam.Id,
                        childErrorData.DbParam.AliasEn, childErrorData.ErrorDescription);
                }
                foreach (RangeErrorData data in childErrorData.ErrorParamRangeDatas)
                {
                    result += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", data.DbParam.Id, data.DbParam.AliasEn,
                    data.LanguageDescription, data.DbRangeValue.RangeValue, data.ErrorDescription);
                }
                foreach (RangeErrorData data in childErrorData.ParamRangeDatas)
                {
                    if (data.RangeErrorTypeItems.Count > 0)
                    {
                        result += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", data.DbParam.Id,
                            data.DbParam.AliasEn, data.LanguageDescription, data.DbRangeValue.RangeValue,
                            data.ErrorDescription);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs only CheckRangeMatched and CheckAnalysis before reporting parameter-level errors,
        /// so the other parameter-level checks from CheckAllParamValue are not part of this report.
        /// </summary>
        public static string CheckRangeValue(DBParam dbParam)
        {
            string result = string.Empty;
            if (dbParam == null)
            {
                return "操作有误!请重试";
            }
            CheckCollection checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            checkCollection.CheckRangeMatched();
            checkCollection.CheckAnalysis();

            if (checkCollection.ParamErrorData.ParamErrorType.Count > 0)
            {
                result += string.Format("参数[{0}]{1} 内容错误详情:{2}\n", checkCollection.ParamErrorData.DbParam.Id,
                    checkCollection.ParamErrorData.DbParam.AliasEn,
                    checkCollection.ParamErrorData.ErrorDescription);
            }
            // These lines are written before the per-range checks below run, so their text
            // reflects only the two checks above.
            foreach (RangeErrorData data in checkCollection.ParamErrorData.ErrorParamRangeDatas)
            {
                result += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", data.DbParam.Id, data.DbParam.AliasEn,
                    data.LanguageDescription, data.DbRangeValue.RangeValue, data.ErrorDescription);
            }

            // Types 8, 9 and 10 return the text gathered so far, without any range checks.
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == 10 || checkCollection.ParamErrorData.DbParam.DataUnitType == 9 || checkCollection.ParamErrorData.DbParam.DataUnitType == 8)
            {
                return result;
            }
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (RangeErrorData rangeData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeData.RangeDetail != null)
                    {
                        checkCollection.CheckRamAndUiValue(rangeData);
                        checkCollection.CheckRamAndUiLogic(rangeData);
                        checkCollection.CheckRangeValueOverFlow(rangeData);
                        checkCollection.CheckStepValueType(rangeData);
                        checkCollection.CheckStepValueValid(rangeData);
                        checkCollection.CheckRangeValueValid(rangeData);
                        checkCollection.CheckEnPreFixError(rangeData);
                        checkCollection.CheckEnKeyValueError(rangeData);
                    }
                }
                checkCollection.CheckDefaultValueOutOfRange();
                checkCollection.CheckRangeValueHaveDuplicates();
            }
            // Range lines here carry only the language, range text and error, without the
            // parameter Id and alias used in the lines above.
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            foreach (RangeErrorData data in checkCollection.ParamErrorData.ParamRangeDatas)
            {
                if (data.RangeErrorTypeItems.Count > 0)
                {
                    result += string.Format("{0}范围{1}{2}\n",data.LanguageDescription, data.DbRangeValue.RangeValue, data.ErrorDescription);
                }
            }

            return result;
        }

        /// <summary>
        /// 校验value是否在范围值rangeValue内
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rangeValue"></param>
        /// <returns></returns>
        public static string IsInRange(string value, string rangeValue)
        {
            // Returns an empty string when value is numeric, rangeValue parses and CheckOutOfRange
            // sets no message; otherwise the returned message explains the failure.
            string msg = string.Empty;
            var range = new ParamRangeDetail();
            var isNumber = RegexHelper.IsNumeric(value);
            // Range2ParamRangeDetail fills range from the range text and reports whether the text
            // could be parsed.
            var isRangeTrue = range.Range2ParamRangeDetail(rangeValue);

            if (!isNumber)
            {
                msg += string.Format("值{0}必须是数字！\n", value);
            }

            if (!isRangeTrue)
            {
                // Assignment, not append: when value is "abc" and rangeValue cannot be parsed,
                // only the range message is returned and the number message is dropped.
                msg = string.Format("范围值{0}无法解析，请确认范围值符合解析规则！", rangeValue);
            }

            if (!isRangeTrue || !isNumber)
            {
                return msg;
            }

            // A CheckCollection built without a parameter is enough here because the parsed range
            // is passed in directly; only the out message is used, and the boolean result is
            // ignored.
            CheckCollection checkCollection = new CheckCollection();
            checkCollection.CheckOutOfRange(value, range, out msg);

            return msg;
        }

        /// <summary>
        /// 校验value是否在范围值内
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static bool IsInRange(string value, DBParam dbParam)
        {
            // A null parameter counts as not in range.
            if (dbParam == null)
            {
                return false;
            }
            // Only CheckAnalysis runs before the value test; none of the other checks from
            // CheckAllParamValue are applied.
            CheckCollection checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            checkCollection.CheckAnalysis();
            string msg = string.Empty;
            bool checkedRange = false;

            // Types 8, 9 and 10 accept any value without comparing it to ranges.
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == 10 || checkCollection.ParamErrorData.DbParam.DataUnitType == 9 || checkCollection.ParamErrorData.DbParam.DataUnitType == 8)
            {
                return true;
            }
           
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                // A false result from CheckOutOfRange on any range ends the method with true.
                // If ranges were checked and none gave false, the result is false. Otherwise the
                // answer depends on whether parameter-level errors were recorded.
                foreach (RangeErrorData rangeData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeData.RangeDetail != null)
                    {
                        var isOutOfRange = checkCollection.CheckOutOfRange(value, rangeData.RangeDetail, out msg);
                        checkedRange = true;
                        if (!isOutOfRange)
                        {
                            return true;
                        }
                       
                    }
                }
                
            }
            if (checkedRange) return false;
            // With no range checked, the value is accepted exactly when no parameter-level error
            // was recorded.
            if (checkCollection.ParamErrorData == null) return true;
            return checkCollection.ParamErrorData.ParamErrorType.Count <= 0;
        }
    }
}
