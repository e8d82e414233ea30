/*
 * Describes a value range for one parameter under a default group. Each entry is tagged with a
 * language_type, a prefix and an Index, plus the time it was last modified. The range itself is
 * the single string range_value, so nothing here parses or checks its bounds.
 */
using System;

namespace DBService.Entities
{
    public class ModelNumberRangeGroupLinkEntity
    {
        private int model_number_range_group_Id;
        public int model_number_range_group_link_id
        {
            get { return model_number_range_group_Id; }
            set { model_number_range_group_Id = value; }
        }
        private int default_group_Id;
        public int default_group_id
        {
            get { return default_group_Id; }
            set { default_group_Id = value; }
        }
        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }
        private int language_Type;
        public int language_type
        {
            get { return language_Type; }
            set { language_Type = value; }
        }
        private string prefix_t;
        public string prefix
        {
            get { return prefix_t; }
            set { prefix_t = value; }
        }
        private string range_Value;
        public string range_value
        {
            get { return range_Value; }
            set { range_Value = value; }
        }
        /// <summary>
        /// A non-nullable DateTime, so an entity that never had it set reports DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime modifyTime_t;
        public DateTime modifytime
        {
            get { return modifyTime_t; }
            set { modifyTime_t = value; }
        }
        private int index_t;
        /// <summary>
        /// The only PascalCase property in the class, so anything that binds by name must match
        /// this spelling exactly.
        /// </summary>
        public int Index
        {
            get { return index_t; }
            set { index_t = value; }
        }



        #region 扩展属性

        private ParamEntity Param_t;
        public virtual ParamEntity Param { get { return Param_t; } set { Param_t = value; } }

        #endregion
    }
}
