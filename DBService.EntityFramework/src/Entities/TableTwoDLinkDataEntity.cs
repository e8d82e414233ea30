/*
 * Six integer ids and no navigation properties, so reaching the file, block and parameter rows
 * they name takes explicit joins on these ids.
 */
namespace DBService.Entities
{
    /// <summary>
    /// 二级查询 磷酸二脂表与文件块表 参数对应 关联表
    /// </summary>
    public class TableTwoDLinkDataEntity
    {
        public int table_two_dlink_data_id { get; set; }
        public int two_dimen_file_id { get; set; }
        public int two_dimen_block_id { get; set; }
        public int one_dimen_file_id { get; set; }
        public int one_dimen_block_id { get; set; }
        public int one_dimen_name_param_id { get; set; }
    }
}
