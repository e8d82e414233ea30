namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 值过滤条件
    /// </summary>
    public enum ValueFilterType
    {
        /// <summary>
        /// Include and OutCollection compare against a "|"-separated list; the numeric comparisons
        /// are used only by CommonParamFilter.
        /// </summary>
        Include=0, //包含
        Equal=1,  //等于
        NotEqual=2,//不等于
        MoreThan=3,//大于
        MoreThanAndEqual=4,//大等于
        LessThan=5,//小于
        LessThanAndEqual=6,//小等于
        OutCollection=7,//不包含
    }


    /// <summary>
    /// 模板类型过滤条件
    /// </summary>
    public enum TemplateTypeFilterType
    {
        /// <summary>
        /// Template type filters have no numeric comparisons.
        /// </summary>
        Include = 0, //包含
        Equal = 1,  //等于
        NotEqual = 2,//不等于
        OutCollection = 3,//不包含
    }
}
