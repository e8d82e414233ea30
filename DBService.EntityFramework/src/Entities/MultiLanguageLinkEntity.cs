/*
 * Gives a parameter an alias (alia) and unit text for one language_type. Nothing in the class
 * prevents two entries that share both param_id and language_type.
 */
namespace DBService.Entities
{
    public class MultiLanguageLinkEntity
    {
        private int multi_language_link_Id;

        public int multi_language_link_id
        {
            get { return multi_language_link_Id; }
            set { multi_language_link_Id = value; }
        }

        private int param_id_t;

        public int param_id
        {
            get { return param_id_t; }
            set { param_id_t = value; }
        }
        private int language_type_t;

        public int language_type
        {
            get { return language_type_t; }
            set { language_type_t = value; }
        }
        private string alia_t;

        public string alia
        {
            get { return alia_t; }
            set { alia_t = value; }
        }
        private string param_unit_t;

        public string param_unit
        {
            get { return param_unit_t; }
            set { param_unit_t = value; }
        }

        #region 扩展属性
        private ParamEntity ParamEntity_t;
        /// <summary>
        /// Virtual reference named Param, although its backing field is ParamEntity_t. It is not
        /// kept in step with param_id here.
        /// </summary>
        public virtual ParamEntity Param { get { return ParamEntity_t; } set { ParamEntity_t = value; } }

        #endregion
    }
}
