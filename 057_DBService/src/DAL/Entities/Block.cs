namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block table; each property is the column of the same name.
    /// </summary>
    public class Block
    {
        public int block_id { get; set; }
        public int id { get; set; }
        public string alias_en { get; set; }
        public string alias_cn { get; set; }
        public int block_type { get; set; }
        public int size { get; set; }
        public int x_length { get; set; }
        public int y_length { get; set; }
        public int delete_flag { get; set; }
        public int default_count { get; set; }
        public int visible { get; set; }
        public int? defalut_count_cps { get; set; }
        public int? block_ver { get; set; }
        public int? isassist { get; set; }
    }
}
