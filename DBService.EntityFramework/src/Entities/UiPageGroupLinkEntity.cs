namespace DBService.Entities
{
    /// <summary>
    /// 页面与组关联表
    /// </summary>
    public class UiPageGroupLinkEntity
    {
        /// <summary>
        /// Index orders groups within one PageId, like the other Ui link tables.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 指向页表
        /// </summary>
        public int PageId { get; set; }

        /// <summary>
        /// 指向组表
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 页面内组的显示顺序
        /// </summary>
        public int Index { get; set; }
    }
}
