namespace WELRITO.Archives
{
    /// <summary>
    /// 文件后缀名
    /// </summary>
    public class FileExtension
    {
        /// <summary>
        /// Every member is static, so an instance holds nothing. The leading dot is part of each
        /// value.
        /// </summary>
        public FileExtension()
        { }

        /// <summary>
        /// 参数存储
        /// </summary>
        public static readonly string ParamStore = ".hps";

        /// <summary>
        /// 参数模板
        /// </summary>
        public static readonly string Template = ".tpl";

        /// <summary>
        /// 标定任务
        /// </summary>
        public static readonly string Task = ".tsk";
    }
}
