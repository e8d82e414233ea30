/*
 * Requests one table by block ID. BlockId selects a one- or two-dimensional template table, and
 * Name becomes the exported table's name. ParamIds force the listed parameters to be exported even
 * when hidden. The list given to the constructor is stored as is, not copied.
 */
using System.Collections.Generic;

namespace WELRITO.DataInterface
{
    /// <summary>
    /// 表格
    /// </summary>
    public class TableContent
    {       
        public TableContent(string name, int blockId, List<int> paramters)
        {
            this._name = name;
            this._blockId = blockId;
            this.ParamIds = paramters;
        }

        string _name = string.Empty;

        /// <summary>
        /// 表格页名
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private int _blockId;
        /// <summary>
        /// Block块ID
        /// </summary>
        public int BlockId
        {
            get { return _blockId; }
            set { _blockId = value; }
        }

        private List<int> _paramIds;
        /// <summary>
        /// 参数ID
        /// </summary>
        public List<int> ParamIds
        {
            get { return _paramIds; }
            set { _paramIds = value; }
        }
    }
}
