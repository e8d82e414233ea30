/*
 * Keeps an ordered list of paired ranges, each holding a UI range and a RAM range, and converts
 * values between the two sides. A conversion finds the range whose source side contains the value.
 * The ends of that source range map straight to the destination's ends, crossed when the UI range
 * is signed. Values in between pass the source range's GetIncreaseNum result to the destination
 * range's GetIncreaseValue. Empty text means no conversion was possible. Ranges come in through
 * Add, and the padding helpers format UI text to as many decimals as a step has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.BusinessData
{
    [Serializable]
    public class IncreaseRangeDatas
    {
        /// <summary>
        /// Never null, and grown through Add or the exposed list. Order matters: UI-to-RAM lookups
        /// stop at the first containing range, while GetUIValue keeps the last one.
        /// </summary>
        private List<IncreaseRangeData> _ranges = new List<IncreaseRangeData>();
        public List<IncreaseRangeData> Ranges
        {
            get { return _ranges; }
        }

        /// <summary>
        /// Entries whose UiData is null are left out, so the result can be shorter than Count; each
        /// call returns a fresh list.
        /// </summary>
        public List<IncreaseRangeBase> GetUIRanges()
        {
            List<IncreaseRangeBase> uiRanges = new List<IncreaseRangeBase>();
            if (_ranges.Count <= 0)
            {
                return uiRanges;
            }

            foreach (IncreaseRangeData range in _ranges)
            {
                if (range.UiData != null)
                {
                    uiRanges.Add(range.UiData);
                }
            }

            return uiRanges;
        }

        /// <summary>
        /// Same as GetUIRanges for the RAM side; entries with null RamData are omitted.
        /// </summary>
        public List<IncreaseRangeBase> GetRamRanges()
        {
            List<IncreaseRangeBase> ramRanges = new List<IncreaseRangeBase>();
            if (_ranges.Count <= 0)
            {
                return ramRanges;
            }

            foreach (IncreaseRangeData range in _ranges)
            {
                if (range.RamData != null)
                {
                    ramRanges.Add(range.RamData);
                }
            }

            return ramRanges;
        }

        /// <summary>
        /// Returns empty when there are no ranges, when CreateIntObejct rejects the text for the
        /// unit type, when no UI range contains the value, or when the matched range has no RAM
        /// side.
        /// </summary>
        public string GetRamValue(DataUnitType type, string UIValue)
        {
            if (_ranges.Count <= 0)
            {
                return string.Empty;
            }

            CommonObject UiObject = CommonObject.CreateIntObejct(type, UIValue);
            if (UiObject == null)
            {
                return string.Empty;
            }

            IncreaseRangeData findRange = null;
            foreach (IncreaseRangeData range in _ranges)
            {
                if (range.UiData.IsInRange(UiObject))
                {
                    findRange = range;
                    break;
                }
            }
            
            if (findRange == null)
            {
                return string.Empty;
            }

            string value = string.Empty;
            IncreaseRangeBase ramDataRange = findRange.RamData;
            if (ramDataRange == null)
            {
                return value;
            }

            
            // Ends are compared with the CommonObject equality operator. For a signed range with
            // RAM 0 to 20, the UI minimum yields "20" and the UI maximum "0"; otherwise min maps
            // to min and max to max.
            if (findRange.UiData.Min == UiObject)//如果是最小值按最小值算
            {
                if (findRange.UiData.IsSigned)//有正负之分的UI,如果Max小于Min
                {
                    value = ramDataRange.Max.Value.ToString();
                }
                else
                {
                    value = ramDataRange.Min.Value.ToString();
                }               
            }
            else if (findRange.UiData.Max == UiObject)//如果是最大值按最大值算
            {
                if (findRange.UiData.IsSigned)//有正负之分的UI,如果Max小于Min
                {
                    value = ramDataRange.Min.Value.ToString();
                }
                else
                {
                    value = ramDataRange.Max.Value.ToString();
                }
            }
            else
            {
                #region modify
                //计算时所有的uiData都当作int型处理，计算后把Increase转成实际类型
                if (typeof(int).IsInstanceOfType(findRange.UiData.Increase.Value))
                {
                    // Interior values are rebuilt from the raw text with the CLR type of the UI
                    // step (int, uint or double), so the step count is taken between objects of
                    // one type. With any other step type the parsed object is kept.
                    UiObject = new CommonObject(Convert.ToInt32(UIValue));
                }
                else if (typeof(uint).IsInstanceOfType(findRange.UiData.Increase.Value))
                {
                    UiObject = new CommonObject(Convert.ToUInt32(UIValue));
                }                
                else if (typeof(double).IsInstanceOfType(findRange.UiData.Increase.Value))
                {
                    UiObject = new CommonObject(Convert.ToDouble(UIValue));
                }
                #endregion

                // The UI step count is wrapped and handed to the RAM range, which turns it into a
                // RAM value; a null result leaves the answer empty.
                CommonObject IncreaseOjbect = new CommonObject(findRange.UiData.GetIncreaseNum(UiObject));
                CommonObject valueOjbect = ramDataRange.GetIncreaseValue(IncreaseOjbect);
                if (valueOjbect != null)
                {
                    value = valueOjbect.Value.ToString();
                }
                else
                {
                    value = string.Empty;
                }
            }
            return value;
        }

        /// <summary>
        /// Same lookup for a typed value, returning empty for null. As in the string overload,
        /// signed ranges are crossed at the ends; unlike it, the value is not re-parsed to the step
        /// type.
        /// </summary>
        public string GetRamValue(CommonObject newUIValue)
        {
            if (_ranges.Count <= 0 || newUIValue == null)
            {
                return string.Empty;
            }

            // The caller's object is used as it is, so its type must already suit the UI range;
            // IsUIValueInRange relies on this overload.
            IncreaseRangeData findRange = null;
            foreach (IncreaseRangeData range in _ranges)
            {
                if (range.UiData.IsInRange(newUIValue))
                {
                    findRange = range;
                    break;
                }
            }

            if (findRange == null)
            {
                return string.Empty;
            }

            string value = string.Empty;
            IncreaseRangeBase ramDataRange = findRange.RamData;
            if (ramDataRange == null)
            {
                return value;
            }

            if (findRange.UiData.Min == newUIValue)//如果是最小值按最小值算
            {
                value = findRange.UiData.IsSigned ? ramDataRange.Max.Value.ToString() : ramDataRange.Min.Value.ToString();
            }
            else if (findRange.UiData.Max == newUIValue)//如果是最大值按最大值算
            {
                value = findRange.UiData.IsSigned ? ramDataRange.Min.Value.ToString() : ramDataRange.Max.Value.ToString();
            }
            else
            {
                CommonObject IncreaseOjbect = new CommonObject(findRange.UiData.GetIncreaseNum(newUIValue));
                CommonObject valueOjbect = ramDataRange.GetIncreaseValue(IncreaseOjbect);
                if (valueOjbect != null)
                {
                    value = valueOjbect.Value.ToString();
                }
            }
            return value;
        }

        public int Count 
        {
            get { return _ranges.Count; }
        }

        /// <summary>
        /// 根据Ram值获取UI值
        /// </summary>
        /// <param name="ramValue"></param>
        /// <returns></returns>
        public string GetUIValue(DataUnitType type, string ramValueString, int id = -1, bool IsOctalUI = false)
        {
            string value = string.Empty;

            if (_ranges.Count <= 0)
            {
                return value;
            }

            CommonObject ramValueObject = CommonObject.CreateIntObejct(type, ramValueString);
            if (ramValueObject == null)
            {
                return value;
            }

            // Only for these id values does a RAM value that fits no range fall back to the last
            // range instead of giving empty text.
            int[] overValueIds = new int[]
            {
                7, 8,
                84, 85
            };

            IncreaseRangeData findRange = null;
            // There is no break, so when ranges overlap the last one containing the value is kept.
            // Null entries and entries without RAM data are skipped. The fallback applies only at
            // the last index, and only if nothing matched before it.
            for (int index = 0; index < _ranges.Count; index++)
			{
			    if (_ranges[index] != null 
                    && _ranges[index].RamData != null 
                    && _ranges[index].RamData.IsInRange(ramValueObject))
                {
                    findRange = _ranges[index];
                }
                else if (findRange == null && index == _ranges.Count - 1 && overValueIds.Contains(id))
                {
                    //超出max，用上升的最大值（最后一个值）
                    findRange = _ranges[index];
                } 
			}

            // The octal path ignores the found range, yet it still needs at least one range and
            // text that CreateIntObejct accepts.
            if (!IsOctalUI)
            {
                if (findRange == null)
                {
                    return value;
                }

                IncreaseRangeBase UIDataRange = findRange.UiData;
                if (UIDataRange == null)
                {
                    return value;
                }

                // Mirror of the UI-to-RAM ends: the RAM minimum gives the UI minimum, or the UI
                // maximum when the UI range is signed.
                if (findRange.RamData.Min == ramValueObject)
                {
                    value = UIDataRange.Min.Value.ToString();

                    if (UIDataRange.IsSigned)//有正负之分的UI,如果Max小于Min
                    {
                        value = UIDataRange.Max.Value.ToString();
                    }
                }
                else if (findRange.RamData.Max == ramValueObject)
                {
                    value = UIDataRange.Max.Value.ToString();

                    if (UIDataRange.IsSigned)//有正负之分的UI,如果Max小于Min
                    {
                        value = UIDataRange.Min.Value.ToString();
                    }
                }
                else
                {
                    // Between the ends, the RAM step count is fed to the UI range to get the UI
                    // value.
                    CommonObject IncreaseOjbect = new CommonObject(findRange.RamData.GetIncreaseNum(ramValueObject));
                    CommonObject valueOjbect = UIDataRange.GetIncreaseValue(IncreaseOjbect);
                    if (valueOjbect != null)
                    {
                        value = valueOjbect.Value.ToString();
                    }
                    else
                    {
                        value = string.Empty;
                    }
                }
            }
            else
            {
                // The RAM text is read as a decimal int and written in base 8, so "64" becomes
                // "100" and "8" becomes "10".
                value = Convert.ToString(Convert.ToInt32(ramValueString), 8);
            }

            return value;
        }

        /// <summary>
        /// 获取需要显示的UI值
        /// </summary>
        /// <param name="currentUIValue"></param>
        /// <param name="editUiValue"></param>
        /// <param name="increase"></param>
        /// <returns></returns>
        public string GetPadValue(string currentUIValue, string editUiValue, object increase)
        {
            // Both texts are padded to the step's decimals, and if they agree the edit text is
            // returned as typed. With increase 0.01, current "1.50" and edit "1.5", both pad to
            // "1.50", so "1.5" comes back.
            string value = PadValue(currentUIValue, increase);
            if (editUiValue != null && PadValue(editUiValue, increase) == value)
            {
                value = editUiValue;
            }
            return value;
        }

        public string PadValue(string value, object increase)
        {
            // The step's decimal count picks the format: increase 0.25 gives "F2", so "3" becomes
            // "3.00". A whole-number step returns the value unchanged, as does text that
            // decimal.TryParse rejects.
            string iv = Convert.ToDecimal(increase).ToString();
            int cuttingPoint = iv.IndexOf(".");
            string type = cuttingPoint == -1 ? "D" : "F";
            int length = type == "D" ? 0 : iv.Substring(cuttingPoint + 1).Length;

            if (length == 0 || string.IsNullOrWhiteSpace(type))
            {
                return value;
            }

            decimal decValue = new decimal();
            int intValue = 0;

            if (type == "D" && int.TryParse(value, out intValue))
            {
                return intValue.ToString(type + length.ToString());
            }

            if (type == "F" && decimal.TryParse(value, out decValue))
            {
                return decValue.ToString(type + length.ToString());
            }

            return value;
        }

        public bool IsRamValueInRange(DataUnitType type, string ramValueString, bool isOctalUI = false)
        {
            bool result = false;

            string value = string.Empty;

            if (_ranges.Count <= 0)
            {
                return result;
            }

            // In octal mode the text is read as a decimal int and rewritten in base 8 before the
            // range test, so "8" is tested as "10". A null text is tested as "0", and text that
            // int.TryParse rejects gives false.
            if (isOctalUI)
            {
                int octalSource = 0;
                if (ramValueString != null && !int.TryParse(ramValueString, out octalSource))
                {
                    return result;
                }
                ramValueString = Convert.ToString(octalSource, 8);
            }

            CommonObject ramValueObject = CommonObject.CreateIntObejct(type, ramValueString);
            if (ramValueObject == null)
            {
                return result;
            }

            // Returns true as soon as any range's RAM side contains the value; null entries and
            // ranges without RAM data are passed over.
            foreach (IncreaseRangeData range in _ranges)
            {
                if (range != null
                    && range.RamData != null
                    && range.RamData.IsInRange(ramValueObject))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 判断是否在UI范围内
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsUIValueInRange(CommonObject value)
        {
            // A value counts as in range only if the full UI-to-RAM conversion gives non-blank
            // text. A range without a RAM side, or a null step result, therefore reads as out of
            // range.
            if (string.IsNullOrWhiteSpace(GetRamValue(value)))
            {
                return false;
            }
            return true;
        }

        public void Add(IncreaseRangeBase uiRange, IncreaseRangeBase ramRange)
        {
            // uiRange must not be null, since its IsSigned is copied into the new pair.
            _ranges.Add(new IncreaseRangeData(uiRange, ramRange,uiRange.IsSigned));
        }
    }
}
