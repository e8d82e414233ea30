namespace DBService.Entities
{
    /// <summary>
    /// 模型树状结构与类别表外键表
    /// </summary>
    public class UiModelCategoryLinkEntity
    {
        /// <summary>
        /// Links by ModelOnlyId, the appearance model's OnlyId, not its Id; Index orders categories
        /// within that model.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 指向类别表，
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 类别显示顺序
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 指向表现树状结构表
        /// </summary>
        public int ModelOnlyId { get; set; }
    }
}
