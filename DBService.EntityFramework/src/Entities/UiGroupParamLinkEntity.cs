namespace DBService.Entities
{
    /// <summary>
    /// 组与参数关联表
    /// </summary>
    public class UiGroupParamLinkEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 指向组表
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 指向参数表
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 组内部显示参数位置索引
        /// </summary>
        public int Index { get; set; }
    }
}
