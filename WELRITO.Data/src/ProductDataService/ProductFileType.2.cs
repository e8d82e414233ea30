namespace WELRITO.Data.ProductDataService
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum ProductFileType
    {
        /// <summary>
        /// 默认，无
        /// </summary>
        None = 0,

        /// <summary>
        /// 基本信息单表
        /// </summary>
        BasicFile = 1,

        /// <summary>
        /// 基本信息多表，带ID
        /// </summary>
        Table1DFile = 2,

        /// <summary>
        /// 基本信息多表，带ID
        /// </summary>
        Table2DFile = 3

    }
}
