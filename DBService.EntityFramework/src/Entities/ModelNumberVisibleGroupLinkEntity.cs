/*
 * Records whether one parameter is visible under a default group. The ids and is_visible are ints,
 * and the virtual Param reference is set independently of param_id.
 */
namespace DBService.Entities
{
    public class ModelNumberVisibleGroupLinkEntity
    {

        private int model_number_visible_group_Id;

        public int model_number_visible_group_link_id
        {
            get { return model_number_visible_group_Id; }
            set { model_number_visible_group_Id = value; }
        }

        /// <summary>
        /// Keyed by default_group_id, as the range link is, rather than by the
        /// model_number_group_id that the enable link uses.
        /// </summary>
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
        /// <summary>
        /// An int, not a bool, and any value is accepted and stored unchanged.
        /// </summary>
        private int is_Visible;

        public int is_visible
        {
            get { return is_Visible; }
            set { is_Visible = value; }
        }


        #region //拓展属性

        private ParamEntity Param_t;
        public virtual ParamEntity Param { get { return Param_t; } set { Param_t = value; } }

        #endregion
    }
}
