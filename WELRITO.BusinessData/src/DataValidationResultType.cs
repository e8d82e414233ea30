namespace WELRITO.BusinessData
{
    /// <summary>
    /// 数据验证结果
    /// </summary>
    public enum DataValidationResultType
    {
        /// <summary>
        /// 成功
        /// </summary>
        Succeed = 0,

        /// <summary>
        /// 未知
        /// </summary>
        UnKnown = 1,

        /// <summary>
        /// 值错误
        /// </summary>
        ValueWrong = 2,

        /// <summary>
        /// 值为空
        /// </summary>
        IsEmpty = 3,

        /// <summary>
        /// 格式错误
        /// </summary>
        FormatWrong = 4,

        /// <summary>
        /// 超出范围
        /// </summary>
        OutRange = 5,

        /// <summary>
        /// 行数据出现重复
        /// </summary>
        RowDataRepeated = 6,

        /// <summary>
        /// 表格数据出现重复
        /// </summary>
        TableDataRepeated = 7,

        /// <summary>
        /// 超出行数范围
        /// </summary>
        OutRowCount = 8,

        /// <summary>
        /// 超出表格数量范围
        /// </summary>
        OutTableCount = 9,

        /// <summary>
        /// 数据未知
        /// </summary>
        UnKnownData = 10,

        /// <summary>
        /// 找不到原始数据
        /// </summary>
        NotFindSourceData = 11,

        /// <summary>
        /// 数据长度超出范围
        /// </summary>
        OutLenghtRange=12,

        /// <summary>
        /// 数据错误
        /// </summary>
        DataWrong=13,

        /// <summary>
        /// 导入文件的有限制的参数
        /// </summary>
        ImportRestriction = 14,

        /// <summary>
        /// 表格没有表头
        /// </summary>
        NoTableHeadeDemines = 15
    }
}
