namespace DBService.Entities
{
    /// <summary>
    /// 产品对应的磷酸二脂表列表
    /// </summary>
    public class ProductModelNumberListEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int product_modelNumber_list_id { get; set; }
        /// <summary>
        /// 产品表外建
        /// </summary>
        public int product_id { get; set; }
        /// <summary>
        /// 磷酸二脂表型号
        /// </summary>
        public string model_number { get; set; }
        /// <summary>
        /// Position index of this model number within its product's list.
        /// </summary>
        public int index { get; set; }
    }
}
