namespace DBService.Entities
{
    /// <summary>
    /// 类别与页面关联表
    /// </summary>
    public class UiCategoryPageLinkEntity
    {
        /// <summary>
        /// Order lives on this link row, so it is set per category, not per page.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 指向类别表
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 指向页表
        /// </summary>
        public int PageId { get; set; }

        /// <summary>
        /// 显示顺序索引
        /// </summary>
        public int Index { get; set; }
    }
}
