namespace DBService.Entities
{
    /// <summary>
    /// 功能AppearanceModel，7.3ui形态 同现有ui树状结构（除目录层次结构 文件夹模型 节点目录）；
    /// 里可以设置使用谁的UI类型，磷酸二酯表或文件；
    /// 新应用需要协议文件（暂以此实现），FileArrangeTreeFind可指定文件
    ///
    /// 可以用OnlyId 来使ui树状结构指向此表，便于分割
    /// </summary>
    public class UiAppearanceModelEntity
    {
        /// <summary>
        /// Row key that UiModelCategoryLinkEntity.ModelOnlyId refers to; the Id property below only
        /// identifies which tree structure this row belongs to.
        /// </summary>
        public int OnlyId { get; set; }

        /// <summary>
        /// 指向fg表%，用于确定是哪个树状结构
        /// </summary>

        public int Id { get; set; }
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }

        /// <summary>
        /// 确定显示顺序
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public int Visible { get; set; }

        /// <summary>
        ///  指向产品库
        /// </summary>
        public int ProductId { get; set; }
    }
}
