/*
 * Validates parameter definitions and turns the findings into readable text. Each entry point
 * wraps the parameter in a ParamErrorData held by a CheckCollection and runs parameter-level
 * checks first. Only for types other than Moplex, Complex, Array and Dependence does it then run
 * per-range checks on each range entry that has a RangeDetail, followed by default-value and
 * duplicate checks over the ranges. GetParamCheckResult and CheckRangeValue read the recorded
 * error lists back into one newline-separated string. The IsInRange overloads answer whether a
 * single value fits either a range string or a parameter's parsed ranges.
 */
using System;
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;
namespace DBService.Services.CheckParamServices
{
    /// <summary>
    /// All members are static, and each call builds its own CheckCollection, so no check state
    /// carries over from one call to the next.
    /// </summary>
    public class CheckParamHelper
    {

        /// <summary>
        /// 参数检查集合
        /// </summary>
        public static ICollection<string> UnitCollection = new List<string>();


        /// <summary>
        /// 检查所有参数值
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static ParamErrorData CheckAllParamValue(DBParam dbParam)
        {
            // A null parameter yields null rather than an empty error record, and
            // GetParamCheckResult treats that null as nothing to report.
            if (dbParam == null)
                return null;


            // The new ParamErrorData is the record the checks work on, and the collection's
            // ParamErrorData is what the method returns.
            var checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            checkCollection.CheckDefaultValue(); //检查默认值
            checkCollection.CheckEnDefaultErrorValue(); //检查英文默认值
            checkCollection.CheckParamName(); //检查英文参数相等
            checkCollection.CheckEnUnitError(); //检查单位错误
            checkCollection.CheckRangeMatched(); //检查范围是否匹配
            checkCollection.CheckUnionParam();  //检查联合参数
            checkCollection.CheckAnalysis();  //检查解析结果
            // Composite types stop after the parameter-level checks and their ranges are not
            // checked here; for Moplex, GetParamCheckResult validates the child members
            // separately.
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Moplex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Complex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Array || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Dependence)
                return checkCollection.ParamErrorData;
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (var rangeErrorData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    // Range entries without a RangeDetail are skipped by every per-range check,
                    // but they stay in ParamRangeDatas and can still be read by the reporting
                    // methods.
                    if (rangeErrorData.RangeDetail == null)
                        continue;
                    checkCollection.CheckRamAndUiValue(rangeErrorData);  //检查Ram和ui值
                    checkCollection.CheckRamAndUiLogic(rangeErrorData);  //检车ram和ui逻辑值
                    checkCollection.CheckRangeValueOverFlow(rangeErrorData);  //检查溢出值
                    checkCollection.CheckStepValueType(rangeErrorData);   //检查步长类型
                    checkCollection.CheckStepValueValid(rangeErrorData);  //检查步长
                    checkCollection.CheckRangeValueValid(rangeErrorData); //检查范围匹配
                    checkCollection.CheckEnPreFixError(rangeErrorData);   //检查英文前缀
                    checkCollection.CheckEnKeyValueError(rangeErrorData); //检查英文键值
                   
                }
                // These two checks take no range argument, run once after the loop, and are
                // skipped entirely when ParamRangeDatas is null.
                checkCollection.CheckDefaultValueOutOfRange(); //检查默认值是否在范围内
                checkCollection.CheckRangeValueHaveDuplicates(); //检查值重复
            }
            return checkCollection.ParamErrorData;

        }

        /// <summary>
        /// 检查所有参数值
        /// </summary>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static ParamErrorData CheckAllParamValue(ParamErrorData paramData)
        {
            // A null record gives null, matching the DBParam overload.
            if (paramData == null)
                return null;


            // This runs the same sequence as the DBParam overload, but it hands the caller's
            // record to CheckCollection instead of building a new one from a DBParam.
            var checkCollection = new CheckCollection(paramData);
            checkCollection.CheckDefaultValue(); //检查默认值
            checkCollection.CheckEnDefaultErrorValue(); //检查英文默认值
            checkCollection.CheckParamName(); //检查英文参数相等
            checkCollection.CheckEnUnitError(); //检查单位错误
            checkCollection.CheckRangeMatched(); //检查范围是否匹配
            checkCollection.CheckUnionParam();  //检查联合参数
            checkCollection.CheckAnalysis();  //检查解析结果
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Moplex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Complex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Array || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Dependence)
                return checkCollection.ParamErrorData;
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (var rangeErrorData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeErrorData.RangeDetail == null)
                        continue;
                    checkCollection.CheckRamAndUiValue(rangeErrorData);
                    checkCollection.CheckRamAndUiLogic(rangeErrorData);
                    checkCollection.CheckRangeValueOverFlow(rangeErrorData);
                    checkCollection.CheckStepValueType(rangeErrorData);
                    checkCollection.CheckStepValueValid(rangeErrorData);
                    checkCollection.CheckRangeValueValid(rangeErrorData);
                    checkCollection.CheckEnPreFixError(rangeErrorData);
                    checkCollection.CheckEnKeyValueError(rangeErrorData);

                }
                checkCollection.CheckDefaultValueOutOfRange(); //检查默认值是否在范围内

                checkCollection.CheckRangeValueHaveDuplicates(); //检查值重复
            }
            return checkCollection.ParamErrorData;
        }


        /// <summary>
        /// 获得所有错误信息结果
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static string GetParamCheckResult(DBParam dbParam)
        {
            // An empty result means either that nothing was found or that the checks returned
            // null; each reported problem adds one line ending in a newline.
            var paramResult = String.Empty;
            // A null parameter returns a fixed message rather than an empty string, so a caller
            // cannot mistake it for "no errors".
            if (dbParam == null)
                return "操作有误!请重试";
            var paramErrorData = CheckAllParamValue(dbParam);
            if (paramErrorData == null)
                return paramResult;
            // Parameter-level errors produce a single line with the Id, AliasEn and the combined
            // error description.
            if (paramErrorData.ParamErrorType.Count > 0)
                paramResult += string.Format("参数[{0}]{1} 内容错误详情:{2}\n", paramErrorData.DbParam.Id,
                                             paramErrorData.DbParam.AliasEn, paramErrorData.ErrorDescription);
            // Every entry of ErrorParamRangeDatas is listed without looking at its error items,
            // whereas ParamRangeDatas below only contributes entries that have at least one
            // RangeErrorTypeItem.
            foreach (var rangeErrorData in paramErrorData.ErrorParamRangeDatas)
            {
                var errorData = rangeErrorData;
                paramResult += string.Format("参数[{0}]{1}:{2}范围{3}{4}\n", errorData.DbParam.Id, errorData.DbParam.AliasEn,
                                             errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                             errorData.ErrorDescription);
            }
            if (paramErrorData.ParamRangeDatas != null)
            foreach (var rangeErrorData in paramErrorData.ParamRangeDatas)
            {
                var errorData = rangeErrorData;
                if (errorData.RangeErrorTypeItems.Count > 0)
                    paramResult += string.Format("参数[{0}]{1}:{2}范围{3}{4}\n", errorData.DbParam.Id, errorData.DbParam.AliasEn,
                                                 errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                                 errorData.ErrorDescription);
            }
            // Only Moplex parameters go on to their ChildMembers; for every other type the text
            // built so far is the result.
            if (dbParam.DataUnitType != ParamDataType.Moplex)
                return paramResult;
            foreach (var child in dbParam.ChildMembers)
            {
                // Each child runs through the full CheckAllParamValue sequence, and its lines use
                // the 子成员 prefix instead of 参数 so that child errors can be told apart from the
                // parent's.
                var childData = CheckAllParamValue(child);
                // A null child gives a null result and is skipped.
                if (childData == null)
                    continue;
                if (childData.ParamErrorType.Count > 0)
                    paramResult += string.Format("子成员[{0}]{1} 内容错误详情:{2}\n", childData.DbParam.Id,
                                                 childData.DbParam.AliasEn, childData.ErrorDescription);
                foreach (var rangeErrorData in childData.ErrorParamRangeDatas)
                {
                    var errorData = rangeErrorData;
                    paramResult += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", errorData.DbParam.Id,
                                                 errorData.DbParam.AliasEn,
                                                 errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                                 errorData.ErrorDescription);
                }
                foreach (var rangeErrorData in childData.ParamRangeDatas)
                {
                    var errorData = rangeErrorData;
                    if (errorData.RangeErrorTypeItems.Count > 0)
                        paramResult += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", errorData.DbParam.Id,
                                                     errorData.DbParam.AliasEn,
                                                     errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                                     errorData.ErrorDescription);
                }


            }
            return paramResult;
        }


        /// <summary>
        /// 检查范围
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static string CheckRangeValue(DBParam dbParam)
        {
            var paramResult = String.Empty;
            if (dbParam == null)
                return "操作有误!请重试";
            // Unlike CheckAllParamValue, only the range-match and analysis checks run at the
            // parameter level; the default, name, unit and union checks are not run here.
            var checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            checkCollection.CheckRangeMatched();  //检查范围是否匹配

            checkCollection.CheckAnalysis();  //检查解析结果
            // The parameter-level line and the error-range lines are built before the type test
            // below, so composite types still report them.
            if (checkCollection.ParamErrorData.ParamErrorType.Count > 0)
                paramResult += string.Format("参数[{0}]{1} 内容错误详情:{2}\n", checkCollection.ParamErrorData.DbParam.Id,
                                             checkCollection.ParamErrorData.DbParam.AliasEn,
                                             checkCollection.ParamErrorData.ErrorDescription);
            foreach (var rangeErrorData in checkCollection.ParamErrorData.ErrorParamRangeDatas)
            {
                var errorData = rangeErrorData;
                // These lines use the 子成员 prefix, while GetParamCheckResult uses 参数 for the same
                // list.
                paramResult += string.Format("子成员[{0}]{1}:{2}范围{3}{4}\n", errorData.DbParam.Id, errorData.DbParam.AliasEn,
                                             errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                             errorData.ErrorDescription);
            }
            // Composite types return here with only the lines built so far.
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Moplex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Complex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Array || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Dependence)
                return paramResult;
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (var rangeErrorData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeErrorData.RangeDetail == null)
                        continue;
                    checkCollection.CheckRamAndUiValue(rangeErrorData);  //检查Ram和ui值
                    checkCollection.CheckRamAndUiLogic(rangeErrorData);  //检车ram和ui逻辑值
                    checkCollection.CheckRangeValueOverFlow(rangeErrorData);  //检查溢出值
                    checkCollection.CheckStepValueType(rangeErrorData);   //检查步长类型
                    checkCollection.CheckStepValueValid(rangeErrorData);  //检查步长
                    checkCollection.CheckRangeValueValid(rangeErrorData); //检查范围匹配
                    checkCollection.CheckEnPreFixError(rangeErrorData);   //检查英文前缀
                    checkCollection.CheckEnKeyValueError(rangeErrorData); //检查英文键值

                }
                checkCollection.CheckDefaultValueOutOfRange(); //检查默认值是否在范围内

                checkCollection.CheckRangeValueHaveDuplicates(); //检查值重复
            }
            // Per-range lines here carry only the language description, the range text and the
            // error text, without the Id or AliasEn.
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            foreach (var rangeErrorData in checkCollection.ParamErrorData.ParamRangeDatas)
            {
                var errorData = rangeErrorData;
                if (errorData.RangeErrorTypeItems.Count > 0)
                    paramResult += string.Format("{0}范围{1}{2}\n",  errorData.LanguageDescription, errorData.DbRangeValue.RangeValue,
                                                 errorData.ErrorDescription);
            }
            return paramResult;

        }


        /// <summary>
        /// 检查是否在范围内
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rangeValue"></param>
        /// <returns></returns>
        public static string IsInRange(string value, string rangeValue)
        {
            var message = string.Empty;
            // A fresh ParamRangeDetail is filled by parsing rangeValue, and isParsed records
            // whether that parse succeeded.
            var rangeDetail = new ParamRangeDetail();
            var isNumeric = RegexHelper.IsNumeric(value);
            var isParsed = rangeDetail.Range2ParamRangeDetail(rangeValue);
            if (!isNumeric)
                message += string.Format("值{0}必须是数字！\n", value);
            // This is an assignment, not an append: when the range cannot be parsed, this message
            // replaces the non-numeric one. So a non-numeric value paired with an unparseable
            // range reports only the range problem.
            if (!isParsed)
                message = string.Format("范围值{0}无法解析，请确认范围值符合解析规则！", rangeValue);
            if (!isParsed || !isNumeric)
                return message;
            // Both inputs are valid at this point; the returned text is whatever CheckOutOfRange
            // writes to message, on a CheckCollection created without a parameter.
            var col = new CheckCollection();
            col.CheckOutOfRange(value, rangeDetail, out message);
            return message;
        }

        /// <summary>
        /// Returns true for a null-free parameter of a composite type without looking at the value,
        /// and false when dbParam is null, the value lies in none of the parsed ranges, or errors
        /// were recorded.
        /// </summary>
        public static bool IsInRange(string value, DBParam dbParam)
        {
            if (dbParam == null)
                return false;
            // Only CheckAnalysis runs here, not the full sequence used by CheckAllParamValue.
            var checkCollection = new CheckCollection(new ParamErrorData(dbParam));
            checkCollection.CheckAnalysis();  //检查解析结果
            var msg = string.Empty;
            // checkedRange records whether any parsed range was tried, and it decides which of the
            // two fallbacks after the loop applies.
            bool checkedRange = false;
            if (checkCollection.ParamErrorData == null || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Moplex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Complex || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Array || checkCollection.ParamErrorData.DbParam.DataUnitType == ParamDataType.Dependence)
                return true;
            if (checkCollection.ParamErrorData.ParamRangeDatas != null)
            {
                foreach (var rangeErrorData in checkCollection.ParamErrorData.ParamRangeDatas)
                {
                    if (rangeErrorData.RangeDetail == null)
                        continue;
                    checkedRange = true;
                    // A false result from CheckOutOfRange counts as a match, so the first range
                    // that accepts the value ends the search with true; msg is not read
                    // afterwards.
                    if (!checkCollection.CheckOutOfRange(value, rangeErrorData.RangeDetail, out msg))
                        return true;
                }
            }
            // At least one parsed range was tried and none accepted the value.
            if (checkedRange) return false;
            var errorResult = checkCollection.ParamErrorData;
            // A null record counts as in range.
            if (errorResult == null)
                return true;
            // With no parsed range, the result depends only on whether parameter-level errors were
            // recorded.
            return errorResult.ParamErrorType.Count <= 0;
        }
       
    }
}
