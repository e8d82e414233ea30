/*
 * Holds one default range entry for a parameter: ids, a language type, a range value string with
 * its prefix, a version and an index, all with change notifications. An entry can be built from a
 * DbModelNumberRangeGroupLink, copied field by field, and compared by value through Equals.
 * GetPointRamString reads the part of RangeValue before its first comma.
 */
#region

using DBService.Common;
using DBService.DBData;

#endregion

namespace DBService.DBData
{
    /// <summary>
    ///     默认值范围
    /// </summary>
    public class DbDefaultRangeValue : XmlStudioPropertyChanged
    {
        private int _defaultRangeValuId; //Set默认值参数Id
        private int _sourceType; //数据来源
        private int _languageType; //LanguageType
        private string _rangeValue; //范围值
        private int _paramId;
        private string _rangePrefix; //范围前缀
        private int _index; //索引
        private int _difVersion;//文件版本

        /// <summary>
        /// SetId
        /// </summary>
        public int DefaultRangeValuId
        {
            get { return _defaultRangeValuId; }
            set
            {
                _defaultRangeValuId = value;
                RaisePropertyChanged("DefaultRangeValuId");
            }
        }  //Set默认值参数Id

        /// <summary>
        /// 数据来源
        /// </summary>
        public int SourceType
        {
            get { return _sourceType; }
            set
            {
                _sourceType = value;
                RaisePropertyChanged("SourceType");
            }
        }

        /// <summary>
        /// 参数Id
        /// </summary>
        public int ParamId
        {
            get { return _paramId; }
            set
            {
                _paramId = value;
                RaisePropertyChanged("ParamId");
            }
        }

        /// <summary>
        /// LanguageType
        /// </summary>
        public int LanguageType
        {
            get { return _languageType; }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
            }
        }  //LanguageType
        /// <summary>
        /// 范围值
        /// </summary>
        public string RangeValue
        {
            get { return _rangeValue; }
            set
            {
                _rangeValue = value;
                RaisePropertyChanged("RangeValue");
            }
        }  //范围值

        /// <summary>
        /// 范围前缀
        /// </summary>
        public string RangePrefix
        {
            get { return _rangePrefix; }
            set
            {
                _rangePrefix = value;
                this.RaisePropertyChanged(() => RangePrefix);
            }
        }  //范围前缀

        /// <summary>
        /// 差异版本号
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
        /// 索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DbDefaultRangeValue()
        {
            // SourceType is already 0 by default, but setting it here still raises a change
            // notification.
            SourceType = 0;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="modelNumberRange"></param>
        public DbDefaultRangeValue(DbModelNumberRangeGroupLink modelNumberRange)
        {
            // The link's ModelNumberRangeGroupLinkId becomes DefaultRangeValuId and its Prefix
            // becomes RangePrefix. DifVersion, SourceType and Index start at 0 whatever the link
            // holds, and a null link throws NullReferenceException.
            DefaultRangeValuId = modelNumberRange.ModelNumberRangeGroupLinkId;
            LanguageType = modelNumberRange.LanguageType;
            ParamId = modelNumberRange.ParamId;
            RangeValue = modelNumberRange.RangeValue;
            RangePrefix = modelNumberRange.Prefix;
            DifVersion = 0;
            SourceType = 0;
            Index = 0;
        }

        /// <summary>
        /// Value equality over LanguageType, DefaultRangeValuId, ParamId, RangePrefix, RangeValue
        /// and DifVersion, where the first difference returns false. Strings are compared with ==,
        /// which is ordinal and case-sensitive, so two null prefixes count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
           

            // Any object that is not a DbDefaultRangeValue, including null, is unequal.
            var other = obj as DbDefaultRangeValue;

            if (other == null)
            {
                return false;
            }

          
            if (LanguageType != other.LanguageType)
            {
                return false;
            }

            if (DefaultRangeValuId != other.DefaultRangeValuId)
            {
                return false;
            }

            if (ParamId != other.ParamId)
            {
                return false;
            }

            if (RangePrefix != other.RangePrefix)
            {
                return false;
            }

            if (RangeValue != other.RangeValue)
            {
                return false;
            }

            if (DifVersion != other.DifVersion)
            {
                return false;
            }

            //SourceType 和 Index不比较
            return true;

        }

        /// <summary>
        /// 拷贝一个默认范围值
        /// </summary>
        /// <param name="sourceRangeValue"></param>
        public void Copy(DbDefaultRangeValue sourceRangeValue)
        {
            // Unlike Equals, Copy also transfers SourceType and Index, so after Copy every field
            // matches the source.
            DefaultRangeValuId = sourceRangeValue.DefaultRangeValuId;
            LanguageType = sourceRangeValue.LanguageType;
            ParamId = sourceRangeValue.ParamId;
            RangeValue = sourceRangeValue.RangeValue;
            RangePrefix = sourceRangeValue.RangePrefix;
            DifVersion = sourceRangeValue.DifVersion;
            SourceType = sourceRangeValue.SourceType;
            Index = sourceRangeValue.Index;
        }

        /// <summary>
        /// 获取点阵RAM的描述
        /// </summary>
        /// <returns>点阵RAM的描述</returns>
        public string GetPointRamString()
        {
            // RangeValue must contain a comma: with none, IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException. Only the first comma counts, so "A,B,C" returns "A".
            var indexOfSplit = RangeValue.IndexOf(',');
            var ramDescription = RangeValue.Substring(0, indexOfSplit);
            return ramDescription;
        }
    }
}
