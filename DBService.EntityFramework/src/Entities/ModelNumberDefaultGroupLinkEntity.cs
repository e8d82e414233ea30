/*
 * Stores a default value for one parameter within a model number group, in two language variants,
 * default_cn and default_en, each held as its own string. Every property passes straight through
 * to its backing field, and the virtual Param reference is kept apart from param_id.
 */
namespace DBService.Entities
{
    public class ModelNumberDefaultGroupLinkEntity
    {
        private int model_number_default_group_link_Id;
        public int model_number_default_group_link_id
        {
            get { return model_number_default_group_link_Id; }
            set { model_number_default_group_link_Id = value; }
        }
        /// <summary>
        /// Int keys such as this one stay 0 until set, because nothing in the class assigns them.
        /// </summary>
        private int model_number_group_Id;
        public int model_number_group_id
        {
            get { return model_number_group_Id; }
            set { model_number_group_Id = value; }
        }

        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }

        private string default_cn_t;
        public string default_cn
        {
            get { return default_cn_t; }
            set { default_cn_t = value; }
        }

        /// <summary>
        /// Neither language field is filled from the other, so an unset one stays null.
        /// </summary>
        private string default_en_t;
        public string default_en
        {
            get { return default_en_t; }
            set { default_en_t = value; }
        }

        private string reserve_t;
        public string reserve
        {
            get { return reserve_t; }
            set { reserve_t = value; }
        }

        #region 扩展属性

        private ParamEntity Param_t;
        public virtual ParamEntity Param { get { return Param_t; } set { Param_t = value; } }

        #endregion
    }
}
