namespace DBService.Entities
{
    /// <summary>
    /// 组与组之前关联表
    /// </summary>
    public class UiGroupsLinkEntity
    {
        /// <summary>
        /// Groups nest through these rows; Index orders the children of one ParentGroupId.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 父组Id
        /// </summary>
        public int ParentGroupId { get; set; }

        /// <summary>
        /// 孩子组Id
        /// </summary>
        public int ChildGroupId { get; set; }
        /// <summary>
        /// 组显示位置
        /// </summary>
        public int Index { get; set; }
    }
}
