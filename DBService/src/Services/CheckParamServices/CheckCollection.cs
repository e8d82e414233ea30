/*
 * Checks one parameter definition and its range entries, and records each finding as an error code
 * paired with a UserRepair code. Parameter-level checks read DbParam from the shared
 * ParamErrorData and append to its lists; per-range checks take one RangeErrorData and append to
 * that entry's own lists. CheckAnalysis must run first: it parses every raw range row and puts
 * parsed entries in ParamRangeDatas and failed ones in ErrorParamRangeDatas. The out-of-range and
 * duplicate checks read only ParamRangeDatas. Numeric limits come from IsOverFlow, which maps the
 * data unit type codes to the bounds of .NET numeric types. The step and span checks scale decimal
 * strings by a power of ten so that they can use exact integer remainders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.Common;
using DBService.DBData;

namespace DBService.Services.CheckParamServices
{
    /// <summary>
    /// Runs the parameter checks on one ParamErrorData and records the results in its lists. Every
    /// error entry is added together with one UserRepair entry, so ParamErrorType and
    /// ParamRepairType stay the same length.
    /// </summary>
    public class CheckCollection
    {
        /// <summary>
        /// Every parameter-level check reads the parameter from this object and appends its
        /// findings here. The per-range checks (CheckStepValueType, CheckRamAndUiValue and the
        /// others that take a RangeErrorData) never read this property; they reach the parameter
        /// through rangeData.DbParam instead.
        /// </summary>
        internal ParamErrorData ParamErrorData { get; set; }

        /// <summary>
        /// Leaves ParamErrorData null. Most checks then return early, but CheckDefaultValue and
        /// CheckRangeValueHaveDuplicates dereference it directly.
        /// </summary>
        internal CheckCollection()
        {
        }

        /// <summary>
        /// Nothing here tests the argument, so passing null leaves the instance in the same state
        /// as the parameterless constructor.
        /// </summary>
        internal CheckCollection(ParamErrorData paramErrorData)
        {
            ParamErrorData = paramErrorData;
        }

        #region 参数检测

        /// <summary>
        /// 检测中英文默认值
        /// </summary>
        internal void CheckDefaultValue()
        {
            //枚举型、范围点值型和联合类型参数不检测默认值
            if (ParamErrorData.DbParam.DataUnitType == 8 || ParamErrorData.DbParam.DataUnitType == 9 ||
                ParamErrorData.DbParam.DataUnitType == 10)
                return;

            if (RegexHelper.IsNumeric(ParamErrorData.DbParam.DefaultValueCn) == false)
            {
                // Text that the hex test accepts gets the more specific hex error. Any other
                // non-numeric text, including an empty string, gets the generic non-numeric error.
                if (RegexHelper.IsHex(ParamErrorData.DbParam.DefaultValueCn))
                {
                    ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_Hex_CN);
                    ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                }
                else
                {
                    ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_UnNumeric_CN);
                    ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                }
            }
            else if (IsOverFlow(ParamErrorData.DbParam.DefaultValueCn, ParamErrorData.DbParam.DataUnitType,
                                ParamErrorData.DbParam.Len))
            {
                // IsOverFlow uses the parameter's DataUnitType and Len, but only type 0 takes Len
                // into account. For example, a type 5 default of "300" lands here because it is
                // above 255.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_OverFlow_CN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            // The English default runs the same three-way test independently. One parameter can
            // therefore collect one Chinese value error, one English value error and the mismatch
            // error below.
            if (RegexHelper.IsNumeric(ParamErrorData.DbParam.DefaultValueEn) == false)
            {
                if (RegexHelper.IsHex(ParamErrorData.DbParam.DefaultValueEn))
                {
                    ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_Hex_EN);
                    ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                }
                else
                {
                    ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_UnNumeric_EN);
                    ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                }
            }
            else if (IsOverFlow(ParamErrorData.DbParam.DefaultValueEn, ParamErrorData.DbParam.DataUnitType,
                                ParamErrorData.DbParam.Len))
            {
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_OverFlow_EN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            //中英文默认值不一致
            if (ParamErrorData.DbParam.DefaultValueCn != ParamErrorData.DbParam.DefaultValueEn)
            {
                // Compared as raw strings, so "1" and "1.0" count as a mismatch.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_CN_EN_Not_Matched);
                // The mismatch is recorded even when both defaults already failed the numeric
                // tests above, so a single bad pair can produce three errors.
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }
        }

        //英文默认值特殊字符
        internal void CheckEnDefaultErrorValue()
        {
            // Unlike CheckDefaultValue, this check and the checks after it return quietly when the
            // data or the parameter is null.
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            // Only enum (8) and range-point (9) parameters have their English default checked for
            // characters.
            if (ParamErrorData.DbParam.DataUnitType != 8 && ParamErrorData.DbParam.DataUnitType != 9) return;
            // A true result from convertEnSpecial means the text is accepted and nothing is
            // recorded. Any other result adds the alias error.
            if (RegexHelper.convertEnSpecial(ParamErrorData.DbParam.DefaultValueEn)) return;
            ParamErrorData.ParamErrorType.Add(ParamErrorTypes.EN_DefaultValueAlias_Error);
            ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
        }

        //英文参数名称
        internal void CheckParamName()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            // The English alias is tested for every data unit type. It uses convertEn rather than
            // the convertEnSpecial test that is applied to defaults, units, keys and prefixes.
            if (RegexHelper.convertEn(ParamErrorData.DbParam.AliasEn)) return;
            ParamErrorData.ParamErrorType.Add(ParamErrorTypes.EN_ParamAlias_Error);
            ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
        }

        //英文单位
        internal void CheckEnUnitError()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            string paramUnit = ParamErrorData.DbParam.ParamUnit;
            // An empty unit, or no loaded unit list, skips the check.
            if (string.IsNullOrWhiteSpace(paramUnit) || CheckParamHelper.UnitCollection == null) return;
            // The unit must pass the character test and also appear exactly in UnitCollection.
            if (RegexHelper.convertEnSpecial(paramUnit) && CheckParamHelper.UnitCollection.Contains(paramUnit)) return;
            // This line is reached only for a non-empty unit that either fails the character test
            // or is absent from CheckParamHelper.UnitCollection.
            ParamErrorData.ParamErrorType.Add(ParamErrorTypes.EN_UnitAlias_Error);
            ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
        }

        /// <summary>
        /// 检测中英文范围值是否匹配
        /// </summary>
        internal void CheckRangeMatched()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            // Union parameters (type 10) get none of the range-count or range-type errors below;
            // CheckUnionParam handles them instead.
            if (ParamErrorData.DbParam.DataUnitType == 10) return;

            // RangeCns is read without a null test here, and a null RangeIxsanix counts as empty.
            if (ParamErrorData.DbParam.RangeCns.Count != (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0))
            {
                // For example, three Chinese rows and two English rows raise this error. Three
                // Chinese rows with a null English list also raise it, because the null list
                // counts as zero.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Count_Not_Matched);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            // A range-point (9) or enum (8) parameter with ranges in both languages is reported.
            if (ParamErrorData.DbParam.RangeCns.Count > 0 && (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0) > 0 &&
                ParamErrorData.DbParam.DataUnitType == 9)
            {
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_PointRange_Type_Error);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            if (ParamErrorData.DbParam.RangeCns.Count > 0 && (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0) > 0 &&
                ParamErrorData.DbParam.DataUnitType == 8)
            {
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Enum_Type_Error);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }
        }

        /// <summary>
        /// 检测联合类型参数是否有子成员
        /// </summary>
        internal void CheckUnionParam()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            // Every other type returns here, so a missing child list matters only for type 10.
            if (ParamErrorData.DbParam.DataUnitType != 10) return;
            // ChildMembers must be non-null for union parameters.
            if (ParamErrorData.DbParam.ChildMembers.Count < 1)
            {
                // An empty child list is recorded once. The number of children is not compared
                // with anything else.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Union_Param_No_Child);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }
        }

        /// <summary>
        /// 解析范围值，解析失败的放入错误范围数据
        /// </summary>
        /// <param name="dbDefaultRangeValue"></param>
        internal void DbDefaultRangeValueToRangeErrorData(DbDefaultRangeValue dbDefaultRangeValue)
        {
            // The detail object is filled in by Range2ParamRangeDetail. It is attached to the
            // entry only when parsing succeeds.
            var rangeDetail = new ParamRangeDetail();
            // ParamErrorData is dereferenced here without a null test; CheckAnalysis performs that
            // test before it calls this method. Setting LanguageType in the initializer also runs
            // that setter's description lookup in EnumDatas.LanguageTypes.
            var rangeData = new RangeErrorData(dbDefaultRangeValue)
                                {
                                    DbParam = ParamErrorData.DbParam,
                                    LanguageType = dbDefaultRangeValue.LanguageType,
                                    ParamPath = ParamErrorData.ParamPath
                                };
            // Only parsed entries get a RangeDetail and go into ParamRangeDatas. Failed entries go
            // into ErrorParamRangeDatas with just the analysis error. Later checks read
            // RangeDetail, so they rely on this split.
            if (!rangeDetail.Range2ParamRangeDetail(dbDefaultRangeValue.RangeValue, dbDefaultRangeValue.LanguageType))
            {
                // A failed row receives exactly one error and one repair code before it is stored,
                // which keeps its two lists the same length.
                rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_Analysis_Error);
                rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                ParamErrorData.ErrorParamRangeDatas.Add(rangeData);
                return;
            }
            // Only entries that reach this point carry a non-null RangeDetail.
            rangeData.RangeDetail = rangeDetail;
            ParamErrorData.ParamRangeDatas.Add(rangeData);
        }

        /// <summary>
        /// Rows are appended and the lists are never cleared here, so calling this a second time on
        /// the same data adds every row again.
        /// </summary>
        internal void CheckAnalysis()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null) return;
            // A null Chinese list returns before any row is parsed, so the English rows are
            // skipped as well.
            if (ParamErrorData.DbParam.RangeCns == null) return;
            // Must run before CheckDefaultValueOutOfRange and the duplicate checks, which read
            // ParamRangeDatas. Chinese entries are added before English ones.
            foreach (DbDefaultRangeValue rangeCn in ParamErrorData.DbParam.RangeCns)
            {
                DbDefaultRangeValueToRangeErrorData(rangeCn);
            }
            // A null Chinese list ends the method before the English list is read.
            if (ParamErrorData.DbParam.RangeIxsanix == null) return;
            foreach (DbDefaultRangeValue rangeEn in ParamErrorData.DbParam.RangeIxsanix)
            {
                DbDefaultRangeValueToRangeErrorData(rangeEn);
            }
        }

        /// <summary>
        /// 检测默认值是否超出范围
        /// </summary>
        internal void CheckDefaultValueOutOfRange()
        {
            // The null guard also covers ParamRangeDatas, which CheckRangeValueHaveDuplicates
            // reads without one.
            if (ParamErrorData == null || ParamErrorData.DbParam == null || ParamErrorData.ParamRangeDatas == null) return;

            // An empty default, or no parsed ranges, raises no out-of-range error. Language 0 is
            // Chinese and 1 is English, the same values the range entries carry.
            if (!string.IsNullOrWhiteSpace(ParamErrorData.DbParam.DefaultValueCn) &&
                ParamErrorData.ParamRangeDatas.Count > 0 &&
                CheckOutOfRange(ParamErrorData.DbParam.DefaultValueCn, ParamErrorData, 0))
            {
                // For example, a Chinese default "20" with Chinese range 0..10 and no Chinese key
                // 20 is reported. English entries are ignored for this test because the filter
                // uses language 0.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_Out_Of_Range_CN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            if (!string.IsNullOrWhiteSpace(ParamErrorData.DbParam.DefaultValueEn) &&
                ParamErrorData.ParamRangeDatas.Count > 0 &&
                CheckOutOfRange(ParamErrorData.DbParam.DefaultValueEn, ParamErrorData, 1))
            {
                // The English default is judged only against entries with language 1, so a value
                // that is valid for the Chinese ranges can still fail here.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Default_Value_Out_Of_Range_EN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }
        }

        /// <summary>
        /// 判定值是否不在指定语言的键值对和范围内，不在返回true
        /// </summary>
        private bool CheckOutOfRange(string value, ParamErrorData paramErrorData, int languageType)
        {
            // Starts as out of range and becomes false only when a point key or a range is found
            // that contains the value.
            bool isOutOfRange = true;
            // A non-numeric value is always out of range, so an empty or text default fails.
            if (!RegexHelper.IsNumeric(value))
                return isOutOfRange;

            // A decimal value such as "2.5" skips the point keys entirely and goes straight to the
            // ranges.
            if (RegexHelper.IsInt(value))
            {
                // Point keys are tried only for integer values. Keys are matched as trimmed
                // strings, so "01" does not match "1".
                var pointDatas = paramErrorData.ParamRangeDatas.Where(x =>
                                                                      x.RangeDetail.Type ==
                                                                      ParamRangeDetail.RangeType.Point &&
                                                                      x.RangeDetail.LanguageType == languageType);
                foreach (RangeErrorData pointData in pointDatas)
                {
                    // Both the key and the value must pass the integer test, and they must then be
                    // equal as trimmed strings.
                    if (pointData.RangeDetail != null &&
                        RegexHelper.IsInt(pointData.RangeDetail.StoragePointValue) &&
                        pointData.RangeDetail.StoragePointValue.Trim().Equals(value.Trim()))
                    {
                        isOutOfRange = false;
                        break;
                    }
                }
                // A matching key ends the search, so the ranges are consulted only when no key
                // matches.
                if (!isOutOfRange)
                    return isOutOfRange;
            }

            // The Where filters read x.RangeDetail before the null test in the loop, so every
            // entry in ParamRangeDatas must carry a RangeDetail.
            var rangeDatas = paramErrorData.ParamRangeDatas.Where(x =>
                                                                  x.RangeDetail.Type ==
                                                                  ParamRangeDetail.RangeType.Range &&
                                                                  x.RangeDetail.LanguageType == languageType);
            foreach (RangeErrorData rangeData in rangeDatas)
            {
                if (rangeData.RangeDetail != null &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue))
                {
                    // Bounds are ordered here, so a range stored as max..min still contains its
                    // values. Both ends are inclusive.
                    double minValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue) <=
                                      Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue)
                                          ? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue)
                                          : Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
                    double maxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue) <=
                                      Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue)
                                          ? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue)
                                          : Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
                    // For example, a range stored as 10..0 is treated as 0..10, and the values 0,
                    // 5 and 10 are all inside it.
                    if (minValue <= Convert.ToDouble(value) && Convert.ToDouble(value) <= maxValue)
                    {
                        isOutOfRange = false;
                        break;
                    }
                }
            }
            // Returns true when no range of the requested language contains the value, and also
            // when there are no entries of that language.
            return isOutOfRange;
        }

        #endregion

        #region 范围值重复性和范围值逻辑性检测

        /// <summary>
        /// ParamRangeDatas is read without a null test. Each filter keeps only entries with a
        /// non-null RangeDetail, and it reads x.DbRangeValue.DifVersion, which the RangeErrorData
        /// constructor sets from its argument. Entries whose DifVersion is not 0, 1 or 2 are never
        /// checked for duplicates.
        /// </summary>
        internal void CheckRangeValueHaveDuplicates()
        {
            //1 单语言CN-key-CN确认范围值重复性
            if (ParamErrorData.ParamRangeDatas.Count < 1)
                return;
            // Each DifVersion group (0, 1, 2) is checked on its own, so equal keys in different
            // groups are not reported. A group with duplicates adds its error types again, and the
            // same type can appear up to three times.
            var pointCnDatas = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                         x.RangeDetail != null &&
                                                                         x.RangeDetail.Type ==
                                                                             ParamRangeDetail.RangeType.Point &&
                                                                         x.DbRangeValue.DifVersion == 0);
            var pointEnDatas = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                         x.RangeDetail != null &&
                                                                         x.RangeDetail.Type ==
                                                                             ParamRangeDetail.RangeType.Point &&
                                                                         x.DbRangeValue.DifVersion == 0);
            // The range filters supply the overlap test in CheckCollectHaveDuplicates, while the
            // point filters supply the key grouping.
            var rangeCnDatas = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                         x.RangeDetail != null &&
                                                                         x.RangeDetail.Type ==
                                                                             ParamRangeDetail.RangeType.Range &&
                                                                         x.DbRangeValue.DifVersion == 0);
            var rangeEnDatas = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                         x.RangeDetail != null &&
                                                                         x.RangeDetail.Type ==
                                                                             ParamRangeDetail.RangeType.Range &&
                                                                         x.DbRangeValue.DifVersion == 0);

            // The last argument does not change any check in the overload below.
            CheckRangeValueHaveDuplicates(pointCnDatas, pointEnDatas, rangeCnDatas, rangeEnDatas, 0);

            //2 单语言EN－key-EN
            var pointCnDatas1 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Point &&
                                                                          x.DbRangeValue.DifVersion == 1);
            // Group 1 uses the same four filters as group 0, so a key that appears once in group 0
            // and once in group 1 is not a duplicate.
            var pointEnDatas1 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Point &&
                                                                          x.DbRangeValue.DifVersion == 1);
            var rangeCnDatas1 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Range &&
                                                                          x.DbRangeValue.DifVersion == 1);
            var rangeEnDatas1 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Range &&
                                                                          x.DbRangeValue.DifVersion == 1);

            // The group-1 results are appended after the group-0 results in both the error lists
            // and DuplicatesDes.
            CheckRangeValueHaveDuplicates(pointCnDatas1, pointEnDatas1, rangeCnDatas1, rangeEnDatas1, 1);

            //3  中-ui-英     
            var pointCnDatas2 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Point &&
                                                                          x.DbRangeValue.DifVersion == 2);
            var pointEnDatas2 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Point &&
                                                                          x.DbRangeValue.DifVersion == 2);
            var rangeCnDatas2 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 0 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Range &&
                                                                          x.DbRangeValue.DifVersion == 2);
            var rangeEnDatas2 = ParamErrorData.ParamRangeDatas.Where(x => x.LanguageType == 1 &&
                                                                          x.RangeDetail != null &&
                                                                          x.RangeDetail.Type ==
                                                                              ParamRangeDetail.RangeType.Range &&
                                                                          x.DbRangeValue.DifVersion == 2);

            // Group 2 is the last group. Its messages end DuplicatesDes, with no separator between
            // the groups.
            CheckRangeValueHaveDuplicates(pointCnDatas2, pointEnDatas2, rangeCnDatas2, rangeEnDatas2, 2);
        }

        /// <summary>
        /// Runs six independent tests: the Chinese RAM keys, the Chinese UI values, the English RAM
        /// keys, the English UI values, and the Chinese and English range overlaps. Each test that
        /// fires adds one error and one repair pair, so a single call can add up to six pairs.
        /// </summary>
        internal void CheckRangeValueHaveDuplicates(IEnumerable<RangeErrorData> pointCnDatas,
                                                    IEnumerable<RangeErrorData> pointEnDatas,
                                                    IEnumerable<RangeErrorData> rangeCnDatas,
                                                    IEnumerable<RangeErrorData> rangeEnDatas, int dataType = 0)
        {
            // Where never returns null, so these guards matter only to callers that pass null
            // sequences directly.
            if (pointCnDatas == null) return;
            if (pointEnDatas == null) return;
            if (rangeCnDatas == null) return;
            if (rangeEnDatas == null) return;

            // Keys are grouped as strings, so "1" and "1.0" are distinct keys. The query is lazy
            // and is evaluated again by each GroupBy below.
            if (pointCnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Any(i => i.Count() > 1))
            {
                // The error type is added once for the group, however many keys are duplicated.
                // The message below lists all of them.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Key_Value_Duplicates_CN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                // The second grouping collects every key that has two or more entries, in the
                // order in which each key first appears.
                List<string> duplicateValues =
                    pointCnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Where(i => i.Count() > 1).Select(
                        o => o.Key).ToList();

                string duplicatesText = string.Empty;
                foreach (string s in duplicateValues)
                {
                    // Builds "和[1]和[3]" for keys 1 and 3. The Substring(1) below drops the leading
                    // "和" to give "[1]和[3]".
                    duplicatesText = duplicatesText + "和[" + s + "]";
                }
                // A non-empty text always begins with "和", so the test only guards the Substring
                // against an empty string.
                if (duplicatesText.Length > 1)
                {
                    duplicatesText = duplicatesText.Substring(1);
                }
                // DuplicatesDes is appended to, never reset, so messages from all three DifVersion
                // groups accumulate.
                ParamErrorData.DuplicatesDes += string.Format("中文键值对的RAM值为{0}的有重复设置!", duplicatesText);
            }

            // UI values must be unique as well as RAM values, so two keys cannot share one
            // displayed text.
            if (pointCnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Any(i => i.Count() > 1))
            {
                // Two keys with different RAM values but the same UI text reach this line even
                // when the RAM test above passed.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Key_Value_Duplicates_ui_CN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                List<string> duplicateValues =
                    pointCnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Where(i => i.Count() > 1).Select(o => o.Key).
                        ToList();

                string duplicatesText = string.Empty;
                foreach (string s in duplicateValues)
                {
                    duplicatesText = duplicatesText + "和[" + s + "]";
                }
                if (duplicatesText.Length > 1)
                {
                    duplicatesText = duplicatesText.Substring(1);
                }
                // For example, two Chinese keys that both show UI text "A" append
                // "中文键值对的UI值为[A]的有重复设置!".
                ParamErrorData.DuplicatesDes += string.Format("中文键值对的UI值为{0}的有重复设置!", duplicatesText);
            }

            //2
            if (pointEnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Any(i => i.Count() > 1))
            {
                // The English key tests mirror the Chinese ones, but they use the English filtered
                // entries and their own error codes.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Key_Value_Duplicates_EN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                List<string> duplicateValues =
                    pointEnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Where(i => i.Count() > 1).Select(
                        o => o.Key).ToList();

                string duplicatesText = string.Empty;
                foreach (string s in duplicateValues)
                {
                    duplicatesText = duplicatesText + "和[" + s + "]";
                }
                if (duplicatesText.Length > 1)
                {
                    duplicatesText = duplicatesText.Substring(1);
                }
                // The English RAM message is appended after any Chinese messages from the same
                // call.
                ParamErrorData.DuplicatesDes += string.Format("英文键值对的RAM值为{0}的有重复设置!", duplicatesText);
            }

            if (pointEnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Any(i => i.Count() > 1))
            {
                // The English UI duplicate error has its own code, separate from the Chinese UI
                // code above.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Key_Value_Duplicates_ui_EN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
                List<string> duplicateValues =
                    pointEnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Where(i => i.Count() > 1).Select(o => o.Key).
                        ToList();

                string duplicatesText = string.Empty;
                foreach (string s in duplicateValues)
                {
                    duplicatesText = duplicatesText + "和[" + s + "]";
                }
                if (duplicatesText.Length > 1)
                {
                    duplicatesText = duplicatesText.Substring(1);
                }
                // A call can append up to four messages here. Range overlaps add error codes but
                // no text to DuplicatesDes.
                ParamErrorData.DuplicatesDes += string.Format("英文键值对的UI值为{0}的有重复设置!", duplicatesText);
            }

            //3
            if (CheckCollectHaveDuplicates(new ObservableCollection<RangeErrorData>(rangeCnDatas)))
            {
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Value_Duplicates_CN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }

            //4
            if (CheckCollectHaveDuplicates(new ObservableCollection<RangeErrorData>(rangeEnDatas)))
            {
                // The English ranges are tested only against each other, never against the Chinese
                // ranges.
                ParamErrorData.ParamErrorType.Add(ParamErrorTypes.Range_Value_Duplicates_EN);
                ParamErrorData.ParamRepairType.Add(ParamRepairTypes.UserRepair);
            }
        }


        /// <summary>
        /// 范围值重复性检测
        /// </summary>
        /// <param name="rangeErrorDatas"></param>
        /// <returns></returns>
        private bool CheckCollectHaveDuplicates(ObservableCollection<RangeErrorData> rangeErrorDatas)
        {
            // Fewer than two ranges cannot overlap. Entries with any non-numeric RAM or UI bound
            // are left out of the comparison.
            if (rangeErrorDatas.Count <= 1)
                return false;
            //定义存储数据
            var storageRanges = new List<Tuple<double, double>>();
            // The UI pairs are added together with the RAM pairs, so index i in both lists refers
            // to the same entry.
            var uiRanges = new List<Tuple<double, double>>();

            //遍历检测范围重复性
            foreach (RangeErrorData rangeData in rangeErrorDatas)
            {
                // RangeDetail is read without a null test here. The entries passed in come from
                // filters that already exclude a null detail.
                if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) && RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) && RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) && RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
                {
                    //范围最大值
                    var storageTempMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue) >
                                         Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue)
                                             ? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue)
                                             : Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);

                    //范围最小值
                    var storageTempMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue) >
                                         Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue)
                                             ? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue)
                                             : Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);

                    //UI范围最大值
                    var uiTempMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue) >
                                         Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue)
                                             ? Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue)
                                             : Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);

                    //UI范围最小值
                    var uiTempMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue) >
                                         Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue)
                                             ? Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue)
                                             : Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
                    // Each pair is stored as (low, high) after ordering, so a range stored as
                    // 20..5 becomes (5, 20).
                    storageRanges.Add(Tuple.Create(storageTempMinValue, storageTempMaxValue));
                    uiRanges.Add(Tuple.Create(uiTempMinValue, uiTempMaxValue));
                }
            }
            // Two ranges overlap when each one's lower bound is at or below the other's upper
            // bound. For example, [0,10] and [5,20] are flagged, and [0,10] and [11,20] pass.
            // [0,10] and [10,20] share an endpoint, which also counts as a duplicate. The
            // RAM test and the UI test are ORed, so either side alone raises the error.
            if (HasOverlap(storageRanges) || HasOverlap(uiRanges))
                return true;
            return false;
        }

        /// <summary>
        /// Compares every pair of ranges and returns true at the first overlapping pair. A list
        /// with fewer than two ranges returns false.
        /// </summary>
        private static bool HasOverlap(List<Tuple<double, double>> ranges)
        {
            for (int i = 0; i < ranges.Count; i++)
            {
                // Starting j at i + 1 compares each unordered pair once and never compares a range
                // with itself.
                for (int j = i + 1; j < ranges.Count; j++)
                {
                    if (ranges[i].Item1 <= ranges[j].Item2 && ranges[j].Item1 <= ranges[i].Item2)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测范围值和键值对的步进逻辑性
        /// </summary>
        /// <param name="rangeData"></param>
        internal void CheckStepValueType(RangeErrorData rangeData)
        {
            // Only an exact zero step is flagged here. A negative step is judged against the
            // bounds in CheckStepValueValid.
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                // A non-numeric step takes one of two errors: hex when the hex test accepts it,
                // otherwise non-numeric. The zero test runs only on a numeric step.
                if (RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue) == false)
                {
                    if (RegexHelper.IsHex(rangeData.RangeDetail.RamRangeStepValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StepValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StepValue_UnNumeric);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                }
                else
                {
                    //最小步进值等于0
                    if (Convert.ToDouble(rangeData.RangeDetail.RamRangeStepValue) == 0)
                    {
                        rangeData.RangeErrorTypeItems.Add(
                            ParamErrorTypes.Range_Less_Than_Equal_Zero_StepValue);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                }
            }
        }

        /// <summary>
        /// Runs two tests on a range: whether the span is a whole number of steps, and whether the
        /// step's sign matches the bound order. All five values must be numeric, or neither test
        /// runs. RangeDetail is read without a null test, so only parsed entries can be passed.
        /// </summary>
        internal void CheckStepValueValid(RangeErrorData rangeData)
        {
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                if (
                    RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
                {
                    double prSMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
                    double prSMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
                    double prStep = Convert.ToDouble(rangeData.RangeDetail.RamRangeStepValue);

                    try
                    {
                        // These are the positions of the '.' in each bound string, or -1 when a
                        // bound has none. They are used only to count decimal digits.
                        var storageMinIndexValue = rangeData.RangeDetail.StorageRangeMinValue.IndexOf(".", StringComparison.Ordinal);
                        var storageMaxIndexValue = rangeData.RangeDetail.StorageRangeMaxValue.IndexOf(".", StringComparison.Ordinal);

                        // Stays 0 when neither bound has a '.' after its first character; the step
                        // may still raise it below.
                        var decimalPlaces = 0;
                        // A '.' at index 0 (e.g. ".5") is not > 0, so it does not raise the
                        // precision.
                        if (storageMaxIndexValue > 0 || storageMinIndexValue > 0)
                        {
                            // Counts the characters after the '.' on whichever bound has more of
                            // them. For min "0.5" and max "10.25": 3-1=2 against 5-2=3, so
                            // decimalPlaces=5-2-1=2 and pow=100. A bound without a '.' counts 0, so the
                            // other bound decides. The step's decimals raise decimalPlaces below
                            // when it has more.
                            decimalPlaces = (storageMinIndexValue < 0 ? 0 : rangeData.RangeDetail.StorageRangeMinValue.Length - storageMinIndexValue) >=
                            (storageMaxIndexValue < 0 ? 0 : rangeData.RangeDetail.StorageRangeMaxValue.Length - storageMaxIndexValue)
                                ? (rangeData.RangeDetail.StorageRangeMinValue.Length - storageMinIndexValue-1)
                                : (rangeData.RangeDetail.StorageRangeMaxValue.Length - storageMaxIndexValue - 1);
                        }

                        // For example, bounds 0..10 with step 0.25 give decimalPlaces 0 from the
                        // bounds and 2 from the step, so pow is 100.
                        var stepIndexValue = rangeData.RangeDetail.RamRangeStepValue.IndexOf(".", StringComparison.Ordinal);
                        if (stepIndexValue >= 0)
                            decimalPlaces = Math.Max(decimalPlaces, rangeData.RangeDetail.RamRangeStepValue.Length - stepIndexValue - 1);

                        // The span and the step are both scaled by this factor before truncation,
                        // so they share the same units.
                        var pow =  Math.Pow(10,decimalPlaces);

                        var minValue = prSMinValue;
                        var maxValue = prSMaxValue;
                        var stepValue = prStep;

                        // Scaled to integers so the modulo is exact. With 0.5..10.25 and step
                        // 0.25: 1025-50=975, and 975 % 25 = 0, so it passes. A zero step makes the
                        // integer modulo throw DivideByZeroException. The catch absorbs it and the
                        // direction check below still runs.
                        var tempValue = Math.Truncate((decimal)pow * (decimal)maxValue) - Math.Truncate((decimal)pow * (decimal)minValue);

                        var steptemValue = Math.Truncate((decimal)pow * (decimal)stepValue);

                        // For example, with 0..10 and step 3 the result is 10 % 3 = 1, which is
                        // reported. A negative step still divides evenly: 0..10 with step -2 gives
                        // 10 % -2 = 0, and that case is caught by the direction test below.
                        if (tempValue % steptemValue != 0)
                        {
                            rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StepValue_Ram_No_Matched);
                            rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                            // Returning here skips the direction test, so an entry gets at most
                            // one of the two step errors.
                            return;
                        }
                    }
                    catch (Exception)
                    {

                    }

                    //步进方向与最小值最大值的大小关系不一致
                    if (((prSMaxValue > prSMinValue) && prStep < 0) || (prSMaxValue < prSMinValue && prStep > 0))
                    {
                        // For example, bounds 10..0 with step 1 are reported. Equal bounds never
                        // trigger this error, whatever the sign of the step.
                        rangeData.RangeErrorTypeItems.Add(
                            ParamErrorTypes.Range_StepValue_And_MinAndMax_No_Logic);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                }
            }
        }

        /// <summary>
        /// 检测范围值逻辑 最小值和最大值的大小关系
        /// </summary>
        /// <param name="rangeData"></param>
        internal void CheckRamAndUiLogic(RangeErrorData rangeData)
        {
            // RangeDetail is read without a null test. Point entries pass through with no error.
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                // Bounds that are not numeric are skipped here; CheckRamAndUiValue reports them.
                if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
                {
                    var storageMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
                    var storageMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
                    var uiMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
                    var uiMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);
                    // && binds tighter than ||. Equal bounds are always flagged, but reversed
                    // bounds are flagged only when both are positive. Reversed ranges that touch
                    // zero or negatives pass.
                    if (storageMaxValue == storageMinValue || storageMaxValue > 0 && storageMinValue > 0 && storageMaxValue < storageMinValue)
                    {
                        // For example, RAM bounds 5..5 are reported, and so are bounds stored as
                        // 10..3. Bounds stored as 0..-5 pass.
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_MinValue_Greater_Than_MaxValue);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    // Same rule for the UI bounds: equal values always fail, and a reversed order
                    // fails only when both are positive.
                    if (uiMaxValue == uiMinValue || uiMaxValue > 0 && uiMinValue > 0 && uiMaxValue < uiMinValue)
                    {
                        // The UI test is independent of the RAM test, so one entry can collect
                        // both errors.
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_UiMinValue_Greater_Than_MaxValue);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }

                }
            }
        }


        /// <summary>
        /// maxDifference must be an exact multiple of minDifference. Zero for minDifference throws
        /// DivideByZeroException.
        /// </summary>
        private bool IsHaveUiRelation(decimal maxDifference, decimal minDifference)
        {
            // For example, 25500 % 2550 is 0, so the result is true; 100 % 30 is 10, so the result
            // is false.
            return maxDifference % minDifference == 0;
        }


        /// <summary>
        /// 冒泡排序 由大到小
        /// </summary>
        /// <param name="arry"></param>
        internal void BubbleSort(int[] arry)
        {
            // Sorts the array in place, from largest to smallest. For example, [0, 0, 0, 2]
            // becomes [2, 0, 0, 0].
            for (int i = 0; i < arry.Length; i++)//要遍历的次数
            {
                for (int j = 0; j < arry.Length - 1 - i; j++)//从第一位开始比较
                {
                    // Each pass moves the smallest remaining value to the end, which is why the
                    // inner bound shrinks by i.
                    if (arry[j] < arry[j + 1])//如果后面一位比前面一位大就交换 这里是‘<’
                    {
                        int temp = arry[j + 1];//交换
                        arry[j + 1] = arry[j];
                        arry[j] = temp;
                    }
                }
            }
        }

        #endregion

        #region 比特类型转换溢出检测

        /// <summary>
        /// 计算Length位对应的最大值,如8位最大值为255
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        private double GetMaxBitValue(int length)
        {
            // Lengths outside 1..64 return 0. For type 0 this makes every positive value count as
            // overflow.
            const int maxCanBeConverted = 64;

            //位长不能大于64位，必须大于0
            if (length > maxCanBeConverted || length <= 0)
                return 0;
            // For example, length 8 sums 1 + 2 + ... + 128 = 255, and length 16 gives 65535.
            double result = 0;

            for (int i = 0; i < length; i++)
            {
                // Sums 2^0..2^(length-1), which is 2^length-1; 8 bits give 255. Above 53 bits the
                // sum is no longer exact in a double.
                result += Math.Pow(2, i);
            }
            return result;
        }

        /// <summary>
        /// 判定value的值是否溢出，溢出返回ture,未溢出返回false
        /// </summary>
        /// <param name="value">待转换的数值</param>
        /// <param name="valueType">值类型,0:无符号单精度,1:带符号字节型,2:带符号短整型,3:带符号整型,4:带符号浮点型,5:无符号字节型,6:无符号短整型,7:无符号整型,8:枚举型,9:范围点值型,10:联合类型参数 </param>
        /// <param name="valueLen">位长</param>
        /// <returns>溢出返回true，未溢出返回false</returns>
        public bool IsOverFlow(string value, int valueType, int valueLen)
        {
            bool isOverFlow = false;
            double convertValue = Convert.ToDouble(value);
            // The case labels follow the type codes listed in the valueType parameter
            // documentation. Types 1 to 7 use fixed .NET type limits and ignore valueLen.
            switch (valueType)
            {
                //单制和无符号其实一样
                case 0:
                    {
                        // Type 0 is the only type whose limit depends on the bit length.
                        if (convertValue < 0 || convertValue > GetMaxBitValue(valueLen))
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                //带符号字节型
                case 1:
                    {
                        // For example, -128 and 127 pass, while 128 and -129 overflow.
                        if (convertValue < SByte.MinValue || convertValue > SByte.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                //无符号字节型
                case 5:
                    {
                        // Type 5 uses a fixed 0..255 and ignores valueLen.
                        if (convertValue < 0 || convertValue > 255)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                case 4:
                    {
                        // float.MinValue is the most negative float, not the smallest positive
                        // one. Only magnitudes beyond about 3.4e38 fail.
                        if (convertValue < float.MinValue || convertValue > float.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;

                case 3:
                    {
                        // A fractional value inside the Int32 limits does not overflow here; this
                        // method checks only the magnitude.
                        if (convertValue < Int32.MinValue || convertValue > Int32.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                case 2:
                    {
                        // Int16 allows -32768 through 32767, so 40000 overflows.
                        if (convertValue < Int16.MinValue || convertValue > Int16.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                case 7:
                    {
                        // The allowed range is 0 through 4294967295, so any negative value
                        // overflows.
                        if (convertValue < UInt32.MinValue || convertValue > uint.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                case 6:
                    {
                        // The allowed range is 0 through 65535.
                        if (convertValue < UInt16.MinValue || convertValue > UInt16.MaxValue)
                        {
                            isOverFlow = true;
                        }
                    }
                    break;
                //枚举型和范围点值型,联合类型参数不进行溢出检测 
                case 8: break;
                case 9: break;
                case 10: break;

            }
            // Types 8, 9 and 10, and any type not listed, never overflow.
            return isOverFlow;
        }



        /// <summary>
        /// Checks only the format of RAM values. Point entries need an integer key, and range
        /// entries need four numeric bounds. The UI point text is not tested here. RangeDetail is
        /// read without a null test.
        /// </summary>
        internal void CheckRamAndUiValue(RangeErrorData rangeData)
        {
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Point)
            {
                // Point keys must be integers, so a decimal key such as "1.5" is reported as
                // non-numeric.
                if (RegexHelper.IsInt(rangeData.RangeDetail.StoragePointValue) == false)
                {
                    // Hex takes priority, so a hex key gets only the hex error and never the
                    // non-numeric error as well.
                    if (RegexHelper.IsHex(rangeData.RangeDetail.StoragePointValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StoragePointValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StoragePointValue_UnNumeric);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                }
            }
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                // Each bound is reported on its own, so one entry can collect up to four errors.
                if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) == false || RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) == false ||
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) == false || RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue) == false)
                {
                    // Each bound is classified on its own: hex first, otherwise non-numeric. A
                    // numeric bound adds nothing, even when another bound fails.
                    if (RegexHelper.IsHex(rangeData.RangeDetail.StorageRangeMinValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StorageRangeMinValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) == false)
                    {
                        rangeData.RangeErrorTypeItems.Add(
                            ParamErrorTypes.Range_StorageRangeMinValue_UnNumeric);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }

                    // The RAM max bound follows the same hex-or-non-numeric rule as the min bound.
                    if (RegexHelper.IsHex(rangeData.RangeDetail.StorageRangeMaxValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StorageRangeMaxValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) == false)
                    {
                        rangeData.RangeErrorTypeItems.Add(
                            ParamErrorTypes.Range_StorageRangeMaxValue_UnNumeric);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }

                    // The UI bounds are tested inside the same block, so one bad RAM bound is
                    // enough to bring them here.
                    if (RegexHelper.IsHex(rangeData.RangeDetail.UiRangeMinValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_UiRangeMinValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else if (RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) == false)
                    {
                        rangeData.RangeErrorTypeItems.Add(
                            ParamErrorTypes.Range_UiRangeMinValue_UnNumeric);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }

                    if (RegexHelper.IsHex(rangeData.RangeDetail.UiRangeMaxValue))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_UiRangeMaxValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    else if (RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue) == false)
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_UiRangeMaxValue_Hex);
                        rangeData.RangeRepairTypeItems.Add(
                                                           ParamRepairTypes.UserRepair
                                                           );
                    }
                }
            }
        }

        /// <summary>
        /// Only the RAM values are tested for overflow, against the owning parameter's DataUnitType
        /// and Len from rangeData.DbParam. UI values are never tested for overflow.
        /// </summary>
        internal void CheckRangeValueOverFlow(RangeErrorData rangeData)
        {
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Point)
            {
                //范围值是数字时检测溢出

                if (RegexHelper.IsNumeric(rangeData.RangeDetail.StoragePointValue))
                {
                    // The key is tested once it is numeric, even when it is not an integer. For
                    // example, a type 1 key "200" overflows.
                    if (IsOverFlow(rangeData.RangeDetail.StoragePointValue, rangeData.DbParam.DataUnitType,
                        rangeData.DbParam.Len))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StoragePointValue_OverFlow);
                        rangeData.RangeRepairTypeItems.Add(
                            ParamRepairTypes.UserRepair);
                    }
                }
            }
            // All four bounds must be numeric, including the UI bounds, before the RAM bounds are
            // tested for overflow.
            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                //范围值是数字时检测溢出
                if ((RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) == true &&
                     RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) == true &&
                     RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) == true &&
                     RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue) == true))
                {
                    // Each RAM bound is tested separately. For example, a type 5 range 0..300
                    // reports only the max overflow.
                    if (IsOverFlow(rangeData.RangeDetail.StorageRangeMinValue,
                                   rangeData.DbParam.DataUnitType, rangeData.DbParam.Len))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StorageRangeMinValue_OverFlow);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }
                    if (IsOverFlow(rangeData.RangeDetail.StorageRangeMaxValue,
                                   rangeData.DbParam.DataUnitType, rangeData.DbParam.Len))
                    {
                        rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StorageRangeMaxValue_OverFlow);
                        rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                    }

                }
            }
        }

        //英文特殊字符
        internal void CheckEnKeyValueError(RangeErrorData rangeData)
        {
            if (rangeData == null) return;
            // Only English key-value entries are checked; the displayed UI value must pass the
            // character test.
            if (rangeData.RangeDetail.Type != ParamRangeDetail.RangeType.Point || rangeData.RangeDetail.LanguageType == 0) return;
            // The displayed UI text is tested, not the stored RAM key.
            if (RegexHelper.convertEnSpecial(rangeData.RangeDetail.UiPointValue)) return;
            rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.EN_KeyAlias_Error);
            rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
        }
        //英文前缀特殊字符
        internal void CheckEnPreFixError(RangeErrorData rangeData)
        {
            // HasPrefix must be true, so an English range without a prefix is skipped even when
            // RangePrefix holds text.
            if (rangeData == null) return;
            // Only English ranges that carry a prefix are checked.
            if (rangeData.RangeDetail.Type != ParamRangeDetail.RangeType.Range || rangeData.RangeDetail.LanguageType == 0 || rangeData.RangeDetail.HasPrefix == false) return;
            // A prefix that passes the character test adds nothing.
            if (RegexHelper.convertEnSpecial(rangeData.RangeDetail.RangePrefix)) return;
            rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.EN_PreFixAlias_Error);
            rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
        }


        /// <summary>
        /// 检测范围UI值
        /// </summary>
        /// <param name="rangeData"></param>
        internal void CheckRangeValueValid(RangeErrorData rangeData)
        {
            // This is one of the few per-range checks that tolerates a null detail.
            if (rangeData.RangeDetail == null) return;

            if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                // The step must be numeric as well as the four bounds, even though the step is
                // never used below.
                if (RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue) &&
                    RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
                {
                    if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
                        && RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
                        && RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue)
                        && RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
                    {
                        double prStorageMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
                        double prStorageMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
                        double prUIMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);
                        double prUIMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
                        // Abs makes each span independent of the bound order, so 10..0 and 0..10
                        // both give 10.
                        double prStorageDifference = Math.Abs(prStorageMaxValue - prStorageMinValue);
                        double prUIDifference = Math.Abs(prUIMaxValue - prUIMinValue);

                        // Stays 0 when no bound has a '.' after its first character. The spans are
                        // then truncated as whole numbers.
                        int prNumber = 0;
                        var storageMinIndexValue = rangeData.RangeDetail.StorageRangeMinValue.IndexOf(".", StringComparison.Ordinal);
                        var storageMaxIndexValue = rangeData.RangeDetail.StorageRangeMaxValue.IndexOf(".", StringComparison.Ordinal);
                        var uiMinIndexValue = rangeData.RangeDetail.UiRangeMinValue.IndexOf(".", StringComparison.Ordinal);
                        var uiMaxIndexValue = rangeData.RangeDetail.UiRangeMaxValue.IndexOf(".", StringComparison.Ordinal);
                        if (storageMaxIndexValue > 0 || storageMinIndexValue > 0 || uiMinIndexValue > 0 || uiMaxIndexValue > 0)
                        {
                            // Each entry is the number of decimals plus one for that bound, or
                            // 0 when there is no '.'. BubbleSort orders them largest
                            // first, so values[0] is the widest precision. For storage 0..255 and
                            // UI 0..25.5 the entries are 0, 0, 0 and 2, so prNumber=2.
                            var values = new int[] {
                                       storageMinIndexValue < 0 ? 0 : (rangeData.RangeDetail.StorageRangeMinValue.Length - storageMinIndexValue),
                                       storageMaxIndexValue < 0 ? 0 : (rangeData.RangeDetail.StorageRangeMaxValue.Length - storageMaxIndexValue),
                                       uiMinIndexValue < 0 ? 0 : (rangeData.RangeDetail.UiRangeMinValue.Length - uiMinIndexValue),
                                       uiMaxIndexValue < 0 ? 0 : (rangeData.RangeDetail.UiRangeMaxValue.Length - uiMaxIndexValue)
                            };
                            //排序取最大值  对应的精度
                            BubbleSort(values);
                            // The largest entry decides the scaling factor for both spans.
                            prNumber = values[0];
                        }

                        try
                        {
                            // The larger of the RAM and UI spans must be a whole multiple of the
                            // smaller one after scaling. With spans 255 and 25.5 at 10^2: 25500
                            // % 2550 = 0, so it passes. A zero span gives a zero divisor.
                            // IsHaveUiRelation then throws, the catch swallows it, and no error is
                            // recorded.
                            decimal prDif_MaxResult = prStorageDifference > prUIDifference
                                ? Math.Truncate((decimal)Math.Pow(10, prNumber) * (decimal)prStorageDifference)
                                : Math.Truncate((decimal)Math.Pow(10, prNumber) * (decimal)prUIDifference);
                            // When both spans are equal, this branch takes the storage span, and
                            // the remainder is 0, so the check passes.
                            decimal prDif_MinResult = prStorageDifference > prUIDifference
                                ? Math.Truncate((decimal)Math.Pow(10, prNumber) * (decimal)prUIDifference)
                                : Math.Truncate((decimal)Math.Pow(10, prNumber) * (decimal)prStorageDifference);

                            // For example, RAM 0..100 and UI 0..30 give spans 100 and 30 with
                            // prNumber 0. Then 100 % 30 = 10, so the error is recorded.
                            if (!IsHaveUiRelation(prDif_MaxResult, prDif_MinResult))
                            {
                                rangeData.RangeErrorTypeItems.Add(ParamErrorTypes.Range_StorageMaxAndMin_UINoMax);
                                rangeData.RangeRepairTypeItems.Add(ParamRepairTypes.UserRepair);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判定值是否不在范围内，不在返回true，并返回说明
        /// </summary>
        internal bool CheckOutOfRange(string value, ParamRangeDetail rangeDetail, out string strResult)
        {
            // Unlike the private overload, this version checks one detail, and it reports the
            // reason in strResult as well as returning the flag.
            bool isOutOfRange = false;
            strResult = string.Empty;
            // A null detail counts as out of range with an empty message.
            if (rangeDetail == null)
                return true;

            // A detail whose type is neither Point nor Range leaves strResult empty and returns
            // false.
            if (rangeDetail.Type == ParamRangeDetail.RangeType.Point)
            {
                // Point checks do not stop at the first failure, so strResult can hold several
                // messages joined together.
                if (!RegexHelper.IsInt(value))
                {
                    // Messages are joined with no separator. A non-integer value and a non-integer
                    // key together give two messages in sequence.
                    strResult = strResult + string.Format("检测值{0}必须为整数！", value);
                    isOutOfRange = true;
                }
                // The key's integer test runs even when the value already failed, so both problems
                // are reported together.
                if (!RegexHelper.IsInt(rangeDetail.StoragePointValue))
                {
                    strResult = strResult + string.Format("范围Key值{0}必须为整数！", rangeDetail.StoragePointValue);
                    isOutOfRange = true;
                }
                // The comparison is numeric here, whereas the private overload compares trimmed
                // strings. It runs only when both of the tests above passed.
                if (!isOutOfRange && Convert.ToInt32(value) != Convert.ToInt32(rangeDetail.StoragePointValue))
                {
                    strResult = strResult + string.Format("值{0}不在Key-Value范围内！", value);
                    isOutOfRange = true;
                }
            }
            else if (rangeDetail.Type == ParamRangeDetail.RangeType.Range)
            {
                // A non-numeric bound returns at once. The value itself is not checked on this
                // path.
                if (!RegexHelper.IsNumeric(rangeDetail.StorageRangeMinValue) ||
                    !RegexHelper.IsNumeric(rangeDetail.StorageRangeMaxValue))
                {
                    strResult = strResult + "范围值必须为数字！";
                    isOutOfRange = true;
                    return isOutOfRange;
                }
                // Bounds are used as given, not swapped, and both ends are inclusive.
                if (Convert.ToDouble(rangeDetail.StorageRangeMinValue) > Convert.ToDouble(value) ||
                    Convert.ToDouble(value) > Convert.ToDouble(rangeDetail.StorageRangeMaxValue))
                {
                    // For example, value 12 against 0..10 gives "值12不在0-10范围内！", with the bounds
                    // shown as their original strings.
                    strResult = strResult + string.Format("值{0}不在{1}-{2}范围内！", value,
                                                          rangeDetail.StorageRangeMinValue,
                                                          rangeDetail.StorageRangeMaxValue);
                    isOutOfRange = true;
                }
            }
            // Returns false when the value matched the key or lay inside the range.
            return isOutOfRange;
        }

        #endregion
    }
}
