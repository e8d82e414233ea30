/*
 * Holds a span of a model number group given by start_index and length, a value string, and a
 * releted_id with a related_linkType. Its layout matches ModelNumberMainGroupEntity, except that
 * these last two take the place of param_id and link_type.
 */
namespace DBService.Entities
{
    public class ModelNumberUIMainGroup
    {
        private int id_t;
        public int id
        {
            get { return id_t; }
            set { id_t = value; }
        }
        private int model_number_group_id_t;
        public int model_number_group_id
        {
            get { return model_number_group_id_t; }
            set { model_number_group_id_t = value; }
        }
        /// <summary>
        /// Neither start_index nor length is checked here, so negative or out-of-range numbers are
        /// stored as given.
        /// </summary>
        private int start_index_t;
        public int start_index
        {
            get { return start_index_t; }
            set { start_index_t = value; }
        }
        private int length_t;
        public int length
        {
            get { return length_t; }
            set { length_t = value; }
        }
        private string value_t;
        public string value
        {
            get { return value_t; }
            set { value_t = value; }
        }
        private int releted_id_t;
        public int releted_id
        {
            get { return releted_id_t; }
            set { releted_id_t = value; }
        }
        private int related_linkType_t;
        public int related_linkType
        {
            get { return related_linkType_t; }
            set { related_linkType_t = value; }
        }
    }
}
