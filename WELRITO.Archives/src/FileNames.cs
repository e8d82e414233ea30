namespace WELRITO.Archives
{
    /// <summary>
    /// 文件夹保存文件名
    /// </summary>
    public class FileNames
    {
        /// <summary>
        /// Every member is static, so an instance holds nothing. Each value is a fixed file name
        /// inside a saved folder.
        /// </summary>
        public FileNames()
        { }

        /// <summary>
        /// 参数存储Header文件
        /// </summary>
        public static readonly string ParamStoreHeaderFile = "psHeader.data";

        /// <summary>
        /// 参数模板Header文件
        /// </summary>
        public static readonly string TemplateHeaderFile = "tpHeader.data";


        /// <summary>
        /// 标定任务Header文件
        /// </summary>
        public static readonly string TaskHeaderFile = "tsHeader.data";
    }
}
