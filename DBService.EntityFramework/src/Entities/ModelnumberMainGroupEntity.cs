/*
 * Describes one segment of a model number group: start_index and length locate it, value holds its
 * text, and param_id with link_type go with it. Every property passes straight through to a
 * backing field, and there is no navigation reference to a parameter.
 */
namespace DBService.Entities
{
    public class ModelNumberMainGroupEntity
    {
        private int model_number_main_group_Id;
        public int model_number_main_group_id
        {
            get { return model_number_main_group_Id; }
            set { model_number_main_group_Id = value; }
        }
        private int model_number_group_Id;
        public int model_number_group_id
        {
            get { return model_number_group_Id; }
            set { model_number_group_Id = value; }
        }
        /// <summary>
        /// Zero by default. No setter checks start_index or length against each other or against
        /// value, so a span with start 5 and length 3 is stored even when value is shorter.
        /// </summary>
        private int start_Index;
        public int start_index
        {
            get { return start_Index; }
            set { start_Index = value; }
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
        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }
        private int link_Type;
        public int link_type
        {
            get { return link_Type; }
            set { link_Type = value; }
        }
    }
}
