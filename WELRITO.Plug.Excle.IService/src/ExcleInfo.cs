namespace WELRITO.Plug.Excle.IService
{
    /// <summary>
    /// Document-level properties of a workbook, kept apart from the sheet data. Every member is an
    /// unchecked auto-property, so each starts as null and null or empty strings are kept as given.
    /// </summary>
    public class ExcleInfo
    {
        /// <summary>
        /// 公司信息
        /// </summary>
        public string Company
        {
            get;
            set;
        }
        /// <summary>
        /// 作者
        /// </summary>
        public string Author
        {
            get;
            set;
        }
        /// <summary>
        /// 最新编辑者
        /// </summary>
        public string LastAuthor
        {
            get;
            set;
        }
        /// <summary>
        /// 程序名称
        /// </summary>
        public string ApplicationName
        {
            get;
            set;
        }
        /// <summary>
        /// MARK
        /// </summary>
        public string Mark
        {
            get;
            set;
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// 主题
        /// </summary>
        public string Subject
        {
            get;
            set;
        }
    }
}
