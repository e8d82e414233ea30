/*
 * Records whether one parameter is enabled within a model number group, using three int ids and an
 * is_enable flag, all as plain pass-through properties.
 */
namespace DBService.Entities
{
    public class ModelNumberEnableGroupLinkEntity
    {
        private int model_number_enable_group_Id;
        public int model_number_enable_group_link
        {
            get { return model_number_enable_group_Id; }
            set { model_number_enable_group_Id = value; }
        }
        private int modelNumberGroup_Id;
        public int model_number_group_id
        {
            get { return modelNumberGroup_Id; }
            set { modelNumberGroup_Id = value; }
        }
        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }
        /// <summary>
        /// Held as an int rather than a bool, and the setter takes any integer without checking it.
        /// </summary>
        private int is_Enable;
        public int is_enable
        {
            get { return is_Enable; }
            set { is_Enable = value; }
        }
    }
}
