namespace DBService.Entities
{
    /// <summary>
    /// 磷酸二脂源触发参数表与文件块表内参数一一对应 关联表
    /// </summary>
    public class TableTwoDimenLinkDataEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int table_two_dimen_link_data { get; set; }
        /// <summary>
        /// 指向磷酸二酯参数表中 指向（文件表）
        /// </summary>
        public int alias_file_id { get; set; }
        /// <summary>
        /// 指向磷酸二酯参数表中 指向（块表）
        /// </summary>
        public int alias_block_id { get; set; }
        /// <summary>
        /// 磷酸二酯参数表中 指向 列主键（参数表）
        /// </summary>
        public int two_dimen_data_name_collum { get; set; }
        /// <summary>
        /// 指向文件块中 指向（文件表）
        /// </summary>
        public int data_file_id { get; set; }
        /// <summary>
        /// 指向文件块中 指向（块表）
        /// </summary>
        public int data_block_id { get; set; }

        /// <summary>
        /// Block and File each appear twice because every row holds two block ids and two file ids
        /// (alias_ and data_); the names alone don't tell which pair is which.
        /// </summary>
        public virtual BlockEntity Block { get; set; }
        public virtual BlockEntity Block1 { get; set; }
        public virtual FileEntity File { get; set; }
        public virtual FileEntity File1 { get; set; }
    }
}
