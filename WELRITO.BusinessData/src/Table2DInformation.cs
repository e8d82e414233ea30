/*
 * A 2D table identified by block Id and name, holding its attached flow tables and its own
 * validation results.
 */
using System.Collections.Generic;

namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述2维表的数据格式
    /// </summary>
    public class Table2DInformation : ImportDataBase
    {
        private List<ValidationItem> _validationItems;

        public Table2DInformation()
        {
            BlockId = 0;
            Name = string.Empty;
            TablesData = new List<TableInformation>();
            this._validationItems = new List<ValidationItem>();
        }

        /// <summary>
        /// Block Id
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 2维表名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 所挂接表数据
        /// </summary>
        public List<TableInformation> TablesData { get; set; }

        /// <summary>
        /// No setter: the list made in the constructor is the one ValidationHelper scans for any
        /// Result other than Succeed.
        /// </summary>
        public List<ValidationItem> ValidationItems
        {
            get
            {
                return _validationItems;
            }
        }
    }
}
