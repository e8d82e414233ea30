/*
 * Holds one value domain of a parameter, either a point (a storage value and a UI value) or a
 * range (storage and UI bounds, a step and an optional prefix), and converts it to and from a
 * comma-separated text form. ParamRangeDetail2Range, Model2Range and Model2Single write
 * RAM:...,UI:... text, and Range2ParamRangeDetail reads it back after SetRangeType picks Point or
 * Range from the comma count. The Model2 methods trim and validate first, and a failed validation
 * nulls the fields it covers. Every property setter raises a change notification.
 * CheckRangeValueList reuses this instance to parse each item, so checking a list overwrites its
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBService.Common
{
    /// <summary>
    /// 每个版本的参数的值域详细信息
    /// </summary>
    public class ParamRangeDetail : XmlStudioPropertyChanged
    {
        /// <summary>
        /// Upper bound, in characters, for a value-domain string; CheckIsRangeOverLength returns
        /// true only above it, so exactly 256 characters still passes.
        /// </summary>
        const int RangeMaxLen = 256;//值域字符串的长度限制,暂时定为256

        #region 中间变量

        /// <summary>
        /// 值域编号
        /// </summary>
        private int _rangeValuId;

        /// <summary>
        /// 类型，点，范围
        /// </summary>
        public enum RangeType
        {
            Point = 0,//单点
            Range,//范围
            /// <summary>
            /// 未知类型，解析值域字符串时使用
            /// </summary>
            UnKnow = 16,
        };
        /// <summary>
        /// 类型，点，范围
        /// </summary>
        private RangeType _type;
        /// <summary>
        /// 值域是否有前缀
        /// </summary>
        private bool _hasPrefix;
        /// <summary>
        /// 值域前缀
        /// </summary>
        private string _rangePrefix;
        /// <summary>
        /// 语言类型，自定义SB表独有
        /// </summary>
        private int _languageType;
        /// <summary>
        /// 参数版本差异，用于多版本值域规则描述
        /// </summary>
        private int _difVersion;

        /// <summary>
        /// ui 显示的点值
        /// </summary>
        private string _uiPointValue;
        /// <summary>
        /// RAM中存储的点值
        /// </summary>
        private string _storagePointValue;

        /// <summary>
        /// ui 显示的值
        /// </summary>
        private string _uiRangeMinValue;
        /// <summary>
        /// RAM中存储的值
        /// </summary>
        private string _storageRangeMinValue;

        /// <summary>
        /// ui 显示的值
        /// </summary>
        private string _uiRangeMaxValue;
        /// <summary>
        /// RAM中存储的值
        /// </summary>
        private string _storageRangeMaxValue;

        /// <summary>
        /// RAM中存储的步长
        /// </summary>
        private string _ramRangeStepValue;
        /// <summary>
        /// ui 显示的步长
        /// </summary>
        private string _uiRangeStepValue;

        #endregion

        #region 属性
        public int RangeValuId
        {
            get { return _rangeValuId; }
            set
            {
                _rangeValuId = value;
                RaisePropertyChanged("RangeValuId");
            }
        }
        /// <summary>
        /// 值域类型，值域CUI_PARAM_RANGE_TYPE_POINT或者CUI_PARAM_RANGE_TYPE_RANGE
        /// </summary>
        public RangeType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// 值域是否有前缀
        /// </summary>
        public bool HasPrefix
        {
            get { return _hasPrefix; }
            set
            {
                _hasPrefix = value;
                RaisePropertyChanged(() => HasPrefix);
            }
        }

        /// <summary>
        /// 值域前缀
        /// </summary>
        public string RangePrefix
        {
            get { return _rangePrefix; }
            set
            {
                _rangePrefix = value;
                RaisePropertyChanged(() => RangePrefix);
            }
        }

        /// <summary>
        /// 自定义SB表独有
        /// </summary>
        public int LanguageType
        {
            get { return _languageType; }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
            }
        }

        /// <summary>
        /// 多版本参数差异，用于描述该值域规则适用于那些版本
        /// </summary>
        public int DifVersion
        {
            get { return _difVersion; }
            set
            {
                _difVersion = value;
                RaisePropertyChanged("DifVersion");
            }
        }




        /// <summary>
        /// ui界面显示的点值
        /// </summary>
        public string UiPointValue
        {
            get { return _uiPointValue; }
            set
            {
                _uiPointValue = value;
                RaisePropertyChanged("UiPointValue");
            }
        }

        /// <summary>
        /// RAM中存储的点值
        /// </summary>
        public string StoragePointValue
        {
            get { return _storagePointValue; }
            set
            {
                _storagePointValue = value;
                RaisePropertyChanged("StoragePointValue");
            }
        }


        /// <summary>
        /// ui界面显示的范围的最小值
        /// </summary>
        public string UiRangeMinValue
        {
            get { return _uiRangeMinValue; }
            set
            {
                _uiRangeMinValue = value;
                RaisePropertyChanged("UiRangeMinValue");
            }
        }

        /// <summary>
        /// RAM中存储的范围的最小值
        /// </summary>
        public string StorageRangeMinValue
        {
            get { return _storageRangeMinValue; }
            set
            {
                _storageRangeMinValue = value;
                RaisePropertyChanged("StorageRangeMinValue");
            }
        }


        /// <summary>
        /// ui界面显示的范围的最大值
        /// </summary>
        public string UiRangeMaxValue
        {
            get { return _uiRangeMaxValue; }
            set
            {
                _uiRangeMaxValue = value;
                RaisePropertyChanged("UiRangeMaxValue");
            }
        }

        /// <summary>
        /// RAM中存储的范围的最大值
        /// </summary>
        public string StorageRangeMaxValue
        {
            get { return _storageRangeMaxValue; }
            set
            {
                _storageRangeMaxValue = value;
                RaisePropertyChanged("StorageRangeMaxValue");
            }
        }

        /// <summary>
        /// 范围的步长
        /// </summary>
        public string RamRangeStepValue
        {
            get { return _ramRangeStepValue; }
            set
            {
                _ramRangeStepValue = value;
                RaisePropertyChanged(() => RamRangeStepValue);
            }
        }

        /// <summary>
        /// ui界面显示的范围的步长
        /// </summary>
        public string UiRangeStepValue
        {
            get { return _uiRangeStepValue; }
            set
            {
                _uiRangeStepValue = value;
                RaisePropertyChanged("UiRangeStepValue");
            }
        }

        #endregion

        #region xmlV3

        /// <summary>
        /// Builds RAM:[min,max],UI:[min,max],Step:step from the storage bounds, UI bounds and RAM
        /// step. For example, bounds 0 and 100, UI bounds 0 and 10 and step 1 give
        /// RAM:[0,100],UI:[0,10],Step:1. If any of those five values is blank, the check nulls all
        /// six range fields and the result is empty. UiRangeStepValue is not written into the text.
        /// </summary>
        public string Model2Range()
        {
            // Runs before the check so that surrounding spaces don't reach the output text.
            TrimProperties();
            string mMin, mMax, uiMin, uiMax, ramStep;
            var isFilled = CheckRangeFieldNullOrEmpty(out mMin, out mMax, out uiMin, out uiMax, out ramStep);
            if (!isFilled)
            {
                return string.Empty;
            }
            string end = "";
            string ramRange = "RAM:[" + mMin + "," + mMax + "],";
            string uiRange = "UI:[" + uiMin + "," + uiMax + "],";
            string step = "Step:" + ramStep;
            string range = ramRange + uiRange + step + end;
            return range;
        }

        /// <summary>
        /// Builds RAM:storage,UI:ui; for example, 5 and Five give RAM:5,UI:Five. TrimProperties
        /// only touches range fields, so point values are used untrimmed. A blank point value shows
        /// a warning box, nulls both point fields and yields an empty string.
        /// </summary>
        public string Model2Single()
        {
            TrimProperties();
            string sPoint, uiPoint;
            var isFilled = CheckPointFieldNullOrEmpty(out sPoint, out uiPoint);
            if (!isFilled)
            {
                return string.Empty;
            }
            string end = "";
            sPoint = "RAM:" + sPoint + ",";
            uiPoint = "UI:" + uiPoint;
            string range = sPoint + uiPoint + end;
            return range;
        }

        /// <summary>
        /// 值域长度检查
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public bool CheckIsRangeOverLength(string range)
        {
            if (range.Length > RangeMaxLen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the point fields, the range fields and the prefix to empty strings, each raising
        /// a change notification; Type, LanguageType, DifVersion and RangeValuId keep their values.
        /// </summary>
        public void ResetProperty()
        {
            StoragePointValue = string.Empty;

            UiPointValue = string.Empty;

            StorageRangeMinValue = string.Empty;

            StorageRangeMaxValue = string.Empty;

            RamRangeStepValue = string.Empty;

            UiRangeMinValue = string.Empty;

            UiRangeMaxValue = string.Empty;

            UiRangeStepValue = string.Empty;

            HasPrefix = false;

            RangePrefix = string.Empty;
        }

        /// <summary>
        /// Clears only the two point values; the prefix stays, unlike in ResetRange.
        /// </summary>
        public void ResetPoint()
        {
            StoragePointValue = string.Empty;

            UiPointValue = string.Empty;
        }

        /// <summary>
        /// Clears the six range fields and also drops the prefix, which GetPrefix reads only for
        /// range types.
        /// </summary>
        public void ResetRange()
        {
            StorageRangeMinValue = string.Empty;

            StorageRangeMaxValue = string.Empty;

            RamRangeStepValue = string.Empty;

            UiRangeMinValue = string.Empty;

            UiRangeMaxValue = string.Empty;

            UiRangeStepValue = string.Empty;

            HasPrefix = false;

            RangePrefix = string.Empty;
        }

        /// <summary>
        /// 将数据库中的点转化为Model
        /// </summary>
        /// <param name="singleRange"></param>
        /// <returns></returns>
        public bool Range2ParamRangeDetail(string singleRange)
        {
            // Parses text in the format ParamRangeDetail2Range writes. Type is set from the comma
            // count first. The result is false for UnKnow, the fields then unchanged, and for the parts below.
            // A comma inside a value changes the part count.
            bool successFlag = true;
            string[] range = singleRange.Split(',');
            SetRangeType(singleRange);
            switch (Type)
            {
                case RangeType.Point:
                    // Substring(4) drops "RAM:". For example, "RAM:5, UI:Five" splits into "RAM:5"
                    // and " UI:Five", giving "5" and "Five". A part shorter than "RAM:" returns false.
                    if (range[0].Trim().Length < 4) return false;
                    StoragePointValue = range[0].Trim().Substring(4);
                    string uiPart = range[1].Trim();
                    int uiColonIndex = uiPart.IndexOf(':');
                    UiPointValue = uiPart.Substring(uiColonIndex + 1, uiPart.Length - uiColonIndex - 1);
                    break;
                case RangeType.Range:
                    // A range splits into five parts: RAM:[0,100],UI:[0,10],Step:1 gives RAM:[0,
                    // 100], UI:[0, 10] and Step:1. Substring(5) drops RAM:[ and Substring(4) drops
                    // UI:[, so both minimums are 0. The minimums are written before the bracket
                    // checks, so a later false return leaves them updated.
                    StorageRangeMinValue = range[0].Trim().Substring(5);
                    UiRangeMinValue = range[2].Trim().Substring(4);
                    // A max part without ']' gives -1 here and returns false.
                    int bracketIndex = range[1].Trim().IndexOf(']');
                    if (bracketIndex < 0) return false;
                    // The text before ']' is the maximum: 100 for RAM and 10 for UI in the
                    // example.
                    StorageRangeMaxValue = range[1].Trim().Substring(0, bracketIndex);
                    bracketIndex = range[3].Trim().IndexOf(']');
                    if (bracketIndex < 0) return false;
                    UiRangeMaxValue = range[3].Trim().Substring(0, bracketIndex);
                    string stepPart = range[4].Trim();
                    int stepColonIndex = stepPart.IndexOf(':');
                    // Everything after the first ':' is the step, 1 in the example. It goes only
                    // to RamRangeStepValue; UiRangeStepValue keeps its previous value.
                    RamRangeStepValue = range[4].Trim().Substring(stepColonIndex + 1, stepPart.Length - stepColonIndex - 1);
                    break;
                default:
                    successFlag = false;
                    break;
            }
            return successFlag;
        }


        /// <summary>
        /// 将数据库中的点转化为Model
        /// </summary>
        /// <param name="singleRange"></param>
        /// <returns></returns>
        public bool Range2ParamRangeDetail(string singleRange, int languageType)
        {
            // Parses like the single-argument overload and also stores languageType, but only
            // after a case has set all of its fields; an early false in the range case leaves
            // LanguageType unchanged.
            bool successFlag = true;
            string[] range = singleRange.Split(',');
            SetRangeType(singleRange);
            switch (Type)
            {
                case RangeType.Point:
                    StoragePointValue = range[0].Trim().Substring(4);
                    string uiPart = range[1].Trim();
                    int uiColonIndex = uiPart.IndexOf(':');
                    UiPointValue = uiPart.Substring(uiColonIndex + 1, uiPart.Length - uiColonIndex - 1);
                    LanguageType = languageType;
                    break;
                case RangeType.Range:
                    StorageRangeMinValue = range[0].Trim().Substring(5);
                    UiRangeMinValue = range[2].Trim().Substring(4);
                    int bracketIndex = range[1].Trim().IndexOf(']');
                    if (bracketIndex < 0) return false;
                    StorageRangeMaxValue = range[1].Trim().Substring(0, bracketIndex);
                    bracketIndex = range[3].Trim().IndexOf(']');
                    if (bracketIndex < 0) return false;
                    UiRangeMaxValue = range[3].Trim().Substring(0, bracketIndex);
                    string stepPart = range[4].Trim();
                    int stepColonIndex = stepPart.IndexOf(':');
                    RamRangeStepValue = range[4].Trim().Substring(stepColonIndex + 1, stepPart.Length - stepColonIndex - 1);
                    LanguageType = languageType;
                    break;
                default:
                    successFlag = false;
                    break;
            }
            return successFlag;
        }


        /// <summary>
        /// 将模型保存至数据库字段
        /// </summary>
        /// <returns></returns>
        public string ParamRangeDetail2Range()
        {
            // Any type other than Range, UnKnow included, is written in point form. Null values
            // concatenate as empty, so a range with nothing set gives RAM:[,],UI:[,],Step:. The
            // output parses back to the same type by comma count unless a value itself contains a
            // comma.
            string _range = "";
            string end = "";
            if (Type == RangeType.Range)
            {
                //范围类型值域描述
                string ramRange = "RAM:[" + StorageRangeMinValue + "," + StorageRangeMaxValue + "],";
                string uiRange = "UI:[" + UiRangeMinValue + "," + UiRangeMaxValue + "],";
                string step = "Step:" + RamRangeStepValue;
                _range = ramRange + uiRange + step + end;
            }
            else
            {
                string sPoint = "RAM:" + StoragePointValue + ",";
                string uiPoint = "UI:" + UiPointValue;
                _range = sPoint + uiPoint + end;
            }
            return _range;
        }


        /// <summary>
        /// 核对值域集合中是否存在不可识别的值域
        /// </summary>
        /// <param name="RangeValuelist"></param>
        /// <returns></returns>
        public List<DBService.DBData.DbDefaultRangeValue> CheckRangeValueList(List<DBService.DBData.DbDefaultRangeValue> RangeValuelist)
        {
            // A null list gives null, and an empty list gives an empty result.
            if (RangeValuelist == null)
                return null;
            List<DBService.DBData.DbDefaultRangeValue> result =
                new List<DBService.DBData.DbDefaultRangeValue>();
            // Each item is parsed into this same instance, so afterwards Type and the value fields
            // hold whatever the last parse left. The query is deferred and runs once, when the new
            // List copies it, collecting the items whose text fails to parse.
            var errorList = from x in RangeValuelist where !Range2ParamRangeDetail(x.RangeValue) select x;
            result.AddRange(new List<DBService.DBData.DbDefaultRangeValue>(errorList));
            return result;
        }

        /// <summary>
        /// 设置这个的类型
        /// </summary>
        /// <param name="singleRange"></param>
        public void SetRangeType(string singleRange)
        {
            // Only the comma count decides the type: one comma (two parts) is Point, four commas
            // (five parts) is Range, and anything else is UnKnow. An empty string splits into one
            // part, so it is UnKnow.
            string[] range = singleRange.Split(',');
            int length = range.Length;

            if (length == 2)
            {
                Type = RangeType.Point;
            }
            else if (length == 5)
            {
                Type = RangeType.Range;
            }
            else
            {
                Type = RangeType.UnKnow;
            }
        }


        /// <summary>
        /// 手动编辑的时候的点的空值或者空字符串
        /// </summary>
        /// <returns></returns>
        public bool EditRangeHasNullCheck()
        {
            string range = ParamRangeDetail2Range();
            // Set to true when the selected check finds a blank field. Those checks also null the
            // fields they cover, and the point check shows a warning box, so calling this changes
            // state.
            bool HasNull = false;
            // The generated text contains Step only for the Range type, so this picks the range
            // check. A point value that itself contains step in any letter case would also pick
            // it.
            if (range.Trim().ToLower().Contains("step"))
            {
                string mMin, mMax, uiMin, uiMax, ramStep;
                var isFilled = CheckRangeFieldNullOrEmpty(out mMin, out mMax, out uiMin, out uiMax, out ramStep);
                if (!isFilled)
                {
                    HasNull = true;
                }
            }
            else
            {
                string sPoint, uiPoint;
                var isFilled = CheckPointFieldNullOrEmpty(out sPoint, out uiPoint);
                if (!isFilled)
                {
                    HasNull = true;
                }
            }
            return HasNull;
        }

        /// <summary>
        /// 获取范围类型值域的前缀
        /// </summary>
        /// <returns></returns>
        public string GetPrefix()
        {
            // The prefix counts only for a Range that has HasPrefix set; a point type or a cleared
            // flag returns empty even if RangePrefix holds text.
            if (Type == RangeType.Range && HasPrefix)
            {
                return RangePrefix;
            }
            return string.Empty;
        }

        /// <summary>
        /// 删除范围中两边的空格
        /// </summary>
        /// <returns></returns>
        private void TrimProperties()
        {
            // Trims only when all six range fields, UiRangeStepValue included, are non-empty; if
            // any is null or empty, none is trimmed. Point values are never touched here.
            if (!string.IsNullOrEmpty(StorageRangeMinValue) && !string.IsNullOrEmpty(StorageRangeMaxValue) &&
                !string.IsNullOrEmpty(RamRangeStepValue) && !string.IsNullOrEmpty(UiRangeMinValue) &&
                !string.IsNullOrEmpty(UiRangeMaxValue) && !string.IsNullOrEmpty(UiRangeStepValue))
            {
                StorageRangeMinValue = StorageRangeMinValue.Trim();
                StorageRangeMaxValue = StorageRangeMaxValue.Trim();
                RamRangeStepValue = RamRangeStepValue.Trim();
                UiRangeMinValue = UiRangeMinValue.Trim();
                UiRangeMaxValue = UiRangeMaxValue.Trim();
                UiRangeStepValue = UiRangeStepValue.Trim();
            }
        }

        /// <summary>
        /// Tests five range fields, not UiRangeStepValue, with IsNullOrWhiteSpace, so all-space
        /// values count as empty; unlike the private check, it changes nothing.
        /// </summary>
        public bool CheckRangeHasNullOrEmpty()
        {
            if (string.IsNullOrWhiteSpace(StorageRangeMinValue) ||
                string.IsNullOrWhiteSpace(StorageRangeMaxValue) ||
                string.IsNullOrWhiteSpace(UiRangeMinValue) ||
                string.IsNullOrWhiteSpace(UiRangeMaxValue) ||
                string.IsNullOrWhiteSpace(RamRangeStepValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if either point value is null, empty or whitespace, without clearing fields
        /// or showing a message.
        /// </summary>
        public bool CheckPointHasNullOrEmpty()
        {
            if (string.IsNullOrWhiteSpace(StoragePointValue) ||
                string.IsNullOrWhiteSpace(UiPointValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the five text fields to the out values before testing, so callers get the
        /// original values even when the fields are nulled afterwards. On a blank field, all six
        /// range fields, UiRangeStepValue too, become null and the method returns false.
        /// </summary>
        private bool CheckRangeFieldNullOrEmpty(out string mMin, out string mMax, out string uiMin, out string uiMax, out string ramStep)
        {
            mMin = StorageRangeMinValue;
            mMax = StorageRangeMaxValue;
            uiMin = UiRangeMinValue;
            uiMax = UiRangeMaxValue;
            ramStep = RamRangeStepValue;
            if (string.IsNullOrWhiteSpace(mMin) || string.IsNullOrWhiteSpace(mMax) ||
                string.IsNullOrWhiteSpace(uiMin) || string.IsNullOrWhiteSpace(uiMax) ||
                string.IsNullOrWhiteSpace(ramStep))
            {
                StorageRangeMinValue = null;
                StorageRangeMaxValue = null;
                UiRangeMinValue = null;
                UiRangeMaxValue = null;
                UiRangeStepValue = null;
                RamRangeStepValue = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies both point values out. If either is blank, it shows a modal warning box that
        /// blocks until dismissed, then nulls both fields and returns false.
        /// </summary>
        private bool CheckPointFieldNullOrEmpty(out string storagePointValue, out string uiPointValue)
        {
            storagePointValue = StoragePointValue;
            uiPointValue = UiPointValue;
            if (string.IsNullOrWhiteSpace(storagePointValue) || string.IsNullOrWhiteSpace(uiPointValue))
            {
                System.Windows.Forms.MessageBox.Show("内容不能为空", "保存错误", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                StoragePointValue = null;
                UiPointValue = null;
                return false;
            }
            return true;
        }

        #endregion

        #region V2
        /// <summary>
        /// Compares type, prefix flag, prefix, language and all value fields one by one;
        /// RangeValuId and DifVersion are not compared. Strings use ordinal ==, so null and empty
        /// differ: a null and an empty UiRangeStepValue make two otherwise identical entries
        /// unequal.
        /// </summary>
        public bool Equal(ParamRangeDetail paramRange)
        {
            if (paramRange == null)
            {
                return false;
            }

            if (HasPrefix != paramRange.HasPrefix)
            {
                return false;
            }

            if (LanguageType != paramRange.LanguageType)
            {
                return false;
            }

            if (RamRangeStepValue != paramRange.RamRangeStepValue)
            {
                return false;
            }

            if (RangePrefix != paramRange.RangePrefix)
            {
                return false;
            }

            if (StoragePointValue != paramRange.StoragePointValue)
            {
                return false;
            }

            if (StorageRangeMaxValue != paramRange.StorageRangeMaxValue)
            {
                return false;
            }

            if (StorageRangeMinValue != paramRange.StorageRangeMinValue)
            {
                return false;
            }

            if (Type != paramRange.Type)
            {
                return false;
            }

            if (UiPointValue != paramRange.UiPointValue)
            {
                return false;
            }

            if (UiRangeMaxValue != paramRange.UiRangeMaxValue)
            {
                return false;
            }

            if (UiRangeMinValue != paramRange.UiRangeMinValue)
            {
                return false;
            }

            if (UiRangeStepValue != paramRange.UiRangeStepValue)
            {
                return false;
            }

            return true;
        }


        #endregion
    }
}
