namespace WELRITO.Data.ProductDataService
{
    /// <summary>
    /// 产品的文件类型，主要有三种
    /// </summary>
    public enum ProductFileType
    {
        None = 0,   //没有此类型的文件
        /// <summary>
        /// Implicit numbering gives BasicFile 1, Table1DFile 2, Table2DFile 3. Inserting a member
        /// shifts the values after it.
        /// </summary>
        BasicFile,  //基本文件（参数中填NA）
        Table1DFile,//一维文件
        Table2DFile,//二维文件
    }
}
