/*
 * An entity for a parameter's default-range row. It holds the owning param_id, a language type, a
 * range text with a prefix, and paired RAM-side and UI-side min, max, step and point values, plus
 * a version flag, an index and a modify time. There is no constructor and no collection, only a
 * single virtual Param reference back to the owner.
 */
using System;

namespace DBService.Entities
{
    public class DefaultRangeValueEntity
    {
        #region fields

        private int _defaultRangeValueId;
        private int _paramId;
        private int _languageType;
        private string _rangeValue;
        private string _prefix;
        /// <summary>
        /// The min, max, step and point values are strings, so any numeric use needs parsing first.
        /// Compared as text they order by characters, not by magnitude; for example, "10" sorts
        /// before "9".
        /// </summary>
        private string _ramMin;
        private string _ramMax;
        private string _ramStep;
        private string _uiMin;
        private string _uiMax;
        private string _uiStep;
        private string _ramPointValue;
        private string _uiPointValue;
        private int _differentVersion;
        private int _index;
        /// <summary>
        /// Not nullable, so a row that was never given a time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _modifyTime;
        private ParamEntity _param;
        #endregion

        #region properties
        public int default_range_value_id 
        {
            get => _defaultRangeValueId; 
            set => _defaultRangeValueId = value;
        }
        public int param_id 
        {
            get => _paramId; 
            set => _paramId = value; 
        }
        public int language_type 
        {
            get => _languageType; 
            set => _languageType = value; 
        }
        public string range_value 
        {
            get => _rangeValue; 
            set => _rangeValue = value; 
        }
        public string prefix 
        {
            get => _prefix; 
            set => _prefix = value; 
        }
        public string ram_min 
        {
            get => _ramMin;
            set => _ramMin = value;
        }
        public string ram_max 
        {
            get => _ramMax;
            set => _ramMax = value;
        }
        public string ram_step 
        {
            get => _ramStep;
            set => _ramStep = value;
        }
        public string ui_min 
        {
            get => _uiMin;
            set => _uiMin = value;
        }
        public string ui_max 
        {
            get => _uiMax;
            set => _uiMax = value;
        }
        public string ui_step 
        {
            get => _uiStep;
            set => _uiStep = value;
        }
        public string ram_point_value 
        {
            get => _ramPointValue;
            set => _ramPointValue = value;
        }
        public string ui_point_value 
        {
            get => _uiPointValue;
            set => _uiPointValue = value;
        }
        public int different_version 
        {
            get => _differentVersion; 
            set => _differentVersion = value; 
        }
        /// <summary>
        /// Named Index with a capital letter, unlike the other scalar properties here. Code that
        /// refers to it by name must match that case.
        /// </summary>
        public int Index 
        {
            get => _index; 
            set => _index = value;
        }
        public DateTime modifytime 
        {
            get => _modifyTime;
            set => _modifyTime = value;
        }

        /// <summary>
        /// Virtual so that Entity Framework proxies can override it. Setting Param does not update
        /// param_id, and setting param_id does not update Param.
        /// </summary>
        public virtual ParamEntity Param 
        {
            get => _param; 
            set => _param = value; 
        }
        #endregion
    }
}
