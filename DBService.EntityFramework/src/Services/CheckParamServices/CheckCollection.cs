/*
 * Runs validation checks on one parameter record held in ParamErrorData. Each check reports by
 * appending an error code, plus one Prompt repair code, to that object's lists or to a single
 * RangeErrorData entry; none returns its findings. The parameter-level checks read DbParam's
 * default values, English name, unit and Chinese/English range lists. CheckAnalysis parses each
 * range entry and sorts it into ParamRangeDatas or ErrorParamRangeDatas.
 * CheckDefaultValueOutOfRange and CheckRangeValueHaveDuplicates read ParamRangeDatas, so
 * CheckAnalysis has to run first or they see no ranges. Storage limits come from IsOverFlow, which
 * maps a type code and bit length to numeric bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using DBService.DBData;
namespace DBService.Services.CheckParamServices
{
	/// <summary>
	/// 检测方法集合类
	/// </summary> 
	public class CheckCollection
	{
		/// <summary>
		/// Shared state for every parameter-level check: its DbParam is read, and its
		/// ParamErrorType and ParamRepairType lists are appended to. Most checks return early when
		/// it or its DbParam is null. CheckDefaultValue and CheckRangeValueHaveDuplicates
		/// dereference it without that guard.
		/// </summary>
		internal ParamErrorData ParamErrorData { get; set; }

		/// <summary>
		/// 根据bit计算最大可取值 2^(i)
		/// </summary>
		/// <param name="length"></param>
		/// <returns></returns>
		private double GetMaxBitValue(int length)
		{
			// Lengths of 1 to 64 are accepted. Any other length, zero and negative ones included,
			// gives 0. A bit-type value then counts as overflowing as soon as it is above 0.
			int bit = 64;
			if (length > bit || length <= 0)
			{
				return 0;
			}
			else
			{
				// The loop sums 2^0 through 2^(length-1), which equals 2^length - 1, the largest
				// unsigned value that fits in length bits. Example: length 3 gives 1 + 2 + 4 = 7.
				// At length 64 the double result is rounded, so it is not exact.
				double result = 0;
				for (int i = 0; i < length; i++)
				{
					result += Math.Pow(2, i);
				}
				return result;
			}
		}
		/// <summary>
		/// 判断当前值是否越界
		/// </summary>
		/// <returns>true 越界, false 没有越界</returns>
		public bool IsOverFlow(string value, int valueType, int valueLen)
		{
			bool result = false;
			double iValue = Convert.ToDouble(value);
			// valueType is the parameter's DataUnitType code. Each case checks inclusive bounds
			// for one storage type. Codes without a case fall to default and are never reported as
			// overflowing.
			switch (valueType)
			{
				// For code 0 the upper bound comes from the bit length. Example: Len 4 gives a
				// limit of 15, so "16" overflows and "15" does not.
				case 0://bit
					if (iValue < 0 || iValue > GetMaxBitValue(valueLen))
					{
						result = true;
					}
					break;
				// With code 1 the limits are -128..127, so "200" returns true.
				case 1://SInt8
					if (iValue < -128 || iValue > 127)
					{
						result = true;
					}
					break;
				case 5://UInt8
					if (iValue < 0 || iValue > 255)
					{
						result = true;
					}
					break;
				case 4://Float
					if (iValue < float.MinValue || iValue > float.MaxValue)
					{
						result = true;
					}
					break;
				case 3://SInt32
					if (iValue < Int32.MinValue || iValue > Int32.MaxValue)
					{
						result = true;
					}
					break;
				case 2://SInt16
					if (iValue < Int16.MinValue || iValue > Int16.MaxValue)
					{
						result = true;
					}
					break;
				case 7://UInt32
					if (iValue < 0 || iValue > UInt32.MaxValue)
					{
						result = true;
					}
					break;
				case 6://UInt16
					if (iValue < 0 || iValue > UInt16.MaxValue)
					{
						result = true;
					}
					break;
				default:
					break;
			}
			return result;
		}
		/// <summary>
		/// With this constructor ParamErrorData stays null. The guarded checks then do nothing,
		/// while the unguarded ones throw.
		/// </summary>
		internal CheckCollection()
		{
		}
		/// <summary>
		/// The instance is bound to one parameter's error record, and every check writes into that
		/// record.
		/// </summary>
		internal CheckCollection(ParamErrorData paramErrorData)
		{
			this.ParamErrorData = paramErrorData;
		}
		/// <summary>
		/// 检测缺省值写入是否存在错误：
		///	1.默认值为0xFF
		///	2.默认值写入越界
		/// </summary>
		internal void CheckDefaultValue()
		{
			//UI控件Enum、bool、Union和Hex类型不检测默认值
			if (ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Enum
				|| ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Bool
				|| ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Union
				|| ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Hex
				)
			{
				// Enum, Bool, Union and Hex types leave this check at once and add no
				// default-value errors at all. That includes the Chinese/English mismatch test at
				// the end.
				return;
			}
			//判断默认值为非数值0x开头
			if (!RegexHelper.IsNumeric(ParamErrorData.DbParam.DefaultValueCn))
			{
				// Only reached when the Chinese default is not numeric. Hex text such as 0xFF gets
				// the IsFF code, and anything else gets the "neither numeric nor hex" code.
				// IsOverFlow is never called on non-numeric text.
				if (RegexHelper.IsHex(ParamErrorData.DbParam.DefaultValueCn))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.CnDefaultValueIsFF);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.CnDefaultValueInconformityNumericAndHex);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			else
			{
				// A numeric default is checked against the storage type's bounds. Example:
				// DataUnitType code 5 allows 0..255, so "300" adds CnDefaultValueOverflow.
				if (IsOverFlow(ParamErrorData.DbParam.DefaultValueCn, ParamErrorData.DbParam.DataUnitType, ParamErrorData.DbParam.Len))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.CnDefaultValueOverflow);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			//英文判断默认值为非数值0x开头
			if (!RegexHelper.IsNumeric(ParamErrorData.DbParam.DefaultValueEn))
			{
				if (RegexHelper.IsHex(ParamErrorData.DbParam.DefaultValueEn))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnDefaultValueIsFF);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnDefaultValueInconformityNumericAndHex);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			else
			{
				if (IsOverFlow(ParamErrorData.DbParam.DefaultValueEn, ParamErrorData.DbParam.DataUnitType, ParamErrorData.DbParam.Len))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnDefaultValueOverFlow);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			// This is an ordinal string comparison, not a numeric one. "10" and "10.0" count as
			// different, and so do a null value and an empty one.
			if (ParamErrorData.DbParam.DefaultValueCn != ParamErrorData.DbParam.DefaultValueEn)
			{
				ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.DefaultValueDifferentFromCn);
				ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
		}
		/// <summary>
		/// 检查英文默认值中是否存在非法字符
		/// 类型：Enum，Bool，Hex需要判定
		/// </summary>
		internal void CheckEnDefaultErrorValue()
		{
			if (ParamErrorData == null || ParamErrorData.DbParam == null)
				return;
			// Only Enum, Bool and Hex English defaults are screened for illegal characters.
			// Numeric types are handled by CheckDefaultValue instead.
			if (ParamErrorData.DbParam.DataUnitType != (int)ParamValueType.Enum
				&& ParamErrorData.DbParam.DataUnitType != (int)ParamValueType.Bool
                && ParamErrorData.DbParam.DataUnitType != (int)ParamValueType.Hex)
				return;

			// A true result from convertEnSpecial means the text is accepted. Otherwise
			// EnDefaultValueHex is recorded.
			if (RegexHelper.convertEnSpecial(ParamErrorData.DbParam.DefaultValueEn))
				return;
			ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnDefaultValueHex);
			ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
		}
		/// <summary>
		/// 检查参数名称中是否存在特殊字符
		/// </summary>
		internal void CheckParamName()
		{
			if (ParamErrorData == null || ParamErrorData.DbParam == null)
				return;
			// The English alias is screened with convertEn. This is a different helper from the
			// one used for English defaults and units.
			if (RegexHelper.convertEn(ParamErrorData.DbParam.AliasEn))
				return;
			ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnParamNameError);
			ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
		}
        /// <summary>
        /// 检查英文单位是否在单位列表中
        /// </summary>
        internal void CheckEnUnitError()
        {
            if (ParamErrorData == null || ParamErrorData.DbParam == null)
                return;
            string unitName = ParamErrorData.DbParam.ParamUnit;
            // A blank unit is allowed and is not looked up. A null UnitCollection also skips the
            // check, so no unit error can be raised before the list is loaded.
            if (String.IsNullOrWhiteSpace(unitName))
                return;

            if (CheckParamHelper.UnitCollection == null)
                return;
            // Both conditions must hold to pass: the unit must clear convertEnSpecial and must
            // also appear in UnitCollection. A unit that fails either one adds EnUnitNotInList.
            if (RegexHelper.convertEnSpecial(unitName) && CheckParamHelper.UnitCollection.Contains(unitName))
                return;

            ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnUnitNotInList);
            ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
        }
		/// <summary>
		/// 检测中英文值范围匹配是否一致
		/// </summary>
		internal void CheckRangeMatched()
		{
			if (ParamErrorData == null || ParamErrorData.DbParam == null)
				return;
			// Union parameters are skipped because their values live in child members.
			// CheckUnionParam covers them.
			if (ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Union)
				return;
			// Only the counts are compared, not the contents. RangeCns is dereferenced without a
			// null check here, and a null RangeIxsanix counts as empty.
			if (ParamErrorData.DbParam.RangeCns.Count != (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0))
			{
				ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.RangeMatchedError);
				ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
			// Bool and Hex types must not have range lists at all. Having both Chinese and English
			// entries adds RangeError, and this can come on top of the count mismatch above.
			if (ParamErrorData.DbParam.RangeCns.Count > 0
				&& (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0) > 0
				&& (ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Bool
				|| ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Hex))
			{
				ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.RangeError);
				ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
			// Enum parameters with range entries in both languages add UI8EnumRangeError. If
			// either list is empty, nothing is added here.
			if (ParamErrorData.DbParam.RangeCns.Count > 0
				&& (ParamErrorData.DbParam.RangeIxsanix?.Count ?? 0) > 0
				&& ParamErrorData.DbParam.DataUnitType == (int)ParamValueType.Enum)
			{
				ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.UI8EnumRangeError);
				ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
		}
		/// <summary>
		/// 检查Union类型参数是否有对应的子成员参数
		/// </summary>
		internal void CheckUnionParam()
		{
			if (ParamErrorData == null || ParamErrorData.DbParam == null)
				return;
			if (ParamErrorData.DbParam.DataUnitType != (int)ParamValueType.Union)
			{
				return;
			}
			// A Union with no child members adds UnionAttributeError. ChildMembers itself is
			// assumed to be non-null.
			if (ParamErrorData.DbParam.ChildMembers.Count < 1)
			{
				ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.UnionAttributeError);
				ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
		}
		/// <summary>
		/// 将数据库范围实体转换为界面展示实体
		/// </summary>
		/// <param name="dbDefaultRangeValue"></param>
		internal void DbDefaultRangeValueToRangeErrorData(DbDefaultRangeValue dbDefaultRangeValue)
		{
			// A new ParamRangeDetail is created for every entry, so parse results never leak
			// between range values.
			ParamRangeDetail paramRangeDetail = new ParamRangeDetail();
			RangeErrorData rangeErrorData = new RangeErrorData(dbDefaultRangeValue)
			{
				DbParam = ParamErrorData.DbParam,
				LanguageType = dbDefaultRangeValue.LanguageType,
				ParamPath = ParamErrorData.ParamPath
			};
			// Range2ParamRangeDetail fills paramRangeDetail from the raw range text for the given
			// language and reports whether it could parse it. On failure the entry goes to
			// ErrorParamRangeDatas with no RangeDetail, so the later checks that read
			// ParamRangeDatas never see unparsed entries.
			if (!paramRangeDetail.Range2ParamRangeDetail(dbDefaultRangeValue.RangeValue, dbDefaultRangeValue.LanguageType))
			{
				//值范围值无效,给出错误提示
				rangeErrorData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CanNotResolveRangeValue);
				rangeErrorData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				ParamErrorData.ErrorParamRangeDatas.Add(rangeErrorData);
			}
			else
			{
				rangeErrorData.RangeDetail = paramRangeDetail;
				// Only parsed entries reach ParamRangeDatas. CheckDefaultValueOutOfRange and the
				// duplicate checks take their range details from this list.
				ParamErrorData.ParamRangeDatas.Add(rangeErrorData);
			}
		}
		/// <summary>
		/// 将数据库范围实体转换为界面展示实体
		/// </summary>
		internal void CheckAnalysis()
		{
			if (ParamErrorData == null || ParamErrorData.DbParam == null)
				return;
			if (ParamErrorData.DbParam.RangeCns == null)
				return;
			// All Chinese entries are handled before the English ones. A null RangeIxsanix stops after
			// the Chinese pass, and a null RangeCns skips both passes.
			foreach (DbDefaultRangeValue dbDefaultRangeValue in ParamErrorData.DbParam.RangeCns)
			{
				// Entries are appended and never replaced. Running this twice on the same
				// ParamErrorData doubles both lists, and the duplicate checks would then report
				// the repeated values.
				DbDefaultRangeValueToRangeErrorData(dbDefaultRangeValue);
			}
			if (ParamErrorData.DbParam.RangeIxsanix == null)
				return;
			foreach (DbDefaultRangeValue dbDefaultRangeValue in ParamErrorData.DbParam.RangeIxsanix)
			{
				DbDefaultRangeValueToRangeErrorData(dbDefaultRangeValue);
			}
		}
		/// <summary>
		/// 检测参数数值写入是否合法（不存储Hex，参数数值写入范围内(排除Union类型)）
		/// </summary>
		internal void CheckDefaultValueOutOfRange()
		{
			if (ParamErrorData == null
				|| ParamErrorData.DbParam == null
				|| ParamErrorData.ParamRangeDatas == null
				)
				return;
			
			// A blank default, or a parameter with no parsed ranges, is not tested. Without ranges
			// the private CheckOutOfRange would report everything as out of range.
			if (!string.IsNullOrWhiteSpace(ParamErrorData.DbParam.DefaultValueCn)
				&& ParamErrorData.ParamRangeDatas.Count > 0)
			{
				// The Chinese default is only matched against Chinese range entries, and the
				// English default only against English ones.
				if (CheckOutOfRange(ParamErrorData.DbParam.DefaultValueCn, ParamErrorData, (int)LanguageTypeEnum.CH))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.DefaultValueIsNotInRange);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			if (!string.IsNullOrWhiteSpace(ParamErrorData.DbParam.DefaultValueEn)
				&& ParamErrorData.ParamRangeDatas.Count > 0)
			{
				if (CheckOutOfRange(ParamErrorData.DbParam.DefaultValueEn, ParamErrorData, (int)LanguageTypeEnum.EN))
				{
					ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnDefaultValueIsNotInRange);
					ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
		}
		/// <summary>
		/// 检查存储值或者UI值是否越界 true 越界， false 没有越界
		/// </summary>
		/// <returns>true 越界， false 没有越界</returns>
		private bool CheckOutOfRange(string value, ParamErrorData paramErrorData, int languageType)
		{
			// The result starts as out of range and is cleared only when a match is found. A
			// non-numeric value, or a language with no Point or Range entries, therefore counts as
			// out of range.
			bool result = true;
			if (!RegexHelper.IsNumeric(value))
				return result;
			//检查Point类型是否有越界
			if (RegexHelper.IsInt(value))
			{
				// Integer values are first matched against this language's Point entries by
				// trimmed text equality. "5" matches " 5" but not "05" or "5.0".
				IEnumerable<RangeErrorData> pointRangeDatas = paramErrorData.ParamRangeDatas
					.Where(x => x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
						&& x.RangeDetail.LanguageType == languageType);
				foreach (RangeErrorData pointData in pointRangeDatas)
				{
					var rangeData = pointData;
					if (rangeData.RangeDetail == null)
					{
						continue;
					}
					if (!RegexHelper.IsInt(rangeData.RangeDetail.StoragePointValue))
					{
						continue;
					}
					if (rangeData.RangeDetail.StoragePointValue.Trim().Equals(value.Trim()))
					{
						result = false;
						break;
					}
				}
				// A Point match is final. Otherwise the same value still gets a chance to fall
				// inside a Range entry below.
				if (!result)
					return result;
			}
			//检查Range类型是否有越界
			IEnumerable<RangeErrorData> rangeDatas = paramErrorData.ParamRangeDatas
				.Where(x => x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
					&& x.RangeDetail.LanguageType == languageType);
			foreach (RangeErrorData rangeErrorData in rangeDatas)
			{
				var rangeData = rangeErrorData;
				if (rangeData.RangeDetail == null)
				{
					continue;
				}
				if (!RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue))
				{
					continue;
				}
				// Reversed bounds are swapped before comparing, so the test is inclusive whichever
				// way the entry was written. Example: an entry "10".."0" with value "5" gives min
				// 0 and max 10, so the value is in range and the method returns false.
				double minValue = (Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue) <= Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue))
					? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue)
					: Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
				double maxValue = (Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue) <= Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue))
					? Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue)
					: Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
				if (minValue <= Convert.ToDouble(value) && (Convert.ToDouble(value) <= maxValue))
				{
					result = false;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// 检测RAM值和UI值是否正确
		/// </summary>
		internal void CheckRamAndUiValue(RangeErrorData rangeData)
		{
			// A Point key must be an integer storage value. Hex text gets one code, and any other
			// non-integer text gets another.
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Point)
			{
				if (RegexHelper.IsInt(rangeData.RangeDetail.StoragePointValue))
				{
					return;
				}
				if (RegexHelper.IsHex(rangeData.RangeDetail.StoragePointValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RegionMinValInvalid);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RegionMaxValInvalid);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			else if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				// All four range bounds must be plain numbers. If any one is not, each bound is
				// classified separately below as hex or irregular. A single entry can therefore
				// collect up to four codes.
				if (RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue))
				{
					return;
				}
				if (RegexHelper.IsHex(rangeData.RangeDetail.StorageRangeMinValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMinValueHex);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else if (!RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMinValueIrregular);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				if (RegexHelper.IsHex(rangeData.RangeDetail.StorageRangeMaxValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMaxValueHex);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else if (!RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMaxValueIrregular);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				if (RegexHelper.IsHex(rangeData.RangeDetail.UiRangeMinValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UiRangeMinValueHex);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else if (!RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UiRangeMinValueIrregular);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				if (RegexHelper.IsHex(rangeData.RangeDetail.UiRangeMaxValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UiRangeMaxValueHex);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				else if (!RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UiRangeMaxValueHex);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
		}
		/// <summary>
		/// 检查范围值范围最大值和最小值是否逻辑正确
		/// </summary>
		/// <param name="rangeData"></param>
		internal void CheckRamAndUiLogic(RangeErrorData rangeData)
		{
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				// The order checks need all four bounds numeric. Entries with bad bounds are left
				// to CheckRamAndUiValue.
				if (!(RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue)))

				{
					return;
				}
				double storageRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
				double storageRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
				double uiRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
				double uiRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);
				// RamCompareValid is added when the storage bounds are equal, or when both are
				// positive and the maximum is below the minimum. Example: 10..5 is flagged, but
				// -5..-10 is not, because the bounds are not positive.
				if ((storageRangeMaxValue == storageRangeMinValue)
					|| (storageRangeMaxValue > 0 && storageRangeMinValue > 0
					&& (storageRangeMaxValue < storageRangeMinValue)))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamCompareValid);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				// UiCompareValid is added when the UI bounds are both positive and reversed. It is
				// also added whenever the storage bounds are equal, so an equal storage pair
				// always produces both codes.
				if ((storageRangeMaxValue == storageRangeMinValue)
					|| (uiRangeMaxValue > 0 && uiRangeMinValue > 0
					&& (uiRangeMaxValue < uiRangeMinValue)))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UiCompareValid);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
		}
		/// <summary>
		/// 检查范围值越界
		/// </summary>
		/// <param name="rangeData"></param>
		internal void CheckRangeValueOverFlow(RangeErrorData rangeData)
		{
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Point)
			{
				if (!RegexHelper.IsNumeric(rangeData.RangeDetail.StoragePointValue))
				{
					return;
				}
				// The Point key is checked against the owning parameter's storage type and bit
				// length, taken from rangeData.DbParam and not from ParamErrorData.
				if (IsOverFlow(rangeData.RangeDetail.StoragePointValue, rangeData.DbParam.DataUnitType, rangeData.DbParam.Len))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamValueOverflow);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
			else if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				if (!(RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue)
					&& RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue)))
				{
					return;
				}
				// Only storage bounds are limit-checked, each one separately. UI bounds are
				// display values and are not tested against the storage type.
				if (IsOverFlow(rangeData.RangeDetail.StorageRangeMinValue, rangeData.DbParam.DataUnitType, rangeData.DbParam.Len))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMinValueOverFlow);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
				if (IsOverFlow(rangeData.RangeDetail.StorageRangeMaxValue, rangeData.DbParam.DataUnitType, rangeData.DbParam.Len))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.RamRangeMaxValueOverFlow);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
		}
		/// <summary>
		/// 检查范围值是否有重复
		/// </summary>
		internal void CheckRangeValueHaveDuplicates()
		{
			// ParamRangeDatas must be non-null here. CheckAnalysis fills it.
			if (ParamErrorData.ParamRangeDatas.Count < 1)
			{
				return;
			}
			// Range entries are split by language, by Point or Range, and by DifVersion.
			// Duplicates are only looked for within the same version, and entries of any other
			// DifVersion are never compared. These Where queries are lazy and are only evaluated
			// inside the overload.
			IEnumerable<RangeErrorData> cnPointWithD16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
					&& x.RangeDetail != null
					&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
					&& x.DbRangeValue.DifVersion == (int)VersionEnum.D16);
			IEnumerable<RangeErrorData> enPointWithD16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.D16);
			IEnumerable<RangeErrorData> cnRangeWithD16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.D16);
			IEnumerable<RangeErrorData> enRangeWithD16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.D16);

			// Each version is checked by its own call. The same error code can therefore be added
			// up to three times, and DuplicatesDes grows with one message per version that has
			// duplicates.
			this.CheckRangeValueHaveDuplicates(cnPointWithD16Datas,
				enPointWithD16Datas,
				cnRangeWithD16Datas,
				enRangeWithD16Datas,
				(int)VersionEnum.D16);

			IEnumerable<RangeErrorData> cnPointWithDp16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
					&& x.RangeDetail != null
					&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
					&& x.DbRangeValue.DifVersion == (int)VersionEnum.Dp16);
			IEnumerable<RangeErrorData> enPointWithDp16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.Dp16);
			IEnumerable<RangeErrorData> cnRangeWithDp16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.Dp16);
			IEnumerable<RangeErrorData> enRangeWithDp16Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.Dp16);

			this.CheckRangeValueHaveDuplicates(cnPointWithDp16Datas,
				enPointWithDp16Datas,
				cnRangeWithDp16Datas,
				enRangeWithDp16Datas,
				(int)VersionEnum.Dp16);

			IEnumerable<RangeErrorData> cnPointWithM17Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
					&& x.RangeDetail != null
					&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
					&& x.DbRangeValue.DifVersion == (int)VersionEnum.M17);
			IEnumerable<RangeErrorData> enPointWithM17Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Point
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.M17);
			IEnumerable<RangeErrorData> cnRangeWithM17Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.CH
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.M17);
			IEnumerable<RangeErrorData> enRangeWithM17Datas = ParamErrorData.ParamRangeDatas
				.Where(x => x.LanguageType == (int)LanguageTypeEnum.EN
				&& x.RangeDetail != null
				&& x.RangeDetail.Type == ParamRangeDetail.RangeType.Range
				&& x.DbRangeValue.DifVersion == (int)VersionEnum.M17);

			this.CheckRangeValueHaveDuplicates(cnPointWithM17Datas,
				enPointWithM17Datas,
				cnRangeWithM17Datas,
				enRangeWithM17Datas,
				(int)VersionEnum.M17);
		}
		/// <summary>
		/// 检测范围值是否有重复
		/// </summary>
		internal void CheckRangeValueHaveDuplicates(IEnumerable<RangeErrorData> pointCnDatas, IEnumerable<RangeErrorData> pointEnDatas,
			IEnumerable<RangeErrorData> rangeCnDatas, IEnumerable<RangeErrorData> rangeEnDatas, int dataType = (int)VersionEnum.D16)
		{
			// Where never yields null, so this guard only matters for direct callers of the
			// overload.
			if (pointCnDatas == null
				|| pointEnDatas == null
				|| rangeCnDatas == null
				|| rangeEnDatas == null)
			{
				return;
			}
			//检查中文点值是否存在重
			if (pointCnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Any(i => i.Count() > 1))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.CnKeyValueOfDuplicates);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				var repeatRamValues = pointCnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Where(i => i.Count() > 1)
					.Select(o => o.Key).ToList();
				// Each repeated key is appended as 和[key]. The Substring(1) below drops the
				// leading 和. Example: repeated keys 1 and 3 give "[1]和[3]".
				string des = string.Empty;
				foreach (string v in repeatRamValues)
				{
					des += string.Format("和[{0}]", v);
				}
				if (des.Length > 1)
					des = des.Substring(1);
				// Messages are concatenated onto DuplicatesDes without a separator. The value
				// keeps earlier messages from other versions and languages.
				this.ParamErrorData.DuplicatesDes += string.Format("{0}", String.Format("中文键值对的RAM值为{0}的有重复设置!", des));
			}
			// The UI side of the key-value pairs is checked separately, so one pair can be
			// reported for a repeated RAM value and for a repeated UI value.
			if (pointCnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Any(i => i.Count() > 1))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.UICnKeyValueOfDuplicates);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				var repeatUIValues = pointCnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Where(i => i.Count() > 1)
					.Select(o => o.Key).ToList();
				string des = string.Empty;
				foreach (string v in repeatUIValues)
				{
					des += string.Format("和[{0}]", v);
				}
				if (des.Length > 1)
					des = des.Substring(1);
				this.ParamErrorData.DuplicatesDes += string.Format("{0}", String.Format("中文键值对的UI值为{0}的有重复设置!", des));
			}
			//检查英文点值是否存在重
			if (pointEnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Any(i => i.Count() > 1))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnKeyValueOfDuplicates);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				var repeatRamValues = pointEnDatas.GroupBy(x => x.RangeDetail.StoragePointValue).Where(i => i.Count() > 1)
					.Select(o => o.Key).ToList();
				string des = string.Empty;
				foreach (string v in repeatRamValues)
				{
					des += string.Format("和[{0}]", v);
				}
				if (des.Length > 1)
					des = des.Substring(1);
				this.ParamErrorData.DuplicatesDes += string.Format("{0}", String.Format("英文键值对的RAM值为{0}的有重复设置!", des));
			}
			if (pointEnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Any(i => i.Count() > 1))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.UIEnKeyValueOfDuplicates);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
				var repeatUIValues = pointEnDatas.GroupBy(x => x.RangeDetail.UiPointValue).Where(i => i.Count() > 1)
					.Select(o => o.Key).ToList();
				string des = string.Empty;
				foreach (string v in repeatUIValues)
				{
					des += string.Format("和[{0}]", v);
				}
				if (des.Length > 1)
					des = des.Substring(1);
				this.ParamErrorData.DuplicatesDes += string.Format("{0}", String.Format("英文键值对的UI值为{0}的有重复设置!", des));
			}

			// The range entries are copied into a new collection, so the overlap test cannot
			// change the lazy query's source.
			if (this.CheckCollectHaveDuplicates(new System.Collections.ObjectModel.ObservableCollection<RangeErrorData>(rangeCnDatas)))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.CnRangeValueOfDuplicates);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
			if (this.CheckCollectHaveDuplicates(new System.Collections.ObjectModel.ObservableCollection<RangeErrorData>(rangeEnDatas)))
			{
				this.ParamErrorData.ParamErrorType.Add((int)ParamErrorTypeEnum.EnRangeValueOfDuplicate);
				this.ParamErrorData.ParamRepairType.Add((int)ParamRepairTypeEnum.Prompt);
			}
		}
		/// <summary>
		/// 检测范围值是否存在差值范围重复的
		/// </summary>
		/// <param name="rangeErrorDatas"></param>
		private bool CheckCollectHaveDuplicates(System.Collections.ObjectModel.ObservableCollection<RangeErrorData> rangeErrorDatas)
		{
			// Fewer than two ranges can never overlap. Entries with any non-numeric bound are
			// left out of the comparison.
			if (rangeErrorDatas.Count > 1)
			{
				//RAM & UI 他们两个值是连通的，取差值比较
				var storageRanges = new List<Tuple<double, double>>();
				// UI bounds are collected in parallel with the storage bounds. One entry
				// contributes one pair to each list, or to neither when it is skipped.
				var uiRanges = new List<Tuple<double, double>>();
				foreach (RangeErrorData item in rangeErrorDatas)
				{
					if (!(RegexHelper.IsNumeric(item.RangeDetail.StorageRangeMinValue)
					&& RegexHelper.IsNumeric(item.RangeDetail.StorageRangeMaxValue)
					&& RegexHelper.IsNumeric(item.RangeDetail.UiRangeMinValue)
					&& RegexHelper.IsNumeric(item.RangeDetail.UiRangeMaxValue)))

					{
						continue;
					}
					// Each pair is normalised to (lower, upper) whatever order the bounds were
					// written in, so a reversed entry such as 20..5 is compared as 5..20.
					double maxStorageValue = Convert.ToDouble(item.RangeDetail.StorageRangeMaxValue) > Convert.ToDouble(item.RangeDetail.StorageRangeMinValue) ? Convert.ToDouble(item.RangeDetail.StorageRangeMaxValue) : Convert.ToDouble(item.RangeDetail.StorageRangeMinValue);
					double minStorageValue = Convert.ToDouble(item.RangeDetail.StorageRangeMaxValue) > Convert.ToDouble(item.RangeDetail.StorageRangeMinValue) ? Convert.ToDouble(item.RangeDetail.StorageRangeMinValue) : Convert.ToDouble(item.RangeDetail.StorageRangeMaxValue);

					double maxUiValue = Convert.ToDouble(item.RangeDetail.UiRangeMaxValue) > Convert.ToDouble(item.RangeDetail.UiRangeMinValue) ? Convert.ToDouble(item.RangeDetail.UiRangeMaxValue) : Convert.ToDouble(item.RangeDetail.UiRangeMinValue);
					double minUiValue = Convert.ToDouble(item.RangeDetail.UiRangeMaxValue) > Convert.ToDouble(item.RangeDetail.UiRangeMinValue) ? Convert.ToDouble(item.RangeDetail.UiRangeMinValue) : Convert.ToDouble(item.RangeDetail.UiRangeMaxValue);
					storageRanges.Add(Tuple.Create(minStorageValue, maxStorageValue));
					uiRanges.Add(Tuple.Create(minUiValue, maxUiValue));
				}
				// Two ranges overlap or touch when each one's lower bound is at or below the
				// other's upper bound. Example: 0..10 and 5..20 return true, and 0..10 and 11..20
				// return false. Storage and UI are tested independently, and either one
				// overlapping is enough.
				if (HasOverlap(storageRanges) || HasOverlap(uiRanges))
				{
					return true;
				}
				else
					return false;
			}
			return false;
		}

		/// <summary>
		/// Every pair is compared once, and the method returns on the first overlap. Closed
		/// intervals are used, so touching endpoints count: 0..10 and 10..20 overlap because 10
		/// &lt;= 10.
		/// </summary>
		private static bool HasOverlap(List<Tuple<double, double>> ranges)
		{
			for (int i = 0; i < ranges.Count; i++)
			{
				for (int j = i + 1; j < ranges.Count; j++)
				{
					if (ranges[i].Item1 <= ranges[j].Item2 && ranges[j].Item1 <= ranges[i].Item2)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 检测步进值类型是否正确
		/// </summary>
		/// <param name="rangeData"></param>
		internal void CheckStepValueType(RangeErrorData rangeData)
		{
			// Only Range entries have a step. A numeric step of zero is flagged here. Negative
			// steps pass this check, and their direction is checked by CheckStepValueValid.
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				if (RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue))
				{
					if (Convert.ToDouble(rangeData.RangeDetail.RamRangeStepValue) == 0)
					{
						rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CnDefaultValueInconformityNumericAndHex);
						rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
					}
				}
				else
				{
					// For a non-numeric step, hex text such as 0xFF gets CnStepValueIsFF, and
					// anything else gets UnderCnRamStepValueError.
					if (RegexHelper.IsHex(rangeData.RangeDetail.RamRangeStepValue))
					{
						rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CnStepValueIsFF);
						rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
					}
					else
					{
						rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.UnderCnRamStepValueError);
						rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
					}
				}
			}
		}
		/// <summary>
		/// 检测步进值是否合法
		/// </summary>
		/// <param name="rangeData"></param>
		internal void CheckStepValueValid(RangeErrorData rangeData)
		{
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				// The step and all four bounds must be numeric. Entries that fail are already
				// reported by CheckStepValueType or CheckRamAndUiValue.
				if (!RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
				{
					return;
				}
				string storageRangeMinValueStr = rangeData.RangeDetail.StorageRangeMinValue;
				string storageRangeMaxValueStr = rangeData.RangeDetail.StorageRangeMaxValue;
				string uiRangeMinValueStr = rangeData.RangeDetail.UiRangeMinValue;
				string uiRangeMaxValueStr = rangeData.RangeDetail.UiRangeMaxValue;

				double storageRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
				double storageRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
				double uiRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);
				double uiRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
				double stepValue = Convert.ToDouble(rangeData.RangeDetail.RamRangeStepValue);
				try
				{
					int storageRangeMinValuePointIndex = rangeData.RangeDetail.StorageRangeMinValue.IndexOf(".", System.StringComparison.Ordinal);
					int storageRangeMaxValuePointIndex = rangeData.RangeDetail.StorageRangeMaxValue.IndexOf(".", System.StringComparison.Ordinal);
					int uiRangeMinValuePointIndex = rangeData.RangeDetail.UiRangeMinValue.IndexOf(".", System.StringComparison.Ordinal);
					int uiRangeMaxValuePointIndex = rangeData.RangeDetail.UiRangeMaxValue.IndexOf(".", System.StringComparison.Ordinal);
					int[] lentghList = {rangeData.RangeDetail.StorageRangeMinValue.Length - storageRangeMinValuePointIndex,
					rangeData.RangeDetail.StorageRangeMaxValue.Length - storageRangeMaxValuePointIndex
					};
					int maxlength = 0;
					// maxlength becomes the number of decimal digits of whichever storage bound
					// has more of them. Example: min "0.5" and max "2.50" give 2. With min "0" and
					// max "2.5" it gives 1.
					if (storageRangeMinValuePointIndex > 0 || storageRangeMaxValuePointIndex > 0)
					{
						maxlength = (storageRangeMinValuePointIndex < 0 ? 0 : rangeData.RangeDetail.StorageRangeMinValue.Length - storageRangeMinValuePointIndex) >= (storageRangeMaxValuePointIndex < 0 ? 0 : rangeData.RangeDetail.StorageRangeMaxValue.Length - storageRangeMaxValuePointIndex) ?
							rangeData.RangeDetail.StorageRangeMinValue.Length - storageRangeMinValuePointIndex -1
								: rangeData.RangeDetail.StorageRangeMaxValue.Length - storageRangeMaxValuePointIndex - 1;
					}
					// A step with more decimal digits raises maxlength to its count.
					int stepValuePointIndex = rangeData.RangeDetail.RamRangeStepValue.IndexOf(".", System.StringComparison.Ordinal);
					if (stepValuePointIndex >= 0)
						maxlength = Math.Max(maxlength, rangeData.RangeDetail.RamRangeStepValue.Length - stepValuePointIndex - 1);
					// Scales max, min and step by 10^maxlength so the modulo runs on integers.
					// Example: storage 0.5..2.5 with step 0.5 gives maxlength 1, so (25 - 5) % 5 =
					// 0 and no step error is added. Each product is truncated to a whole number.
					if ((Math.Truncate((decimal)Math.Pow(10, maxlength) * (decimal)storageRangeMaxValue) - Math.Truncate((decimal)Math.Pow(10, maxlength) * (decimal)storageRangeMinValue)) % Math.Truncate((decimal)Math.Pow(10, maxlength) * (decimal)stepValue) != 0)
					{
						rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CnStepValueError);
						rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
						return;
					}
				}
				catch (Exception)
				{
				}

				// The step sign must follow the storage direction. Example: storage 10..0 with
				// step 1 adds CnStepSignCheckError. When the bounds are equal, any sign passes.
				if ((storageRangeMaxValue > storageRangeMinValue && stepValue < 0)
					|| (storageRangeMaxValue < storageRangeMinValue && stepValue > 0))
				{
					rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CnStepSignCheckError);
					rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
				}
			}
		}

		internal void CheckEnPreFixError(RangeErrorData rangeData)
		{
			if (rangeData == null )
                return;
            // Only English Range entries that carry a prefix are checked. Chinese entries, Point
            // entries and entries without a prefix return here.
            if (rangeData.RangeDetail.Type != ParamRangeDetail.RangeType.Range || rangeData.RangeDetail.LanguageType == (int)LanguageTypeEnum.CH
                    || !rangeData.RangeDetail.HasPrefix)
                return;
            if (RegexHelper.convertEnSpecial(rangeData.RangeDetail.RangePrefix))
            return;
            rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.EnRangePrefixError);
            rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
        }

        /// <summary>
        /// 检测范围值EN符合规则
        /// </summary>
        /// <param name="rangeData"></param>
        internal void CheckEnKeyValueError(RangeErrorData rangeData)
        {
            if (rangeData == null)
                return;
            // Only the UI text of English Point entries is screened. Chinese keys may contain any
            // characters.
            if (rangeData.RangeDetail.Type != ParamRangeDetail.RangeType.Point || rangeData.RangeDetail.LanguageType == (int)LanguageTypeEnum.CH)
                return;
            if (RegexHelper.convertEnSpecial(rangeData.RangeDetail.UiPointValue))
                return;
            rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.EnKeyValueError);
            rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
        }


        /// <summary>
		/// 检查范围值是否合法
		/// </summary>
		/// <param name="rangeData"></param>
		internal void CheckRangeValueValid(RangeErrorData rangeData)
		{
			if (rangeData.RangeDetail == null)
				return;
			if (rangeData.RangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				if (!RegexHelper.IsNumeric(rangeData.RangeDetail.RamRangeStepValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.StorageRangeMaxValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeData.RangeDetail.UiRangeMaxValue))
				{
					return;
				}
				//判断RAM值和UI值之间是否存在等比关系

				double storageRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMinValue);
				double storageRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.StorageRangeMaxValue);
				double uiRangeMinValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMinValue);
				double uiRangeMaxValue = Convert.ToDouble(rangeData.RangeDetail.UiRangeMaxValue);
				double storageDifference = Math.Abs(storageRangeMaxValue - storageRangeMinValue);
				double uiDifference = Math.Abs(uiRangeMaxValue - uiRangeMinValue);
				//提取数值的小数位数
				int perMaxlength = 0;
				int storageRangeMinValuePointIndex =
					rangeData.RangeDetail.StorageRangeMinValue.IndexOf(".", System.StringComparison.Ordinal);
				int storageRangeMaxValuePointIndex =
					rangeData.RangeDetail.StorageRangeMaxValue.IndexOf(".", System.StringComparison.Ordinal);
				int uiRangeMinValuePointIndex = rangeData.RangeDetail.UiRangeMinValue.IndexOf(".", System.StringComparison.Ordinal);
				int uiRangeMaxValuePointIndex = rangeData.RangeDetail.UiRangeMaxValue.IndexOf(".", System.StringComparison.Ordinal);
				// perMaxlength is the largest of (length - index of '.') over the bounds that have a '.'.
				// Because of the sort it counts the '.' as well, so it is one more than the
				// decimal digits.
				if (storageRangeMinValuePointIndex > 0 || storageRangeMaxValuePointIndex > 0 || uiRangeMinValuePointIndex > 0 || uiRangeMaxValuePointIndex > 0)
				{
					int[] lentghList =
						{
							storageRangeMinValuePointIndex < 0 ? 0 : rangeData.RangeDetail.StorageRangeMinValue.Length - storageRangeMinValuePointIndex,
							storageRangeMaxValuePointIndex < 0 ? 0 : rangeData.RangeDetail.StorageRangeMaxValue.Length -
							storageRangeMaxValuePointIndex,
							uiRangeMinValuePointIndex < 0 ? 0 : rangeData.RangeDetail.UiRangeMinValue.Length - uiRangeMinValuePointIndex,
							uiRangeMaxValuePointIndex < 0 ? 0 : rangeData.RangeDetail.UiRangeMaxValue.Length - uiRangeMaxValuePointIndex
						};
					int[] nints = lentghList;
					// BubbleSort orders descending, so nints[0] is the largest entry.
					BubbleSort(nints);
					perMaxlength = nints[0];
				}

				try
				{
					// The larger span must be a whole multiple of the smaller one after both are
					// scaled by 10^perMaxlength. Example: storage 0..100 and UI 0..10 give 100 %
					// 10 = 0, which passes. UI 0..30 gives 100 % 30 = 10, which adds
					// CnUiRelationError.
					decimal maxDifference = (storageDifference > uiDifference) ? Math.Truncate((decimal)Math.Pow(10, perMaxlength) * (decimal)storageDifference) : Math.Truncate((decimal)Math.Pow(10, perMaxlength) * (decimal)uiDifference);
					decimal minDifference = (storageDifference > uiDifference) ? Math.Truncate((decimal)Math.Pow(10, perMaxlength) * (decimal)uiDifference) : Math.Truncate((decimal)Math.Pow(10, perMaxlength) * (decimal)storageDifference);
					if (!IsHaveUiRelation(maxDifference, minDifference))
					{
						rangeData.RangeErrorTypeItems.Add((int)ParamRangeErrorTypeEnum.CnUiRelationError);
						rangeData.RangeRepairTypeItems.Add((int)ParamRepairTypeEnum.Prompt);
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// 检查是否存在差值等比关系
		/// </summary>
		/// <param name="maxDifference"></param>
		/// <param name="minDifference"></param>
		/// <returns></returns>
		private bool IsHaveUiRelation(decimal maxDifference, decimal minDifference)
		{
			// The caller must make sure minDifference is not zero. Decimal modulo by zero throws.
			bool result = ((maxDifference % minDifference == 0));
			return result;
		}

		/// <summary>
		/// Sorts in place from largest to smallest. Example: [2, 0, 3, 0] becomes [3, 2, 0, 0].
		/// </summary>
		internal void BubbleSort(int[] arry)
		{
			//sort arr from max to min
			for (int i = 0; i < arry.Length; i++)
			{
				for (int j = 0; j < arry.Length - 1 - i; j++)
				{
					if (arry[j] < arry[j + 1])
					{
						int temp = arry[j + 1];
						arry[j + 1] = arry[j];
						arry[j] = temp;
					}
				}
			}
		}

		/// <summary>
		/// 检查值或者Hex是否越界 true 越界， false 没有越界
		/// </summary>
		/// <returns>true 越界， false 没有越界</returns>
		internal bool CheckOutOfRange(string value, ParamRangeDetail rangeDetail, out string strResult)
		{
			bool result = false;
			strResult = string.Empty;
			// A missing range detail counts as out of range, and strResult is left empty.
			if (rangeDetail == null)
				return true;
			if (rangeDetail.Type == ParamRangeDetail.RangeType.Point)
			{
				//检查参数类型Point是否有越界
				if (!RegexHelper.IsInt(value))
				{
					strResult += string.Format("检测值{0}必须为整数！", value);
					result = true;
				}
				if (!RegexHelper.IsInt(rangeDetail.StoragePointValue))
				{
					strResult += string.Format("范围Key值{0}必须为整数！", rangeDetail.StoragePointValue);
					result = true;
				}
				// The comparison is numeric, through Convert.ToInt32, so "05" matches a key of
				// "5". The private overload above would not match these.
				if (!result && !(Convert.ToInt32(value) == Convert.ToInt32(rangeDetail.StoragePointValue)))
				{
					strResult += string.Format("值{0}不在Key-Value范围内！", value);
					result = true;
				}
			}
			else if (rangeDetail.Type == ParamRangeDetail.RangeType.Range)
			{
				//检查参数类型Range是否有越界
				if (!RegexHelper.IsNumeric(rangeDetail.StorageRangeMinValue)
					|| !RegexHelper.IsNumeric(rangeDetail.StorageRangeMaxValue))
				{
					// Non-numeric bounds return at once with a single message, and the value
					// itself is never parsed.
					strResult += string.Format("范围值必须为数字！");
					result = true;
					return result;
				}
				// The value must be numeric here, because it is converted without a check. Bounds
				// are not swapped in this overload, so with min greater than max every value is
				// reported. Example: min 0, max 10 and value 12 append 值12不在0-10范围内！.
				if (Convert.ToDouble(rangeDetail.StorageRangeMinValue) > Convert.ToDouble(value)
					|| (Convert.ToDouble(value) > Convert.ToDouble(rangeDetail.StorageRangeMaxValue)))
				{
					strResult += string.Format("值{0}不在{1}-{2}范围内！", value,
											 rangeDetail.StorageRangeMinValue,
											 rangeDetail.StorageRangeMaxValue);
					result = true;
				}
			}
			// Detail types other than Point and Range fall through and return false with an empty
			// strResult.
			return result;
		}
	}
}
