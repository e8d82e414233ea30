/*
 * Stores one value of one-dimensional data: block_id and data_row_index place it, param_id names
 * the parameter, and value with value_type hold the data as two strings. The class has only ids
 * and no navigation reference.
 */
namespace DBService.Entities
{
    public class OneDimenDataEntity
    {
        private int pk_one_dimen_data_Id;
        public int one_dimen_data_id
        {
            get { return pk_one_dimen_data_Id; }
            set { pk_one_dimen_data_Id = value; }
        }

        private int block_Id;
        public int block_id
        {
            get { return block_Id; }
            set { block_Id = value; }
        }


        private int data_Row_Index;
        public int data_row_index
        {
            get { return data_Row_Index; }
            set { data_Row_Index = value; }
        }


        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }


        private string value_t;
        public string value
        {
            get { return value_t; }
            set { value_t = value; }
        }


        /// <summary>
        /// Kept as text beside value, and nothing here converts value or checks it against this
        /// type.
        /// </summary>
        private string value_type_t;
        public string value_type
        {
            get { return value_type_t; }
            set { value_type_t = value; }
        }
    }
}
