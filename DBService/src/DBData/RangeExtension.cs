/*
 * Observable row for one range entry of a parameter. It carries the entry's range id, language
 * type, index and value text, plus the block and folder names it sits under. CreateRangeExtensions
 * builds these rows from a ParamErrorData: it gathers the parameter's range entries and parses
 * each with ParamRangeDetail.Range2ParamRangeDetail. It keeps only Point ranges whose UiPointValue
 * RegexHelper.IsNumericOrSymbol rejects. Location names are copied from the ParamErrorData, and
 * range details from each entry.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.Services;

namespace DBService.DBData
{
    /// <summary>
    /// 范围拆分数据
    /// </summary>
    public class RangeExtension : XmlStudioPropertyChanged
    {
        private DBParam _dbParam;
        public DBParam DBParam
        {
            get
            {
                return _dbParam;
            }
            set
            {
                _dbParam = value;
                RaisePropertyChanged("DBParam");
            }
        }
        private int _rangeId;
        public int RangeId
        {
            get { return _rangeId; }
            set
            {
                _rangeId = value;
                RaisePropertyChanged("RangeId");
            }
        }
        private int _languageType;
        public int LanguageType
        {
            get { return _languageType; }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
            }

        }
        private string _strBlockName;
        public string StrBlockName
        {
            set
            {
                _strBlockName = value;
                RaisePropertyChanged(() => StrBlockName);
            }

            get { return _strBlockName; }
        }
        /// <summary>
        /// 参数在当前区域所在索引
        /// </summary>
        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }

        }
        private string _rangeValue;
        public string RangeValue
        {
            get { return _rangeValue; }
            set
            {
                _rangeValue = value;
                RaisePropertyChanged("RangeValue");
            }

        }

        /// <summary>
        /// CreateRangeExtensions never sets this, so it stays null unless a caller assigns it.
        /// </summary>
        private string _ramValue;
        public string RamValue
        {
            get { return _ramValue; }
            set
            {
                _ramValue = value;
                RaisePropertyChanged("RamValue");
            }

        }

        private string _firstFloderName;
        public string FirstFloderName
        {
            get { return _firstFloderName; }
            set
            {
                _firstFloderName = value;
                RaisePropertyChanged("FirstFloderName");
            }

        }

        private string _secondFloderNamee;
        public string SecondFloderName
        {
            get { return _secondFloderNamee; }
            set
            {
                _secondFloderNamee = value;
                RaisePropertyChanged("SecondFloderName");
            }

        }


        /// <summary>
        /// 尽提取范围值中带%的值，方便客户检查
        /// </summary>
        public static List<RangeExtension> CreateRangeExtensions(ParamErrorData paramErrorData)
        {
            var rangeExtensions = new List<RangeExtension>();
            var rangeValues = new List<DbDefaultRangeValue>();
            // RangeCns entries come before RangeIxsanix entries, so the result keeps that order.
            // DbParam and both lists must be non-null, because AddRange throws on null.
            rangeValues.AddRange(paramErrorData.DbParam.RangeCns);
            rangeValues.AddRange(paramErrorData.DbParam.RangeIxsanix);
            foreach (var item in rangeValues)
            {
                var paramRangeValue = new ParamRangeDetail();
                // Entries whose parse returns false are skipped. A fresh ParamRangeDetail is made
                // for each entry, so parse results never carry over between entries.
                if (paramRangeValue.Range2ParamRangeDetail(item.RangeValue, 1))
                {
                    // Ranges of any type other than Point are dropped, as are point values that
                    // IsNumericOrSymbol accepts.
                    if (paramRangeValue.Type == ParamRangeDetail.RangeType.Point && !RegexHelper.IsNumericOrSymbol(paramRangeValue.UiPointValue))
                    {
                        // The constructor sets DBParam first. The initializer then copies RangeId
                        // from DefaultRangeValuId, and LanguageType and Index from the entry.
                        rangeExtensions.Add(new RangeExtension(paramErrorData.DbParam)
                        {
                            RangeValue = paramRangeValue.UiPointValue,
                            StrBlockName = paramErrorData.StrBlockName,
                            FirstFloderName = paramErrorData.FirstFloderName,
                            SecondFloderName = paramErrorData.SecondFloderName,
                            RangeId = item.DefaultRangeValuId,
                            LanguageType = item.LanguageType,
                            Index = item.Index
                        });
                    }
                }
            }

            return rangeExtensions;
        }


        public RangeExtension(DBParam param)
        {
            DBParam = param;
        }

        /// <summary>
        /// Leaves DBParam null; every other property keeps its default until assigned.
        /// </summary>
        public RangeExtension()
        {
        }
    }


}
