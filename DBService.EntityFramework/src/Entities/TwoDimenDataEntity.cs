namespace DBService.Entities
{
    /// <summary>
    /// 二级查询库
    /// </summary>
    public class TwoDimenDataEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int two_dimen_data_id { get; set; }
        /// <summary>
        /// 二级查询库对应的块
        /// </summary>
        public int two_dimen_block_id { get; set; }
        /// <summary>
        /// 二级查询库对应的sheet
        /// </summary>
        public int two_dimen_data_page_index { get; set; }
        /// <summary>
        /// 二级查询库对应的行
        /// </summary>
        public int two_dimen_data_row_index { get; set; }
        /// <summary>
        /// 二级查询库对应的参数
        /// </summary>
        public int param_id { get; set; }
        /// <summary>
        /// 二级查询库对应的值
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// 二级查询库值的类型
        /// </summary>
        public string value_type { get; set; }
    }
}
