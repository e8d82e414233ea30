namespace DBService.Entities
{
    /// <summary>
    /// 二级查询配置表
    /// </summary>
    public class TwoAndOneDimenLinkEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int twoAndOne_dimen_link_id { get; set; }
        /// <summary>
        /// 指向父级二级查询表
        /// </summary>
        public int two_dimen_block_id { get; set; }
        /// <summary>
        /// 指向父级详情中触发子级队形
        /// </summary>
        public int condition_id { get; set; }
        /// <summary>
        /// 指向子级一级查询库
        /// </summary>
        public int one_dimen_block_id { get; set; }
        /// <summary>
        /// 子级的一级查询索引
        /// </summary>
        public int one_dimen_data_row_index { get; set; }
    }
}
