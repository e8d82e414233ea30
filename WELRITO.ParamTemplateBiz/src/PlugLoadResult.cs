namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 加载插件的结果
    /// </summary>
    public class PlugLoadResult
    {
        /// <summary>
        /// 加载的结果
        /// </summary>
        public bool Result
        {
            // Defaults to false, so an unset result reads as a failed load.
            get;
            set;
        }
        /// <summary>
        /// 失败后的错误信息
        /// </summary>
        public string errMsg
        {
            get;
            set;
        }
    }
}
