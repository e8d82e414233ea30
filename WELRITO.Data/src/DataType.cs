namespace WELRITO.Data
{
    /// <summary>
    /// 块的类型
    /// </summary>
    public enum BlockType
    {
        Common = 0,         //通用（同一个channel只有一份，用于不分channel的参数）
        OneDimen = 1,       //一维数据
        TwoDimen = 2,       //二维数据
    }

    /// <summary>
    /// 手台型号分类
    /// </summary>
    public enum FleetSize
    {
        Large = 0,  //超大型
        Small,      //小型
        /// <summary>
        /// 255 marks an invalid size, set apart from the sequential values.
        /// </summary>
        Invalid = 255 //无效
    }
}
