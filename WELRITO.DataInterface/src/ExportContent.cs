/*
 * Holds the request passed to DataConverter.GetFileContentData: the parameter pages and the tables
 * to export. Both start as empty lists. Assigning null through a setter makes conversion fail with
 * ArgumentNullException.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    /// <summary>
    /// 要导出的数据
    /// </summary>
    public class ExportContent
    {
        public ExportContent()
        {
            this._tables = new List<TableContent>();
            this._paramPages = new List<ParamPageContent>();
        }

        private List<ParamPageContent> _paramPages;

        /// <summary>
        /// 参数页
        /// </summary>
        public List<ParamPageContent> ParamPages
        {
            get { return _paramPages; }
            set { _paramPages = value; }
        }

        private List<TableContent> _tables;

        /// <summary>
        /// 表格
        /// </summary>
        public List<TableContent> Tables
        {
            get { return _tables; }
            set { _tables = value; }
        }
    }
}
