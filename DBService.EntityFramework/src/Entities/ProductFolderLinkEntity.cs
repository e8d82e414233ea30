namespace DBService.Entities
{
    /// <summary>
    /// 产品文件夹结构中间表
    /// </summary>
    public class ProductFolderLinkEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int productfolder_link_id { get; set; }
        /// <summary>
        /// 指向产品表
        /// </summary>
        public int product_id { get; set; }
        /// <summary>
        /// 指向产品文件夹结构
        /// </summary>
        public int product_folder_id { get; set; }
        /// <summary>
        /// 产品在UI文件树中的位置标识
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// Virtual so Entity Framework can override them in proxies and lazy-load the linked
        /// product and folder.
        /// </summary>
        public virtual ProductEntity Product { get; set; }
        public virtual ProductFolderEntity ProductFolder { get; set; }
    }
}
