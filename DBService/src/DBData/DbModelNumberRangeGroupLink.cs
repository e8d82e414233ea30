/*
 * Holds one range value for a model-number group: the parameter and language it belongs to, a
 * prefix, the range text and an ordering index. It converts both ways with DbDefaultRangeValue,
 * through the constructor that takes one and through CreateDbDefaultRangeValue, mapping
 * DefaultRangeValuId to ModelNumberRangeGroupLinkId and RangePrefix to Prefix. ModelNumberGroupId
 * takes part in neither direction, so it must be set separately after a conversion.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class DbModelNumberRangeGroupLink : XmlStudioPropertyChanged
    {
        private int _modelNumberRangeGroupLinkId;

        private int _modelNumberGroupId;

        private int _languageType;

        private string _rangeValue;

        private int _index;

        /// <summary>
        /// Copies the id, ParamId, Prefix, LanguageType and RangeValue from the source;
        /// ModelNumberGroupId and Index keep the values this object already had, and a null source
        /// throws because there is no null check.
        /// </summary>
        public void Copy(DbModelNumberRangeGroupLink sourceModelNumberRangeValue)
        {
            ModelNumberRangeGroupLinkId = sourceModelNumberRangeValue.ModelNumberRangeGroupLinkId;
            ParamId = sourceModelNumberRangeValue.ParamId;
            Prefix = sourceModelNumberRangeValue.Prefix;
            LanguageType = sourceModelNumberRangeValue.LanguageType;
            RangeValue = sourceModelNumberRangeValue.RangeValue;
        }

        public int ModelNumberRangeGroupLinkId
        {
            get { return _modelNumberRangeGroupLinkId; }
            set
            {
                _modelNumberRangeGroupLinkId = value;
                this.RaisePropertyChanged(() => ModelNumberRangeGroupLinkId);
            }
        }

        public int ModelNumberGroupId
        {
            get { return _modelNumberGroupId; }
            set
            {
                _modelNumberGroupId = value;
                this.RaisePropertyChanged(() =>ModelNumberGroupId);
            }
        }

        /// <summary>
        /// ParamId and Prefix are auto-properties, so changing them raises no change notification,
        /// unlike the other properties.
        /// </summary>
        public int ParamId { get; set; }
        public string Prefix { get; set; }
       
       

        public int LanguageType
        {
            get
            {
                return _languageType;
            }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
            }
        }

        /// <summary>
        /// 范围值
        /// </summary>
        public string RangeValue
        {
            get
            {
                return _rangeValue;
            }
            set
            {
                _rangeValue = value;
                RaisePropertyChanged("RangeValue");
            }
        }
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        public DbModelNumberRangeGroupLink()
        {

        }
        public DbModelNumberRangeGroupLink(DbDefaultRangeValue dbDefaultRangeValue)
        {
            // A null source leaves every property at its default, with all ints 0 and all strings
            // null.
            if (dbDefaultRangeValue== null) return;
            
            ModelNumberRangeGroupLinkId = dbDefaultRangeValue.DefaultRangeValuId;
            LanguageType = dbDefaultRangeValue.LanguageType;
            ParamId = dbDefaultRangeValue.ParamId;
            Prefix = dbDefaultRangeValue.RangePrefix;
            RangeValue = dbDefaultRangeValue.RangeValue;
            Index = dbDefaultRangeValue.Index;
        }

        /// <summary>
        /// Builds a new DbDefaultRangeValue on each call from the same six values the constructor
        /// reads, so editing the result does not touch this link.
        /// </summary>
        public DbDefaultRangeValue CreateDbDefaultRangeValue()
        {
            return new DbDefaultRangeValue
                   {
                       DefaultRangeValuId=ModelNumberRangeGroupLinkId,
                       LanguageType=LanguageType,
                       ParamId=ParamId,
                       RangePrefix=Prefix,
                       RangeValue=RangeValue,
                       Index=Index
                   };
        }
    }
}
