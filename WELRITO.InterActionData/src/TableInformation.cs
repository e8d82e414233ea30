/*
 * A named table that pairs attached parameters, a parameter group describing its columns, and a
 * DataTable holding its data.
 */
using System;
using System.Data;

namespace WELRITO.InterActionData
{
    public class TableInformation
    {
        private String _name;
        private ParamGroupInformation _attachParamsData;
        private ParamGroupInformation _tableDataColunms;
        /// <summary>
        /// The constructor never assigns this field, so TableData is null until a caller sets it.
        /// </summary>
        private DataTable _tableData;

        public TableInformation()
        {
            _name = String.Empty;
            // Both groups start empty rather than null, so their Exist and lookup methods work on
            // a new instance.
            _attachParamsData = new ParamGroupInformation();
            _tableDataColunms = new ParamGroupInformation();
        }

        #region 公共属性

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ParamGroupInformation AttacParamsData
        {
            get { return _attachParamsData; }
            set { _attachParamsData = value; }
        }

        public ParamGroupInformation TableDataColunms
        {
            get { return _tableDataColunms; }
            set { _tableDataColunms = value; }
        }

        public DataTable TableData
        {
            get { return _tableData; }
            set { _tableData = value; }
        }
        #endregion
    }
}
