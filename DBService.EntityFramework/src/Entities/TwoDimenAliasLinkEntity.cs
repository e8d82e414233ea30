namespace DBService.Entities
{
    /// <summary>
    /// 二级查询配置表
    /// </summary>
    public class TwoDimenAliasLinkEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int tow_dimen_alias_link_id { get; set; }
        /// <summary>
        /// 指向父级二级查询表
        /// </summary>
        public int two_dimen_block_id { get; set; }
        /// <summary>
        /// 指向子级别名表
        /// </summary>
        public int alias_block_id { get; set; }
        /// <summary>
        /// 子级的二级查询索引
        /// </summary>
        public int alias_data_row_index { get; set; }
        /// <summary>
        /// 子级 父级指向参数表中 参数
        /// </summary>
        public int param_id { get; set; }
    }
}
