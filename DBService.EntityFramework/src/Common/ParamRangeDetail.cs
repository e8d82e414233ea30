/*
 * Keeps one parameter value in two text layouts and converts between them: a point, "RAM:x,UI:y",
 * and a range, "RAM:[min,max],UI:[min,max],Step:s". Range2ParamRangeDetail splits such text on
 * commas, and SetRangeType sets Type from the number of parts, so parsing overwrites the
 * instance's earlier values. ParamRangeDetail2Range, Model2Range and Model2Single build the text
 * again from the properties, and Type picks which layout ParamRangeDetail2Range writes. The check
 * helpers can change state as well as report it: they null fields when a value is blank, and the
 * point check also shows a warning dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DBService.DBData;

namespace DBService.Common
{
    /// <summary>
    /// Every value lives in a property whose setter calls RaisePropertyChanged from the base class,
    /// so bound views see parse and reset results.
    /// </summary>
    public class ParamRangeDetail : XmlStudioPropertyChanged
    {
        /// <summary>
        /// This is the only limit that CheckIsRangeOverLength uses, and it is inclusive: text of
        /// exactly 256 characters does not count as over.
        /// </summary>
        const int RangeMaxLen = 256;

        /// <summary>
        /// Setters call RaisePropertyChanged without comparing against the old value, so assigning
        /// an identical value still raises a notification.
        /// </summary>
        public int RangeValuId { get { return _rangeValuId; } set { _rangeValuId = value; RaisePropertyChanged("RangeValuId"); } }
        public RangeType Type { get { return _type; } set { _type = value; RaisePropertyChanged(() => Type); } }
        public bool HasPrefix { get { return _hasPrefix; } set { _hasPrefix = value; RaisePropertyChanged(() => HasPrefix); } }
        public string RangePrefix { get { return _rangePrefix; } set { _rangePrefix = value; RaisePropertyChanged(() => RangePrefix); } }
        public int LanguageType { get { return _languageType; } set { _languageType = value; RaisePropertyChanged("LanguageType"); } }
        public int DifVersion { get { return _difVersion; } set { _difVersion = value; RaisePropertyChanged("DifVersion"); } }
        public string UiPointValue { get { return _uiPointValue; } set { _uiPointValue = value; RaisePropertyChanged("UiPointValue"); } }
        public string StoragePointValue { get { return _storagePointValue; } set { _storagePointValue = value; RaisePropertyChanged("StoragePointValue"); } }
        public string UiRangeMinValue { get { return _uiRangeMinValue; } set { _uiRangeMinValue = value; RaisePropertyChanged("UiRangeMinValue"); } }
        public string StorageRangeMinValue { get { return _storageRangeMinValue; } set { _storageRangeMinValue = value; RaisePropertyChanged("StorageRangeMinValue"); } }
        public string UiRangeMaxValue { get { return _uiRangeMaxValue; } set { _uiRangeMaxValue = value; RaisePropertyChanged("UiRangeMaxValue"); } }
        public string StorageRangeMaxValue { get { return _storageRangeMaxValue; } set { _storageRangeMaxValue = value; RaisePropertyChanged("StorageRangeMaxValue"); } }
        /// <summary>
        /// RamRangeStepValue is the step that is read from and written to text; UiRangeStepValue
        /// below is never filled by parsing or written out, only reset, trimmed, nulled and
        /// compared.
        /// </summary>
        public string RamRangeStepValue { get { return _ramRangeStepValue; } set { _ramRangeStepValue = value; RaisePropertyChanged(() => RamRangeStepValue); } }
        public string UiRangeStepValue { get { return _uiRangeStepValue; } set { _uiRangeStepValue = value; RaisePropertyChanged("UiRangeStepValue"); } }

        private int _rangeValuId;
        private RangeType _type;
        private bool _hasPrefix;
        private string _rangePrefix;
        private int _languageType;
        private int _difVersion;
        private string _uiPointValue;
        private string _storagePointValue;
        private string _uiRangeMinValue;
        private string _storageRangeMinValue;
        private string _uiRangeMaxValue;
        private string _storageRangeMaxValue;
        private string _ramRangeStepValue;
        private string _uiRangeStepValue;

        /// <summary>
        /// SetRangeType chooses Point for two comma-separated parts, Range for five, and UnKnow
        /// otherwise; ParamRangeDetail2Range writes every non-Range value in point form.
        /// </summary>
        public enum RangeType
        {
            Point = 0,
            Range = 1,
            UnKnow = 16
        }

        /// <summary>
        /// 得到完整的模型界面上的格式
        /// </summary>
        /// <returns></returns>
        public string Model2Range()
        {
            // Trimming runs before the blank check and changes the properties in place, but only
            // when all six range fields are non-empty.
            this.TrimProperties();
            string mMin, mMax, uiMin, uiMax, ramStep;
            // If any of the five checked values is blank, all six range fields are set to null, so
            // a failed call clears this instance's range data.
            bool rangeFieldNotNullOrEmpty = CheckRangeFieldNullOrEmpty(out mMin, out mMax, out uiMin, out uiMax, out ramStep);

            if (!rangeFieldNotNullOrEmpty)
            {
                return string.Empty;
            }

            string label = "";
            // With min "0", max "100", UI "0" and "10", step "1", the result is
            // "RAM:[0,100],UI:[0,10],Step:1", the same layout that Range2ParamRangeDetail parses
            // back into five parts.
            string storageAddr = "RAM:[" + mMin + "," + mMax + "],";
            string uiDisplayAddr = "UI:[" + uiMin + "," + uiMax + "],";
            string stepValueAddr = "Step:" + ramStep;

            string r = storageAddr + uiDisplayAddr + stepValueAddr + label;
            return r;
        }

        /// <summary>
        /// 得到完整的模型界面上,OPT的格式
        /// </summary>
        /// <returns></returns>
        public string Model2Single()
        {
            // TrimProperties trims only range fields, so point values reach the check untrimmed,
            // though whitespace-only values still count as blank.
            this.TrimProperties();
            string storagePointValue;
            string uiPointValue;
            // A blank point value shows a warning dialog and nulls both point properties before
            // this returns an empty string.
            bool pointValueNotNullOrEmpty = CheckPointFieldNullOrEmpty(out storagePointValue, out uiPointValue);

            if (!pointValueNotNullOrEmpty)
            {
                return string.Empty;
            }

            string label = "";
            // For example, storage "10" and UI "1" give "RAM:10,UI:1".
            string storageAddr = "RAM:" + storagePointValue + ",";
            string uiDisplayAddr = "UI:" + uiPointValue;

            string r = storageAddr + uiDisplayAddr + label;
            return r;
        }

        /// <summary>
        /// A null argument throws NullReferenceException because Length is read directly.
        /// </summary>
        public bool CheckIsRangeOverLength(string range)
        {
            if (range.Length > RangeMaxLen)
                return true;
            return false;
        }

        /// <summary>
        /// Does the same as ResetPoint plus ResetRange together; Type, LanguageType, DifVersion and
        /// RangeValuId are left unchanged.
        /// </summary>
        public void ResetProperty()
        {
            this.StoragePointValue = string.Empty;
            this.UiPointValue = string.Empty;
            this.StorageRangeMinValue = string.Empty;
            this.StorageRangeMaxValue = string.Empty;
            this.RamRangeStepValue = string.Empty;
            this.UiRangeMinValue = string.Empty;
            this.UiRangeMaxValue = string.Empty;
            this.UiRangeStepValue = string.Empty;
            this.HasPrefix = false;
            this.RangePrefix = string.Empty;
        }

        /// <summary>
        /// Unlike ResetRange, this leaves HasPrefix and RangePrefix unchanged.
        /// </summary>
        public void ResetPoint()
        {
            this.StoragePointValue = string.Empty;
            this.UiPointValue = string.Empty;
        }

        public void ResetRange()
        {
            this.StorageRangeMinValue = string.Empty;
            this.StorageRangeMaxValue = string.Empty;
            this.RamRangeStepValue = string.Empty;
            this.UiRangeMinValue = string.Empty;
            this.UiRangeMaxValue = string.Empty;
            this.UiRangeStepValue = string.Empty;
            this.HasPrefix = false;
            this.RangePrefix = string.Empty;
        }

        /// <summary>
        /// 根据模型界面上的格式,解析出用于显示的Range值
        /// </summary>
        /// <param name="singleRange"></param>
        /// <returns></returns>
        public bool Range2ParamRangeDetail(string singleRange)
        {
            bool isSucceed = true;

            // "RAM:[0000,0000],UI:[00,00],Step:00" splits into "RAM:[0000", "0000]", "UI:[00",
            // "00]" and "Step:00"; "RAM:0000,UI:00" splits into two parts.
            string[] splitRange = singleRange.Split(',');
            // Type is set even when the text turns out to be unknown, so a failed parse still
            // changes Type.
            SetRangeType(singleRange);
            int indexOfSplitSymbol;
            if (this.Type == RangeType.Point) //Point TH,0000,00
            {
                // Drops a fixed four characters ("RAM:"); a part shorter than that returns false.
                if (splitRange[0].Trim().Length < 4) return false;
                // "RAM:0000" becomes "0000".
                this.StoragePointValue = splitRange[0].Trim().Substring(4);

                string uiValue = splitRange[1].Trim();
                indexOfSplitSymbol = uiValue.IndexOf(":");
                // For "UI:00" the colon is at index 2, so Substring(3, 2) gives "00"; without a
                // colon IndexOf returns -1 and the whole part is kept.
                this.UiPointValue = uiValue.Substring(indexOfSplitSymbol + 1, uiValue.Length - indexOfSplitSymbol - 1);
            }
            else if (this.Type == RangeType.Range) // Range TH,[0000,0000],[00,00],Step:00
            {
                // "RAM:[0000" minus five characters gives "0000", and "UI:[00" minus four gives
                // "00"; shorter parts throw ArgumentOutOfRangeException.
                this.StorageRangeMinValue = splitRange[0].Trim().Substring(5);
                this.UiRangeMinValue = splitRange[2].Trim().Substring(4);

                // A max part without ']' gives -1 here and returns false.
                int indexOfSplitRangeSymbol = splitRange[1].Trim().IndexOf("]");
                if (indexOfSplitRangeSymbol < 0) return false;
                // "0000]" has ']' at index 4, so the max becomes "0000".
                this.StorageRangeMaxValue = splitRange[1].Trim().Substring(0, indexOfSplitRangeSymbol);
                indexOfSplitRangeSymbol = splitRange[3].Trim().IndexOf("]");
                if (indexOfSplitRangeSymbol < 0) return false;
                this.UiRangeMaxValue = splitRange[3].Trim().Substring(0, indexOfSplitRangeSymbol);

                string step = splitRange[4].Trim();
                indexOfSplitSymbol = step.IndexOf(":");
                // "Step:00" has its colon at index 4, so Substring(5, 2) gives "00".
                this.RamRangeStepValue = splitRange[4].Trim().Substring(indexOfSplitSymbol + 1, step.Length - indexOfSplitSymbol - 1);
            }
            else
            {
                // Only Type changes here; every value property keeps what it held before.
                isSucceed = false;
            }

            return isSucceed;
        }

        /// <summary>
        /// 根据模型界面上的格式,解析出用于显示的Range值
        /// </summary>
        /// <param name="singleRange"></param>
        /// <returns></returns>
        public bool Range2ParamRangeDetail(string singleRange, int languageType)
        {
            // The parse is the same as the single-argument overload, and LanguageType is stored
            // only after a Point or Range branch has filled its fields.
            bool isSucceed = true;

            string[] splitRange = singleRange.Split(',');
            SetRangeType(singleRange);
            int indexOfSplitSymbol;
            if (this.Type == RangeType.Point) //Point TH,0000,00
            {
                this.StoragePointValue = splitRange[0].Trim().Substring(4);

                string uiValue = splitRange[1].Trim();
                indexOfSplitSymbol = uiValue.IndexOf(":");
                this.UiPointValue = uiValue.Substring(indexOfSplitSymbol + 1, uiValue.Length - indexOfSplitSymbol - 1);
                // If an earlier Substring throws, this line is never reached and LanguageType
                // keeps its previous value.
                this.LanguageType = languageType;
            }
            else if (this.Type == RangeType.Range) // Range TH,[0000,0000],[00,00],Step:00
            {
                this.StorageRangeMinValue = splitRange[0].Trim().Substring(5);
                this.UiRangeMinValue = splitRange[2].Trim().Substring(4);

                int indexOfSplitRangeSymbol = splitRange[1].Trim().IndexOf("]");
                if (indexOfSplitRangeSymbol < 0) return false;
                this.StorageRangeMaxValue = splitRange[1].Trim().Substring(0, indexOfSplitRangeSymbol);
                indexOfSplitRangeSymbol = splitRange[3].Trim().IndexOf("]");
                if (indexOfSplitRangeSymbol < 0) return false;
                this.UiRangeMaxValue = splitRange[3].Trim().Substring(0, indexOfSplitRangeSymbol);

                string step = splitRange[4].Trim();
                indexOfSplitSymbol = step.IndexOf(":");
                this.RamRangeStepValue = splitRange[4].Trim().Substring(indexOfSplitSymbol + 1, step.Length - indexOfSplitSymbol - 1);
                this.LanguageType = languageType;
            }
            else
            {
                // Unknown text leaves LanguageType unchanged.
                isSucceed = false;
            }

            return isSucceed;
        }

        /// <summary>
        /// 根据显示的Range值,生成模型界面上的格式
        /// </summary>
        /// <returns></returns>
        public string ParamRangeDetail2Range()
        {
            string appendValue = string.Empty;

            string convertString = string.Empty;
            // Type decides the layout; with null fields the concatenation writes empty text, so a
            // reset point gives "RAM:,UI:".
            if (this.Type == RangeType.Range) // Range TH,[0000,0000],[00,00],Step:00
            {
                // Storage min "0" and max "9", UI min "0" and max "5", step "1" give
                // "RAM:[0,9],UI:[0,5],Step:1".
                string storageRangMin = "RAM:[" + this.StorageRangeMinValue + ",";
                string storageRangMax = this.StorageRangeMaxValue + "],";
                string uiRangMin = "UI:[" + this.UiRangeMinValue + ",";
                string uiRangMax = this.UiRangeMaxValue + "],";
                string rangeStep = "Step:" + RamRangeStepValue;

                convertString = storageRangMin + storageRangMax + uiRangMin + uiRangMax + rangeStep + appendValue;
                return convertString;
            }
            else //Point TH,0000,00
            {
                string storageValue = "RAM:" + this.StoragePointValue + ",";
                string uiValue = "UI:" + this.UiPointValue;
                convertString = storageValue + uiValue + appendValue;
                return convertString;
            }
        }

        /// <summary>
        /// Parses every item into this same instance, so its fields end up holding the last item
        /// that parsed. Returns the items that fail to parse, such as those whose comma count is
        /// neither 2 nor 5. A malformed item
        /// that throws stops the whole check.
        /// </summary>
        public List<DbDefaultRangeValue> CheckRangeValueList(List<DbDefaultRangeValue> RangeValuelist)
        {
            // A null list gives null, not an empty list; when every item parses, the result is an
            // empty list.
            if (RangeValuelist == null) return null;

            var bad = new List<DbDefaultRangeValue>();

            //一般情况下, 出现较多的非正常数据.  把正常的数据去掉, 剩余的是非正常数据.
            IEnumerable<DbDefaultRangeValue> badRangeValues = RangeValuelist.Where(
                x => !Range2ParamRangeDetail(x.RangeValue));
            // Where is lazy, so the parsing, and the resulting changes to this instance, happen
            // when this List constructor enumerates the query.
            bad.AddRange(new List<DbDefaultRangeValue>(badRangeValues));
            return bad;
        }

        /// <summary>
        /// 设置当前Range的类型,Point Or Range
        /// </summary>
        /// <param name="singleRange"></param>
        public void SetRangeType(string singleRange)
        {
            // "RAM:1,UI:2" gives two parts and Point; "RAM:[0,9],UI:[0,9],Step:1" gives five and
            // Range; an empty string gives one part and UnKnow.
            string[] splitRange = singleRange.Split(',');
            int count = splitRange.Length;
            if (count == 2)
            {
                this.Type = RangeType.Point;
            }
            else if (count == 5)
            {
                this.Type = RangeType.Range;
            }
            else
            {
                this.Type = RangeType.UnKnow;
            }
        }

        /// <summary>
        /// 检测编辑区域中,是否存在空的内容
        /// </summary>
        /// <returns></returns>
        public bool EditRangeHasNullCheck()
        {
            // The text is rebuilt only to pick which check to run, because the Range layout always
            // contains "Step:".
            string paramAddr = this.ParamRangeDetail2Range();
            bool isFailed = false;

            string mMin, mMax, uiMin, uiMax, ramStep;
            bool isOk;
            // The lowercase compare matches "Step" however it is cased.
            if (paramAddr.Trim().ToLower().Contains("step"))
            {
                // This check nulls all range fields when one is blank, so a failed check also
                // clears the edit data.
                isOk = CheckRangeFieldNullOrEmpty(out mMin, out mMax, out uiMin, out uiMax, out ramStep);
                if (!isOk) isFailed = true;
            }
            else
            {
                string storagePointValue, uiPointValue;
                // This path can show the warning dialog and null both point values.
                isOk = CheckPointFieldNullOrEmpty(out storagePointValue, out uiPointValue);
                if (!isOk) isFailed = true;
            }
            // True means a blank was found, the opposite sense of the two helpers called above.
            return isFailed;
        }

        /// <summary>
        /// 检测Range的属性是否存在空值的情况
        /// </summary>
        /// <returns></returns>
        public bool CheckRangeHasNullOrEmpty()
        {
            // This is a read-only counterpart of CheckRangeFieldNullOrEmpty: it checks the same
            // five fields, treats whitespace as blank, and changes nothing.
            if (string.IsNullOrWhiteSpace(this.StorageRangeMinValue) || string.IsNullOrWhiteSpace(this.StorageRangeMaxValue)
                || string.IsNullOrWhiteSpace(this.UiRangeMinValue) || string.IsNullOrWhiteSpace(this.UiRangeMaxValue)
                || string.IsNullOrWhiteSpace(this.RamRangeStepValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 检测Point的属性是否存在空值的情况
        /// </summary>
        /// <returns></returns>
        public bool CheckPointHasNullOrEmpty()
        {
            // Read-only: unlike CheckPointFieldNullOrEmpty, it shows no dialog and nulls nothing.
            if (string.IsNullOrWhiteSpace(this.StoragePointValue)
                 || string.IsNullOrWhiteSpace(this.UiPointValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取Range的前缀
        /// </summary>
        /// <returns></returns>
        public string GetPrefix()
        {
            // A stored RangePrefix is returned only for Range values with HasPrefix set; in every
            // other case the result is an empty string.
            if (this.Type == RangeType.Range)
            {
                if (HasPrefix)
                {
                    return this.RangePrefix;
                }
            }

            return string.Empty;
        }

        private void TrimProperties()
        {
            // All six range fields, including UiRangeStepValue, must be non-null and non-empty
            // before any is trimmed; a whitespace-only value passes this test and becomes "" after
            // trimming.
            if (string.IsNullOrEmpty(this.StorageRangeMinValue)
                || string.IsNullOrEmpty(this.StorageRangeMaxValue)
                || string.IsNullOrEmpty(this.RamRangeStepValue)
                || string.IsNullOrEmpty(this.UiRangeMinValue)
                || string.IsNullOrEmpty(this.UiRangeMaxValue)
                || string.IsNullOrEmpty(this.UiRangeStepValue))
            {
            }
            else
            {
                this.StorageRangeMinValue = this.StorageRangeMinValue.Trim();
                this.StorageRangeMaxValue = this.StorageRangeMaxValue.Trim();
                this.RamRangeStepValue = this.RamRangeStepValue.Trim();
                this.UiRangeMinValue = this.UiRangeMinValue.Trim();
                this.UiRangeMaxValue = this.UiRangeMaxValue.Trim();
                this.UiRangeStepValue = this.UiRangeStepValue.Trim();
            }
        }

        /// <summary>
        /// 检测Range的属性是否为空,如果为空,则置为NULL
        /// </summary>
        /// <param name="mMin"></param>
        /// <param name="mMax"></param>
        /// <param name="uiMin"></param>
        /// <param name="uiMax"></param>
        /// <param name="ramStep"></param>
        /// <returns></returns>
        private bool CheckRangeFieldNullOrEmpty(out string mMin, out string mMax, out string uiMin, out string uiMax, out string ramStep)
        {
            // The out values are copied before any nulling, so the caller receives the values as
            // they were, even when the check fails.
            mMin = this.StorageRangeMinValue;
            mMax = this.StorageRangeMaxValue;
            uiMin = this.UiRangeMinValue;
            uiMax = this.UiRangeMaxValue;
            ramStep = this.RamRangeStepValue;
            if (string.IsNullOrWhiteSpace(mMin) || string.IsNullOrWhiteSpace(mMax)
                || string.IsNullOrWhiteSpace(uiMin) || string.IsNullOrWhiteSpace(uiMax)
                || string.IsNullOrWhiteSpace(ramStep))
            {
                this.StorageRangeMinValue = null;
                this.StorageRangeMaxValue =null;
                this.UiRangeMinValue = null;
                this.UiRangeMaxValue = null;
                // UiRangeStepValue is nulled too, although it is not one of the checked values.
                this.UiRangeStepValue = null;
                this.RamRangeStepValue = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测Point的属性是否为空,如果为空,则置为NULL
        /// </summary>
        /// <param name="storagePointValue"></param>
        /// <param name="uiPointValue"></param>
        /// <returns></returns>
        private bool CheckPointFieldNullOrEmpty(out string storagePointValue, out string uiPointValue)
        {
            storagePointValue = this.StoragePointValue;
            uiPointValue = this.UiPointValue;
            if (string.IsNullOrWhiteSpace(storagePointValue) || string.IsNullOrWhiteSpace(uiPointValue))
            {
                // This modal dialog is reached from Model2Single and EditRangeHasNullCheck, so
                // both can show UI while validating.
                MessageBox.Show("内容不能为空", "保存错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);


                this.StoragePointValue = null;
                this.UiPointValue = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares twelve values: HasPrefix, LanguageType, Type and nine strings; RangeValuId and
        /// DifVersion are not compared, and because == compares strings by value, null and "" count
        /// as different.
        /// </summary>
        public bool Equal(ParamRangeDetail paramRange)
        {
            if (paramRange == null)
                return false;
            if (HasPrefix != paramRange.HasPrefix)
                return false;
            if (LanguageType != paramRange.LanguageType)
                return false;
            if (RamRangeStepValue != paramRange.RamRangeStepValue)
                return false;
            if (RangePrefix != paramRange.RangePrefix)
                return false;
            if (StoragePointValue != paramRange.StoragePointValue)
                return false;
            if (StorageRangeMaxValue != paramRange.StorageRangeMaxValue)
                return false;
            if (StorageRangeMinValue != paramRange.StorageRangeMinValue)
                return false;
            if (Type != paramRange.Type)
                return false;
            if (UiPointValue != paramRange.UiPointValue)
                return false;
            if (UiRangeMaxValue != paramRange.UiRangeMaxValue)
                return false;
            if (UiRangeMinValue != paramRange.UiRangeMinValue)
                return false;
            if (UiRangeStepValue != paramRange.UiRangeStepValue)
                return false;

            return true;
        }

    }
}
