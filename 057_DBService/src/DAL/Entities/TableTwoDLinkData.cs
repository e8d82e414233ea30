namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the table_two_d_link_data table; each property is the column of the same name.
    /// </summary>
    public class TableTwoDLinkData
    {
        public int table_two_dlink_data_id { get; set; }
        public int two_dimen_file_id { get; set; }
        public int two_dimen_block_id { get; set; }
        public int one_dimen_file_id { get; set; }
        public int one_dimen_block_id { get; set; }
        public int one_dimen_name_param_id { get; set; }
    }
}
