namespace DBService.Entities
{
    /// <summary>
    /// 组与磷酸二酯表 库块关联表
    /// </summary>
    public class UiGroupBlockLinkEntity
    {
        /// <summary>
        /// Block Index here and UiGroupParamLinkEntity's param Index are separate sequences within
        /// the same group.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 指向组表
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 指向块表
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 块在组内部的显示位置索引
        /// </summary>
        public int Index { get; set; }
    }
}
